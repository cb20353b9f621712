/*
 * Base class for the UI controls, turning Unity's Start, Update and OnDestroy into overridable
 * OnControlStart, OnControlUpdate and OnControlDespose. Updates can be switched off per control
 * without disabling the component. Destruction runs OnControlDespose first and then hands this
 * object to MRelease.ClearAllObjectPoint. OnLocalization is the receiver for NGUIControlRoot's
 * broadcast.
 */
using UnityEngine;

public class NGUIControlBase : MonoBehaviour
{
	public NGUIControlBase ParentControl;

	protected bool		m_bEnableUpdate		= true;
	protected string	m_sLocalizeLanguage	= string.Empty;

	public bool ControlUpdateEnabled
	{
		get
		{
			return m_bEnableUpdate;
		}
		set
		{
			m_bEnableUpdate = value;
		}
	}

	public string ControlLanguage
	{
		get
		{
			return m_sLocalizeLanguage;
		}
		set
		{
			m_sLocalizeLanguage = value;
		}
	}

	void Start()
	{
		OnControlStart();
	}
	
	void Update()
	{
		// When this is false, only the OnControlUpdate override chain is skipped; Start and
		// OnDestroy still run.
		if(m_bEnableUpdate)
		{
			OnControlUpdate();
		}
	}

    void OnDestroy()
    {
        OnControlDespose();
        MRelease.ClearAllObjectPoint(this);
    }

	protected virtual void OnControlStart()
	{
	}
	
	protected virtual void OnControlUpdate()
	{
	}

    protected virtual void OnControlDespose()
    {
        
    }

    public virtual void OnLocalization(NGUIControlLocalization localization)
    {
        if (localization == null)
            return;

        // A control whose language already matches the current one returns early; overrides add
        // the actual text changes after these checks.
        if (localization.CurrentLanguage == ControlLanguage)
            return;
    }
}
