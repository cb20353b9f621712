// Stand-in for NGUI 2.x's controls (UIInput, UICheckbox, UIImageButton), written from the game's callers.
// There is no UICamera: the host sends NGUI's messages to the object by name. OnClick selects an input field
// and toggles a checkbox; OnInput(string) types into the selected field ('\b' deletes, '\n' or '\r' submits);
// OnPress(bool) shows an image button's pressed sprite.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	// The label showing the text (the first UILabel under the field when not set).
	public UILabel label;
	// Told on submit: eventReceiver (this object when not set) gets the message functionName.
	public GameObject eventReceiver;
	public string functionName = "OnSubmit";

	string mText = string.Empty;
	bool mSelected = false;

	public string text
	{
		get { return mText; }
		set
		{
			mText = (value != null) ? value : string.Empty;
			UpdateLabel();
		}
	}

	public bool selected
	{
		get { return mSelected; }
		set { mSelected = value; }
	}

	void Start()
	{
		if (label == null) label = GetComponentInChildren<UILabel>();
	}

	void OnClick()
	{
		mSelected = true;
	}

	void OnSelect(bool isSelected)
	{
		mSelected = isSelected;
	}

	void OnInput(string input)
	{
		if (!mSelected || !enabled || input == null) return;
		foreach (char c in input)
		{
			if (c == '\b')
			{
				if (mText.Length > 0) mText = mText.Substring(0, mText.Length - 1);
			}
			else if (c == '\n' || c == '\r')
			{
				UpdateLabel();
				Submit();
				return;
			}
			else if (c >= ' ')
			{
				mText += c;
			}
		}
		UpdateLabel();
	}

	void Submit()
	{
		mSelected = false;
		GameObject receiver = (eventReceiver != null) ? eventReceiver : gameObject;
		if (!string.IsNullOrEmpty(functionName))
			receiver.SendMessage(functionName, SendMessageOptions.DontRequireReceiver);
	}

	void UpdateLabel()
	{
		if (label != null) label.text = mText;
	}
}

public class UICheckbox : MonoBehaviour
{
	// The checkbox whose message is being sent.
	public static UICheckbox current;

	public UISprite checkSprite;
	public Animation checkAnimation;
	// Told of every change: eventReceiver gets functionName with the new state (a bool).
	public GameObject eventReceiver;
	public string functionName = "OnActivate";
	public bool startsChecked = true;
	// Checkboxes with the same radioButtonRoot form a group: checking one unchecks the others.
	public Transform radioButtonRoot;
	// Whether a group may be left with no box checked.
	public bool optionCanBeNone = false;

	bool mChecked = true;
	bool mStarted = false;

	public virtual bool isChecked
	{
		get { return mChecked; }
		set
		{
			// A checked box of a group is only unchecked by checking another one.
			if (radioButtonRoot == null || value || optionCanBeNone || !mStarted) Set(value);
		}
	}

	void Start()
	{
		Set(startsChecked);
		mStarted = true;
	}

	void OnClick()
	{
		if (enabled) isChecked = !isChecked;
	}

	// Unchecks this box of a group whose other box was just checked.
	void Uncheck()
	{
		bool bCanBeNone = optionCanBeNone;
		optionCanBeNone = true;
		isChecked = false;
		optionCanBeNone = bCanBeNone;
	}

	void Set(bool state)
	{
		// Before Start the state is only recorded, without effects or messages.
		if (!mStarted)
		{
			mChecked = state;
			startsChecked = state;
			if (checkSprite != null) checkSprite.alpha = state ? 1f : 0f;
			return;
		}
		if (mChecked == state) return;

		if (radioButtonRoot != null && state)
		{
			foreach (UICheckbox cb in radioButtonRoot.GetComponentsInChildren<UICheckbox>(true))
			{
				if (cb != this && cb.radioButtonRoot == radioButtonRoot) cb.Uncheck();
			}
		}
		mChecked = state;

		if (checkSprite != null)
		{
			Color c = checkSprite.color;
			c.a = state ? 1f : 0f;
			TweenColor.Begin(checkSprite.gameObject, 0.2f, c);
		}
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
		{
			current = this;
			eventReceiver.SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
		}
		if (checkAnimation != null)
		{
			ActiveAnimation.Play(checkAnimation, state ? AnimationOrTween.Direction.Forward : AnimationOrTween.Direction.Reverse);
		}
	}
}

public class UIImageButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;

	void OnPress(bool pressed)
	{
		if (enabled && target != null) target.spriteName = pressed ? pressedSprite : normalSprite;
	}
}
