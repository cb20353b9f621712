using UnityEngine;

/// <summary>
/// Base of the platform game-center glue. Instance finds the component on the "GameCenter"
/// object, or creates that object (kept across scene loads) with the subclass for the running
/// platform: IGameCenterIOS on an iPhone, IGameCenterAndroid everywhere else, since
/// ServerInterface here is the Android facade. Login state and player identity are set by the
/// subclass callbacks.
/// </summary>
public abstract class IGameCenter : MonoBehaviour
{
	public static bool		m_bLoginGameCenter	= false;
	public static string	m_sPlayerID			= string.Empty;
	public static string	m_sPlayerName		= string.Empty;

	private static IGameCenter	m_Instance		= null;
	private static GameObject	m_ObjAttached	= null;

	public static IGameCenter Instance
	{
		get
		{
			if(m_Instance == null)
			{
				if(m_ObjAttached == null)
				{
					m_ObjAttached = GameObject.Find("GameCenter");
					if(m_ObjAttached == null)
					{
						m_ObjAttached = new GameObject("GameCenter");
					}
					DontDestroyOnLoad(m_ObjAttached);
				}

				m_Instance = m_ObjAttached.GetComponent<IGameCenter>();
				if(m_Instance == null)
				{
					if(Application.platform == RuntimePlatform.IPhonePlayer)
						m_Instance = m_ObjAttached.AddComponent<IGameCenterIOS>();
					else
						m_Instance = m_ObjAttached.AddComponent<IGameCenterAndroid>();
				}
			}
			return m_Instance;
		}
	}

	public static bool IsLoggedInGameCenter
	{
		get { return m_bLoginGameCenter; }
	}

	public static void DoExecuteCheckVersion()
	{
		Instance.ExecuteCheckVersion();
	}

	public abstract void Init();

	public abstract void ExecuteCheckVersion();

	public abstract void InviteFriends();

	public abstract void AuthenticateLocalPlayerWithFriends();
}
