/*
 * Keeps a list of pending DBRequest objects on a lazily created, persistent "DBObj" component.
 * Each frame it removes requests that finished or passed the shared timeout and passes their
 * response text to each request's callback. Static helpers build lowercase hex MD5 digests, one of
 * them after appending m_secretKey to the input.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;

namespace K1
{
	public class DBCommon : MonoBehaviour
	{	
		private string						m_secretKey = "YOUR_SECRET_KEY";

		private List<DBRequest>				m_requestList = new List<DBRequest>();

		void Start()
		{

		}

		void Update()
		{			
			// Finished requests are collected first and removed afterwards, because removing items
			// from m_requestList during its foreach would break the enumeration.
			var removeList = new List<DBRequest>();

			foreach (DBRequest request in m_requestList)
			{
				if (request.www.isDone)
				{
					removeList.Add(request);
					continue;
				}

				// Only requests that are not yet done are checked against the timeout. Timed-out
				// requests are disposed but still reach their callback below.
				if (request.fTimepassed > m_fTimeout)
				{
					request.Dispose();
					removeList.Add(request);
					continue;
				}
			}

			foreach (DBRequest request in removeList)
			{
				// Response text is passed on only when www exists and reports no error. Otherwise
				// the callback gets an empty string.
				string jsonStr = (request.www != null && request.www.error == null) ? request.www.text : string.Empty;
				if (request.fnCallBack != null)
					request.fnCallBack.Invoke(new DBResultSet(jsonStr, request.sCustomInfos, request));
				_DebugLog(request, jsonStr);

				m_requestList.Remove(request);
			}
		}

		void _DebugLog(DBRequest request, string sJSON)
		{
		}

		void _Request(DBRequest request)
		{
			if (request != null)
				m_requestList.Add(request);
		}

		public static void Request(DBRequest request)
		{
			Instance._Request(request);
		}

		/// <summary>
		/// Input bytes come from Encoding.Default, so non-ASCII input hashes differently on
		/// platforms with different default encodings.
		/// </summary>
		public static string GetMD5Hash(string input)
		{
			var md5Hasher = System.Security.Cryptography.MD5.Create();

			var hashed = md5Hasher.ComputeHash(System.Text.Encoding.Default.GetBytes(input));

			var builder = new System.Text.StringBuilder();

			// Loop through the results
			for (int i = 0; i < hashed.Length; i++)
			{
				// hex value //
				builder.Append(hashed[i].ToString("x2"));
			}

			// Return hashed result
			return builder.ToString();
		}

		public static string GetHashWithSecretKey(string input)
		{
			return GetMD5Hash(input + Instance.m_secretKey);
		}
		
		// Time //
		static float			m_fTimeout = 5.0f;
		/// <summary>
		/// Write-only. The static value applies to every queued request on its next check,
		/// including ones already queued.
		/// </summary>
		public static float		fTimeout { set { m_fTimeout = value; } }
		
		// -----------------------------------------------------
		public static bool		IsConnectedToInternet	{ get { return Application.internetReachability != NetworkReachability.NotReachable; } }

		// -----------------------------------------------------
		// (MonoBehaviour) Instance
		private static DBCommon	m_Instance;
		private static GameObject m_ObjAttached;
		public static DBCommon	Instance
		{
			get
			{
				if (m_Instance == null)
				{
					// The holder object is created once and kept across scenes. A later instance
					// request reuses it and only adds the component.
					if (m_ObjAttached == null)
					{
						m_ObjAttached = new GameObject("DBObj");
						DontDestroyOnLoad(m_ObjAttached);
					}

					m_Instance = m_ObjAttached.AddComponent<DBCommon>();
				}
				return m_Instance;
			}
		}

		void Clear()
		{
			Object.Destroy(m_ObjAttached);					
			m_Instance = null;
			m_ObjAttached = null;
			m_requestList.Clear();
		}
	}
}
