/*
 * Runs the main page around a horizontal CUIOrbitMenu of icons. The page slides a pop-menu anchor
 * between hide and show markers and fades a caption naming the focused icon. It also cycles a pair
 * of hint arrows and routes icon clicks to scenes, popups or the LevelMenu. Each CUIFadeInOut
 * added in Awake draws through its own callback. The static Instance lets the static
 * SaveMainPageIndexH, called when focus changes, refresh the caption and icon textures. The
 * focused index is kept in player prefs, and Awake resets it to 1 before Start reads it.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainPage : MonoBehaviour {
	private enum UIContentID
	{
		/// <summary>
		/// Consecutive caption ids: 8001 for LevelPage_01 through 8005 for Continue.
		/// </summary>
		LevelPage_01			= 8001,
		ArenaPage_01,
		LevelPage_02,
		ArenaPage_02,
		Continue,
	};

	public GUISkin				m_Skin				= null;
	public GameObject			m_objCurrentPos;
	public GameObject			m_objHidePos;
	public GameObject			m_objShowPos;

	public float				m_fPopMenuTerm		= 0.5f;
	/// <summary>
	/// Starts at the term and is reset to the term in Awake, so no slide runs until _PopMenu zeroes
	/// it.
	/// </summary>
	private float				m_fPopMenuTimer		= 1.0f;

	private Vector3				m_vPopMenuStartPos;
	private Vector3				m_vPopMenuMovement;
	private bool				m_bPopMenuAppeared	= false;
	private bool				m_bArenaLocked		= true;
	private bool m_bPause							= false;

	private GameObject m_pSFXMainpage_fire = null;

	private CUIOrbitMenu m_menuH;
	private Rect rSubInfoRect = new Rect(367, 480, 290, 80);
	private CUIFadeInOut m_uiSubInfo;
	public float m_fOrbitArrowPopTime = 3.0f;
	public float m_fOrbitArrowFlashTime = 3.0f;
	private CUIFadeInOut m_uiMenuHFadeInOut;
	private CUIFadeInOut m_uiOrbitArrow;
	private string m_sSubInfo;
	private float m_fOrbitArrowPopTimer;
	private float m_fOrbitArrowFlashTimer;
	public Texture[] m_vOrbitTex;
	public Texture[] m_vOrbitSelectedTex;
	public Texture[] m_vOrbitArrow;
	private string m_sInfoBG = "Common/alpha_50";
	private Texture m_tInfoBG;
	private bool m_bBigScreen = Screen.width >= 1024;
	private static MainPage m_Instance;
	public static MainPage Instance { get { return m_Instance; } }

	/// <summary>
	/// Static, so it survives reloads of this scene. Only the first entry hides the ad banner
	/// outside Lite builds, and later entries always show it.
	/// </summary>
	private static bool m_bFirstEnter = true;
	private static Dictionary<string, int> cc;

	private void OnDestroy() {
		m_Instance = null;
		MRelease.ClearAllObjectPoint(this);
	}

	// Use this for initialization
	void Awake() {
		string sPath = "ScenePageData/MainPage/ENG/";
		string sFullPath = "ScenePageData/MainPage/" + MutiLanguage.GetCurLanguage();
		CUICommon.AutoReplaceAllFontsAndTextures(this, sPath);

		m_Instance = this;
		m_fPopMenuTimer = m_fPopMenuTerm;
		// The three marker objects only supply positions, so they are switched off, and the anchor
		// starts at the hidden position.
		m_objHidePos.active = 
			m_objShowPos.active = 
			m_objCurrentPos.active = false;
		m_objCurrentPos.transform.position = m_objHidePos.transform.position;

		m_uiSubInfo = gameObject.AddComponent<CUIFadeInOut>();
		m_uiSubInfo.m_fnOnGUI = OnGUI_SubInfo;
		m_uiSubInfo.Hide();

		m_uiMenuHFadeInOut = gameObject.AddComponent<CUIFadeInOut>();
		m_uiMenuHFadeInOut.m_fnOnGUI = OnGUI_MenuH;
		m_uiMenuHFadeInOut.Show();

		m_uiOrbitArrow = gameObject.AddComponent<CUIFadeInOut>();
		m_uiOrbitArrow.m_fnOnGUI = OnGUI_OrbitArrow;
		m_uiOrbitArrow.Hide();

		if(m_tInfoBG == null) {
			m_tInfoBG = Resources.Load(m_sInfoBG, typeof(Texture)) as Texture;
		}

		if(m_bFirstEnter) {
			m_bFirstEnter = false;
			if(CommonData.Lite)
				ITapjoyAD.DisplayAD(ITapjoyAD.EAlign.CENTER_TOP);
			else
				ITapjoyAD.HideAD();
		}
		else {
			ITapjoyAD.DisplayAD(ITapjoyAD.EAlign.CENTER_TOP);
		}
		
		MPlayerPrefab.SetInt("MainPageIndexH", 1);
	
		m_pSFXMainpage_fire = GameObject.Find("mainpage_fire");

		if(CommonData.Lite) {
			m_pSFXMainpage_fire.SetActiveRecursively(false);
		}
	}

	// Use this for initialization
	void Start() {
		Component[] pObjs = GetComponents(typeof(CUIOrbitMenu));
		foreach(CUIOrbitMenu menu in pObjs) {
			if(menu.m_bHorizontal) {
				menu.m_fnOnChangeIndex = SaveMainPageIndexH;
				if(m_bBigScreen)
					menu.m_fParticleSize = 1.5f;
				m_menuH = menu;
			}
			menu.m_fnOnClick = _OnIconClicked;
			menu.InitMenuIndex(MainPage.GetMainPageIndexH());
		}
		m_menuH.SetLineRenderPos(m_objCurrentPos.transform.position);

		// Level 1 and Continue are always unlocked. The arena unlocks only when the stored PC_Lv
		// reaches the level of condition [1][1] in the Arena_Condition text asset.
		_SetLockOrbit(GameObject.Find("2.1_LevelPage_01"), false);
		_SetLockOrbit(GameObject.Find("2.5_Continue"), false);

		CArenaConditionTable AC = new CArenaConditionTable();
		if(AC.ParseText((Resources.Load("Arena_Condition") as TextAsset).text))
		{
			int iPCLevel = MPlayerPrefab.GetInt("PC_Lv", 1);
			if(iPCLevel >= AC.m_mapArenaCondition[1][1].m_iLevel)
			{
				m_bArenaLocked = false;
				_SetLockOrbit(GameObject.Find("2.2_ArenaPage_01"), false);
			}
		}

		// Quest
		AchievementCheck.ReassignQuestIfNecessary();

		// m_bPopMenuAppeared is still false here, so this always slides the menu in.
		_PopMenu(!m_bPopMenuAppeared);

		if(!CommonData.Lite) {
			GameObject obj = GameObject.Find("Dark Mask4");
			if(obj) {
				obj.SetActiveRecursively( false );
			}
		}

		PlaySound.PlayTitleMusic();

		if(!CommonData.Lite) {
			SEPlayerManager.Play("effect_fire_branch_01", 0.5f, true, m_pSFXMainpage_fire.transform.position);
		}

		CDaemon<MProfile>.Create();

		Resources.UnloadUnusedAssets();
	}

	// Update is called once per frame
	void Update() {
		if(m_bPause)
			return;

		MProfile.Begin("MainPage:Update");

		if(!m_bPopMenuAppeared) {
			m_menuH.bPause = true;
		}
		else {
			if(m_menuH.IsDragging) {
				m_menuH.bPause = false;
			}
			else {
				m_menuH.bPause = false;
			}
		}

		if(!m_bPause && m_fPopMenuTimer < m_fPopMenuTerm) {
			// Timer advances at 0.8× real time, so a 0.5 s term takes 0.625 s. The anchor moves
			// linearly, and a timer of 0.25 puts it halfway.
			m_fPopMenuTimer += Time.deltaTime * 0.8f;
			if(m_fPopMenuTimer >= m_fPopMenuTerm) {
				m_fPopMenuTimer = m_fPopMenuTerm;
			}
			
			m_objCurrentPos.transform.position = m_vPopMenuStartPos + (m_fPopMenuTimer / m_fPopMenuTerm) * m_vPopMenuMovement;
			m_menuH.SetLineRenderPos(m_objCurrentPos.transform.position);
		}

		if(m_bPopMenuAppeared) {
			// After the menu has been shown for m_fOrbitArrowPopTime seconds with the arrows
			// hidden, the arrows fade in and their flash period restarts.
			m_fOrbitArrowPopTimer += Time.deltaTime;
			if(m_fOrbitArrowPopTimer > m_fOrbitArrowPopTime && m_uiOrbitArrow.state == CUIFadeInOut.State.Hide) {
				m_uiOrbitArrow.FadeIn(0.5f);
				m_fOrbitArrowFlashTimer = 0;
			}
		}
		
		MProfile.End("MainPage:Update");
	}

	private void _Pause(bool bPause) {
		m_bPause = m_menuH.bPause = bPause;
	}

	private void _Pause() {
		_Pause(true);
	}

	private void _Resume() {
		_Pause(false);
	}

	public static int GetMainPageIndexH() {
		return MPlayerPrefab.GetInt("MainPageIndexH", 1);
	}

	/// <summary>
	/// Persists the index, then updates the caption through Instance, which is null once this page
	/// is destroyed.
	/// </summary>
	public static void SaveMainPageIndexH(int iIndex) {
		MPlayerPrefab.SetInt("MainPageIndexH", iIndex);

		if(Instance != null) {
			Instance._OnHorizontalMenuSwitched(Instance.m_menuH.Station[Instance.m_menuH.iFocusIndex].name);
		}
	}
	
	private void OnGUI() {
		MProfile.Begin("MainPage:OnGUI");

		// Only sets the skin. The visible drawing happens in the fade callbacks.
		GUI.skin = m_Skin;

		MProfile.End("MainPage:OnGUI");	
	}

	private void OnGUI_SubInfo(float fFadeFactor) {
		MProfile.Begin("MainPage:OnGUI_SubInfo");

		CUICommon.DrawLabel(rSubInfoRect, m_sSubInfo, m_Skin.GetStyle("SubInfo"));

		MProfile.End("MainPage:OnGUI_SubInfo");	
	}

	private void OnGUI_MenuH(float fFadeFactor) {
		// Icon names carry a prefix up to the first '_', e.g. "2.1_LevelPage_01" becomes
		// "LevelPage_01".
		GameObject objFocused = m_menuH.Station[MainPage.Instance.m_menuH.iFocusIndex];
		ParticleRenderer pr = objFocused.GetComponent<ParticleRenderer>();
		string sID = objFocused.name.Substring(objFocused.name.IndexOf('_') + 1);
		bool bEnableFading = false;

		if(sID == "ArenaPage_01" && m_bArenaLocked)
			bEnableFading = true;
		else if(sID == "LevelPage_02" || sID == "ArenaPage_02" || sID == "FriendPage")
			bEnableFading = true;

		// The focused icon's glow alpha follows the fade factor scaled to 0–0.5. Locked or
		// unavailable icons stay at 0.
		if(bEnableFading)
			pr.materials[1].SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0));
		else
			pr.materials[1].SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, fFadeFactor * 0.5f));

		// Reversing direction at each end makes this fade loop forever.
		if(fFadeFactor <= 0)
			m_uiMenuHFadeInOut.FadeIn();
		else if(fFadeFactor >= 1)
			m_uiMenuHFadeInOut.FadeOut();
	}

	private void OnGUI_OrbitArrow(float fFadeFactor) {
		if(m_uiOrbitArrow.state == CUIFadeInOut.State.Hide)
			return;

		CUICommon.DrawTexture(m_vOrbitArrow[0], new Vector2(324, 440));
		CUICommon.DrawTexture(m_vOrbitArrow[1], new Vector2(669, 440));

		m_fOrbitArrowFlashTimer += Time.deltaTime;
		// After m_fOrbitArrowFlashTime seconds the arrows fade out and the pop timer resets.
		// Update then shows them again after another m_fOrbitArrowPopTime, so the hint repeats.
		if(m_fOrbitArrowFlashTimer > m_fOrbitArrowFlashTime) {
			m_fOrbitArrowPopTimer = 0;
			if(m_uiOrbitArrow.state != CUIFadeInOut.State.FadeOut)
				m_uiOrbitArrow.FadeOut(0.5f);
		}
		else {
			if(fFadeFactor <= 0)
				m_uiOrbitArrow.FadeIn(0.5f);
			else if(fFadeFactor >= 1)
				m_uiOrbitArrow.FadeOut(0.5f);
		}
	}

	private void _PopMenu(bool b) {
		// The caption fades only when visibility actually changes. Zeroing the timer restarts the
		// slide in Update from wherever the anchor is now.
		bool bGraduallyChanged = (m_bPopMenuAppeared != b);
		Vector3 vTargetPos = b ? m_objShowPos.transform.position : m_objHidePos.transform.position;
		m_vPopMenuStartPos = m_objCurrentPos.transform.position;
		m_vPopMenuMovement = vTargetPos - m_vPopMenuStartPos;
		m_fPopMenuTimer = 0.0f;
		m_bPopMenuAppeared = b;

		if(bGraduallyChanged) {
			if(m_bPopMenuAppeared)
				m_uiSubInfo.FadeIn();
			else
				m_uiSubInfo.FadeOut(0.2f);
		}

		// Hiding the menu drops the hint arrows at once, without a fade.
		if(!b)
			m_uiOrbitArrow.Hide();
	}

	private void _QuestPrompt() {

	}

	private void _OnHorizontalMenuSwitched(string sIconName) {
		if(m_bPause)
			return;

		sIconName = sIconName.Substring(sIconName.IndexOf('_') + 1);

		// Unknown icon names keep id 0. If the content table is not ready or lacks the id, the raw
		// icon name is used as the caption.
		int iContentID = 0;
		switch(sIconName) {
		case "LevelPage_01":
			iContentID = (int)UIContentID.LevelPage_01;
			break;
		case "ArenaPage_01":
			iContentID = (int)UIContentID.ArenaPage_01;
			break;
		case "LevelPage_02":
			iContentID = (int)UIContentID.LevelPage_02;
			break;
		case "ArenaPage_02":
			iContentID = (int)UIContentID.ArenaPage_02;
			break;
		case "Continue":
			iContentID = (int)UIContentID.Continue;
			break;
		}

		if(CommonData.ReadyToUse && CommonData.m_pUIContentTable.m_mapEntry.ContainsKey(iContentID)) {
			m_sSubInfo = CommonData.m_pUIContentTable.m_mapEntry[iContentID].m_Text;
		}
		else {
			m_sSubInfo = sIconName;
		}

		if(m_bPopMenuAppeared) {
			m_uiSubInfo.FadeIn();
		}

		// Non-focused icons get the plain texture at half tint, and the focused one gets the
		// selected texture. Both arrays are indexed by station, so they must be at least as long
		// as Station.
		for(int i = 0; i != m_menuH.Station.Length; ++i) {
			ParticleRenderer pr = m_menuH.Station[i].GetComponent<ParticleRenderer>();
			if(pr == null)
				continue;

			if(i != m_menuH.iFocusIndex) {
				pr.materials[1].mainTexture = m_vOrbitTex[i];
				pr.materials[1].SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0.5f));
			}
			else {
				pr.materials[1].mainTexture = m_vOrbitSelectedTex[i];
			}
		}
	}

	private void _OnIconClicked(CUIOrbitMenu menu, int iIconIndex, string sIconName) {
		if(m_bPause)
			return;
		if(CUICheckDialog.IsVisible())
			return;

		// A click on an icon out of focus only rotates the menu to it. The action runs when the
		// focused icon is clicked.
		if(iIconIndex != menu.iFocusIndex) {
			menu.GotoStation(iIconIndex);
			return;
		}

		string sSceneName = sIconName.Substring(sIconName.IndexOf('_') + 1);

		if(sSceneName == "Bank") {
			MPlayerPrefab.SetInt("ShopType", 4);
			MPlayerPrefab.SetString("NextLoadingPage", "ShopPage");
			CommonData.LoadScene("LoadingPage");
		}
		else if(sSceneName == "ArenaPage_01" && m_bArenaLocked) {
			CUISystemMsg.Popup(100002);
		}
		else if(sSceneName == "LevelPage_02" || sSceneName == "ArenaPage_02" || sSceneName == "FriendPage") {
			CUISystemMsg.Popup(100003);
		}
		else if(sSceneName == "LevelPage_01") {
			ShowMenu(false);
			GameObject.Find("LevelMenu").GetComponent<LevelMenu>().ShowMenu(true);
		}
		else if(sSceneName == "Continue") {
			SEPlayerManager.PlayOverScene("ui_click_02", 1.0f, false, Vector3.zero);
			MPlayerPrefab.SetInt("Selected_Continue", 1);
			MPlayerPrefab.SetString("NextLoadingPage", "Fighting_01");
			CommonData.LoadScene("LoadingPage");
		}
		else {
			SEPlayerManager.PlayOverScene("ui_click_02", 1.0f, false, Vector3.zero);
			MPlayerPrefab.SetString("NextLoadingPage", sSceneName);
			CommonData.LoadScene("LoadingPage");
		}
	}
	
	/// <summary>
	/// Also toggles MainPageMenu's buttons, so a MainPageMenu must sit on this object.
	/// </summary>
	public void ShowMenu(bool b) {
		_PopMenu(b);
		GetComponent<MainPageMenu>().ShowMenu(b);
	}

	private void _SetLockOrbit(GameObject orbit, bool islock)
	{	// Orbit 이미지를 가리기 위해서...
		// Missing objects or renderers are ignored. Locking sets the third material's texture
		// scale to one, and unlocking sets it to zero.
		if(!orbit) return;
		ParticleRenderer pr = orbit.GetComponent<ParticleRenderer>();
		if(pr) {
			if(islock) {
				pr.materials[2].SetTextureScale("_MainTex", Vector2.one);
			}
			else {
				pr.materials[2].SetTextureScale("_MainTex", Vector2.zero);
			}
		}
	}
}
