/*
 * A daemon that queues CWebRequest objects and polls them every frame, turning finished or
 * timed-out requests into CWebResponse callbacks. Requests are queued only while isAsyncMode is on
 * and are dropped otherwise. Cookie helpers forward to CWebCommon. Awake sets a certificate check
 * that accepts a server only when there are no SSL policy errors.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// CWebRequestManager
public class CWebRequestManager : CDaemon<CWebRequestManager>
{
    #region ==========Static Variable==========
    private static bool m_bAsyncMode = true;
    /// <summary>
    /// Timeout in the same units as each request's fTimepassed; the default is 5.
    /// </summary>
    private static float m_fTimeout = 5;
    #endregion

    #region ==========Static Property==========
    static public float fTimeout { get { return m_fTimeout; } set { m_fTimeout = value; } }
    static public bool isAsyncMode { get { return m_bAsyncMode; } set { m_bAsyncMode = value; } }
    #endregion

    #region ==========Private Variable==========
    private List<CWebRequest> m_requestList = new List<CWebRequest>();
    #endregion

    #region ==========Static Function==========
    static public string GetCookieHeader(string url)
    {
        return CWebCommon.GetCookieHeader(url);
    }

    static public void SetCookies(string url, System.Net.CookieCollection cookies)
    {
        CWebCommon.SetCookies(url, cookies);
    }
    #endregion

    #region ==========Unity Function==========
    void Awake()
    {
        // This replaces the process-wide certificate validation callback for every connection.
        System.Net.ServicePointManager.ServerCertificateValidationCallback = (a,b,c,d) => { return d == System.Net.Security.SslPolicyErrors.None; };
    }

    void OnDestroy()
    {
        m_requestList.Clear();
    }

    void OnDisable()
    {
        if (this.enabled)
        {
            m_requestList.Clear();
        }
        return;
    }

    void Update()
    {
        // Finished requests are gathered first and handled after the scan, because removing from
        // m_requestList while iterating it would throw.
        var finishRequests = new List<CWebRequest>();

        foreach (var request in m_requestList)
        {
            if (request.isDone)
            {
                finishRequests.Add(request);
                continue;
            }
            
            // A timed-out request is disposed, yet it still gets a response and a callback built
            // from it.
            if (request.fTimepassed > m_fTimeout)
            {
                request.Dispose();
                finishRequests.Add(request);
                continue;
            }
        }

        foreach (var request in finishRequests)
        {
            var response = new CWebResponse(request);
            _DebugLog(request, response);

            if (request.fnCallBack != null)
            {
                // The callback runs before the removal. Any request it queues is added safely,
                // because the list is no longer being enumerated.
                request.fnCallBack(response);
            }
            m_requestList.Remove(request);
        }
    }

    private void _Request(CWebRequest request)
    {
        // With async mode off, or a null request, nothing is queued and no callback will ever run.
        if (isAsyncMode && request != null)
        {
            m_requestList.Add(request);
        }
    }
    #endregion

    #region ==========Static Function - Public Request==========
    static public void Request(CWebRequest request)
    {
        Instance._Request(request);
    }

    static public void Request(string sURL)
    {
        // Default Request use POST method
        Request(new CWebRequest(sURL, null, null, "POST", null));
    }

    static public void Request(string sURL, Dictionary<string, string> sParams)
    {
        // Default Request use POST method
        Request(new CWebRequest(sURL, sParams, null, "POST", null));
    }

    static public void Request(string sURL, Dictionary<string, string> sParams, Action<CWebResponse> fnCallBack)
    {
        // Default Request use POST method
        Request(new CWebRequest(sURL, sParams, fnCallBack, "POST", null));
    }

    static public void Request(string sURL, Dictionary<string, string> sParams, Action<CWebResponse> fnCallBack, string sMethod)
    {
        Request(new CWebRequest(sURL, sParams, fnCallBack, sMethod, null));
    }

	static public void Request(string sURL, Dictionary<string, string> sParams, Action<CWebResponse> fnCallBack, string sMethod, string[] sCustomInfos)
	{
		Request(new CWebRequest(sURL, sParams, fnCallBack, sMethod, sCustomInfos));
	}
    #endregion

    #region ==========Debug Function==========
    public static void _DebugLog(CWebRequest request, CWebResponse response)
    {
    }
    #endregion
}
