/*
 * Wraps a UISprite, separating the wanted visibility from whether the sprite can actually show.
 * The sprite is shown only when visibility is on and a sprite name is set. The size is cached from
 * the transform scale at start and applied again whenever visibility changes. When no sprite is
 * found, the getters return fallbacks and the setters do nothing, apart from Size, which still
 * updates the cache.
 */
using UnityEngine;

public class NGUIControlSprite : NGUIControlBase
{
	public UISprite SpriteReference;

	/// <summary>
	/// This is the wanted visibility. The UISprite itself stays disabled while the sprite name is
	/// empty.
	/// </summary>
	protected bool		mbEnable	= false;

	protected Vector2 mCachedSize = Vector2.zero;

	protected override void OnControlStart()
	{
		if (SpriteReference == null)
        {
            SpriteReference = GetComponent<UISprite>();
        }

		if(SpriteReference != null)
		{
			// The initial scale becomes the size that EnableSprite applies again later.
			mCachedSize = SpriteReference.cachedTransform.localScale;
		}
	}

    protected override void OnControlDespose()
    {
        base.OnControlDespose();
        SpriteReference = null;
    }

    public bool EnableSprite
	{
		get
		{
			return mbEnable;
		}
		set
		{
			mbEnable = value;

			
			if(SpriteIsExist)
			{
				Size = mCachedSize;
				
				// An empty name keeps the sprite hidden even when visibility is requested. For
				// example, with SpriteName "" and EnableSprite true, the sprite stays disabled
				// until a name is set.
				if(!string.IsNullOrEmpty(SpriteName))
				{
					SpriteReference.enabled = mbEnable;
				}
				else
				{
					SpriteReference.enabled = false;
				}
			}
		}
	}

	public bool SpriteIsExist
	{get{
			if(SpriteReference)
			{
				return true;
			}
			
			return false;
		}
	}

	public Vector2 Size
	{
		get
		{
			if(SpriteReference)
			{
				Vector2 result = SpriteReference.cachedTransform.localScale;
				return result;
			}
			
			return Vector2.zero;
		}
		set{
			mCachedSize = value;

			if(SpriteReference)
			{
				SpriteReference.cachedTransform.localScale = mCachedSize;
			}
		}
	}

	public string SpriteName
	{
		get
		{
			if(SpriteReference)
			{
				return SpriteReference.spriteName;
			}
			return null;
		}
		set{
			if(SpriteReference)
			{
				if(string.IsNullOrEmpty(value))
				{
					SpriteReference.enabled = false;
					SpriteReference.spriteName = string.Empty;
				}
				else
				{
					// Setting a non-empty name applies the stored visibility, so naming a sprite
					// does not by itself make it visible.
					SpriteReference.enabled = mbEnable;
					SpriteReference.spriteName = value;
				}
			}
		}
	}
	
	public Color SpriteColor
	{
		get
		{
			if(SpriteReference)
			{
				return SpriteReference.color;
			}
			return NGUIControlUitility.EmptyColor;
		}
		set{
			if(SpriteReference)
			{
				SpriteReference.color = value;
			}
		}
	}
}
