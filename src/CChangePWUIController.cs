/*
 * Drives a change-password form: it caches its labels, inputs, highlight sprites and field
 * transforms from named children, fills the labels with localized captions, and on OK sends the
 * five stripped field texts to CAccount.ResetPassword. Clicking a field paints its sprite yellow
 * and records it as the focused field. While the touch keyboard is shown, Update reads that focus
 * and lifts m_instance so the field stays above the keyboard, and the submit handlers put the form
 * back and clear the focus. A full-screen BoxCollider is added while a request is pending and
 * destroyed when the account event handler gets the result, which either closes the form or clears
 * the password fields.
 */
using System;
using UnityEngine;

public class CChangePWUIController : NGUIControlBase
{
	private GameObject m_parent;
	private GameObject m_instance;

	private NGUIControlLocalizer m_localizer;

	private NGUIControlLabel m_lblTitle;
	private NGUIControlLabel m_lblAccount;
	private NGUIControlLabel m_lblAccountEdit;
	private NGUIControlLabel m_lblPasswd;
	private NGUIControlLabel m_lblPasswdEdit;
	private NGUIControlLabel m_lblNewPasswd;
	private NGUIControlLabel m_lblNewPasswdEdit;
	private NGUIControlLabel m_lblConfirmNewPasswd;
	private NGUIControlLabel m_lblConfirmNewPasswdEdit;
	private NGUIControlLabel m_lblEmail;
	private NGUIControlLabel m_lblEmailEdit;
	private NGUIControlLabel m_lblOK;
	private NGUIControlLabel m_lblCancel;

	private UIInput m_iptAccount;
	private UIInput m_iptPasswd;
	private UIInput m_iptNewPasswd;
	private UIInput m_iptConfirmNewPasswd;
	private UIInput m_iptEmail;

	private UISlicedSprite m_sptAccount;
	private UISlicedSprite m_sptPasswd;
	private UISlicedSprite m_sptNewPasswd;
	private UISlicedSprite m_sptConfirmNewPasswd;
	private UISlicedSprite m_sptEmail;

	private BoxCollider m_modelCollider;

	private Transform m_tfAccount;
	private Transform m_tfPasswd;
	private Transform m_tfNewPasswd;
	private Transform m_tfConfirmNewPasswd;
	private Transform m_tfEmail;
	/// <summary>
	/// Transform of the field last clicked; null when no field has focus, and then Update makes no
	/// shift.
	/// </summary>
	private Transform m_tfFoucsEdit;
	/// <summary>
	/// Set once the shift has been checked for the current keyboard showing, so the lift is applied
	/// only once while the keyboard stays up; cleared when the keyboard hides.
	/// </summary>
	private bool m_bChangePos;

	private void Awake()
	{
		// Lookups go by exact child names, and each field's edit label, UIInput, sprite and
		// transform all come from the same child (for example "3Account"). If a child is missing,
		// Find returns null and the GetComponent call on it throws.
		this.m_lblTitle = this.gameObject.transform.Find("1TitleText").GetComponent<NGUIControlLabel>();
		this.m_lblAccount = this.gameObject.transform.Find("2AccountText").GetComponent<NGUIControlLabel>();
		this.m_lblAccountEdit = this.gameObject.transform.Find("3Account").GetComponent<NGUIControlLabel>();
		this.m_lblPasswd = this.gameObject.transform.Find("4PasswordText").GetComponent<NGUIControlLabel>();
		this.m_lblPasswdEdit = this.gameObject.transform.Find("5Password").GetComponent<NGUIControlLabel>();
		this.m_lblNewPasswd = this.gameObject.transform.Find("6NewPasswdText").GetComponent<NGUIControlLabel>();
		this.m_lblNewPasswdEdit = this.gameObject.transform.Find("7NewPasswd").GetComponent<NGUIControlLabel>();
		this.m_lblConfirmNewPasswd = this.gameObject.transform.Find("8ConfirmNewPasswdText").GetComponent<NGUIControlLabel>();
		this.m_lblConfirmNewPasswdEdit = this.gameObject.transform.Find("9ConfirmNewPasswd").GetComponent<NGUIControlLabel>();
		this.m_lblEmail = this.gameObject.transform.Find("10EmailText").GetComponent<NGUIControlLabel>();
		this.m_lblEmailEdit = this.gameObject.transform.Find("11Email").GetComponent<NGUIControlLabel>();
		this.m_lblOK = this.gameObject.transform.Find("12OK").GetComponent<NGUIControlLabel>();
		this.m_lblCancel = this.gameObject.transform.Find("13Cancel").GetComponent<NGUIControlLabel>();

		this.m_iptAccount = this.gameObject.transform.Find("3Account").GetComponent<UIInput>();
		this.m_iptPasswd = this.gameObject.transform.Find("5Password").GetComponent<UIInput>();
		this.m_iptNewPasswd = this.gameObject.transform.Find("7NewPasswd").GetComponent<UIInput>();
		this.m_iptConfirmNewPasswd = this.gameObject.transform.Find("9ConfirmNewPasswd").GetComponent<UIInput>();
		this.m_iptEmail = this.gameObject.transform.Find("11Email").GetComponent<UIInput>();

		// GetComponentInChildren also checks the field object itself before its children, so the
		// sprite may sit on the field or under it.
		this.m_sptAccount = this.gameObject.transform.Find("3Account").GetComponentInChildren<UISlicedSprite>();
		this.m_sptPasswd = this.gameObject.transform.Find("5Password").GetComponentInChildren<UISlicedSprite>();
		this.m_sptNewPasswd = this.gameObject.transform.Find("7NewPasswd").GetComponentInChildren<UISlicedSprite>();
		this.m_sptConfirmNewPasswd = this.gameObject.transform.Find("9ConfirmNewPasswd").GetComponentInChildren<UISlicedSprite>();
		this.m_sptEmail = this.gameObject.transform.Find("11Email").GetComponentInChildren<UISlicedSprite>();

		this.m_tfAccount = this.gameObject.transform.Find("3Account");
		this.m_tfPasswd = this.gameObject.transform.Find("5Password");
		this.m_tfNewPasswd = this.gameObject.transform.Find("7NewPasswd");
		this.m_tfConfirmNewPasswd = this.gameObject.transform.Find("9ConfirmNewPasswd");
		this.m_tfEmail = this.gameObject.transform.Find("11Email");
		this.m_tfFoucsEdit = null;
		this.m_modelCollider = null;

		this.m_bChangePos = false;

		// Subscribed here and removed in OnDestroy, so the handler is registered for as long as
		// this component exists.
		CAccount.AddEventHandler(new System.Action<CAccount.eEvent, object>(_AccountEventHandler));
	}

	/// <summary>
	/// m_instance is the object that Update lifts, the submit handlers recenter and OnCancel
	/// destroys. It must be set here before any of them runs.
	/// </summary>
	public void init(GameObject parent, GameObject instance)
	{
		m_parent = parent;
		m_instance = instance;
	}

	private void Start()
	{
		// Looked up by name in Start rather than in Awake, and then asked to localize the UI.
		m_localizer = GameObject.Find("UILocalizer").GetComponent<NGUIControlLocalizer>();
		m_localizer.Localize();
	}

	public override void OnLocalization(NGUIControlLocalization localization)
	{
		// Expects a K2UIControlLocalization; with any other type the as-cast gives null and the
		// first GetUICaption call throws.
		K2UIControlLocalization k2UIControlLocalization = localization as K2UIControlLocalization;
		// Captions are drawn in (1, 0.8, 0), mostly at size 20, while the labels inside the input
		// fields get grey (0.5, 0.5, 0.5) text. OK and Cancel keep their color.
		this.m_lblTitle.text = k2UIControlLocalization.GetUICaption(16023);
		this.m_lblTitle.color = new Color(1f, 0.8f, 0f);
		this.m_lblAccount.text = k2UIControlLocalization.GetUICaption(16002);
		this.m_lblAccount.color = new Color(1f, 0.8f, 0f);
		this.m_lblAccount.FontSize = new Vector2(20f, 20f);
		this.m_lblAccountEdit.text = k2UIControlLocalization.GetUICaption(170022);
		this.m_lblAccountEdit.color = new Color(0.5f, 0.5f, 0.5f);
		this.m_lblPasswd.text = k2UIControlLocalization.GetUICaption(16003);
		this.m_lblPasswd.color = new Color(1f, 0.8f, 0f);
		this.m_lblPasswd.FontSize = new Vector2(20f, 20f);
		this.m_lblPasswdEdit.text = k2UIControlLocalization.GetUICaption(170023);
		this.m_lblPasswdEdit.color = new Color(0.5f, 0.5f, 0.5f);

		this.m_lblNewPasswd.text = k2UIControlLocalization.GetUICaption(16024);
		this.m_lblNewPasswd.color = new Color(1f, 0.8f, 0f);
		this.m_lblNewPasswd.FontSize = new Vector2(20f, 20f);
		this.m_lblNewPasswdEdit.text = k2UIControlLocalization.GetUICaption(170025);
		this.m_lblNewPasswdEdit.color = new Color(0.5f, 0.5f, 0.5f);
		this.m_lblConfirmNewPasswd.text = k2UIControlLocalization.GetUICaption(16025);
		this.m_lblConfirmNewPasswd.color = new Color(1f, 0.8f, 0f);
		this.m_lblConfirmNewPasswd.FontSize = new Vector2(20f, 20f);
		this.m_lblConfirmNewPasswdEdit.text = k2UIControlLocalization.GetUICaption(170026);
		this.m_lblConfirmNewPasswdEdit.color = new Color(0.5f, 0.5f, 0.5f);

		this.m_lblEmail.text = k2UIControlLocalization.GetUICaption(16021);
		this.m_lblEmail.color = new Color(1f, 0.8f, 0f);
		this.m_lblEmail.FontSize = new Vector2(20f, 20f);
		this.m_lblEmailEdit.text = k2UIControlLocalization.GetUICaption(170028);
		this.m_lblEmailEdit.color = new Color(0.5f, 0.5f, 0.5f);
		this.m_lblOK.text = k2UIControlLocalization.GetUICaption(170014);
		this.m_lblOK.FontSize = new Vector2(20f, 20f);
		this.m_lblCancel.text = k2UIControlLocalization.GetUICaption(16005);
		this.m_lblCancel.FontSize = new Vector2(20f, 20f);
	}

	// 鍵盤出現時，偵測聚焦的輸入框是否會被遮蔽，有遮蔽就把介面往上飄
	private void Update()
	{
		if (TouchScreenKeyboard.visible)
		{
			if (this.m_tfFoucsEdit != null && !this.m_bChangePos)
			{
				// The keyboard height sets the screen y the focused field must stay above. A
				// height of 162 is scaled by 640/320 to 324, giving a limit of 474. A height of
				// 352 gives a limit of 452. Any other height leaves the limit at 0, so the form
				// moves only if the field sits more than half a screen below the centre.
				int height = (int)TouchScreenKeyboard.area.height;
				int screenLimit = 0;
				if (height == 162)
				{
					height = height * 640 / 320;
					screenLimit = height + 150;
				}
				else if (height == 352)
				{
					screenLimit = height + 100;
				}
				// Adds half the screen height to the field's local y, treated as an offset from
				// screen centre. On a 640-high screen, a field at local y -250 gives y = 70.
				int y = Screen.height / 2 + (int)this.m_tfFoucsEdit.localPosition.y;
				if (y < screenLimit)
				{
					// With a limit of 474 and y = 70, the form rises by 404. The shift adds to the
					// current position, which is why it must run only once per keyboard showing.
					float deltaY = screenLimit - y;
					this.m_instance.transform.localPosition = new Vector3(this.m_instance.transform.localPosition.x, this.m_instance.transform.localPosition.y + deltaY, this.m_instance.transform.localPosition.z);
				}
				// Set even when no shift was needed, so the check is not repeated every frame
				// while the keyboard is up.
				this.m_bChangePos = true;
			}
		}
		else if(this.m_bChangePos)
		{
			// After the keyboard closes, the focused input is deselected and its configured submit
			// callback is sent by name to its event receiver, as if the user had submitted.
			this.m_bChangePos = false;
			// The focus is already null here if a submit handler ran first, and then nothing is
			// sent.
			UIInput component = this.m_tfFoucsEdit != null ? this.m_tfFoucsEdit.GetComponent<UIInput>() : null;
			if (component != null)
			{
				component.selected = false;
				component.eventReceiver.SendMessage(component.functionName, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	// ====== 設定輸入框的焦點時，臨時存放鍵盤選擇的輸入框，之後鍵盤關閉時恢復原輸入框的聚焦
	private void OnAccountInputClick()
	{
		// Each click handler paints its own sprite yellow and the other four white, so only one
		// field looks selected. It then records that field's transform for Update.
		this.m_sptAccount.color = new Color(1f, 1f, 0f);
		this.m_sptPasswd.color = new Color(1f, 1f, 1f);
		this.m_sptNewPasswd.color = new Color(1f, 1f, 1f);
		this.m_sptConfirmNewPasswd.color = new Color(1f, 1f, 1f);
		this.m_sptEmail.color = new Color(1f, 1f, 1f);
		this.m_tfFoucsEdit = this.m_tfAccount;
	}

	private void OnPasswdInputClick()
	{
		this.m_sptAccount.color = new Color(1f, 1f, 1f);
		this.m_sptPasswd.color = new Color(1f, 1f, 0f);
		this.m_sptNewPasswd.color = new Color(1f, 1f, 1f);
		this.m_sptConfirmNewPasswd.color = new Color(1f, 1f, 1f);
		this.m_sptEmail.color = new Color(1f, 1f, 1f);
		this.m_tfFoucsEdit = this.m_tfPasswd;
	}

	private void OnNewPasswdInputClick()
	{
		this.m_sptAccount.color = new Color(1f, 1f, 1f);
		this.m_sptPasswd.color = new Color(1f, 1f, 1f);
		this.m_sptNewPasswd.color = new Color(1f, 1f, 0f);
		this.m_sptConfirmNewPasswd.color = new Color(1f, 1f, 1f);
		this.m_sptEmail.color = new Color(1f, 1f, 1f);
		this.m_tfFoucsEdit = this.m_tfNewPasswd;
	}

	private void OnConfirmNewPasswdInputClick()
	{
		this.m_sptAccount.color = new Color(1f, 1f, 1f);
		this.m_sptPasswd.color = new Color(1f, 1f, 1f);
		this.m_sptNewPasswd.color = new Color(1f, 1f, 1f);
		this.m_sptConfirmNewPasswd.color = new Color(1f, 1f, 0f);
		this.m_sptEmail.color = new Color(1f, 1f, 1f);
		this.m_tfFoucsEdit = this.m_tfConfirmNewPasswd;
	}

	private void OnEmailInputClick()
	{
		this.m_sptAccount.color = new Color(1f, 1f, 1f);
		this.m_sptPasswd.color = new Color(1f, 1f, 1f);
		this.m_sptNewPasswd.color = new Color(1f, 1f, 1f);
		this.m_sptConfirmNewPasswd.color = new Color(1f, 1f, 1f);
		this.m_sptEmail.color = new Color(1f, 1f, 0f);
		this.m_tfFoucsEdit = this.m_tfEmail;
	}

	// ===== 鍵盤關閉時恢復顏色
	private void OnAccountInputSubmit()
	{
		// Each submit handler whitens only its own sprite and puts the form at local (0, 0),
		// keeping z, instead of subtracting the lift. This treats the origin as the form's resting
		// position.
		this.m_sptAccount.color = new Color(1f, 1f, 1f);
		this.m_instance.transform.localPosition = new Vector3(0f, 0f, this.m_instance.transform.localPosition.z);
		// With the focus cleared, the next keyboard-hidden pass in Update finds no field and sends
		// no second submit.
		this.m_tfFoucsEdit = null;
	}

	private void OnPasswdInputSubmit()
	{
		this.m_sptPasswd.color = new Color(1f, 1f, 1f);
		this.m_instance.transform.localPosition = new Vector3(0f, 0f, this.m_instance.transform.localPosition.z);
		this.m_tfFoucsEdit = null;
	}

	private void OnNewPasswdInputSubmit()
	{
		this.m_sptNewPasswd.color = new Color(1f, 1f, 1f);
		this.m_instance.transform.localPosition = new Vector3(0f, 0f, this.m_instance.transform.localPosition.z);
		this.m_tfFoucsEdit = null;
	}

	private void OnConfirmNewPasswdInputSubmit()
	{
		this.m_sptConfirmNewPasswd.color = new Color(1f, 1f, 1f);
		this.m_instance.transform.localPosition = new Vector3(0f, 0f, this.m_instance.transform.localPosition.z);
		this.m_tfFoucsEdit = null;
	}

	private void OnEmailInputSubmit()
	{
		this.m_sptEmail.color = new Color(1f, 1f, 1f);
		this.m_instance.transform.localPosition = new Vector3(0f, 0f, this.m_instance.transform.localPosition.z);
		this.m_tfFoucsEdit = null;
	}

	// 對應'確定'按鈕事件，會先檢查輸入的內容是否合法
    private void OnOK()
    {
        // StripSymbols removes NGUI markup from the typed text before it is checked and sent.
        string userName = NGUITools.StripSymbols(this.m_iptAccount.text);
        string password = NGUITools.StripSymbols(this.m_iptPasswd.text);
        string newPassword = NGUITools.StripSymbols(this.m_iptNewPasswd.text);
        string confirmNewPassword = NGUITools.StripSymbols(this.m_iptConfirmNewPasswd.text);
        string email = NGUITools.StripSymbols(this.m_iptEmail.text);

        // All five fields must be non-empty after stripping. Otherwise the method returns with no
        // message and no request. The new password and its confirmation are not compared here;
        // both are passed on.
        if (!string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(password) && !string.IsNullOrEmpty(newPassword) && !string.IsNullOrEmpty(confirmNewPassword) && !string.IsNullOrEmpty(email))
        {
            //防止場景按鈕再被按鍵觸發
            this.m_modelCollider = base.gameObject.AddComponent<BoxCollider>();
            // Covers 1136 by 640 units at z -20 and stays until _AccountEventHandler destroys it
            // when the result arrives.
            this.m_modelCollider.size = new Vector3(1136f, 640f, 0f);
            this.m_modelCollider.center = new Vector3(0f, 0f, -20f);

            CAccount.ResetPassword(userName, password, newPassword, confirmNewPassword, email);
        }
    }

	private void OnCancel()
	{
		// Also reached after a successful reset. Destroying m_instance removes the form, and the
		// unload then frees assets nothing else refers to. If init was never called, nothing
		// happens.
		if(this.m_instance != null)
		{
			GameObject.Destroy(this.m_instance);
			Resources.UnloadUnusedAssets();
		}
	}

	private void OnDestroy()
	{
		// Removes the handler added in Awake so CAccount stops calling into this destroyed
		// component.
		CAccount.RemoveEventHandler(_AccountEventHandler);
	}

	private void _AccountEventHandler(CAccount.eEvent e, object o)
	{
		switch (e)
		{
		case CAccount.eEvent.ResetPasswordSuccess:
		case CAccount.eEvent.ResetPasswordFail:
			{
				// Both results share the cleanup: o is cast to string and shown as a popup, and
				// the blocking collider is removed so the form takes input again.
				bool isSuccess = e == CAccount.eEvent.ResetPasswordSuccess;
				CUISystemMsg.Popup((string)o);
				GameObject.Destroy(this.m_modelCollider);
				this.m_modelCollider = null;

				// Success closes the form through OnCancel. Failure keeps the account and email
				// and clears the three password fields.
				if (isSuccess)
					OnCancel();
				else
				{
					// 如沒有成功變更會清空密碼欄位的文字內容
					this.m_iptPasswd.text = string.Empty;
					// Selecting and then deselecting each input right after clearing it runs
					// UIInput's select and deselect handling on the empty text.
					this.m_iptPasswd.selected = true;
					this.m_iptPasswd.selected = false;

					this.m_iptNewPasswd.text = string.Empty;
					this.m_iptNewPasswd.selected = true;
					this.m_iptNewPasswd.selected = false;

					this.m_iptConfirmNewPasswd.text = string.Empty;
					this.m_iptConfirmNewPasswd.selected = true;
					this.m_iptConfirmNewPasswd.selected = false;
				}
			}
			break;
		// Any other account event is ignored.
		default:
			break;
		}
	}
}
