/*
 * Draws the fighting HUD overlay: a name label over the friend NPC and the main player's active
 * influence entries with their countdowns. Start resolves the friend, player and achievement toast
 * from scene objects through cached lookups. It also renders the friend name to a texture once and
 * positions the buff list. OnGUI then draws both every frame from that state.
 */
using UnityEngine;

public class HUDController : MonoBehaviour {

	GameObject objMain = null;
	CMainPlayer m_PC = null;
	public GUISkin m_Skin;

	public bool bVisibleFriendName = false;
	private Vector3 friendNameOffset = new Vector3(0, 0, -0.5f);
	
	private CNPCPlayer pFriend = null;
	private Texture friendNameTexture = null;
	
	private AchievementPushToast achievementPushToast = null;
	
	private MainController controlleMain = null;
	/// <summary>
	/// Found by object name on first access and cached; while the object is absent it stays null
	/// and the search repeats on the next access.
	/// </summary>
	private MainController MainCtrl {
		get {
			if (controlleMain == null) {
				GameObject obj = GameObject.Find("MainController");
				if (obj) controlleMain = obj.GetComponent<MainController>();
			}
			return controlleMain;
		}
	}

	private PauseController controllerPause = null;
	private PauseController PauseCtrl {
		get {
			if (controllerPause == null) {
				GameObject obj = GameObject.Find("PauseController");
				if (obj) controllerPause = obj.GetComponent<PauseController>();
			}
			return controllerPause;
		}
	}
	
	private Camera mainCamera = null;
	/// <summary>
	/// Same lazy lookup for the object tagged MainCamera, keeping its camera component.
	/// </summary>
	private Camera MainCamera {
		get {
			if (mainCamera == null) {
				GameObject obj = GameObject.FindGameObjectWithTag("MainCamera");
				if(obj) mainCamera = obj.camera;
			}
			return mainCamera;
		}
	}

	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}
	
	/// <summary>
	/// Top-left of the first buff label; Start adjusts it once.
	/// </summary>
	private Rect m_rBufferString = new Rect(20, 140, 100, 20);
	
	void Start () {
		if (MainCtrl != null && MainCtrl.GetFriend() != null) {
			pFriend = MainCtrl.GetFriend();
			bVisibleFriendName = true;
			// The name is rendered to a texture once here, so OnGUI only has to draw it.
			friendNameTexture = CUICommon.GetDynamicFontTexture(pFriend.m_sName, "Arial", 20, 256, 32, TextAlignment.Center);
		}

		objMain = GameObject.FindGameObjectWithTag("main_control");
		if(objMain && MainCtrl){
			
			m_PC = MainCtrl.GetPlayer();
		}
		
		GameObject go = GameObject.Find("AchievementPushToast");
		if (go != null) {
			achievementPushToast = go.GetComponent<AchievementPushToast>();
			if (achievementPushToast != null) {
				achievementPushToast.SetPlayer(m_PC);
			}
		}
		
		// Converted by NearScreen, then shifted 88 left and 20 down only when the screen is
		// exactly 1136 by 640.
		m_rBufferString = CUICommon.NearScreen(m_rBufferString);
		if(Screen.width == 1136 && Screen.height == 640){
			m_rBufferString.x -= 88;
			m_rBufferString.y += 20;
		}

		CUICommon.AutoReplaceAllFontsAndTextures(this, "ScenePageData/FightingHUD/ENG/");
	}
	
	void OnGUI()
	{
		if (m_Skin)
			GUI.skin = m_Skin;
		
		GUI.depth = -2147483634;
		GUI.matrix = CUICommon.GUIMatrix;
		
		// Friend Name
		if (bVisibleFriendName && friendNameTexture) {
			// Projects the friend's position, moved 0.5 along -z, to GUI space and centres the
			// texture on that point by subtracting half its width and height.
			Vector2 pos = CUICommon.WorldToGUIPoint(pFriend.APPosition + friendNameOffset, MainCamera);
			CUICommon.DrawFontTexture(friendNameTexture, pos.x - friendNameTexture.width / 2, pos.y - friendNameTexture.height / 2);
		}
		
		// Influence
		if (m_PC.vInfluenceManager.Count > 0) {
			int count = 0;
			Rect rBuffer = m_rBufferString;
			foreach (InfluenceUnit influenceUnit in m_PC.vInfluenceManager) {
				string sName = influenceUnit.GetBuffString();
				if (sName != string.Empty) {
					CUICommon.DrawLabel(rBuffer, sName, "BuffText");
					rBuffer.x += 40;
					rBuffer.y += 20;
					CUICommon.DrawLabel(rBuffer, influenceUnit.GetCountDownTimeString(), "BuffText");
					++count;
					rBuffer.x -= 40;
					rBuffer.y += 20;
				}
			}
		}
	}
}
