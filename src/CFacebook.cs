/*
 * Wraps Facebook login state and Graph API calls in a single daemon instance reached through
 * static members. The SDK reports a token through OnAccessTokenUpdated, which stores it, loads the
 * user's info and then fires the callbacks queued by Login. Every request goes through the
 * _GraphAPI coroutine. It appends the token, classifies errors, and on an auth failure can queue
 * one retry to run after the next login. Results go to caller callbacks and to a log entry with
 * the token masked.
 */
using UnityEngine;
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

/////////////////////////////////////////////////////////////////////
// 封裝 Facebook Unity SDK 功能
// [問題] 在 Unity 裡無法使用 AppID + Secret 換取 Oauth Access Token
//        https://developers.facebook.com/docs/howtos/login-using-facebook-with-unity
//
// 推薦參考以下做法直接向 Facebook 請求 Access Token (存進 Constant)
// * Login URL:
//   https://connect.unity.com/1.0/external_login.html?external_provider=facebook&redirect_uri=YOUR_DEEP_LINKING_URL/app&response_type=token&scope=publish_actions,user_about_me
//
// * 請求方式 (GET):
//   https://graph.facebook.com/v1.0/oauth/access_token?client_id=YOUR_APP_ID&client_secret=YOUR_APP_SECRET&grant_type=client_credentials
//
public class CFacebook : CDaemon<CFacebook>
{
    // Facebook data
    private const string m_sGraphURL   = "https://graph.facebook.com";
    /// <summary>
    /// Every Graph request is built on this "me" URL, so paths are relative to the logged-in user.
    /// </summary>
    private const string m_sGraphURLMe = "https://graph.facebook.com/me/";
    private static string m_sAppID = string.Empty;
    private static string m_sRedirectURI = string.Empty;

    // Authorization
    private bool     m_bAuthed;
    /// <summary>
    /// Holds the value after the comma in the SDK token string, or 0 when none is given.
    /// </summary>
    private long     m_lExpiration;
    private string   m_sAccessToken;
    private string   m_sLastResult;
    /// <summary>
    /// Defaults to the single permission "publish_actions"; nothing in this class adds to it.
    /// </summary>
    private List<string> m_permissions;

    // User info
    private Dictionary<string, string> m_userInfos;
    private Dictionary<string, string> m_friendList;

    public static string appID { set { m_sAppID = value; } }
    public static string redirectURI { set { m_sRedirectURI = value; } }
    public static bool   isAuthed    { get { return Instance.m_bAuthed; } }
    public static long   expiresAt   { get { return Instance.m_lExpiration; } }
    public static string acessToken  { get { return Instance.m_sAccessToken; } }
    public static string userID      { get { return Instance.UserInfo("id"); } }
    public static string userName    { get { return Instance.UserInfo("name"); } }
    public static string lastResult { get { return Instance.m_sLastResult; } }
    public static List<string> permissions { get { return Instance.m_permissions; } }
    public static Dictionary<string, string> userInfos { get { return Instance.m_userInfos; } }
    public static Dictionary<string, string> friendList { get { return Instance.m_friendList; } }

    // Login user info
    private string UserInfo(string key)
    {
        // Returns an empty string for a missing key, so userID and userName stay empty until user
        // info has loaded.
        return m_userInfos.ContainsKey(key) ? m_userInfos[key] : string.Empty;
    }

    // 0. 初始化變數
    private Action<bool> m_fnLoginCallback;
    public CFacebook()
    {
        m_sAccessToken = string.Empty;
        m_sLastResult  = string.Empty;

		m_permissions = new List<string>() { "publish_actions" };

		m_userInfos = new Dictionary<string, string>();
        m_friendList = new Dictionary<string, string>();
    }

    // 每次重新登入，需歸零變數
    private void Reset()
    {
        // Also drops any queued login callbacks, so requests waiting to retry after a login are
        // discarded.
        m_bAuthed = false;
        m_lExpiration = 0;

        m_sAccessToken = string.Empty;
        m_sLastResult = string.Empty;
        m_fnLoginCallback = null;

        m_userInfos.Clear();
        m_friendList.Clear();
    }

    // 1. User 登入，透過 FB SDK 網頁頁面
    public static void Login()
    {
        Login(null);
    }
    /// <summary>
    /// Login, will callback with result only after login completed
    /// (from browser or deep linking back to app)
    /// </summary>
    /// <param name="fnCallback"> fnCallback -> bool, is login or not?</param>
    public static void Login(Action<bool> fnCallback)
    {
        Create();
        // Only stores the callback; it fires later from OnAccessTokenUpdated. A second Login
        // before then adds its callback, so both are invoked.
        Instance.m_fnLoginCallback += fnCallback;
	}

    // 2. User 登出，釋放資源
    public static void Logout()
    {
        Create();
        Instance.Reset();
    }

    // FB SDK callback
    private void OnAccessTokenUpdated(string sAccessToken)
    {
        // Expects the token, optionally followed by a comma and the expiry, e.g. "abc,1400000000"
        // gives token "abc" and expiry 1400000000.
        string[] sTokenInfo = sAccessToken.Split(',');
		m_sAccessToken = sTokenInfo[0];
        m_lExpiration  = sTokenInfo.Length > 1 ? Convert.ToInt64(sTokenInfo[1]) : 0;

		// The assignment inside the condition sets the authed flag: any non-empty token counts as
		// logged in.
		if (m_bAuthed = (m_sAccessToken != string.Empty))
        {
            // The login callbacks fire only after the user info request finishes, and they fire
            // whether or not that request succeeded.
            _GetUserInfo(false, delegate(bool bOK, string result)
            {
                _OnLoginCallback();
            });
        }
        else
        {
			// Callbacks must run before Reset, because Reset clears them and the callers would
			// never hear of the failed login.
			_OnLoginCallback();
            Reset();
        }
    }

    // Login callback, when all process has finished
    private void _OnLoginCallback()
    {
        // Invokes every queued callback once with the current auth state, then clears them all.
        if (m_fnLoginCallback != null)
        {
			m_fnLoginCallback(m_bAuthed);
            m_fnLoginCallback = null;
        }
    }

    // De-authorize the App
    public static string DelPermissions()
    {
        string sResult = string.Empty;
        try
        {
            string sURL = m_sGraphURLMe + "permissions?access_token=" + acessToken;
            HttpWebRequest request = WebRequest.Create(sURL) as HttpWebRequest;
            request.Method = "DELETE";
            using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
            {
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    sResult = reader.ReadToEnd();
                }
            }
        }
        catch (WebException e)
        {
            sResult = e.Message;
        }
        return sResult;
    }

    // FB Graph API
    IEnumerator _GraphAPI(string path, WWWForm post, bool bRetry, Action<bool, string> fnCallback)
    {
        // Fails at once through the callback when there is no network or no login, without sending
        // a request.
        if (isConnectedToInternet == false || isAuthed == false)
        {
            if (fnCallback != null)
            {
                string strError = (isConnectedToInternet == false) ? "Internet not available" : "Not authed";
                fnCallback(false, strError);
            }
            yield break;
        }

        string caller        = GetCallStack(3);
        // Picks the separator for the token: "friends" becomes "me/friends?access_token=…", while
        // "?fields=…" becomes "me/?fields=…&access_token=…".
        string questionMark  = (path.IndexOf("?") == -1) ? "?" : "&";
        string url = m_sGraphURLMe + path + questionMark + "access_token=" + acessToken;
        // A null form sends a GET, and a form sends a POST.
        WWW    www = (post == null) ? new WWW(url) : new WWW(url, post);
        yield return www;

        int errorCode = 0;
        // The last result holds the transport error text when there is one, otherwise the response
        // body.
        string result = (m_sLastResult = (www.error != null) ? www.error : www.text);

        Dictionary<string, object> jsonObj = MiniJSON.Json.Deserialize(result) as Dictionary<string, object>;
        if ((jsonObj != null) && jsonObj.ContainsKey("error"))
        {
            Dictionary<string, object> errorObj = jsonObj["error"] as Dictionary<string, object>;
            if (errorObj.ContainsKey("code"))
            {
                errorCode = Convert.ToInt32(errorObj["code"]);
            }
        }
        bool bValid = true;
        // Error codes 190 and 102, or a result starting with "400", clear the auth flag. Codes 10
        // and 201 to 299, or a "403" result, mark the result invalid but keep the login.
        if ((errorCode == 190) || (errorCode == 102) || result.StartsWith("400"))
        {
            bValid = m_bAuthed = false;
        }
        else if ((errorCode == 10) || ((errorCode > 200) && (errorCode <= 299)) || result.StartsWith("403"))
        {
            bValid = false;
        }

        // An invalid result with retry allowed is not reported yet. The request is queued to rerun
        // after the next login completes, with retry turned off so it can repeat at most once.
        if ((bValid == false) && bRetry)
        {
            m_fnLoginCallback += (bool bOK) =>
            {
                StartCoroutine(_GraphAPI(path, post, false, fnCallback));
            };
        }
        else if (fnCallback != null)
        {
            // Success means the result parsed as a JSON object and has no "error" key.
            fnCallback((jsonObj != null) && (jsonObj.ContainsKey("error") == false), result);
        }
        _DebugLog(caller, www, post);
    }

    // Debug log - result
    private void _DebugLog(string caller, WWW www, WWWForm post)
    {
        StringBuilder oStringBuilder = new StringBuilder();

        string sURL = www.url;
        int iTokenPos = sURL.IndexOf("access_token=");
        if (iTokenPos >= 0)
        {
            // Everything from the token onward is replaced with "***", so any query text after the
            // token is also left out of the log.
            sURL = sURL.Substring(0, iTokenPos) + "access_token=***";
        }
        oStringBuilder.AppendLine("[URL] " + sURL);
        if (www.error != null)
        {
            oStringBuilder.AppendLine("[Error] " + www.error);
        }
        else if (www.text != null)
        {
            oStringBuilder.AppendLine("[Result] " + www.text);
        }
        if (post != null)
        {
            oStringBuilder.AppendLine("[Post Headers]");
            foreach (DictionaryEntry post_header in post.headers)
            {
                oStringBuilder.AppendFormat("\t{0}: {1}\n", post_header.Key, post_header.Value);
            }
        }
	    oStringBuilder.AppendLine("[Caller] " + caller);
	    UnityEngine.Debug.Log(oStringBuilder.ToString());
    }

    // 取得登入 User 資訊
    private void _GetUserInfo(bool bRetry, Action<bool, string> fnCallback)
    {
        // On success replaces the stored user info with each top-level JSON field of the response,
        // converted to a string, and then calls the given callback.
        StartCoroutine(_GraphAPI("?fields=id,name,gender,timezone,locale", null, bRetry, delegate(bool bOK, string result)
        {
            if (bOK)
            {
                Instance.m_userInfos.Clear();
                Dictionary<string, object> jsonObj = MiniJSON.Json.Deserialize(result) as Dictionary<string, object>;
                foreach (KeyValuePair<string, object> pair in jsonObj)
                {
                    Instance.m_userInfos.Add(pair.Key, pair.Value.ToString());
                }
            }
            if (fnCallback != null)
            {
                fnCallback(bOK, result);
            }
        }));
    }

    // 抓取當前畫面 (需在 WaitForEndOfFrame 後執行)
    IEnumerator _PostScreenshot(string message, Action<bool, string> fnCallback)
    {
        // Waits until the frame has finished rendering so ReadPixels captures the complete screen.
        yield return new WaitForEndOfFrame();

        // RGB24 is one of the two formats PostPhoto accepts.
        Texture2D tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0);
        tex.Apply();

        PostPhoto(tex, message, fnCallback);
        // The texture can be destroyed here because PostPhoto has already encoded it to PNG before
        // returning.
        Destroy(tex);
    } 

    // 判斷網路是否可以連線
    private bool isConnectedToInternet
    {
        get { return (Application.internetReachability != NetworkReachability.NotReachable); }
    }

    // 取得當前呼叫堆疊，iSkipFrame 為需略過的 Frame
    private string GetCallStack(int iSkipFrame)
    {
        List<string> oCallerList = new List<string>();
        StackTrace oStackTrace = new StackTrace(true);
        // Starts at frame 1 + iSkipFrame, e.g. 4 when skipping 3, and joins each remaining frame
        // as "Method@file" separated by " / ".
        for (int i = 1 + iSkipFrame; i < oStackTrace.FrameCount; ++i)
        {
            string fileName = Path.GetFileName(oStackTrace.GetFrame(i).GetFileName());
            oCallerList.Add(string.Format("{0}@{1}", oStackTrace.GetFrame(i).GetMethod().Name, fileName == null ? string.Empty : fileName));
        }

        return string.Join(" / ", oCallerList.ToArray());
    }

    // Custom request, see http://developers.facebook.com/docs/reference/api/
    public static void GraphAPI(string path, WWWForm post, Action<bool, string> fnCallback)
    {
        Instance.StartCoroutine(Instance._GraphAPI(path, post, true, fnCallback));
    }

    // Get login user information
    public static void GetUserInfo(Action<bool, string> fnCallback)
    {
        Instance._GetUserInfo(true, fnCallback);
    }

    // Get User 朋友清單
    public static void Friends(Action<bool, string> fnCallback)
    {
        GraphAPI("friends", null, delegate(bool bOK, string result)
        {
            if (bOK)
            {
                Instance.m_friendList.Clear();
                Dictionary<string, object> friendObj = MiniJSON.Json.Deserialize(result) as Dictionary<string, object>;
                // Each entry under "data" is stored as id to name, and a repeated id overwrites
                // the earlier name.
                List<object> friendList = friendObj["data"] as List<object>;
                foreach (object item in friendList)
                {
                    Dictionary<string, object> friend = item as Dictionary<string, object>;
                    Instance.m_friendList[friend["id"].ToString()] = friend["name"].ToString();
                }
            }
            if (fnCallback != null)
            {
                fnCallback(bOK, result);
            }
        });
    }

    // Feed a message to Facebook
    public static void Feed(string message, Action<bool, string> fnCallback)
    {
        // Rejects a null or empty message before any request is made and reports the error through
        // the callback.
        if (string.IsNullOrEmpty(message))
        {
            string err = "Empty message is not allowed";
            UnityEngine.Debug.Log("[CFacebook::Feed] " + err);
            if (fnCallback != null)
            {
                fnCallback(false, err);
            }
            return;
        }
        WWWForm post = new WWWForm();
        post.AddField("message", message);
        GraphAPI("feed", post, fnCallback);
    }

    // Post a picture to Facebook
    public static void PostPhoto(Texture2D texture, string message, Action<bool, string> fnCallback)
    {
        // Only ARGB32 and RGB24 textures are accepted; the image is sent as a PNG file named
        // "photo.png" in the "source" field.
        if ((texture.format != TextureFormat.ARGB32) && (texture.format != TextureFormat.RGB24))
        {
            string err = "Unsupported image format - the texture needs to be ARGB32 or RGB24";
            UnityEngine.Debug.Log("[CFacebook::PostPhoto] " + err);
            if (fnCallback != null)
            {
                fnCallback(false, err);
            }
            return;
        }
        byte[] bytes = texture.EncodeToPNG();
        WWWForm post = new WWWForm();
        post.AddField("message", message);
        post.AddBinaryData("source", bytes, "photo.png", "image/png");
        GraphAPI("photos", post, fnCallback);
    }

    // ReadPixels; Application.CaptureScreenshot(sFile);
    public static void PostScreenshot(string message, Action<bool, string> fnCallback)
    {
        Instance.StartCoroutine(Instance._PostScreenshot(message, fnCallback));
    }
}
