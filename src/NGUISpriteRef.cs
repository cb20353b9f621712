/*
 * Applies a stored sprite name to a sprite once at start, then removes this component.
 */
using UnityEngine;

public class NGUISpriteRef : NGUIControlBase 
{
	public UISprite sprite;
	public string	spriteName;

	protected override void OnControlStart ()
	{
		if (sprite)
		{
			sprite.spriteName = spriteName;
		}
		
		Destroy(this);
	}

	protected override void OnControlDespose ()
	{
		base.OnControlDespose ();
		sprite = null;
	}
}
