/*
 * Tracks total play time and per-store-entry usage counts, saving both through MPlayerPrefab.
 * Update adds frame time and, once per elapsed minute, saves 60 more seconds of play time and
 * calls _SubmitExpendLog. Usage counts are stored under "Expend_<store id>" keys, each with a
 * "Dirty" flag key, and are mirrored in an in-memory list. That list is loaded from the store
 * table either on Restart, when CommonData is ready, or on the first ExpendLog call.
 */
using System.Collections.Generic;
using UnityEngine;

public class MPlayerRecord : MonoBehaviour
{
	private struct SExpendLog
	{
		public int m_iStoreID;
		public int m_iCount;
		public int m_iDirty;//有同步則去除標籤
	}
	/// <summary>
	/// Seconds not yet credited to m_iPlayTime.
	/// </summary>
	private float m_fTimePass;
	private int m_iPlayTime;

	private bool m_bExpendLogInit = false;
	private bool m_bExpendLogBag = false;
	private List<SExpendLog> m_liExpendLog = new List<SExpendLog>();

	void OnDestroy()
	{
		m_liExpendLog.Clear();

        MRelease.ClearAllObjectPoint(this);
    }

	void Start()
	{
		Restart();
	}

	public void Restart()
	{
		//初始化遊戲參數

		//累計遊戲時間
		m_iPlayTime = MPlayerPrefab.GetInt("PR_PlayTime", 0);

		// Clearing the list and flags lets _InitExpendLog reload without duplicating entries.
		m_bExpendLogInit = false;
		m_bExpendLogBag = false;
		m_liExpendLog.Clear();

		if (CommonData.ReadyToUse)
			_InitExpendLog();
	}

	void Update()
	{
		m_fTimePass += Time.deltaTime;
		if (m_fTimePass > 60f)
		{
			// Subtracting keeps the leftover: 60.3 seconds becomes 0.3.
			m_fTimePass -= 60f;
			m_iPlayTime += 60;
			MPlayerPrefab.SetInt("PR_PlayTime", m_iPlayTime);

			_SubmitExpendLog();
		}
	}

	public void ExpendLog(StoreTableEntry pStoreItem)
	{
		if (pStoreItem == null)
			return;

		if (!m_bExpendLogInit)
			_InitExpendLog();

		string szKey = "Expend_" + pStoreItem.m_iID;
		if (MPlayerPrefab.HasKey(szKey))
		{
			MPlayerPrefab.SetInt(szKey, MPlayerPrefab.GetInt(szKey) + 1);
			MPlayerPrefab.SetInt(szKey + "Dirty", 1);
			// Only entries already in the list are updated here; the else branch writes prefs but
			// leaves the list unchanged.
			for (int i = 0; i != m_liExpendLog.Count; ++i)
			{
				if (m_liExpendLog[i].m_iStoreID == pStoreItem.m_iID)
				{
					SExpendLog kLog = m_liExpendLog[i];
					kLog.m_iCount++;
					kLog.m_iDirty = 1;
					m_liExpendLog[i] = kLog;
					break;
				}
			}
		}
		else
		{
			MPlayerPrefab.SetInt(szKey, 1);
			MPlayerPrefab.SetInt(szKey + "Dirty", 1);
		}
	}

	/// <summary>
	/// 開局時自動掃描背包等同開局加強
	/// </summary>
	/// <param name="player"></param>
	public void ExpendLogAddBag(CMainPlayer player)
	{
		if (m_bExpendLogBag)
			return;
		m_bExpendLogBag = true;

		// For each bag item, the first store entry with the same item ID ends the search, whether
		// or not it is added; the entry is added to the list only, with count 1.
		foreach (ItemSets pSet in player.m_pItemBag.m_mapItems.Values)
		{
			foreach (StoreTableEntry pStoreItem in CommonData.m_pStoreTable.m_mapEntry.Values)
			{
				if (pSet.m_iItemID != pStoreItem.m_iItemID)
					continue;

				string szKey = "Expend_" + pStoreItem.m_iID;
				if (!MPlayerPrefab.HasKey(szKey))
				{
					SExpendLog kLog = new SExpendLog();
					kLog.m_iStoreID = pStoreItem.m_iID;
					kLog.m_iCount = 1;
					kLog.m_iDirty = 1;
					m_liExpendLog.Add(kLog);
				}

				break;
			}
		}
	}


	//----------------pravite-------------------
	void _InitExpendLog()
	{
		m_bExpendLogInit = true;
		foreach (StoreTableEntry pStoreItem in CommonData.m_pStoreTable.m_mapEntry.Values)
		{
			string szKey = "Expend_" + pStoreItem.m_iID;
			if (MPlayerPrefab.HasKey(szKey))
			{
				SExpendLog kLog = new SExpendLog();
				kLog.m_iStoreID = pStoreItem.m_iID;
				kLog.m_iCount = MPlayerPrefab.GetInt(szKey);
				// A missing Dirty key counts as dirty.
				kLog.m_iDirty = MPlayerPrefab.GetInt(szKey + "Dirty", 1);
				m_liExpendLog.Add(kLog);
			}
		}
	}

	void _SubmitExpendLog()
	{
	}
}
