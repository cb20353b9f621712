// Stand-in for NGUI 2.x's tweens (UITweener, TweenPosition, TweenScale, TweenRotation, TweenColor, TweenAlpha)
// and ActiveAnimation, written from the game's callers. A tween moves its value from `from` to `to` over
// `duration` seconds of Time.deltaTime, one step per Update, then turns itself off and calls onFinished.
// Play(true) runs it forward, Play(false) back; Reset puts it at the start of its direction. There is no scene
// data saying where a tween should go, so a tween added to an object rests (switched off) until Play or Begin.
using UnityEngine;
using AnimationOrTween;

public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut,
	}

	public delegate void OnFinished(UITweener tween);

	public Method method = Method.Linear;
	public float duration = 1f;
	public OnFinished onFinished;

	// How far along the tween is, 0 (from) to 1 (to), and which way it runs (1 or -1).
	float mFactor = 0f;
	float mDirection = 1f;

	void Awake()
	{
		enabled = false;
	}

	void Update()
	{
		float step = (duration > 0f) ? 1f / duration : 1000f;
		mFactor += step * mDirection * Time.deltaTime;

		bool isFinished = false;
		if (mFactor >= 1f)
		{
			mFactor = 1f;
			isFinished = true;
		}
		else if (mFactor <= 0f)
		{
			mFactor = 0f;
			isFinished = true;
		}

		Sample(mFactor, isFinished);

		if (isFinished)
		{
			enabled = false;
			if (onFinished != null) onFinished(this);
		}
	}

	// Applies the value at factor, shaped by the method.
	void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		if (method == Method.EaseIn)
		{
			val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val));
		}
		else if (method == Method.EaseOut)
		{
			val = Mathf.Sin(0.5f * Mathf.PI * val);
		}
		else if (method == Method.EaseInOut)
		{
			const float pi2 = Mathf.PI * 2f;
			val = val - Mathf.Sin(val * pi2) / pi2;
		}
		OnUpdate(val, isFinished);
	}

	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		enabled = true;
	}

	// Back to the start of the current direction (from when forward, to when reversed), and applied.
	public void Reset()
	{
		mFactor = (mDirection < 0f) ? 1f : 0f;
		Sample(mFactor, false);
	}

	// Sets the value for factor (0 = from, 1 = to).
	protected abstract void OnUpdate(float factor, bool isFinished);

	// The T on the object (added when missing), set to run forward from the beginning over duration seconds.
	// The caller sets from and to, then calls EndNow when the duration is zero or less.
	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mDirection = 1f;
		comp.enabled = true;
		return comp;
	}

	// Applies the end value at once and stops.
	protected void EndNow()
	{
		mFactor = 1f;
		Sample(1f, true);
		enabled = false;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 position
	{
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		position = from * (1f - factor) + to * factor;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 scale
	{
		get { return transform.localScale; }
		set { transform.localScale = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		scale = from * (1f - factor) + to * factor;
	}

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = UITweener.Begin<TweenScale>(go, duration);
		comp.from = comp.scale;
		comp.to = scale;
		if (duration <= 0f) comp.EndNow();
		return comp;
	}
}

// Rotates the local rotation between the from and to Euler angles.
public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localRotation = Quaternion.Slerp(Quaternion.Euler(from), Quaternion.Euler(to), factor);
	}

	public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
	{
		TweenRotation comp = UITweener.Begin<TweenRotation>(go, duration);
		comp.from = go.transform.localRotation.eulerAngles;
		comp.to = rot.eulerAngles;
		if (duration <= 0f) comp.EndNow();
		return comp;
	}
}

// Tweens the colour of the widget on the object.
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null) widget.color = Color.Lerp(from, to, factor);
	}

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = UITweener.Begin<TweenColor>(go, duration);
		UIWidget widget = go.GetComponent<UIWidget>();
		comp.from = (widget != null) ? widget.color : color;
		comp.to = color;
		if (duration <= 0f) comp.EndNow();
		return comp;
	}
}

// Tweens the alpha of the widget on the object.
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null) widget.alpha = Mathf.Lerp(from, to, factor);
	}
}

// Plays an Animation forward or back.
public class ActiveAnimation : MonoBehaviour
{
	public static ActiveAnimation Play(Animation anim, Direction playDirection)
	{
		if (anim == null) return null;
		ActiveAnimation aa = anim.GetComponent<ActiveAnimation>();
		if (aa == null) aa = anim.gameObject.AddComponent<ActiveAnimation>();
		foreach (AnimationState state in anim)
		{
			state.speed = (playDirection == Direction.Reverse) ? -Mathf.Abs(state.speed) : Mathf.Abs(state.speed);
			if (playDirection == Direction.Reverse && state.time == 0f) state.time = state.length;
		}
		anim.Play();
		return aa;
	}
}
