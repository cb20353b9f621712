/*
 * Runs the level's onslaught picker in two modes: a scrolling row of onslaught tiles, drawn cell
 * by cell through the CUIScrollMenu callback, and a 3×2 panel of wave sections for the chosen
 * onslaught. Start reads unlock progress from player prefs. Picking an unlocked tile switches to
 * the panel, and picking an unlocked section stores the choice and loads the loading scene.
 * ShowMenu starts a fade in or out, and Update clears m_bShowMenu once a fade-out reaches Hide.
 * The back button leaves the panel, or from the tile row hands control back to MainPage.
 */
using UnityEngine;

public class LevelMenu : MonoBehaviour {
	public GUISkin 				m_Skin			= null;
	public int 					m_iGUIDepth		= 0;

	public Texture[] 			m_tPillars;
	public Texture[] 			m_tArrows;
	public Texture[] 			m_tGrids;
	public Texture[] 			m_tNumbers;
	public Texture[] 			m_tLocks;
	public Texture 				m_tChain;
	public Texture 				m_tSectionFrame;
	public Texture 				m_tSelectedSection;
	public Texture[] 			m_tSections;

	/// <summary>
	/// Coordinates here and below are in the 1024×768 space set by CUICommon.GUIMatrix in OnGUI.
	/// </summary>
	public Rect					m_rBackRect		= new Rect(786, 630, 70, 70);

	private CUIScrollMenu 		m_uiOnslaughtMenu;
	private CUIFadeInOut 		m_uiFadeInOut;
	private Vector2 			m_vChainPos						= Vector2.zero;
	private Vector2 			m_vNumberPos					= Vector2.zero;
	private Rect 				m_rInnerGridRect;
	private Rect				m_rSelectedSectionRect			= new Rect(107, 193, 265.25f, 188);
	private Rect 				m_rSectionRect					= new Rect(143, 228, 265.5f, 188);
	private Rect 				m_rSectionFrameRect;
	private Rect 				m_rLeftArrow;
	private Rect 				m_rRightArrow;
	private Vector2 			m_vLeftPillar;
	private Vector2 			m_vRightPillar;
	/// <summary>
	/// Indexed [onslaught - 1, wave - 1] for 10 onslaughts of 60 waves each.
	/// </summary>
	private	bool[,] 			m_aPerfetct;
	private bool 				m_bIsSectionDisplayed			= false;
	private bool 				m_bShowMenu						= false;
	private bool				m_bFadingOut					= false;
	private int 				m_iOnslaughtUnlocked			= 1;
	private int 				m_iWaveUnlocked					= 1;
	private int 				m_iLevel						= 1;
	private int 				m_iOnslaught					= 1;
	private Color 				m_FadeColor						= new Color(1, 1, 1, 1);

	static private string 		m_sDefaultPath					= "ScenePageData/MainPage/ENG/";
	private Rect				m_rTemp;

	private void OnDestroy() {
		MRelease.ClearAllObjectPoint(this);
	}

	/// <summary>
	/// Needs a CUIScrollMenu on this object and the texture arrays assigned, because the layout is
	/// derived from texture sizes. Texture sizes are ints, so the halvings use integer division.
	/// </summary>
	void Awake() {
		m_uiFadeInOut = gameObject.AddComponent<CUIFadeInOut>();
		m_uiFadeInOut.m_fnOnGUI = OnGUI_UIFadeInOut;

		m_uiOnslaughtMenu = GetComponent<CUIScrollMenu>();
		m_uiOnslaughtMenu.m_fnOnGUI = OnGUI_OnslaughtMenu;

		m_vChainPos.x = -10;
		// These positions are relative to one tile cell. For example, a 200-wide grid and a
		// 60-wide number give the number x = 70, which centres it.
		m_vChainPos.y = (m_tGrids[0].height - m_tChain.height) / 2;
		m_vNumberPos.x = (m_tGrids[0].width - m_tNumbers[0].width) / 2;
		m_vNumberPos.y = (m_tGrids[0].height - m_tNumbers[0].height) / 2;
		// Clickable area of a tile, inset 40 px on every side of the grid texture.
		m_rInnerGridRect = new Rect(40, 40, m_tGrids[0].width - 80, m_tGrids[0].height - 80);
		Texture tmp = m_tSectionFrame;
		m_rSectionFrameRect = new Rect((1024 - tmp.width) / 2, (768 - tmp.height) / 2, tmp.width, tmp.height);
		// The pillars straddle the scroll frame's left and right edges, and each arrow sits a
		// fixed offset inside its pillar.
		m_vLeftPillar = new Vector2(m_uiOnslaughtMenu.m_rFrameRect.x - m_tPillars[0].width / 2, (768 - m_tPillars[0].height) / 2);
		m_vRightPillar = new Vector2(m_vLeftPillar.x + m_uiOnslaughtMenu.m_rFrameRect.width, m_vLeftPillar.y);
		m_rLeftArrow = new Rect(m_vLeftPillar.x + 12, (768 - m_tArrows[0].height) / 2, m_tArrows[0].width, m_tArrows[0].height);
		m_rRightArrow = new Rect(m_vRightPillar.x + 6, m_rLeftArrow.y, m_rLeftArrow.width, m_rLeftArrow.height);
	}
	
	void Start() {
		CUICommon.AutoReplaceAllFontsAndTextures(this, m_sDefaultPath);

		// Keys look like "Level_1_Onslaught". The default of 1 leaves the first onslaught and wave
		// 1 open.
		m_iOnslaughtUnlocked = MPlayerPrefab.GetInt("Level_" + m_iLevel + "_Onslaught", 1);
		m_iWaveUnlocked = MPlayerPrefab.GetInt("Level_" + m_iLevel + "_Wave", 1);

		m_aPerfetct = new bool[10, 60];
		for(int idx_col = 0; idx_col < 10; idx_col++) {
			for(int idx_row = 0; idx_row < 60; idx_row++) {
				// One-based key, e.g. "Perfect_1_3_12" for onslaught 3, wave 12. Only the key's
				// presence is recorded.
				string sPerfetctKey = "Perfect_" + m_iLevel + "_" + (idx_col + 1) + "_" + (idx_row + 1);
				m_aPerfetct[idx_col, idx_row] = MPlayerPrefab.HasKey(sPerfetctKey);
			}
		}

		_Reposition();
	}

	/// <summary>
	/// Scrolls toward the current onslaught's column but keeps off the first and last columns. With
	/// 10 number textures, onslaught 1 targets column 1 and onslaught 10 targets column 8. fOffsetX
	/// is reset to 1024 before the move.
	/// </summary>
	private void _Reposition() {
		int iCol = m_iOnslaught - 1;
		if(iCol == 0)
			iCol++;
		if(iCol == m_tNumbers.Length - 1)
			iCol--;
		m_uiOnslaughtMenu.fOffsetX = 1024;
		m_uiOnslaughtMenu.GotoCol(iCol, 3000);
	}

	// Update is called once per frame
	private void Update() {
		// ShowMenu(false) only starts the fade, so drawing continues until the fade has fully
		// hidden the menu.
		if(m_bFadingOut && m_uiFadeInOut.state == CUIFadeInOut.State.Hide) {
			m_bShowMenu = m_bFadingOut = false;
		}
	}

	private void OnGUI() {
		if(!m_bShowMenu)
			return;

		GUI.skin = m_Skin ? m_Skin : GUI.skin;
		// Alpha comes from OnGUI_UIFadeInOut, so every control here fades together.
		GUI.color = m_FadeColor;
		GUI.matrix = CUICommon.GUIMatrix;
		GUI.depth = m_iGUIDepth;

		if(GUI.Button(m_rBackRect, string.Empty, "back")) {
			// From the section panel, Back returns to the tile row with a fresh fade and scroll.
			// From the tile row it hides this menu and reopens the main page menu.
			if(m_bIsSectionDisplayed) {
				m_bIsSectionDisplayed = false;
				m_uiFadeInOut.FadeIn(0.5f);
				_Reposition();
			}
			else {
				ShowMenu(false);
				GameObject.Find("TheMain").GetComponent<MainPage>().ShowMenu(true);
			}
		}

		// The tile row draws only pillars, arrows and a tip here, because the tiles themselves
		// come from OnGUI_OnslaughtMenu. The early return keeps the section panel from drawing.
		if(!m_bIsSectionDisplayed) {
			CUICommon.DrawTexture(m_tPillars[0], m_vLeftPillar);
			CUICommon.DrawTexture(m_tPillars[1], m_vRightPillar);

			// Each arrow steps the scroll menu one column. The else-if handles at most one arrow
			// per GUI event.
			if(GUI.Button(m_rLeftArrow, m_tArrows[0], GUIStyle.none))
			{
				m_uiOnslaughtMenu.GotoCol(m_uiOnslaughtMenu.iColIdx - 1);
			}
			else if(GUI.Button(m_rRightArrow, m_tArrows[1], GUIStyle.none))
			{
				m_uiOnslaughtMenu.GotoCol(m_uiOnslaughtMenu.iColIdx + 1);
			}

			m_rTemp.x = 19;
			m_rTemp.y = 669;
			m_rTemp.width = 1024;
			m_rTemp.height = 25;
			CUICommon.DrawLabel(m_rTemp, CommonData.m_pUIContentTable.m_mapEntry[4026].m_Text, "TipText");
			return;
		}

		m_rTemp.x = 19;
		m_rTemp.y = 669;
		m_rTemp.width = 1024;
		m_rTemp.height = 25;
		CUICommon.DrawLabel(m_rTemp, CommonData.m_pUIContentTable.m_mapEntry[4028].m_Text, "TipText");
		m_rTemp.x = -306;
		CUICommon.DrawLabel(m_rTemp, CommonData.m_pUIContentTable.m_mapEntry[4027].m_Text + m_iOnslaught, "TipOnslaught");

		Rect SectionFrameRect = m_rSectionRect;
		// Section backgrounds are tiled three across and two down, indexed Col + Row * 3.
		for (int Col = 0; Col < 3; Col++) {
			for (int Row = 0; Row < 2; Row++) {
				CUICommon.DrawTexture(m_tSections[Col + Row * 3], SectionFrameRect.x + Col * SectionFrameRect.width, SectionFrameRect.y + Row * SectionFrameRect.height);
			}
		}

		CUICommon.DrawTexture(m_tSectionFrame, (1024 - m_tSectionFrame.width) / 2, (768 - m_tSectionFrame.height) / 2);
		Rect rSelectedSectionRect = m_rSelectedSectionRect;

		for(int iSecCol = 0; iSecCol < 3; iSecCol++) {
			for(int iSecRow = 0; iSecRow < 2; iSecRow++) {
				// iId runs 1–6, and each section starts ten waves after the previous one: 1, 11,
				// 21, 31, 41, 51. Column 2, row 1 gives iId 6 and wave 51.
				int iId = iSecCol + iSecRow * 3 + 1;
				int iWave = (iId - 1) * 10 + 1;

				bool unlocked = false;
				// Every section of an earlier onslaught is open. In the furthest onslaught, a
				// section is open only up to the unlocked wave. With onslaught 3 and wave 15
				// unlocked, onslaught 3 opens waves 1 and 11 only.
				if(m_iOnslaught < m_iOnslaughtUnlocked
				   || (m_iOnslaught == m_iOnslaughtUnlocked && iWave <= m_iWaveUnlocked)) {
					unlocked = true;
				}

				Rect sectionRect = new Rect(
					rSelectedSectionRect.x + iSecCol * rSelectedSectionRect.width,
					rSelectedSectionRect.y + iSecRow * rSelectedSectionRect.height,
					rSelectedSectionRect.width,
					rSelectedSectionRect.height);
				// Short-circuiting means locked sections get no button at all.
				if(unlocked && GUI.Button(sectionRect, string.Empty, GUIStyle.none)) {
					MPlayerPrefab.SetInt("Selected_Level", m_iLevel);
					MPlayerPrefab.SetInt("Selected_Onslaught", m_iOnslaught);
					MPlayerPrefab.SetInt("Selected_Wave", iWave);
					MPlayerPrefab.SetString("NextLoadingPage", "Fighting_01");
					CommonData.LoadScene("LoadingPage");
				}
				
				// Section names use UI content ids 4012 through 4017.
				GUI.Label(sectionRect, CommonData.UIContent(4011 + iId), "SectionName");
				
				if(!unlocked) {
					CUICommon.DrawTexture(m_tLocks[1], sectionRect.x, sectionRect.y);
				}
			}
		}
	}

	/// <summary>
	/// Called by the scroll menu for each visible cell, with its column index. Column index + 1 is
	/// the onslaught number.
	/// </summary>
	private void OnGUI_OnslaughtMenu(int iColIdx, int iRowIdx) {
		if(!m_bShowMenu || m_bIsSectionDisplayed) {
			return;
		}

		GUI.skin = m_Skin ? m_Skin : GUI.skin;
		GUI.color = m_FadeColor;
		bool unlock = iColIdx + 1 <= m_iOnslaughtUnlocked;
		
		// The chain links each tile to the one before it, so the first tile has none.
		if(iColIdx > 0)
			CUICommon.DrawTexture(m_tChain, m_vChainPos);
		CUICommon.DrawTexture(m_tGrids[0]);

		CUICommon.DrawTexture(m_tNumbers[iColIdx], m_vNumberPos);
		if(!unlock) {
			Rect innerRect = new Rect(m_rInnerGridRect);
			// Centres the lock texture inside the inner clickable rect.
			CUICommon.DrawTexture(m_tLocks[0], innerRect.x + (innerRect.width - m_tLocks[0].width) / 2, innerRect.y + (innerRect.height - m_tLocks[0].height) / 2);
		}

		// Ignoring clicks while the scroll menu reports a drag stops a swipe from selecting a
		// tile.
		if(unlock && !m_uiOnslaughtMenu.bDragged && GUI.Button(m_rInnerGridRect, string.Empty, GUIStyle.none)) {
			m_iOnslaught					= iColIdx + 1;
			m_bIsSectionDisplayed			= true;
			m_uiFadeInOut.FadeIn(0.5f);
		}
	}

	private void OnGUI_UIFadeInOut(float fFadeFactor) {
		m_FadeColor.a = fFadeFactor;
	}

	/// <summary>
	/// Showing always jumps to the furthest unlocked onslaught. Hiding leaves m_bShowMenu true
	/// until Update sees the fade-out finish.
	/// </summary>
	public void ShowMenu(bool b) {
		if(b) {
			m_iOnslaught = m_iOnslaughtUnlocked;
			_Reposition();
			m_uiFadeInOut.FadeIn(0.5f);
			m_bShowMenu = b;
		}
		else {
			m_uiFadeInOut.FadeOut(0.3f);
			m_bFadingOut = true;
		}
	}
}
