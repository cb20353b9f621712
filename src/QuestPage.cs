/*
 * Drives a quest screen built from KUI elements. On start it loads player data, wires drag and
 * button callbacks, and rebuilds a static list of at most six quests from saved quest IDs and data
 * tables. It then clones a template bar per quest into the scrolling list and fills the detail and
 * reward panels. The static UI callbacks find the live instance through the scene object "TheMain"
 * and call its refresh methods, so the scroll position, the up/down arrows and the position
 * indicator stay in step after each drag or arrow click. The shared static quest list feeds both
 * the list bars and the detail panel, so it must be rebuilt before the list is refreshed from it.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuestPage : MonoBehaviour
{
	public GUISkin m_Skin = null;
	/// <summary>
	/// Player component created in Awake on a new "MainPlayer" object; Start loads its data and
	/// _ReflushRewardInfo reads its completed-quest count, so it is only usable after Awake.
	/// </summary>
	private CMainPlayer m_PC = null;
	
	/// <summary>
	/// Shared by every instance and replaced by a new list on each _CreateQuestInfoList call; an
	/// entry's position is the quest index used by the bar names, the button name suffixes and
	/// SetUpQuestInfo.
	/// </summary>
	private static List<QuestInfo> m_QuestInfoList = new List<QuestInfo>();
	/// <summary>
	/// Each read rebuilds the static list from saved values and tables, so a list obtained earlier
	/// is no longer the one the page uses; the read yields null while CommonData is not ready.
	/// </summary>
	public static List<QuestInfo> lstQuestInfo
	{
		get
		{
			return _CreateQuestInfoList();
		}
	}
	
	/// <summary>
	/// Display data for one quest: name and text, up to two rewards as an ID plus an amount, and a
	/// completion percentage where 100 or more shows the completed texture instead of a number.
	/// _CreateQuestInfoList fills only the first reward and passes 0 for the second.
	/// </summary>
	public class QuestInfo
	{
		public string m_strName = null;
		public string m_strContent = null;
		public int m_iItemID1 = 0;
		public int m_iRewardValue1 = 0;
		public int m_iItemID2 = 0;
		public int m_iRewardValue2 = 0;
		public int m_iCompletedPersent = 0;
	}	
	
	//--------------------------------------------------------------
	// UI Interface
	//--------------------------------------------------------------	
	private static void OnQuestListButtonClick(KUITextureButton ui)
	{
		// _ReflushQuestList renames each bar's Bound button with "_" plus its index, so the last
		// segment after splitting on '_' is the quest index; "Bound_4" gives 4. Names without an
		// underscore are ignored, and int.Parse throws if the last segment is not a number.
		string[] strIndexSplits = ui.name.Split('_');
		if (strIndexSplits.Length < 2)
			return;
		
		// The handler is static, so the page is reached through the scene object "TheMain", which
		// must carry the QuestPage component.
		GameObject TheMain = GameObject.Find("TheMain");
		if (TheMain == null)
			return;
		
		QuestPage theScript = TheMain.GetComponent<QuestPage>();
		if (theScript == null)
			return;
		
		theScript.SetUpQuestInfo(int.Parse(strIndexSplits[strIndexSplits.Length - 1]));		
	}	
	
	private static void OnQuestListDragEnd(KUIDragPoint ui, KUIDragPoint.DragInfo dragInfo)
	{
		GameObject TheMain = GameObject.Find("TheMain");
		if (TheMain == null)
			return;
		
		QuestPage theScript = TheMain.GetComponent<QuestPage>();
		if (theScript == null)
			return;
		
		// After a drag ends, the arrows are re-evaluated with a zero offset, so they reflect the
		// drag point's current index, and the indicator light is moved to match.
		theScript.ReflushQuestListAlert(0);
		theScript.ReflushQuestListBoundBar();
	}
	
	private static void OnQuestListAlertUpClick(KUITextureButton ui)
	{
		GameObject TheMain = GameObject.Find("TheMain");
		if (TheMain == null)
			return;
		
		QuestPage theScript = TheMain.GetComponent<QuestPage>();
		if (theScript == null)
			return;
		
		Transform questListDragPoint = KUIBase.FindAllChilds(TheMain.transform,"QuestListDragPoint");
		if (questListDragPoint == null)
			return;
		
		KUIDragPoint questListDragPointContainer = questListDragPoint.gameObject.GetComponent<KUIDragPoint>();
		if (questListDragPointContainer == null)
			return;
		
		// Moves the list by the drag point's stored m_iPreDragHPixel; the down handler passes the
		// same value negated, so only the sign differs between the two arrows.
		float value = questListDragPointContainer.m_iPreDragHPixel;
		questListDragPointContainer.ManualHDrag(10, value);
					
		theScript.ReflushQuestListAlert(0);
		theScript.ReflushQuestListBoundBar();
	}
	
	private static void OnQuestListAlertDownClick(KUITextureButton ui)
	{
		GameObject TheMain = GameObject.Find("TheMain");
		if (TheMain == null)
			return;
		
		QuestPage theScript = TheMain.GetComponent<QuestPage>();
		if (theScript == null)
			return;
		
		Transform questListDragPoint = KUIBase.FindAllChilds(TheMain.transform,"QuestListDragPoint");
		if (questListDragPoint == null)
			return;
		
		KUIDragPoint questListDragPointContainer = questListDragPoint.gameObject.GetComponent<KUIDragPoint>();
		if (questListDragPointContainer == null)
			return;
		
		// Negated value moves the list the opposite way from the up arrow.
		float value = questListDragPointContainer.m_iPreDragHPixel * -1;
		questListDragPointContainer.ManualHDrag(10, value);
					
		theScript.ReflushQuestListAlert(0);
		theScript.ReflushQuestListBoundBar();
	}	
	//--------------------------------------------------------------

	private void _ClearQuestList()
	{
		// Empties the list so a rebuild starts clean: children of the drag point other than
		// "AFirstDraw" are destroyed, and AFirstDraw is kept but stripped of the chain clones
		// placed under it.
		GameObject barSrc = GameObject.Find("QuestListDragPoint");
		if (barSrc == null)
			return;
		
		for (int i = 0 ; i < barSrc.transform.childCount ; ++i)
		{
			Transform trans = barSrc.transform.GetChild(i);
			if (trans == null)
				continue;
			
			if (trans.gameObject.name != "AFirstDraw")
			{
				// Detaching first removes the child from the hierarchy at once, since Unity defers
				// the actual destruction until later in the frame.
				trans.parent = null;
				DestroyObject(trans.gameObject);
			}
			else
			{	
				while (trans.childCount != 0)
				{
					Transform secChildTrans = trans.GetChild(0);
					// The detach is what lowers childCount; without it GetChild(0) would keep
					// returning the same child and the while loop would not end.
					secChildTrans.parent = null;
					DestroyObject(secChildTrans.gameObject);
				}
			}
		}
	}
	
	/// <summary>
	/// Rebuilds the list with amount rows. It clears the old clones, then for each index clones
	/// TemplateQuestListBar under the drag point and TemplateQuestListChain under AFirstDraw,
	/// stacks both by bar height and sets the drag range. Nothing is created unless both templates
	/// are found.
	/// </summary>
	private void _ReflushQuestList(int amount)
	{
		_ClearQuestList();

		GameObject questListDragPoint = GameObject.Find("QuestListDragPoint");
		if (questListDragPoint == null)
			return;
		
		KUIDragPoint questListDragPointContainer = questListDragPoint.GetComponent<KUIDragPoint>();
		if (questListDragPointContainer == null)
			return;

		KUIBase firstDraw = KUIBase.FindUIBaseInAllChilds(questListDragPointContainer.transform, "AFirstDraw");
		if (firstDraw == null)
			return;
		
		GameObject questListTemplateBar = GameObject.Find("TemplateQuestListBar");
		GameObject barTemplateChain = GameObject.Find("TemplateQuestListChain");
		if (questListTemplateBar != null && barTemplateChain != null)
		{
			Transform nameLabel = KUIBase.FindAllChilds(questListTemplateBar.transform, "NameLabel");
			Transform completedPersentLabel = KUIBase.FindAllChilds(questListTemplateBar.transform, "CompletedPersentLabel");
			if (nameLabel != null && completedPersentLabel != null)
			{
				KUILabel nameLabelContainer = nameLabel.gameObject.GetComponent<KUILabel>();
				KUILabel completedPersentLabelContainer = completedPersentLabel.gameObject.GetComponent<KUILabel>();
				if (nameLabelContainer != null && completedPersentLabelContainer != null)
				{
					// Fonts are switched on the templates before cloning, so every clone inherits
					// the current language's font.
					_UseCurrentLanguage(nameLabelContainer);
					_UseCurrentLanguage(completedPersentLabelContainer);
				}
			}
			
			for (int i = 0 ; i < amount ; ++i)
			{
				Transform bar = Object.Instantiate(questListTemplateBar.transform) as Transform;
				bar.gameObject.name = "QuestListBar" + i;
				KUIBase barBaseContainer = bar.gameObject.GetComponent<KUIBase>();
				if (barBaseContainer != null)
				{
					bar.parent = questListDragPointContainer.gameObject.transform;
					barBaseContainer.m_Rect.x = 0f;
					// Rows are stacked by index: with a bar height of 40, bar 2 sits at y = 80.
					barBaseContainer.m_Rect.y = barBaseContainer.m_Rect.height * i;
					
					Transform boundBarBound = KUIBase.FindAllChilds(barBaseContainer.transform, "Bound");
					if (boundBarBound != null)
					{
						KUITextureButton boundBarBoundContainer = boundBarBound.gameObject.GetComponent<KUITextureButton>();
						// The "_" + index suffix added here is what OnQuestListButtonClick parses
						// back into the quest index.
						boundBarBoundContainer.name = boundBarBoundContainer.name + "_" + i;
						if (boundBarBoundContainer != null)
						{
							boundBarBoundContainer.OnClick = OnQuestListButtonClick;
						}
					}
				}
				
				Transform barChain = Object.Instantiate(barTemplateChain.transform) as Transform;
				barChain.gameObject.name = "QuestListChain" + i;
				KUIBase barChainBaseContainer = barChain.gameObject.GetComponent<KUIBase>();
				if (barChainBaseContainer != null)
				{
					barChain.parent = firstDraw.gameObject.transform;
					// The chain uses the bar's height for its y, so chain i lines up with bar i.
					barChainBaseContainer.m_Rect.y = barBaseContainer.m_Rect.height * i;
				}
			}
			// With fewer than three bars, automatic horizontal drag stepping is turned off. With
			// more, the drag index ranges from 0 to amount - 3 and is reset to 0; for example, 6
			// quests give indices 0 to 3.
			if (amount < 3)
			{
				questListDragPointContainer.m_bAutoHDragProcess = false;
			}
			else
			{
				questListDragPointContainer.m_bAutoHDragProcess = true;
				questListDragPointContainer.m_iDragHMaxMoveIndex = amount - 3;
				questListDragPointContainer.CurMoveHIndex = 0;
			}
		}
	}
	
	/// <summary>
	/// Shows the up arrow unless the list is at index 0 and the down arrow unless it is at the
	/// maximum index, using the index derived from dragValue. Both arrows are hidden when the drag
	/// point is invisible or its maximum index is below 1. If any lookup fails, nothing changes.
	/// </summary>
	public void ReflushQuestListAlert(float dragValue)
	{
		Transform questListAlert = KUIBase.FindAllChilds(transform, "QuestListAlert");
		if (questListAlert == null)
			return;
		
		Transform questListAlertUp = KUIBase.FindAllChilds(questListAlert, "AlertIconUp");
		if (questListAlertUp == null)
			return;
		
		KUIBase questListAlertUpBase = questListAlertUp.gameObject.GetComponent<KUIBase>();
		if (questListAlertUpBase == null)
			return;
		
		Transform questListAlertDown = KUIBase.FindAllChilds(questListAlert, "AlertIconDown");
		if (questListAlertDown == null)
			return;
		
		KUIBase questListAlertDownBase = questListAlertDown.gameObject.GetComponent<KUIBase>();
		if (questListAlertDownBase == null)
			return;

		Transform questListDragPoint = KUIBase.FindAllChilds(transform, "QuestListDragPoint");
		if (questListDragPoint == null)
			return;

		KUIDragPoint dragPoint = questListDragPoint.gameObject.GetComponent<KUIDragPoint>();
		if (dragPoint == null)
			return;

		if (dragPoint.m_bVisible == false || dragPoint.m_iDragHMaxMoveIndex < 1)
		{
			questListAlertUpBase.m_bVisible = false;
			questListAlertDownBase.m_bVisible = false;
		}
		else
		{
			int moveIndex = 0;
			// CalDragEndHValue writes into moveIndex the index it derives from dragValue. With a
			// maximum index of 3, index 0 hides the up arrow, index 3 hides the down arrow, and
			// index 1 or 2 shows both.
			dragPoint.CalDragEndHValue(dragValue, ref moveIndex);

			if (moveIndex == 0)
				questListAlertUpBase.m_bVisible = false;
			else
				questListAlertUpBase.m_bVisible = true;
			
			if (moveIndex == dragPoint.m_iDragHMaxMoveIndex)
				questListAlertDownBase.m_bVisible = false;
			else	
				questListAlertDownBase.m_bVisible = true;
		}
	}
	
	/// <summary>
	/// Drives a position indicator of up to ten textures named QuestListBoundBarTexture0 to
	/// QuestListBoundBarTexture9, one per reachable drag index, with a light texture placed on the
	/// slot for the current index.
	/// </summary>
	public void ReflushQuestListBoundBar()
	{
		Transform questListDragPoint = KUIBase.FindAllChilds(transform, "QuestListDragPoint");
		if (questListDragPoint == null)
			return;
		
		Transform questListBoundBar = KUIBase.FindAllChilds(transform, "QuestListBoundBar");
		if (questListBoundBar == null)
			return;
		
		KUIDragPoint questListDragPointContainer = questListDragPoint.gameObject.GetComponent<KUIDragPoint>();
		if (questListDragPointContainer == null)
			return;
		

		// The number of positions is the maximum index + 1, capped at ten; a single position gets
		// no indicator at all. A maximum index of 3 shows four slots, and a maximum index of 0
		// shows none.
		int curShowBarBountItemAmount = questListDragPointContainer.m_iDragHMaxMoveIndex + 1;
		if (curShowBarBountItemAmount > 10)
			curShowBarBountItemAmount = 10;
		if (curShowBarBountItemAmount == 1)
			curShowBarBountItemAmount = 0;
		
		for (int i = 0 ; i < curShowBarBountItemAmount ; ++i)
		{
			KUITexture boundBarTexture = KUIBase.FindUITextureInAllChilds(questListBoundBar, "QuestListBoundBarTexture" + i);
			if (boundBarTexture != null)
			{
				boundBarTexture.m_bVisible = true;
			}
		}
		
		// Slots past the count are hidden, so a shorter list after a rebuild leaves no stale slots
		// visible.
		for (int i = curShowBarBountItemAmount ; i < 10 ; ++i)
		{
			KUITexture boundBarTexture = KUIBase.FindUITextureInAllChilds(questListBoundBar, "QuestListBoundBarTexture" + i);
			if (boundBarTexture != null)
			{
				boundBarTexture.m_bVisible = false;
			}
		}
			
		KUITexture lightTexture = KUIBase.FindUITextureInAllChilds(questListBoundBar, "QuestListBoundBarLightTexture");
		if (lightTexture == null)
			return;
		
		if (curShowBarBountItemAmount == 0)
		{
			lightTexture.m_bVisible = false;
		}
		else
		{
			int lightSlot = 0;
			// Below ten, the slot is the current index itself; otherwise the index is scaled into
			// ten slots. With a maximum index of 14, param = 10/15, so index 14 maps to (int)9.33
			// = 9 and index 7 maps to (int)4.67 = 4.
			if (questListDragPointContainer.m_iDragHMaxMoveIndex < 10)
			{
				lightSlot = questListDragPointContainer.CurMoveHIndex;
			}
			else
			{
				float param = 10f / (questListDragPointContainer.m_iDragHMaxMoveIndex + 1);
				lightSlot = (int)(questListDragPointContainer.CurMoveHIndex * param);
			}
			// Slot n places the light at n times its own height.
			lightTexture.m_Rect.y = lightTexture.m_Rect.height * lightSlot;
			lightTexture.m_bVisible = true;
		}
	}
	
	/// <summary>
	/// Fills the bar named QuestListBar + index, so it must run after _ReflushQuestList has created
	/// that bar. A value of 100 or more swaps the percentage label for the completed texture; 45
	/// shows "45%".
	/// </summary>
	private void _SetUpQuestListBar(int index, string questName, int completePersent)
	{
		GameObject questListDragPoint = GameObject.Find("QuestListDragPoint");
		if (questListDragPoint == null)
			return;
	
		Transform bar = KUIBase.FindAllChilds(questListDragPoint.transform, "QuestListBar" + index);
		if (bar == null)
			return;
	
		KUILabel nameLabel = KUIBase.FindUILabelInAllChilds(bar, "NameLabel");
		KUILabel completedPersentLabel = KUIBase.FindUILabelInAllChilds(bar, "CompletedPersentLabel");
		KUITexture completedTexture  = KUIBase.FindUITextureInAllChilds(bar, "CompletedTexture");
		if (nameLabel == null || completedPersentLabel == null || completedTexture == null)
			return;
		
		nameLabel.m_strCaption = questName;
		if (completePersent >= 100)
		{
			completedPersentLabel.m_bVisible = false;
			completedTexture.m_bVisible = true;
		}
		else
		{
			completedPersentLabel.m_bVisible = true;
			completedTexture.m_bVisible = false;
			completedPersentLabel.m_strCaption = completePersent.ToString() + "%";
		}
	}

	/// <summary>
	/// Fills reward row "Bar" + index under RewardInfo. If no icon loads for itemID, the whole row
	/// is left unchanged, including its completed mark.
	/// </summary>
	private void _SetUpRewardInfoBar(int index, int itemID, int rewardValue, bool isCompleted)
	{
		GameObject rewardInfo = GameObject.Find("RewardInfo");
		if (rewardInfo == null)
			return;
		
		Transform bar = KUIBase.FindAllChilds(rewardInfo.transform, "Bar" + index);
		if (bar == null)
			return;
		
		KUILabel rewardValueLabel = KUIBase.FindUILabelInAllChilds(bar.transform, "QuestRewardValueLabel");
		KUITexture rewardCompletedTexture = KUIBase.FindUITextureInAllChilds(bar.transform, "QuestRewardCompletedTexture");
		KUITexture rewardIcon = KUIBase.FindUITextureInAllChilds(bar.transform, "QusetRewardIcon");
		if (rewardValueLabel == null || rewardCompletedTexture == null || rewardIcon == null)
			return;
		
		Texture2D icon = _GetRewardTextute(itemID);
		if (icon == null)
			return;

		rewardIcon.m_Texture = icon;
		rewardValueLabel.m_strCaption = "X" + rewardValue;
		rewardCompletedTexture.m_bVisible = isCompleted;
	}
	
	/// <summary>
	/// Maps a reward ID to an icon loaded from Resources under Icon/Resources/. IDs below 10000 use
	/// the fixed names in the switch; IDs of 10000 and up read the icon name from the item table
	/// entry with that ID.
	/// </summary>
	private Texture2D _GetRewardTextute(int itemID)
	{
		string itemIcon = string.Empty;
		if (itemID < 10000)
		{
			switch (itemID)
			{
				case 1:		// silver
					itemIcon = "A0008";
				break;
				case 2:		// gold
					itemIcon = "A0014";
				break;
				case 3:		// exp
					itemIcon = "k13_icon_1";
				break;
			}			
		}
		else
		{
			itemIcon = CommonData.m_pItemTable.m_mapEntry[itemID].m_sIcon;
		}
		return (Texture2D)Resources.Load("Icon/Resources/" + itemIcon);
	}
	
	/// <summary>
	/// Fills the detail panel with a quest's name, text and two reward blocks. A block whose icon
	/// does not load is hidden; otherwise it shows the icon and "X" plus the amount, so 50 gives
	/// "X50".
	/// </summary>
	private void _SetUpQuestInfo(string strQuestName, string strContent, int itemID1, int rewardValue1, int itemID2, int rewardValue2)
	{
		GameObject questInfo = GameObject.Find("QuestInfo");
		if (questInfo == null)
			return;
		
		KUILabel questNameLabel = KUIBase.FindUILabelInAllChilds(questInfo.transform, "QuestNameLabel");
		KUILabel questContentLabel = KUIBase.FindUILabelInAllChilds(questInfo.transform, "QuestContentLabel");
		if (questNameLabel == null || questContentLabel == null)
			return;
		
		KUIBase rewardBase1 = KUIBase.FindUIBaseInAllChilds(questInfo.transform, "Reward1");
		KUIBase rewardBase2 = KUIBase.FindUIBaseInAllChilds(questInfo.transform, "Reward2");
		if (rewardBase1 == null || rewardBase2 == null)
			return;

		KUITexture rewardTexture1 = KUIBase.FindUITextureInAllChilds(rewardBase1.transform, "QuestRewardTexture");
		KUILabel rewardLabel1 = KUIBase.FindUILabelInAllChilds(rewardBase1.transform, "QuestRewardLabel");
		
		KUITexture rewardTexture2 = KUIBase.FindUITextureInAllChilds(rewardBase2.transform, "QuestRewardTexture");
		KUILabel rewardLabel2 = KUIBase.FindUILabelInAllChilds(rewardBase2.transform, "QuestRewardLabel");
		
		if (rewardTexture1 == null || rewardLabel1 == null || rewardTexture2 == null || rewardLabel2 == null)
			return;
		
		questNameLabel.m_strCaption = strQuestName;
		questContentLabel.m_strCaption = strContent;

		Texture2D itemTex1 = _GetRewardTextute(itemID1);
		Texture2D itemTex2 = _GetRewardTextute(itemID2);
		
		if (itemTex1 == null)
		{
			rewardBase1.m_bVisible = false;
		}
		else
		{
			rewardBase1.m_bVisible = true;
			
			rewardTexture1.m_Texture = itemTex1;
			rewardLabel1.m_strCaption = "X" + rewardValue1;
		}
		
		if (itemTex2 == null)
		{
			rewardBase2.m_bVisible = false;
		}
		else
		{
			rewardBase2.m_bVisible = true;
				
			rewardTexture2.m_Texture = itemTex2;
			rewardLabel2.m_strCaption = "X" + rewardValue2;	
		}
	}
	
	/// <summary>
	/// Indices at or past the end of the shared list are ignored.
	/// </summary>
	public void SetUpQuestInfo(int index)
	{
		if (index >= m_QuestInfoList.Count)
			return;
		
		_SetUpQuestInfo(m_QuestInfoList[index].m_strName, 
						m_QuestInfoList[index].m_strContent, 
						m_QuestInfoList[index].m_iItemID1, 
						m_QuestInfoList[index].m_iRewardValue1, 
						m_QuestInfoList[index].m_iItemID2, 
						m_QuestInfoList[index].m_iRewardValue2);
	}
	
	/// <summary>
	/// Order matters here: the bars must exist before _SetUpQuestListBar can find them by name, and
	/// the arrows are checked after _ReflushQuestList has set the drag range. The first quest is
	/// shown in the detail panel whenever the list is not empty.
	/// </summary>
	private void _ReflushQuestFromList()
	{
		_ReflushQuestList(m_QuestInfoList.Count);
		ReflushQuestListAlert(0);
		for (int i = 0 ; i < m_QuestInfoList.Count ; ++i)
		{
			_SetUpQuestListBar(i, m_QuestInfoList[i].m_strName, m_QuestInfoList[i].m_iCompletedPersent);
		}
		if (m_QuestInfoList.Count > 0)
			SetUpQuestInfo(0);
	}
	
	/// <summary>
	/// Appends to the shared static list, so the order of calls decides each quest's index.
	/// </summary>
	private static void _AddQuestInfoToList(string name, string content, int itemID1, int rewardValue1, int itemID2, int rewardValue2, int completedPersent)
	{
		QuestInfo newQuestInfo = new QuestInfo();
		newQuestInfo.m_strName = name;
		newQuestInfo.m_strContent = content;
		newQuestInfo.m_iItemID1 = itemID1;
		newQuestInfo.m_iRewardValue1 = rewardValue1;
		newQuestInfo.m_iItemID2 = itemID2;
		newQuestInfo.m_iRewardValue2 = rewardValue2;
		newQuestInfo.m_iCompletedPersent = completedPersent;
		
		QuestPage.m_QuestInfoList.Add(newQuestInfo);
	}
	
	/// <summary>
	/// Writes UI content entry 5002, a space, then "current/max"; 3 and 20 give that text followed
	/// by " 3/20".
	/// </summary>
	private void _SetUpTitleBox(int friendAmount, int friendMaxAmount)
	{
		GameObject titleBox = GameObject.Find("TitleBox");
		if (titleBox == null)
			return;
		
		KUILabel titleBoxFriendInfoLabel = KUIBase.FindUILabelInAllChilds(titleBox.transform, "FriendInfoLabel");
		if (titleBoxFriendInfoLabel == null)
			return;
	
		titleBoxFriendInfoLabel.m_strCaption = _GetCurUIContentTable().m_mapEntry[5002].m_Text + " ";
		titleBoxFriendInfoLabel.m_strCaption += friendAmount.ToString() + "/" + friendMaxAmount;
	}
	
	/// <summary>
	/// Shows three rewards for the saved quest player level. Row 1 is marked done at 3 or more
	/// completed quests, row 2 at 4 and row 3 at 5, so 4 completed marks rows 1 and 2. Nothing
	/// changes when no positive level is saved (the default is -1) or any of the three table
	/// entries is missing.
	/// </summary>
	private void _ReflushRewardInfo()
	{
		int playerLV = MPlayerPrefab.GetInt("Quest_PlayerLV", -1);
		if (playerLV <= 0)
			return;
		
		QuestRewardTableEntry questRewardEntry1 = CommonData.m_pQuestRewardTable.FindEntryByLV(playerLV, 101);
		QuestRewardTableEntry questRewardEntry2 = CommonData.m_pQuestRewardTable.FindEntryByLV(playerLV, 102);
		QuestRewardTableEntry questRewardEntry3 = CommonData.m_pQuestRewardTable.FindEntryByLV(playerLV, 103);
		if (questRewardEntry1 == null || questRewardEntry2 == null || questRewardEntry3 == null)
			return;
		
		int curCompletedQuestSize = m_PC.m_AchievementCheck.CompletedQuestSize;
		bool is3Complete = (curCompletedQuestSize >= 3) ? true : false;
		bool is4Complete = (curCompletedQuestSize >= 4) ? true : false;
		bool is5Complete = (curCompletedQuestSize >= 5) ? true : false;
		
		// Item rewards pass their item ID; other reward types pass the enum's integer value as the
		// ID, which _GetRewardTextute resolves like any other ID.
		if (questRewardEntry1.m_RewardType == QuestRewardTableEntry.RewardType.Item)
			_SetUpRewardInfoBar(1, questRewardEntry1.m_iItemID, questRewardEntry1.m_iRewardValue, is3Complete);
		else
			_SetUpRewardInfoBar(1, (int)questRewardEntry1.m_RewardType, questRewardEntry1.m_iRewardValue, is3Complete);
		
		if (questRewardEntry2.m_RewardType == QuestRewardTableEntry.RewardType.Item)
			_SetUpRewardInfoBar(2, questRewardEntry2.m_iItemID, questRewardEntry2.m_iRewardValue, is4Complete);
		else		
			_SetUpRewardInfoBar(2, (int)questRewardEntry2.m_RewardType, questRewardEntry2.m_iRewardValue, is4Complete);
		
		if (questRewardEntry3.m_RewardType == QuestRewardTableEntry.RewardType.Item)
			_SetUpRewardInfoBar(3, questRewardEntry3.m_iItemID, questRewardEntry3.m_iRewardValue, is5Complete);
		else		
			_SetUpRewardInfoBar(3, (int)questRewardEntry3.m_RewardType, questRewardEntry3.m_iRewardValue, is5Complete);
	}
	
	/// <summary>
	/// Replaces the label's font with one loaded from Resources under Font/, named "0_" plus
	/// MutiLanguage's current font name; the existing font's name is split on '_' to choose between
	/// the two load paths.
	/// </summary>
	private void _UseCurrentLanguage(KUILabel label)
	{
		string fontName = "0_" + MutiLanguage.GetCurFontName();
		
		string[] fontNameSplits = label.m_CustomStyle.font.name.Split('_');
		if (fontNameSplits.Length >= 2)
		{
			if (fontName == "arial")
				label.m_CustomStyle.font = (Font)Resources.Load("Font/" + fontName + "_" + fontNameSplits[fontNameSplits.Length - 1]);
			else
				label.m_CustomStyle.font = (Font)Resources.Load("Font/" + fontName);
		}
		else
		{
			label.m_CustomStyle.font = (Font)Resources.Load("Font/" + fontName);
		}
	}
	
	/// <summary>
	/// Uses the TW quest text table when the current language is "TW", and the default table for
	/// every other language.
	/// </summary>
	private static QuestTextTable _GetCurQuestTextTable()
	{
		string curLanguage = MutiLanguage.GetCurLanguage();
		if (curLanguage == "TW") 
		{
			return CommonData.m_pQuestTextTableTW;
		}
		return CommonData.m_pQuestTextTable;
	}
	
	/// <summary>
	/// Same language rule as _GetCurQuestTextTable, applied to the UI content text.
	/// </summary>
	private static CUIContentTable _GetCurUIContentTable()
	{
		string curLanguage = MutiLanguage.GetCurLanguage();
		if (curLanguage == "TW") 
		{
			return CommonData.m_pUIContentTableTW;
		}
		return CommonData.m_pUIContentTable;
	}	

	void Awake()
	{
		// Blocks until CommonData is ready, since Start and the table lookups index its tables
		// directly.
		while (CommonData.ReadyToUse == false) {}		// wait the common data be loaded		
		GameObject player = new GameObject("MainPlayer");
		m_PC = player.AddComponent<CMainPlayer>();
	}
	
	// Use this for initialization
	void Start ()
	{
		// The player is loaded first. When Quest_PlayerLV is missing or not positive,
		// AchievementCheck.ReassignQuest runs before the quest list is built from the saved quest
		// IDs.
		m_PC.LoadData();

		int playerLV = MPlayerPrefab.GetInt("Quest_PlayerLV", -1);
		if (playerLV <= 0)
		{
			AchievementCheck.ReassignQuest(m_PC);
		}

		//--------------------------------------------------------------
		// UI Interface
		Transform ui = null;
		// Callbacks are attached once here; the static handlers find this instance again through
		// TheMain.
		ui = KUIBase.FindAllChilds(transform, "QuestListDragPoint");
		if (ui != null)
		{
			KUIDragPoint script = ui.GetComponent<KUIDragPoint>();
			if (script != null)
			{
				script.OnDragEnd = OnQuestListDragEnd;
			}
		}

		ui = KUIBase.FindAllChilds(transform, "QuestListAlert");
		if (ui != null)
		{
			Transform questListAlertUp = KUIBase.FindAllChilds(ui, "AlertIconUp");
			if (questListAlertUp != null)
			{
				KUITextureButton qlaUp = questListAlertUp.gameObject.GetComponent<KUITextureButton>();
				if (qlaUp != null)
				{
					qlaUp.OnClick = OnQuestListAlertUpClick;
				}
			}
			Transform questListAlertDown = KUIBase.FindAllChilds(ui, "AlertIconDown");
			if (questListAlertDown != null)
			{
				KUITextureButton qlaDown = questListAlertDown.gameObject.GetComponent<KUITextureButton>();
				if (qlaDown != null)
				{
					qlaDown.OnClick = OnQuestListAlertDownClick;
				}
			}
		}

		ui = KUIBase.FindAllChilds(transform, "PlayerHUDWrap");
		GameObject playerHUDObj = GameObject.Find("PlayerHUD");
		if (ui != null && playerHUDObj != null)
		{
			MPlayerHUD script = playerHUDObj.GetComponent<MPlayerHUD>();
			// The HUD is bound to this page's player, and its GUIDraw becomes the wrap's draw
			// delegate, so the HUD is drawn as part of the KUI tree.
			script.SetPlayer(m_PC);
			
			KUIWrap playerHUDWrap = ui.gameObject.GetComponent<KUIWrap>();
			if (playerHUDWrap != null && script != null)
			{
				playerHUDWrap.m_delDraw = script.GUIDraw;
			}
		}
		//--------------------------------------------------------------
		
		_CreateQuestInfoList();
		// Runs right after the static list is rebuilt, so the bars and detail panel match the
		// current saved data.
		_ReflushQuestFromList();
		
		//--------------------------------------------------------------
		// change the ui's language by script
		GameObject questInfo = GameObject.Find("QuestInfo");
		if (questInfo != null)
		{
			KUILabel questNameLabel = KUIBase.FindUILabelInAllChilds(questInfo.transform, "QuestNameLabel");
			KUILabel questContentLabel = KUIBase.FindUILabelInAllChilds(questInfo.transform, "QuestContentLabel");
			if (questNameLabel != null && questContentLabel != null)
			{
				_UseCurrentLanguage(questNameLabel);
				_UseCurrentLanguage(questContentLabel);
			}
			
			Transform rewardBase1 = KUIBase.FindAllChilds(questInfo.transform, "Reward1");
			Transform rewardBase2 = KUIBase.FindAllChilds(questInfo.transform, "Reward2");
			if (rewardBase1 != null && rewardBase2 != null)
			{
				KUILabel rewardLabel1 = KUIBase.FindUILabelInAllChilds(rewardBase1, "QuestRewardLabel");
				KUILabel rewardLabel2 = KUIBase.FindUILabelInAllChilds(rewardBase2, "QuestRewardLabel");
				
				if (rewardLabel1 != null && rewardLabel2 != null)
				{
					_UseCurrentLanguage(rewardLabel1);
					_UseCurrentLanguage(rewardLabel2);
				}
			}
		}
		
		GameObject rewardInfo = GameObject.Find("RewardInfo");
		if (rewardInfo != null)
		{
			// Rows Bar1 to Bar3 take their captions from UI content entries 5003 to 5005, one per
			// row.
			for (int i = 1 ; i <= 3 ; ++i)
			{
				Transform bar = KUIBase.FindAllChilds(rewardInfo.transform, "Bar" + i);
				if (bar != null)
				{
					KUILabel questRewardLebel = KUIBase.FindUILabelInAllChilds(bar, "QuestRewardLebel");
					KUILabel questRewardValueLabel = KUIBase.FindUILabelInAllChilds(bar, "QuestRewardValueLabel");
					if (questRewardLebel != null && questRewardValueLabel != null)
					{
						questRewardLebel.m_strCaption = _GetCurUIContentTable().m_mapEntry[5002 + i].m_Text;
						_UseCurrentLanguage(questRewardLebel);
						_UseCurrentLanguage(questRewardValueLabel);
					}
				}
			}
		}
		
		// Reward rows are filled after their captions and fonts are set, and they read the
		// completed count from the player loaded above.
		_ReflushRewardInfo();
		
		GameObject titleBox = GameObject.Find("TitleBox");
		if (titleBox != null)
		{
			KUITexture addMoreFriendTexture = KUIBase.FindUITextureInAllChilds(titleBox.transform, "AddMoreRequestTexture");
			// The texture is swapped only while the component is enabled; the path is built from
			// the current language code.
			if (addMoreFriendTexture != null && addMoreFriendTexture.enabled == true)
			{
				// use current language
				addMoreFriendTexture.m_Texture = (Texture2D)Resources.Load("QuestPage/" + MutiLanguage.GetCurLanguage() + "/k11_p02");
			}
			
			KUILabel friendRecommendLabel = KUIBase.FindUILabelInAllChilds(titleBox.transform, "ContentLabel");
			if (friendRecommendLabel != null)
			{
				friendRecommendLabel.m_strCaption = _GetCurUIContentTable().m_mapEntry[5001].m_Text;
				_UseCurrentLanguage(friendRecommendLabel);
			}
			
			KUILabel friendInfoLabel = KUIBase.FindUILabelInAllChilds(titleBox.transform, "FriendInfoLabel");
			if (friendInfoLabel != null)
			{
				_UseCurrentLanguage(friendInfoLabel);
			}
		}
		//--------------------------------------------------------------
		
		ReflushQuestListBoundBar();
		// Runs last, once the list, the arrows and the indicator are set up.
		CUIPrompt.Popup(17);
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	//--------------------------------------------------------------	
	private void _ProcessGUISkin()
	{
		// A skin is applied only when one is assigned; otherwise the current GUI skin stays.
		if (m_Skin)
			GUI.skin = m_Skin;
	}

	void OnGUI()
	{
		_ProcessGUISkin();
		// Each GUI pass processes the whole KUI tree under this transform after the skin is set.
		KUIBase.ExplorUpdateUI(transform);
	}
	//--------------------------------------------------------------
	
	private static List<QuestInfo> _CreateQuestInfoList()
	{	
		// The list is replaced before the readiness check, so while data is not ready the static
		// list stays empty and the caller gets null.
		m_QuestInfoList = new List<QuestInfo>();
		if (CommonData.ReadyToUse == false) // wait the common data be loaded
			return null;				
		// Saved slots QuestID_1 to QuestID_6 are read in order. A slot whose ID is not in the
		// quest table, or that has no text or reward entry for the saved PC_Lv, is skipped, so
		// indices can shift: if slot 2 is skipped, slot 3 becomes index 1.
		for (int i = 1 ; i <= 6 ; ++i)
		{
			QuestTableEntry qte = CommonData.m_pQuestTable.FindEntryByID(MPlayerPrefab.GetInt("QuestID_" + i, 0));
			if (qte != null)
			{
				QuestTextTableEntry qtte = _GetCurQuestTextTable().FindEntryByID(qte.m_iQuestTextID);
				QuestRewardTableEntry qrte = CommonData.m_pQuestRewardTable.FindEntryByLV(MPlayerPrefab.GetInt("PC_Lv", 1), qte.m_iQuestLV);
				if (qtte != null && qrte != null)
				{
					int itemID = 0;
					// Silver, gold and exp become IDs 1, 2 and 3 so that _GetRewardTextute picks
					// their fixed icons, and item rewards keep the table's item ID.
					switch (qrte.m_RewardType)
					{
						case QuestRewardTableEntry.RewardType.Silver:	itemID = 1;
						break;
						case QuestRewardTableEntry.RewardType.Gold:		itemID = 2;
						break;
						case QuestRewardTableEntry.RewardType.Exp:		itemID = 3;
						break;
						case QuestRewardTableEntry.RewardType.Item:		itemID = qrte.m_iItemID;
						break;
					}
					// The completion percent is saved per quest ID under "Quest_" plus that ID and
					// defaults to 0 when absent.
					int completedPersent = MPlayerPrefab.GetInt("Quest_" + qte.m_iQuestID, 0);
					
					_AddQuestInfoToList(qtte.m_strQuestName, qtte.m_strQuestContent, itemID, qrte.m_iRewardValue, 0, 0, completedPersent);
				}
			}
		}
		return m_QuestInfoList;
	}
}
