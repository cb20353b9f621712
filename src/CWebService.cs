using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using MiniJSON;
using UnityEngine;

public class CWebService
{
	public CWebService ()
	{
	}

	/// <summary>
	/// The base URL is the trimmed text of the "WebService" asset under Resources, and action names
	/// are appended to it directly.
	/// </summary>
	public static string m_sBaseURL = (Resources.Load("WebService") as TextAsset).text.Trim();

	public static string versionRequired { get { return m_versionRequired.ToString(); } }
	/// <summary>
	/// Version compares component by component as numbers, so 1.10 is newer than 1.9.
	/// </summary>
	public static bool   isNewVersionRequired { get { return m_versionClient < m_versionRequired; } }

	// * Server time synchronization
	public static bool isTimeSynced { get { return m_tLastSyncedServerTime > 0; } }
	public static DateTime serverTime {

		get
		{
			// server time is in Unix format, Unix timestamps are based in UTC, using the Unix Epoch 
			// Jan 1st 1970 00:00:00 UTC to count the number of seconds that have elapsed.
			return new DateTime(1970, 1, 1).AddSeconds(tServerTime).ToLocalTime();
		}
	}
	/// <summary>
	/// This is the last synced server time plus the local seconds elapsed since that sync. Synced
	/// 1000 at startup second 50, it reads 1030 at second 80. Before any sync it is just the
	/// seconds since startup.
	/// </summary>
	public static long tServerTime { get { return (long)Time.realtimeSinceStartup - m_tLastSyncedTimeSinceStartup + m_tLastSyncedServerTime; } }

	// * CWebRequest monitor delegate for the purpose like network debugging.
	public static Action<CWebServiceResult> fnRequestMonitor { set { m_fnRequestMonitor = value; } }

	public static void Request(string sAction)
	{
		Request(sAction, null);
	}

	public static void Request(string sAction, string[] sParams)
	{
		Request(sAction, sParams, null);
	}

	public static void Request(string sAction, string[] sParams, Action<CWebServiceResult> fnCallback, params string[] sCustomInfos)
	{
		// Access the internet to check connection
		if (!CWebCommon.IsConnectedToInternet)
		{
			// Offline and version-required results are built locally and passed through
			// _OnResponse, so the callback still runs, synchronously.
			_OnResponse(new CWebServiceResult("{\"ConnectionFailed\":true}", sCustomInfos), fnCallback);
			return;
		}

		// Check current version number to see if new version request is required

		if (isNewVersionRequired)
		{
			_OnResponse(new CWebServiceResult("{\"VersionRequired\":\"" + versionRequired + "\"}", sCustomInfos), fnCallback);
			
			// * Comment out this line to keep the networking even a new version is required,
			//   this is for the offline single-player version.
			return;
		}
	
		// Null params are sent as ["null"], so the hash always covers a JSON array.
		var encodedParams = Json.Serialize((sParams != null) ? sParams : new string[]{"null"});
		var paramDictionary = new Dictionary<string, string>()
										{{"Params", encodedParams},
										 {"Hash",    GetHashWithSecretKey(encodedParams)},
										 {"Version", m_versionClient.ToString()}};

		CWebRequestManager.Request(m_sBaseURL + sAction, paramDictionary, (resp) => 
		                           {
										// Time is synced before the callback runs, so the callback
										// already sees the updated serverTime.
										_SyncServerTime(resp);
		                           		_OnResponse(new CWebServiceResult(resp), fnCallback);
		                           }, "POST", sCustomInfos);
	}

	private static void _OnResponse(CWebServiceResult result, Action<CWebServiceResult> fnCallback)
	{
		// The caller's callback runs before the required version is updated, so during it
		// isNewVersionRequired still holds the previous value.
		if (fnCallback != null) { fnCallback(result); }
		if (m_fnRequestMonitor != null) { m_fnRequestMonitor(result); }

		// * Update the new version requirement
		try
		{
			// Note: It is unreliable to get the version update request from a failed request.
			string sVersionRequired = result.jsonValue.Get<string>("VersionRequired");
			if (!string.IsNullOrEmpty(sVersionRequired))
			{
				// A malformed version string throws here. The catch logs it and keeps the previous
				// requirement.
				m_versionRequired = new Version(sVersionRequired);
			}
		}
		catch (Exception e) { Debug.Log(e.Message); }
	}

	public static void DBRequest(string sAction, string[] sParams, Action<DBResultSet> fnCallback, params string[] sCustomInfos)
	{
		Request(sAction, sParams, (result) =>
		{
			if (fnCallback != null) { fnCallback(result.dbResultSet); }
		}, sCustomInfos);
	}

	#region Encryption

	public static string GetMD5Hash(string input)
	{
		MD5 md5 = System.Security.Cryptography.MD5.Create();
		// Bytes come from Encoding.Default, so non-ASCII input hashes according to the platform's
		// default encoding.
		byte[] result = md5.ComputeHash(System.Text.Encoding.Default.GetBytes(input));

		System.Text.StringBuilder sbResult = new System.Text.StringBuilder();

		// step 2, convert byte array to hex string
		for (int i = 0; i < result.Length; i++)
		{
			// "x2" gives two lowercase hex digits per byte, so the 16-byte MD5 becomes 32
			// characters.
			sbResult.Append(result[i].ToString("x2"));
		}

		return sbResult.ToString();
	}

	public static string GetHashWithSecretKey(string input)
	{
		return GetMD5Hash(input + m_secretKey);
	}

	#endregion

	#region Version checking

	public static bool CheckVersion()
	{
		return CheckVersion(true);
	}

	public static bool CheckVersion(bool bShowSystemMsg)
	{
		if (bShowSystemMsg)
		{
			if (!CWebCommon.IsConnectedToInternet)
			{
				ServerInterface.MessageBox(CommonData.UIContent(100013), CommonData.UIContent(100014));
			}
			else if (isNewVersionRequired)
			{
				CUISystemMsg.Popup(string.Format(CommonData.UIContent(203005), versionRequired));
			}
		}

		// True only when online and no newer version is required.
		return (!isNewVersionRequired && CWebCommon.IsConnectedToInternet);
	}

	#endregion

	#region Server time synchronization

	private static void _SyncServerTime(CWebResponse resp)
	{
		if (resp.IsOK)
		{
			// We are sync-ing time at the first request after lauching the app,
			// so if this request seems huge, sync-ing a time of the launched request
			// isn't the beginning.
			long tTransmissionLag = (long)(resp.orgRequest.fTimepassed * 0.5f);
			string sDate = resp.nativeResponse.GetResponseHeader("Date");

			if (sDate != null)
			{
				// The Date header is parsed to local time and converted back to UTC, and only
				// whole seconds are kept.
				DateTime time = DateTime.Parse(sDate).ToUniversalTime();
				long currTimestamp = (long)(time - new DateTime(1970, 1, 1)).TotalSeconds; // Total Secs since January 1, 1970
				
				m_tLastSyncedServerTime = currTimestamp + tTransmissionLag;
				m_tLastSyncedTimeSinceStartup = (long)Time.realtimeSinceStartup;
			}
		}
	}

	#endregion

	#region Properties
	private const string m_secretKey = @"YOUR_SECRET_KEY";

	private static Version m_versionClient = new Version(ServerInterface.Version());
	private static Version m_versionRequired = new Version("0.0.1"); // Initialize version number to a low number,
																	 // so when server connection fail, we won't
																	 // request user update a new version of app.
																	 // And the user are allow to play offline or
																	 // with a out-of-date version.

	// * Server time synchronization
	private static long m_tLastSyncedServerTime = 0;
	private static long m_tLastSyncedTimeSinceStartup = 0;

	// * CWebRequest monitor delegate for the purpose like network debugging.
	private static Action<CWebServiceResult> m_fnRequestMonitor = null;
	#endregion
}
