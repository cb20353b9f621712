using UnityEngine;
using System;

/// <summary>
/// Fade factor for an IMGUI part: 0 hidden, 1 shown. Every OnGUI pass calls m_fnOnGUI with the
/// factor, in every state (Hide passes 0), with GUI.color's alpha set to it. A fade holds its end
/// value (FadeIn 1, FadeOut 0) for one frame in the fade state before it turns into Show or Hide,
/// so the callback can see the end of the fade.
/// </summary>
public class CUIFadeInOut : MonoBehaviour {
	public enum State {
		Hide = 0,
		Show,
		FadeIn,
		FadeOut,
	}

	[HideInInspector]
	public Action<float>	m_fnOnGUI;

	private static float	m_fDefaultFadeTerm	= 1f;

	private State			m_state				= State.Hide;
	private float			m_fFadeTerm			= m_fDefaultFadeTerm;
	private float			m_fFadeTimer		= 0f;

	public State state {
		get { return m_state; }
	}

	private void OnDestroy() {
		MRelease.ClearAllObjectPoint(this);
	}

	void Update() {
		switch(m_state) {
		case State.FadeIn:
			if(m_fFadeTimer >= m_fFadeTerm) {
				m_state = State.Show;
			}
			break;
		case State.FadeOut:
			if(m_fFadeTimer >= m_fFadeTerm) {
				m_state = State.Hide;
			}
			break;
		}

		// The timer is clamped at the term, so the last factor is exactly 0 or 1.
		if(m_fFadeTimer < m_fFadeTerm) {
			m_fFadeTimer += Time.deltaTime;
			if(m_fFadeTimer > m_fFadeTerm) {
				m_fFadeTimer = m_fFadeTerm;
			}
		}
	}

	void OnGUI() {
		if(m_fnOnGUI == null)
			return;

		float fFadeFactor = _FadeFactor();
		Color color = GUI.color;
		GUI.color = new Color(color.r, color.g, color.b, fFadeFactor);
		m_fnOnGUI(fFadeFactor);
		GUI.color = color;
	}

	private float _FadeFactor() {
		switch(m_state) {
		case State.Show:
			return 1f;
		case State.FadeIn:
			return (m_fFadeTerm > 0f) ? m_fFadeTimer / m_fFadeTerm : 1f;
		case State.FadeOut:
			return (m_fFadeTerm > 0f) ? 1f - m_fFadeTimer / m_fFadeTerm : 0f;
		}
		return 0f;
	}

	public void Show() {
		m_state = State.Show;
		m_fFadeTimer = m_fFadeTerm;
	}

	public void Hide() {
		m_state = State.Hide;
		m_fFadeTimer = m_fFadeTerm;
	}

	public void FadeIn() {
		FadeIn(m_fDefaultFadeTerm);
	}

	/// <summary>
	/// Always starts from 0, so calling it again while shown fades the part in once more.
	/// </summary>
	public void FadeIn(float fTerm) {
		m_state = State.FadeIn;
		m_fFadeTerm = fTerm;
		m_fFadeTimer = 0f;
	}

	public void FadeOut() {
		FadeOut(m_fDefaultFadeTerm);
	}

	/// <summary>
	/// Always starts from 1.
	/// </summary>
	public void FadeOut(float fTerm) {
		m_state = State.FadeOut;
		m_fFadeTerm = fTerm;
		m_fFadeTimer = 0f;
	}
}
