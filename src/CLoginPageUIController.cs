/////////////////////////////////////////////////////////////////
// 登入頁面UI控制
/////////////////////////////////////////////////////////////////

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the title screen: it shows localized captions and buttons for start game, login, more games
/// and report. On the first Update it plays the title music, runs the startup check and, if no
/// account is logged in, starts a silent login. A full-screen BoxCollider is added in front of the
/// page while a login, dialog or account operation is pending, and is destroyed when that finishes,
/// so m_modelCollider is the blocking state every flow shares. Account events refresh the login
/// caption. OnGUI draws the character name with a dynamic font while logged in, because the NGUI
/// label is hidden then.
/// </summary>
public class CLoginPageUIController : NGUIControlBase
{
    /// <summary>
    /// Set to this page's GameObject in every Awake, so the static popLoginMain can reach
    /// showLoginMain by message; a later page's Awake replaces it.
    /// </summary>
    private static GameObject m_instance = null;

    /// <summary>
    /// Null until the first OnGUI call that has a current camera; after that it is fixed for the
    /// life of the component.
    /// </summary>
    private Rect? nicknameRect;
    private GUIStyle nicknameStyle = new GUIStyle() { fontSize = 28, alignment = TextAnchor.MiddleCenter };
    /// <summary>
    /// Passed to DrawLabelWithDynamicFont with the "enable_shadow" key set to false.
    /// </summary>
    private KeyValuePair<string, object> uiOption = new KeyValuePair<string, object>("enable_shadow", false);
    
    private NGUIControlLabel m_lblStartGame; //3Start
    private NGUIControlLabel m_lblLogin; //5Login
    private NGUIControlLabel m_lblMoreGame; //6MoreGame
    private NGUIControlLabel m_lblReport;  //13Report
    private UILabel m_lblBlackMoreGame; //6MoreGame

    private NGUIControlLabel m_lblBlackWarning; //7BlackWarning
    private NGUIControlLabel m_lblWarning; //8Warning

    /// <summary>
    /// The input blocker shared by every flow. Null means no blocker is present, and each close
    /// path destroys it and sets it back to null.
    /// </summary>
    private BoxCollider m_modelCollider;    
    
    private Transform m_tfLoginNode;
    private Transform m_tfNickname;
    /// <summary>
    /// Kept from OnLocalization so that account events can restore the logged-out caption without a
    /// localization object.
    /// </summary>
    private string m_strUICaption2102;

    /// <summary>
    /// Startup state: 2 waits for a click, 3 runs the startup work once and moves to 4, and 4
    /// re-adds the blocker while an account operation is in progress.
    /// </summary>
    private int m_iStep;
    /// <summary>
    /// Stays false until the startup login attempt returns or an existing login is found;
    /// OnStartGame does nothing until then.
    /// </summary>
    private bool m_bLoginChecked;

    //////////////////////////////////////////////////////////////
    // Awake
    //////////////////////////////////////////////////////////////
    private void Awake()
    {
		m_instance = gameObject;

        m_lblStartGame = gameObject.transform.Find("3Start").GetComponent<NGUIControlLabel>();
        m_lblLogin = gameObject.transform.Find("5Login").GetComponent<NGUIControlLabel>();
        m_lblMoreGame = gameObject.transform.Find("6MoreGame").GetComponent<NGUIControlLabel>();
        m_lblReport = gameObject.transform.Find("13Report").GetComponent<NGUIControlLabel>();

        // This label is a child of the 6MoreGame node, and OnLocalization gives it the same
        // caption as m_lblMoreGame.
        m_lblBlackMoreGame = gameObject.transform.Find("6MoreGame").transform.Find("BlackText").GetComponent<UILabel>(); 

        m_lblBlackWarning = gameObject.transform.Find("7BlackWarning").GetComponent<NGUIControlLabel>();
        m_lblWarning = gameObject.transform.Find("8Warning").GetComponent<NGUIControlLabel>(); 

        m_tfLoginNode = gameObject.transform.Find("12LoginNode");
        m_tfNickname = gameObject.transform.Find("5Login/3Text");

        m_modelCollider = null;

        // Starting at 3 makes the first Update run the startup work.
        m_iStep = 3;
        m_bLoginChecked = false;
        
        // Login and logout events arrive at _AccountEventHandler, which updates the login caption
        // and the blocker.
        CAccount.AddEventHandler(_AccountEventHandler);

        // 不讓螢幕自動進入省電
        CUICommon.EnableSleepTimeOut = true;
    }

    public override void OnLocalization(NGUIControlLocalization localization)
    {
        K2UIControlLocalization _localization = localization as K2UIControlLocalization;

        m_lblStartGame.text = _localization.GetUICaption(2101);

        m_strUICaption2102 = _localization.GetUICaption(2102);
        // Logged in: the character name, with the NGUI label hidden so that OnGUI can draw it.
        // Logged out: caption 2102, shown by the label itself.
        string _caption = CAccount.isLoggedIn ? CAccount.characterName : m_strUICaption2102;
        if (m_lblLogin != null && m_lblLogin.LabelReference != null)
        {
            m_lblLogin.LabelReference.enabled = CAccount.isLoggedIn ? false : true; //不在游戏版界面中显示文本

            m_lblLogin.text = _caption;
        }

        m_lblBlackMoreGame.text = _localization.GetUICaption(2103);
        m_lblMoreGame.text = _localization.GetUICaption(2103);

        m_lblReport.text = _localization.GetUICaption(2104);

        m_lblBlackWarning.text = _localization.GetUICaption(13000);
        m_lblBlackWarning.FontSize = new Vector2(22, 22);

        m_lblWarning.text = _localization.GetUICaption(13000);
        m_lblWarning.FontSize = new Vector2(22, 22);
    }

    //////////////////////////////////////////////////////////////
    // Update
    //////////////////////////////////////////////////////////////
    void Update()
    {
        // Step 2 is set by PlayVideo, and a click returns the page to step 3, which reruns the
        // startup work.
        if (m_iStep == 2)
        {
            if (Input.GetMouseButtonDown(0))
            {
                m_iStep = 3;
                ReleaseData();
            }
        }
        else if (m_iStep == 3) //step 3 验证
        {
            // The step advances before anything else, so the startup work runs only once for each
            // entry into step 3.
            m_iStep = 4;

            PlaySound.PlayTitleMusic();

            LogoPage.StartUpCheck();

            if (!CAccount.isLoggedIn)
            {
                // A 1136 by 640 collider at z -10 catches input in front of the page's widgets
                // until the login callback removes it.
                m_modelCollider = gameObject.AddComponent<BoxCollider>();
                m_modelCollider.size = new Vector3(1136, 640, 0);
                m_modelCollider.center = new Vector3(0, 0, -10);

                // The callback marks the check done whatever the result, so Start Game is enabled
                // after a failed login too.
                CWebAPI.Login(false, (result) =>
                {
                    m_bLoginChecked = true;

                    if (m_modelCollider != null)
                    {
                        Destroy(m_modelCollider);
                        m_modelCollider = null;
                    }
                });
            }
            else
            {
                // An account that is already logged in needs no startup login, so Start Game is
                // enabled at once.
                m_bLoginChecked = true;
            }
        }
        else if (m_iStep == 4)
        {
            // During authing or logging_in the blocker is restored if none exists; the account
            // event handler removes it again.
            if (CAccount.state == CAccount.eState.authing ||
                CAccount.state == CAccount.eState.logging_in)
            {
                if (m_modelCollider == null)
                {
                    m_modelCollider = gameObject.AddComponent<BoxCollider>();
                    m_modelCollider.size = new Vector3(1136, 640, 0);
                    m_modelCollider.center = new Vector3(0, 0, -10);
                }
            }
        }
    }

    //////////////////////////////////////////////////////////////
    // 事件处理
    //////////////////////////////////////////////////////////////
    //---------------------------------------------------------------
    // Mouse 滑过
    private void OnStartGameMouseOver()
    {
        m_lblStartGame.color = new Color(1.0f, 1.0f, 0.0f);
    }

    //---------------------------------------------------------------
    // Mouse 移开
    private void OnStartGameMouseOut()
    {
        m_lblStartGame.color = new Color(1.0f, 1.0f, 1.0f);
    }

    //---------------------------------------------------------------
    // 开始游戏
    private void OnStartGame()
    {
        // While this flag is set, the handler returns without doing anything.
        if (MPlayerPrefab.m_bCheckDailog)
            return;

        // Start Game stays inert until the startup login check has finished.
        if (m_bLoginChecked)
        {
            PlaySound.PlayGlobalSound("ui_click_02");

            //加载完成后跳转的UI界面
            MPlayerPrefab.SetString("NextLoadingPage", "NGUIMain");
            
            //加载游戏中主场景
            CommonData.LoadScene("LoadingPage");

            // Assets are freed and a collection is forced after the scene load is requested, to
            // release memory from the title screen.
            Resources.UnloadUnusedAssets();

            System.GC.Collect();
        }
    }

    //---------------------------------------------------------------
    // 登入
    private void OnLogin()
    {
        if (MPlayerPrefab.m_bCheckDailog)
            return;

        if (CAccount.isLoggedIn)
        {
            // The prompt opens only when no blocker exists, so a second tap while it is up does
            // nothing.
            if (m_modelCollider == null)
            {
                m_modelCollider = gameObject.AddComponent<BoxCollider>();
                m_modelCollider.size = new Vector3(1136, 640, 0);
                m_modelCollider.center = new Vector3(0, 0, -10);

                // Asks for confirmation before logging out. Either answer removes the blocker, but
                // only a confirmation calls Logout.
                CUICheckDialog.Popup(CommonData.UIContent(170017), CommonData.UIContent(170013), TextAnchor.UpperCenter,
                                           CommonData.UIContent(170014), CommonData.UIContent(170015),
                                          (bResult) =>
                                          {
                                              if (bResult)
                                              {
                                                  CWebAPI.Logout();
                                              }
                                              Destroy(m_modelCollider);
                                              m_modelCollider = null;
                                          });
            }              
        }
        else
        {
            // A user who is not logged in gets the interactive login instead.
            CWebAPI.Login();
        }
    }

    public static void popLoginMain()
    {
        if (MPlayerPrefab.m_bCheckDailog)
            return;

        // Uses the GameObject stored by the latest Awake, so a page must have woken before this is
        // called.
        m_instance.SendMessage("showLoginMain", SendMessageOptions.DontRequireReceiver);
    }
    
    private void showLoginMain()
    {
        // A collider already tracked by this field is reused rather than replaced.
        if (m_modelCollider == null)
            m_modelCollider = gameObject.AddComponent<BoxCollider>();
        m_modelCollider.size = new Vector3(1136, 640, 0);
        m_modelCollider.center = new Vector3(0, 0, -10);

        // The LoginMain prefab goes under the login node at z -11, one unit in front of the
        // blocker at -10, so the dialog still receives input.
        Transform _tfLoginMain = (Transform)Instantiate(Resources.Load("NGUI/Prefabs/LoginMain", typeof(Transform)));
        _tfLoginMain.parent = m_tfLoginNode;
        _tfLoginMain.localPosition = new Vector3(0, 0, -11);
        _tfLoginMain.localScale = new Vector3(1, 1, 1);

        CLoginMainUIController _ui_controller = _tfLoginMain.GetComponent<CLoginMainUIController>();
        // The dialog gets this page as its parent and its own root as the instance.
        _ui_controller.init(this.gameObject, _tfLoginMain.transform.gameObject);
    }    

    private void OnLoginMainDialogClose()
    {
        // Removes the blocker added by showLoginMain; clearing the field lets later checks add a
        // new one.
        Destroy(m_modelCollider);
        m_modelCollider = null;
    }
    
    //---------------------------------------------------------------
    // 更多游戏
    private void OnMoreGame()
    {
        if (MPlayerPrefab.m_bCheckDailog)
            return;

        // This blocker sits at z -20, further in front than the login blockers at -10.
        m_modelCollider = gameObject.AddComponent<BoxCollider>();
        m_modelCollider.size = new Vector3(1136, 640, 0);
        m_modelCollider.center = new Vector3(0, 0, -20);

        CUIMoreGameDialog.PopUp(this.gameObject);
    }

    //---------------------------------------------------------------
    // 举报
    private void OnReport()
    {
        if (MPlayerPrefab.m_bCheckDailog)
            return;

        // Opens the report address held in CommonData.sReport.
        ServerInterface.OpenURL(CommonData.sReport);
    }

    private void OnMoreGameDialogClose()
    {
        Destroy(m_modelCollider);
        m_modelCollider = null;
    }

    //---------------------------------------------------------------
    // 读取战士信息
    private void OnPlayerInfo()
    {
        // The blocker at z -20 stays until OnRecordInfoDialogClose destroys it.
        m_modelCollider = gameObject.AddComponent<BoxCollider>();
        m_modelCollider.size = new Vector3(1136, 640, 0);
        m_modelCollider.center = new Vector3(0, 0, -20);

        _PopRecordInfo();
    }

    //---------------------------------------------------------------
    // 重播动画
    private void OnReplay()
    {
        // Replaying the intro video also restarts the startup steps; see PlayVideo.
        PlayVideo();
    }

    //////////////////////////////////////////////////////////////
    // delegate function
    //////////////////////////////////////////////////////////////
    //---------------------------------------------------------------
    // Account 消息处理
    private void _AccountEventHandler(CAccount.eEvent e, object o)
    {
        switch (e)
        {
            // Success and failure are handled the same way: the caption follows
            // CAccount.isLoggedIn, and any blocker is removed.
            case CAccount.eEvent.LoginSuccess:
            case CAccount.eEvent.LoginFail:

                string _caption = CAccount.isLoggedIn ? CAccount.characterName : m_strUICaption2102;
                if (m_lblLogin != null && m_lblLogin.LabelReference != null)
                {
                    m_lblLogin.LabelReference.enabled = CAccount.isLoggedIn ? false : true; //不在游戏版界面中显示文本

                    m_lblLogin.text = _caption;
                }

                if (m_modelCollider != null)
                {
                    Destroy(m_modelCollider);
                    m_modelCollider = null;
                }
                break;

            case CAccount.eEvent.LoggedOut:

                // Reuses the _caption local declared in the case above, since switch sections
                // share one scope.
                _caption = CAccount.isLoggedIn ? CAccount.characterName : m_strUICaption2102;
                if (m_lblLogin != null && m_lblLogin.LabelReference != null)
                {
                    m_lblLogin.LabelReference.enabled = CAccount.isLoggedIn ? false : true; //不在游戏版界面中显示文本

                    m_lblLogin.text = _caption;
                }

                // For this event the payload o is cast to a string and shown as a system message.
                CUISystemMsg.Popup((string)o);
                break;
        }
    }

    private void _PopRecordInfo()
    {
        string _strMessage;
        // Every value has a default, so a device with no saved player still gets a complete
        // summary.
        string _str_uid = MPlayerPrefab.GetStringUnique("CurrentPlayer", string.Empty);
        string _str_name = MPlayerPrefab.GetStringUnique("CurrentPlayerName", string.Empty);
        // Attribute keys are "PC_" followed by the attribute's name from
        // CCharacterAttr.m_AttrString.
        int _iLevel = MPlayerPrefab.GetInt("PC_" + CCharacterAttr.m_AttrString[(int)CHAR_ATTR.eLv], 0);
        int _iSliver = MPlayerPrefab.GetInt("PC_" + CCharacterAttr.m_AttrString[(int)CHAR_ATTR.eSilver], 0);
        int _iHonor = MPlayerPrefab.GetInt("PC_" + CCharacterAttr.m_AttrString[(int)CHAR_ATTR.eFriend], 0);        
        int _iDiamond = MPlayerPrefab.GetInt("PC_" + CCharacterAttr.m_AttrString[(int)CHAR_ATTR.eMoney], 0);      
        string _strBackupDate = MPlayerPrefab.GetString("BackupTime", CommonData.UIContent(13005));

        _strMessage = CommonData.UIContent(13003);
        // With no saved name: caption 13009 if there is also no player id, otherwise 13008.
        if (_str_name == string.Empty)
        {
            if (_str_uid == string.Empty)
            {
                _str_name = CommonData.UIContent(13009);
            }
            else
            {
                _str_name = CommonData.UIContent(13008);
            }
        }
        
        // Each %TOKEN placeholder in caption 13003 is replaced in turn with the saved value.
        _strMessage = _strMessage.Replace("%ACCOUNT", _str_name);
        _strMessage = _strMessage.Replace("%LEVEL", _iLevel.ToString());
        // "N0" adds group separators and no decimals, so 1234567 becomes "1,234,567" under an
        // English culture.
        _strMessage = _strMessage.Replace("%SILVER", _iSliver.ToString("N0"));
        _strMessage = _strMessage.Replace("%HONOR", _iHonor.ToString("N0"));
        _strMessage = _strMessage.Replace("%DIAMOND", _iDiamond.ToString("N0"));
        _strMessage = _strMessage.Replace("%TIME", _strBackupDate);
        
        // The dialog result goes to _OnClickRecordInfo; only one button caption is given besides
        // 13006, the other slot is null.
        CUIiCloudDialog.Popup(CommonData.UIContent(13001), _strMessage, CommonData.UIContent(13006), null, CommonData.UIContent(13007), _OnClickRecordInfo, this.gameObject);
        CUIiCloudDialog.UseDynamicFont(true);
    }

    private void _OnClickRecordInfo(int iResult)
    {
        // Any non-zero result opens the option page through the loading scene; 0 does nothing.
        if (iResult != 0)
        {
            //加载完成后跳转的UI界面
            MPlayerPrefab.SetString("NextLoadingPage", "OptionPage");

            //加载游戏中主场景
            CommonData.LoadScene("LoadingPage");
        }
    }

    private void OnRecordInfoDialogClose()
    {
        Destroy(m_modelCollider);
        m_modelCollider = null;
    }

    private void PlayVideo()
    {
        // The step is set to 3 right after the movie call, so the next Update reruns the startup
        // work.
        m_iStep = 2;

        Handheld.PlayFullScreenMovie("Open.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput);

        m_iStep = 3;
        ReleaseData();

        // Records that the video has been played, in a unique preference key.
        MPlayerPrefab.SetStringUnique("PlayVideo", "Played");
    }

    private void ReleaseData()
    {
        Resources.UnloadUnusedAssets();
    }

    void OnGUI()
    {             
        // The first pass only measures and returns without drawing; it retries on later calls
        // until Camera.current is set.
        if (nicknameRect.HasValue == false)
        {
            Camera _camera = Camera.current;
            if (_camera == null) return;

            Vector2 _Pos = CUICommon.WorldToGUIPoint(m_tfNickname.position, _camera);

            // NextPowerOfTwo(512) is 512, so the box is 512 wide and 64 high.
            int _itextureSize = Mathf.NextPowerOfTwo(512);           
            // The box is centred horizontally on the nickname anchor and spans from 32 above to 32
            // below it.
            nicknameRect = new Rect(_Pos.x - (_itextureSize * 0.5f), _Pos.y - 32f, _itextureSize, 64);

            nicknameStyle.normal.textColor = Color.white;
        }
        else
        {           
            if (m_lblLogin != null && m_lblLogin.LabelReference != null)
            {
                // The label is re-hidden on every GUI pass while logged in, which keeps it in step
                // with login changes made elsewhere.
                m_lblLogin.LabelReference.enabled = CAccount.isLoggedIn ? false : true;

                if (!m_lblLogin.LabelReference.enabled)
                {                   
                    // Draws the text the label holds, which is the character name while logged in.
                    CUICommon.DrawLabelWithDynamicFont(nicknameRect.Value, m_lblLogin.text, nicknameStyle, uiOption); 
                }
            }
        }
    }
}
