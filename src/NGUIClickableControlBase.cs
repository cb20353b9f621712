/*
 * Provides empty press, drag and click handlers that NGUIClickEventManager reaches through
 * SendMessage; subclasses override the ones they need.
 */
using UnityEngine;

public class NGUIClickableControlBase : NGUIControlBase
{
	protected virtual void OnPress(bool IsPress)
	{
	}

	protected virtual void OnDrag(Vector2 delta)
	{
	}

	protected virtual void OnClick()
	{
	}
}
