/*
 * Unity component through which other code draws a store board: each OnGUI pass applies the
 * optional skin and the depth, then calls the begin, main and end callbacks in that order,
 * skipping any that are null.
 */
using UnityEngine;

public class StoreShowcaseBoard : MonoBehaviour {
	public int guiDepth = 0;
	public GUISkin guiSkin = null;

	public System.Action m_fnOnGUIBegin = null;
	public System.Action m_fnOnGUI = null;
	public System.Action m_fnOnGUIEnd = null;

	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}
	// Use this for initialization
	void Start () 
	{
		CUICommon.AutoReplaceAllFontsAndTextures(this, "ScenePageData/ShopPage/ENG/");
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}

    void OnGUI()
    {

		if (guiSkin)
			GUI.skin = guiSkin;
		GUI.depth = guiDepth;

		if (m_fnOnGUIBegin != null)
			m_fnOnGUIBegin();
		if (m_fnOnGUI != null)
			m_fnOnGUI();
		if(m_fnOnGUIEnd != null)
			m_fnOnGUIEnd();
    }
}
