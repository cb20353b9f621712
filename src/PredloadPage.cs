/*
 * Runs the startup loading screen. Start loads saved preferences and, on first launch, the
 * language, then asks the server for a newer table patch version when online, or starts loading
 * tables straight away when offline. Each frame, Update first shows a blocking dialog for no
 * connection (dialog ID 1) or a table download error (ID 2). Otherwise it moves a step counter
 * forward: at step 0 the progress bar fills until the downloads finish, and at step 1 it waits for
 * the version check and then loads the logo scene. OnGUI draws the logo and a progress bar sized
 * from m_iProgress.
 */
using UnityEngine;
using System.Collections.Generic;

public class PredloadPage : MonoBehaviour {
	public GUISkin	m_Skin;
	public Texture	m_BackTexture;
	public Texture	m_GameLogo;
	public Texture	m_tISGame;
	private Rect	m_rBackTexture;
	public int		depth = 1;
	public int 		m_iProgress = 0;
	public Texture	m_LoadingProgressBG;
	public Texture	m_LeftDress;
	public Texture	m_RightDress;
	public Texture	m_ProgressBar;
	public Texture	m_ProgressEnd;
	
	private Rect	m_rGameLogo = new Rect(293f,52f,0f,0f);
	private Rect	m_rISGame = new Rect(800f,666f,226f,105f);
	private Rect	m_rLoadingProgressBG = new Rect(142f, 375f, 814f, 121f);
	private Rect	m_rLeftDress = new Rect(402f,392f,40f,32f);
	private Rect	m_rRightDress = new Rect(602f,392f,40f,32f);
	private Rect	m_rProgressBar = new Rect(260f,444f,544f,18f);
	private Rect	m_rProgressEnd = new Rect(799f,444f,5f,18f);
	private Rect	m_rProgressText = new Rect(448f,392f,460f,60f);

	private bool	m_bEnd = false;
	
	private KeyValuePair<string, object>[] m_UIOptions = new KeyValuePair<string, object>[]{
		new KeyValuePair<string, object>("enable_shadow", false)};
	public float 	m_fEndTimer = 3f;
	
	public float	m_fTimer = 0.1f;
	
	private int		m_iStep = 0;
	private bool	m_bVersionCheckCalled = false;
	
	void Awake()
	{
		m_rBackTexture.width = m_BackTexture.width;
		m_rBackTexture.height = m_BackTexture.height;
		m_rGameLogo.width = m_GameLogo.width;
		m_rGameLogo.height = m_GameLogo.height;
		m_rGameLogo.x = (CUICommon.BaseX - m_GameLogo.width) * 0.5f;
	}
	
	/// <summary>
	/// Keeps the higher of the stored version and the server's version, so an older server number
	/// never lowers it. When no row comes back, the stored version is used unchanged.
	/// </summary>
	void _OnRecvPatchVersion(DBResultSet rs)
	{
		int iVersion = CommonData.iTableVersion;
		if (rs.FetchRow())
		{
			int iNewVersion = rs.GetField<int>(0);
			string sURL = rs.GetField<string>(1);
			
			if (iNewVersion > iVersion)
				iVersion = iNewVersion;
			
			TableUpdater.URL(sURL);
		}
		StartLoadTable(iVersion);
	}
	
	void StartLoadTable(int iVersion)
	{
		if (CommonData.iTableVersion < iVersion)
			CommonData.iTableVersion = iVersion;
		
		CommonData.ForceDownload();
		// Gamecenter Init
		GameObject pGameCenterObject = GameObject.Find("GameCenter");
		// If the scene has no object named GameCenter, the object of the IGameCenter instance is
		// used instead.
		if(!pGameCenterObject && IGameCenter.Instance)
		{
			pGameCenterObject = IGameCenter.Instance.gameObject;
		}
		IGameCenter pGameCenter = pGameCenterObject.GetComponent<IGameCenter>();
		if(pGameCenter)
		{
			pGameCenter.Init();
		}
	}
	
	
	// Use this for initialization
	void Start () {
		CUICommon.EnableSleepTimeOut = false;
		
		GameObject pObject = GameObject.Find("AppStore");
		if(pObject == null)
		{
			pObject = (GameObject)Instantiate(Resources.Load("ScenePageData/LogoPage/AppStore",
				typeof(GameObject)));
			pObject.name = "AppStore";
		}
		GameObject.DontDestroyOnLoad(pObject);
		
		MPlayerPrefab.Init();
		
		m_rISGame = CUICommon.NearScreen(m_rISGame);
		
		if (!CommonData.Lite)
		{
			string lang = ServerInterface.GetLanguage();
			string sFirstTime = MPlayerPrefab.GetString("FirstTime",string.Empty);
			// An empty FirstTime value marks the first launch. Writing "Done" stops the language
			// check from running again.
			if(sFirstTime.Length == 0)
			{				
				MutiLanguage.CheckLanguage(lang);
				MPlayerPrefab.SetString("FirstTime","Done");
				MPlayerPrefab.Save();
			}
		}
		
		// This is the version from the last finished load, written back in UpdateDownloading.
		CommonData.iTableVersion = MPlayerPrefab.GetIntUnique("LastPatchVersion", 0);
		
		if (CWebCommon.IsConnectedToInternet)
		{
			CWebAPI.Patch(CommonData.iTableVersion, _OnRecvPatchVersion);
		}
		else
		{
			StartLoadTable(CommonData.iTableVersion);
			// While offline, Update returns early, so this flag only takes effect once the
			// connection comes back.
			m_bEnd = true;
		}
		
		CUICommon.AutoReplaceAllFontsAndTextures(this, "ScenePageData/LogoPage/ENG/");
	}
	
	private void Update()
	{
		if (!CWebCommon.IsConnectedToInternet)
		{
			// The popup is shown again only when no dialog is up or a different dialog ID is
			// showing, so the same dialog is not created every frame.
			if (!CUICheckDialog.IsPoping() || CUICheckDialog.DialogID != 1)
			{
				CUICheckDialog.Popup(CommonData.UIContent(170031),
									 CommonData.UIContent(170032));
				CUICheckDialog.DialogID = 1;
			}
			return;
		}
		
		if (TableUpdater.IsError())
		{
			if (!CUICheckDialog.IsPoping() || CUICheckDialog.DialogID != 2)
			{
				CUICheckDialog.Popup(CommonData.UIContent(170036),
									 CommonData.UIContent(170037),
									 CommonData.UIContent(170014),
									 null, result => ReLoadTable());
				CUICheckDialog.DialogID = 2;
			}
			return;
		}
		
		// This point is reached only when online and with no table error, so a dialog 1 or 2 that
		// is still showing is out of date and gets closed.
		if (CUICheckDialog.IsDisplay() && !CUICheckDialog.IsClosing())
		{
			if (CUICheckDialog.DialogID == 1 || CUICheckDialog.DialogID == 2)
			{
				CUICheckDialog.DialogID = 0;
				CUICheckDialog.Close();
			}
		}
		
		if (m_iStep == 0)
		{
			UpdateDownloading();
		}
		else
		{
			UpdateCheckVersion();
		}
	}
	
	void ReLoadTable()
	{
		// Resetting the timer and progress makes the retry fill the bar again for at least three
		// seconds.
		m_fEndTimer = 3;
		m_iProgress = 0;
		TableUpdater.ClearWWW();
		CWebAPI.Patch(CommonData.iTableVersion, _OnRecvPatchVersion);
	}
	
	void UpdateDownloading()
	{
		// Progress goes up by 1 every 0.1 seconds, driven only by time. For example, after 2
		// seconds it reads about 20. OnGUI caps the drawn value at 100.
		m_fTimer -= Time.deltaTime;
		if(m_fTimer <= 0)
		{
			m_iProgress++;
			m_fTimer = 0.1f;
		}
		
		if (TableUpdater.IsAllDone())
			m_bEnd = true;
		
		m_fEndTimer -= Time.deltaTime;
		// Both finished downloads and an expired m_fEndTimer are needed, so the screen stays up
		// for at least the timer's length. Saving LastPatchVersion here means the next launch asks
		// for patches from this version.
		if (m_fEndTimer <= 0 && m_bEnd)
		{
			m_iProgress = 100;
			
			MPlayerPrefab.SetIntUnique("LastPatchVersion", CommonData.iTableVersion);
			MPlayerPrefab.Save();
			
			//Check Version
			VersionCheck.Instance.CheckVersion(ServerInterface.Version());
			m_iStep++;
		}
	}
	
	void UpdateCheckVersion()
	{
		if (VersionCheck.Instance.m_bCheckSuccessed)
		{
			//Go Title
			if (m_iStep == 1)
			{
				NextPage();
			}
		}
		else
		{
			// Asks again once when no version request is pending; m_bVersionCheckCalled stops
			// repeat calls.
			if (VersionCheck.Instance.m_pWWW == null && !m_bVersionCheckCalled)
			{
				m_bVersionCheckCalled = true;
				VersionCheck.Instance.CheckVersion(ServerInterface.Version());
			}
		}
	}
	
	void NextPage()
	{
		// Moving past step 1 means UpdateCheckVersion calls NextPage only once.
		m_iStep++;
		CommonData.LoadScene("LogoPage");
	}
	
	private void OnGUI()
	{
		GUI.skin = m_Skin;
		GUI.depth = depth;
		GUI.matrix = CUICommon.GUIMatrix;
		
		GUI.DrawTexture(m_rBackTexture, m_BackTexture);
		
		GUI.DrawTexture(m_rGameLogo, m_GameLogo);
		GUI.DrawTexture(m_rISGame, m_tISGame);
		
		// The width comes from the texture, not the rect. For example, progress 50 with a
		// 544-pixel texture gives 272.
		m_rProgressBar.width = ((Mathf.Clamp(m_iProgress, 0, 100) * m_ProgressBar.width )/ 100);
		
		GUI.DrawTexture (m_rLoadingProgressBG, m_LoadingProgressBG);
		GUI.DrawTexture (m_rLeftDress, m_LeftDress);
		GUI.DrawTexture (m_rRightDress, m_RightDress);
		CUICommon.DrawLabel(m_rProgressText, "     Loading", "LoadingTest", m_UIOptions);
		GUI.DrawTexture (m_rProgressBar, m_ProgressBar);
		if(m_iProgress == 100)
			GUI.DrawTexture (m_rProgressEnd, m_ProgressEnd);
	}
}
