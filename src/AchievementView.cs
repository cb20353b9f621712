/*
 * Runs the achievement page. It fills a one-column scrolling list from the shared achievement
 * table and switches that list between all, finished and unfinished entries by toolbar tab. The
 * picked entry is mirrored into a UIAchevementInfo panel. Start must run first, since it loads the
 * table and a fresh CMainPlayer that later calls read and pay into. Update rebuilds
 * m_listCurShowAchievement from the selected tab every frame, and the scroll menu calls
 * OnLeftScrollMenuGUI for each row, indexing that same list. A claim-all button pays every
 * finished, unclaimed reward at once and lists the payouts in popups of six lines each.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AchievementView : MonoBehaviour
{
	public GUISkin m_Skin;
	private AchievementPushToast achievementPushToast;
	public Vector2 m_vBackground = new Vector2(0f, 0f);
	public Texture m_tBackground;
	private CUIScrollMenu m_ListScrollMenu;
	public Rect m_rLeftRect = new Rect(0f, 0f, 0f, 0f);
	public Rect m_rGridRect = new Rect(0f, 0f, 438f, 143f);
	public Rect m_rLabelRect = new Rect(150f, 10f, 438f, 143f);
	public Rect m_rIconRect = new Rect(18f, 18f, 120f, 120f);
	public Rect m_rIconMaskRect = new Rect(18f, 18f, 120f, 120f);
	public Rect m_rReceivedRect = new Rect(18f, 18f, 120f, 120f);
	public Texture m_AlertTexture;
	public Rect m_rAlertRect = new Rect(10f, 160f, 438f, 0f);
	public Rect m_rRateRect = new Rect(0f, 0f, 100, 100f);
	public Rect m_rPercentRect = new Rect(18f, 18f, 120f, 120f);
	public Vector2 m_vTitle = new Vector2(0f, 0f);
	public Texture m_tTitle;
	public Rect m_rTitleRect = new Rect(18f, 18f, 120f, 120f);
	public Vector2 m_vToolBarBackground = new Vector2(0f, 0f);
	public Texture m_tToolBarBackground;
	public Rect m_rToolbar = new Rect(10f, 160f, 438f, 0f);
	public Rect m_rUpRect = new Rect(10f, 160f, 438f, 0f);
	public Rect m_rDownRect = new Rect(10f, 160f, 438f, 0f);
	public Texture m_UpTexture, m_DownTexture;
	public Vector2 m_vButtom = new Vector2(0f, 0f);
	public Texture m_tButtom;
	/// <summary>
	/// Position of the claim-all button; on 960x640 Start moves it up by 30, so y goes from 686 to
	/// 656.
	/// </summary>
	private Rect m_rReceiveAll = new Rect(230f, 686f, 165f, 37f);
	/// <summary>
	/// Set in Start only when some finished achievement is still unclaimed, and cleared when the
	/// button is pressed, so _ReceiveAll runs at most once per page load.
	/// </summary>
	private bool m_bShowReceiveAll = false;
	/// <summary>
	/// Tab index seen on the previous frame; Update compares it with the toolbar to detect a tab
	/// change. It starts at 0, the all tab that Start fills the list with.
	/// </summary>
	public int m_iSelect = 0;

	private AchievementTable m_AchievementTable;
	private KUIToolBar m_ToolBar;
	private ScrollPoints m_pScrollPoints;
	private UIAchevementInfo m_AchevementInfo;
	/// <summary>
	/// Finished entries as read from player prefs by UpdateFinishedAchievement; the finished tab
	/// copies this list.
	/// </summary>
	private List<AchievementTableEntry> m_listFinishAchievement = new List<AchievementTableEntry>();
	/// <summary>
	/// Rows currently on screen. Scroll row j and the info panel both index this list, so its count
	/// must match m_ListScrollMenu.m_iRowCount.
	/// </summary>
	private List<AchievementTableEntry> m_listCurShowAchievement = new List<AchievementTableEntry>();
	public Rect m_rInfoRect = new Rect(550f, 235f, 440f, 370f);
	private CMainPlayer m_PC = null;

	/// <summary>
	/// Claim-all payout lines in HTML, keyed 1, 2, 3 and so on in the order they were added.
	/// </summary>
	private Dictionary<int, string> m_mapContent = new Dictionary<int, string>();
	/// <summary>
	/// First key of the next popup page; it starts at 1 because the first key added is Count + 1 =
	/// 1.
	/// </summary>
	private int m_iContentIndex = 1;
	/// <summary>
	/// Number of payout lines shown in one popup.
	/// </summary>
	private int m_iContentCount = 6;

	void Awake()
	{
	}

	// Use this for initialization
	void Start ()
	{
		// Waits until CommonData reports it is ready, because the achievement table is read from
		// it on the next line.
		while (!CommonData.ReadyToUse)
		{
		}
		m_AchievementTable = CommonData.m_pAchievementTable;

		CUICommon.Scale(GameObject.Find("Background").guiTexture);

		GameObject gear = GameObject.Find("Gear");
		if (gear)
		{
			CUICommon.Scale(gear.guiTexture);
			if (CUICommon.Is960x640)
			{
				// On 960x640 the gear's inset x is set to -544 while its y, width and height are
				// kept.
				gear.guiTexture.pixelInset = new Rect(-544, gear.guiTexture.pixelInset.y, gear.guiTexture.pixelInset.width, gear.guiTexture.pixelInset.height);
			}
		}

		CUICommon.AutoReplaceAllFontsAndTextures(this, "ScenePageData/AchievementViewPage/ENG/");


		// load playerdata
		GameObject obj = new GameObject("MainPlayer");
		// The player is created and loaded before UpdateFinishedAchievement, which uses it to
		// check and save the achievement amount.
		m_PC = obj.AddComponent<CMainPlayer>();
		m_PC.LoadData();
		GameObject.Find("PlayerHUD").GetComponent<MPlayerHUD>().SetPlayer(m_PC);
		
		UpdateFinishedAchievement();

		// List
		m_ListScrollMenu = (CUIScrollMenu)GameObject.Find("LeftScrollMenu").GetComponent("CUIScrollMenu");
		// One column, with one row per shown entry; each cell is drawn by OnLeftScrollMenuGUI.
		m_ListScrollMenu.m_fnOnGUI = OnLeftScrollMenuGUI;
		m_ListScrollMenu.bAlwaysDraggableY = true;
		m_ListScrollMenu.m_rFrameRect = m_rLeftRect;
		m_ListScrollMenu.m_fGridWidth = m_rGridRect.width;
		m_ListScrollMenu.m_fGridHeight = m_rGridRect.height;
		// The list is filled before m_iRowCount is set and Initialize runs, so the menu starts
		// with the all tab's row count.
		_SetAllAchievement();
		m_ListScrollMenu.m_iColCount = 1;
		m_ListScrollMenu.m_iRowCount = m_listCurShowAchievement.Count;
		m_ListScrollMenu.Initialize();

		m_ToolBar = GetComponent<KUIToolBar>();
		if (m_ToolBar)
		{
			m_ToolBar.Skin = m_Skin;
			m_ToolBar.m_Rect = m_rToolbar;
			
			// Tabs are added in the order that the Update switch maps to indices 0, 1 and 2: all,
			// finished and not finished.
			m_ToolBar.Add(new Rect(65f, 2f, 102f, 35f), CommonData.UIContent(15006), "All");
			m_ToolBar.Add(new Rect(175f, 2f, 102f, 35f), CommonData.UIContent(15007), "All");
			m_ToolBar.Add(new Rect(285f, 2f, 102f, 35f), CommonData.UIContent(15008), "All");

			
		}
		
		m_AchevementInfo = GetComponent<UIAchevementInfo>();
		if (m_AchevementInfo)
		{
			m_AchevementInfo.Skin = m_Skin;
			// Right-aligns the panel: with width 440, x becomes CUICommon.width - 440. On 960x640
			// it is fixed at 542 instead.
			m_rInfoRect.x = CUICommon.width - m_rInfoRect.width;
			if (CUICommon.Is960x640)
			{
				m_rInfoRect.x = 542;
			}
			m_AchevementInfo.m_Rect = m_rInfoRect;
			m_AchevementInfo.MainPlayer = m_PC;
			// The first row is shown at start; an empty list leaves the panel without an
			// achievement, so it draws nothing.
			if (m_listCurShowAchievement.Count > 0)
			{
				m_AchevementInfo.SetAchievement(m_listCurShowAchievement[0], _IsAchievementComplete(m_listCurShowAchievement[0].m_iID));
			}
		}

		m_pScrollPoints = GetComponent<ScrollPoints>();

		GameObject tmpObj = GameObject.Find("AchievementPushToast");
		if (tmpObj != null)
			achievementPushToast = tmpObj.GetComponent<AchievementPushToast>();

		if (achievementPushToast != null)
		{
			achievementPushToast.SetPlayer(m_PC);
		}

		if (CommonData.m_pAchievementTable.IsAnyAchievementNotReceived())
		{
			m_bShowReceiveAll = true;
		}

		if (CUICommon.Is960x640)
		{
			m_rReceiveAll.y -= 30;
		}

		ITapjoyAD.HideAD();
	
	}

	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}
	
	// Update is called once per frame
	void Update () {
		if (m_ToolBar)
		{
			// The tabs are locked while the list reports a drag.
			m_ToolBar.Lock = m_ListScrollMenu.bDragged;
			// The shown list is rebuilt every frame, so progress changes appear without a tab
			// change.
			switch(m_ToolBar.Select)
			{
				case 0:
					_SetAllAchievement();
					break;
				case 1:
					_SetFinishedAchievement();
					break;
				case 2:
					_SetNotFinishedAchievement();
					break;
				default:
					break;
			}
			// On a tab change, the finished list is refreshed and the first row is shown in the
			// panel. The menu is then resized to the new count, reinitialized and sent back to row
			// 0.
			if (m_iSelect != m_ToolBar.Select)
			{
				UpdateFinishedAchievement();
				if (m_listCurShowAchievement.Count > 0)
				{
					m_AchevementInfo.SetAchievement(m_listCurShowAchievement[0], _IsAchievementComplete(m_listCurShowAchievement[0].m_iID));
				}
				
				m_ListScrollMenu.m_iRowCount = m_listCurShowAchievement.Count;
				m_ListScrollMenu.Initialize();
				m_ListScrollMenu.GotoRow(0, 50000);

			}
			m_iSelect = m_ToolBar.Select;
		}

		// The scroll dots get the shown count for both totals plus the menu's current row.
		_UpdateScrollPoint(m_ListScrollMenu.iRowIdx);
	}

	private void _UpdateScrollPoint(int iIdx)
	{
		int iAll = m_listCurShowAchievement.Count;
		m_pScrollPoints.Reset(iAll, iAll, iIdx);
	}

	private void _SetAllAchievement()
	{
		m_listCurShowAchievement.Clear();
		foreach(KeyValuePair<int, AchievementTableEntry> p in m_AchievementTable.m_mapEntry)
		{
			m_listCurShowAchievement.Add(p.Value);
		}
	}

	private void _SetFinishedAchievement()
	{
		m_listCurShowAchievement.Clear();
		foreach(AchievementTableEntry p in m_listFinishAchievement)
		{
			m_listCurShowAchievement.Add(p);
		}	
	}

	private void UpdateFinishedAchievement()
	{
		// The count of this first load is passed to CheckAchievementAmount; the list is read again
		// after the check and the percent save have run.
		AchievementCheck.LoadAchievementFromPlayerPrefs (m_listFinishAchievement, null);
		if (m_PC)
		{
			m_PC.m_AchievementCheck.CheckAchievementAmount(m_listFinishAchievement.Count);
			m_PC.m_AchievementCheck.SaveAchievementPercent();
		}
		AchievementCheck.LoadAchievementFromPlayerPrefs (m_listFinishAchievement, null);


	}

	
	private void _SetNotFinishedAchievement()
	{
		List<AchievementDataForSort> listTempForSort = new List<AchievementDataForSort>();
		
		m_listCurShowAchievement.Clear();
		// 加入
		foreach(AchievementTableEntry p in m_AchievementTable.m_mapEntry.Values)
		{
			// Unfinished entries are wrapped together with their progress so they can be sorted by
			// it.
			if (!_IsAchievementComplete(p.m_iID))
			{
				AchievementDataForSort pNew = new AchievementDataForSort();
				pNew.m_pAchievementData = p;
				// CompareTo orders by this stored rate, highest first, e.g. 80, 45, 0.
				pNew.m_iAchievementRate = _GetAchievementRate(p.m_iID);
				listTempForSort.Add(pNew);
			}
		}
		// 排序
		listTempForSort.Sort();
		
		// 加入
		foreach(AchievementDataForSort p in listTempForSort)
		{
			m_listCurShowAchievement.Add(p.m_pAchievementData);
		}

		listTempForSort.Clear();
		listTempForSort = null;
	}

	private bool _IsAchievementComplete(int iID)
	{
		return CommonData.m_pAchievementTable.IsAchievementFinished(iID);
	}

	private bool _IsAchievementReceive(int iID)
	{
		return CommonData.m_pAchievementTable.IsAchievementReceived(iID);
	}

	private void _AchievementReceived(int iID)
	{
		// The claimed flag lives under "AchievementReceived" plus the id, e.g. id 12 gives
		// "AchievementReceived12" set to 1.
		string strKey = "AchievementReceived" + iID;
		MPlayerPrefab.SetInt(strKey, 1);
	}

	private int _GetAchievementRate(int iID)
	{
		// Progress percent is stored under "Achievement" plus the id. A missing key reads as 0,
		// and a negative stored value is also returned as 0.
		string strKey = "Achievement" + iID;
		int iValue = MPlayerPrefab.GetInt(strKey, 0);
		
		if (iValue >= 0)
		{
			return iValue;
		}
		return 0;
	}

	private void _ReceiveAll()
	{
		// Totals are summed across all claimed entries and paid once each after the loop.
		int iReMorney = 0;
		int iDiamond = 0;
		int iFriendPoint = 0;
		Dictionary<int, int> mapItem = new Dictionary<int, int>();
		List<int> listSuitItem = new List<int>();

		foreach(AchievementTableEntry p in m_AchievementTable.m_mapEntry.Values)
		{
			// Each finished and unclaimed entry is marked claimed before its reward is tallied.
			if (_IsAchievementComplete(p.m_iID) && !_IsAchievementReceive(p.m_iID))
			{
				_AchievementReceived(p.m_iID);

				// Type 1 adds to money, 3 to diamonds and 2 to friend points; type 8 treats
				// m_iRewardValue as a suit id and skips ids missing from the suit table.
				if (p.m_iRewardType == 1)
				{
					iReMorney += p.m_iRewardValue; 
				}
				else if (p.m_iRewardType == 3)
				{
					iDiamond += p.m_iRewardValue;
				}
				else if (p.m_iRewardType == 2)
				{
					iFriendPoint += p.m_iRewardValue;
				}
				else if (p.m_iRewardType == 8)
				{
					if (CommonData.m_pItemSuitTable.m_mapEntry.ContainsKey(p.m_iRewardValue))
					{
						ItemSuitTableEntry entry = CommonData.m_pItemSuitTable.m_mapEntry[p.m_iRewardValue];
						listSuitItem.Add(entry.m_iID);
					}
				}
				else if (p.m_iRewardType >= 9)
				{
					// For types 9 and up, the reward type itself is the item id and m_iRewardValue
					// is the count; items of type 6 give nothing.
					if (CommonData.m_pItemTable.m_mapEntry.ContainsKey(p.m_iRewardType))
					{
						ItemTableEntry entry = CommonData.m_pItemTable.m_mapEntry[p.m_iRewardType];

						// 消耗品
						if(entry.m_iType != 6) 
						{
							
							// 是否已经获得本物品
							if(entry.m_iType != 5)
							{
								// An item the player already owns, other than type 5, is paid out
								// as its store m_fReCost in money instead, and so is a second copy
								// in the same claim. Example: an owned item with m_fReCost 250.0
								// adds 250 to the money total.
								if (m_PC.m_pItemBag.HaveItem(entry.m_iID) || mapItem.ContainsKey(p.m_iRewardType))
								{
									// 已经获得，换钱
									int iNewMoney = (int)CommonData.m_pStoreTable.GetStoreTableEntry (p.m_iRewardType).m_fReCost;
									// The cast truncates, so a re-cost of 99.9 adds 99.
									iReMorney += iNewMoney;
								}
								else 
								{
									// The first copy of an unowned item is kept with its count and
									// granted after the loop.
									mapItem.Add(p.m_iRewardType, p.m_iRewardValue);
								}
							}
							else
							{
								// Counts from claimed achievements that reward the same item
								// id are added together under that id.
								if (mapItem.ContainsKey(p.m_iRewardType))
									mapItem[p.m_iRewardType] += p.m_iRewardValue;
								else
									mapItem.Add(p.m_iRewardType, p.m_iRewardValue);
							}


						}
					}
				}
			}
		}
		
		// Only non-zero totals are paid, each followed by a save and one popup line. The order
		// money, friend points, diamonds, items, suits fixes the popup order.
		if (iReMorney != 0)
		{
			m_PC.AddGameMoney(iReMorney);
			m_PC.SaveExpMoneyData();
			m_mapContent.Add(m_mapContent.Count + 1, "<img width='40' height='40' align='middle' src='Icon/Resources/A0008' /> <space/> " + CommonData.UIContent(1104) + " " + iReMorney + " <br/>");
		}
		if (iFriendPoint != 0)
		{
			m_PC.AddFriendPoint(iFriendPoint);
			m_PC.SaveExpMoneyData();
			m_mapContent.Add(m_mapContent.Count + 1, "<img width='40' height='40' align='middle' src='Icon/Resources/A0015' /> <space/> " + CommonData.UIContent(1107) + " " + iFriendPoint + " <br/>");
		}
		if (iDiamond != 0)
		{
			m_PC.AddDiamond(iDiamond);
			m_PC.SaveExpMoneyData();
			m_mapContent.Add(m_mapContent.Count + 1, "<img width='40' height='40' align='middle' src='Icon/Resources/A0004' /> <space/> " + CommonData.UIContent(1106) + " " + iDiamond + " <br/>");
		}
		foreach(KeyValuePair<int, int> p in mapItem)
		{
			if (CommonData.m_pItemTable.m_mapEntry.ContainsKey(p.Key))
			{
				ItemTableEntry entry = CommonData.m_pItemTable.m_mapEntry[p.Key];
				// 消耗品
				if(entry.m_iType != 6)
				{
					string strName = string.Empty;
					if (CommonData.m_pItemNameTable.m_mapEntry.ContainsKey(entry.m_iNameID))
					{
						strName = CommonData.m_pItemNameTable.m_mapEntry[entry.m_iNameID].m_sName;
					}

					// An item line is added only when AddItemAndCheckAchievement returns true.
					if (m_PC.AddItemAndCheckAchievement(entry.m_iID, p.Value))
					{
						m_mapContent.Add(m_mapContent.Count + 1, "<img width='40' height='40' align='middle' src='Icon/Resources/" + entry.m_sIcon + "' /> <space/> " + strName + " : " + p.Value + " <br/>");
					}
				}
			}
		}
		foreach(int iItemSuitID in listSuitItem)
		{
			if (CommonData.m_pItemSuitTable.m_mapEntry.ContainsKey(iItemSuitID))
			{
				ItemSuitTableEntry entry = CommonData.m_pItemSuitTable.m_mapEntry[iItemSuitID];
				// Each suit is granted through AddReward with type 8, and its popup line always
				// shows a count of 1.
				m_PC.AddReward(8, entry.m_iID);
				m_mapContent.Add(m_mapContent.Count + 1, "<img width='40' height='40' align='middle' src='AchievementIcon/" + entry.m_sIcon + "' /> <space/> " + CommonData.ItemSuitName(iItemSuitID) + " : 1 <br/>");
			}
		}

		// Starts the paged popups from m_iContentIndex.
		ShowReceiveAll();
	}

	void ShowReceiveAll()
	{
		string content = CUIPrompt.GetHTML(4100).Replace("%TITLE", "<font face=\"1_ENG\" color=\"#FFFF00\"><uicontent id= '10107'/></font>");
		string c = string.Empty;

		foreach(KeyValuePair<int, string> p in m_mapContent)
		{
			// Takes keys in [index, index + 6). With 8 lines, the first popup shows keys 1 to 6,
			// the next shows 7 and 8, and a third call finds nothing.
			if (p.Key >= m_iContentIndex && p.Key < m_iContentIndex + m_iContentCount)
			{
				c += p.Value;
			}
		}
		m_iContentIndex += m_iContentCount;
		// An empty page ends the chain without a popup; otherwise the popup gets ShowReceiveAll as
		// its callback.
		if (c != string.Empty)
		{
			content = content.Replace("%CONTENT", c);
			CUIPrompt.Popup(content, ShowReceiveAll);
		}
	}

	/// <summary>
	/// Cell last clicked; it starts at 0, 0, the row that Start shows in the panel.
	/// </summary>
	int m_iSelectI = 0;
	int m_iSelectJ = 0;
	/// <summary>
	/// i is the column, always 0 with one column, and j is the row index into
	/// m_listCurShowAchievement.
	/// </summary>
	void OnLeftScrollMenuGUI(int i, int j)
	{
		// The selected cell is drawn as a highlight texture instead of a button, so clicking it
		// again does nothing.
		if (m_iSelectI == i && m_iSelectJ == j)
		{
			Texture t = (Texture2D)Resources.Load("ScenePageData/AchievementViewPage/ENG/" + "k2_07_p3_2", typeof(Texture2D));
			GUI.DrawTexture(m_rGridRect, t);

		}
		else
		{
			if (GUI.Button(m_rGridRect, string.Empty, "Achievement"))
			{
				m_iSelectI = i;
				m_iSelectJ = j;
				m_AchevementInfo.SetAchievement(m_listCurShowAchievement[j], _IsAchievementComplete(m_listCurShowAchievement[j].m_iID));
			}
		}

		Texture t2 = (Texture2D)Resources.Load("AchievementIcon/" + m_listCurShowAchievement[j].m_strIconName, typeof(Texture2D));
		CUICommon.DrawAchievementIcon(m_rIconRect, m_rIconMaskRect, t2);
		
		// The alert mark is shown on rows that are finished but not yet claimed.
		if (_IsAchievementComplete(m_listCurShowAchievement[j].m_iID) && !_IsAchievementReceive(m_listCurShowAchievement[j].m_iID))
		{
			GUI.DrawTexture(m_rAlertRect, m_AlertTexture);
		}


		CUICommon.DrawLabel(m_rLabelRect, m_listCurShowAchievement[j].m_strAchievementName, "AchievementText");
		
		// The text comes from _GetAchievementRate, where a negative value becomes 0, while the
		// color uses the raw stored value: green only at exactly 100.
		string strTemp = _GetAchievementRate(m_listCurShowAchievement[j].m_iID).ToString() + "%";
		GUIStyle rateStyle = m_Skin.FindStyle("RateText");
		// The skin's RateText style is shared by every row, so its color is set again before each
		// draw; without that style no rate is drawn.
		if (rateStyle != null)
		{
			string key = "Achievement" + m_listCurShowAchievement[j].m_iID;
			int rate = MPlayerPrefab.GetInt(key, 0);

			if (rate == 100)
				rateStyle.normal.textColor = Color.green;
			else
				rateStyle.normal.textColor = Color.red;
			
			CUICommon.DrawLabel(m_rRateRect, strTemp, rateStyle);
		}

	}

	// 成就页面input
	void OnGUI ()
	{
		if (m_Skin)
		{
			GUI.skin = m_Skin;
		}
		
		// The scaling matrix applies to every rect below, so they are laid out in the unscaled
		// coordinate space.
		GUI.matrix = CUICommon.GUIMatrix;

		CUICommon.DrawTexture(m_tBackground, m_vBackground);

		CUICommon.DrawTexture(m_tToolBarBackground, m_vToolBarBackground);

		if (GUI.Button(m_rUpRect, string.Empty, "UpButton"))
		{
			// Up and down move one row from the menu's current row index.
			m_ListScrollMenu.GotoRow(m_ListScrollMenu.iRowIdx - 1);

			PlaySound.PlayUIButtonSound();
		}
		if (GUI.Button(m_rDownRect, string.Empty, "DownButton"))
		{
			m_ListScrollMenu.GotoRow(m_ListScrollMenu.iRowIdx + 1);

			PlaySound.PlayUIButtonSound();
		}

		if (m_bShowReceiveAll)
		{
			if (GUI.Button(m_rReceiveAll, CommonData.UIContent(15009), "Received"))
			{
				// The flag is cleared before paying, so the button is gone from the next frame on.
				m_bShowReceiveAll = false;
				_ReceiveAll();

				PlaySound.PlayUIButtonSound();
			}
		}
		CUICommon.DrawTexture (m_tTitle, m_vTitle);
		CUICommon.DrawLabel(m_rTitleRect, CommonData.UIContent(15002), "TitleText");
		if (!m_bShowReceiveAll)
		{
			// The bottom texture takes the place of the claim-all button once it is hidden.
			CUICommon.DrawTexture(m_tButtom, m_vButtom);
		}

		if (achievementPushToast != null)
		{
			achievementPushToast.GUIDraw();
		}
		
	}

	/// <summary>
	/// Pairs an entry with its progress so List.Sort can order unfinished achievements.
	/// </summary>
	private class AchievementDataForSort: System.IComparable
	{
		public AchievementTableEntry m_pAchievementData;
		public int m_iAchievementRate;
		public AchievementDataForSort()
		{
		}
	
		/// <summary>
		/// Returns 1 when this rate is lower, so higher rates come first; equal rates give 0, and
		/// since List.Sort is not stable their order is not fixed.
		/// </summary>
		public int CompareTo(object obj)
		{
			AchievementDataForSort p = (AchievementDataForSort)obj;
			if (this.m_iAchievementRate < p.m_iAchievementRate) return 1;
			if (this.m_iAchievementRate > p.m_iAchievementRate) return -1;
			return 0;
		}
	}
}
