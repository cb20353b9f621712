/*
 * Slides two tip textures in from opposite screen edges to the centre, holds them for 2 seconds,
 * then slides them out past the far edges. Enable starts the sequence, Update advances m_iStep
 * through its phases, and OnGUI draws both textures only while enabled.
 */
using UnityEngine;

public class HUDTip : MonoBehaviour {
		
	public Texture m_tRight;
	private float m_fRightStop;
	public Texture m_tLeft;
	private float m_fLeftStop;
	private float fTimer = 0.0f;
	private int m_iStep = 0; //0:初始 1:入 2:停 3:出
	private bool m_bEnable = false;
	
	public Vector2 m_vRight = Vector2.zero;
	public Vector2 m_vLeft = Vector2.zero;

	public int MoveSpeed = 2500;
	
	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		switch(m_iStep)
		{
			case 1:
				bool bRight = true;
				// The right texture moves left until its centred stop; with width 1024 and a
				// 400-wide texture the stop is 312.
				if(m_vRight.x > m_fRightStop)
				{
					m_vRight.x -= Time.deltaTime * MoveSpeed;
					bRight = false;
				}
				else
				{
					m_vRight.x = m_fRightStop;
				}
				
				bool bLeft = true;
				if(m_vLeft.x <= m_fLeftStop)
				{
					m_vLeft.x += Time.deltaTime * MoveSpeed;
					bLeft = false;
				}
				else
				{
					m_vLeft.x = m_fLeftStop;
				}
				
				if(bRight && bLeft)
				{
					m_iStep = 2;
					fTimer = 2.0f;
				}
				break;
			case 2:
				fTimer -= Time.deltaTime;
				if(fTimer < 0.0f)
				{
					m_iStep = 3;
				}
				break;
			case 3:
				bool bRight2 = true;
				// Leaving continues the same directions until the right texture is fully past the
				// left edge and the left one past CUICommon.width.
				if(m_vRight.x > -m_tRight.width)
				{
					m_vRight.x -= Time.deltaTime * MoveSpeed;
					bRight2 = false;
				}
				
				bool bLeft2 = true;
				if(m_vLeft.x <= CUICommon.width)
				{
					m_vLeft.x += Time.deltaTime * MoveSpeed;
					bLeft2 = false;
				}
				
				if(bRight2 && bLeft2)
				{
					m_iStep = 0;
					m_bEnable = false;
				}
				break;
			default:
				break;
		}
	}
	
	void OnGUI()
	{
		GUI.matrix =  CUICommon.GUIMatrix;	
		GUI.depth = -2147483635;
		if(m_bEnable)
		{
			if(m_tRight != null)
			{
				CUICommon.DrawTexture(m_tRight, m_vRight);
			}
			if(m_tLeft != null)
			{
				CUICommon.DrawTexture(m_tLeft, m_vLeft);
			}
		}
	}
	
	public void Enable()
	{
		// Calling again while the tip is showing does nothing.
		if(!m_bEnable)
		{
			m_bEnable = true;
			m_iStep = 1;
			m_vRight.x = CUICommon.width;
			
			if(m_tRight != null)
			{
				m_vRight.x = CUICommon.width;
				m_fRightStop = (CUICommon.width - m_tRight.width) * 0.5f;
			}
			if(m_tLeft != null)
			{
				m_vLeft.x = -m_tLeft.width;
				m_fLeftStop = (CUICommon.width - m_tLeft.width) * 0.5f;
			}
		}
	}
}
