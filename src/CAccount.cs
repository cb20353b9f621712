/*
 * Manages the player's account session from one static state field: credential check, login with
 * the returned code, registration, password reset and logout. Authenticate, ResetPassword and
 * Register start only from none, and Logout only from authed or logged_in. Asynchronous web
 * callbacks move the state on and report each outcome to every registered handler. Each report
 * carries an eEvent and a localized message picked by _ResponseMsg. The remembered account,
 * password and auto-login flag are kept in PlayerPrefs. A handler added in Awake hands
 * LoginSuccess or LoginFail to the one-shot callback stored by AutoLogin.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

public class CAccount : CDaemon<CAccount>
{
    #region ==========Public Enum==========
    /// <summary>
    /// Session progress. Authenticate sets authed after the credential check succeeds, and _Login
    /// then moves it through logging_in to logged_in.
    /// </summary>
    public enum eState
    {
        none,
        authing,
        authed,
        registering,
        logging_in,
        logged_in,
        logging_out,
        reset_password,
    }

    /// <summary>
    /// Selects which message table _ResponseMsg searches for a numeric id; the same id can mean
    /// different things under different interfaces.
    /// </summary>
    public enum eInterface
    {
        auth,
        logout,
        inner_auth,
        register,
        reset_password,
    }

    /// <summary>
    /// Every event is raised with the string from _ResponseMsg as its object argument, so handlers
    /// can show it directly.
    /// </summary>
    public enum eEvent
    {
        LoginSuccess,
        LoginFail,
        LoggedOut,
        RegisterSuccess,
        RegisterFail,
        ResetPasswordSuccess,
        ResetPasswordFail,
    }
    #endregion

    #region ==========Public Variable==========
    public bool m_bTest = false;
    #endregion

	#region ==========Private Variable==========
    private string m_editString = "input here";
    #endregion

    #region ==========Static Variable==========
    /// <summary>
    /// Read once when the class is first used: the text of the Platform resource, trimmed. Every
    /// account endpoint path is appended to it. If the resource is missing, the cast yields null
    /// and the static initializer throws.
    /// </summary>
    static private string m_sBaseURL = (Resources.Load("Platform") as TextAsset).text.Trim();
    /// <summary>
    /// Appended after the login and register endpoint paths as their query string.
    /// </summary>
    static private string m_sQueryStr = "?client_id=YOUR_CLIENT_ID&redirect_uri=http://game-service.example/K2_WebService_global/Login.php&response_type=code";

    static private eState m_eState = eState.none;
    static private string m_sCharacterID = string.Empty;
    static private string m_sCharacterName = string.Empty;
    /// <summary>
    /// One-shot callback set by AutoLogin. Whoever invokes it nulls it, so it fires at most once
    /// per attempt.
    /// </summary>
    static private Action<bool> m_fnLoginResult = null;
    /// <summary>
    /// Kept in the order added; _OnEvent calls each one synchronously.
    /// </summary>
    static private List<Action<eEvent, object>> m_fnEventHandlerList = new List<Action<eEvent, object>>();
    #endregion

    #region ==========Property==========
    static public eState state { get { return m_eState; } }
    static public string characterID { get { return m_sCharacterID; } }
    static public string characterName { get { return m_sCharacterName; } }
    static public bool isLoggedIn { get { return (m_eState == eState.logged_in); } }
    static public bool autoLogin 
    {
        // Stored as an int with 0 meaning off, so a missing key reads as off.
        get { return PlayerPrefs.GetInt("autoLogin", 0) != 0; }
        set
        {
            // Saved at once so the choice is on disk before any later crash or quit.
            PlayerPrefs.SetInt("autoLogin", value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    static public string account
    {
        get { return PlayerPrefs.GetString("account", string.Empty); }
        set
        {
            PlayerPrefs.SetString("account", value);
            PlayerPrefs.Save();
        }
    }

    static public string password
    {
        // Authenticate writes this only while autoLogin is on. A failed login, or a logout with
        // autoLogin off, sets it back to empty.
        get { return PlayerPrefs.GetString("password", string.Empty); }
        set
        {
            PlayerPrefs.SetString("password", value);
            PlayerPrefs.Save();
        }
    }
    #endregion

    #region ==========Static Function==========
    /// <summary>
    /// Null and already-added handlers are ignored, so a handler added twice still runs once per
    /// event.
    /// </summary>
    static public void AddEventHandler(Action<eEvent, object> fnEventHandler)
    {
        if ((fnEventHandler != null) && !m_fnEventHandlerList.Contains(fnEventHandler))
        {
            m_fnEventHandlerList.Add(fnEventHandler);
        }
    }

    static public void RemoveEventHandler(Action<eEvent, object> fnEventHandler)
    {
        m_fnEventHandlerList.Remove(fnEventHandler);
    }

    /// <summary>
    /// Handlers run in the order they were added, inside whatever callback raised the event.
    /// </summary>
    static private void _OnEvent(eEvent e, object o)
    {
        foreach (var fnEvent in m_fnEventHandlerList)
        {
            fnEvent(e, o);
        }
    }
    #endregion

    #region ==========Static Function - Account==========
    /// <summary>
    /// Calls Create first, then starts Authenticate only when not logged in, auto-login is on, and
    /// both stored values are non-empty. The callback is stored only after Authenticate accepts,
    /// and the response arrives later. It returns false whenever nothing was started, so the caller
    /// must handle that case itself.
    /// </summary>
    static public bool AutoLogin(Action<bool> fnLoginResult)
    {
        Create();

        // Only when the account and password were remembered
        if (!isLoggedIn && 
            autoLogin && 
            !string.IsNullOrEmpty(account) && 
            !string.IsNullOrEmpty(password) && 
            Authenticate(account, password))
        {
            m_fnLoginResult = fnLoginResult;
            return true;
        }
        return false;
    }

    static public bool Authenticate(string acct, string pw)
    {
        // Only one account operation can run at a time; any other state rejects the call without
        // raising an event.
        if (m_eState != eState.none)
        {
            return false;
        }

        m_eState = eState.authing;
        // Cookies left from an earlier session are dropped before the new login request goes out.
        CWebCommon.ClearCookies();

        var sParams = new Dictionary<string, string>()
        {
            { "username", acct },
            { "password", pw },
        };

        // Sent as a POST; the callback runs later, when the request manager finds the request done
        // or timed out.
        CWebRequestManager.Request(m_sBaseURL + "login_ajaxcode.html" + m_sQueryStr, sParams, (resp) =>
        {
            if (!resp.IsOK)
            {
                // -1 selects the network-exception text.
                _OnLoginFail(-1);
                return;
            }

            if (resp.jsonValue.Get<bool>("valid"))
            {
                m_eState = eState.authed;
                // The account name is remembered after every successful check, the password only
                // when auto-login is on.
                account = acct;
                if (autoLogin)
                {
                    password = pw;
                }
                // _Login needs the state to be authed, which is set just above.
                _Login(resp.jsonValue.Get<string>("code"));
                Create();
            }
            else
            {
                // The no-argument overload passes id 1, which matches no auth case and so gives
                // the invalid-account-or-password text.
                _OnLoginFail();
            }
        });
        return true;
    }

    /// <summary>
    /// Validates the input locally, then sends the change request with GET. State returns to none
    /// as soon as any response arrives.
    /// </summary>
    static public bool ResetPassword(string acct, string pw, string new_pw, string new_pw2, string email)
    {
        if (m_eState != eState.none)
        {
            return false;
        }

        // Accounts are registered as e-mail addresses (see Register), so that form is let through too
        if (!new Regex("^[0-9a-zA-Z_]*$").IsMatch(acct) && !IsValidEmail(acct))
        {
            // -1 gives the alphanumeric-format message.
            _OnEvent(eEvent.ResetPasswordFail, _ResponseMsg(eInterface.reset_password, -1));
            return false;
        }

        // An empty account passes the regex because its * allows zero characters, so emptiness is
        // checked separately and reported as -2.
        if (string.IsNullOrEmpty(acct))
        {
            _OnEvent(eEvent.ResetPasswordFail, _ResponseMsg(eInterface.reset_password, -2));
            return false;
        }

        // Marks the state busy so that other account calls are rejected while the request is open.
        m_eState = eState.reset_password;

        var sParams = new Dictionary<string, string>()
        {
            { "username", acct },
            { "password", pw },
            { "new_password", new_pw },
            { "new_password_again", new_pw2 },
            { "email", email },
        };

        CWebRequestManager.Request(m_sBaseURL + "api/NotLoginPwdChange", sParams, (resp) =>
        {
            // State is reset before any event, so handlers can start a new account operation
            // straight away.
            m_eState = eState.none;
            if (!resp.IsOK)
            {
                _OnEvent(eEvent.ResetPasswordFail, _ResponseMsg(eInterface.reset_password, -4));
                return;
            }

            if (resp.jsonValue.Get<bool>("valid"))
            {
                _OnEvent(eEvent.ResetPasswordSuccess, _ResponseMsg(eInterface.reset_password, 0));
            }
            else
            {
                // With valid false and msgId 0, no event is raised at all.
                var msgID = resp.jsonValue.Get<int>("msgId");
                if (msgID != 0)
                {
                    _OnEvent(eEvent.ResetPasswordFail, _ResponseMsg(eInterface.reset_password, msgID));
                }
            }
        }, "GET");
        return true;
    }

    /// <summary>
    /// Turns the code from the credential check into a character session through the game web
    /// service. It returns at once unless the state is authed.
    /// </summary>
    static private void _Login(string code)
    {
        if (m_eState != eState.authed)
        {
            return;
        }

        m_eState = eState.logging_in;
        CWebService.Request("Login.php", new string[] { code }, (result) =>
        {
            // Success needs result true and a non-empty characterID. Anything else reports -2, the
            // login-fail text, through _OnLoginFail.
            var bResult = result.jsonValue.Get<bool>("result");
            var sCharacterID = result.jsonValue.Get<string>("characterID");
            var sCharacterName = result.jsonValue.Get<string>("characterName");

            if (bResult && !string.IsNullOrEmpty(sCharacterID))
            {
                m_sCharacterID = sCharacterID;
                m_sCharacterName = sCharacterName;
                m_eState = eState.logged_in;

                // Marks player data for upload; CWebAPI.UpdatePlayerData sends only while this
                // flag is set and the session is logged in.
                CWebAPI.IsPlayerDataDirty = true;
                // The upload is tried only when MPlayerPrefab.Login returns true.
                if (MPlayerPrefab.Login())
                {
                    CWebAPI.UpdatePlayerData();
                }

                Debug.Log("************ Logged In ************");
                // Awake's handler reacts to LoginSuccess by invoking and clearing the AutoLogin
                // callback.
                _OnEvent(eEvent.LoginSuccess, _ResponseMsg(eInterface.auth, 0));
            }
            else
            {
                _OnLoginFail(-2);
            }
        });
    }

    static private void _OnLoginFail()
    {
        _OnLoginFail(1);
    }

    /// <summary>
    /// Any login failure returns the state to none and erases auto-login and both stored values.
    /// AutoLogin therefore returns false until the user logs in again with auto-login switched back
    /// on.
    /// </summary>
    static private void _OnLoginFail(int iMsgID)
    {
        m_eState = eState.none;
        autoLogin = false;
        account = string.Empty;
        password = string.Empty;

        Debug.Log("############ Login Fail ############");
        _OnEvent(eEvent.LoginFail, _ResponseMsg(eInterface.auth, iMsgID));

        // Awake's handler normally invokes and clears the callback during the LoginFail event
        // above, so this branch acts only if no handler took it.
        if (m_fnLoginResult != null)
        {
            m_fnLoginResult(false);
            m_fnLoginResult = null;
        }
    }

    /// <summary>
    /// The input checks raise RegisterFail before the state check, so they report even while
    /// another operation is running. A busy state then returns without any event. The account must
    /// pass IsValidEmail; when it does not, id 30001 is reported.
    /// </summary>
    static public void Register(string acct, string nick, string pw, string pw2, string email)
    {
        if (string.IsNullOrEmpty(acct))
        {
            _OnEvent(eEvent.RegisterFail, _ResponseMsg(eInterface.register, -2));
            return;
        }

        if (string.IsNullOrEmpty(nick))
        {
            _OnEvent(eEvent.RegisterFail, _ResponseMsg(eInterface.register, -3));
            return;
        }

        if (!IsValidEmail(acct))
        {
            _OnEvent(eEvent.RegisterFail, _ResponseMsg(eInterface.register, 30001));
            return;
        }

        if (m_eState != eState.none)
        {
            return;
        }

        m_eState = eState.registering;

        var sParams = new Dictionary<string, string>()
        {
            { "username", acct },
            { "nickname", nick },
            { "password", pw },
            { "comfirmPassword", pw2 },
        };

        // Sent as a POST to the register endpoint with the same query string as login.
        CWebRequestManager.Request(m_sBaseURL + "register_ajax.html" + m_sQueryStr, sParams, (resp) =>
        {
            if (!resp.IsOK)
            {
                m_eState = eState.none;
                _OnEvent(eEvent.RegisterFail, _ResponseMsg(eInterface.register, -4));
                return;
            }

            var bValid = resp.jsonValue.Get<bool>("valid");
            var msgID = resp.jsonValue.Get<int>("msgId");
            // A failure without an id becomes -100. No register case matches -100, so it falls
            // through to the generic 170005 text.
            if (!bValid && msgID == 0)
            {
                msgID = -100;
            }

            // State must be none here, because the Authenticate call below only starts from none.
            m_eState = eState.none;
            if (bValid)
            {
                // Log in with the new account
                Authenticate(resp.orgRequest.Params["username"], resp.orgRequest.Params["password"]);
            }
            // RegisterSuccess is raised after the login request is queued, so handlers see it
            // before the login result arrives.
            _OnEvent(bValid ? eEvent.RegisterSuccess : eEvent.RegisterFail, _ResponseMsg(eInterface.register, msgID));
        });
    }

    /// <summary>
    /// Ends an authed or logged-in session and does nothing in any other state. Logout.php is
    /// requested only when logged_in, and cookies are cleared after that request is issued.
    /// </summary>
    static public void Logout()
    {
        if (m_eState != eState.authed && m_eState != eState.logged_in)
        {
            return;
        }

        if (isLoggedIn)
        {
            CWebService.Request("Logout.php");
        }

        m_eState = eState.logging_out;
        m_sCharacterID = string.Empty;
        m_eState = eState.none;
        CWebCommon.ClearCookies();

        // The stored values survive only with auto-login on. CWebAPI.Logout turns the flag off
        // first, so it erases them whenever a session was active.
        if (!autoLogin)
        {
            account = string.Empty;
            password = string.Empty;
        }

        _OnEvent(eEvent.LoggedOut, _ResponseMsg(eInterface.logout, 0));
    }

    static public bool IsValidEmail(string email)
    {
        return Regex.IsMatch(email,
            "^(?(\")(\"[^\"]+?\"@)|(([0-9a-z]((\\.(?!\\.))|[-!#\\$%&'\\*\\+/=\\?\\^`\\{\\}\\|~\\w])*)(?<=[0-9a-z])@))(?(\\[)(\\[(\\d{1,3}\\.){3}\\d{1,3}\\])|(([0-9a-z][-\\w]*[0-9a-z]*\\.)+[a-z0-9]{1,17}))$",
            RegexOptions.IgnoreCase);
    }
    #endregion

	#region ==========Unity Function==========
    /// <summary>
    /// Adds the handler that gives LoginSuccess or LoginFail to the pending AutoLogin callback
    /// exactly once, then creates the MProfile daemon. It also sets CWebService's request monitor:
    /// an AuthFail flag or a non-empty VersionRequired in a result forces Logout and clears
    /// cookies.
    /// </summary>
    void Awake()
    {
        AddEventHandler((e, o) =>
        {
            switch (e)
            {
                case eEvent.LoginSuccess:
                case eEvent.LoginFail:
                    if (m_fnLoginResult != null)
                    {
                        m_fnLoginResult(e == eEvent.LoginSuccess);
                        m_fnLoginResult = null;
                    }
                    break;
                case eEvent.RegisterSuccess:
                    break;
                case eEvent.RegisterFail:
                    break;
            }
        });

        CDaemon<MProfile>.Create();
        CWebService.fnRequestMonitor = (result) =>
        {
            if (result.jsonValue.Get<bool>("AuthFail") || 
                !string.IsNullOrEmpty(result.jsonValue.Get<string>("VersionRequired")))
            {
                Logout();
                CWebCommon.ClearCookies();
            }
        };
    }

    void Start()
    {
        // Logs contact-system events. HelperListResult expects an array whose entries 0 and 1 are
        // the friend and stranger helper lists.
        App.CContactSystem.AddEventHandler((e, o) =>
        {
            switch (e)
            {
                case App.CContactSystem.eEvent.Synced:
                    var contactList = (App.CContactListManager)o;
                    Debug.Log(contactList.ToString());
                    break;

                case App.CContactSystem.eEvent.HelperListResult:
                    var helperLists = (Dictionary<string, App.CContactListEntry>[])o;
                    var sb = new StringBuilder();
                    for (var i = 0; i < 2; i++)
                    {
                        sb.AppendLine(i == 0 ? "friend_helper:" : "stranger_helper:");
                        sb.AppendLine(App.ContactUtility.ToString(helperLists[i]));
                    }
                    Debug.Log(sb.ToString());
                    break;

                case App.CContactSystem.eEvent.SearchResult:
                    var searchResult = (Dictionary<string, App.CContactListEntry>)o;
                    Debug.Log(App.ContactUtility.ToString(searchResult));
                    break;

                case App.CContactSystem.eEvent.TooManyFriends:
                    var maxFriendNum = (int)o;
                    Debug.Log(string.Format("Too much friends to invite. MaxFriendNum:{0}", maxFriendNum));
                    break;
            }
        });
    }

    /// <summary>
    /// Turning async mode off makes CWebRequestManager drop any new requests instead of queuing
    /// them. The handler list is cleared last, after LoggedOut has been delivered.
    /// </summary>
    void OnApplicationQuit()
    {
        base.OnApplicationQuit();
        CWebRequestManager.isAsyncMode = false;
        
        Logout();
        CWebCommon.ClearCookies();
        m_fnEventHandlerList.Clear();
    }
    #endregion

    #region ==========Message Mapping==========
    /// <summary>
    /// Maps an interface and id to UI text; any id without a case ends at the 170005 text. Negative
    /// ids come from this class, and positive ids other than 0 are server msgId values or 30001
    /// from Register.
    /// </summary>
    static private string _ResponseMsg(eInterface e, int msgID)
    {
        switch(e)
        {
            case CAccount.eInterface.auth:
                // Any auth id other than 0, -1 and -2, for example the 1 from _OnLoginFail(), gets
                // the final invalid-input text.
                if (msgID == 0) return CommonData.UIContent(170001); // Login Success!
                else if (msgID == -1) return CommonData.UIContent(100012); // Network Exception.
                else if (msgID == -2) return CommonData.UIContent(170005); // Login Fail.
                else return CommonData.UIContent(170002); // Please enter valid account / nikcname or password.
            
            case CAccount.eInterface.logout:
                return CommonData.UIContent(170003); // Logout Success.
            
            case CAccount.eInterface.inner_auth:
                return CommonData.UIContent((msgID == 0) ? 170004 : 170005); // Inner Auth Success or Inner Auth Fail.

            case CAccount.eInterface.register:
                switch (msgID)
                {
                    case 0:     return CommonData.UIContent(170006); // Create a new account Successfully!
                    case 40003: return CommonData.UIContent(170007); // The [Account] is already occupied.
                    case 40002: return CommonData.UIContent(170008); // The [Nickname] is already occupied.
                    case 40001: return CommonData.UIContent(170009); // The [Email] is already occupied.
                    case 30002: return CommonData.UIContent(170011); // The [Verify Code] is error.
                    case 30001: return CommonData.UIContent(170018); // The [Email format] is error.
                    case 35002: return CommonData.UIContent(170031); // [Password Again] should not be empty.
                    case 35003: return CommonData.UIContent(170032); // [Password] is not the same twice.
                    case -1:    return CommonData.UIContent(170016); // Account should only be English Alpha-Numeric format.
                    case -2:    return CommonData.UIContent(170021); // Please enter [Account].
                    case -3:    return CommonData.UIContent(170020); // Please enter [Nickname].
                    case -4:    return CommonData.UIContent(100012); // Network Exception.
                }
                // Unlisted ids, such as -100, break out to the shared fallback below.
                break;

            case CAccount.eInterface.reset_password:
                switch (msgID)
                {
                    case 0:   return CommonData.UIContent(170030); // Your password has been changed.
                    case 11:  return CommonData.UIContent(170009); // The [Eamil] is already occupied.
                    case 12:  return CommonData.UIContent(170008); // The [Nickname] is already occupied.
                    case 13:  return CommonData.UIContent(170007); // The [Account] is already occupied.
                    case 15:  return CommonData.UIContent(170007); // Not allow [Account] of Guest.
                    case 21:  return CommonData.UIContent(170016); // Account should only be English Alpha-Numeric format.
                    case 22:  return CommonData.UIContent(170011); // The [Verify Code] is error.
                    case 23:  return CommonData.UIContent(170019); // The new [Password] and [Password Again] are not the same twice.
                    case 91:  return CommonData.UIContent(170018); // The [Email] format is error!
                    case 92:  return CommonData.UIContent(170018); // The [Email] format is error!
                    case -1:  return CommonData.UIContent(170016); // Account should only be English Alpha-Numeric format.
                    case -2:  return CommonData.UIContent(170021); // Please enter [Account].
                    case -4:  return CommonData.UIContent(100012); // Network Exception.
                }
                break;
        }
        return CommonData.UIContent(170005);
    }
    #endregion
}
