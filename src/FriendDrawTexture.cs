/*
 * Draws up to three textures with immediate-mode GUI under the shared CUICommon.GUIMatrix. The
 * first texture is an optional background drawn at a separate GUI depth.
 */
using UnityEngine;
using App;

public class FriendDrawTexture : MonoBehaviour {
	Rect FrontRect;
	public Rect FrontRect_2;
	public Rect FrontRect_3;
	public Texture FrontTexture;
	public Texture FrontTexture_2;
	public Texture FrontTexture_3;

	public bool m_bShowBackGround = true;
	public int Backdepth = 2;
	public int depth = 1;

	// Use this for initialization
	void Start () {
		// FrontRect stays at position 0,0 and takes its size from its texture. FrontRect_2 keeps
		// its inspector width and takes only its height from its texture.
		FrontRect.width = FrontTexture.width;
		FrontRect.height = FrontTexture.height;
		FrontRect_2.height = FrontTexture_2.height;
		FrontRect_3.height = FrontTexture_3.height;
		FrontRect_3.width = FrontTexture_3.width;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnGUI(){
		// Unity draws lower GUI.depth values on top, so with the defaults the background at depth
		// 2 sits below the other two textures at depth 1.
		GUI.depth = Backdepth;
		GUI.matrix = CUICommon.GUIMatrix;
		if( m_bShowBackGround )
		{
			GUI.DrawTexture(FrontRect, FrontTexture);
		}
		GUI.depth = depth;
		GUI.DrawTexture (FrontRect_3, FrontTexture_3);
		GUI.DrawTexture(FrontRect_2, FrontTexture_2);
	}
}
