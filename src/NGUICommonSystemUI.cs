/*
 * Shows modal message boxes behind a full-screen collider that blocks input to the UI beneath.
 * Each ShowMessageBox turns the blocker on. The button callback turns it off, converts the box's
 * button index into an EMessageBoxButtonEvent and calls the stored handler. A serial number tracks
 * handler replacement, so a handler that opens another box keeps the new handler while a finished
 * handler is cleared. The blocker is sized at start to the screen, expressed in UIRoot units.
 */
using UnityEngine;

public class NGUICommonSystemUI : NGUIControlBase
{
	public enum EMessageBoxButtonEvent
	{
		OK,
		Cancel,
		Abort,
		Retry,
		Ignore,
		Yes,
		No,
		Custom
	}
	public delegate void MessageBoxButtonEvent(int ButtonID, EMessageBoxButtonEvent eEvent);

	/// <summary>
	/// This field holds the callback for the current box. OnMBButtonDown clears it after one use.
	/// </summary>
	public MessageBoxButtonEvent OnMessageBoxButtonDown;

	public BoxCollider Blocker;
	public NGUIControlSprite BlockSprite;
	public NGUIMessageBox MessageBox;
	public UIRoot AttachedRoot;

	/// <summary>
	/// The counter rises each time a handler is supplied, which lets OnMBButtonDown detect
	/// replacement during the callback.
	/// </summary>
	private int messageBoxHandlerSerial;

	protected override void OnControlStart()
	{
		// The blocker starts off, so input passes through until a box is shown.
		EnableBlocker = false;

		Vector2 ScreenSize = Vector2.zero;
		ScreenSize.x = Screen.width;
		ScreenSize.y = Screen.height;


		if(AttachedRoot == null)
		{
			AttachedRoot = NGUITools.FindInParents<UIRoot>(gameObject);
		}

		if(AttachedRoot != null)
		{
			float manualHeight = AttachedRoot.manualHeight;

			// Pixel size is converted to UIRoot units. For example, a 1280x720 screen with
			// manualHeight 640 gives a scale of about 0.889 and a size of about (1138, 640).
			float scale = manualHeight / ScreenSize.y;

			ScreenSize *= scale;
		}

		if(Blocker)
			Blocker.size = ScreenSize;

		if(BlockSprite)
		{
			BlockSprite.EnableSprite = EnableBlocker;
			BlockSprite.Size = ScreenSize;
		}
	}

	/// <summary>
	/// This overload leaves the stored handler and serial unchanged, so a button press only removes
	/// the blocker unless a handler is still set.
	/// </summary>
	public void ShowMessageBox(string description, string title)
	{
		if(MessageBox)
		{
			EnableBlocker = true;

			MessageBox.ShowMessageBox(new NGUIMessageBox.MessageBoxEvent(OnMBButtonDown), title, description, NGUIMessageBox.EButtonsType.OK);
		}
	}

	public void ShowMessageBox(string description, string title, NGUIMessageBox.EButtonsType eType, MessageBoxButtonEvent eventHandler)
	{
		if(MessageBox)
		{
			EnableBlocker = true;

			OnMessageBoxButtonDown = eventHandler;
			messageBoxHandlerSerial++;

			MessageBox.ShowMessageBox(new NGUIMessageBox.MessageBoxEvent(OnMBButtonDown), title, description, eType);
		}
	}

	public void ShowMessageBox(string description, string title, string[] buttonsCaption, MessageBoxButtonEvent eventHandler)
	{
		if(MessageBox)
		{
			EnableBlocker = true;

			OnMessageBoxButtonDown = eventHandler;
			messageBoxHandlerSerial++;

			MessageBox.ShowMessageBox(new NGUIMessageBox.MessageBoxEvent(OnMBButtonDown), title, description, buttonsCaption);
		}
	}

	protected void OnMBButtonDown(int id, NGUIMessageBox.EButtonsType eType)
	{
		// The serial is captured before the handler runs so that a new ShowMessageBox inside the
		// handler can be detected afterwards.
		int serial = messageBoxHandlerSerial;

		EnableBlocker = false;

		if(OnMessageBoxButtonDown == null)
			return;

		if(NGUIMessageBox.EButtonsType.OK == eType)
		{
			// For every predefined button layout the handler receives 0 as ButtonID; only Custom
			// passes the real button index.
			OnMessageBoxButtonDown(0, EMessageBoxButtonEvent.OK);
		}
		else if(NGUIMessageBox.EButtonsType.OKCancel == eType)
		{
			if(id == 0)
			{
				OnMessageBoxButtonDown(0, EMessageBoxButtonEvent.OK);
			}
			else
			{
				// In OKCancel, any id other than 0 counts as Cancel. The other layouts likewise
				// map every unmatched id to their last button.
				OnMessageBoxButtonDown(0, EMessageBoxButtonEvent.Cancel);
			}
		}
		else if(NGUIMessageBox.EButtonsType.AbortRetryIgnore == eType)
		{
			if(id == 0)		//Abort
			{
				OnMessageBoxButtonDown(0, EMessageBoxButtonEvent.Abort);
			}
			else if(id == 1)	//Retry
			{
				OnMessageBoxButtonDown(0, EMessageBoxButtonEvent.Retry);
			}
			else				//Ignore
			{
				OnMessageBoxButtonDown(0, EMessageBoxButtonEvent.Ignore);
			}
		}
		else if(NGUIMessageBox.EButtonsType.YesNoCancel == eType)
		{
			if(id == 0)		//Yes
			{
				OnMessageBoxButtonDown(0, EMessageBoxButtonEvent.Yes);
			}
			else if(id == 1)	//No
			{
				OnMessageBoxButtonDown(0, EMessageBoxButtonEvent.No);
			}
			else				//Cancel
			{
				OnMessageBoxButtonDown(0, EMessageBoxButtonEvent.Cancel);
			}
		}
		else if(NGUIMessageBox.EButtonsType.YesNo == eType)
		{
			if(id == 0)		//Yes
			{
				OnMessageBoxButtonDown(0, EMessageBoxButtonEvent.Yes);
			}
			else				//No
			{
				OnMessageBoxButtonDown(0, EMessageBoxButtonEvent.No);
			}
		}
		else if(NGUIMessageBox.EButtonsType.RetryCancel == eType)
		{
			if(id == 0)		//Retry
			{
				OnMessageBoxButtonDown(0, EMessageBoxButtonEvent.Retry);
			}
			else				//Cancel
			{
				OnMessageBoxButtonDown(0, EMessageBoxButtonEvent.Cancel);
			}
		}
		else if(NGUIMessageBox.EButtonsType.Custom == eType)
		{
			OnMessageBoxButtonDown(id, EMessageBoxButtonEvent.Custom);
		}


		// The handler is cleared after one call unless that call supplied a new one, so each
		// ShowMessageBox needs its handler supplied again.
		if(serial == messageBoxHandlerSerial)
			OnMessageBoxButtonDown = null;
	}

	/// <summary>
	/// Both accessors find a BoxCollider on this object, or add one, on first use, so reading the
	/// property can create a collider.
	/// </summary>
	public bool EnableBlocker
	{
		get
		{
			if(Blocker == null)
			{
				Blocker = gameObject.GetComponent<BoxCollider>();

				if(Blocker == null)
				{
					Blocker = gameObject.AddComponent<BoxCollider>();
					Blocker.center = Vector3.zero;
				}
			}

			return Blocker.enabled;
		}
		set
		{
			if(Blocker == null)
			{
				Blocker = gameObject.GetComponent<BoxCollider>();

				if(Blocker == null)
				{
					Blocker = gameObject.AddComponent<BoxCollider>();
					Blocker.center = Vector3.zero;
				}
			}

			Blocker.enabled = value;

			
			if(BlockSprite)
			{
				// The sprite follows the collider, so the dimming visual and the input blocking
				// switch together.
				BlockSprite.EnableSprite = value;
			}
		}
	}
}
