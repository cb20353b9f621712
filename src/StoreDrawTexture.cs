/*
 * Draws a full-screen front texture, then a gear texture at GearRect, while m_bShowBackGround is
 * true. Start takes the gear size from its texture. GearRect's position is left to the caller.
 */
using UnityEngine;


public class StoreDrawTexture : MonoBehaviour
{
	public int depth = 2;
	public bool m_bShowBackGround = true;
	
	private Rect FrontRect = new Rect(0, 0, 0, 0);
	public Texture FrontTexture = null;
	
	public Rect GearRect = new Rect(0,0,0,0);
	public Texture GearTexture = null;
	
	
	private void OnDestroy() 
	{
		FrontTexture = null;
		
		GearTexture = null;
		
		MRelease.ClearAllObjectPoint(this);
	}

	// Use this for initialization
	private void Start() 
	{
		// A fixed 1024x768 area under CUICommon.GUIMatrix, so the matrix handles screen scaling.
		FrontRect.width = 1024;
		FrontRect.height = 768;
		
		
		GearRect.width = GearTexture.width;
		GearRect.height = GearTexture.height;
	}
	
	
	// Update is called once per frame
	private void Update() 
	{
		
	}
	
	
	private void OnGUI()
	{
		GUI.matrix = CUICommon.GUIMatrix;
		GUI.depth = depth;
		if(m_bShowBackGround)
		{
			GUI.DrawTexture(FrontRect, FrontTexture);
			GUI.DrawTexture(GearRect, GearTexture);
		}
	}
}
