/*
 * Scroll menu that highlights the selected item's image button, localizes item captions and snaps
 * to the nearest item after a drag. OnControlStart sets the label colors, hooks the drag panel's
 * drag-finished event, shows the menu and removes lock images. A finished drag sets the momentum
 * state to 1. OnControlUpdate moves it to 2 once momentum stops, then calls SelectByClosed, which
 * scrolls to the item nearest the panel position. A click with click-and-scroll enabled scrolls
 * directly and cancels the pending snap.
 */
using System;
using UnityEngine;

public class K2UIDifficultyMenu : NGUIScrollMenuControl
{
	public UIDraggablePanel ReferenceDragPanel;

	private SpringPanel m_ReferenceSpringPanel;

	private bool mbIsClickAndScroll;

	/// <summary>
	/// 0 is idle, 1 waits after a drag for momentum to reach zero, and 2 means the snap is armed.
	/// </summary>
	private int miMomentumCheck;

	private float mAutoScrollTime;

	private float mAutoScrollGap = 0.5f;

	public K2UIDifficultyMenu.ItemSelected OnItemSelected;

	protected UIImageButton[] m_MenuImageButtons;

	protected override void OnControlStart()
	{
		base.OnControlStart();
		Color32 color;
		// Five entries share one hex color; the setter gives any items past the fifth EmptyColor.
		NGUIControlUitility.ToColor32("0d004c", out color);
		Color[] Colors = new Color[]
		{
			color,
			color,
			color,
			color,
			color
		};
		this.MenuUICaptionColors = Colors;
		if (this.ReferenceDragPanel == null)
		{
			return;
		}
		// SelectByClosed later reads this tween's position to find the nearest item.
		base.CachedTweenPosition = this.ReferenceDragPanel.gameObject.GetComponent<TweenPosition>();
		this.ReferenceDragPanel.onDragFinished += new UIDraggablePanel.OnDragFinished(this.OnDragFinished);
		base.Show();
		this._DistroyMenuButtonLockSprites();
	}

	protected override void OnControlUpdate()
	{
		base.OnControlUpdate();
		// The click flag below is checked only after this return, so a click made while idle stays
		// set and clears the state on the next drag.
		if (this.ReferenceDragPanel == null || this.miMomentumCheck < 1)
		{
			return;
		}
		// Once momentum reaches zero, the snap is armed with a deadline 0.5 seconds after now.
		if (this.miMomentumCheck == 1 && this.ReferenceDragPanel.currentMomentum == Vector3.zero)
		{
			this.miMomentumCheck = 2;
			this.mAutoScrollTime = this.mAutoScrollGap + Time.time;
		}
		if (this.mbIsClickAndScroll)
		{
			this.mbIsClickAndScroll = false;
			this.miMomentumCheck = 0;
		}
		if (this.miMomentumCheck == 2 && this.mAutoScrollTime > Time.time)
		{
			// The state is reset before snapping, so one drag produces at most one snap.
			this.miMomentumCheck = 0;
			this.SelectByClosed();
		}
	}

	public override void OnSelectMenuItem(int id, bool bIsSelected)
	{
		if (!base.IsValid(id))
		{
			return;
		}
		if (bIsSelected)
		{
			// The selected button uses its pressed sprite as its normal sprite, so it keeps
			// looking pressed; a deselected button uses its hover sprite as normal.
			this.MenuImageButtons[id].normalSprite = this.MenuImageButtons[id].pressedSprite;
			this.MenuImageButtons[id].target.spriteName = this.MenuImageButtons[id].pressedSprite;
		}
		else
		{
			this.MenuImageButtons[id].normalSprite = this.MenuImageButtons[id].hoverSprite;
			this.MenuImageButtons[id].target.spriteName = this.MenuImageButtons[id].normalSprite;
		}
		// The callback fires only on selection, never on deselection.
		if (this.OnItemSelected != null && bIsSelected)
		{
			this.OnItemSelected();
		}
	}

	public string[] MenuUICaptions
	{
		get
		{
			// Returns null for an empty menu; a null item leaves a null entry in the array, and an
			// item without a label gives an empty string.
			if (base.MenuItemCount <= 0)
			{
				return null;
			}
			string[] Captions = new string[base.MenuItemCount];
			int menuItemCount = base.MenuItemCount;
			for (int i = 0; i < menuItemCount; i++)
			{
				GameObject ObjTemp = base.Menu.Items[i];
				if (!(ObjTemp == null))
				{
					NGUIControlLabel LabelTemp = ObjTemp.GetComponent<NGUIControlLabel>();
					if (LabelTemp)
					{
						Captions[i] = LabelTemp.text;
					}
					else
					{
						Captions[i] = string.Empty;
					}
				}
			}
			return Captions;
		}
		set
		{
			if (base.MenuItemCount <= 0)
			{
				return;
			}
			int menuItemCount = base.MenuItemCount;
			for (int i = 0; i < menuItemCount; i++)
			{
				GameObject ObjTemp = base.Menu.Items[i];
				if (!(ObjTemp == null))
				{
					NGUIControlLabel LabelTemp = ObjTemp.GetComponent<NGUIControlLabel>();
					if (LabelTemp)
					{
						// A null or short array blanks the labels it does not cover.
						if (value == null || value.Length <= i)
						{
							LabelTemp.text = string.Empty;
						}
						else
						{
							LabelTemp.text = value[i];
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Reads or writes each item's label color; in the setter, labels without a supplied color get
	/// EmptyColor.
	/// </summary>
	protected Color[] MenuUICaptionColors
	{
		get
		{
			if (base.MenuItemCount <= 0)
			{
				return null;
			}
			Color[] Colors = new Color[base.MenuItemCount];
			int menuItemCount = base.MenuItemCount;
			for (int i = 0; i < menuItemCount; i++)
			{
				GameObject ObjTemp = base.Menu.Items[i];
				NGUIControlLabel LabelTemp = ObjTemp.GetComponent<NGUIControlLabel>();
				if (LabelTemp)
				{
					Colors[i] = LabelTemp.color;
				}
				else
				{
					Colors[i] = NGUIControlUitility.EmptyColor;
				}
			}
			return Colors;
		}
		set
		{
			if (base.MenuItemCount <= 0)
			{
				return;
			}
			int menuItemCount = base.MenuItemCount;
			for (int i = 0; i < menuItemCount; i++)
			{
				GameObject ObjTemp = base.Menu.Items[i];
				NGUIControlLabel LabelTemp = ObjTemp.GetComponent<NGUIControlLabel>();
				if (LabelTemp)
				{
					if (value == null || value.Length <= i)
					{
						LabelTemp.color = NGUIControlUitility.EmptyColor;
					}
					else
					{
						LabelTemp.color = value[i];
					}
				}
			}
		}
	}

	/// <summary>
	/// Reading reports a null item as unlocked and an item without NGUIButtonLock as locked; the
	/// setter locks any item beyond the supplied array.
	/// </summary>
	protected bool[] MenuButtonLocks
	{
		get
		{
			if (base.MenuItemCount <= 0)
			{
				return null;
			}
			bool[] Locks = new bool[base.MenuItemCount];
			int menuItemCount = base.MenuItemCount;
			for (int i = 0; i < menuItemCount; i++)
			{
				GameObject ObjTemp = base.Menu.Items[i];
				if (ObjTemp == null)
				{
					Locks[i] = false;
				}
				else
				{
					NGUIButtonLock LockTemp = ObjTemp.GetComponent<NGUIButtonLock>();
					if (LockTemp)
					{
						Locks[i] = LockTemp.Lock;
					}
					else
					{
						Locks[i] = true;
					}
				}
			}
			return Locks;
		}
		set
		{
			if (base.MenuItemCount <= 0)
			{
				return;
			}
			int menuItemCount = base.MenuItemCount;
			for (int i = 0; i < menuItemCount; i++)
			{
				GameObject ObjTemp = base.Menu.Items[i];
				if (!(ObjTemp == null))
				{
					NGUIButtonLock LockTemp = ObjTemp.GetComponent<NGUIButtonLock>();
					if (LockTemp)
					{
						if (value == null || value.Length <= i)
						{
							LockTemp.Lock = true;
						}
						else
						{
							LockTemp.Lock = value[i];
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// The cached array is reused while its length matches the item count; otherwise it is rebuilt,
	/// with null for missing objects or buttons.
	/// </summary>
	protected UIImageButton[] MenuImageButtons
	{
		get
		{
			if (base.MenuItemCount <= 0)
			{
				return null;
			}
			if (this.m_MenuImageButtons != null && this.m_MenuImageButtons.Length == base.MenuItemCount)
			{
				return this.m_MenuImageButtons;
			}
			this.m_MenuImageButtons = null;
			UIImageButton[] Buttons = new UIImageButton[base.MenuItemCount];
			int menuItemCount = base.MenuItemCount;
			for (int i = 0; i < menuItemCount; i++)
			{
				GameObject ObjTemp = base.Menu.Items[i];
				if (ObjTemp == null)
				{
					Buttons[i] = null;
					continue;
				}
				UIImageButton ButtonTemp = ObjTemp.GetComponent<UIImageButton>();
				if (ButtonTemp)
				{
					Buttons[i] = ButtonTemp;
				}
				else
				{
					Buttons[i] = null;
				}
			}
			this.m_MenuImageButtons = Buttons;
			return this.m_MenuImageButtons;
		}
	}

	public override void OnLocalization(NGUIControlLocalization localization)
	{
		if (localization.CurrentLanguage != base.ControlLanguage)
		{
			// The language is recorded before the cast, so a localization that is not
			// K2UIControlLocalization still counts as handled for that language.
			base.ControlLanguage = localization.CurrentLanguage;
			K2UIControlLocalization k2UIControlLocalization = localization as K2UIControlLocalization;
			if (k2UIControlLocalization == null)
			{
				return;
			}
			// Keys 1000100 to 1000104 fill items 0 to 4 in order; the caption setter blanks any
			// further items.
			string[] Captions = new string[]
			{
				k2UIControlLocalization.GetUICaption(1000100),
				k2UIControlLocalization.GetUICaption(1000101),
				k2UIControlLocalization.GetUICaption(1000102),
				k2UIControlLocalization.GetUICaption(1000103),
				k2UIControlLocalization.GetUICaption(1000104)
			};
			this.MenuUICaptions = Captions;
		}
	}

	private void OnDragFinished()
	{
		if (this.ReferenceDragPanel == null)
		{
			return;
		}
		// This starts the snap sequence that OnControlUpdate carries on.
		this.miMomentumCheck = 1;
	}

	public override void OnMenuItemClick(int id)
	{
		if (!base.IsValid(id))
		{
			return;
		}
		// With click-and-scroll disabled, a click does nothing here.
		if (base.EnableClickAndScroll)
		{
			this.mbIsClickAndScroll = true;
			base.ScrollTo(id);
		}
	}

	private void SelectByClosed()
	{
		if (base.Menu)
		{
			int index = -1;
			// Negating the tween position makes each item's offset relative to the scrolled panel:
			// a panel at y=200 and an item at y=-180 give an offset of -180-(-200)=20.
			Vector3 panelPosition = base.CachedTweenPosition.position * -1f;
			Vector3 newClose = Vector3.zero;
			for (int i = 0; i < base.MenuItemCount; i++)
			{
				GameObject ObjTemp = base.Menu.Items[i];
				Vector3 localPosition = ObjTemp.transform.localPosition - panelPosition;
				// The first item seeds the search, and later items replace it only when strictly
				// closer, so ties keep the earlier index.
				if (index == -1)
				{
					newClose = localPosition;
					index = 0;
				}
				else if (newClose.sqrMagnitude > localPosition.sqrMagnitude)
				{
					newClose = localPosition;
					index = i;
				}
			}
			// The index stays -1 only when there are no items; the menu then scrolls to 0 and
			// resets.
			if (index == -1)
			{
				base.ScrollTo(0);
				base.Reset();
			}
			else
			{
				base.ScrollTo(index);
			}
		}
	}

	/// <summary>
	/// Destroys each item's lock image object but leaves the NGUIButtonLock component in place.
	/// </summary>
	private void _DistroyMenuButtonLockSprites()
	{
		if (base.MenuItemCount <= 0)
		{
			return;
		}
		int menuItemCount = base.MenuItemCount;
		for (int i = 0; i < menuItemCount; i++)
		{
			GameObject ObjTemp = base.Menu.Items[i];
			if (!(ObjTemp == null))
			{
				NGUIButtonLock LockTemp = ObjTemp.GetComponent<NGUIButtonLock>();
				if (LockTemp)
				{
					UnityEngine.Object.Destroy(LockTemp.LockImage);
				}
			}
		}
	}

	/// <summary>
	/// Invoked with no arguments by OnSelectMenuItem when an item becomes selected.
	/// </summary>
	public delegate void ItemSelected();
}
