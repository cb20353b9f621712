/*
 * Spawns and tracks the destroyable objects listed for one scene in
 * CommonData.m_pDestroyObjectTable, whose entries are keyed by an int index. Init must run first:
 * while no entries were found for the scene, every public method returns at once.
 * CreateDestroyObject fills empty entries with new instances up to m_iMaxNumber, and ObjectDead
 * empties an entry again. Both keep m_iCurNumber in step with the entries whose m_Object is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class DestroyController : MonoBehaviour 
{
	public int	m_iMaxNumber	= 5;
	/// <summary>
	/// Count of live spawned objects: raised in CreateDestroyObject, lowered in ObjectDead and
	/// never taken below zero.
	/// </summary>
	private int m_iCurNumber 	=0;
	/// <summary>
	/// Entries whose stored position is closer than this to the requested position are left empty
	/// on that pass.
	/// </summary>
	private float m_fDistance  =2.5f;
	/// <summary>
	/// The same dictionary object the table holds, so writing an entry's m_Object here is seen
	/// through the table too.
	/// </summary>
	private Dictionary<int, CDestroyObjectEntry> m_mapDestroyObject = null;
	
	private string	m_sSceneName = string.Empty;
	
	void OnDestroy()
	{
		m_mapDestroyObject = null;
	}
	public void	Init(string sScene)
	{
		m_sSceneName = sScene;
		// An unknown scene leaves the map null.
		if(CommonData.m_pDestroyObjectTable.m_mapEntry.ContainsKey(m_sSceneName))
		{
			m_mapDestroyObject = CommonData.m_pDestroyObjectTable.m_mapEntry[m_sSceneName];
		}
	}
	
	void Start () {
	
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	/// <summary>
	/// Touches only entries that currently hold an object, and among those only objects that have a
	/// Collider.
	/// </summary>
	public void EnableCollider(bool bEnable)
	{
		if(m_mapDestroyObject == null)
		{
			return;
		}
		foreach(CDestroyObjectEntry entry in m_mapDestroyObject.Values)
		{
			if(entry.m_Object != null)
			{
				Collider cd = entry.m_Object.GetComponent<Collider>();
				if(cd != null)
				{
					cd.enabled = bEnable;
				}
			}
		}
	}
	
	/// <summary>
	/// Frees the slot so a later CreateDestroyObject can refill it; an unknown index is ignored.
	/// </summary>
	public void 	ObjectDead(int iIndex)
	{
		if(m_mapDestroyObject != null && m_mapDestroyObject.ContainsKey(iIndex))
		{ 
			m_mapDestroyObject[iIndex].m_Object = null;
			if(m_iCurNumber > 0)
			{
				m_iCurNumber --;
			}
		}
	}
	
	//创建新的社交物体。
	public void CreateDestroyObject(Vector3 pos)
	{
		if(m_mapDestroyObject == null)
		{
			return;
		}
		if(m_iCurNumber >= m_iMaxNumber)
		{
			return;
		}
		// The int overload of Random.Range excludes its upper bound, so the scan starts at
		// 0..Count-1.
		int iBegin = Random.Range(0,m_mapDestroyObject.Count);
		int iTemp = iBegin;
		// Walks the indices once in a circle, for example Count 4 and start 2 visits 2, 3, 0, 1.
		// It stops early once the cap is reached.
		do
		{
			if(m_mapDestroyObject.ContainsKey(iTemp))
			{
				CDestroyObjectEntry entry = m_mapDestroyObject[iTemp];
				if(entry.m_Object == null)
				{
					// At a distance such as 1.8, which is under 2.5, this slot stays empty this
					// time.
					if(((entry.m_vObjectPos - pos).magnitude) < m_fDistance)
					{
					
					}
					else
					{
						GameObject temp = _CreateDestroyObject(iTemp, entry);
						// If creation fails, the slot stays empty and the count is not raised.
						if(temp)
						{
							m_iCurNumber++;
							entry.m_Object = temp;
						}
					}
				}
			}
			if(m_iCurNumber >= m_iMaxNumber)
			{
					break;
			}
			iTemp++;
			if(iTemp == m_mapDestroyObject.Count)
			{
				iTemp = 0;
			}
		}while(iTemp != iBegin);
	}
	
	
	/// <summary>
	/// Loads the prefab named by the entry and places it with the entry's position, rotation and
	/// scale. Returns null when the prefab is missing or has no SObjAnimation.
	/// </summary>
	private GameObject _CreateDestroyObject(int iIndex, CDestroyObjectEntry entry)
	{
		// new GameObject
		GameObject TR = (GameObject)Resources.Load (entry.m_sObjectName, typeof(GameObject));
		if (TR == null) 
		{
			return null;
		}
		
		GameObject so = (GameObject)GameObject.Instantiate (TR);
		so.name = entry.m_sObjectName;
		
		// set scale for the new SO
		so.transform.position = entry.m_vObjectPos;
		so.transform.eulerAngles = entry.m_vObjectDir;
		so.transform.localScale = entry.m_vObjectScale;
		
		CCharacterAttr attr = so.GetComponent<CCharacterAttr> ();
		if (attr)
		{
			// The same attribute write HealthController.Start makes for objects tagged "seobj".
			attr.SetAttr (2, 3);
		}
		
		
		/// 不能用加Tag的方式标记社交物体
		/// 如果标记了，社交物体被杀死后尸体留在场景中，该场景存档后，下次进入时，
		/// 家园地图中 Arena_undead.prefab 里的 OnDestroy() 方法会调用 MainController.SeobjBroken
		/// 导致该尸体被删除，而不是本文件中 SObjAnimation.OnDissolveOut 中“删除并重建一个社交物体”
		
		
		//-- add SObjAnimation----
		SObjAnimation animation = so.GetComponent<SObjAnimation>();
		if (animation == null) 
		{
			return null;
		}
		// Lets the spawned object be tied back to its slot index.
		animation.m_iIndexNumber = iIndex;
		return	so;
	}
}
