/*
 * Lazily creates a single T component on a persistent object named "#Daemon", reusing an existing
 * object with that name, and forgets the cached instance on application quit.
 */
using UnityEngine;

public abstract class CDaemon<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T m_Instance;
	public static T Create()
	{
		return Instance;
	}
	
	public static T Instance
	{ 
		get
		{
			if(m_Instance == null)
			{
				GameObject l_Obj = GameObject.Find("#Daemon");
				if(l_Obj == null)
				{
					l_Obj = new GameObject("#Daemon");
					
				}
				// Applied on every creation, whether the object was found or newly made, so an
				// object found in the scene also survives scene loads.
				DontDestroyOnLoad(l_Obj);
				m_Instance = (T)l_Obj.AddComponent(typeof(T));

			}
			return m_Instance;
		}
	}
	
	public void OnApplicationQuit()
	{
		m_Instance = null;
	}
}
