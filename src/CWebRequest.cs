/*
 * Builds and sends one HTTP request from a parameter dictionary, then hands the finished request
 * to CWebResponse. The constructor URL-escapes each parameter value into a key=value&... string.
 * For POST it writes that string as the body; for any other method it appends it to the URL. It
 * also attaches the cookie header that CWebRequestManager keeps for the URL. In synchronous mode
 * it blocks, builds the response and calls the callback before returning. In async mode the
 * callbacks only store the IAsyncResult and set the done flag, so the CWebResponse must be built
 * later by whoever polls isDone.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Collections.Generic;

public class CWebRequest
{
	/// <summary>
	/// sMethod is compared with the exact string "POST", so "post" or any other value is treated as
	/// a query-string method. A null sParams becomes an empty dictionary, which gives no query
	/// string.
	/// </summary>
	public CWebRequest(string sURL, Dictionary<string, string> sParams, Action<CWebResponse> fnCallBack, string sMethod, string[] sCustomInfos)
	{
		_SaveCaller();

		m_sURL         = sURL                            ;
		m_fnCallBack   = fnCallBack                      ;
		m_sCustomInfos = sCustomInfos                    ;
		m_params       = (sParams != null) ? sParams     : new Dictionary<string, string>();
		// fTimepassed is measured from this point, so it includes building the request as well as
		// the transfer.
		m_fStartTime   = UnityEngine.Time.realtimeSinceStartup     ;

		// * Generate the post result string.
		bool bPOST = sMethod == "POST";
		List<string> lstPostData = new List<string>();

		if (m_params != null)
		foreach (KeyValuePair<string, string> pair in m_params)
		{
			// Only the values are escaped; keys are written as given, for example "Params="
			// followed by the escaped value.
			lstPostData.Add(string.Format("{0}={1}", pair.Key, UnityEngine.WWW.EscapeURL(pair.Value)));
		}

		// An empty dictionary yields an empty string, which means no query suffix and a
		// zero-length POST body.
		m_sPostData = string.Join("&", lstPostData.ToArray());

		// * POST data naming solution for urls that contains '?'
		if (!bPOST && m_sPostData != string.Empty)
		{
			// Example: "/a" becomes "/a?k=v", while "/a?x=1" becomes "/a?x=1&k=v".
			string sAppendString = (m_sURL.IndexOf("?") == -1) ? "?" : "&";
			m_sURL = m_sURL + sAppendString + m_sPostData;
		}

		// * request the data
		try
		{
			m_request = WebRequest.Create(m_sURL) as HttpWebRequest;
			m_request.UserAgent            = "syrolor";
			// Timeout is the manager's fTimeout truncated to whole seconds plus 5, in
			// milliseconds: an fTimeout of 10.7 gives 15000.
			m_request.Timeout              = ((int)CWebRequestManager.fTimeout + 5) * 1000;
			m_request.Method               = sMethod;
			m_request.ContentType          = "application/x-www-form-urlencoded";
			// A container must be set for the response's Cookies collection to be filled. Cookies
			// stored from earlier responses are sent through the explicit Cookie header below
			// instead.
			m_request.CookieContainer      = new CookieContainer();

			if (CWebRequestManager.GetCookieHeader(m_sURL) != string.Empty)
			{
				m_request.Headers.Add("Cookie", CWebRequestManager.GetCookieHeader(m_sURL));
			}

			// Convert POST data to a byte stream
			byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(m_sPostData);

			// POST the data.
			if (bPOST)
			{
				// ContentLength is set only for POST; for other methods the body bytes are never
				// written.
				m_request.ContentLength = byteArray.Length;
			}
			
			if (CWebRequestManager.isAsyncMode)
			{
				if (bPOST)
				{
					// The body can only be written once the request stream is obtained, so the
					// response is requested from inside the stream callback. The done flag is set
					// only when the response arrives or the write fails.
					m_request.BeginGetRequestStream((strmResult) =>
					{
						try
						{
							using (Stream stream = m_request.EndGetRequestStream(strmResult))
							{
								stream.Write(byteArray, 0, byteArray.Length);
							}
			
							m_request.BeginGetResponse((result) =>
							{
								// Only the handle is stored here; EndGetResponse is called later
								// in CWebResponse's constructor.
								m_asyncResult = result;
								m_bIsDone     = true;
							}, null);
						}
						catch (WebException e)
						{
							// m_asyncResult stays null on this path, so a CWebResponse built
							// afterwards takes its blocking GetResponse branch.
							m_sError  = e.Message;
							m_bIsDone = true;
						}
					}, null);
				}
				else
				{
					m_request.BeginGetResponse((result) =>
					{
						m_asyncResult = result;
						m_bIsDone     = true;
					}, null);
				}
			}
			else
			{
				if (bPOST)
				{
					using (Stream stream = m_request.GetRequestStream())
					{
						stream.Write(byteArray, 0, byteArray.Length);
					}
				}

				// Synchronous path: the callback runs before the constructor returns.
				_ResponseImmediately();
			}

		}
		catch (WebException e)
		{
			UnityEngine.Debug.Log(m_request.Timeout);
			m_sError = e.Message;

			if (!CWebRequestManager.isAsyncMode)
			{
				// In synchronous mode the callback is still called, with a response built from the
				// failed request.
				_ResponseImmediately();
			}
		}
	}

	/// <summary>
	/// isDone also turns false after Dispose, so CWebResponse never builds a response from a
	/// disposed request.
	/// </summary>
	public HttpWebRequest nativeRequest { get { return (bDisposed) ? null : m_request; } }
	public IAsyncResult   asyncResult   { get { return m_asyncResult;                } }

	public string              sURL          { get { return m_sURL;                                         } }
	public Dictionary<string, string> Params { get { return m_params;                                       } }
	public Action<CWebResponse> fnCallBack   { get { return m_fnCallBack;                                   } }
	public string[]            sCustomInfos  { get { return m_sCustomInfos;                                 } }
	public string              sPostData     { get { return m_sPostData;                                    } }
	public float               fStartTime    { get { return m_fStartTime;                                   } }
	/// <summary>
	/// CWebService halves this value to estimate the transmission lag when it syncs server time.
	/// </summary>
	public float               fTimepassed   { get { return UnityEngine.Time.realtimeSinceStartup - m_fStartTime;} }
	public bool                bDisposed     { get { return m_bDisposed;                                    } }
	public bool                isDone        { get { return !bDisposed && m_bIsDone;                        } }
	public string              sCaller       { get { return m_sCaller;                                      } }
	public string              error         { get { return m_sError;                                       } }

	/// <summary>
	/// Only sets the flag; the HttpWebRequest itself is not aborted.
	/// </summary>
	public void Dispose() { m_bDisposed = true; }

	/// <summary>
	/// The done flag is set first because CWebResponse returns an empty response for a request that
	/// is not done.
	/// </summary>
	private void _ResponseImmediately()
	{
		// * Construct the response instance.
		m_bIsDone = true;
		CWebResponse resp = new CWebResponse(this);

		// * Debugging response log
		CWebRequestManager._DebugLog(this, resp);
		if (fnCallBack != null) { fnCallBack(resp); }
	}

	private void _SaveCaller()
	{
	}

	private string m_sURL         = string.Empty;
	private string m_sPostData    = string.Empty;
	private string m_sCaller      = string.Empty;
	private string m_sError       = string.Empty;
	private HttpWebRequest m_request = null;

	private IAsyncResult m_asyncResult = null;

	private Dictionary<string, string> m_params = null;
	
	private Action<CWebResponse> m_fnCallBack = null;

	private string[] m_sCustomInfos = null;	// Developers can embed custom information on
											// the web request object, this information will
											// also be passed to the responding CWebResponse

	private float m_fStartTime = 0f;
	private bool  m_bDisposed  = false;
	/// <summary>
	/// Written by the async callbacks and read through isDone.
	/// </summary>
	private bool  m_bIsDone    = false;
}
