/*
 * Holds the state of one fight run: scene position counters (level, onslaught, wave), rewards, and
 * kill tallies, plus lifetime kill totals per weapon. Reset restores per-run defaults.
 * LoadPlayerPrefab and SavePlayerPrefab move the lifetime totals to and from MPlayerPrefab under
 * fixed keys. The Get methods derive wave, difficulty, table and scene indices from the counters,
 * with iType 1 taking separate branches.
 */
using UnityEngine;
using System.Collections.Generic;

public class FightingRecord : MonoBehaviour
{
	// basic need
	public bool bComeBack = false;
	public int iPC_Mode;

	public int iType = 0;				// 0 = scene fighting , 1 = challenge fighting
	public int iScene_Level;		// max top = 2
	public int iScene_StartOnslaught;
	public int iScene_Onslaught;	// it looks like chapter
	public int iScene_StartWave;
	public int iScene_Wave;	    // it looks like stage
	public int iStageWave = 5;
	public int iEndWave = 25;
	public string sScene_Page;
	public string sScene_Name;
	// cash reward info. set -1 when PC
	public int iScene_Bouns;		// 5 wave
	public float fRewardRate;

	// for record and display
	public int iSilver = 0;
	public int iGold = 0;
	public int iExp = 0;
	public int iFriendExp = 0;
	public int iFriendPoint = 0;
	public int iScore = 0;
	public int iPerfect = 0;
	public int iMaxComboValue = 0;
	public int iKillMonsterCount = 0;
	public int iTotalKill = 0;
	public int iTotalRobotKill = 0;
	public int iRobotSkillKill = 0;
	public Dictionary<int, int> mapKillMonster = new Dictionary<int, int>();
	public List<InfluenceUnit> m_vInfluenceManager = new List<InfluenceUnit>();
	// save in player prefab
	public Dictionary<int, int> mapWeaponKillMonster = new Dictionary<int, int>();

	/// <summary>
	/// Clears per-run values only; iTotalKill, iTotalRobotKill, iRobotSkillKill and
	/// mapWeaponKillMonster keep their values, since they are the persisted lifetime totals.
	/// </summary>
	public void Reset()
	{
		bComeBack = false;
		iPC_Mode = 2;

		iType = 0;
		iScene_Level = 1;
		iScene_StartOnslaught = 1;
		iScene_Onslaught = 1;
		iScene_StartWave = 1;
		iScene_Wave = 1;
		sScene_Page = string.Empty;
		sScene_Name = string.Empty;

		iScene_Bouns = -1;
		fRewardRate = 1.0f;

		iSilver = 0;
		iGold = 0;
		iExp = 0;
		iFriendExp = 0;
		iFriendPoint = 0;
		iScore = 0;
		iPerfect = 0;
		iMaxComboValue = 0;
		iKillMonsterCount = 0;
		mapKillMonster.Clear();
		m_vInfluenceManager.Clear();
	}

	public void LoadPlayerPrefab()
	{
		// Only weapons missing from the map are read, so a second call does not overwrite counts
		// already gathered in memory; the three totals below are reread on every call.
		if (!mapWeaponKillMonster.ContainsKey(CommonData.WEAPON_KATANA))
			mapWeaponKillMonster.Add(CommonData.WEAPON_KATANA, MPlayerPrefab.GetInt("Record_Skean_kill", 0));

		if (!mapWeaponKillMonster.ContainsKey(CommonData.WEAPON_DOUBLE_AXE))
			mapWeaponKillMonster.Add(CommonData.WEAPON_DOUBLE_AXE, MPlayerPrefab.GetInt("Record_Hammer_kill", 0));

		if (!mapWeaponKillMonster.ContainsKey(CommonData.WEAPON_BOW))
			mapWeaponKillMonster.Add(CommonData.WEAPON_BOW, MPlayerPrefab.GetInt("Record_Bow_kill", 0));

		if (!mapWeaponKillMonster.ContainsKey(CommonData.WEAPON_SWORD))
			mapWeaponKillMonster.Add(CommonData.WEAPON_SWORD, MPlayerPrefab.GetInt("Record_Sword_kill", 0));

		if (!mapWeaponKillMonster.ContainsKey(CommonData.WEAPON_KNIFE))
			mapWeaponKillMonster.Add(CommonData.WEAPON_KNIFE, MPlayerPrefab.GetInt("Record_Knife_kill", 0));

		if (!mapWeaponKillMonster.ContainsKey(CommonData.WEAPON_GUN))
			mapWeaponKillMonster.Add(CommonData.WEAPON_GUN, MPlayerPrefab.GetInt("Record_Gun_kill", 0));

		iRobotSkillKill = MPlayerPrefab.GetInt("Record_Robot_Skill_kill", 0);
		iTotalKill = MPlayerPrefab.GetInt("Record_Total_Kill", 0);
		iTotalRobotKill = MPlayerPrefab.GetInt("Record_Total_Robot_Kill", 0);

	}
	public void SavePlayerPrefab()
	{
		foreach (KeyValuePair<int, int> pair in mapWeaponKillMonster)
		{
			// Keys other than the six weapon constants match no case and are not saved.
			switch (pair.Key)
			{
				case CommonData.WEAPON_KATANA:
					MPlayerPrefab.SetInt("Record_Skean_kill", pair.Value);
					break;
				case CommonData.WEAPON_DOUBLE_AXE:
					MPlayerPrefab.SetInt("Record_Hammer_kill", pair.Value);
					break;
				case CommonData.WEAPON_BOW:
					MPlayerPrefab.SetInt("Record_Bow_kill", pair.Value);
					break;
				case CommonData.WEAPON_SWORD:
					MPlayerPrefab.SetInt("Record_Sword_kill", pair.Value);
					break;
				case CommonData.WEAPON_KNIFE:
					MPlayerPrefab.SetInt("Record_Knife_kill", pair.Value);
					break;
				case CommonData.WEAPON_GUN:
					MPlayerPrefab.SetInt("Record_Gun_kill", pair.Value);
					break;
			}
		}
		MPlayerPrefab.SetInt("Record_Robot_Skill_kill", iRobotSkillKill);

		MPlayerPrefab.SetInt("Record_Total_Kill", iTotalKill);
		MPlayerPrefab.SetInt("Record_Total_Robot_Kill", iTotalRobotKill);
		MPlayerPrefab.Save();
	}

	// function for get simple info

	public int GetMonsterWave()
	{
		if (iType == 1)
			return iScene_Wave;

		// Onslaughts alternate between two 30-wave blocks: onslaught 2 wave 7 gives 1*30+7 = 37,
		// while onslaught 3 wave 7 gives 0*30+7 = 7.
		return (iScene_Onslaught - 1) % 2 * 30 + iScene_Wave;
	}
	public int GetDifficult()
	{
		if (iType == 1)
			return 100 + iScene_Onslaught;

		// Each level adds thirty, each onslaught three and each ten waves one; level 1, onslaught
		// 2, wave 15 gives 0+3+1+1 = 5.
		return (iScene_Level - 1) * 30 + (iScene_Onslaught - 1) * 3 + ((iScene_Wave - 1) / 10) + 1;
	}
	public int GetContinueClearWave()
	{
		// Counts waves cleared since the start point, taking an onslaught as 30 waves: start
		// onslaught 1 wave 3, now onslaught 2 wave 5 gives 30+5-3 = 32.
		return (iScene_Onslaught - iScene_StartOnslaught) * 30 + iScene_Wave - iScene_StartWave;
	}
	public int GetTableIndex()
	{
		// Each level spans five entries and two onslaughts share one: level 2 with onslaught 3 or
		// 4 gives 5+2 = 7.
		return (iScene_Level - 1) * 5 + (iScene_Onslaught + 1) / 2;
	}
	public int GetSceneIndex()
	{
		return GetSceneIndex(iScene_Wave);

	}
	public int GetSceneIndex(int iWave)
	{
		if (iType == 1)
			return 7;

		// Each level covers three scenes of ten waves each; level 2 wave 25 gives 3+2+1 = 6.
		return (iScene_Level - 1) * 3 + ((iWave - 1) / 10) + 1;
	}
	public int GetSubWave()
	{
		return GetSubWave(iScene_Wave);
	}

	public int GetSubWave(int iWave)
	{
		if (iType == 1)
			return iWave;

		// Maps the wave into 1..10 within its block of ten: wave 15 gives 5, wave 20 gives 10.
		return (iWave - 1) % 10 + 1;
	}
	public bool IsFinalWave()
	{
		// The remainder lies in 0..9; with the default iStageWave of 5, waves 5, 15 and 25 count
		// as final.
		return (iScene_Wave % 10 == iStageWave);
	}
};
