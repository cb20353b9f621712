/*
 * Tracks achievement and daily-quest progress and stores all of it as integer and string keys
 * through MPlayerPrefab. For achievements, the load methods fill an unlocked list and a per-ID
 * percent map from stored values. Each Check method then fetches the table entries of one
 * AchievementType, unlocks entries that meet their condition through _AddEntry, and raises their
 * percent through _SetAchievementProgress. SaveAchievementPercent writes the map back. For quests,
 * ReassignQuest fills six slots with quest IDs and clears the daily counters, and the UpdateQuest
 * methods turn those counters into stored percentages, queuing completed quests and their rewards.
 * New unlocks, completions, rewards and level tips collect in public lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AchievementCheck
{
	/// <summary>
	/// Achievements already unlocked, meaning a stored percent of exactly 100. _AddEntry searches
	/// it by m_iKey so each entry is unlocked only once, and its Count is what
	/// CheckAchievementAmount receives.
	/// </summary>
	private List<AchievementTableEntry> m_CurAchievementList = new List<AchievementTableEntry>();

	/// <summary>
	/// Maps achievement ID to percent, loaded from storage with -1 for keys that were never
	/// written. _SetAchievementProgress can only raise IDs already present here, and
	/// SaveAchievementPercent writes every one of them back.
	/// </summary>
	private Dictionary<int, int> m_mapCurAchievementProgress = new Dictionary<int, int>();

	/// <summary>
	/// Entries unlocked through _AddEntry since the last ClearAllAchievement. Nothing else in this
	/// class empties it.
	/// </summary>
	public List<AchievementTableEntry> m_NewAchievementList = new List<AchievementTableEntry>();

	/// <summary>
	/// Entries whose tracked percent first reached 100 inside _SetAchievementProgress. It is filled
	/// separately from m_NewAchievementList, so the same entry can appear in both.
	/// </summary>
	public List<AchievementTableEntry> m_NewCompletedAchieventment = new List<AchievementTableEntry>();

	/// <summary>
	/// Slotted quests found at 100 percent or more. _AddQuestEntry checks it so a completion is
	/// queued only once.
	/// </summary>
	private List<QuestTableEntry> m_CurCompletedQuestList = new List<QuestTableEntry>();

	public List<QuestTableEntry> m_NewCompletedQuestList = new List<QuestTableEntry>();

	/// <summary>
	/// Gets a reward only when the reward table has a row for the completion, so it can be shorter
	/// than m_NewCompletedQuestList.
	/// </summary>
	public List<QuestRewardTableEntry> m_NewQuestRewardList = new List<QuestRewardTableEntry>();

	/// <summary>
	/// Appended by CheckLevelTip on every call. No method in this class clears this list,
	/// m_NewCompletedQuestList or m_NewQuestRewardList.
	/// </summary>
	public List<LevelTipTableEntry> m_NewLevelTipList = new List<LevelTipTableEntry>();

	/// <summary>
	/// Achievements with an ID above this value are never reported to Game Center, in any of the
	/// three reporting paths.
	/// </summary>
	private static int m_iGameCenterAchievementIndex = 1047;

	/// <summary>
	/// Hour of the local day at which the daily quest set rolls over, used by
	/// ReassignQuestIfNecessary.
	/// </summary>
	private static int iQuestResetTime = 4;

	public int CompletedQuestSize
	{
		get
		{
			return m_CurCompletedQuestList.Count;
		}
	}

	private bool IsLoginGameCenter()
	{
		return IGameCenter.IsLoggedInGameCenter;
	}

	/// <summary>
	/// Deletes the stored percent of every table entry and empties the unlocked and new lists. The
	/// progress map is not touched here; only LoadAchievementFromPlayerPrefs rebuilds it.
	/// </summary>
	public void ClearAllAchievement()
	{
		foreach (AchievementTableEntry entry in CommonData.m_pAchievementTable.m_mapEntry.Values)
		{
			MPlayerPrefab.DeleteKey("Achievement" + entry.m_iID);
		}
		m_CurAchievementList.Clear();
		m_NewAchievementList.Clear();
		m_NewCompletedAchieventment.Clear();
	}

	/// <summary>
	/// Call this before any Check method. Without it the map is empty, so no percent is ever
	/// raised, and already-unlocked entries are missing from the current list, so _AddEntry would
	/// queue them as new again.
	/// </summary>
	public void LoadAchievementFromPlayerPrefs()
	{
		LoadAchievementFromPlayerPrefs(m_CurAchievementList, m_mapCurAchievementProgress);
	}

	/// <summary>
	/// An entry counts as unlocked only when its stored value is exactly 100. When progress is
	/// given, it receives every entry, including -1 for missing keys. Passing null skips the map.
	/// </summary>
	public static void LoadAchievementFromPlayerPrefs(List<AchievementTableEntry> list, Dictionary<int, int> progress)
	{
		list.Clear();
		if (progress != null)
		{
			progress.Clear();
		}
		foreach (AchievementTableEntry entry in CommonData.m_pAchievementTable.m_mapEntry.Values)
		{
			string key = "Achievement" + entry.m_iID;
			int iProgress = MPlayerPrefab.GetInt(key, -1);
			if (progress != null)
			{
				progress.Add(entry.m_iID, iProgress);
			}
			if (iProgress == 100)
			{
				list.Add(entry);
			}
		}
	}

	/// <summary>
	/// Collects every entry whose stored value is anything but 100, so never-recorded entries
	/// stored as -1 are included.
	/// </summary>
	public static void LoadUncompletedAchievementFromPlayerPrefs(List<AchievementTableEntry> list)
	{
		list.Clear();
		foreach (AchievementTableEntry entry in CommonData.m_pAchievementTable.m_mapEntry.Values)
		{
			int iProgress = MPlayerPrefab.GetInt("Achievement" + entry.m_iID, -1);
			if (iProgress != 100)
			{
				list.Add(entry);
			}
		}
	}

	/// <summary>
	/// Reports every recorded entry, finished or not, with its stored percent, skipping keys never
	/// written (-1). Unlike the instance method below, it does not check the Game Center login
	/// first.
	/// </summary>
	public static void UpdateAllAchievementToGameCenter()
	{
		foreach (AchievementTableEntry entry in CommonData.m_pAchievementTable.m_mapEntry.Values)
		{
			int iProgress = MPlayerPrefab.GetInt("Achievement" + entry.m_iID, -1);
			if (iProgress != -1 && entry.m_iID <= m_iGameCenterAchievementIndex)
			{
				ServerInterface.ReportAchievementProgress(CommonData.GameCenterTitle + entry.m_iID, iProgress);
			}
		}
	}

	/// <summary>
	/// Same loop, but it runs only when logged in and reports only entries that are started but
	/// unfinished, meaning not -1 and not 100.
	/// </summary>
	public void UpdateAllUnfinishedAchievementToGameCenter()
	{
		if (!IsLoginGameCenter())
		{
			return;
		}
		foreach (AchievementTableEntry entry in CommonData.m_pAchievementTable.m_mapEntry.Values)
		{
			int iProgress = MPlayerPrefab.GetInt("Achievement" + entry.m_iID, -1);
			if (iProgress != -1 && iProgress != 100 && entry.m_iID <= m_iGameCenterAchievementIndex)
			{
				ServerInterface.ReportAchievementProgress(CommonData.GameCenterTitle + entry.m_iID, iProgress);
			}
		}
	}

	/// <summary>
	/// Linear search by m_iKey, not m_iID. m_iKey is also the key _SetAchievementProgress uses for
	/// the table dictionary.
	/// </summary>
	private bool _FindKeyInCurrentList(int key)
	{
		bool result = false;
		foreach (AchievementTableEntry item in m_CurAchievementList)
		{
			if (item.m_iKey == key)
			{
				result = true;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Unlocks an entry once: it adds the entry to both lists, stores 100 under its ID, and reports
	/// it when the login and ID limit allow. The CheckAchievementAmount call re-enters _AddEntry
	/// for count-based achievements. This recursion ends because each unlock grows the list and an
	/// entry already in it is skipped. For example, the 10th unlock passes 10, which can unlock a
	/// "10 achievements" entry, which in turn passes 11.
	/// </summary>
	private void _AddEntry(AchievementTableEntry entry)
	{
		if (!_FindKeyInCurrentList(entry.m_iKey))
		{
			m_CurAchievementList.Add(entry);
			m_NewAchievementList.Add(entry);
			MPlayerPrefab.SetInt("Achievement" + entry.m_iID, 100);
			CheckAchievementAmount(m_CurAchievementList.Count);
			if (IsLoginGameCenter() && entry.m_iID <= m_iGameCenterAchievementIndex)
			{
				ServerInterface.ReportAchievementProgress(CommonData.GameCenterTitle + entry.m_iID, 100f);
			}
		}
	}

	/// <summary>
	/// Decides whether the quest set is stale by comparing the last reset time with the most recent
	/// daily boundary at hour iQuestResetTime.
	/// </summary>
	public static void ReassignQuestIfNecessary()
	{
		DateTime now = DateTime.Now;
		// With no saved reset time the default parses to DateTime.MinValue, so the first run
		// always reassigns. The stored value is written with DateTime.Now.ToString(), so it has to
		// be read under the same culture format; a value that no longer parses counts as
		// DateTime.MinValue.
		DateTime lastResetTime;
		if (!DateTime.TryParse(MPlayerPrefab.GetString("Quest_LastResetTime", "1/1/0001"), out lastResetTime))
		{
			lastResetTime = DateTime.MinValue;
		}
		// For example, at 02:30 on the 10th, the boundary of 04:00 on the 10th is still ahead, so
		// it moves back to 04:00 on the 9th. A last reset at 05:00 on the 9th is later than that,
		// so nothing happens; a reset at 03:00 on the 9th triggers ReassignQuest.
		DateTime resetBoundary = new DateTime(now.Year, now.Month, now.Day, iQuestResetTime, 0, 0);
		if (resetBoundary > DateTime.Now)
		{
			resetBoundary = resetBoundary.AddDays(-1.0);
		}
		if (resetBoundary > lastResetTime)
		{
			// The level comes from the PC_Lv key, defaulting to 1, and ReassignQuest stores it
			// under Quest_PlayerLV.
			ReassignQuest(MPlayerPrefab.GetInt("PC_Lv", 1));
		}
	}

	/// <summary>
	/// Overload that passes the player's LV.
	/// </summary>
	public static void ReassignQuest(CMainPlayer player)
	{
		ReassignQuest(player.LV);
	}

	/// <summary>
	/// Fills slots QuestID_1 to QuestID_6 and clears the daily counters. The Quest_IsAssigned flags
	/// and Quest_AssignedSize persist across calls, so quests rotate: a quest used in an earlier
	/// set is skipped until every quest has been used, and then all flags are cleared.
	/// </summary>
	public static void ReassignQuest(int iPlayerLevel)
	{
		int iQuestSlotCount = 6;
		// Nothing changes unless the tables are ready and there are at least as many quests as
		// slots.
		if (!CommonData.ReadyToUse || CommonData.m_pQuestTable.m_iNum < iQuestSlotCount)
		{
			return;
		}
		ClearAllQuestPlayerPrefs();
		// Copies the dictionary values so quests can be indexed by position. Picks are remembered
		// as positions in this list.
		List<QuestTableEntry> questList = new List<QuestTableEntry>();
		foreach (QuestTableEntry entry in CommonData.m_pQuestTable.m_mapEntry.Values)
		{
			questList.Add(entry);
		}
		List<int> pickedIndices = new List<int>();
		for (int i = 0; i < iQuestSlotCount; i++)
		{
			bool bPickFree = false;
			int iPick = 0;
			int iScanIndex = 0;
			// Retries until it lands on a quest that is not yet flagged in the rotation.
			while (!bPickFree)
			{
				bPickFree = true;
				// While fewer than 75 percent of the quests have been used in the rotation, picks
				// are random. After that, it scans from index 0 for the first free quest instead
				// of retrying at random. For example, with 20 quests, random picking continues
				// while the count is below 15.
				if (MPlayerPrefab.GetInt("Quest_AssignedSize", 0) < 0.75f * questList.Count)
				{
					// UnityEngine.Random.value can return 1.0, which would make this index equal
					// to questList.Count.
					iPick = (int)(UnityEngine.Random.value * questList.Count);
				}
				else
				{
					// iScanIndex restarts at 0 for every slot because it is declared inside the
					// slot loop.
					iPick = iScanIndex;
					iScanIndex++;
				}
				if (MPlayerPrefab.GetInt("Quest_IsAssigned" + questList[iPick].m_iQuestID, 0) != 0)
				{
					bPickFree = false;
				}
			}
			// The flag and count are written right away, so later slots in this same call skip
			// this quest.
			MPlayerPrefab.SetInt("Quest_IsAssigned" + questList[iPick].m_iQuestID, 1);
			MPlayerPrefab.SetInt("Quest_AssignedSize", MPlayerPrefab.GetInt("Quest_AssignedSize", 0) + 1);
			pickedIndices.Add(iPick);
			// Once every quest has been used, all flags and the count are reset. A quest picked
			// earlier in the same call can then be picked again for a later slot.
			if (MPlayerPrefab.GetInt("Quest_AssignedSize") >= questList.Count)
			{
				for (int j = 0; j < questList.Count; j++)
				{
					MPlayerPrefab.SetInt("Quest_IsAssigned" + questList[j].m_iQuestID, 0);
				}
				MPlayerPrefab.SetInt("Quest_AssignedSize", 0);
			}
		}
		// Slot numbers are 1-based, matching the QuestID_ keys that the load and UpdateQuest
		// methods read.
		for (int k = 0; k < pickedIndices.Count; k++)
		{
			MPlayerPrefab.SetInt("QuestID_" + (k + 1), questList[pickedIndices[k]].m_iQuestID);
		}
		MPlayerPrefab.SetInt("Quest_PlayerLV", iPlayerLevel);
		// Written with DateTime.ToString in the current culture, which is the format
		// ReassignQuestIfNecessary parses back.
		MPlayerPrefab.SetString("Quest_LastResetTime", DateTime.Now.ToString());
	}

	/// <summary>
	/// Deletes the plain daily counters and the suffixed ones for suffixes 0 to 99 and 10000 to
	/// 10099, the two ranges that iKeySuffix produces in the UpdateQuest methods. The Quest_
	/// percent keys and the rotation flags are left in place.
	/// </summary>
	public static void ClearAllQuestPlayerPrefs()
	{
		MPlayerPrefab.DeleteKey("Daily_Sword_kill");
		MPlayerPrefab.DeleteKey("Daily_Spear_kill");
		MPlayerPrefab.DeleteKey("Daily_Lance_kill");
		MPlayerPrefab.DeleteKey("Daily_Skill_kill");
		MPlayerPrefab.DeleteKey("Daily_RushSkill_kill");
		MPlayerPrefab.DeleteKey("Daily_Total_Kill");
		MPlayerPrefab.DeleteKey("Daily_Combo");
		MPlayerPrefab.DeleteKey("Daily_SwordCombo");
		MPlayerPrefab.DeleteKey("Daily_SpearCombo");
		MPlayerPrefab.DeleteKey("Daily_LanceCombo");
		MPlayerPrefab.DeleteKey("Daily_Perfect_Count");
		for (int i = 0; i < 100; i++)
		{
			int iHighSuffix = 10000 + i;
			MPlayerPrefab.DeleteKey("Daily_Gold_" + i);
			MPlayerPrefab.DeleteKey("Daily_Gold_" + iHighSuffix);
			MPlayerPrefab.DeleteKey("Daily_Sword_kill_" + i);
			MPlayerPrefab.DeleteKey("Daily_Sword_kill_" + iHighSuffix);
			MPlayerPrefab.DeleteKey("Daily_Spear_kill_" + i);
			MPlayerPrefab.DeleteKey("Daily_Spear_kill_" + iHighSuffix);
			MPlayerPrefab.DeleteKey("Daily_Lance_kill_" + i);
			MPlayerPrefab.DeleteKey("Daily_Lance_kill_" + iHighSuffix);
			MPlayerPrefab.DeleteKey("Daily_Skill_kill_" + i);
			MPlayerPrefab.DeleteKey("Daily_Skill_kill_" + iHighSuffix);
			MPlayerPrefab.DeleteKey("Daily_RushSkill_kill_" + i);
			MPlayerPrefab.DeleteKey("Daily_RushSkill_kill_" + iHighSuffix);
			MPlayerPrefab.DeleteKey("Daily_Total_Kill_" + i);
			MPlayerPrefab.DeleteKey("Daily_Total_Kill_" + iHighSuffix);
			MPlayerPrefab.DeleteKey("Daily_Combo_" + i);
			MPlayerPrefab.DeleteKey("Daily_Combo_" + iHighSuffix);
			MPlayerPrefab.DeleteKey("Daily_SwordCombo_" + i);
			MPlayerPrefab.DeleteKey("Daily_SwordCombo_" + iHighSuffix);
			MPlayerPrefab.DeleteKey("Daily_SpearCombo_" + i);
			MPlayerPrefab.DeleteKey("Daily_SpearCombo_" + iHighSuffix);
			MPlayerPrefab.DeleteKey("Daily_LanceCombo_" + i);
			MPlayerPrefab.DeleteKey("Daily_LanceCombo_" + iHighSuffix);
			MPlayerPrefab.DeleteKey("Daily_Perfect_Count_" + i);
			MPlayerPrefab.DeleteKey("Daily_Perfect_Count_" + iHighSuffix);
		}
	}

	/// <summary>
	/// Call this before the UpdateQuest methods so quests already at 100 percent are not queued and
	/// rewarded a second time.
	/// </summary>
	public void LoadCompletedQuestFromPlayerPrefs()
	{
		LoadCompletedQuestFromPlayerPrefs(m_CurCompletedQuestList);
	}

	/// <summary>
	/// Skips a slot when its ID is missing (-1), its stored percent is below 100, or the quest
	/// table no longer has that ID.
	/// </summary>
	public static void LoadCompletedQuestFromPlayerPrefs(List<QuestTableEntry> list)
	{
		list.Clear();
		for (int i = 1; i <= 6; i++)
		{
			int iQuestID = MPlayerPrefab.GetInt("QuestID_" + i, -1);
			if (iQuestID >= 0)
			{
				int iPercent = MPlayerPrefab.GetInt("Quest_" + iQuestID, 0);
				if (iPercent >= 100)
				{
					QuestTableEntry questTableEntry = CommonData.m_pQuestTable.FindEntryByID(iQuestID);
					if (questTableEntry != null)
					{
						list.Add(questTableEntry);
					}
				}
			}
		}
	}

	/// <summary>
	/// Linear search by quest ID over the loaded and newly completed quests.
	/// </summary>
	private bool _FindQuestIDInCurrentList(int questID)
	{
		bool result = false;
		foreach (QuestTableEntry item in m_CurCompletedQuestList)
		{
			if (item.m_iQuestID == questID)
			{
				result = true;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Queues a completion once, with the reward looked up by player level and the quest's own
	/// level. When there is no reward row, only a log line is written, but the quest still counts
	/// as completed.
	/// </summary>
	private void _AddQuestEntry(int playerLV, QuestTableEntry entry)
	{
		if (!_FindQuestIDInCurrentList(entry.m_iQuestID))
		{
			m_CurCompletedQuestList.Add(entry);
			m_NewCompletedQuestList.Add(entry);
			QuestRewardTableEntry questRewardTableEntry = CommonData.m_pQuestRewardTable.FindEntryByLV(playerLV, entry.m_iQuestLV);
			if (questRewardTableEntry != null)
			{
				m_NewQuestRewardList.Add(questRewardTableEntry);
			}
			else
			{
				Debug.Log("ERROR:Unknow quest reward_PCLV_" + playerLV + "_QuestLV_" + entry.m_iQuestLV);
			}
		}
	}

	/// <summary>
	/// Progress only ever rises. percent is clamped to 0..100 and stored only when it is above the
	/// current value: 150 becomes 100, and a current 60 offered 40 stays 60. key is the ID, while
	/// table_key (m_iKey) looks up the entry added to the completed list, which grows only on the
	/// call that moves an entry to 100. IDs missing from the map are ignored.
	/// </summary>
	private void _SetAchievementProgress(int key, int percent, int table_key)
	{
		if (m_mapCurAchievementProgress.ContainsKey(key))
		{
			percent = Mathf.Clamp(percent, 0, 100);
			if (percent > m_mapCurAchievementProgress[key])
			{
				m_mapCurAchievementProgress[key] = percent;
				if (percent == 100 && CommonData.m_pAchievementTable.m_mapEntry.ContainsKey(table_key))
				{
					m_NewCompletedAchieventment.Add(CommonData.m_pAchievementTable.m_mapEntry[table_key]);
				}
			}
		}
	}

	/// <summary>
	/// Maps the weapon to its collection-count achievement type. Any other weapon type keeps the
	/// initial SkeanAmount.
	/// </summary>
	public void CheckPlayerWeaponAmount(int iWeaponType, int iAmount)
	{
		AchievementType iType = AchievementType.SkeanAmount;
		switch (iWeaponType)
		{
		case CommonData.WEAPON_KATANA:
			iType = AchievementType.SkeanAmount;
			break;
		case CommonData.WEAPON_DOUBLE_AXE:
			iType = AchievementType.HammerAmount;
			break;
		case CommonData.WEAPON_BOW:
			iType = AchievementType.BowAmount;
			break;
		case CommonData.WEAPON_SWORD:
			iType = AchievementType.SwordAmount;
			break;
		case CommonData.WEAPON_KNIFE:
			iType = AchievementType.KnifeAmount;
			break;
		case CommonData.WEAPON_GUN:
			iType = AchievementType.GunAmount;
			break;
		}
		// Threshold pattern used by most Check methods: unlock when the amount reaches m_iArg1,
		// then offer amount*100/m_iArg1 with integer division. For example, 37 of 50 gives 74, and
		// 60 of 50 gives 120, which is clamped to 100.
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(iType, list);
		foreach (AchievementTableEntry item in list)
		{
			if (iAmount >= item.m_iArg1)
			{
				_AddEntry(item);
			}
			int percent = iAmount * 100 / item.m_iArg1;
			_SetAchievementProgress(item.m_iID, percent, item.m_iKey);
		}
	}

	/// <summary>
	/// Kill-count version of CheckPlayerWeaponAmount. Weapons not listed fall back to
	/// SkeanKillAmount.
	/// </summary>
	public void CheckPlayerWeaponKillAmount(int iWeaponType, int iAmount)
	{
		AchievementType iType = AchievementType.SkeanKillAmount;
		switch (iWeaponType)
		{
		case CommonData.WEAPON_KATANA:
			iType = AchievementType.SkeanKillAmount;
			break;
		case CommonData.WEAPON_DOUBLE_AXE:
			iType = AchievementType.HammerKillAmount;
			break;
		case CommonData.WEAPON_BOW:
			iType = AchievementType.BowKillAmount;
			break;
		case CommonData.WEAPON_SWORD:
			iType = AchievementType.SwordKillAmount;
			break;
		case CommonData.WEAPON_KNIFE:
			iType = AchievementType.KnifeKillAmount;
			break;
		case CommonData.WEAPON_GUN:
			iType = AchievementType.GunKillAmount;
			break;
		}
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(iType, list);
		foreach (AchievementTableEntry item in list)
		{
			if (iAmount >= item.m_iArg1)
			{
				_AddEntry(item);
			}
			int percent = iAmount * 100 / item.m_iArg1;
			_SetAchievementProgress(item.m_iID, percent, item.m_iKey);
		}
	}

	/// <summary>
	/// Exact-match pattern: the entry whose m_iArg1 equals the suit ID is set to 100 and unlocked.
	/// The rest are offered 0, which never lowers a stored percent because progress only rises.
	/// </summary>
	public void CheckPlayerSuit(int suitID)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.Suit, list);
		foreach (AchievementTableEntry item in list)
		{
			if (suitID == item.m_iArg1)
			{
				_SetAchievementProgress(item.m_iID, 100, item.m_iKey);
				_AddEntry(item);
			}
			else
			{
				_SetAchievementProgress(item.m_iID, 0, item.m_iKey);
			}
		}
	}

	/// <summary>
	/// Same exact-match pattern, keyed by the back item ID.
	/// </summary>
	public void CheckPlayerBackSuit(int itemID)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.BackSuit, list);
		foreach (AchievementTableEntry item in list)
		{
			if (itemID == item.m_iArg1)
			{
				_SetAchievementProgress(item.m_iID, 100, item.m_iKey);
				_AddEntry(item);
			}
			else
			{
				_SetAchievementProgress(item.m_iID, 0, item.m_iKey);
			}
		}
	}

	/// <summary>
	/// Threshold pattern on the number of suits owned.
	/// </summary>
	public void CheckPlayerSuitAmount(int suitAmount)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.SuitAmount, list);
		foreach (AchievementTableEntry item in list)
		{
			if (suitAmount >= item.m_iArg1)
			{
				_AddEntry(item);
			}
			int percent = suitAmount * 100 / item.m_iArg1;
			_SetAchievementProgress(item.m_iID, percent, item.m_iKey);
		}
	}

	/// <summary>
	/// Threshold pattern on the robot suit count, using its own achievement type.
	/// </summary>
	public void CheckRobotSuitAmount(int suitAmount)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.RobotSuitAmount, list);
		foreach (AchievementTableEntry item in list)
		{
			if (suitAmount >= item.m_iArg1)
			{
				_AddEntry(item);
			}
			int percent = suitAmount * 100 / item.m_iArg1;
			_SetAchievementProgress(item.m_iID, percent, item.m_iKey);
		}
	}

	/// <summary>
	/// Threshold pattern on the number of rides.
	/// </summary>
	public void CheckPlayerRideAmount(int playerRideAmount)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.RideAmount, list);
		foreach (AchievementTableEntry item in list)
		{
			if (playerRideAmount >= item.m_iArg1)
			{
				_AddEntry(item);
			}
			int percent = playerRideAmount * 100 / item.m_iArg1;
			_SetAchievementProgress(item.m_iID, percent, item.m_iKey);
		}
	}

	/// <summary>
	/// Threshold pattern on player level. CheckLevelTip then runs on every call, so two calls at
	/// the same level queue that level's tips twice.
	/// </summary>
	public void CheckPlayerLevel(int playerLevel)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.PlayerLevel, list);
		foreach (AchievementTableEntry item in list)
		{
			if (playerLevel >= item.m_iArg1)
			{
				_AddEntry(item);
			}
			int percent = playerLevel * 100 / item.m_iArg1;
			_SetAchievementProgress(item.m_iID, percent, item.m_iKey);
		}
		CheckLevelTip(playerLevel);
	}

	public void CheckPlayerPerfectClearLevelAmount(int playerPerfectClearLevelAmount)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.PerfectClearLevelAmount, list);
		foreach (AchievementTableEntry item in list)
		{
			if (playerPerfectClearLevelAmount >= item.m_iArg1)
			{
				_AddEntry(item);
			}
			int percent = playerPerfectClearLevelAmount * 100 / item.m_iArg1;
			_SetAchievementProgress(item.m_iID, percent, item.m_iKey);
		}
	}

	/// <summary>
	/// Matches a single cleared level number, not a count: clearing level 5 completes only the
	/// entry whose m_iArg1 is 5.
	/// </summary>
	public void CheckPlayerLevelClear(int level)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.LevelClear, list);
		foreach (AchievementTableEntry item in list)
		{
			if (level == item.m_iArg1)
			{
				_SetAchievementProgress(item.m_iID, 100, item.m_iKey);
				_AddEntry(item);
			}
			else
			{
				_SetAchievementProgress(item.m_iID, 0, item.m_iKey);
			}
		}
	}

	/// <summary>
	/// Threshold pattern on waves cleared in one play, compared against the value passed in, not a
	/// running total.
	/// </summary>
	public void CheckPlayerClearWaveAmountOnecePlay(int playerClearWaveAmountOnecePlay)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.ClearWaveAmountOnecePlay, list);
		foreach (AchievementTableEntry item in list)
		{
			if (playerClearWaveAmountOnecePlay >= item.m_iArg1)
			{
				_AddEntry(item);
			}
			int percent = playerClearWaveAmountOnecePlay * 100 / item.m_iArg1;
			_SetAchievementProgress(item.m_iID, percent, item.m_iKey);
		}
	}

	/// <summary>
	/// Exact match on a scene number, like CheckPlayerLevelClear.
	/// </summary>
	public void CheckPlayerSceneClear(int level)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.SceneClear, list);
		foreach (AchievementTableEntry item in list)
		{
			if (level == item.m_iArg1)
			{
				_SetAchievementProgress(item.m_iID, 100, item.m_iKey);
				_AddEntry(item);
			}
			else
			{
				_SetAchievementProgress(item.m_iID, 0, item.m_iKey);
			}
		}
	}

	/// <summary>
	/// Threshold pattern on the silver amount, so very large amounts times 100 are computed in int.
	/// </summary>
	public void CheckPlayerSilverAmount(int playerSilverAmount)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.SilverAmount, list);
		foreach (AchievementTableEntry item in list)
		{
			if (playerSilverAmount >= item.m_iArg1)
			{
				_AddEntry(item);
			}
			int percent = playerSilverAmount * 100 / item.m_iArg1;
			_SetAchievementProgress(item.m_iID, percent, item.m_iKey);
		}
	}

	public void CheckPlayerComboAmount(int playerComboAmount)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.ComboAmount, list);
		foreach (AchievementTableEntry item in list)
		{
			if (playerComboAmount >= item.m_iArg1)
			{
				_AddEntry(item);
			}
			int percent = playerComboAmount * 100 / item.m_iArg1;
			_SetAchievementProgress(item.m_iID, percent, item.m_iKey);
		}
	}

	public void CheckPlayerSuperComboKillAmount(int playerSuperComboKillAmount)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.SuperComboKillAmount, list);
		foreach (AchievementTableEntry item in list)
		{
			if (playerSuperComboKillAmount >= item.m_iArg1)
			{
				_AddEntry(item);
			}
			int percent = playerSuperComboKillAmount * 100 / item.m_iArg1;
			_SetAchievementProgress(item.m_iID, percent, item.m_iKey);
		}
	}

	public void CheckPlayerRiderKillAmount(int playerRiderKillAmount)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.RiderKillAmount, list);
		foreach (AchievementTableEntry item in list)
		{
			if (playerRiderKillAmount >= item.m_iArg1)
			{
				_AddEntry(item);
			}
			int percent = playerRiderKillAmount * 100 / item.m_iArg1;
			_SetAchievementProgress(item.m_iID, percent, item.m_iKey);
		}
	}

	public void CheckPlayerRideSkillKillAmount(int playerRideSkillKillAmount)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.RideSkillKillAmount, list);
		foreach (AchievementTableEntry item in list)
		{
			if (playerRideSkillKillAmount >= item.m_iArg1)
			{
				_AddEntry(item);
			}
			int percent = playerRideSkillKillAmount * 100 / item.m_iArg1;
			_SetAchievementProgress(item.m_iID, percent, item.m_iKey);
		}
	}

	public void CheckPlayerLowHPComboAmount(int playerLowHPComboAmount)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.LowHPComboAmount, list);
		foreach (AchievementTableEntry item in list)
		{
			if (playerLowHPComboAmount >= item.m_iArg1)
			{
				_AddEntry(item);
			}
			int percent = playerLowHPComboAmount * 100 / item.m_iArg1;
			_SetAchievementProgress(item.m_iID, percent, item.m_iKey);
		}
	}

	/// <summary>
	/// Inverted threshold: the entry unlocks when HP is at or below m_iArg1, so lower HP satisfies
	/// it. Otherwise 0 is offered.
	/// </summary>
	public void CheckPlayerHP(int playerHP)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.PlayerHP, list);
		foreach (AchievementTableEntry item in list)
		{
			if (playerHP <= item.m_iArg1)
			{
				_SetAchievementProgress(item.m_iID, 100, item.m_iKey);
				_AddEntry(item);
			}
			else
			{
				_SetAchievementProgress(item.m_iID, 0, item.m_iKey);
			}
		}
	}

	public void CheckPlayerKillNPCAmount(int playerKillNPCAmount)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.KillNPCAmount, list);
		foreach (AchievementTableEntry item in list)
		{
			if (playerKillNPCAmount >= item.m_iArg1)
			{
				_AddEntry(item);
			}
			int percent = playerKillNPCAmount * 100 / item.m_iArg1;
			_SetAchievementProgress(item.m_iID, percent, item.m_iKey);
		}
	}

	public void CheckPlayerRobotKillNPCAmount(int playerKillNPCAmount)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.RobotKillNPCAmount, list);
		foreach (AchievementTableEntry item in list)
		{
			if (playerKillNPCAmount >= item.m_iArg1)
			{
				_AddEntry(item);
			}
			int percent = playerKillNPCAmount * 100 / item.m_iArg1;
			_SetAchievementProgress(item.m_iID, percent, item.m_iKey);
		}
	}

	/// <summary>
	/// Entries whose m_iArg2 names another NPC type are skipped entirely, so their progress is left
	/// unchanged.
	/// </summary>
	public void CheckPlayerKillTypeNPCAmount(int playerKillTypeNPCAmount, int npcType)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.KillTypeNPCAmount, list);
		foreach (AchievementTableEntry item in list)
		{
			if (item.m_iArg2 != npcType)
			{
				continue;
			}
			if (playerKillTypeNPCAmount >= item.m_iArg1)
			{
				_AddEntry(item);
			}
			int percent = playerKillTypeNPCAmount * 100 / item.m_iArg1;
			_SetAchievementProgress(item.m_iID, percent, item.m_iKey);
		}
	}

	public void CheckPlayerBrokenObjectAmount(int playerBrokenObjectAmount)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.DestroySceneObjectAmount, list);
		foreach (AchievementTableEntry item in list)
		{
			if (playerBrokenObjectAmount >= item.m_iArg1)
			{
				_AddEntry(item);
			}
			int percent = playerBrokenObjectAmount * 100 / item.m_iArg1;
			_SetAchievementProgress(item.m_iID, percent, item.m_iKey);
		}
	}

	public void CheckPlayerFriendPointAmount(int playerFriendPointAmount)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.FriendPointAmount, list);
		foreach (AchievementTableEntry item in list)
		{
			if (playerFriendPointAmount >= item.m_iArg1)
			{
				_AddEntry(item);
			}
			int percent = playerFriendPointAmount * 100 / item.m_iArg1;
			_SetAchievementProgress(item.m_iID, percent, item.m_iKey);
		}
	}

	public void CheckPlayerSendFriendship(int playerSendFriendship)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.SendFriendship, list);
		foreach (AchievementTableEntry item in list)
		{
			if (playerSendFriendship >= item.m_iArg1)
			{
				_AddEntry(item);
			}
			int percent = playerSendFriendship * 100 / item.m_iArg1;
			_SetAchievementProgress(item.m_iID, percent, item.m_iKey);
		}
	}

	public void CheckPlayerFriendAmount(int playerFriendAmount)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.FriendAmount, list);
		foreach (AchievementTableEntry item in list)
		{
			if (playerFriendAmount >= item.m_iArg1)
			{
				_AddEntry(item);
			}
			int percent = playerFriendAmount * 100 / item.m_iArg1;
			_SetAchievementProgress(item.m_iID, percent, item.m_iKey);
		}
	}

	public void CheckPlayerHireStrangerAmount(int playerStrangerAmount)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.HireStrangerAmount, list);
		foreach (AchievementTableEntry item in list)
		{
			if (playerStrangerAmount >= item.m_iArg1)
			{
				_AddEntry(item);
			}
			int percent = playerStrangerAmount * 100 / item.m_iArg1;
			_SetAchievementProgress(item.m_iID, percent, item.m_iKey);
		}
	}

	public void CheckPlayerColorAmount(int playerColorAmount)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.ColorAmount, list);
		foreach (AchievementTableEntry item in list)
		{
			if (playerColorAmount >= item.m_iArg1)
			{
				_AddEntry(item);
			}
			int percent = playerColorAmount * 100 / item.m_iArg1;
			_SetAchievementProgress(item.m_iID, percent, item.m_iKey);
		}
	}

	public void CheckPlayerDeadAmount(int playerDeadAmount)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.DeadAmount, list);
		foreach (AchievementTableEntry item in list)
		{
			if (playerDeadAmount >= item.m_iArg1)
			{
				_AddEntry(item);
			}
			int percent = playerDeadAmount * 100 / item.m_iArg1;
			_SetAchievementProgress(item.m_iID, percent, item.m_iKey);
		}
	}

	/// <summary>
	/// The entry completes only when both the suit (m_iArg1) and the title (m_iArg2) match.
	/// </summary>
	public void CheckTitleSuit(int suitID, int titleID)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.TitleSuit, list);
		foreach (AchievementTableEntry item in list)
		{
			if (suitID == item.m_iArg1 && titleID == item.m_iArg2)
			{
				_SetAchievementProgress(item.m_iID, 100, item.m_iKey);
				_AddEntry(item);
			}
			else
			{
				_SetAchievementProgress(item.m_iID, 0, item.m_iKey);
			}
		}
	}

	public void CheckGoldGearAmount(int goldGearAmount)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.GoldGearAmount, list);
		foreach (AchievementTableEntry item in list)
		{
			if (goldGearAmount >= item.m_iArg1)
			{
				_AddEntry(item);
			}
			int percent = goldGearAmount * 100 / item.m_iArg1;
			_SetAchievementProgress(item.m_iID, percent, item.m_iKey);
		}
	}

	public void CheckSilverGearAmount(int silverGearAmount)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.SilverGearAmount, list);
		foreach (AchievementTableEntry item in list)
		{
			if (silverGearAmount >= item.m_iArg1)
			{
				_AddEntry(item);
			}
			int percent = silverGearAmount * 100 / item.m_iArg1;
			_SetAchievementProgress(item.m_iID, percent, item.m_iKey);
		}
	}

	public void CheckPlayerTitleSuitAmount(int suitAmount, int titleID)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.TitleSuitAmount, list);
		foreach (AchievementTableEntry item in list)
		{
			// Unlocking needs a matching title, and entries for other titles get 0 percent.
			if (suitAmount >= item.m_iArg1 && titleID == item.m_iArg2)
			{
				_AddEntry(item);
			}
			int percent = (titleID == item.m_iArg2) ? (suitAmount * 100 / item.m_iArg1) : 0;
			_SetAchievementProgress(item.m_iID, percent, item.m_iKey);
		}
	}

	/// <summary>
	/// Robot counterpart of CheckPlayerTitleSuitAmount, with the same title rule.
	/// </summary>
	public void CheckRobotTitleSuitAmount(int suitAmount, int titleID)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.RobotTitleSuitAmount, list);
		foreach (AchievementTableEntry item in list)
		{
			if (suitAmount >= item.m_iArg1 && titleID == item.m_iArg2)
			{
				_AddEntry(item);
			}
			int percent = (titleID == item.m_iArg2) ? (suitAmount * 100 / item.m_iArg1) : 0;
			_SetAchievementProgress(item.m_iID, percent, item.m_iKey);
		}
	}

	/// <summary>
	/// Also reached from _AddEntry with the size of the unlocked list. See _AddEntry for how that
	/// recursion ends.
	/// </summary>
	public void CheckAchievementAmount(int achievementAmount)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.AchievementAmount, list);
		foreach (AchievementTableEntry item in list)
		{
			if (achievementAmount >= item.m_iArg1)
			{
				_AddEntry(item);
			}
			int percent = achievementAmount * 100 / item.m_iArg1;
			_SetAchievementProgress(item.m_iID, percent, item.m_iKey);
		}
	}

	/// <summary>
	/// Writes every tracked percent back. Entries offered 0 turn from -1 into 0, while entries
	/// never offered anything are written back as -1. It then flushes storage.
	/// </summary>
	public void SaveAchievementPercent()
	{
		foreach (KeyValuePair<int, int> item in m_mapCurAchievementProgress)
		{
			MPlayerPrefab.SetInt("Achievement" + item.Key, item.Value);
		}
		MPlayerPrefab.Save();
	}

	/// <summary>
	/// For each slotted kill quest, reads the matching daily counter, divides it by the target
	/// m_iAddLimit1, and stores the result as the Quest_ percent. m_AddLimit2 selects a weapon or
	/// skill counter. An m_iAddLimit3 of zero selects the plain key, and any other value selects
	/// the suffixed key.
	/// </summary>
	public void UpdateQuestKillMonster(int playerLV)
	{
		for (int i = 1; i <= 6; i++)
		{
			int iQuestID = MPlayerPrefab.GetInt("QuestID_" + i, -1);
			if (iQuestID < 0)
			{
				continue;
			}
			float fProgress = 0f;
			QuestTableEntry questTableEntry = CommonData.m_pQuestTable.FindEntryByID(iQuestID);
			if (questTableEntry == null || questTableEntry.m_MainLimit != QuestTableEntry.QuestMainLimit.KillNPCAmount)
			{
				continue;
			}
			// Suffix for the counter key: values up to 100 are used as they are, and larger values
			// become 10000 plus their last two digits. For example, 7 reads Daily_Sword_kill_7,
			// and 205 reads Daily_Sword_kill_10005.
			int iKeySuffix = ((questTableEntry.m_iAddLimit3 <= 100) ? questTableEntry.m_iAddLimit3 : (questTableEntry.m_iAddLimit3 % 100 + 10000));
			// A nonzero sub-limit other than the five listed leaves fProgress at 0, and that 0 is
			// still stored below.
			if (questTableEntry.m_AddLimit2 != 0)
			{
				if (questTableEntry.m_AddLimit2 == QuestTableEntry.QuestAddLimit2.Sword)
				{
					fProgress = ((questTableEntry.m_iAddLimit3 == 0) ? ((float)MPlayerPrefab.GetInt("Daily_Sword_kill", 0) / questTableEntry.m_iAddLimit1) : ((float)MPlayerPrefab.GetInt("Daily_Sword_kill_" + iKeySuffix, 0) / questTableEntry.m_iAddLimit1));
				}
				else if (questTableEntry.m_AddLimit2 == QuestTableEntry.QuestAddLimit2.Spear)
				{
					fProgress = ((questTableEntry.m_iAddLimit3 == 0) ? ((float)MPlayerPrefab.GetInt("Daily_Spear_kill", 0) / questTableEntry.m_iAddLimit1) : ((float)MPlayerPrefab.GetInt("Daily_Spear_kill_" + iKeySuffix, 0) / questTableEntry.m_iAddLimit1));
				}
				else if (questTableEntry.m_AddLimit2 == QuestTableEntry.QuestAddLimit2.Lance)
				{
					fProgress = ((questTableEntry.m_iAddLimit3 == 0) ? ((float)MPlayerPrefab.GetInt("Daily_Lance_kill", 0) / questTableEntry.m_iAddLimit1) : ((float)MPlayerPrefab.GetInt("Daily_Lance_kill_" + iKeySuffix, 0) / questTableEntry.m_iAddLimit1));
				}
				else if (questTableEntry.m_AddLimit2 == QuestTableEntry.QuestAddLimit2.RideSkill)
				{
					// RideSkill reads the RushSkill counter, and SuperCombo below reads the Skill
					// counter.
					fProgress = ((questTableEntry.m_iAddLimit3 == 0) ? ((float)MPlayerPrefab.GetInt("Daily_RushSkill_kill", 0) / questTableEntry.m_iAddLimit1) : ((float)MPlayerPrefab.GetInt("Daily_RushSkill_kill_" + iKeySuffix, 0) / questTableEntry.m_iAddLimit1));
				}
				else if (questTableEntry.m_AddLimit2 == QuestTableEntry.QuestAddLimit2.SuperCombo)
				{
					fProgress = ((questTableEntry.m_iAddLimit3 == 0) ? ((float)MPlayerPrefab.GetInt("Daily_Skill_kill", 0) / questTableEntry.m_iAddLimit1) : ((float)MPlayerPrefab.GetInt("Daily_Skill_kill_" + iKeySuffix, 0) / questTableEntry.m_iAddLimit1));
				}
			}
			else if (questTableEntry.m_iAddLimit3 != 0)
			{
				fProgress = (float)MPlayerPrefab.GetInt("Daily_Total_Kill_" + iKeySuffix, 0) / questTableEntry.m_iAddLimit1;
			}
			else
			{
				fProgress = (float)MPlayerPrefab.GetInt("Daily_Total_Kill", 0) / questTableEntry.m_iAddLimit1;
			}
			// Completion is queued at 100 percent or more, but the stored percent is not capped: 3
			// of 4 stores 75, and 12 of 10 stores 120.
			if (fProgress >= 1.0)
			{
				_AddQuestEntry(playerLV, questTableEntry);
			}
			MPlayerPrefab.SetInt("Quest_" + iQuestID, (int)(fProgress * 100f));
		}
	}

	/// <summary>
	/// Same scheme as UpdateQuestKillMonster, but for combo quests, with only sword, spear and
	/// lance sub-limits.
	/// </summary>
	public void UpdateQuestCombo(int playerLV)
	{
		for (int i = 1; i <= 6; i++)
		{
			int iQuestID = MPlayerPrefab.GetInt("QuestID_" + i, -1);
			if (iQuestID < 0)
			{
				continue;
			}
			float fProgress = 0f;
			QuestTableEntry questTableEntry = CommonData.m_pQuestTable.FindEntryByID(iQuestID);
			if (questTableEntry == null || questTableEntry.m_MainLimit != QuestTableEntry.QuestMainLimit.ComboAmount)
			{
				continue;
			}
			int iKeySuffix = ((questTableEntry.m_iAddLimit3 <= 100) ? questTableEntry.m_iAddLimit3 : (questTableEntry.m_iAddLimit3 % 100 + 10000));
			if (questTableEntry.m_AddLimit2 != 0)
			{
				if (questTableEntry.m_AddLimit2 == QuestTableEntry.QuestAddLimit2.Sword)
				{
					fProgress = ((questTableEntry.m_iAddLimit3 == 0) ? ((float)MPlayerPrefab.GetInt("Daily_SwordCombo", 0) / questTableEntry.m_iAddLimit1) : ((float)MPlayerPrefab.GetInt("Daily_SwordCombo_" + iKeySuffix, 0) / questTableEntry.m_iAddLimit1));
				}
				else if (questTableEntry.m_AddLimit2 == QuestTableEntry.QuestAddLimit2.Spear)
				{
					fProgress = ((questTableEntry.m_iAddLimit3 == 0) ? ((float)MPlayerPrefab.GetInt("Daily_SpearCombo", 0) / questTableEntry.m_iAddLimit1) : ((float)MPlayerPrefab.GetInt("Daily_SpearCombo_" + iKeySuffix, 0) / questTableEntry.m_iAddLimit1));
				}
				else if (questTableEntry.m_AddLimit2 == QuestTableEntry.QuestAddLimit2.Lance)
				{
					fProgress = ((questTableEntry.m_iAddLimit3 == 0) ? ((float)MPlayerPrefab.GetInt("Daily_LanceCombo", 0) / questTableEntry.m_iAddLimit1) : ((float)MPlayerPrefab.GetInt("Daily_LanceCombo_" + iKeySuffix, 0) / questTableEntry.m_iAddLimit1));
				}
			}
			else if (questTableEntry.m_iAddLimit3 != 0)
			{
				fProgress = (float)MPlayerPrefab.GetInt("Daily_Combo_" + iKeySuffix, 0) / questTableEntry.m_iAddLimit1;
			}
			else
			{
				fProgress = (float)MPlayerPrefab.GetInt("Daily_Combo", 0) / questTableEntry.m_iAddLimit1;
			}
			// Same rule as for kills: the percent can exceed 100, which
			// LoadCompletedQuestFromPlayerPrefs also counts as complete.
			if (fProgress >= 1.0)
			{
				_AddQuestEntry(playerLV, questTableEntry);
			}
			MPlayerPrefab.SetInt("Quest_" + iQuestID, (int)(fProgress * 100f));
		}
	}

	/// <summary>
	/// Perfect-clear quests have no weapon sub-limit; only m_iAddLimit3 chooses between the plain
	/// and suffixed counters.
	/// </summary>
	public void UpdateQuestPerfectClear(int playerLV)
	{
		for (int i = 1; i <= 6; i++)
		{
			int iQuestID = MPlayerPrefab.GetInt("QuestID_" + i, -1);
			if (iQuestID < 0)
			{
				continue;
			}
			float fProgress = 0f;
			QuestTableEntry questTableEntry = CommonData.m_pQuestTable.FindEntryByID(iQuestID);
			if (questTableEntry == null || questTableEntry.m_MainLimit != QuestTableEntry.QuestMainLimit.PerfectClearAmount)
			{
				continue;
			}
			int iKeySuffix = ((questTableEntry.m_iAddLimit3 <= 100) ? questTableEntry.m_iAddLimit3 : (questTableEntry.m_iAddLimit3 % 100 + 10000));
			if (questTableEntry.m_iAddLimit3 != 0)
			{
				fProgress = (float)MPlayerPrefab.GetInt("Daily_Perfect_Count_" + iKeySuffix, 0) / questTableEntry.m_iAddLimit1;
			}
			else
			{
				fProgress = (float)MPlayerPrefab.GetInt("Daily_Perfect_Count", 0) / questTableEntry.m_iAddLimit1;
			}
			if (fProgress >= 1.0)
			{
				_AddQuestEntry(playerLV, questTableEntry);
			}
			MPlayerPrefab.SetInt("Quest_" + iQuestID, (int)(fProgress * 100f));
		}
	}

	/// <summary>
	/// Gold quests always read the suffixed key, so an m_iAddLimit3 of 0 reads Daily_Gold_0 rather
	/// than a plain gold key.
	/// </summary>
	public void UpdateQuestGold(int playerLV)
	{
		for (int i = 1; i <= 6; i++)
		{
			int iQuestID = MPlayerPrefab.GetInt("QuestID_" + i, -1);
			if (iQuestID < 0)
			{
				continue;
			}
			float fProgress = 0f;
			QuestTableEntry questTableEntry = CommonData.m_pQuestTable.FindEntryByID(iQuestID);
			if (questTableEntry == null || questTableEntry.m_MainLimit != QuestTableEntry.QuestMainLimit.Gold)
			{
				continue;
			}
			int iKeySuffix = ((questTableEntry.m_iAddLimit3 <= 100) ? questTableEntry.m_iAddLimit3 : (questTableEntry.m_iAddLimit3 % 100 + 10000));
			fProgress = (float)MPlayerPrefab.GetInt("Daily_Gold_" + iKeySuffix, 0) / questTableEntry.m_iAddLimit1;
			if (fProgress >= 1.0)
			{
				_AddQuestEntry(playerLV, questTableEntry);
			}
			MPlayerPrefab.SetInt("Quest_" + iQuestID, (int)(fProgress * 100f));
		}
	}

	/// <summary>
	/// Picks the tip table by language code: TW and CN each have their own table, and any other
	/// language uses the default one.
	/// </summary>
	private LevelTipTable _GetCurLevelTipTable()
	{
		string curLanguage = MutiLanguage.GetCurLanguage();
		if (curLanguage == "TW")
		{
			return CommonData.m_pLevelTipTableTW;
		}
		if (curLanguage == "CN")
		{
			return CommonData.m_pLevelTipTableCN;
		}
		return CommonData.m_pLevelTipTable;
	}

	/// <summary>
	/// Appends every tip the current table lists for this level, without checking for tips already
	/// queued.
	/// </summary>
	public void CheckLevelTip(int playerLevel)
	{
		List<LevelTipTableEntry> list = new List<LevelTipTableEntry>();
		_GetCurLevelTipTable().FindEntryByPlayerLevel(playerLevel, list);
		foreach (LevelTipTableEntry item in list)
		{
			m_NewLevelTipList.Add(item);
		}
	}
}
