/*
 * Makes a scene monster summon others on a timer. Init resolves an AI entry by id and keeps the
 * summon entry it refers to, if any; FixedUpdate then asks MainController to spawn monsters every
 * m_fTime seconds while this monster's HP is not zero.
 */
using UnityEngine;

/* 用于处理场景怪物的AI，AI逻辑需要在SObjAnimation做响应
 */
public class SObjAI : MonoBehaviour 
{
	//Me
	private MainController pMainController;
	private CCharacterAttr pAttr;
	private AIEntry pAIEntry;
	private AISummonEntry pAISummonEntry;
	
	//summon vars
	private float m_fTimePass;
	
	void Start ()
	{
		m_fTimePass = 0.0f;
	}
	
	void FixedUpdate ()
	{
		_UpdateSummon();
	}
	
	//Summon Monster AI
	private void _UpdateSummon()
	{
		// Stays inactive until Init has found a summon entry.
		if(pAISummonEntry == null || pAttr.HP == 0)
		{
			return;
		}
		
		m_fTimePass += Time.fixedDeltaTime;
		if(m_fTimePass > pAISummonEntry.m_fTime)
		{
			// Subtracting keeps the remainder: with m_fTime 5, an accumulated 5.02 leaves 0.02,
			// and at most one summon happens per step.
			m_fTimePass -= pAISummonEntry.m_fTime;
			// m_bInside spawns at this monster's position; otherwise Vector3.zero is passed to
			// SummonMonster.
			if(pAISummonEntry.m_bInside)
			{
				pMainController.SummonMonster(pAISummonEntry.m_iMonsterID, pAISummonEntry.m_iMonsterAI, pAISummonEntry.m_iNumber, this.transform.position);
			}
			else
			{
				pMainController.SummonMonster(pAISummonEntry.m_iMonsterID, pAISummonEntry.m_iMonsterAI, pAISummonEntry.m_iNumber, Vector3.zero);
			}	
		}
	}
	
	/// <summary>
	/// Returns false for a missing controller, AI id or attribute component; with no main_control
	/// object it still returns true while leaving summoning off.
	/// </summary>
	public bool Init(int ai_id)
	{
		GameObject gobj = GameObject.FindWithTag("main_control");
		if (gobj != null)
		{
			pMainController = gobj.GetComponent<MainController>();
			if(pMainController == null)
			{
				return false;
			}
			if(!CommonData.m_pAITable.m_mapEntry.ContainsKey(ai_id))
			{
				return false;
			}
			pAttr = GetComponent<CCharacterAttr>();
			if(pAttr == null)
			{
				return false;
			}
			pAIEntry = CommonData.m_pAITable.m_mapEntry[ai_id];
			
			if(pAIEntry.m_iSummonID > 0)
			{
				if(CommonData.m_pAISummonTable.m_mapEntry.ContainsKey(pAIEntry.m_iSummonID))
				{
					pAISummonEntry = CommonData.m_pAISummonTable.m_mapEntry[pAIEntry.m_iSummonID];
				}
			}
		}
		
		return true;
	}
	
}
