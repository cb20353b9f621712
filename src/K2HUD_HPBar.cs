/*
 * Lets callers set an HP bar's fill, size and position through setter-only properties.
 */
using UnityEngine;

public class K2HUD_HPBar : MonoBehaviour {
	public UIFilledSprite HPSprite;
	public UISlicedSprite BackgroundSprite;
	
	void OnDestroy() {
		MRelease.ClearAllObjectPoint( this );
	}
	
	public float HPPercentage {
		set {
			float hpPercentage = value;
			// Values are clamped to 0..1, so 1.3 fills the bar fully.
			if( hpPercentage > 1.0f )
				hpPercentage = 1.0f;
			if( hpPercentage < 0.0f )
				hpPercentage = 0.0f;
			
			if( HPSprite )
				HPSprite.fillAmount = hpPercentage;
		}
	}
	
	public Vector2 BarSize {
		set {
			if( HPSprite )
				HPSprite.cachedTransform.localScale = value;
			
			if( BackgroundSprite ) {
				Vector2 backgroundSize = value;
				// The background is 2 units wider and taller than the fill, so 100x10 gives
				// 102x12.
				backgroundSize.x += +2.0f;
				backgroundSize.y += +2.0f;
				BackgroundSprite.cachedTransform.localScale = backgroundSize;
			}
		}
	}
	
	public Vector2 Position {
		set {
			gameObject.transform.localPosition = value;
		}
	}
}
