/*
 * Draws m_Texture in the element's target rect when the element is visible, and draws nothing if
 * no texture is assigned.
 */
using UnityEngine;

public class KUITexture : KUIBase {

	public Texture m_Texture;

	void Start() {

	}
	
	void Update() {
	
	}

    protected override void UIUpdate()
    {
        if (!m_bVisible || !m_Texture)
            return;

		GUI.DrawTexture(CalTargetRect(), m_Texture);

    }

    /// <summary>
    /// Hands the base window callback to a parent KUIWindow so the texture is drawn inside it.
    /// </summary>
    public override GUI.WindowFunction GetWindowUpdateFun()
    {
        return UIWindowUpdate;
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

}
