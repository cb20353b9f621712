/////////////////////////////////////////////////////////////////
// 登入頁面UI控制
/////////////////////////////////////////////////////////////////

using UnityEngine;

/// <summary>
/// Drives the account and password login dialog. Awake finds the child widgets and subscribes to
/// account events. init must be called with the owning page and the dialog's root object, because
/// closing, repositioning and the change-password popup all use them. Update lifts the dialog when
/// an on-screen keyboard would cover the focused field and restores it when the keyboard closes. A
/// successful login closes the dialog and tells the parent; a failed one clears the password.
/// </summary>
public class CLoginUIController : NGUIControlBase
{
    /// <summary>
    /// Callback type invoked with no arguments just before the dialog destroys its root.
    /// </summary>
    public delegate void CloseHandler();

    /// <summary>
    /// Called by OnCancel and OnClose, if set, before the root is destroyed.
    /// </summary>
    public CLoginUIController.CloseHandler OnCloseHandler = null;

    /// <summary>
    /// The owning page; OnClose sends it "OnCancel" after the dialog is destroyed.
    /// </summary>
    private GameObject m_parent;
    /// <summary>
    /// The dialog's root object, which is moved when the keyboard shows and destroyed on close;
    /// null after closing.
    /// </summary>
    private GameObject m_instance;

    private NGUIControlLocalizer m_localizer;

    private NGUIControlLabel m_lblTitle; //1TitleText
    private NGUIControlLabel m_lblAccount; //2AccountText
    private NGUIControlLabel m_lblAccountEdit; //3Account
    private NGUIControlLabel m_lblPasswd; //4PasswordText
    private NGUIControlLabel m_lblPasswdEdit; //5Password
    private NGUIControlLabel m_lblAutoLogin; //6AutoLogin
    private NGUIControlLabel m_lblForgetPW; //7ForgetPW
    private NGUIControlLabel m_lblChangePW; //8ChangePW
    private NGUIControlLabel m_lblLogin; //9Login

    private UIInput m_iptAccount;
    private UIInput m_iptPasswd;
    private UISlicedSprite m_sptAccount;
    private UISlicedSprite m_sptPasswd;
    private bool m_bAutoLogin;

    private BoxCollider m_modelCollider;

    private Transform m_tfAccount;
    private Transform m_tfPasswd;
    /// <summary>
    /// The Transform of the field that was last tapped; null when no field is being edited.
    /// </summary>
    private Transform m_tfFoucsEdit;
    /// <summary>
    /// True once the dialog has been adjusted for the current keyboard, so the shift is computed
    /// only once each time the keyboard shows.
    /// </summary>
    private bool m_bChangePos;

    //////////////////////////////////////////////////////////////
    // Awake
    //////////////////////////////////////////////////////////////
    private void Awake()
    {
        m_lblTitle = gameObject.transform.Find("1TitleText").GetComponent<NGUIControlLabel>();
        m_lblAccount = gameObject.transform.Find("2AccountText").GetComponent<NGUIControlLabel>();
        m_lblAccountEdit = gameObject.transform.Find("3Account").GetComponent<NGUIControlLabel>();
        m_lblPasswd = gameObject.transform.Find("4PasswordText").GetComponent<NGUIControlLabel>();
        m_lblPasswdEdit = gameObject.transform.Find("5Password").GetComponent<NGUIControlLabel>();
        m_lblAutoLogin = gameObject.transform.Find("6AutoLogin").GetComponent<NGUIControlLabel>();
        m_lblForgetPW = gameObject.transform.Find("7ForgetPW").GetComponent<NGUIControlLabel>();
        m_lblChangePW = gameObject.transform.Find("8ChangePW").GetComponent<NGUIControlLabel>();
        m_lblLogin = gameObject.transform.Find("9Login").GetComponent<NGUIControlLabel>();

        m_iptAccount = gameObject.transform.Find("3Account").GetComponent<UIInput>();
        m_iptPasswd = gameObject.transform.Find("5Password").GetComponent<UIInput>();
        m_sptAccount = gameObject.transform.Find("3Account").GetComponentInChildren<UISlicedSprite>();
        m_sptPasswd = gameObject.transform.Find("5Password").GetComponentInChildren<UISlicedSprite>();
        m_tfAccount = gameObject.transform.Find("3Account");
        m_tfPasswd = gameObject.transform.Find("5Password");

        m_tfFoucsEdit = null;
        m_bAutoLogin = false;
        m_modelCollider = null;

        m_bChangePos = false;

        // The handler is removed in OnDestroy.
        CAccount.AddEventHandler(_AccountEventHandler);
    }

    /// <summary>
    /// Must be called before any close, keyboard shift or change-password action, because those use
    /// m_instance and m_parent.
    /// </summary>
    public void init(GameObject parent, GameObject instance)
    {
        m_parent = parent;
        m_instance = instance;
    }

    void Start()
    {               
        // Looks up the scene's UILocalizer by name and runs it, which leads to OnLocalization for
        // this dialog.
        m_localizer = GameObject.Find("UILocalizer").GetComponent<NGUIControlLocalizer>();
        m_localizer.Localize();
    }

    public override void OnLocalization(NGUIControlLocalization localization)
    {
        K2UIControlLocalization _localization = localization as K2UIControlLocalization;

        m_lblTitle.text = _localization.GetUICaption(16001);
        m_lblTitle.color = new Color(1.0f, 0.8f, 0.0f);

        m_lblAccount.text = _localization.GetUICaption(16002);
        m_lblAccount.color = new Color(1.0f, 0.8f, 0.0f);
        // The edit fields start with grey captions 170022 and 170023.
        m_lblAccountEdit.text = _localization.GetUICaption(170022);
        m_lblAccountEdit.color = new Color(0.5f, 0.5f, 0.5f);

        m_lblPasswd.text = _localization.GetUICaption(16003);
        m_lblPasswd.color = new Color(1.0f, 0.8f, 0.0f);
        m_lblPasswdEdit.text = _localization.GetUICaption(170023);
        m_lblPasswdEdit.color = new Color(0.5f, 0.5f, 0.5f);

        m_lblAutoLogin.text = _localization.GetUICaption(16006);
        m_lblAutoLogin.color = new Color(1.0f, 1.0f, 0.0f);

        m_lblForgetPW.text = _localization.GetUICaption(16026);
        m_lblChangePW.text = _localization.GetUICaption(16023);

        m_lblLogin.text = _localization.GetUICaption(16004);
    }

    //////////////////////////////////////////////////////////////
    // Update
    //////////////////////////////////////////////////////////////
    void Update()
    {
        if (TouchScreenKeyboard.visible)
        {
            if (m_tfFoucsEdit != null && m_bChangePos == false)
            {
                //iOS 虛擬鍵盤高度
                int _iKeyboardHeight = (int)TouchScreenKeyboard.area.height;
                int _iDeepKeyboardHeight = 0;

                // iPhone case: 162 is scaled by 640/320 to 324, then 150 is added, so the
                // threshold is 474. iPad: 352 plus 100 gives 452.
                if (_iKeyboardHeight == 162) //162 = 4s,iPhone
                {
                    _iKeyboardHeight = _iKeyboardHeight * 640 / 320;
                    _iDeepKeyboardHeight = _iKeyboardHeight + 150;
                }
                else if (_iKeyboardHeight == 352) //352 = iPad
                {
                    // For any other height the threshold stays 0, so the dialog moves only if the
                    // field's computed Y is below zero.
                    _iDeepKeyboardHeight = _iKeyboardHeight + 100;
                }
                
                //編輯框的Y位置
                int _iFoucsItemPosY = (Screen.height / 2) + (int)m_tfFoucsEdit.localPosition.y;
                
                if (_iFoucsItemPosY < _iDeepKeyboardHeight)
                {
                    // Continuing the iPhone example: 474 minus 220 moves the dialog up by 254.
                    float _fYOffset = (float)_iDeepKeyboardHeight - _iFoucsItemPosY;
                    m_instance.transform.localPosition = new Vector3(m_instance.transform.localPosition.x, m_instance.transform.localPosition.y + _fYOffset, m_instance.transform.localPosition.z);
                }

                m_bChangePos = true;
            }
        }
        else
        {
            if (m_bChangePos == true)
            {
                // The flag is cleared first, so the next time the keyboard shows the shift is
                // computed again.
                m_bChangePos = false;

                //當虛擬鍵盤關閉時的行為
                UIInput _uiInput = m_tfFoucsEdit != null ? m_tfFoucsEdit.GetComponent<UIInput>() : null;
                // On keyboard close, the field is deselected and its submit handler is called by
                // hand. This restores the position and clears the focus, just as a real submit
                // would. A field already submitted has cleared the focus, and only the flag is reset.
                if (_uiInput != null)
                {
                    _uiInput.selected = false;

                    _uiInput.eventReceiver.SendMessage(_uiInput.functionName, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    //////////////////////////////////////////////////////////////
    // 事件处理
    //////////////////////////////////////////////////////////////
    //---------------------------------------------------------------
    // Account UIInput 点击时变色
    private void OnAccountInputClick()
    {
        m_sptAccount.color = new Color(1.0f, 1.0f, 0.0f);
        m_sptPasswd.color = new Color(1.0f, 1.0f, 1.0f);

        // This marks which field the keyboard shift measures.
        m_tfFoucsEdit = m_tfAccount;
    }

    //---------------------------------------------------------------
    // Passwd UIInput 点击时变色
    private void OnPasswdInputClick()
    {
        m_sptAccount.color = new Color(1.0f, 1.0f, 1.0f);
        m_sptPasswd.color = new Color(1.0f, 1.0f, 0.0f);
        
        m_tfFoucsEdit = m_tfPasswd;
    }  

    //---------------------------------------------------------------
    // Account UIInput 关闭时变色
    private void OnAccountInputSubmit()
    {
        m_sptAccount.color = new Color(1.0f, 1.0f, 1.0f);

        // The dialog returns to x 0 and y 0 and keeps its z, whatever its position was before.
        m_instance.transform.localPosition = new Vector3(0, 0, m_instance.transform.localPosition.z);//回到原點(基本樣子)

        m_tfFoucsEdit = null;
    }

    //---------------------------------------------------------------
    // Passwd UIInput 关闭时变色
    private void OnPasswdInputSubmit()
    {
        m_sptPasswd.color = new Color(1.0f, 1.0f, 1.0f);

        m_instance.transform.localPosition = new Vector3(0, 0, m_instance.transform.localPosition.z);//回到原點(基本樣子)

        m_tfFoucsEdit = null;
    }

    //---------------------------------------------------------------
    // 是否自动
    private void OnAutoLoginActivate(bool bChecked)
    {
        // Stored only here, and copied to CAccount.autoLogin when a login is attempted.
        m_bAutoLogin = bChecked;
    }
    
    //---------------------------------------------------------------
    // 忘记密码
    private void OnForgetPW()
    {
        // Opens the forgotten-password page in the browser through ServerInterface.
        ServerInterface.OpenURL("https://www.account-portal.example/#forgot_password");
    }
    
    //---------------------------------------------------------------
    // 变更密码
    private void OnChangePW()
    {
        // The change-password dialog is a sibling of this dialog, 12 units further forward in z.
        Transform tf = UnityEngine.Object.Instantiate(Resources.Load("NGUI/Prefabs/ChangePW", typeof(Transform))) as Transform;
        tf.parent = m_instance.transform.parent;
        tf.localPosition = new Vector3(0.0f, 0.0f, m_instance.transform.localPosition.z - 12.0f);
        tf.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        tf.GetComponent<CChangePWUIController>().init(gameObject, tf.gameObject);
    }

    //---------------------------------------------------------------
    // 登入
    private void OnLogin()
    {
        // NGUI markup symbols are stripped from both inputs before the emptiness test and the
        // login call.
        string _strUserAccount = NGUITools.StripSymbols(m_iptAccount.text);
        string _strUserPasswd = NGUITools.StripSymbols(m_iptPasswd.text);
        
        // If either field is empty, nothing happens and no message is shown.
        if (string.IsNullOrEmpty(_strUserAccount) == false && string.IsNullOrEmpty(_strUserPasswd) == false)
        {
            // The auto-login choice is applied before the version check, so it is set even when no
            // login is sent.
            CAccount.autoLogin = m_bAutoLogin;

            if (CWebService.CheckVersion())
            {
                // The blocker at z -20 stays until _AccountEventHandler receives the login result.
                m_modelCollider = gameObject.AddComponent<BoxCollider>();
                m_modelCollider.size = new Vector3(1136, 640, 0);
                m_modelCollider.center = new Vector3(0, 0, -20);

                CWebAPI.Login(_strUserAccount, _strUserPasswd);
            }
        }
    }

    private void OnCancel()
    {
        // Clearing m_instance makes a second OnCancel or OnClose do nothing.
        if (m_instance != null)
        {
            if (OnCloseHandler != null)
            {            
                OnCloseHandler();
            }

            Destroy(m_instance);
            m_instance = null;
        }
    }

    private void OnClose()
    {
        if (m_instance != null)
        {
            if (OnCloseHandler != null)
            {
                OnCloseHandler();
            }

            Destroy(m_instance);
            m_instance = null;

            // Unlike OnCancel, this also notifies the owning page after the dialog is destroyed.
            m_parent.SendMessage("OnCancel", SendMessageOptions.DontRequireReceiver);
        }
    }

    //////////////////////////////////////////////////////////////
    // delegate function
    //////////////////////////////////////////////////////////////
    private void OnDestroy()
    {
        // Pairs with the subscription in Awake, so a destroyed dialog gets no more account events.
        CAccount.RemoveEventHandler(_AccountEventHandler);
    }
   
    //---------------------------------------------------------------
    // Account 消息处理
    private void _AccountEventHandler(CAccount.eEvent e, object o)
    {
        switch (e)
        {
            case CAccount.eEvent.LoginSuccess:
            case CAccount.eEvent.LoginFail:

                bool _bLoginSuccess = (e == CAccount.eEvent.LoginSuccess ? true : false);

                // The payload o is cast to a string and shown for both success and failure.
                CUISystemMsg.Popup((string)o);

                Destroy(m_modelCollider);
                m_modelCollider = null;

                if (_bLoginSuccess)
                {
                    // On success the dialog closes through OnClose, which also notifies the
                    // parent.
                    OnClose();
                }
                else
                {
                    // On failure only the password is cleared; the account text stays.
                    m_iptPasswd.text = string.Empty;
                    m_iptPasswd.selected = true;
                    m_iptPasswd.selected = false;
                }
                break;
        }
    }
}
