/*
 * Runs the quick account-registration dialog. Awake wires labels, inputs, sprites and check-mark
 * anchors from fixed child names and subscribes to CAccount events, and init must then hand it the
 * parent object and the dialog's own root. Tapping a field tints it and records it as focused, so
 * Update can lift the dialog above the on-screen keyboard; submitting a field puts the dialog
 * back, validates that field, shows a pass or fail mark and sets its flag. OK is enabled only
 * while all four field flags and the agreement flag are set, and OnOK then calls CWebAPI.Register
 * behind a 1136×640 collider. The account event result removes that collider and, on success,
 * closes the dialog and sends OnCancel to the parent.
 */
using UnityEngine;
using System.Collections.Generic;

public class CFastCreateAccountUIController : NGUIControlBase
{
    //--------------------------------------------------------------
    public delegate void CloseHandler();
    /// <summary>
    /// Invoked by OnCancel and OnClose just before the dialog root is destroyed; the login menu
    /// sets it to remove its own collider.
    /// </summary>
    public CloseHandler OnCloseHandler = null;
    
    /// <summary>
    /// Object that receives OnCancel by SendMessage when OnClose runs; set by init.
    /// </summary>
    private GameObject           m_parent = null;
    /// <summary>
    /// Root of the whole dialog, moved by Update and the submit handlers and destroyed on close; it
    /// is null afterwards, so further close calls do nothing.
    /// </summary>
    private GameObject           m_instance = null;
    private NGUIControlLocalizer m_localizer = null;
    private NGUIControlLabel     m_lblTitle = null;
    private NGUIControlLabel     m_lblAccount = null;
    private NGUIControlLabel     m_lblAccountEdit = null;
    private NGUIControlLabel     m_lblPasswd = null;
    private NGUIControlLabel     m_lblPasswdEdit = null;
    private NGUIControlLabel     m_lblConfirmPasswd = null;
    private NGUIControlLabel     m_lblConfirmPasswdEdit = null;
    private NGUIControlLabel     m_lblNickname = null;
    private NGUIControlLabel     m_lblNicknameEdit = null;
    private NGUIControlLabel     m_lblAgreeRule = null;
    private NGUIControlLabel     m_lblOK = null;
    private NGUIControlLabel     m_lblGameContract = null;
    private NGUIControlLabel     m_lblMemberContract = null;
    private UIInput              m_iptAccount = null;
    private UIInput              m_iptPasswd = null;
    private UIInput              m_iptConfirmPasswd = null;
    private UIInput              m_iptNickname = null;
    /// <summary>
    /// Background sprites of the four input fields, tinted yellow while their field is focused and
    /// white otherwise.
    /// </summary>
    private UISlicedSprite       m_sptAccount = null;
    private UISlicedSprite       m_sptPasswd = null;
    private UISlicedSprite       m_sptConfirmPasswd = null;
    private UISlicedSprite       m_sptNickname = null;
    private UIImageButton        m_btnOK = null;
    /// <summary>
    /// Anchor nodes under which showCheckMark keeps a single pass or fail mark for each field.
    /// </summary>
    private Transform            m_tfCheckAccount = null;
    private Transform            m_tfCheckPasswd = null;
    private Transform            m_tfCheckConfirmPasswd = null;
    private Transform            m_tfCheckNickname = null;
    /// <summary>
    /// Contract texts loaded once in Awake and shown in a message box on request.
    /// </summary>
    private string               m_strGameContract = null;
    private string               m_strMemberContract = null;
    /// <summary>
    /// True once the user has agreed to the rules; it starts true for English, where the agreement
    /// widgets are removed.
    /// </summary>
    private bool                 m_bAgreeRule = false;
    /// <summary>
    /// Added when a registration request is sent; while it is non-null, OnOK sends nothing more
    /// until _AccountEventHandler destroys it.
    /// </summary>
    private BoxCollider          m_modelCollider = null;
    /// <summary>
    /// Per-field validation results set by the submit handlers; all four must be true before OK is
    /// enabled or acted on.
    /// </summary>
    private bool                 m_bCheckAccountFormat = false;
    private bool                 m_bCheckPasswdFormat = false;
    private bool                 m_bCheckConfirmPasswdFormat = false;
    private bool                 m_bCheckNicknameFormat = false;

    private Transform            m_tfAccount = null;
    private Transform            m_tfPasswd = null;
    private Transform            m_tfConfirmPasswd = null;
    private Transform            m_tfNickname = null;
    /// <summary>
    /// Field the user last tapped; Update uses it to decide how far to lift the dialog, and every
    /// submit handler clears it.
    /// </summary>
    private Transform            m_tfFoucsEdit = null;
    /// <summary>
    /// True once the dialog has been adjusted for the current keyboard showing, so the lift happens
    /// at most once until the keyboard hides.
    /// </summary>
    private bool                 m_bChangePos = false;

    /// <summary>
    /// Screen rectangle for drawing the nickname with IMGUI, computed on the first OnGUI call that
    /// has a current camera.
    /// </summary>
    private Rect? nicknameRect;
    private GUIStyle nicknameStyle = new GUIStyle()
    {
        fontSize = 20,
        contentOffset = new Vector2(0f, -10f),
    };
    /// <summary>
    /// Option passed with every dynamic-font draw of the nickname, turning the shadow off.
    /// </summary>
    private KeyValuePair<string, object> uiOption = new KeyValuePair<string, object>("enable_shadow", false);

    //--------------------------------------------------------------
    public CFastCreateAccountUIController()
    {
    }
    //--------------------------------------------------------------
    void Awake()
    {
        // The account, password, confirm and nickname children each carry both a label and a
        // UIInput, and each field's background sprite is taken from its children.
        m_lblTitle = transform.Find("1TitleText").GetComponent<NGUIControlLabel>();
        m_lblAccount = transform.Find("2AccountText").GetComponent<NGUIControlLabel>();
        m_lblAccountEdit = transform.Find("3Account").GetComponent<NGUIControlLabel>();
        m_lblPasswd = transform.Find("4PasswordText").GetComponent<NGUIControlLabel>();
        m_lblPasswdEdit = transform.Find("5Password").GetComponent<NGUIControlLabel>();
        m_lblConfirmPasswd = transform.Find("6ConfirmPasswdText").GetComponent<NGUIControlLabel>();
        m_lblConfirmPasswdEdit = transform.Find("7ConfirmPasswd").GetComponent<NGUIControlLabel>();
        m_lblNickname = transform.Find("8NicknameText").GetComponent<NGUIControlLabel>();
        m_lblNicknameEdit = transform.Find("9Nickname").GetComponent<NGUIControlLabel>();
        m_lblOK = transform.Find("11OK").GetComponent<NGUIControlLabel>();
        m_iptAccount = transform.Find("3Account").GetComponent<UIInput>();
        m_iptPasswd = transform.Find("5Password").GetComponent<UIInput>();
        m_iptConfirmPasswd = transform.Find("7ConfirmPasswd").GetComponent<UIInput>();
        m_iptNickname = transform.Find("9Nickname").GetComponent<UIInput>();
        m_sptAccount = transform.Find("3Account").GetComponentInChildren<UISlicedSprite>();
        m_sptPasswd = transform.Find("5Password").GetComponentInChildren<UISlicedSprite>();
        m_sptConfirmPasswd = transform.Find("7ConfirmPasswd").GetComponentInChildren<UISlicedSprite>();
        m_sptNickname = transform.Find("9Nickname").GetComponentInChildren<UISlicedSprite>();
        m_btnOK = transform.Find("11OK").GetComponent<UIImageButton>();
        m_tfCheckAccount = gameObject.transform.Find("15CheckAccount");
        m_tfCheckPasswd = gameObject.transform.Find("16CheckPasswd");
        m_tfCheckConfirmPasswd = gameObject.transform.Find("17CheckConfirmPasswd");
        m_tfCheckNickname = gameObject.transform.Find("18CheckNickname");
        m_tfAccount = gameObject.transform.Find("3Account");
        m_tfPasswd = gameObject.transform.Find("5Password");
        m_tfConfirmPasswd = gameObject.transform.Find("7ConfirmPasswd");
        m_tfNickname = gameObject.transform.Find("9Nickname");
        // Every language except English keeps the agreement and contract widgets and starts with
        // OK disabled until the rule box is checked. English destroys those widgets and counts as
        // already agreed, so OnLocalization must skip their labels under the same condition.
        if(MutiLanguage.GetCurLanguage() != "ENG")
        {
            m_lblAgreeRule = transform.Find("10AgreeRule").GetComponent<NGUIControlLabel>();
            m_lblGameContract = transform.Find("13GameContract").GetComponent<NGUIControlLabel>();
            m_lblMemberContract = transform.Find("14MemberContract").GetComponent<NGUIControlLabel>();
            m_bAgreeRule = false;
            m_btnOK.enabled = false;
        }
        else
        {
            Destroy(transform.Find("10AgreeRule").gameObject);
            Destroy(transform.Find("13GameContract").gameObject);
            Destroy(transform.Find("14MemberContract").gameObject);
            m_bAgreeRule = true;
            m_btnOK.enabled = true;
        }

        // Both contracts must exist under Resources as text assets; if one is missing, the as-cast
        // yields null and reading .text throws.
        m_strGameContract = (Resources.Load("contract_game") as TextAsset).text;
        m_strMemberContract = (Resources.Load("contract_member") as TextAsset).text;
        m_modelCollider = null;
        m_bCheckAccountFormat = false;
        m_bCheckPasswdFormat = false;
        m_bCheckConfirmPasswdFormat = false;
        m_bCheckNicknameFormat = false;
        m_tfFoucsEdit = null;
        m_bChangePos = false;

        // Paired with the removal in OnDestroy, so a destroyed dialog receives no account events.
        CAccount.AddEventHandler(_AccountEventHandler);
    }
    //--------------------------------------------------------------
    public void init(GameObject parent, GameObject instance)
    {
        // Must be called right after instantiation, before any submit, OK or close, since those
        // use both objects.
        m_parent = parent;
        m_instance = instance;
    }
    //--------------------------------------------------------------
    void Start()
    {
        // Runs after every Awake has found its labels; Localize calls back into OnLocalization.
        m_localizer =  GameObject.Find("UILocalizer").GetComponent<NGUIControlLocalizer>() ;
        m_localizer.Localize();
    }
    //--------------------------------------------------------------
    public override void OnLocalization(NGUIControlLocalization  localization)
    {
        // Caption ids are looked up in the localization table; headings are tinted amber (255,
        // 204, 0) and the edit fields start with mid-gray text.
        K2UIControlLocalization uiLocalization = localization as K2UIControlLocalization;
        
        m_lblTitle.text = uiLocalization.GetUICaption(16011);
        m_lblTitle.color = new Color(255.0f / 255.0f, 204.0f / 255, 0.0f / 255.0f);
        m_lblAccount.text = uiLocalization.GetUICaption(16002);
        m_lblAccount.color = new Color(255.0f / 255.0f, 204.0f / 255, 0.0f / 255.0f);
        m_lblAccountEdit.text = uiLocalization.GetUICaption(170024);
        m_lblAccountEdit.color = new Color(0.5f, 0.5f, 0.5f);
        m_lblPasswd.text = uiLocalization.GetUICaption(16003);
        m_lblPasswd.color = new Color(255.0f / 255.0f, 204.0f / 255, 0.0f / 255.0f);
        m_lblPasswdEdit.text = uiLocalization.GetUICaption(170025);
        m_lblPasswdEdit.color = new Color(0.5f, 0.5f, 0.5f);
        m_lblConfirmPasswd.text = uiLocalization.GetUICaption(16014);
        m_lblConfirmPasswd.color = new Color(255.0f / 255.0f, 204.0f / 255, 0.0f / 255.0f);
        m_lblConfirmPasswdEdit.text = uiLocalization.GetUICaption(170026);
        m_lblConfirmPasswdEdit.color = new Color(0.5f, 0.5f, 0.5f);
        m_lblNickname.text = uiLocalization.GetUICaption(16012);
        m_lblNickname.color = new Color(255.0f / 255.0f, 204.0f / 255, 0.0f / 255.0f);
        m_lblNicknameEdit.text = uiLocalization.GetUICaption(170027);
        m_lblNicknameEdit.color = new Color(0.5f, 0.5f, 0.5f);
        // Chinese uses a 24-point size for the four edit fields.
        if(localization.CurrentLanguage == "CN")
        {
            m_lblAccountEdit.FontSize = new Vector2(24.0f, 24.0f);
            m_lblPasswdEdit.FontSize = new Vector2(24.0f, 24.0f);
            m_lblConfirmPasswdEdit.FontSize = new Vector2(24.0f, 24.0f);
            m_lblNicknameEdit.FontSize = new Vector2(24.0f, 24.0f);
        }
        // These three labels exist only when Awake kept them.
        if(MutiLanguage.GetCurLanguage() != "ENG")
        {
            m_lblAgreeRule.text = uiLocalization.GetUICaption(16016);
            m_lblGameContract.text = uiLocalization.GetUICaption(16027);
            m_lblMemberContract.text = uiLocalization.GetUICaption(16028);
        }
        m_lblOK.text = uiLocalization.GetUICaption(16019);
    }
    //--------------------------------------------------------------
    void Update()
    {
        // While the keyboard is showing and a field is focused, the dialog is lifted once so the
        // field sits above a target line. Only keyboard heights of 162 and 352 set a target; any
        // other height leaves visibleY at 0, so nothing moves unless the field's computed y is
        // negative.
        if (TouchScreenKeyboard.visible == true)
        {
            if(m_tfFoucsEdit != null && m_bChangePos == false)
            {
                int toolbarHeight = (int)TouchScreenKeyboard.area.height;
                int visibleY = 0;
                if(toolbarHeight == 162)
                {
                    // Example: a height of 162 becomes 324 and the target line is 474; a height of
                    // 352 gives 452.
                    toolbarHeight = toolbarHeight * 640 / 320;
                    visibleY = toolbarHeight + 150;
                }
                else if(toolbarHeight == 352)
                {
                    visibleY = toolbarHeight + 100;
                }

                // Takes the field's local y as an offset from mid-screen; for Screen.height 640
                // and a field at y = -250 this is 70, and with a target of 452 the dialog moves up
                // by 382.
                int edityCoorZ = Screen.height / 2 + (int)m_tfFoucsEdit.localPosition.y;
                if(edityCoorZ < visibleY)
                {
                    int length = visibleY - edityCoorZ;
                    m_instance.transform.localPosition = new Vector3(m_instance.transform.localPosition.x, m_instance.transform.localPosition.y + length, m_instance.transform.localPosition.z);
                }

                // Set even when no move was needed, so the check runs only once per keyboard
                // showing.
                m_bChangePos = true;
            }
        }
        else
        {
            // When the keyboard closes after a lift, the focused field is deselected and its
            // configured message is sent to its event receiver, so that field's handler runs as on
            // a submit; the submit handlers put the dialog back at x = 0, y = 0.
            if(m_bChangePos == true)
            {
                m_bChangePos = false;
                UIInput input = m_tfFoucsEdit != null ? m_tfFoucsEdit.GetComponent<UIInput>() : null;
                if (input != null)
                {
                    input.selected = false;
                    input.eventReceiver.SendMessage(input.functionName, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }
    //--------------------------------------------------------------
    void OnAccountInputClick()
    {
        // Tints this field's background yellow, resets the other three to white and records the
        // field for Update's keyboard lift; the other three click handlers do the same for their
        // own field.
        m_sptAccount.color = new Color(255.0f / 255.0f, 255.0f / 255.0f, 0.0f / 255.0f);
        m_sptPasswd.color = new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f);
        m_sptConfirmPasswd.color = new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f);
        m_sptNickname.color = new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f);
        m_tfFoucsEdit = m_tfAccount;
    }
    //--------------------------------------------------------------
    void OnPasswdInputClick()
    {
        m_sptAccount.color = new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f);
        m_sptPasswd.color = new Color(255.0f / 255.0f, 255.0f / 255.0f, 0.0f / 255.0f);
        m_sptConfirmPasswd.color = new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f);
        m_sptNickname.color = new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f);
        m_tfFoucsEdit = m_tfPasswd;
    }
    //--------------------------------------------------------------
    void OnConfirmPasswdInputClick()
    {
        m_sptAccount.color = new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f);
        m_sptPasswd.color = new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f);
        m_sptConfirmPasswd.color = new Color(255.0f / 255.0f, 255.0f / 255.0f, 0.0f / 255.0f);
        m_sptNickname.color = new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f);
        m_tfFoucsEdit = m_tfConfirmPasswd;
    }
    //--------------------------------------------------------------
    void OnNicknameInputClick()
    {
        m_sptAccount.color = new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f);
        m_sptPasswd.color = new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f);
        m_sptConfirmPasswd.color = new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f);
        m_sptNickname.color = new Color(255.0f / 255.0f, 255.0f / 255.0f, 0.0f / 255.0f);
        m_tfFoucsEdit = m_tfNickname;
    }
    //--------------------------------------------------------------
    void OnAccountInputSubmit()
    {
        // Each submit handler first undoes the focus state: white background, dialog back at x =
        // 0, y = 0, and no focused field. Each failure path then sets the flag, the mark and the
        // OK button together.
        m_sptAccount.color = new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f);
        m_instance.transform.localPosition = new Vector3(0.0f, 0.0f, m_instance.transform.localPosition.z);
        m_tfFoucsEdit = null;
        // Validation runs on the text with NGUI symbol markup stripped.
        string account = NGUITools.StripSymbols(m_iptAccount.text);

        if (account == null || account.Length == 0)
        {
            showCheckMark(m_tfCheckAccount, false);
            m_bCheckAccountFormat = false;
            checkOKEnabled();
            return;
        }

        // 检查email
        if (CAccount.IsValidEmail(account) == false)
        {
            showCheckMark(m_tfCheckAccount, false);
            m_bCheckAccountFormat = false;
            checkOKEnabled();
            return;
        }

        // 检查汉字
        int unicode_han_start = System.Convert.ToInt32("4e00", 16);
        // Any character from U+4E00 to U+9FFF, the CJK Unified Ideographs block, fails the check.
        int unicode_han_end = System.Convert.ToInt32("9fff", 16);
        for (int i = 0; i < account.Length; i++)
        {
            int unicode = char.ConvertToUtf32(account, i);
            if (unicode >= unicode_han_start && unicode <= unicode_han_end)
            {
                showCheckMark(m_tfCheckAccount, false);
                m_bCheckAccountFormat = false;
                checkOKEnabled();
                return;
            }
        }

        showCheckMark(m_tfCheckAccount, true);
        m_bCheckAccountFormat = true;
        checkOKEnabled();
    }
    //--------------------------------------------------------------
    void OnPasswdInputSubmit()
    {
        m_sptPasswd.color = new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f);
        m_instance.transform.localPosition = new Vector3(0.0f, 0.0f, m_instance.transform.localPosition.z);
        m_tfFoucsEdit = null;
        // The password must be 8 to 20 characters inclusive after stripping, so 7 or 21 characters
        // fail.
        string passwd = NGUITools.StripSymbols(m_iptPasswd.text);

        // The confirmation text is read here only to decide below whether to re-run its check.
        string newpassword = NGUITools.StripSymbols(m_iptConfirmPasswd.text);

        // 检查长度
        if (passwd.Length < 8 || passwd.Length > 20)
        {
            showCheckMark(m_tfCheckPasswd, false);
            m_bCheckPasswdFormat = false;
            checkOKEnabled();
            return;
        }

        // 检查汉字
        int unicode_han_start = System.Convert.ToInt32("4e00", 16);
        int unicode_han_end = System.Convert.ToInt32("9fff", 16);
        for (int i = 0; i < passwd.Length; i++)
        {
            int unicode = char.ConvertToUtf32(passwd, i);
            if (unicode >= unicode_han_start && unicode <= unicode_han_end)
            {
                showCheckMark(m_tfCheckPasswd, false);
                m_bCheckPasswdFormat = false;
                checkOKEnabled();
                return;
            }
        }

        showCheckMark(m_tfCheckPasswd, true);
        m_bCheckPasswdFormat = true;

        // When the confirm field already holds text, its check is re-run so a changed password is
        // compared again; that call also updates the OK button.
        if(newpassword.Length > 0)
        {
            OnConfirmPasswdInputSubmit();
        }
    }
    //--------------------------------------------------------------
    void OnConfirmPasswdInputSubmit()
    {
        m_sptConfirmPasswd.color = new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f);
        m_instance.transform.localPosition = new Vector3(0.0f, 0.0f, m_instance.transform.localPosition.z);
        m_tfFoucsEdit = null;
        
        // The match is checked before the length, so a mismatch shows the fail mark whatever the
        // lengths are.
        string password = NGUITools.StripSymbols(m_iptPasswd.text);
        string newpassword = NGUITools.StripSymbols(m_iptConfirmPasswd.text);
        // 比较新旧密码
        if (password != newpassword)
        {
            showCheckMark(m_tfCheckConfirmPasswd, false);
            m_bCheckConfirmPasswdFormat = false;
            checkOKEnabled();
            return;
        }

        // Both texts are equal at this point, so this applies the same 8 to 20 rule as the
        // password field.
        if (newpassword.Length < 8 || newpassword.Length > 20)
        {
            showCheckMark(m_tfCheckConfirmPasswd, false);
            m_bCheckConfirmPasswdFormat = false;
            checkOKEnabled();
            return;
        }

        // 检查汉字
        int unicode_han_start = System.Convert.ToInt32("4e00", 16);
        int unicode_han_end = System.Convert.ToInt32("9fff", 16);
        for (int i = 0; i < newpassword.Length; i++)
        {
            int unicode = char.ConvertToUtf32(newpassword, i);
            if (unicode >= unicode_han_start && unicode <= unicode_han_end)
            {
                showCheckMark(m_tfCheckConfirmPasswd, false);
                m_bCheckConfirmPasswdFormat = false;
                checkOKEnabled();
                return;
            }
        }

        showCheckMark(m_tfCheckConfirmPasswd, true);
        m_bCheckConfirmPasswdFormat = true;
        checkOKEnabled();
    }
    //--------------------------------------------------------------
    void OnNicknameInputSubmit()
    {
        m_sptNickname.color = new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f);
        m_instance.transform.localPosition = new Vector3(0.0f, 0.0f, m_instance.transform.localPosition.z);
        m_tfFoucsEdit = null;
        string name = NGUITools.StripSymbols(m_iptNickname.text);
        
        // Empty text fails; otherwise the stripped name must be 2 to 16 characters, so "A" or a
        // 17-character name fails. The nickname has no character-range check.
        if (name == null || name.Length == 0)
        {
            showCheckMark(m_tfCheckNickname, false);
            m_bCheckNicknameFormat = false;
            checkOKEnabled();
            return;
        }

        // 检查长度
        if (name.Length > 16 || name.Length < 2)
        {
            showCheckMark(m_tfCheckNickname, false);
            m_bCheckNicknameFormat = false;
            checkOKEnabled();
            return;
        }

        showCheckMark(m_tfCheckNickname, true);
        m_bCheckNicknameFormat = true;
        checkOKEnabled();
    }
    //--------------------------------------------------------------
    void OnGameContract()
    {
        // The caption comes from CommonData by id; the body is the text loaded in Awake.
        ServerInterface.MessageBox(CommonData.UIContent(16017), m_strGameContract);
    }
    //--------------------------------------------------------------
    void OnMemberContract()
    {
        ServerInterface.MessageBox(CommonData.UIContent(16018), m_strMemberContract);
    }
    //--------------------------------------------------------------
    void OnAgreeRuleActivate(bool bChecked)
    {
        // Agreement alone never enables OK; checkOKEnabled also needs all four field flags.
        m_bAgreeRule = bChecked;
        checkOKEnabled();
    }
    //--------------------------------------------------------------
    void OnOK()
    {
        // Rechecks the same conditions as checkOKEnabled, so OK does nothing unless every flag is
        // set.
        if (m_bAgreeRule == false)
        {
            return;
        }

        if (m_bCheckAccountFormat == false || m_bCheckPasswdFormat == false || m_bCheckConfirmPasswdFormat == false || m_bCheckNicknameFormat == false)
        {
            return;
        }

        string account = NGUITools.StripSymbols(m_iptAccount.text);
        string passwd = NGUITools.StripSymbols(m_iptPasswd.text);
        string confirmPasswd = NGUITools.StripSymbols(m_iptConfirmPasswd.text);
        string name = NGUITools.StripSymbols(m_iptNickname.text);
        // The account text is read a second time and sent as the phone number argument.
        string phoneNo = NGUITools.StripSymbols(m_iptAccount.text);

        if (string.IsNullOrEmpty(account) == false && string.IsNullOrEmpty(passwd) == false && string.IsNullOrEmpty(confirmPasswd) == false
            && string.IsNullOrEmpty(name) == false && string.IsNullOrEmpty(phoneNo) == false)
        {
            // 连接网站
            if (CWebService.CheckVersion() == false)
            {
                // A failed version check stops here, before any collider is added, so OK can be
                // pressed again.
                return;
            }

            // The collider marks a request as pending and covers a 1136×640 area at z = -20; while
            // it exists, further OK presses send nothing, and _AccountEventHandler removes it when
            // the result arrives.
            if (m_modelCollider == null)
            {
                m_modelCollider = gameObject.AddComponent<BoxCollider>();
                m_modelCollider.size = new Vector3(1136.0f, 640.0f, 0.0f);
                m_modelCollider.center = new Vector3(0.0f, 0.0f, -20.0f);
                CWebAPI.Register(account, name, passwd, confirmPasswd, phoneNo);
            }
        }
    }
    //--------------------------------------------------------------
    void OnCancel()
    {
        // Closes without notifying the parent: it runs the close handler and then destroys the
        // dialog root, and the null check makes repeated calls do nothing.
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
    //--------------------------------------------------------------
    void OnClose()
    {
        // Like OnCancel, but also sends OnCancel to the parent; when the parent is the login menu,
        // that closes the menu as well.
        if (m_instance != null)
        {
            if (OnCloseHandler != null)
            {
                OnCloseHandler();
            }
            Destroy(m_instance);
            m_instance = null;
            m_parent.SendMessage("OnCancel", SendMessageOptions.DontRequireReceiver);
        }
    }
    //--------------------------------------------------------------
    private void OnDestroy()
    {
        // Stops account events from reaching this destroyed component.
        CAccount.RemoveEventHandler(_AccountEventHandler);
    }
    //--------------------------------------------------------------
    private void _AccountEventHandler(CAccount.eEvent evt, object param)
    {
        // Both outcomes show the message carried in param, which must be a string, and remove the
        // pending-request collider. Only success closes the dialog, so after a failure the user
        // can correct the fields and press OK again.
        switch (evt)
        {
            case CAccount.eEvent.RegisterSuccess:
                {
                    CUISystemMsg.Popup((string)param);

                    if (m_modelCollider != null)
                    {
                        Destroy(m_modelCollider);
                        m_modelCollider = null;
                    }

                    OnClose();
                }
                break;
            case CAccount.eEvent.RegisterFail:
                {
                    CUISystemMsg.Popup((string)param);
                 
                    if (m_modelCollider != null)
                    {
                        Destroy(m_modelCollider);
                        m_modelCollider = null;
                    }
                }
                break;
        }
    }
    //--------------------------------------------------------------
    private void showCheckMark(Transform tfHookGameObject, bool isCheckOK)
    {
        // Removes the first existing child, the earlier mark. It is detached first because Destroy
        // is deferred to the end of the frame, and the old mark would otherwise stay under the
        // anchor until then.
        if (tfHookGameObject.GetChildCount() > 0)
        {
            Transform tfDestroyHook = tfHookGameObject.GetChild(0);
            tfDestroyHook.parent = null;
            Destroy(tfDestroyHook.gameObject);
            tfDestroyHook = null;
        }

        if (isCheckOK)
        {
            // Loads the pass prefab and places it at the anchor's origin at 32×32 scale; the fail
            // branch does the same with the fail prefab.
            Transform tfCheckOK = UnityEngine.Object.Instantiate(Resources.Load("NGUI/Prefabs/CheckOK", typeof(Transform))) as Transform;
            tfCheckOK.parent = tfHookGameObject;
            tfCheckOK.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            tfCheckOK.localScale = new Vector3(32.0f, 32.0f, 1.0f);
        }
        else
        {
            Transform tfCheckOK = UnityEngine.Object.Instantiate(Resources.Load("NGUI/Prefabs/CheckFail", typeof(Transform))) as Transform;
            tfCheckOK.parent = tfHookGameObject;
            tfCheckOK.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            tfCheckOK.localScale = new Vector3(32.0f, 32.0f, 1.0f);
        }
    }
    //--------------------------------------------------------------
    private void checkOKEnabled()
    {
        // The only place that toggles the OK button; it is called from the validation handlers and
        // the agreement toggle.
        if (m_bCheckAccountFormat == true && m_bCheckPasswdFormat == true && m_bCheckConfirmPasswdFormat == true && m_bCheckNicknameFormat == true && m_bAgreeRule == true)
        {
            m_btnOK.enabled = true;
        }
        else
        {
            m_btnOK.enabled = false;
        }
    }
    //--------------------------------------------------------------
    void OnGUI()
    {     
        // The rectangle is set on the first call that has a current camera: 512 by 64, at the
        // nickname label's point converted to GUI coordinates.
        if(nicknameRect == null)
        {
            if (Camera.current == null)
                return;
            
            Vector2 pt = CUICommon.WorldToGUIPoint(m_iptNickname.label.transform.position, Camera.current);
            nicknameRect = new Rect(pt.x, pt.y, 512f, 64f);
            
            nicknameStyle.normal.textColor = Color.black;
        }
        else
        {
            // While the nickname is empty, the NGUI label stays visible. Once there is text, the
            // label is hidden with alpha 0 and the same text is drawn with a dynamic font in black
            // at size 20, without shadow.
            if (m_iptNickname.text == string.Empty)
            {
                m_iptNickname.label.alpha = 1f;
            }
            else
            {
                Rect objRect = (Rect)nicknameRect;
                CUICommon.DrawLabelWithDynamicFont(objRect, m_iptNickname.label.text, nicknameStyle, new KeyValuePair<string, object>[]{ uiOption });
                m_iptNickname.label.alpha = 0f;
            }
        }
    }
    //--------------------------------------------------------------
}
