/*
 * Spins a control continuously while enabled, turning by RotateAngles once every Duration seconds.
 */
using UnityEngine;


public class NGUIRotator : NGUIControlBase 
{
	public bool m_UpdateRotation = false;
	public Vector3 RotateAngles = Vector3.zero;
	public float Duration = 1;
	
	//====================================================

	protected override void OnControlUpdate ()
	{
		base.OnControlUpdate ();
		
		if (m_UpdateRotation) Rotating();
	}

	//------------------------------------------
	public void StartRotate()
	{
		m_UpdateRotation = true;
	}
	
	public void StopRotate()
	{
		m_UpdateRotation = false;
	}
	
	/// <summary>
	/// For example, RotateAngles (0,0,360) with a Duration of 2 turns 180 degrees per second; a
	/// Duration near zero stops it rather than dividing by zero.
	/// </summary>
	public void Rotating()
	{
		if (!m_UpdateRotation)
			return;
		
		if (Mathf.Approximately(Duration ,0))
			return;
		
		Vector3 rotator = transform.localEulerAngles;
		rotator += RotateAngles*Time.deltaTime/Duration;
		transform.localEulerAngles = rotator;
	}
}
