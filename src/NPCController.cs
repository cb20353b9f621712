using UnityEngine;

/// <summary>
/// Tells whether the NPC is in the rising part of a jump, read from its height going up since the
/// last frame. "DidJump" is sent when a jump begins.
/// </summary>
public class NPCController : MonoBehaviour
{
	private static float	m_fMinRiseSpeed	= 0.01f;

	private float			m_fLastY;
	private bool			m_bJumping		= false;

	void Start()
	{
		m_fLastY = transform.position.y;
	}

	void Update()
	{
		float y = transform.position.y;
		bool bJumping = Time.deltaTime > 0f && (y - m_fLastY) / Time.deltaTime > m_fMinRiseSpeed;
		m_fLastY = y;

		if(bJumping && !m_bJumping)
		{
			SendMessage("DidJump", SendMessageOptions.DontRequireReceiver);
		}
		m_bJumping = bJumping;
	}

	public bool IsJumping()
	{
		return m_bJumping;
	}
}
