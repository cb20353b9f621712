/*
 * Decides whether a newer build exists and, if so, prompts the player to open the store.
 * CheckVersion either downloads version.txt from the service base URL or, when offline, compares
 * the version name with the last stored online version. Update polls the download every frame: it
 * parses the response on success or gives up after 30 seconds of real time. The result sets
 * CommonData.LastVersion and m_bCheckSuccessed. PopDialog waits for any other check dialog to
 * close before showing the update prompt. The singleton lives on an object kept across scene
 * loads.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using MiniJSON;
using System.Collections.Generic;

public class VersionCheck : MonoBehaviour
{
    static private VersionCheck m_Instance = null;
    /// <summary>
    /// The host object is kept apart from the instance, so a lost component is re-added to the same
    /// object.
    /// </summary>
    static private GameObject m_ObjAttached = null;

    private string m_sCurrentVersion = string.Empty;

    public WWW m_pWWW = null;
    /// <summary>
    /// Measured against realtimeSinceStartup, so pausing time scale does not delay it.
    /// </summary>
    static private float m_fTimeout = 30.0f;
    private float m_fStartTime;

    /// <summary>
    /// True when no update is needed or the check cannot decide; false when an update is needed or
    /// the request timed out.
    /// </summary>
    public bool m_bCheckSuccessed = false;

    // 單一 Instance
    static public VersionCheck Instance
    {
        get
        {
            if (m_Instance == null)
            {
                if (m_ObjAttached == null)
                {
                    m_ObjAttached = new GameObject("VersionCheck");
                    DontDestroyOnLoad(m_ObjAttached);
                }

                m_Instance = m_ObjAttached.AddComponent<VersionCheck>();
            }

            return m_Instance;
        }
    }

    void Start()
    {
    }

    void Update()
    {
        if (m_pWWW == null)
            return;

        // A finished request with an error falls through to the timeout branch, so it is only
        // released once 30 seconds have passed.
        if (m_pWWW.isDone && string.IsNullOrEmpty(m_pWWW.error))
        {
            _ParseWWWAndroid();
            ReleaseWWW();
        }
        else if (Time.realtimeSinceStartup - m_fStartTime > m_fTimeout)
        {
            m_bCheckSuccessed = false;
            Clear();
        }
    }
    void _ParseWWWAndroid()
    {
        string version = ASCIIEncoding.ASCII.GetString(m_pWWW.bytes);
        int latestVersionCode = 0;
        // An unparseable body leaves 0, which is never greater than a valid version code; for
        // example, "57" online against 56 locally prompts an update.
        int.TryParse(version, out latestVersionCode);

        int currentVersionCode = GooglePlayDownloader.GetVersionCode();
        Debug.Log(string.Format("Version - Local: {0} Online {1}", currentVersionCode, latestVersionCode));
        _VersionCheckResult(latestVersionCode > currentVersionCode);
    }

    //
    void _ParseWWWiOS()
    {
        // Expects a JSON object with a "results" array. A missing key or an empty array counts as
        // success, and the first entry's "version" is stored as LastVersion for offline checks.
        var jsonDict = MiniJSON.Json.Deserialize(m_pWWW.text) as Dictionary<string, object>;
        
		if (!jsonDict.ContainsKey("results"))
        {
            m_bCheckSuccessed = true;
            Clear();
            return;
		}
		
        var results = jsonDict["results"] as List<object>;

        if (results.Count <= 0)
        {
            m_bCheckSuccessed = true;
            Clear();
            return;
        }

        Dictionary<string,object> result = results[0] as Dictionary<string,object>;

        if (result.ContainsKey("version"))
        {
            string lastVersion = (string)result["version"];
            MPlayerPrefab.SetStringUnique("LastVersion", lastVersion);
            Debug.Log("Last Version: " + lastVersion);
            _VersionCheckResult(!_IsCorrectVersion(m_sCurrentVersion, lastVersion));
        }
		else
			m_bCheckSuccessed = true;

        Clear();
    }

    void _VersionCheckResult(bool bNeedUpdate)
    {
        if (bNeedUpdate)
        {
            CommonData.LastVersion = false;
            StartCoroutine(PopDialog());
        }
        else
        {
            // Builds the reward flag key from the version name, for example
            // "UpdateVersionReward_1_2_3", and sets it only when the matching
            // "GotUpdateVersionReward_" key is absent.
            _MarkLastVersion();
            m_bCheckSuccessed = true;
        }
    }

    void _MarkLastVersion()
    {
        CommonData.LastVersion = true;
        string strVersion = ServerInterface.VersionForReward();
        if (!MPlayerPrefab.HasKeyUnique("GotUpdateVersionReward_" + strVersion))
        {
            MPlayerPrefab.SetIntUnique("UpdateVersionReward_" + strVersion, 1);
        }
    }
    //
    // private methods
    //
    void ReleaseWWW()
    {
        if (m_pWWW != null)
            m_pWWW.Dispose();
        m_pWWW = null;
    }

    void Clear()
    {
        ReleaseWWW();
    }

    IEnumerator PopDialog()
    {
        while (true)
        {
            // Checks once a second until no other check dialog is showing, so the prompts never
            // overlap.
            if (CUICheckDialog.IsPoping())
                yield return new WaitForSeconds(1.0f);
            else
                break;
        }

        CUICheckDialog.Popup(CommonData.UIContent(203001), CommonData.UIContent(203002), CommonData.UIContent(203003), null, OnClick);
    }

    void OnClick(bool result)
    {
        // Only a positive answer opens the store; declining does nothing else.
        if (result)
        {
            ServerInterface.OpenGooglePlayMarket();
        }
    }

    //
    // public methods
    //
    //
    public void CheckVersion(string sCurrentVersion)
    {
        // no network connection
        if (!CWebCommon.IsConnectedToInternet)
        {
            // Offline with no stored version means the device has never reached the server, so the
            // check passes.
            if (!MPlayerPrefab.HasKeyUnique("LastVersion"))
            {
                m_bCheckSuccessed = true;
                return;
            }
            string sLastVersion = MPlayerPrefab.GetStringUnique("LastVersion");
            if (_IsCorrectVersion(ServerInterface.Version(), sLastVersion))
                m_bCheckSuccessed = true;

            // The prompt is skipped if m_bCheckSuccessed is already true, including when an
            // earlier check set it.
            if (!m_bCheckSuccessed)
            {
                CommonData.LastVersion = false;
                StartCoroutine(PopDialog());
            }
            return;
        }

        

        // Any request still in flight is disposed before a new one starts.
        if (m_pWWW != null)
            Clear();

        // 格式: version.txt 放在 server data 下, 內容為 version code
        // 檢查方式: 抓取版本值，與本機 version code 比較
        bool bIOS = true;
        if (bIOS)
        {
            m_pWWW = new WWW(CWebService.m_sBaseURL + "version.txt");
            m_fStartTime = Time.realtimeSinceStartup;
            // The current version is kept as the integer version code in string form.
            m_sCurrentVersion = GooglePlayDownloader.GetVersionCode().ToString();
        }
    }

    bool _IsCorrectVersion(string sCurVersion, string sLastVersion)
    {
        // 若本機從來沒連過 server
        if (sLastVersion == string.Empty)
            return true;

        if (sCurVersion == string.Empty)
            return true;

        // Expects "d.d.rest": the digit at index 0, the digit at index 2, then the number from
        // index 4 on. "1.2.10" against "1.2.9" gives 1=1, 2=2 and 10>=9, so it returns true, while
        // "1.2.3" against "1.3.0" returns false at the second part.
        int iCur01 = int.Parse(sCurVersion.Substring(0, 1));
        int iLast01 = int.Parse(sLastVersion.Substring(0, 1));

        // Parts are compared in order and a higher part returns true early, so "2.0.0" against
        // "1.5.0" returns true.
        if (iCur01 < iLast01)
            return false;
        if (iCur01 > iLast01)
            return true;

        int iCur02 = int.Parse(sCurVersion.Substring(2, 1));
        int iLast02 = int.Parse(sLastVersion.Substring(2, 1));

        if (iCur02 < iLast02)
            return false;
        if (iCur02 > iLast02)
            return true;

        int iCur03 = int.Parse(sCurVersion.Substring(4, sCurVersion.Length - 4));
        int iLast03 = int.Parse(sLastVersion.Substring(4, sLastVersion.Length - 4));

        // Equal versions fall through to true, so only a lower current version counts as outdated.
        if (iCur03 < iLast03)
            return false;

        return true;
    }
}
