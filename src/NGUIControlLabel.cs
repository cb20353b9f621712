/*
 * Wraps a UILabel and exposes its position, scale, size, color and text. Each accessor works on
 * the label's cached transform or the label itself. When no label is found, getters return zero
 * vectors, EmptyColor or null, and setters do nothing.
 */
using UnityEngine;

public class NGUIControlLabel : NGUIControlBase
{
	public UILabel LabelReference;

	protected override void OnControlStart()
	{
		// A label assigned in the inspector takes precedence; otherwise the label on the same
		// object is used.
		if (LabelReference == null)
        {
            LabelReference = GetComponent<UILabel>();
        }
	}

    protected override void OnControlDespose()
    {
        base.OnControlDespose();
        // The reference is dropped on destroy, so later accessor calls use their fallback values.
        LabelReference = null;
    }

	public virtual Vector3 LocalPosition
	{
		get
		{
			if(LabelReference)
			{
				return LabelReference.cachedTransform.localPosition;
			}
			
			return Vector3.zero;
		}
		set
		{
			if(LabelReference)
			{
				LabelReference.cachedTransform.localPosition = value;
			}
		}
	}

	public virtual Vector2 FontSize
	{
		get
		{
			if(LabelReference)
			{
				// NGUI sizes label text through the transform scale, so the font size is read from
				// localScale x and y.
				Vector3 ScaleResult = LabelReference.cachedTransform.localScale;
				return new Vector2(ScaleResult.x, ScaleResult.y);
			}
			
			return Vector2.zero;
		}
		set
		{
			if(LabelReference)
			{
				LabelReference.cachedTransform.localScale = value;
			}
		}
	}

	public virtual Vector2 RelativeSize
	{
		get
		{
			if(LabelReference)
			{
				return LabelReference.relativeSize;
			}
			
			return Vector2.zero;
		}
	}

	public Color color
	{
		get
		{
			if(LabelReference)
			{
				return LabelReference.color;
			}
			return NGUIControlUitility.EmptyColor;
		}
		set
		{
			if(LabelReference)
			{
				LabelReference.color = value;
			}
		}
	}

	public virtual string text
	{
		get
		{
			if(LabelReference)
			{
				return LabelReference.text;
			}
			return null;
		}
		set
		{
			if(LabelReference)
			{
				LabelReference.text = value;
			}
		}
	}
}
