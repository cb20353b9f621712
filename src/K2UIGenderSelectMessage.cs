/*
 * Handles touch on one gender candidate. Dragging spins the model around Y. Releasing starts a
 * timer, and after m_CleanCheckGap seconds the model tweens back to its transform control's
 * ReAngle. A double click within 0.3 seconds selects this model's gender on the manager.
 */
using UnityEngine;

public class K2UIGenderSelectMessage : NGUIClickableControlBase {
	public K2UIGenderSelectManager GenderSelectManager;
    public CMainPlayerLoader.DisplaySexType m_DisplaySexType;

    protected bool m_bIsDirty = false;
    /// <summary>
    /// Seconds to wait after release before the return tween; a drag in that window clears
    /// m_bIsDirty and cancels it.
    /// </summary>
    protected float m_CleanCheckGap = 5.0f;
    protected float m_CleanCheckTime = 0.0f;
    protected override void OnControlUpdate()
    {
        base.OnControlUpdate();
        if (m_bIsDirty == true && (m_CleanCheckTime < Time.time))
        {
            m_bIsDirty = false;
            Quaternion target = Quaternion.identity;
            K2UIPCTransformControl TransformScript = base.GetComponent<K2UIPCTransformControl>();
            if (TransformScript)
            {
                target.eulerAngles = TransformScript.ReAngle;
            }
            TweenRotation.Begin(base.gameObject, 1.5f, target);
        }
    }

    protected override void OnPress(bool IsPress)
    {
        if (IsPress == false)
        {
            m_bIsDirty = true;
            m_CleanCheckTime = m_CleanCheckGap + Time.time;
        }
    }

    protected override void OnDrag(Vector2 delta)
    {
        Vector3 angle = gameObject.transform.localEulerAngles;
        angle.y -= delta.x;
        gameObject.transform.localEulerAngles = angle;
        m_bIsDirty = false;
    }

	private float mDoubleClickTime = 0.0f;
    protected override void OnClick()
    {
		// The first click only records its time, and a second click within 0.3 seconds selects.
		// Example: clicks at 10.0 and 10.2 select; clicks at 10.0 and 10.5 only restart the
		// timing.
		if(Time.time - mDoubleClickTime < 0.3f)
		{
	        if (GenderSelectManager)
	        {
	            if (m_DisplaySexType == CMainPlayerLoader.DisplaySexType.eFemale)
	            {
	                GenderSelectManager.SelectFemale();
	            }
	            else if (m_DisplaySexType == CMainPlayerLoader.DisplaySexType.eMale)
	            {
	                GenderSelectManager.SelectMale();
	            }
	        }
		}
		else
		{
			mDoubleClickTime = Time.time;
		}
    }
}
