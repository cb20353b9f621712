/*
 * Loads named text, XML and table data in two passes. Each Load call first parses the local
 * Resources copy at once. It then starts a coroutine that waits on one shared, cached asset bundle
 * download and parses the bundle's copy of the same name into the same target. Every name is
 * recorded in m_Progress as false and marked true when its coroutine ends, which Progress and
 * IsAllDone read once the download has finished. A single hidden, persistent object hosts the
 * coroutines.
 */
using UnityEngine;
using System.Xml;
using System.Collections;
using System.Collections.Generic;

public class TableUpdater : MonoBehaviour
{
	/// <summary>
	/// Shared by every load. It is created on the first Load call and reused until ClearWWW or
	/// OnDestroy, so iVersion from later calls is not applied to it.
	/// </summary>
	static private WWW			www = null;
	static private string		m_sURL = string.Empty;

	static private Dictionary<string, bool>	m_Progress = new Dictionary<string, bool>();
	static private GameObject	m_Obj = null;
	static private TableUpdater	m_Instance = null;
	static private GameObject	Obj {
		get
		{
			if (m_Obj == null)
			{
				m_Obj = new GameObject("TableUpdaterObj");
			}
			return m_Obj;
		}
	}
	static private TableUpdater Instance {
		get
		{
			if (m_Instance == null)
			{
				m_Instance = Obj.AddComponent<TableUpdater>();
				DontDestroyOnLoad(Obj);
			}
			return m_Instance;
		}
	}

	// Progress //
	static public int iProgress {
		get
		{
			// For 2 of 3 names done, 0.666 * 100 truncates to 66.
			return (int)(Progress * 100);
		}
	}
	static public float Progress {
		get
		{
			// Stays 0 until the bundle download completes, even if some names are already marked.
			if (www != null && www.isDone == true)
			{
				int iValue = 0;
				foreach (bool it in m_Progress.Values)
				{
					if (it == true)
						++iValue;
				}

				// With no names registered, 0 / 0 gives NaN.
				return ((float)iValue / m_Progress.Count);
			}
			return 0.0f;
		}
	}
	
	// Clear //
	static public void ClearWWW()
	{
		if (www != null)
		{
			www.Dispose();
			www = null;
		}
	}
	
	// Error //
	static public bool IsError()
	{
		return (www != null && www.error != null);
	}
	
	// Done //
	static public bool IsAllDone()
	{
		// Download errors still mark each name true, so this can return true alongside IsError.
		if (www != null && www.isDone == true)
		{
			foreach (bool it in m_Progress.Values)
			{
				if (it == false)
					return false;
			}
			return true;
		}
		return false;
	}

	// -------------------------------------------------------------------------
	private void OnDestroy()
	{
		if (www != null)
		{
			if (www.error == null)
			{
				if (www.assetBundle != null)
					www.assetBundle.Unload(true);
			}
			www.Dispose();
			www = null;
		}

		MRelease.ClearAllObjectPoint(this);
	}
	
	// -------------------------------------------------------------------------
	static private void LoadAssetBundle(int iVersion)
	{
		if (www == null)
		{
			// The URL is fixed on the first download. URL() must be called before any Load to take
			// effect.
			if (m_sURL == string.Empty)
				m_sURL = CWebService.m_sBaseURL + "tables/" + ServerInterface.Version() + "/table.unity3d";
			
			// The version number selects the cached bundle copy; a different version causes a new
			// download.
			www = WWW.LoadFromCacheOrDownload(m_sURL, iVersion);
		}		
	}
	
	IEnumerator _LoadText(int iVersion, string name, System.Action<string> func)
	{
		yield return www;
		
		// On error, the local copy parsed earlier stays in place.
		if (www.error == null)
		{			
			TextAsset textAsset = (TextAsset)www.assetBundle.Load(name, typeof(TextAsset));
			if (textAsset != null && func != null)
			{
				func(textAsset.text);
			}
		}
		
		if (m_Progress.ContainsKey(name) == true)
			m_Progress[name] = true;
	}

	// -------------------------------------------------------------------------
	IEnumerator _LoadXmlDocument(int iVersion, XmlDocument xml, string name)
	{
		yield return www;
		
		if (www.error == null)
		{			
			TextAsset textAsset = (TextAsset)www.assetBundle.Load(name, typeof(TextAsset));
			if (textAsset != null && xml != null)
			{
				// Clearing the resolver stops LoadXml from fetching external entities or DTDs.
				xml.XmlResolver = null;
                xml.LoadXml(textAsset.text);
			}
		}
		
		if (m_Progress.ContainsKey(name) == true)
			m_Progress[name] = true;
	}
	
	// -------------------------------------------------------------------------
	IEnumerator _LoadTable(int iVersion, GUtTableLoader table, string name, bool replace_comma = false)
	{
		yield return www;
		
		if (www.error == null)
		{
			TextAsset textAsset = (TextAsset)www.assetBundle.Load(name, typeof(TextAsset));
			if (textAsset != null && table != null)
			{
				table.ParseText(textAsset.text, replace_comma);
			}
		}
		
		// Marked even when loading failed, so progress counts finished attempts rather than
		// successes.
		if (m_Progress.ContainsKey(name) == true)
			m_Progress[name] = true;
	}
	
	// -------------------------------------------------------------------------
	static public void URL(string url)
	{
		m_sURL = url;
	}

	// -------------------------------------------------------------------------
	static public void LoadText(int iVersion, string name, System.Action<string> func)
	{
		if (m_Progress.ContainsKey(name) == false)
			m_Progress.Add(name, false);

		// Local
		if (func != null)
		{
			// The local text is delivered first. The callback may run a second time with the
			// bundle's text.
			func(((TextAsset)Resources.Load(name)).text);
		}

		// Server Table
		LoadAssetBundle(iVersion);
		Instance.StartCoroutine(Instance._LoadText(iVersion, name, func));
	}

	// -------------------------------------------------------------------------
	static public void LoadXmlDocument(int iVersion, XmlDocument xml, string name)
	{
		if (m_Progress.ContainsKey(name) == false)
			m_Progress.Add(name, false);
		
		// Local
		xml.LoadXml(((TextAsset)Resources.Load(name)).text);

		// Server Table
		LoadAssetBundle(iVersion);
		Instance.StartCoroutine(Instance._LoadXmlDocument(iVersion, xml, name));
	}
	
	// -------------------------------------------------------------------------
	static public void LoadTable(int iVersion, GUtTableLoader table, string name, bool replace_comma)
	{
		if (m_Progress.ContainsKey(name) == false)
			m_Progress.Add(name, false);

		// Local
		table.ParseText(((TextAsset)Resources.Load(name)).text, replace_comma);

		// Server Table
		LoadAssetBundle(iVersion);		
		Instance.StartCoroutine(Instance._LoadTable(iVersion, table, name, replace_comma));
	}

	static public void LoadTable(int iVersion, GUtTableLoader table, string name)
	{
		LoadTable(iVersion, table, name, false);
	}
}
