using UnityEngine;

/// <summary>
/// On-screen stick on the HUD button "hud_Joystick_button". NGUI sends OnPress and OnDrag to the
/// button; the drag moves the knob up to m_fRadius from where it rests, and GetMove gives that
/// offset scaled to -1..1 on each axis (x right, y up). Letting go puts the knob back.
/// </summary>
public class JoystickUI : MonoBehaviour
{
	private static float	m_fRadius		= 60f;
	private static float	m_fDeadZone		= 0.1f;

	private bool			m_bPressed		= false;
	private Vector2			m_vOffset		= Vector2.zero;
	private Vector3			m_vRestPos;

	public bool IsMoving
	{
		get { return enabled && m_bPressed && m_vOffset.magnitude > m_fRadius * m_fDeadZone; }
	}

	public Vector2 GetMove()
	{
		return m_vOffset / m_fRadius;
	}

	void Awake()
	{
		m_vRestPos = transform.localPosition;
	}

	void OnDisable()
	{
		_Release();
	}

	void OnPress(bool bPressed)
	{
		if(bPressed && enabled)
		{
			m_bPressed = true;
			m_vOffset = Vector2.zero;
		}
		else
		{
			_Release();
		}
	}

	void OnDrag(Vector2 delta)
	{
		if(!m_bPressed)
			return;

		m_vOffset += delta;
		if(m_vOffset.magnitude > m_fRadius)
		{
			m_vOffset = m_vOffset.normalized * m_fRadius;
		}
		transform.localPosition = m_vRestPos + new Vector3(m_vOffset.x, m_vOffset.y, 0f);
	}

	private void _Release()
	{
		m_bPressed = false;
		m_vOffset = Vector2.zero;
		transform.localPosition = m_vRestPos;
	}
}
