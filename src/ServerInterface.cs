/*
 * Static front end for platform services. The working members call the Java plugin class or the
 * current Unity activity; font rendering goes through a separate Java class, and purchases go to
 * in-app billing or to an activity-side billing switcher. Many members have empty bodies or return
 * a constant 0. VersionForReward gives the version name in the form VersionCheck uses to build
 * reward keys.
 */
using UnityEngine;

public class ServerInterface
{
    private static UIAndroidDialogBox.DialogBoxClickEvent ee;
    /// <summary>
    /// The private constructor keeps the class from being instantiated; all members are static.
    /// </summary>
    private ServerInterface()
    {
    }

    public static void Start()
    {

    }

    public static void OpenGooglePlayMarket()
    {
        // The using block disposes the UnityPlayer class handle; the package name read from the
        // activity decides which store page openMarket shows.
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
            string pkgName = activity.Call<string>("getPackageName");

            AndroidJavaClass shareBtnClass = new AndroidJavaClass("android.plugin.AndroidPlugin");
            shareBtnClass.CallStatic("openMarket", pkgName);
        }
    }

    //
    // Summary:
    //     Opens the store page of the app.
    public static void RateApp()
    {
        //call market url
        OpenGooglePlayMarket();
    }

    public static void RateOpenDialog(string sTitle, string sText, string sOK, string sLater)
    {
        // The handler is set before the dialog opens, so OK goes to the store page. It replaces
        // any handler set earlier on the shared dialog.
        UIAndroidDialogBox.Instance.OnPositiveClick = RateApp;
        UIAndroidDialogBox.Instance.ShowDialogBox(sTitle, sText, sOK, sLater);
    }

    //
    // Summary:
    //     Opens a URL.
    //
    // Parameters:
    //   strURL:
    //     URL string.
    public static void OpenURL(string strURL)
    {
        AndroidJavaClass shareBtnClass = new AndroidJavaClass("android.plugin.AndroidPlugin");
        shareBtnClass.CallStatic("openURL", strURL);
    }

    /// <summary>
    /// This and the other empty methods below return without any effect.
    /// </summary>
    public static void PostScore(int iScore)
    {
    }

    public static int IsGameCenterAPIAvailable()
    {
        // Always returns 0; AuthenticateLocalPlayer, AuthenticateLocalPlayerWithFriends and
        // TestPlugin do the same.
        return 0;
    }

    public static int AuthenticateLocalPlayer()
    {
        return 0;
    }

    public static int AuthenticateLocalPlayerWithFriends()
    {
        return 0;
    }

    public static void InviteFriends()
    {
    }

    public static void ReportAchievementProgress(string strIdentifier, float percent)
    {
    }

    public static void ReportLeaderboardScore(string category, int score)
    {
    }

    public static void ScheduleNotificationNoLogin(string msg_3day, string msg_week)
    {
    }

    public static void iCloudSaveGame(string keylist)
    {
    }

    public static void iCloudLoadGame()
    {
    }

    public static void FacebookLogin()
    {
    }

    public static void FacebookLogout()
    {
    }

    public static void FacebookPostAchievementToWall(string message)
    {
    }

    public static int TestPlugin()
    {
        return 0;
    }

    public static string Version()
    {
        AndroidJavaClass shareBtnClass = new AndroidJavaClass("android.plugin.AndroidPlugin");
        return shareBtnClass.CallStatic<string>("getVersionName");
    }

    public static string VersionForReward()
    {
        string strVersion = Version();
        // Dots become underscores, so "1.2.3" gives "1_2_3", which is then used as a suffix in
        // preference key names.
        strVersion = strVersion.Replace(".", "_");
        return strVersion;
    }

    public static void ShowAchievements()
    {
    }

    public static void QueryItem(string strProductID)
    {
        // The query is delegated to the GooglePlayIAB instance held by CDaemon.
        CDaemon<GooglePlayIAB>.Instance.QueryProduct(strProductID);
    }

    public static void PurchaseItem(string gameProductID)
    {
        Debug.Log(string.Format("Purchase Item: {0}", gameProductID));
        GameObject obj = GameObject.Find("AppStore");
        // GetComponent is called straight on the result of Find, so a missing "AppStore" object
        // stops here.
        IAppStore appStore = obj.GetComponent<IAppStore>();
        // Products listed by the store component as QUASANIA go through the activity's billing
        // switcher. All others go straight to Google Play billing. A scene object named "AppStore"
        // must exist.
        if (appStore.HasQUASANIAProductID(gameProductID))
        {
            Debug.Log("ProductID in TWN.");
            // The product id is stored on the store component before the switcher opens, because
            // the calls to the activity do not carry it.
            appStore.GameProductID = gameProductID;
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            // The title is set before ShowBillingSwitcher so the switcher opens with it.
            jo.Call("SetBillingSwitcherTitle", CommonData.UIContent(310000));
            Debug.Log("SetBillingSwitcherTitle Finish!");
            jo.Call("ShowBillingSwitcher");
            Debug.Log("ShowBillingSwitcher Finish!");
        }
        else
            CDaemon<GooglePlayIAB>.Instance.PurchaseItem(gameProductID);
    }

    public static void ReleaseManager()
    {
    }

    public static void MessageBox(string strTitle, string strMessage)
    {
        UIAndroidDialogBox.Instance.ShowDialogBox(strTitle, strMessage);
    }

    public static void Print(string strMessage)
    {
    }

    public static string GetLocale()
    {
        // The locale comes from a method on the current activity, while GetLanguage below asks the
        // plugin class.
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
        string lang = activity.Call<string>("GetLocale");
        return lang;
    }
    public static string GetLanguage()
    {
        AndroidJavaClass shareBtnClass = new AndroidJavaClass("android.plugin.AndroidPlugin");
        string lang = shareBtnClass.CallStatic<string>("getDeviceLanguage");
        return lang;
    }


    public static bool RenderDynamicFontTexture(int iNativeTextureID, string sText, string sFont, int iFontSize, int iWidth, int iHeight, TextAlignment align)
    {
        // Both sides must be powers of two; for example, 256x128 is rendered but 300x128 returns
        // false without a native call.
        if (!Mathf.IsPowerOfTwo(iWidth) || !Mathf.IsPowerOfTwo(iHeight))
            return false;

        AndroidJavaClass cls = new AndroidJavaClass("com.QualeZa.tools.DynamicSysFont");
        AndroidJavaObject obj = cls.CallStatic<AndroidJavaObject>("requestFontCreator");
        // The alignment is passed as its integer enum value.
        obj.Call("_renderDynamicFontTexture", iNativeTextureID, sText, sFont, iFontSize, iWidth, iHeight, (int)align);
        return true;
    }

    public static bool RenderDynamicFontTexture(int iNativeTextureID, string sText, string sFont, int iFontSize, int iWidth, int iHeight, TextAnchor anchor)
    {
        if (!Mathf.IsPowerOfTwo(iWidth) || !Mathf.IsPowerOfTwo(iHeight))
            return false;

        AndroidJavaClass cls = new AndroidJavaClass("com.QualeZa.tools.DynamicSysFont");
        AndroidJavaObject obj = cls.CallStatic<AndroidJavaObject>("requestFontCreator");
        // Same as the overload above, except that the TextAnchor value is passed as its integer.
        obj.Call("_renderDynamicFontTexture", iNativeTextureID, sText, sFont, iFontSize, iWidth, iHeight, (int)anchor);
        return true;
    }
}
