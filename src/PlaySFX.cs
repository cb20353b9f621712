/*
 * Spawns visual-effect prefabs loaded from the Resources "SFX/" folder in two ways. Names
 * registered by InitSFXPool are served by CreatePoolSFX from per-name pools of at most 16
 * instances. It reuses any instance whose SFXManager reports it disabled and parents new ones
 * under a shared "SFXPool" object. Any other name goes through CreateSFX, which caches the loaded
 * prefab in a static map and instantiates a fresh copy on each call. All state is static and
 * shared by every component, so InitSFXPool must run before pooled names can be served.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

class PlaySFX : MonoBehaviour {

	/// <summary>
	/// Prefab cache for non-pooled effects, keyed by name, filled lazily by GetSFX and emptied by
	/// Clear.
	/// </summary>
	private static Dictionary<string, UnityEngine.Object> m_mapSFXs = new Dictionary<string, UnityEngine.Object>();
	/// <summary>
	/// A key's presence marks a name as pooled, which also makes CreateSFX refuse that name.
	/// </summary>
	private static Dictionary<string, List<GameObject>> m_mapSFXPool = new Dictionary<string, List<GameObject>>();

	private static GameObject m_PoolObj = null;

	/// <summary>
	/// Per-name cap: once a list holds 16 instances and none is free, CreatePoolSFX returns null
	/// instead of growing.
	/// </summary>
	private static int m_iMaxSFXPoolSize = 16;

	private static int	m_iPlayCount = 0;

	public static void InitSFXPool() 
	{
		m_mapSFXPool.Clear ();
		m_PoolObj = new GameObject("SFXPool");

		_AddSFXPool("hit_arrow");
		_AddSFXPool("hit_blade_s");
		_AddSFXPool("hit_blsdems_0");
		_AddSFXPool("hit_poing_00");
		_AddSFXPool("hit_poing01_00");

	}
	public static int GetMapCount() { return m_mapSFXs.Count; }
	public static int GetPlayCount(){ return m_iPlayCount; }
	
	private static UnityEngine.Object GetSFX(string sName)
	{
		// Counts every lookup, cache hits and misses alike.
		++m_iPlayCount;
		
		if(null != sName && m_mapSFXs.ContainsKey(sName))
		{
			return m_mapSFXs[sName];
		}
		
		UnityEngine.Object tResource = Resources.Load("SFX/" + sName, typeof(GameObject));
		if(tResource != null) 
		{
			// Only successful loads are cached, so a missing name is looked up in Resources again
			// on each request.
			m_mapSFXs.Add(sName, tResource);
			return tResource;
		}
		return null;
	}

	public static void Clear()
	{
		m_mapSFXs.Clear();
	}

	private static void _AddSFXPool(string sName)
	{
		m_mapSFXPool.Add (sName, new List<GameObject> ());
	}

	void Awake() {
	}

	void OnDestroy()
	{
		// Only the references are dropped; the pooled GameObjects themselves are not destroyed
		// here.
		foreach (List<GameObject> var in m_mapSFXPool.Values) {
			var.Clear ();
		}
		m_mapSFXPool.Clear ();
		m_PoolObj = null;
	}

    public void InitData()
    {
    }

    public GameObject CreatePoolSFX(string name) {
		if (m_mapSFXPool.ContainsKey (name)) {
			// Reuse pass: destroyed entries and ones without an SFXManager are skipped, and the
			// first disabled one is re-enabled and returned.
			foreach (GameObject var in m_mapSFXPool[name]) {
				if(var != null)
				{
					SFXManager SFXMgr = var.GetComponent<SFXManager>();
					if(SFXMgr!=null && !SFXMgr.IsEnable()) 
					{
						SFXMgr.Enable();
						return var;
					}
				}
			}

			// No free instance was found, so a new one is loaded and instantiated while the pool
			// is under its cap.
			if(m_mapSFXPool[name].Count < m_iMaxSFXPoolSize) // new Pool
			{
				GameObject tSFXObj = (GameObject)Resources.Load("SFX/" + name, typeof(GameObject));

				if(tSFXObj!=null) {
					GameObject tSFX = (GameObject)GameObject.Instantiate(tSFXObj);
					if(tSFX.GetComponent<CGameObjectUtil>() == null) tSFX.AddComponent<CGameObjectUtil>();

					SFXManager SFXMgr = tSFX.GetComponent<SFXManager>();
					if(SFXMgr) SFXMgr.Init();

					m_mapSFXPool[name].Add(tSFX);
	            
	    			// New instances are grouped under the pool object only when InitSFXPool has
	    			// created it.
	    			if(m_PoolObj != null) tSFX.transform.parent = m_PoolObj.transform;	    			
	    			return tSFX;
	        	}
			}
		}

		return null;
    }

    // SFX prefab
    public GameObject CreateSFX(string name) {
		// Pooled names must go through CreatePoolSFX; here they always yield null.
		if(m_mapSFXPool.ContainsKey(name)) return null;

		 var SFXTemp = GetSFX(name);
		
		  if(SFXTemp != null) {
	        GameObject tSFX = GameObject.Instantiate(SFXTemp) as GameObject;
	        if(tSFX.GetComponent<CGameObjectUtil>() == null) tSFX.AddComponent<CGameObjectUtil>();
	        return tSFX;
		}

		return null;
    }
}
