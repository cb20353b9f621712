/*
 * Builds the post-battle score screen from a FightingRecord object: battle totals go into named
 * labels, per-monster kill counts go into cloned, scrollable NPC bars, and the record object is
 * destroyed once it has been read. Start does the setup in a fixed order: find or load the record,
 * wire the drag and arrow handlers, fill the labels and the kill list, clone one bar per kill
 * entry, refresh the arrow icons and bound bars, then fill the bars. The static handlers find this
 * page through the scene object named "TheMain". After each drag or arrow click they call the
 * public Reflush methods so the arrows and position markers follow the drag point's current index.
 * UI elements are looked up by child name, and a lookup that returns null makes that step do
 * nothing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ScorePage : MonoBehaviour
{
	public GUISkin m_Skin;
	public Texture FrontTexture;
	
	/// <summary>
	/// Player object created in Awake. Start loads its data and hands it to the HUD.
	/// </summary>
	private CMainPlayer m_PC;

	/// <summary>
	/// Stays null until Start reads it. Every method that reads battle results depends on Start
	/// having set it first.
	/// </summary>
	private FightingRecord pFightingRecord = null;

	/// <summary>
	/// One row of the kill list: a monster id and how many of that monster were killed.
	/// </summary>
	private class MonsterClearInfo
	{
		public int 			m_iMonsterID;
		public int 			m_iClearAmount;
	}

	/// <summary>
	/// Rebuilt by _ProcessPlayerPrefs from the record's kill map. A row's position in this list is
	/// also the number suffix of the NPCInfoBar clone that shows it.
	/// </summary>
	private List<MonsterClearInfo> 	m_MonsterClearInfoList = new List<MonsterClearInfo>();

	private void _InitPC()
	{
	}

	private void Awake()
	{
		// Spins until the shared data reports ready, so the player is not created before
		// CommonData can be used.
		while (!CommonData.ReadyToUse)
		{

		}
		GameObject objMain = new GameObject("MainPlayer");
		m_PC = objMain.AddComponent< CMainPlayer > ();
	}

	/// <summary>
	/// Leaves the score page for the shop scene.
	/// </summary>
	private static void OnReturnSceneBtnClick(KUITextureButton ui)
	{
		CommonData.LoadScene("ShopPage");
	}
	
	private static void OnNpcInfoDraging( KUIDragPoint ui, KUIDragPoint.DragInfo dragInfo)
	{
		
	}
	
	/// <summary>
	/// Drag end on the NPC list. The handler is static, so it finds the page through the object
	/// named "TheMain" and then refreshes the arrows and the bound bar for the new index.
	/// </summary>
	private static void OnNpcInfoDragEnd( KUIDragPoint ui, KUIDragPoint.DragInfo dragInfo)
	{
		GameObject objScorePage = GameObject.Find("TheMain");
		if (objScorePage == null)
		{
			return;
		}
		
		ScorePage pScorePage = objScorePage.GetComponent<ScorePage>();
		if (pScorePage == null)
		{
			return;
		}
		
		pScorePage.ReflushNPCInfoAlert(0.0f);
		pScorePage.ReflushNPCInfoBoundBar();
	}

	
	
	private static void OnScoreDraging( KUIDragPoint ui, KUIDragPoint.DragInfo dragInfo)
	{
		
	}
	
	/// <summary>
	/// Same as the NPC drag-end handler, but for the score panel's drag point.
	/// </summary>
	private static void OnScoreDragEnd( KUIDragPoint ui, KUIDragPoint.DragInfo dragInfo)
	{
		GameObject objScorePage = GameObject.Find("TheMain");
		if (objScorePage == null)
		{
			return;
		}
		
		ScorePage pScorePage = objScorePage.GetComponent<ScorePage>();
		if (pScorePage == null)
		{
			return;
		}
		
		pScorePage.ReflushScoreAlert(0.0f);
		pScorePage.ReflushScoreBoundBar();
	}
	
	/// <summary>
	/// Up arrow of the score panel. It drags the ScoreDragPoint by its own m_iPreDragHPixel
	/// (positive), then refreshes the icons and the marker. The down handler uses the same code
	/// with the value negated.
	/// </summary>
	private static void OnScoreAlertUpClick( KUITextureButton ui)
	{
		GameObject objScorePage = GameObject.Find("TheMain");
		if (objScorePage == null)
		{
			return;
		}
		
		ScorePage pScorePage = objScorePage.GetComponent<ScorePage>();
		if (pScorePage == null)
		{
			return;
		}
		
		Transform transDargPoint = KUIBase.FindAllChilds( objScorePage.transform, "ScoreDragPoint");
		if (transDargPoint == null)
		{
			return;
		}
		
		KUIDragPoint pDargPoint = transDargPoint.gameObject.GetComponent<KUIDragPoint>();
		if (pDargPoint == null)
		{
			return;
		}
		
		// The sign of this value sets the direction: positive here for up, and multiplied by -1 in
		// the matching down handler.
		float dragPreValue = pDargPoint.m_iPreDragHPixel;
		
		pDargPoint.ManualHDrag(10, dragPreValue);
		
		pScorePage.ReflushScoreAlert(0.0f);
		pScorePage.ReflushScoreBoundBar();
	}
	
	/// <summary>
	/// Down arrow of the score panel: the same lookup as the up arrow, with the drag amount
	/// negated.
	/// </summary>
	private static void OnScoreAlertDownClick( KUITextureButton ui)
	{
		GameObject objScorePage = GameObject.Find("TheMain");
		if (objScorePage == null)
		{
			return;
		}
		
		ScorePage pScorePage = objScorePage.GetComponent<ScorePage>();
		if (pScorePage == null)
		{
			return;
		}
		
		Transform transDargPoint = KUIBase.FindAllChilds( objScorePage.transform, "ScoreDragPoint");
		if (transDargPoint == null)
		{
			return;
		}
		
		KUIDragPoint pDargPoint = transDargPoint.gameObject.GetComponent<KUIDragPoint>();
		if (pDargPoint == null)
		{
			return;
		}
		
		float dragPreValue = pDargPoint.m_iPreDragHPixel * -1.0f;
		
		pDargPoint.ManualHDrag(10, dragPreValue);
		
		pScorePage.ReflushScoreAlert(0.0f);
		pScorePage.ReflushScoreBoundBar();
	}
	
	
	
	/// <summary>
	/// Up arrow of the NPC list. It mirrors the score version but works on NPCInfoDragPoint and the
	/// NPC refresh methods.
	/// </summary>
	private static void OnNPCInfoAlertUpClick( KUITextureButton ui)
	{
		GameObject objScorePage = GameObject.Find("TheMain");
		if (objScorePage == null)
		{
			return;
		}
		
		ScorePage pScorePage = objScorePage.GetComponent<ScorePage>();
		if (pScorePage == null)
		{
			return;
		}
		
		Transform transDargPoint = KUIBase.FindAllChilds( objScorePage.transform, "NPCInfoDragPoint");
		if (transDargPoint == null)
		{
			return;
		}
		
		KUIDragPoint pDargPoint = transDargPoint.gameObject.GetComponent<KUIDragPoint>();
		if (pDargPoint == null)
		{
			return;
		}
		
		float dragPreValue = pDargPoint.m_iPreDragHPixel;
		
		pDargPoint.ManualHDrag(10, dragPreValue);
		
		pScorePage.ReflushNPCInfoAlert(0.0f);
		pScorePage.ReflushNPCInfoBoundBar();
	}
	
	/// <summary>
	/// Down arrow of the NPC list: it negates the drag step, then refreshes the NPC alert icons and
	/// the bound bar.
	/// </summary>
	private static void OnNPCInfoAlertDownClick( KUITextureButton ui)
	{
		GameObject objScorePage = GameObject.Find("TheMain");
		if (objScorePage == null)
		{
			return;
		}
		
		ScorePage pScorePage = objScorePage.GetComponent<ScorePage>();
		if (pScorePage == null)
		{
			return;
		}
		
		Transform transDargPoint = KUIBase.FindAllChilds( objScorePage.transform, "NPCInfoDragPoint");
		if (transDargPoint == null)
		{
			return;
		}
		
		KUIDragPoint pDargPoint = transDargPoint.gameObject.GetComponent<KUIDragPoint>();
		if (pDargPoint == null)
		{
			return;
		}
		
		float dragPreValue = pDargPoint.m_iPreDragHPixel * -1.0f;
		
		pDargPoint.ManualHDrag(10, dragPreValue);
		
		pScorePage.ReflushNPCInfoAlert(0.0f);
		pScorePage.ReflushNPCInfoBoundBar();
	}
	
	/// <summary>
	/// Replaces the label's font with one loaded from Resources under Font/. The name is built from
	/// the current language's font name with the "0_" prefix. The split of the label's current font
	/// name on '_' decides which path form is tried.
	/// </summary>
	private void _UseCurrentLanguage( KUILabel label)
	{
		string fontStyle   = "0_" + MutiLanguage.GetCurFontName();
		string[] strLayers = label.m_CustomStyle.font.name.Split('_');
		if (strLayers.Length >= 2)
		{
			if (fontStyle == "arial")
				label.m_CustomStyle.font = (Font)Resources.Load("Font/" + fontStyle + "_" + strLayers[strLayers.Length - 1]);
			else
				label.m_CustomStyle.font = (Font)Resources.Load("Font/" + fontStyle);
		}
		else
		{
			label.m_CustomStyle.font = (Font)Resources.Load("Font/" + fontStyle);
		}
	}
	
	/// <summary>
	/// Picks the UI text table for the current language. "TW" uses the TW table and any other
	/// language uses the default table.
	/// </summary>
	private CUIContentTable _GetCurUIContentTable()
	{
		string curLanguage = MutiLanguage.GetCurLanguage();
		if (curLanguage == "TW")
		{
			return CommonData.m_pUIContentTableTW;	
		}
		return CommonData.m_pUIContentTable;
	}

	/// <summary>
	/// Builds the clear caption from table entries. Type 1 gives entry 4009 plus the entry at
	/// 4020+city, and other types give entry 4008 plus the raw city number. Entry 4010 and the wave
	/// follow. Example: type 0, city 3, wave 75 gives "&lt;4008&gt; 3 &lt;4010&gt; 60".
	/// </summary>
	private string _GetClearInfoString()
	{
		string strText          = string.Empty;
		int clearCity           = pFightingRecord.iScene_Onslaught;
		int clearLevel          = pFightingRecord.iScene_Wave;


		
		// The wave shown is capped at 60, so any higher recorded wave displays as 60.
		if (clearLevel > 60)
		{
			clearLevel = 60;
		}
		
		if (pFightingRecord.iType == 1)
		{
			strText += _GetCurUIContentTable().m_mapEntry[4009].m_Text + " ";
			// The city name key is offset from 4020: city 2 reads entry 4022.
			strText += _GetCurUIContentTable().m_mapEntry[4020+clearCity].m_Text;			
		}
		else
		{
			strText += _GetCurUIContentTable().m_mapEntry[4008].m_Text + " ";
			strText += clearCity;
		}
		
		strText += " " + _GetCurUIContentTable().m_mapEntry[4010].m_Text + " ";
		strText += clearLevel;
		
		return strText;
	}
	
	
	/// <summary>
	/// Copies battle results from pFightingRecord into the named labels, then rebuilds
	/// m_MonsterClearInfoList. A label step runs only when its named child is found. Each label it
	/// fills also gets the current language's font.
	/// </summary>
	private void _ProcessPlayerPrefs()
	{
		Transform transTemp = null;
		int tempValue = 0;
		
		if ((transTemp = KUIBase.FindAllChilds(base.transform, "ClearInfo_CityName")) != null)
		{
			KUITexture pTempTexture = KUIBase.FindUITextureInAllChilds(transTemp, "ClearInfo_LevelTexture");
			KUITexture pTempTexture1 = KUIBase.FindUITextureInAllChilds(transTemp, "ClearInfo_ArenaTexture");
			// Both textures are loaded from the language's ScorePage folder. Only one is shown:
			// the arena texture for record type 1 and the level texture for any other type.
			if (pTempTexture != null && pTempTexture1 != null)
			{
				pTempTexture.m_Texture  = (Texture2D)Resources.Load("ScorePage/" + MutiLanguage.GetCurLanguage() + "/k12_p160");
				pTempTexture1.m_Texture = (Texture2D)Resources.Load("ScorePage/" + MutiLanguage.GetCurLanguage() + "/k12_p5");
				
				if (pFightingRecord.iType == 1)
				{
					pTempTexture.m_bVisible = false;
					pTempTexture1.m_bVisible = true;
				}
				else
				{
					pTempTexture.m_bVisible = true;
					pTempTexture1.m_bVisible = false;
				}
				
			}
		}
		
		if ((transTemp = KUIBase.FindAllChilds(base.transform, "ClearInfo_Wave")) != null)
		{
			KUILabel pTempLabel = transTemp.GetComponent< KUILabel >();
			pTempLabel.m_strCaption = _GetClearInfoString();
			
			_UseCurrentLanguage(pTempLabel);
		}
		
		// Waves cleared in this run. Example: iScene_StartWave 5 and iScene_Wave 12 give "7 <entry
		// 4011>".
		tempValue = pFightingRecord.iScene_Wave - pFightingRecord.iScene_StartWave;
		
		if ((transTemp = KUIBase.FindAllChilds(base.transform, "ClearInfo_ClearAmount")) != null)
		{
			KUILabel pTempLabel = transTemp.GetComponent< KUILabel >();
			pTempLabel.m_strCaption = tempValue.ToString() + " " + _GetCurUIContentTable().m_mapEntry[4011].m_Text;
			
			_UseCurrentLanguage(pTempLabel);
		}
		
		tempValue = pFightingRecord.iSilver;
		
		// Seven title/value pairs follow. ScoreTitleN reads table entry 4000+N, and ScoreValueN
		// shows the record field loaded into tempValue just before it.
		if ((transTemp = KUIBase.FindAllChilds(base.transform, "ScoreTitle1")) != null)
		{
			KUILabel pTempLabel = transTemp.GetComponent< KUILabel >();
			pTempLabel.m_strCaption = _GetCurUIContentTable().m_mapEntry[4001].m_Text;
			
			_UseCurrentLanguage(pTempLabel);
		}
		
		if ((transTemp = KUIBase.FindAllChilds(base.transform, "ScoreValue1")) != null)
		{
			KUILabel pTempLabel = transTemp.GetComponent< KUILabel >();
			pTempLabel.m_strCaption = tempValue.ToString();
			
			_UseCurrentLanguage(pTempLabel);
		}
		
		tempValue = pFightingRecord.iExp;
		
		if ((transTemp = KUIBase.FindAllChilds(base.transform, "ScoreTitle2")) != null)
		{
			KUILabel pTempLabel = transTemp.GetComponent< KUILabel >();
			pTempLabel.m_strCaption = _GetCurUIContentTable().m_mapEntry[4002].m_Text;
			
			_UseCurrentLanguage(pTempLabel);
		}
		
		if ((transTemp = KUIBase.FindAllChilds(base.transform, "ScoreValue2")) != null)
		{
			KUILabel pTempLabel = transTemp.GetComponent< KUILabel >();
			pTempLabel.m_strCaption = tempValue.ToString();
			
			_UseCurrentLanguage(pTempLabel);
		}
		
		tempValue = pFightingRecord.iPerfect;
		
		if ((transTemp = KUIBase.FindAllChilds(base.transform, "ScoreTitle3")) != null)
		{
			KUILabel pTempLabel = transTemp.GetComponent< KUILabel >();
			pTempLabel.m_strCaption = _GetCurUIContentTable().m_mapEntry[4003].m_Text;
			
			_UseCurrentLanguage(pTempLabel);
		}
		
		if ((transTemp = KUIBase.FindAllChilds(base.transform, "ScoreValue3")) != null)
		{
			KUILabel pTempLabel = transTemp.GetComponent< KUILabel >();
			pTempLabel.m_strCaption = tempValue.ToString();
			
			_UseCurrentLanguage(pTempLabel);
		}
		
		tempValue = pFightingRecord.iKillMonsterCount;
		
		if ((transTemp = KUIBase.FindAllChilds(base.transform, "ScoreTitle4")) != null)
		{
			KUILabel pTempLabel = transTemp.GetComponent< KUILabel >();
			pTempLabel.m_strCaption = _GetCurUIContentTable().m_mapEntry[4004].m_Text;
			
			_UseCurrentLanguage(pTempLabel);
		}
		
		if ((transTemp = KUIBase.FindAllChilds(base.transform, "ScoreValue4")) != null)
		{
			KUILabel pTempLabel = transTemp.GetComponent< KUILabel >();
			pTempLabel.m_strCaption = tempValue.ToString();
			
			_UseCurrentLanguage(pTempLabel);
		}			
		
		tempValue = pFightingRecord.iMaxComboValue;
		
		if ((transTemp = KUIBase.FindAllChilds(base.transform, "ScoreTitle5")) != null)
		{
			KUILabel pTempLabel = transTemp.GetComponent< KUILabel >();
			pTempLabel.m_strCaption = _GetCurUIContentTable().m_mapEntry[4005].m_Text;
			
			_UseCurrentLanguage(pTempLabel);
		}
		
		if ((transTemp = KUIBase.FindAllChilds(base.transform, "ScoreValue5")) != null)
		{
			KUILabel pTempLabel = transTemp.GetComponent< KUILabel >();
			pTempLabel.m_strCaption = tempValue.ToString();
			
			_UseCurrentLanguage(pTempLabel);
		}
		
		tempValue = pFightingRecord.iFriendExp;
		
		if ((transTemp = KUIBase.FindAllChilds(base.transform, "ScoreTitle6")) != null)
		{
			KUILabel pTempLabel = transTemp.GetComponent< KUILabel >();
			pTempLabel.m_strCaption = _GetCurUIContentTable().m_mapEntry[4006].m_Text;
			
			_UseCurrentLanguage(pTempLabel);
		}
		
		if ((transTemp = KUIBase.FindAllChilds(base.transform, "ScoreValue6")) != null)
		{
			KUILabel pTempLabel = transTemp.GetComponent< KUILabel >();
			pTempLabel.m_strCaption = tempValue.ToString();
			
			_UseCurrentLanguage(pTempLabel);
		}
		
		tempValue = pFightingRecord.iFriendPoint;
		
		if ((transTemp = KUIBase.FindAllChilds(base.transform, "ScoreTitle7")) != null)
		{
			KUILabel pTempLabel = transTemp.GetComponent< KUILabel >();
			pTempLabel.m_strCaption = _GetCurUIContentTable().m_mapEntry[4007].m_Text;

			_UseCurrentLanguage(pTempLabel);
		}
		
		if ((transTemp = KUIBase.FindAllChilds(base.transform, "ScoreValue7")) != null)
		{
			KUILabel pTempLabel = transTemp.GetComponent< KUILabel >();
			pTempLabel.m_strCaption = tempValue.ToString();
			
			_UseCurrentLanguage(pTempLabel);
		}	
		
		
		int i = 0;
		
		// Cleared first so each call starts from an empty list. Then one row is added per key of
		// the record's kill map, in the map's key order.
		m_MonsterClearInfoList.Clear();
		
		foreach(int tempKey1 in pFightingRecord.mapKillMonster.Keys)
		{
			MonsterClearInfo pMonsterClearInfo = new MonsterClearInfo();
			
			pMonsterClearInfo.m_iMonsterID = tempKey1;
			pMonsterClearInfo.m_iClearAmount = pFightingRecord.mapKillMonster[tempKey1];
			
			m_MonsterClearInfoList.Add(pMonsterClearInfo);
			
			++i;
		}
	}
	
	/// <summary>
	/// Clones TemplateNPCInfoBar once per kill row, parents each clone under NPCInfoBarList and
	/// stacks them vertically. It then sets the NPC drag point's range to match the count. Nothing
	/// happens if any of the three named objects is missing.
	/// </summary>
	private void _ReflushNPCInfoBarList(int amount)
	{
		GameObject objNPCInfoBarList = GameObject.Find("NPCInfoBarList");
		if (objNPCInfoBarList == null)
		{
			return;
		}
		
		KUIBase pKUIBase = objNPCInfoBarList.GetComponent<KUIBase>();
		if (pKUIBase == null)
		{
			return;
		}
		
		GameObject objNPCInfoPoint = GameObject.Find("NPCInfoDragPoint");
		if (objNPCInfoPoint == null)
		{
			return;
		}
		
		KUIDragPoint pDragPoint = objNPCInfoPoint.GetComponent<KUIDragPoint>();
		if (pDragPoint == null)
		{
			return;
		}
		
		GameObject objTemplateNPCInfoBar = GameObject.Find("TemplateNPCInfoBar");
		
		if (objTemplateNPCInfoBar != null)
		{
			int maxAmount = amount;
			
			for (int i = 0;i < maxAmount; ++i)
			{
				// The clone is named NPCInfoBar plus its index. _SetUpNPCInfoBar finds bars by
				// this exact name, so index i here must match row i of the kill list.
				Transform tempTransform = Instantiate(objTemplateNPCInfoBar.transform) as Transform;
				tempTransform.gameObject.name = "NPCInfoBar" + i;
				
				KUIBase pTempKUIBase = tempTransform.gameObject.GetComponent< KUIBase >();
				
				if (pTempKUIBase != null)
				{
					// Only clones that carry a KUIBase are parented and positioned. The y offset
					// is height times index, so with a height of 40 the third bar (i = 2) sits at
					// 80.
					tempTransform.parent = objNPCInfoBarList.transform;
					pTempKUIBase.m_Rect.x = 0.0f;
					pTempKUIBase.m_Rect.y = pTempKUIBase.m_Rect.height * i;
				}
			}
			
			// No rows means no scrolling. Otherwise the last reachable index is count minus one: 4
			// bars give a max index of 3.
			if (maxAmount < 1)
			{
				pDragPoint.m_bAutoHDragProcess = false;
				pDragPoint.m_iDragHMaxMoveIndex = 0;
			}
			else
			{
				pDragPoint.m_bAutoHDragProcess = true;
				pDragPoint.m_iDragHMaxMoveIndex = (maxAmount - 1);
			}
		}
	}
	
	/// <summary>
	/// Shows or hides the score panel's up and down arrows from where the drag point would rest for
	/// dragValue. Start and the handlers pass 0, which reads the current position.
	/// </summary>
	public void ReflushScoreAlert(float dragValue)
	{
		Transform transScoreAlert = KUIBase.FindAllChilds(base.transform, "ScoreAlert");
		if (transScoreAlert == null)
		{
			return;
		}
		
		Transform transAlertIconUp = KUIBase.FindAllChilds(transScoreAlert, "AlertIconUp");
		if (transAlertIconUp == null)
		{
			return;
		}
		
		KUIBase pAlertIconUpKUIBase = transAlertIconUp.gameObject.GetComponent< KUIBase >();
		if (pAlertIconUpKUIBase == null)
		{
			return;
		}
		
		Transform transAlertIconDown = KUIBase.FindAllChilds(transScoreAlert, "AlertIconDown");
		if (transAlertIconDown == null)
		{
			return;
		}
		
		KUIBase pAlertIconDownKUIBase = transAlertIconDown.gameObject.GetComponent< KUIBase >();
		if (pAlertIconDownKUIBase == null)
		{
			return;
		}
		
		Transform transDragPoint = KUIBase.FindAllChilds(base.transform, "ScoreDragPoint");
		if (transDragPoint == null)
		{
			return;
		}
		
		KUIDragPoint pDragPoint= transDragPoint.gameObject.GetComponent< KUIDragPoint >();
		if (pDragPoint == null)
		{
			return;
		}
		
		// A hidden drag point, or a max index below 1 (at most one position), hides both arrows.
		if (!pDragPoint.m_bVisible || pDragPoint.m_iDragHMaxMoveIndex < 1)
		{
			pAlertIconUpKUIBase.m_bVisible = false;
			pAlertIconDownKUIBase.m_bVisible = false;
		}
		else
		{
			int hIndex = 0;
			
			// CalDragEndHValue writes the resulting position index into hIndex.
			pDragPoint.CalDragEndHValue(dragValue, ref hIndex);
			
			// At the first position there is nothing above, so the up arrow is hidden. At the last
			// position the down arrow is hidden. Example with max index 3: index 0 shows only
			// down, index 3 shows only up, and index 1 shows both.
			if (hIndex == 0)
			{
				pAlertIconUpKUIBase.m_bVisible = false;
			}
			else
			{
				pAlertIconUpKUIBase.m_bVisible = true;
			}
			
			if (hIndex == pDragPoint.m_iDragHMaxMoveIndex)
			{
				pAlertIconDownKUIBase.m_bVisible = false;
			}
			else
			{
				pAlertIconDownKUIBase.m_bVisible = true;
			}
		}
	}
	
	/// <summary>
	/// Same arrow logic as ReflushScoreAlert, applied to NPCInfoAlert and NPCInfoDragPoint.
	/// </summary>
	public void ReflushNPCInfoAlert(float dragValue)
	{
		Transform transAlert = KUIBase.FindAllChilds(base.transform, "NPCInfoAlert");
		if (transAlert == null)
		{
			return;
		}
		
		Transform transAlertIconUp = KUIBase.FindAllChilds(transAlert, "AlertIconUp");
		if (transAlertIconUp == null)
		{
			return;
		}
		
		KUIBase pAlertIconUpKUIBase = transAlertIconUp.gameObject.GetComponent< KUIBase >();
		if (pAlertIconUpKUIBase == null)
		{
			return;
		}
		
		Transform transAlertIconDown = KUIBase.FindAllChilds(transAlert, "AlertIconDown");
		if (transAlertIconDown == null)
		{
			return;
		}
		
		KUIBase pAlertIconDownKUIBase = transAlertIconDown.gameObject.GetComponent< KUIBase >();
		if (pAlertIconDownKUIBase == null)
		{
			return;
		}
		
		Transform transDragPoint = KUIBase.FindAllChilds(base.transform, "NPCInfoDragPoint");
		if (transDragPoint == null)
		{
			return;
		}
		
		KUIDragPoint pDragPoint= transDragPoint.gameObject.GetComponent< KUIDragPoint >();
		if (pDragPoint == null)
		{
			return;
		}
		
		if (!pDragPoint.m_bVisible || pDragPoint.m_iDragHMaxMoveIndex < 1)
		{
			pAlertIconUpKUIBase.m_bVisible = false;
			pAlertIconDownKUIBase.m_bVisible = false;
		}
		else
		{
			int hIndex = 0;
			
			pDragPoint.CalDragEndHValue(dragValue, ref hIndex);
			
			if (hIndex == 0)
			{
				pAlertIconUpKUIBase.m_bVisible = false;
			}
			else
			{
				pAlertIconUpKUIBase.m_bVisible = true;
			}
			
			if (hIndex == pDragPoint.m_iDragHMaxMoveIndex)
			{
				pAlertIconDownKUIBase.m_bVisible = false;
			}
			else
			{
				pAlertIconDownKUIBase.m_bVisible = true;
			}
		}
	}
	
	/// <summary>
	/// Fills bar number npcInfoIndex with an icon, a name and a "Kills:" caption. The bar is found
	/// under NPCInfoDragPoint by the name given at cloning.
	/// </summary>
	private void _SetUpNPCInfoBar(int npcInfoIndex, string npcTextureName, string strNPCName, int killAmount)
	{
		Transform transDragPoint = KUIBase.FindAllChilds(base.transform, "NPCInfoDragPoint");
		if (transDragPoint == null)
		{
			return;
		}

		Transform transNPCInfoBar = KUIBase.FindAllChilds(transDragPoint, "NPCInfoBar" + npcInfoIndex);
		if (transNPCInfoBar == null)
		{
			return;
		}

		KUITexture pNPCIcon = KUIBase.FindUITextureInAllChilds(transNPCInfoBar, "NPCIcon");
		if (pNPCIcon == null)
		{
			return;
		}
		
		KUILabel pNPCName = KUIBase.FindUILabelInAllChilds(transNPCInfoBar, "NPCName");
		if (pNPCName == null)
		{
			return;
		}
		
		KUILabel pKillAmount = KUIBase.FindUILabelInAllChilds(transNPCInfoBar, "KillAmount");
		if (pKillAmount == null)
		{
			return;
		}
		
		// Fonts are applied before the icon load. If the icon fails to load, the method logs and
		// returns, so that bar keeps its template name and kill text.
		_UseCurrentLanguage( pNPCName );
		_UseCurrentLanguage( pKillAmount );
		
		Texture2D tempTexture2D = (Texture2D)Resources.Load("ScoreNPC/" + npcTextureName);
		if (tempTexture2D == null)
		{
			Debug.Log("Load error:" + npcTextureName);
			return;
		}

		pNPCIcon.m_Texture = tempTexture2D;
		pNPCName.m_strCaption = strNPCName;
		pKillAmount.m_strCaption = "Kills:" + killAmount;
	}
	
	/// <summary>
	/// Chooses the NPC table by language in the same way as _GetCurUIContentTable.
	/// </summary>
	private ScoreNPCTable _GetCurScoreNPCTable()
	{
		string curLanguage = MutiLanguage.GetCurLanguage();
		
		if (curLanguage == "TW")
		{
			return CommonData.m_pScoreNPCTableTW;	
		}
		else
		{
			return CommonData.m_pScoreNPCTable;	
		}
	}
	
	/// <summary>
	/// Pushes each kill row into the bar with the same index. This needs _ReflushNPCInfoBarList to
	/// have created the bars already.
	/// </summary>
	private void _MonsterClearInfoListToUI()
	{
		for (int i = 0;i < m_MonsterClearInfoList.Count; ++i)
		{
			string npcIconName = string.Empty;
			string npcName = string.Empty;
			
			// A monster id missing from the NPC table leaves the icon name and the name empty. The
			// bar is still attempted with those empty strings.
			if (_GetCurScoreNPCTable().m_mapEntry.ContainsKey( m_MonsterClearInfoList[i].m_iMonsterID ))
			{
				npcIconName = _GetCurScoreNPCTable().m_mapEntry[m_MonsterClearInfoList[i].m_iMonsterID].m_strNPCIconName;
				npcName = _GetCurScoreNPCTable().m_mapEntry[m_MonsterClearInfoList[i].m_iMonsterID].m_strNPCName;
			}
			
			_SetUpNPCInfoBar( i, npcIconName, npcName, m_MonsterClearInfoList[i].m_iClearAmount);
		}
	}

	/// <summary>
	/// Moves the score panel's highlight to the drag point's current index: y equals texture height
	/// times index, so index 2 with height 30 gives 60.
	/// </summary>
	public void ReflushScoreBoundBar()
	{
		Transform transDragPoint = KUIBase.FindAllChilds( base.transform, "ScoreDragPoint" );
		if (transDragPoint == null)
		{
			return;
		}
		
		Transform transBoundBar = KUIBase.FindAllChilds( base.transform, "ScoreBoundBar" );
		if (transBoundBar == null)
		{
			return;
		}
		
		KUIDragPoint pDragPoint = transDragPoint.gameObject.GetComponent< KUIDragPoint >(); 
		if (pDragPoint == null)
		{
			return;
		}
		
		KUITexture pLightTexture = KUIBase.FindUITextureInAllChilds( transBoundBar, "ScoreBoundBarLightTexture" );
		if (pLightTexture == null)
		{
			return;
		}
		
		pLightTexture.m_Rect.y = pLightTexture.m_Rect.height * pDragPoint.CurMoveHIndex;
	}
	
	/// <summary>
	/// Draws the NPC list's position indicator from at most 10 segment textures. With more rows
	/// than that, the current index is scaled down to fit the 10 segments.
	/// </summary>
	public void ReflushNPCInfoBoundBar()
	{
		Transform transDragPoint = KUIBase.FindAllChilds( base.transform, "NPCInfoDragPoint" );
		if (transDragPoint == null)
		{
			return;
		}
		
		Transform transBoundBar = KUIBase.FindAllChilds( base.transform, "NPCInfoBoundBar" );
		if (transBoundBar == null)
		{
			return;
		}
		
		KUIDragPoint pDragPoint = transDragPoint.gameObject.GetComponent< KUIDragPoint >(); 
		if (pDragPoint == null)
		{
			return;
		}
		
		// Segment count is the number of positions capped at 10. A single position gives 0
		// segments, so nothing is drawn when there is nothing to scroll.
		int maxAmount = pDragPoint.m_iDragHMaxMoveIndex + 1;
		
		if (maxAmount > 10)
		{
			maxAmount = 10;
		}
			
		if (maxAmount == 1)
		{
			maxAmount = 0;
		}
		
		for (int i = 0; i < maxAmount; ++i)
		{
			KUITexture pTexture = KUIBase.FindUITextureInAllChilds( transBoundBar, "NPCInfoBoundBarTexture" + i);
			if (pTexture != null)
			{
				pTexture.m_bVisible = true;
			}
		}
		
		// Segments from maxAmount to 9 are hidden, so a shrinking list never leaves stale segments
		// visible.
		for (int i = maxAmount;i < 10; ++i)
		{
			KUITexture pTexture = KUIBase.FindUITextureInAllChilds( transBoundBar, "NPCInfoBoundBarTexture" + i);
			if (pTexture != null)
			{
				pTexture.m_bVisible = false;
			}
		}
		
		KUITexture pLightTexture = KUIBase.FindUITextureInAllChilds( transBoundBar, "NPCInfoBoundBarLightTexture");
		if (pLightTexture == null)
		{
			return;
		}

		if (maxAmount == 0)
		{
			pLightTexture.m_bVisible = false;
			return;
		}
		else
		{
			int posIndex = 0;
			
			// Up to 10 positions map one to one onto segments. Beyond that the index is scaled by
			// 10 over the position count. Example: max index 24 gives 25 positions and a factor of
			// 0.4, so index 13 becomes (int)5.2, which is 5.
			if (pDragPoint.m_iDragHMaxMoveIndex < 10)
			{
				posIndex = pDragPoint.CurMoveHIndex;
			}
			else
			{
				float percent = 10.0f / (pDragPoint.m_iDragHMaxMoveIndex + 1);
				posIndex = (int)(pDragPoint.CurMoveHIndex * percent);
			}
			pLightTexture.m_Rect.y = pLightTexture.m_Rect.height * posIndex;
			pLightTexture.m_bVisible = true;
		}
	}
	
	// Use this for initialization
	void Start()
	{
		GameObject objFR = GameObject.Find("FightingRecord");
		
		// When no FightingRecord exists in the scene, one is created from the prefab and given the
		// same name.
		if (!objFR)
		{
			GameObject tempObject = (GameObject)Resources.Load("ScenePageData/FightingHUD/FightingRecord");
			
			if (tempObject)
			{
				objFR = (GameObject)Instantiate(tempObject);
				objFR.name = "FightingRecord";
			}
		}
		
		pFightingRecord = objFR.GetComponent< FightingRecord >();

		Transform transTemp = null;
		
		transTemp = KUIBase.FindAllChilds(base.transform, "NPCInfoDragPoint");
		if (transTemp != null)
		{
			KUIDragPoint pDragPoint = transTemp.GetComponent< KUIDragPoint >();
			if (pDragPoint != null)
			{
				// Both drag points get handlers that refresh their alert icons and bound bar when
				// a drag ends.
				pDragPoint.OnDraging = new KUIDragPoint.DragingEvent(OnNpcInfoDraging);
				pDragPoint.OnDragEnd = new KUIDragPoint.DragEndEvent(OnNpcInfoDragEnd);
			}
		}
		
		transTemp = KUIBase.FindAllChilds(base.transform, "ScoreDragPoint");
		if (transTemp != null)
		{
			KUIDragPoint pDragPoint = transTemp.GetComponent< KUIDragPoint >();
			if (pDragPoint != null)
			{
				pDragPoint.OnDraging = new KUIDragPoint.DragingEvent(OnScoreDraging);
				pDragPoint.OnDragEnd = new KUIDragPoint.DragEndEvent(OnScoreDragEnd);
			}
		}

		transTemp = KUIBase.FindAllChilds(base.transform, "ReturnSceneBtn");
		if (transTemp != null)
		{
			KUITextureButton pTemp1 = transTemp.GetComponent< KUITextureButton >();
			pTemp1.OnClick = new KUITextureButton.ClickEvent(OnReturnSceneBtnClick);
		}
		
		// Player data is loaded here, before the HUD receives this player below.
		m_PC.LoadData();



		transTemp = KUIBase.FindAllChilds(base.transform, "PlayerHUDWrap");
		
		GameObject pPlayerHUD = GameObject.Find("PlayerHUD");
		
		if (transTemp != null && pPlayerHUD != null)
		{
			MPlayerHUD pTempPlayerHUD = pPlayerHUD.GetComponent< MPlayerHUD >();
			pTempPlayerHUD.SetPlayer(m_PC);
			// A record flagged bComeBack sends the HUD's back action to MainPage instead of its
			// default scene.
			if (pFightingRecord.bComeBack)
			{
				pTempPlayerHUD.BackScene = "MainPage";
			}
			
			KUIWrap pTemp1 = transTemp.gameObject.GetComponent< KUIWrap >();
			if (pTemp1 != null && pTempPlayerHUD != null)
			{
				// The wrap draws the player HUD through its GUIDraw callback.
				pTemp1.m_delDraw = new KUIWrap.UIWrapFunction(pTempPlayerHUD.GUIDraw);
			}
		}
		
		transTemp = KUIBase.FindAllChilds(base.transform, "ScoreAlert");
		if (transTemp != null)
		{
			KUITextureButton pTemp1 = null;
			Transform transTemp1 = KUIBase.FindAllChilds(transTemp, "AlertIconUp");
			
			if (transTemp1 != null)
			{
				pTemp1 = transTemp1.GetComponent< KUITextureButton >();
				if (pTemp1 != null)
				{
					pTemp1.OnClick = new KUITextureButton.ClickEvent(OnScoreAlertUpClick);
				}
			}
			Transform transTemp2 = KUIBase.FindAllChilds(transTemp, "AlertIconDown");
			if (transTemp2 != null)
			{
				pTemp1 = transTemp2.GetComponent< KUITextureButton >();
				if (pTemp1 != null)
				{
					pTemp1.OnClick = new KUITextureButton.ClickEvent(OnScoreAlertDownClick);
				}
			}
		}
		
		transTemp = KUIBase.FindAllChilds(base.transform, "NPCInfoAlert");
		if (transTemp != null)
		{
			KUITextureButton pTemp1 = null;
			Transform transTemp1 = KUIBase.FindAllChilds(transTemp, "AlertIconUp");
			
			if (transTemp1 != null)
			{
				pTemp1 = transTemp1.GetComponent< KUITextureButton >();
				if (pTemp1 != null)
				{
					pTemp1.OnClick = new KUITextureButton.ClickEvent(OnNPCInfoAlertUpClick);
				}
			}
			Transform transTemp2 = KUIBase.FindAllChilds(transTemp, "AlertIconDown");
			if (transTemp2 != null)
			{
				pTemp1 = transTemp2.GetComponent< KUITextureButton >();
				if (pTemp1 != null)
				{
					pTemp1.OnClick = new KUITextureButton.ClickEvent(OnNPCInfoAlertDownClick);
				}
			}
		}
		
		// The order matters. The kill list must exist before the bars are cloned from its count.
		// The drag ranges must be set before the arrows and bound bars are refreshed. The bars
		// must exist before they are filled.
		_ProcessPlayerPrefs();
		
		int maxNum = m_MonsterClearInfoList.Count;
		
		_ReflushNPCInfoBarList(maxNum);
		
		ReflushScoreAlert(0.0f);
		ReflushScoreBoundBar();
		
		ReflushNPCInfoAlert(0.0f);
		ReflushNPCInfoBoundBar();
		
		_MonsterClearInfoListToUI();
		
		
		CUIPrompt.Popup(8);

		// Entry 3002 is a gold message template. Its first "%d" is replaced with the gold earned,
		// and the 2 skips those two characters. Example: "Got %d gold" with 150 gives "Got 150
		// gold". Placeholder at 0: "%d gold" gives "150 gold".
		string goldTemplate = _GetCurUIContentTable().m_mapEntry[3002].m_Text;
		int placeholderIndex = goldTemplate.IndexOf("%d");
		int goldAmount = pFightingRecord.iGold;
		// No popup when the template has no "%d" or no gold was earned.
		if ((placeholderIndex >= 0) && (goldAmount != 0))
		{
			string goldMessage = string.Empty;
			if (placeholderIndex == 0)
			{
				goldMessage = goldAmount + goldTemplate.Substring(placeholderIndex + 2);
			}
			else
			{
				goldMessage = goldTemplate.Substring(0, placeholderIndex) + goldAmount + goldTemplate.Substring(placeholderIndex + 2);
			}
			CUIPrompt.Popup(goldMessage);
		}

		// The record object is destroyed only after every read of pFightingRecord above. Any later
		// Start will find none and load a fresh one from the prefab.
		if (objFR)
		{
			Destroy(objFR);
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		
	}
	
	/// <summary>
	/// Applies the custom skin only when one is assigned, and otherwise leaves GUI.skin as it is.
	/// </summary>
	private void _ProcessGUISkin()
	{
		if (m_Skin)
		{
			GUI.skin = m_Skin;
		}
	}
	
	/// <summary>
	/// On each GUI event, applies the skin and then lets KUIBase process this page's UI hierarchy.
	/// </summary>
	void OnGUI()
	{
		_ProcessGUISkin();
		
		KUIBase.ExplorUpdateUI(base.transform);
	}
}
