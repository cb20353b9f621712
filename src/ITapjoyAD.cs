/*
 * Connects the game to TapjoyPlugin through a singleton that is created on first use and kept
 * across scene loads. Awake subscribes handlers to the plugin's static events, and Start sends the
 * connect request and picks the banner size. The static DisplayAD, HideAD, DisplayFullScreenAD and
 * ShowOffers go through Instance and act only after the connect-success handler has set
 * mIsTapJoyConnected; otherwise they log a warning. Banner display takes two steps: _DisplayAD
 * stores the alignment and requests an ad, then the ad-loaded callback places it. Point-balance
 * callbacks pass positive amounts to _AddADReward, which credits the MainPlayer object and spends
 * the same points.
 */
using UnityEngine;

public class ITapjoyAD : MonoBehaviour
{
    public enum EAlign
    {
        CENTER_TOP,
        LEFT_BOTTM,
    }

    /// <summary>
    /// Set only by HandleTapjoyConnectSuccess and never cleared in this class; it gates all four
    /// static entry points.
    /// </summary>
    private bool mIsTapJoyConnected = false;
    /// <summary>
    /// True between the plugin's viewOpened and viewClosed events, for any view type. While it is
    /// set, a freshly loaded banner is not positioned.
    /// </summary>
    private bool mOpeningFullScreenAd = false;

    public bool IsTapJoyConnected
    {
        get { return mIsTapJoyConnected; }
    }

	/// <summary>
	/// Backing field for Instance. The static wrappers read it directly right after touching
	/// Instance, which has assigned it by then.
	/// </summary>
	private static ITapjoyAD INSTANCE = null;
    /// <summary>
    /// Object that hosts this component. It is created once, survives scene loads, and is separate
    /// from the object that carries TapjoyPlugin.
    /// </summary>
    private static GameObject m_ObjAttached = null;
    /// <summary>
    /// The first access builds two persistent objects: one with TapjoyPlugin and one with this
    /// component. AddComponent runs Awake at once, so the event handlers are subscribed before
    /// INSTANCE is returned. Start runs later, before the next Update.
    /// </summary>
    public static ITapjoyAD Instance
    {
        get
        {
            if (INSTANCE == null)
            {
                GameObject tpObj = new GameObject("TapjoyPluginPrefab");
                tpObj.AddComponent<TapjoyPlugin>();
                DontDestroyOnLoad(tpObj);
                // Create attached GameObject
                if (m_ObjAttached == null)
                {
                    m_ObjAttached = new GameObject("TapjoyAD");
                    DontDestroyOnLoad(m_ObjAttached);
                }
                Debug.Log("***** Create TapjoyAD GameObject *****");
                INSTANCE = m_ObjAttached.AddComponent<ITapjoyAD>();
            }
            return INSTANCE;
        }
    }

    /// <summary>
    /// Uses += only and has no matching -= anywhere in this class, so each ITapjoyAD instance that
    /// is created adds its own set of handlers.
    /// </summary>
    void Awake()
    {
        print("Awaking and adding Tapjoy Events");
        TapjoyPlugin.connectCallSucceeded += HandleTapjoyConnectSuccess;    // Initial Tapjoy
        TapjoyPlugin.connectCallFailed += HandleTapjoyConnectFailed;

        TapjoyPlugin.getTapPointsSucceeded += HandleGetTapPointsSucceeded; // Get TapPoints
        TapjoyPlugin.getTapPointsFailed += HandleGetTapPointsFailed;

        TapjoyPlugin.spendTapPointsSucceeded += HandleSpendTapPointsSucceeded;  // Spend TapPoints
        TapjoyPlugin.spendTapPointsFailed += HandleSpendTapPointsFailed;

        TapjoyPlugin.awardTapPointsSucceeded += HandleAwardTapPointsSucceeded;  // Award TapPoints
        TapjoyPlugin.awardTapPointsFailed += HandleAwardTapPointsFailed;

        TapjoyPlugin.tapPointsEarned += HandleTapPointsEarned;                  // Earned TapPoints

        TapjoyPlugin.getFullScreenAdSucceeded += HandleGetFullScreenAdSucceeded;    // Get FullScreen Callback
        TapjoyPlugin.getFullScreenAdFailed += HandleGetFullScreenAdFailed;

        TapjoyPlugin.getDailyRewardAdSucceeded += HandleGetDailyRewardAdSucceeded; // Get DailyReward Callback
        TapjoyPlugin.getDailyRewardAdFailed += HandleGetDailyRewardAdFailed;

        TapjoyPlugin.getDisplayAdSucceeded += HandleGetDisplayAdSucceeded;         // Get DisplayAd Callback
        TapjoyPlugin.getDisplayAdFailed += HandleGetDisplayAdFailed;

        TapjoyPlugin.videoAdStarted += HandleVideoAdStarted;                    // Get Videos Callback
        TapjoyPlugin.videoAdFailed += HandleVideoAdFailed;
        TapjoyPlugin.videoAdCompleted += HandleVideoAdCompleted;

        TapjoyPlugin.viewOpened += HandleViewOpened;                            // Get ViewAd Callback
        TapjoyPlugin.viewClosed += HandleViewClosed;

        TapjoyPlugin.showOffersFailed += HandleShowOffersFailed;                // Get ShowOffers Callback
    }

    void Start()
    {
		if (Application.platform == RuntimePlatform.Android)
		{
            // Attaches the current thread to the Java VM so that plugin calls can go through JNI
            // on Android.
            AndroidJNI.AttachCurrentThread();
		}

        TapjoyPlugin.EnableLogging(true);

		// The connect request is sent only on Android and iPhone players. On any other platform no
		// request is made here.
		if (Application.platform == RuntimePlatform.Android)
		{
            TapjoyPlugin.RequestTapjoyConnect("YOUR_ANDROID_TAPJOY_APP_ID", "YOUR_ANDROID_TAPJOY_SECRET_KEY");
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
            TapjoyPlugin.RequestTapjoyConnect("YOUR_IOS_TAPJOY_APP_ID", "YOUR_IOS_TAPJOY_SECRET_KEY");
		}

        // Chooses the banner size from the screen width. Widths below 960, or exactly 960 or 1136,
        // get 320x50. Every other width, including 1024 and 2048, gets 768x90. For example, width
        // 1280 reaches the last branch and gets 768x90.
        if (Screen.width < 960)
        {
            TapjoyPlugin.SetDisplayAdSize(TapjoyDisplayAdSize.SIZE_320X50);
        }
        else if ((Screen.width == 960) || (Screen.width == 1136))
        {
            TapjoyPlugin.SetDisplayAdSize(TapjoyDisplayAdSize.SIZE_320X50);
        }
        else if (Screen.width == 1024)
        {
            TapjoyPlugin.SetDisplayAdSize(TapjoyDisplayAdSize.SIZE_768X90);
        }
        else if (Screen.width == 2048)
        {
            TapjoyPlugin.SetDisplayAdSize(TapjoyDisplayAdSize.SIZE_768X90);
        }
        else
        {
            // default is iPad
            TapjoyPlugin.SetDisplayAdSize(TapjoyDisplayAdSize.SIZE_768X90);
        }

        // The banner starts hidden. It is fetched and placed only through DisplayAD.
        TapjoyPlugin.HideDisplayAd();
    }

    public void HandleTapjoyConnectSuccess()
    {
        print("HandleTapjoyConnectSuccess");
        mIsTapJoyConnected = true;
    }

    public void HandleTapjoyConnectFailed()
    {
        print("HandleTapjoyConnectFailed");
    }

    /// <summary>
    /// Receives the balance asked for by GetTapPoints, for example after a video completes. A
    /// positive balance goes to _AddADReward, which credits it and then spends it.
    /// </summary>
    void HandleGetTapPointsSucceeded(int points)
    {
        print("HandleGetTapPointsSucceeded: " + points);
        // Point will carry remain Point on TapJoy Internet
        int iResult = points; 
        if (iResult > 0)
        {
            _AddADReward(iResult);
        }
    }

    public void HandleGetTapPointsFailed()
    {
        print("HandleGetTapPointsFailed");
    }

    public void HandleSpendTapPointsSucceeded(int points)
    {
        print("HandleSpendTapPointsSucceeded: " + points);
    }

    public void HandleSpendTapPointsFailed()
    {
        print("HandleSpendTapPointsFailed");
    }

    public void HandleAwardTapPointsSucceeded()
    {
        // Reads the current point value by a direct query, because this callback carries no
        // amount. The value is credited only when it is positive.
        int iResult = TapjoyPlugin.QueryTapPoints();

        Debug.Log("HandleAwardTapPointsSucceeded: Gems = " + iResult);

        if (iResult > 0)
        {
            _AddADReward(iResult);
        }
    }

    public void HandleAwardTapPointsFailed()
    {
        print("HandleAwardTapPointsFailed");
    }

    public void HandleTapPointsEarned(int points)
    {
        // Only shows the plugin's earned-currency alert; crediting happens in the balance
        // callbacks.
        print("CurrencyEarned: " + points);
        // Show default earned currency alert
        TapjoyPlugin.ShowDefaultEarnedCurrencyAlert();
    }

    public void HandleGetFullScreenAdSucceeded()
    {
        print("HandleGetFullScreenAdSucceeded");
        
        // Shows the full-screen ad as soon as it has loaded, which completes the request made by
        // _DisplayFullScreenAD.
        TapjoyPlugin.ShowFullScreenAd();
    }

    public void HandleGetFullScreenAdFailed()
    {
        print("HandleGetFullScreenAdFailed");
    }

    public void HandleGetDailyRewardAdSucceeded()
    {
        print("HandleGetDailyRewardAdSucceeded");
        TapjoyPlugin.ShowDailyRewardAd();
    }

    public void HandleGetDailyRewardAdFailed()
    {
        print("HandleGetDailyRewardAdFailed");
    }

    public void HandleGetDisplayAdSucceeded()
    {
        print("ITapjoyAD. HandleGetDisplayAdSucceeded");
        // Second half of banner display. The ad is moved only if DisplayAD asked for it and no
        // plugin view is open. If HideAD ran between the request and the load, mShowBannerAd is
        // false and the ad is not moved.
        if ((!mOpeningFullScreenAd) && (mShowBannerAd))
        {
            _AdjustBannerAd();
        }
    }

    public void HandleGetDisplayAdFailed()
    {
        print("ITapjoyAD. HandleGetDisplayAdFailed");
    }

    public void HandleVideoAdStarted()
    {
        print("HandleVideoAdStarted");
    }

    public void HandleVideoAdFailed()
    {
        print("HandleVideoAdFailed");
    }

    public void HandleVideoAdCompleted()
    {
        print("HandleVideoAdCompleted");
        // Requests the balance; the result arrives in HandleGetTapPointsSucceeded, which credits
        // it.
        TapjoyPlugin.GetTapPoints();
        print("GetTapPoints");
    }

    public void HandleViewOpened(TapjoyViewType viewType)
    {
        print("HandleViewOpened of view type " + viewType);
        mOpeningFullScreenAd = true;
    }

    public void HandleViewClosed(TapjoyViewType viewType)
    {
        print("HandleViewClosed of view type " + viewType);
        mOpeningFullScreenAd = false;
    }

    public void HandleShowOffersFailed()
    {
        print("HandleShowOffersFailed");
    }

    public void ResetTapPointsLabel()
    {

    }

    //---------------------------------------------------------------------

    #region Protected Function

    protected bool _CheckOperatorVersion()
    {
        // Always returns true, so every guard that calls it currently passes.
        return true;
    }

    /// <summary>
    /// Adds iTapPoint diamonds to the CMainPlayer on the object named MainPlayer and saves. It then
    /// spends the same number of plugin points and shows prompt 4004 with %DIAMOND replaced by the
    /// amount. For example, 30 points gives AddDiamond(30), SpendTapPoints(30) and a popup showing
    /// 30. If no MainPlayer object exists, it returns before spending, so the points are left
    /// unspent.
    /// </summary>
    protected void _AddADReward(int iTapPoint)
    {
        if (iTapPoint > 0)
        {
            print("iTapPoint > 0");
            GameObject objMainPlayer = GameObject.Find("MainPlayer");
            if (objMainPlayer)
            {
                print("Add Reward to Main Player");
                CMainPlayer objCMainPlayer = objMainPlayer.GetComponent<CMainPlayer>();
                objCMainPlayer.AddDiamond(iTapPoint);
                objCMainPlayer.SaveData();
            }
            else
            {
                print("Add Money derict");
                return;
            }

            TapjoyPlugin.SpendTapPoints(iTapPoint);
	
	        string strMoneyHTML = CUIPrompt.GetHTML(4004).Replace("%DIAMOND", "" + iTapPoint);
	        CUIPrompt.Popup(strMoneyHTML);
        }
    }

    /// <summary>
    /// True from _DisplayAD until _HideAD; read when a banner finishes loading.
    /// </summary>
    private bool mShowBannerAd = false;
    /// <summary>
    /// Alignment from the most recent _DisplayAD, applied by _AdjustBannerAd.
    /// </summary>
    private EAlign mBannerAlign = EAlign.CENTER_TOP;

    /// <summary>
    /// Function : DisplayAD
    /// Description : Display Banner AD
    /// </summary>
    private void _DisplayAD(EAlign align)
    {
        if (!_CheckOperatorVersion()) return;

        // Only records the request and fetches an ad; placement waits for
        // HandleGetDisplayAdSucceeded.
        mShowBannerAd = true;
        mBannerAlign = align;
        TapjoyPlugin.GetDisplayAd();
    }

    /// <summary>
    /// CENTER_TOP puts the banner at 0,0. LEFT_BOTTM subtracts the banner height from the screen
    /// height: 50 on Android at widths below 960 or equal to 960 or 1136, and 90 in every other
    /// case. Off Android, widths 960, 1136 and 2048 use half the screen height, with integer
    /// division. For example, iOS at 960x640 gives 640/2-50 = 270, and Android at 800x480 gives
    /// 480-50 = 430.
    /// </summary>
    private void _AdjustBannerAd()
    {
        switch (mBannerAlign)
        {
            case EAlign.CENTER_TOP:
                TapjoyPlugin.MoveDisplayAd(0, 0);
                break;
            case EAlign.LEFT_BOTTM:
                if (Screen.width < 960)
                {
                    if (Application.platform == RuntimePlatform.Android)
                    {
                        TapjoyPlugin.MoveDisplayAd(0, Screen.height - 50);
                    }
                    else
                    {
                        TapjoyPlugin.MoveDisplayAd(0, Screen.height - 90);
                    }
                }
                else if ((Screen.width == 960) || (Screen.width == 1136))
                {
                    if (Application.platform == RuntimePlatform.Android)
                    {
                        TapjoyPlugin.MoveDisplayAd(0, Screen.height - 50);
                    }
                    else
                    {
                        TapjoyPlugin.MoveDisplayAd(0, (Screen.height / 2) - 50);
                    }
                }
                else if (Screen.width == 1024)
                {
                    TapjoyPlugin.MoveDisplayAd(0, Screen.height - 90);
                }
                else if (Screen.width == 2048)
                {
                    if (Application.platform == RuntimePlatform.Android)
                    {
                        TapjoyPlugin.MoveDisplayAd(0, Screen.height - 90);
                    }
                    else
                    {
                        TapjoyPlugin.MoveDisplayAd(0, (Screen.height / 2) - 90);
                    }
                }
                else
                {
                    // default is iPad
                    TapjoyPlugin.MoveDisplayAd(0, Screen.height - 90);
                }
                break;
        }
    }

    /// <summary>
    /// Function : HideAD
    /// Description : Hide Banner AD
    /// </summary>
    private void _HideAD()
    {
        if (!_CheckOperatorVersion()) return;

        // Clearing the flag also stops a banner that is still loading from being positioned when
        // it arrives.
        mShowBannerAd = false;
        TapjoyPlugin.HideDisplayAd();
    }

    /// <summary>
    /// Function : DisplayFullScreenAD
    /// Description : Display Full-Screen AD
    /// </summary>
    private void _DisplayFullScreenAD()
    {
        if (!_CheckOperatorVersion()) return;

        // Only requests the ad; HandleGetFullScreenAdSucceeded shows it.
        TapjoyPlugin.GetFullScreenAd();
    }

    /// <summary>
    /// Function : ShowOffers
    /// Description : Show Other Offers for Play
    /// </summary>
    private void _ShowOffers()
    {
        if (!_CheckOperatorVersion()) return;

        TapjoyPlugin.ShowOffers();
    }

    #endregion

    #region Static Function

    /// <summary>
    /// Function : DisplayAD
    /// Description : Display Banner AD
    /// </summary>
    public static void DisplayAD(EAlign align)
    {
        // Touching Instance creates the singleton if needed, and the connect request is sent later
        // in Start. Right after creation the flag is still false, so the very first call only logs
        // the warning.
        if (ITapjoyAD.Instance.IsTapJoyConnected)
        {
            ITapjoyAD.INSTANCE._DisplayAD(align);
        }
        else
        {
            Debug.LogWarning("TapJoy is not connected!");
        }
    }

    /// <summary>
    /// Function : HideAD
    /// Description : Hide Banner AD
    /// </summary>
    public static void HideAD()
    {
        if (ITapjoyAD.Instance.IsTapJoyConnected)
        {
            ITapjoyAD.INSTANCE._HideAD();
        }
        else
        {
            Debug.LogWarning("TapJoy is not connected!");
        }
    }

    /// <summary>
    /// Function : DisplayFullScreenAD
    /// Description : Display Full-Screen AD
    /// </summary>
    public static void DisplayFullScreenAD()
    {
        if (ITapjoyAD.Instance.IsTapJoyConnected)
        {
            ITapjoyAD.INSTANCE._DisplayFullScreenAD();
        }
        else
        {
            Debug.LogWarning("TapJoy is not connected!");
        }
    }

    /// <summary>
    /// Function : ShowOffers
    /// Description : Show Other Offers for Play
    /// </summary>
    public static void ShowOffers()
    {
        if (ITapjoyAD.Instance.IsTapJoyConnected)
        {
            ITapjoyAD.INSTANCE._ShowOffers();
        }
        else
        {
            Debug.LogWarning("TapJoy is not connected!");
        }
    }

    #endregion
}
