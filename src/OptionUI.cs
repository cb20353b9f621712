using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
#if UNITY_EDITOR
using UnityEditor;
#endif
public class OptionUI : MonoBehaviour
{
	public GUISkin m_Skin;
	public int m_iGUIDepth;
	
	private enum OPTION_INDEX
	{
		LANGUAGE = 0,
		SOUND,
		MUSIC,
		BACKUP,
		ABOUT,
		NORMAL_RESET,
		SUPER_RESET,
		MONEY_RESET,
		EVENTS_RESET,
		DYNA_FONT_TEST,
		HAPPY_PLAY,
		UNLOCK_SCENE,
	};
	
	public Texture m_tHomeBackground;
	private Rect m_rHome = new Rect(846f, 101f, 128f, 128f);
	public Vector2 m_vHomeBackground = new Vector2(0f, 0f);
	private Texture m_tForeground;
	private string m_sForeground = m_sDefaultPath + "k2_02_p1";
	private Vector2 m_vForeground = new Vector2 (0f, 0f);
	
	private CUIScrollMenu m_uiOptionMenu;
	private int[] m_iStrIDs = new int[] {	12001,
											12002,
											12004,
											12030,
											12006 	};
	private string[] m_sDebugStrings = new string[] {	"Normal Reset",
														"Super Reset",
														"Money Reset",
														"Events Reset",
														"DynaFontTest",
														"Happy Play",
														"UnLock Scene" };
	
	private CUIScrollMenu m_uiAboutContent;
	private bool m_bIsUIAboutInitialized = false;
	private bool m_bIsUIAboutDisplayed = false;
	
	//Dynamic Font
	private Texture m_tDynamicFontTest;
	
	private static string m_sDefaultPath = "ScenePageData/OptionPage/ENG/";
	private bool bDebugMode { get { return MProfile.IsActive; } }
	
	//Download Function
	private string m_sKeylist = string.Empty;
	
	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}
	
	void Awake()
	{
		//Scripts
		foreach(CUIScrollMenu script in GetComponents(typeof(CUIScrollMenu)))
		{
			if (script.m_sName == "Options")
			{
				m_uiOptionMenu = script;
			}
			else if (script.m_sName == "About")
			{
				m_uiAboutContent = script;
			}
		}
		
		m_uiOptionMenu.m_fnOnGUI = OnGUI_OptionMenu;
		
		//About
		m_uiAboutContent.m_fnOnGUI = OnGUI_AboutContent;
		m_uiAboutContent.bNoPeposition = true;
		m_uiAboutContent.bAlwaysDraggableY = true;
		
		m_tForeground = Resources.Load(m_sForeground, typeof(Texture)) as Texture;
		
		// Init CDaemon
		CDaemon<MProfile>.Create();
	}

	// Use this for initialization
	void Start ()
	{
		CUICommon.AutoReplaceAllFontsAndTextures(this, m_sDefaultPath);
		
		//Menu
		m_uiOptionMenu.m_iRowCount = m_iStrIDs.Length + m_sDebugStrings.Length;
		m_uiOptionMenu.Initialize();
		
		//Background
		m_vForeground.x = (CUICommon.width - m_tForeground.width) * 0.5f;
		m_vForeground.y = (CUICommon.height - m_tForeground.height) * 0.5f;
		
		CUICommon.Scale(GameObject.Find("Background").guiTexture);
		CUICommon.Scale(GameObject.Find("Gear").guiTexture);
		ITapjoyAD.HideAD();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (m_uiOptionMenu.bLocked != !bDebugMode)
		{
			m_uiOptionMenu.bLocked = !bDebugMode;
			m_uiOptionMenu.GotoRow(0);
		}
	}
	
	void OnGUI()
	{
		GUI.matrix = CUICommon.GUIMatrix;
		GUI.depth = m_iGUIDepth;
		if (m_Skin) 
		{
			GUI.skin = m_Skin; 
		}
		
		//Draw Foreground
		CUICommon.DrawTexture(m_tHomeBackground, m_vHomeBackground);
		
		//Home
		if(GUI.Button(m_rHome,string.Empty,"Home"))
		{
			PlaySound.PlayUIReturnSound();
			MPlayerPrefab.Save();
			MPlayerPrefab.SetString("NextLoadingPage", "NGUIMain");
			CommonData.LoadScene("LoadingPage");
		}
		
		//Close the about
		if (m_bIsUIAboutDisplayed && !m_uiAboutContent.bDragged)
		{
			if (GUI.Button(m_uiAboutContent.m_rFrameRect, string.Empty, GUIStyle.none))
			{
				m_bIsUIAboutDisplayed = false;
			}
		}
		
		//Dynamic Font
		if (m_tDynamicFontTest != null)
		{
			CUICommon.DrawFontTexture(m_tDynamicFontTest,
									  (CUICommon.BaseX - m_tDynamicFontTest.width) / 2f,
									  (CUICommon.BaseY - m_tDynamicFontTest.height) / 2f);
			CUICommon.DrawLabelWithDynamicFont(new Rect(100, 100, 256, 256),
											   CommonData.UIContent(12001),
											   30);
		}
	}
	
	void OnGUI_OptionMenu(int iColIdx, int iRowIdx)
	{
		if (m_bIsUIAboutDisplayed)
			return;
		
		if (iRowIdx >= m_iStrIDs.Length && !bDebugMode)
			return;
		
		if (m_Skin) 
		{
			GUI.skin = m_Skin; 
		}
		
		GUI.matrix = CUICommon.GUIMatrix;
		Rect rButton = new Rect(0f, 0f, m_uiOptionMenu.m_fGridWidth, m_uiOptionMenu.m_fGridHeight);
		
		//Text On
		string sOptionButtonText = (iRowIdx < m_iStrIDs.Length) ?
			CommonData.UIContent(m_iStrIDs[iRowIdx]):m_sDebugStrings[iRowIdx - m_iStrIDs.Length];
		
		if ((iRowIdx == (int)OPTION_INDEX.SOUND && !PlaySound.IsSoundEnabled) ||
			(iRowIdx == (int)OPTION_INDEX.MUSIC && !PlaySound.IsMusicEnabled))
			sOptionButtonText = CommonData.UIContent(m_iStrIDs[iRowIdx] + 1);
		
		CUICommon.DrawLabel(rButton, sOptionButtonText, "OptionBtn");
		
		if (GUI.Button(rButton, string.Empty, "OptionBtn"))
		{
			switch ((OPTION_INDEX)iRowIdx)
			{
			case OPTION_INDEX.LANGUAGE:
				MutiLanguage.SetNextLanguage();
				
				//Reset the fonts
				CUICommon.ClearFonts();
				CUICommon.AutoReplaceAllFontsAndTextures(this, m_sDefaultPath);
				
				//Reset the about UI
				m_bIsUIAboutInitialized = false;
				
				break;
			case OPTION_INDEX.SOUND:
				PlaySound.EnableSound(!PlaySound.IsSoundEnabled);
				break;
			case OPTION_INDEX.MUSIC:
				PlaySound.EnableMusic(!PlaySound.IsMusicEnabled);
				if (PlaySound.IsMusicEnabled)
					PlaySound.PlayTitleMusic();
				break;
			case OPTION_INDEX.BACKUP:
				_OnClickSelectSaveFunction();
				break;
			case OPTION_INDEX.ABOUT:
				m_bIsUIAboutDisplayed = true;
				break;
			case OPTION_INDEX.NORMAL_RESET:
				MPlayerPrefab.DeleteKeyList(MPlayerPrefab.GetIntUnique(CAccount.characterID));
				CommonData.m_pPlayerLevelTable.m_mapEntry.Clear();
				CommonData.m_pPlayerLevelTable.ParseText(((TextAsset)Resources.Load("player_level")).text);
				ServerInterface.MessageBox("Debug Mode", "Normal Reset !!!");
				break;
			case OPTION_INDEX.SUPER_RESET:
				MPlayerPrefab.DeleteKeyList(MPlayerPrefab.GetIntUnique(CAccount.characterID));
				MPlayerPrefab.SetInt("TestPCType", 1);
				MPlayerPrefab.SetInt("Level_1_Onslaught", 10);
				MPlayerPrefab.SetInt("Level_1_Wave", 60);
				CMainPlayer pGetPlayer;
				GameObject objPlayer = new GameObject("MainPlayer");
				pGetPlayer = objPlayer.AddComponent<CMainPlayer>();
				if ((bool)pGetPlayer)
				{
					Dictionary<int, int> pContents = new Dictionary<int, int>();
					pContents.Add(100000807,	1);
					pContents.Add(200000807,	1);
					pContents.Add(200010807,	1);
					pContents.Add(200020807,	1);
					pContents.Add(300000907,	1);
					pContents.Add(300010907,	1);
					pContents.Add(300020407,	1);
					pContents.Add(400010707, 	1);
					pContents.Add(400000707, 	1);
					pContents.Add(400030707, 	1);
					pContents.Add(400020707, 	1);
					pContents.Add(400040707, 	1);
					CUIPrompt.PopMultiReward(pGetPlayer, pContents, "Get This");
				}
				CommonData.m_pPlayerLevelTable.m_mapEntry.Clear();
				CommonData.m_pPlayerLevelTable.ParseText(((TextAsset)Resources.Load("player_level")).text);
				ServerInterface.MessageBox("Debug Mode", "Super Reset !!!");
				break;
			case OPTION_INDEX.MONEY_RESET:
				MPlayerPrefab.DeleteKeyList(MPlayerPrefab.GetIntUnique(CAccount.characterID));
				MPlayerPrefab.SetInt("TestPCType", 2);
				MPlayerPrefab.SetInt("Level_1_Onslaught", 1);
				MPlayerPrefab.SetInt("Level_1_Wave", 1);
				ServerInterface.MessageBox("Debug Mode", "Money Reset !!!");
				break;
			case OPTION_INDEX.EVENTS_RESET:
				AchievementCheck.ReassignQuest(MPlayerPrefab.GetInt("PC_Lv", 1));
                ServerInterface.MessageBox("Debug Mode", "Events Reset !!!");
				break;
			case OPTION_INDEX.DYNA_FONT_TEST:
				m_tDynamicFontTest = CUICommon.GetDynamicFontTexture(
					CommonData.UIContent(12007), "Arial", 20, 256, 256);
				
				ServerInterface.MessageBox("Dynamic Font Test", CommonData.UIContent(12007));
				break;
			case OPTION_INDEX.HAPPY_PLAY:
				CommonData.m_pPlayerLevelTable.m_mapEntry.Clear();
				CommonData.m_pPlayerLevelTable.ParseText(((TextAsset)Resources.Load("player_level_happy")).text);
				ServerInterface.MessageBox("Debug Mode", "Use Happy Mode");
				break;
			case OPTION_INDEX.UNLOCK_SCENE:
				MPlayerPrefab.SetInt("Unlock_Scene",1);
				ServerInterface.MessageBox("Debug Mode", "Unlock Scene !!!");
				break;
			default:
				break;
			}
		}
	}
	
	void OnGUI_AboutContent(int iColIdx, int iRowIdx)
	{
		if (!m_bIsUIAboutDisplayed)
			return;
		
		string sText = CommonData.VersionInfo + "\n\n" +
			CommonData.UIContent(12007);
		
		GUIStyle pStyle = m_Skin.FindStyle("About");
		if (pStyle == null)
			pStyle = GUIStyle.none;
		if (!m_bIsUIAboutInitialized)
		{
			if (Event.current.type == EventType.Repaint)
			{
				m_uiAboutContent.m_fGridHeight = pStyle.CalcHeight(new GUIContent(sText),
																 	m_uiAboutContent.m_fGridWidth);
				m_uiAboutContent.Initialize();
				m_bIsUIAboutInitialized = true;
			}
		}
		
		Rect rTemp = new Rect(0f, 0f, m_uiAboutContent.m_fGridWidth, m_uiAboutContent.m_fGridHeight);
		CUICommon.DrawLabel(rTemp, sText, pStyle);
	}

	//iCloud File Check (Back Up) Functions
	private void _OnClickSelectSaveFunction()
	{
		if(!CAccount.isLoggedIn)
		{
			CWebAPI.CheckLogin();
		}
		else
		{
			MPlayerPrefab.Save();

			CUIiCloudDialog.Popup( CommonData.m_pUIContentTable.m_mapEntry[12030].m_Text, 
									CommonData.m_pUIContentTable.m_mapEntry[12031].m_Text, 
									CommonData.m_pUIContentTable.m_mapEntry[12032].m_Text, 
									CommonData.m_pUIContentTable.m_mapEntry[12033].m_Text, 
									CommonData.m_pUIContentTable.m_mapEntry[12034].m_Text, _OnClickServerBtn );
		}
	}

	// Result: 0 , Back
	// Result: 1 , Backup Save
	// Result: 2 , Backup Load
	private void _OnClickServerBtn( int result )
	{
		if(result == 1)	//Backup Save
		{
			CUIiCloudDialog.Popup( CommonData.m_pUIContentTable.m_mapEntry[12030].m_Text, 
									CommonData.m_pUIContentTable.m_mapEntry[12041].m_Text,
									CommonData.m_pUIContentTable.m_mapEntry[12043].m_Text, 
									null, 
									CommonData.m_pUIContentTable.m_mapEntry[12044].m_Text, _OnClickCheckSave );
		}
		else if(result == 2)	//Backup Load
		{
			CWebAPI.BackupLoadData(	_LoadDataResponse );
			CUICheckDialog.Popup( CommonData.m_pUIContentTable.m_mapEntry[12045].m_Text,
									CommonData.m_pUIContentTable.m_mapEntry[12046].m_Text,
									null,null,null );
		}
	}

	// Result: 0 , Back
	// Result: 1 , Save
	private void _OnClickCheckSave( int result )
	{
		if(result == 1)	//Save
		{
			MPlayerPrefab.Save();

			string CurrentPlayerName = MPlayerPrefab.GetStringUnique("CurrentPlayer",string.Empty);
			if( CurrentPlayerName == string.Empty)
			{
				CUICheckDialog.Popup( null, 
										CommonData.m_pUIContentTable.m_mapEntry[12036].m_Text,
										null,
										CommonData.m_pUIContentTable.m_mapEntry[12040].m_Text, null );
			}
			else
			{
				CWebAPI.BackupSaveData(	MPlayerPrefab.GetKeyList(), _SaveDataResponse );
				CUICheckDialog.Popup( CommonData.m_pUIContentTable.m_mapEntry[12045].m_Text,
										CommonData.m_pUIContentTable.m_mapEntry[12046].m_Text, 
										null,null,null );
			}
		}
	}

	private void _SaveDataResponse(DBResultSet rs)
	{
		Debug.Log("_SaveDataResponse(), row = " + rs.RowCount() + " col = " + rs.ColumnCount());
		CUICheckDialog.Close();

		if( rs.RowCount() == 0 )
		{
			CUICheckDialog.Popup( null, 
									CommonData.m_pUIContentTable.m_mapEntry[12036].m_Text,
									null,
									CommonData.m_pUIContentTable.m_mapEntry[12040].m_Text, null );
		}
		else if( rs.FetchRow() )
		{
			string ServerPlayerName = rs.GetField<string>(0);
			string ServerKeyList = rs.GetField<string>(1);

			if( ServerPlayerName == MPlayerPrefab.GetStringUnique("CurrentPlayer") && ServerKeyList == MPlayerPrefab.GetKeyList() )
			{
				CUICheckDialog.Popup( null, 
										CommonData.m_pUIContentTable.m_mapEntry[12035].m_Text,
										null,
										CommonData.m_pUIContentTable.m_mapEntry[12040].m_Text, null );
			}
			else
			{
				CUICheckDialog.Popup( null, 
										CommonData.m_pUIContentTable.m_mapEntry[12037].m_Text,
										null,
										CommonData.m_pUIContentTable.m_mapEntry[12040].m_Text, null );
			}
		}
	}

	private void _LoadDataResponse(DBResultSet rs)
	{
		Debug.Log("_LoadDataResponse(), row = " + rs.RowCount() + " col = " + rs.ColumnCount());
		CUICheckDialog.Close();

		if( rs.RowCount() == 0 )
		{
			CUICheckDialog.Popup( null, 
									CommonData.m_pUIContentTable.m_mapEntry[12039].m_Text,
									null,
									CommonData.m_pUIContentTable.m_mapEntry[12040].m_Text, null );
		}
		else if( rs.FetchRow() )
		{
			string sServerPlayerName = rs.GetField<string>(0);
			m_sKeylist = rs.GetField<string>(1);
			string sDatabase = rs.GetField<string>(2);
			string dialogText = CommonData.m_pUIContentTable.m_mapEntry[12042].m_Text + "\n\n";

			var deserialized_data = MiniJSON.Json.Deserialize( m_sKeylist ) as List<object>;
			var dict_data = (IDictionary<string, object>) deserialized_data[0];
			foreach(string db_key in dict_data.Keys)
			{
				if(db_key == "PC_Lv")
				{
					dialogText += "Lv: " + dict_data[db_key].ToString() + "\n";
					break;
				}
			}

			dialogText += sDatabase;
			CUIiCloudDialog.Popup( CommonData.m_pUIContentTable.m_mapEntry[12030].m_Text, 
									dialogText,
									CommonData.m_pUIContentTable.m_mapEntry[12043].m_Text, 
									null, 
									CommonData.m_pUIContentTable.m_mapEntry[12044].m_Text, _OnClickLoadSuccess );
		}
	}

	// Result: 0 , Back
	// Result: 1 , Load
	private void _OnClickLoadSuccess( int result )
	{
		if(result == 1)
		{
			MPlayerPrefab.LoadGameFromiCloud(m_sKeylist);
		}
		else
		{
			m_sKeylist = string.Empty;
		}
	}
}
