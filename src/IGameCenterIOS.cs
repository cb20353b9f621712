/*
 * iOS implementation of IGameCenter that forwards calls to ServerInterface and receives callbacks
 * from native code by method name. Authentication callbacks fill the shared player fields in
 * IGameCenter. iCloud callbacks show check dialogs with texts from the UI content table. A
 * successful load keeps the key list until the user confirms the dialog. Memory warnings free
 * unused assets and force a collection, throttled by a countdown timer.
 */
using UnityEngine;

public class IGameCenterIOS : IGameCenter
{
	private float gcTimer;
	private bool bRateDialog;			// 彈出過rate dialog之後就不會有第二次彈出
	private float gcTimerMax = 3600f;	//60x60
	private static string m_sKeylist   = string.Empty;
	void Awake()
	{
		// Runs when the component wakes, so the notification is scheduled without waiting for any
		// login.
		ServerInterface.ScheduleNotificationNoLogin(CommonData.m_pUIContentTable.m_mapEntry[202001].m_Text,CommonData.m_pUIContentTable.m_mapEntry[202002].m_Text);
	}

	// Use this for initialization
	void Start () 
	{
	}

	// Update is called once per frame
	void Update () 
	{
		// Counts down until zero or just below. ReceiveMemoryWarning only acts once the timer is
		// at or below zero.
		if( gcTimer > 0f )
		{
			gcTimer -= Time.deltaTime;
		}
	}

	public override void Init ()
	{
		ServerInterface.Start();

		// Authentication is requested only when the API reports availability as a positive value.
		if(ServerInterface.IsGameCenterAPIAvailable() > 0)
		{
			ServerInterface.AuthenticateLocalPlayer();
		}
	}

	public override void ExecuteCheckVersion()
	{
		string sVersion = ServerInterface.Version();
		VersionCheck.Instance.CheckVersion( sVersion );
	}

	public override void InviteFriends ()
	{
		ServerInterface.InviteFriends();
	}

	public override void AuthenticateLocalPlayerWithFriends ()
	{
		ServerInterface.AuthenticateLocalPlayerWithFriends();
	}

	public void ShowMessage( string msg )
	{
	}

	//Call by native code
	public void CBAuthenticate( string state )
	{
		// CBAuthenticate, CBAuthenticatePlayerID and CBAuthenticatePlayerNickname each call
		// _OnAuthenticate, so it can run several times for one login.
		IGameCenter.m_bLoginGameCenter = true;

		_OnAuthenticate();
	}

	/////////////////////////////////////////////////////////////////
	// Callback
	//
	public void CBAchievementFailed( string identifier )
	{

	}
	
	public void CBAchievementSucceeded( string identifier )
	{

	}

	public void CBLeaderboardFailed( string identifier )
	{

	}

	public void CBLeaderboardSucceeded( string identifier )
	{
	}

	public void CBLoadFriendsSucceeded( string identifier )
	{
	}

	public void CBLoadFriendsFalied( string identifier )
	{
		ServerInterface.MessageBox("LFriend Fail:", identifier);
	}
	
	public void CBAuthenticatePlayerID( string id )
	{
		IGameCenter.m_sPlayerID = id;
		
		_OnAuthenticate();
	}
	
	public void CBAuthenticatePlayerNickname( string nickname )
	{
		IGameCenter.m_sPlayerName = nickname;
		
        _OnAuthenticate();
	}
	
	private void _OnAuthenticate()
	{
	}

	public void CRateRequestOpenDialog()
	{
		// Shows the dialog at most once for each instance of this component.
		if( !bRateDialog )
		{
			ServerInterface.RateOpenDialog( CommonData.m_pUIContentTable.m_mapEntry[200001].m_Text, CommonData.m_pUIContentTable.m_mapEntry[200002].m_Text, CommonData.m_pUIContentTable.m_mapEntry[200003].m_Text, CommonData.m_pUIContentTable.m_mapEntry[200004].m_Text );
			bRateDialog = true;
		}
	}
	
	public void CPNRequestNoLogin()
	{

	}

	public void CiCloudSaveSuccess()
	{
		CUICheckDialog.Popup(null, CommonData.m_pUIContentTable.m_mapEntry[12013].m_Text, null, CommonData.m_pUIContentTable.m_mapEntry[12017].m_Text, null);
	}

	public void CiCloudSaveFailed()
	{
		CUICheckDialog.Popup(null, CommonData.m_pUIContentTable.m_mapEntry[12014].m_Text, null, CommonData.m_pUIContentTable.m_mapEntry[12017].m_Text, null);
	}

	public void CiCloudLoadSuccess( string keylist )
	{
        // A null or empty key list shows no dialog. Otherwise the list is kept in the static
        // m_sKeylist until the confirm callback uses it.
        if (keylist != null && keylist != string.Empty && keylist.Length > 0)
        {
            m_sKeylist = keylist;
            // 彈出 popup 要求確認
            CUICheckDialog.Popup(null, CommonData.m_pUIContentTable.m_mapEntry[12015].m_Text, null, CommonData.m_pUIContentTable.m_mapEntry[12017].m_Text, _OnClickLoadSuccess);
        }
	}

	public void CiCloudLoadFailed()
	{
		CUICheckDialog.Popup(null, CommonData.m_pUIContentTable.m_mapEntry[12016].m_Text, null, CommonData.m_pUIContentTable.m_mapEntry[12017].m_Text, null);
	}

	void _OnClickLoadSuccess(bool result)
	{
		// Loads the game from the key list stored by CiCloudLoadSuccess.
		MPlayerPrefab.LoadGameFromiCloud( m_sKeylist );
	}

	public void CiCloudIOSVersionOld()
	{
		CUICheckDialog.Popup(null, CommonData.m_pUIContentTable.m_mapEntry[12018].m_Text, null, CommonData.m_pUIContentTable.m_mapEntry[12017].m_Text, null);
	}

	public void ReceiveMemoryWarning( string warninigID )
	{
		// Example: after one warning gcTimer is 3600, so further warnings are ignored until 3600
		// seconds of Time.deltaTime have passed.
		if( gcTimer <= 0.0f )
		{
			Resources.UnloadUnusedAssets();
			System.GC.Collect();

			gcTimer = gcTimerMax;
		}
	}

	/// <summary>
	/// Unlike ReceiveMemoryWarning, this ignores the timer and does not reset it.
	/// </summary>
	public void ReceiveMemoryWarningAndReleaseData( string warninigID )
	{
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}
}
