/*
 * Sets up the arena entry screen. Awake waits for CommonData, creates a CMainPlayer on a new
 * GameObject and assigns the background, stela and arrow textures to scene GUITextures. Start
 * loads the player's data and hands the player to the viewer cameras and the HUD. OnGUI then draws
 * the arena title and intro text each frame, and ArenaShowcase on the same GameObject reads m_PC
 * through its PC property.
 */
using UnityEngine;

public class ArenaPage : MonoBehaviour {
	
	public GUISkin	m_Skin;
	public CMainPlayer	m_PC;
	
	MPlayerViewer	m_pViewer;
	MPlayerViewer	m_pSFXViewer;
	
	public Rect	m_vArenaNamePos = new Rect( 36.0f, 105.0f, 400.0f, 35.0f );
	
	public Texture	m_tBackground;
	public Texture	m_tStela;
	public Texture[]	m_tArrow;
	public Texture[]	m_aArenaNameTextures;
	
	public int	m_iArena = 1;
	
	public Rect	m_vArenaIntroPos = new Rect( 60.0f, 150.0f, 400.0f, 100.0f );
	string	m_sIntro = string.Empty;
	
	Rect	m_rArenaNameRect;
	
	Rect	m_vBackButtonPos = new Rect( 860.0f, 45.0f, 100.0f, 50.0f );
	
	
	void OnDestroy() {
		MRelease.ClearAllObjectPoint( this );
	}
	
	void Awake() {
		useGUILayout = false;
		
		// Awake does not go past this loop until CommonData.ReadyToUse is true, since the table
		// lookups below read CommonData.
		while ( !CommonData.ReadyToUse ) {
		}
		
		GameObject go = new GameObject( "MainPlayer" );
		m_PC = (CMainPlayer) go.AddComponent( typeof(CMainPlayer) );
		
		// m_iArena is 1-based, so arena 1 uses the first name texture, and the rect takes that
		// texture's pixel size.
		Texture t = m_aArenaNameTextures[m_iArena-1];
		m_rArenaNameRect = new Rect( m_vArenaNamePos.x, m_vArenaNamePos.y, t.width, t.height );
		
		GameObject.Find( "_BG" ).GetComponent<GUITexture>().texture = m_tBackground;
		GameObject.Find( "_Stela" ).GetComponent<GUITexture>().texture = m_tStela;
		
		GameObject.Find( "k10_p07" ).GetComponent<GUITexture>().texture = m_tArrow[0];
		GameObject.Find( "k10_p08" ).GetComponent<GUITexture>().texture = m_tArrow[1];
		
		// Intro text is keyed at 3000 plus the arena number, e.g. 3001 for arena 1; without an
		// entry m_sIntro stays empty.
		if ( CommonData.m_pUIContentTable.m_mapEntry.ContainsKey( 3000 + m_iArena ) ) {
			m_sIntro = CommonData.m_pUIContentTable.m_mapEntry[3000+m_iArena].m_Text;
		}
	}
	
	// Use this for initialization
	void Start () {
		string sLocalizationFolderPath = "ScenePageData/ArenaPage_01/ENG/";
		CUICommon.AutoReplaceAllFontsAndTextures( this, sLocalizationFolderPath );
		
		m_PC.LoadData();
		
		m_PC.SwitchRobotMode();
		
		// The pro viewer camera is tried first; the non-pro camera is used only when it is absent,
		// and that viewer is not kept in m_pViewer.
		GameObject go = GameObject.Find( "PCViewerCamera" );
		if ( go != null ) {
			m_pViewer = (MPlayerViewer) go.GetComponent( typeof(MPlayerViewer) );
			m_pViewer.SetPlayer( m_PC );
		}
		else {
			go = GameObject.Find( "PCViewerCamera_nonpro" );
			if ( go != null ) {
				MPlayerViewer viewer = (MPlayerViewer) go.GetComponent( typeof(MPlayerViewer) );
				viewer.SetPlayer( m_PC );
			}
		}
		
		GameObject goSFX = GameObject.Find( "PCSFXViewerCamera" );
		if ( goSFX != null ) {
			m_pSFXViewer = (MPlayerViewer) goSFX.GetComponent( typeof(MPlayerViewer) );
			// The SFX viewer gets the shop effect of the currently equipped weapon, looked up in
			// the item table by that weapon's key.
			m_pSFXViewer.SetSFXMaterial( CommonData.m_pItemTable.m_mapEntry[ m_PC.GetEquipCurrentWeapon() ].m_sShopSFX );
		}
		
		GameObject goHUD = GameObject.Find( "PlayerHUD");
		if (goHUD != null) {
			MPlayerHUD hud = goHUD.GetComponent<MPlayerHUD> ();	
			hud.SetPlayer (m_PC);
		} else {
			Debug.Log("ArenaPage: Have not PlayerHUD!!");
		}
		
		ITapjoyAD.HideAD();
		CUIPrompt.Popup(11);
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void OnGUI() {
		GUI.matrix = CUICommon.GUIMatrix;
		
		if ( m_Skin ) {
			GUI.skin = m_Skin;
		}
		
		CUICommon.DrawLabel( m_vArenaNamePos, CommonData.m_pUIContentTable.m_mapEntry[ 7003 ].m_Text, "StageTitle" );
		GUI.Label( m_vArenaIntroPos, m_sIntro, GUI.skin.GetStyle( "UpperLeft" ) );
	}
}
