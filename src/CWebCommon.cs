/*
 * Keeps an in-memory cookie jar keyed by URL host, plus an internet-reachability check. All paths
 * on one host share that host's cookies, and ClearCookies empties every host at once, as CAccount
 * does on login and logout. GetCookieHeader renders a host's cookies as a Cookie header value.
 * CookesToJson turns a collection into a JSON list of one-entry objects mapping each name to its
 * unescaped value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CWebCommon
{
    #region ==========Static Variable==========
    static private Dictionary<string, System.Net.CookieCollection> m_mapCookies = new Dictionary<string, System.Net.CookieCollection>();
    #endregion

    #region ==========Static Property==========
    static public bool IsConnectedToInternet
    {
        get { return !(Application.internetReachability == NetworkReachability.NotReachable); }
    }
    #endregion

    #region ==========Static Function==========
    static public void ClearCookies()
    {
        m_mapCookies.Clear();
    }

    static public System.Net.CookieCollection GetCookies(string url)
    {
        // new Uri throws on a relative or malformed URL.
        var host = new Uri(url).Host;
        return m_mapCookies.ContainsKey(host) ? m_mapCookies[host] : null;
    }

    static public string GetCookieHeader(string url)
    {
        var cookies = GetCookies(url);
        if (cookies != null)
        {
            var cookieHeaders = new List<string>();
            foreach (System.Net.Cookie cookie in cookies)
            {
                cookieHeaders.Add(string.Format("{0}={1}", cookie.Name, cookie.Value));
            }
            // Pairs are joined as in a=1; b=2; an unknown host yields an empty string.
            return string.Join("; ", cookieHeaders.ToArray());
        }
        return string.Empty;
    }

    static public void SetCookies(string url, System.Net.CookieCollection cookie)
    {
        if (cookie != null)
        {
            var host = new Uri(url).Host;
            if (m_mapCookies.ContainsKey(host))
            {
                // Merges into the host's existing collection; a cookie with the same name, domain
                // and path replaces the old one.
                m_mapCookies[host].Add(cookie);
            }
            else
            {
                m_mapCookies[host] = cookie;
            }
        }
    }

    static public void DelCookies(string url)
    {
        m_mapCookies.Remove(new Uri(url).Host);
    }

    static public string CookesToJson(System.Net.CookieCollection cookies)
    {
        var cookieToPost = new List<Dictionary<string, string>>();
        foreach (System.Net.Cookie cookie in cookies)
        {
            cookieToPost.Add(new Dictionary<string, string>() { { cookie.Name, WWW.UnEscapeURL(cookie.Value) } });
        }
        return (MiniJSON.Json.Serialize(cookieToPost));
    }
    #endregion
}
