/*
 * Shows and hides a control by moving it between two inspector-set local positions, starting
 * hidden.
 */
using UnityEngine;

public class NGUIPositionControl : NGUIVisibleControlBase 
{
	public Vector3 m_HidePosition;
	public Vector3 m_ShowPosition;
	
	void Start () 
	{
		transform.localPosition = m_HidePosition;
	}
	
	public override void Show ()
	{
		transform.localPosition = m_ShowPosition;
	}
	
	public override void Hide ()
	{
		transform.localPosition = m_HidePosition;
	}
}
