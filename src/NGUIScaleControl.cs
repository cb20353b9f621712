/*
 * Shows and hides a control by tweening its scale between a hidden and a shown scale, using a
 * TweenScale if one is present and otherwise an NGUITweenScaleEx. m_Trigger records the last
 * requested state so that TriggerScaling and Trigger can flip it. At start, the found tweener is
 * set to go from the hide scale to the hide scale and reset. Each ScaleTo starts from the
 * tweener's current scale, so a reversal partway through continues from where the scale is.
 */
using UnityEngine;

public class NGUIScaleControl : NGUIVisibleControlBase
{
	/// <summary>
	/// Tracks the requested state, not whether the tween has finished.
	/// </summary>
	protected bool m_Trigger = false;
	protected TweenScale m_TweenScale;
	protected NGUITweenScaleEx m_MTweenScale;
	
	public Vector3 	m_HideScale = Vector3.zero;
	public Vector3 	m_ShowScale = Vector3.one;
	public float   	m_ScaleDuration = 0.5f;	
	
	protected TweenScale CachedTweenScale
	{
		get
		{
			if (m_TweenScale == null)
			{
				m_TweenScale = GetComponent<TweenScale>();
			}
			return m_TweenScale;
		}
		set
		{
			m_TweenScale = value;
		}
	}
	
	protected NGUITweenScaleEx CachedTweenScaleEx
	{
		get
		{
			if (m_MTweenScale == null)
			{
				m_MTweenScale = GetComponent<NGUITweenScaleEx>();
			}
			return m_MTweenScale;
		}
		set
		{
			m_MTweenScale = value;
		}
	}
    
    protected override void OnControlStart ()
	{
		base.OnControlStart ();

		// TweenScale takes precedence; the ex tweener is looked up only when no TweenScale exists.
		CachedTweenScale = GetComponent<TweenScale>();
		if (CachedTweenScale)
		{
			CachedTweenScale.from	= m_HideScale;
			CachedTweenScale.to		= m_HideScale;
			CachedTweenScale.Reset();
		}
		else
		{
			CachedTweenScaleEx = GetComponent<NGUITweenScaleEx>();
			if (CachedTweenScaleEx)
			{
				CachedTweenScaleEx.from = m_HideScale;
				CachedTweenScaleEx.to	= m_HideScale;
				CachedTweenScaleEx.Reset();
			}
		}
		
	}
    
    public override void Show ()
    {
		//设置当前可视
		m_Trigger		= true;
		ScaleTo(m_ShowScale);
    }
    
    public override void Hide ()
    {
		//设置当前状态为隐藏
		m_Trigger		= false;
		ScaleTo(m_HideScale);
    }
    
    /// <summary>
    /// Snapping to the hide scale first makes the show tween start from hidden even if the control
    /// was already shown.
    /// </summary>
    public void ReShow()
    {
		// 让对象直接跳过隐藏动作
		gameObject.transform.localScale = m_HideScale;
		
		m_Trigger		= true;
		ScaleTo(m_ShowScale);
    }
    
    public virtual void TriggerScaling()
    {
		if (m_Trigger)
		{
			Hide();
		}
		else
		{
			Show();
		}
    }
    
    /// <summary>
    /// If neither tweener exists, nothing happens and the scale stays as it is.
    /// </summary>
    public virtual void ScaleTo(Vector3 scaled)
    {
		if (CachedTweenScale != null)
		{
			CachedTweenScale.from		= CachedTweenScale.scale;
			CachedTweenScale.to			= scaled;
			CachedTweenScale.duration	= m_ScaleDuration;
			CachedTweenScale.Reset();
			CachedTweenScale.Play(true);
		}
		else if (CachedTweenScaleEx != null)
		{
			CachedTweenScaleEx.from		= CachedTweenScaleEx.scale;
			CachedTweenScaleEx.to		= scaled;
			CachedTweenScaleEx.duration	= m_ScaleDuration;
			CachedTweenScaleEx.Reset();
			CachedTweenScaleEx.Play(true);
		}
		
    }
    
    public bool Trigger
    {
		get
		{
			return m_Trigger;
		}
		
		set
		{
			if (value)
				Show();
			else
				Hide();
		}
		
    }
}
