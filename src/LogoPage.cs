/*
 * Runs the logo scene's page sequence. Awake sets the Lite flag for low-end devices and, on a
 * first launch, checks the language. Start sets up the AppStore and PlayerRecord objects, which
 * persist across scene loads, and Google billing, then opens the story pages, which lead to the
 * logo page. Update counts down the logo and class pages, OnGUI_Page turns a full-screen tap or a
 * finished fade into the next step, and _Exit picks the next scene from the FirstTime preference
 * and the Lite flag, or reloads this scene when the logo timed out. The static m_bFirst is shared
 * by _SetPage and StartUpCheck, so at most one of their first-run actions happens. A bulletin
 * response is shown in a dialog once no other dialog is open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;

public class LogoPage : MonoBehaviour
{
    /// <summary>
    /// The values are consecutive so that OnStoryOver can step to the next page by adding one:
    /// eStory1, then eStory2, then eStory3, then eLogo.
    /// </summary>
    private enum PageOrder
    {
        eClass = 0,
        eStory1 = 1,
        eStory2 = 2,
        eStory3 = 3,
        eLogo = 4
    }

    private Camera m_pSFXCamera;
    private GameObject m_pSFXLogoFire;
    private GameObject m_pSFXLogoSpot;
    private GameObject m_pSFXLight;
    private bool m_bExit;
    private bool m_bRestart;
    private Color m_FadeColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    private PageOrder m_iPage = PageOrder.eStory1;
    private CUIFadeInOut m_pPage;
    private CUIFadeInOut m_pStartGame;
    /// <summary>
    /// Seconds left on the logo or class page. Update counts it down only while the page is fully
    /// shown, and the logo page compares it against thresholds just under 60.
    /// </summary>
    private float m_fWaitTimer;
    /// <summary>
    /// Time the start-game prompt stays shown. Once it runs out it is clamped to zero, so every
    /// later show fades out again on the next frame and the prompt keeps blinking.
    /// </summary>
    private float m_fStartGameWaitTimer;
    public float m_fLogoSpeed = 30.0f;
    /// <summary>
    /// Link from the latest bulletin. When it is empty the dialog shows a single button, and it is
    /// cleared again after the link is opened.
    /// </summary>
    private string m_sBulltinURL = string.Empty;

    void OnDestroy()
    {
        PlaySFX.Clear();
        PlaySound.Clear();

        MRelease.ClearAllObjectPoint(this);
    }

    void Awake()
    {
        while (!CommonData.ReadyToUse)
        {
        }

        // Lite is true only on single-core devices whose model string is not "iPhone". It skips
        // the first-run language check below, skips story effects in LogoStory, and sends _Exit
        // through the loading page.
        CommonData.Lite = SystemInfo.processorCount <= 1 && SystemInfo.deviceModel != "iPhone";

        MPlayerPrefab.Init();        

        if (!CommonData.Lite)
        {
            string lan = ServerInterface.GetLanguage();

            string sFirstTime = MPlayerPrefab.GetString("FirstTime", string.Empty);
            // An empty FirstTime means no earlier run stored it. The language is checked once and
            // the flag is saved at once, so this runs only on the first launch; _Exit reads the
            // same key.
            if (sFirstTime.Length == 0)
            {
                MutiLanguage.CheckLanguage(lan);
                MPlayerPrefab.SetString("FirstTime", "Done");
                MPlayerPrefab.Save();
            }            
        }
    }

    // Use this for initialization
    void Start()
    {
        string strPagePath = "ScenePageData/LogoPage/" + MutiLanguage.GetCurLanguage();

        //Load DataCenter
        GameObject pDataCenter = GameObject.Find("GameCenter");
        // Falls back to the singleton's object when no object named GameCenter is in the scene.
        if (!pDataCenter && IGameCenter.Instance)
        {            
            pDataCenter = IGameCenter.Instance.gameObject;
        }

        IGameCenter pIGameCenter = pDataCenter.GetComponent<IGameCenter>();
        if (pIGameCenter)
        {
            pIGameCenter.Init();
        }

        

        GameObject pAppStore = GameObject.Find("AppStore");
        // The object is created from the resource only when it is absent, and it is named AppStore
        // so that a reloaded logo scene finds the kept copy instead of making a second one.
        if (!pAppStore)
        {
            pAppStore = (GameObject)GameObject.Instantiate(Resources.Load("ScenePageData/LogoPage/AppStore", typeof(GameObject)));
            pAppStore.name = "AppStore";
        }

        GameObject.DontDestroyOnLoad(pAppStore);

        // Billing is set up only on Android with Google billing enabled. afeterSetup is registered
        // before Initialize so the callback is in place for the setup-finished event.
        if (Application.platform == RuntimePlatform.Android && CommonData.UseGoogleBilling)
        {
            CDaemon<GooglePlayIAB>.Instance.onEventSetupFinished = afeterSetup;
            CDaemon<GooglePlayIAB>.Instance.Initialize();
        }

        ITapjoyAD pTapjoyAD = ITapjoyAD.Instance;

        ITapjoyAD.HideAD();

        //Init Player Record.
        GameObject pPlayerRecord = GameObject.Find("PlayerRecord");
        // On a fresh launch the record object is created. When the scene reloads after a logo
        // timeout, the kept object is found and restarted instead.
        if (!pPlayerRecord)
        {
            pPlayerRecord = new GameObject("PlayerRecord");
            pPlayerRecord.AddComponent<MPlayerRecord>();
        }
        else
        {
            MPlayerRecord rec = pPlayerRecord.GetComponent<MPlayerRecord>();
            rec.Restart();
        }
        GameObject.DontDestroyOnLoad(pPlayerRecord);

        //Init Page.        
        _SetPage(PageOrder.eStory1);

        CDaemon<MProfile>.Create();

        Resources.UnloadUnusedAssets();
        System.GC.Collect(0);
    }

    void afeterSetup()
    {
        // Once billing is set up, asks the store about each store-table entry of type 5, using
        // GameCenterTitle followed by the entry id. Nothing is queried when dynamic IAP display is
        // off.
        if (CommonData.UseDynamicIAPDisplay)
        {
            Debug.Log("Start query product items...");
            foreach (StoreTableEntry obj in CommonData.m_pStoreTable.m_mapEntry.Values)
            {
                if (obj.m_iType == 5)
                {
                    // query item
                    ServerInterface.QueryItem(CommonData.GameCenterTitle + obj.m_iID);
                }
            }
        }
    }   

    void Update()
    {
        // _Exit loads another scene, so the return stops the page logic from also running this
        // frame.
        if (m_bExit)
        {
            _Exit();
            return;
        }

        if (m_iPage == PageOrder.eLogo)
        {
            // The countdown runs only while the page is fully shown, so time spent fading is not
            // taken off the wait.
            if (m_pPage.state == CUIFadeInOut.State.Show)
            {
                m_fWaitTimer -= Time.deltaTime;
                // A timeout marks a restart. The fades reach zero in OnGUI_Page, which sets
                // m_bExit, and _Exit then reloads this scene instead of moving on.
                if(m_fWaitTimer < 0 )
                {
                    m_bRestart = true;
                    m_pPage.FadeOut(1.0f);
                    m_pStartGame.FadeOut(1.0f);
                }
                else if(m_fWaitTimer < (60.0f - 1.0f))
                {                    
                    // The prompt starts blinking only once the timer is under 59; for example, one
                    // second into a 60-second wait.
                    _UpdateStartGame();
                }
            }
        }
        else if (m_iPage == PageOrder.eClass)
        {
            if (m_pPage.state == CUIFadeInOut.State.Show)
            {
                m_fWaitTimer -= Time.deltaTime;
                if(m_fWaitTimer < 0)
                {
                    // This fade-out leads OnGUI_Page to switch to eStory1 once the fade reaches
                    // zero.
                    m_pPage.FadeOut(0.5f);
                }
            }
        }
    }

    /// <summary>
    /// Cycles the start-game prompt. A hidden prompt fades in over one second, and a shown one
    /// fades out when its timer runs out.
    /// </summary>
    void _UpdateStartGame()
    {
        if (m_pStartGame.state == CUIFadeInOut.State.Show)
        {
            m_fStartGameWaitTimer -= Time.deltaTime;
            if (m_fStartGameWaitTimer < 0)
            {
                m_fStartGameWaitTimer = 0.0f;
                m_pStartGame.FadeOut(1.0f);
            }
        }
        else if (m_pStartGame.state == CUIFadeInOut.State.Hide)
        {
            m_pStartGame.FadeIn(1.0f);
        }
    }

    void OnGUI_Page(float fFadeFactor)
    {
        GUI.matrix = CUICommon.GUIMatrix;

        m_FadeColor.a = fFadeFactor;

        // An invisible full-screen button catches any tap. It acts only on the fully shown logo
        // page and only once the timer is under 57, so taps in the first three seconds of a
        // 60-second wait are ignored.
        if (GUI.Button(new Rect(0, 0, 1024, 768), string.Empty, GUIStyle.none))
        {
            {
                if (m_iPage == PageOrder.eLogo && m_pPage.state == CUIFadeInOut.State.Show && m_fWaitTimer < (60.0f - 3.0f))
                {
                    // A tap leaves m_bRestart false, so when the fade ends _Exit moves on to the
                    // next scene instead of reloading this one.
                    _ClosePage();
                    m_pPage.FadeOut(1.0f);
                    m_pStartGame.FadeOut(1.0f);
                    SEPlayerManager.PlayOverScene("ui_click_02", 1.0f, false, m_pSFXCamera.transform.position);
                }
            }
        }

        if (m_iPage == PageOrder.eLogo)
        {
            if (m_pPage.state == CUIFadeInOut.State.FadeIn)
            {                
                //Logo align
                float logo_width = Screen.width / 1024.0f;
                float logo_height = Screen.height / 768.0f;
                if (Screen.width == 1024 || Screen.width == 960)
                {
                    logo_width = 1.0f;
                    logo_height = 1.0f;
                }
            }
            else if (m_pPage.state == CUIFadeInOut.State.FadeOut && fFadeFactor == 0.0f)
            {
                // m_bExit is set only after a fade-out has fully reached zero, and Update acts on
                // it next frame.
                m_bExit = true;
            }
        }
        else if (m_iPage == PageOrder.eClass)
        {
            if (m_pPage.state == CUIFadeInOut.State.FadeOut && fFadeFactor == 0.0f)
            {
                // The class page has fully faded out, so the sequence moves to the first story
                // page.
                _SetPage(PageOrder.eStory1);
            }
        }
    }

    void OnGUI_StartGame(float fFadeFactor)
    {
    }

    void _SetPage(PageOrder page)
    {
        m_iPage = page;
        switch (m_iPage)
        {
            case PageOrder.eClass:
                break;
            case PageOrder.eStory1:
                break;
            case PageOrder.eStory2:
                break;
            case PageOrder.eStory3:
                break;
            case PageOrder.eLogo:
                // The version check runs only for the first logo page in the process, because
                // m_bFirst is static and StartUpCheck may clear it first. A bulletin is requested
                // every time downloads are on.
                if (m_bFirst)
                {
                    IGameCenter.DoExecuteCheckVersion();
                    m_bFirst = false;
                }
                if (CommonData.DownloadBulletin)
                {
                    MNetDelegate.BulletinRequest(string.Empty);
                }
                break;
        }
    }

    void _ClosePage()
    {
        // Stops every playing effect sound. On the logo page it also destroys the three effect
        // objects; both OnStoryFadeOut and a logo tap come through here.
        SEPlayerManager.StopAll();

        if (m_iPage == PageOrder.eLogo)
        {
            Destroy(m_pSFXLogoFire);
            Destroy(m_pSFXLogoSpot);            
            Destroy(m_pSFXLight);
        }
    }

    void _Exit()
    {
        if (m_bRestart)
        {
            // A timed-out logo reloads this scene and replays the sequence; Start then finds
            // PlayerRecord and restarts it.
            CommonData.LoadScene("LogoPage");
            return;
        }

        string firstTime = MPlayerPrefab.GetString("FirstTime", string.Empty);

        // Awake writes this key on a non-Lite first launch. If it is still empty here, the run is
        // sent through the loading page to Fighting_01 and the key is set.
        if (firstTime.Length == 0)
        {
            MPlayerPrefab.SetString("NextLoadingPage", "Fighting_01");
            MPlayerPrefab.SetString("FirstTime", "Done");
            CommonData.LoadScene("LoadingPage");
        }
        else if (CommonData.Lite)
        {
            // Lite devices reach MainPage through the loading page; other devices load it
            // directly.
            MPlayerPrefab.SetString("NextLoadingPage", "MainPage");
            CommonData.LoadScene("LoadingPage");
        }
        else
        {
            CommonData.LoadScene("MainPage");
        }
    }

    void OnStoryFadeOut()
    {
        _ClosePage();
    }

    void OnStoryOver()
    {
        // Advances one page. From eStory3 this reaches eLogo, which starts the version check and
        // the bulletin request.
        _SetPage((PageOrder)((int)m_iPage + 1));
    }

    /// <summary>
    /// Static, so it outlives scene reloads; whichever of _SetPage and StartUpCheck runs first
    /// clears it.
    /// </summary>
    static bool m_bFirst = true;

    public static void StartUpCheck()
    {
        if (!m_bFirst)
            return;

        m_bFirst = false;
        CBulltinSystem.Instance.News();
    }

    void _OnBulltinResponse(DBResultSet rs)
    {
        string text = rs.GetField<string>("message");
        m_sBulltinURL = rs.GetField<string>("url");
        Debug.Log("Bulltin Msg: " + text);

        // The dialog is shown from a coroutine because another dialog may still be open.
        StartCoroutine(_PopBulltin(text));
    }

    System.Collections.IEnumerator _PopBulltin(string msg)
    {
        while (true)
        {
            // Polls once a second until no dialog is open, so the bulletin does not replace a
            // dialog already showing.
            if (!CUICheckDialog.IsPoping())
                break;
            yield return new WaitForSeconds(1.0f);
        }
        // Without a link, a single-button dialog with no callback is shown; with a link, a
        // two-button dialog calls _OnBulltinClick.
        if (m_sBulltinURL == null || m_sBulltinURL == string.Empty || m_sBulltinURL == string.Empty)
        {
            CUICheckDialog.Popup(CommonData.m_pUIContentTable.m_mapEntry[205001].m_Text, msg, null, CommonData.m_pUIContentTable.m_mapEntry[205002].m_Text, null);
        }
        else
        {
            CUICheckDialog.Popup(CommonData.UIContent(205001), msg,
                                CommonData.UIContent(205003), CommonData.UIContent(205004), _OnBulltinClick);
            CUICheckDialog.SetButtonPosType(1);//set button to bottom
        }
        CUICheckDialog.UseDynamicFont(true);//force using dynamic font
    }

    void _OnBulltinClick(bool result)
    {
        // Only a positive result opens the link, and the link is then cleared.
        if (result)
        {
            ServerInterface.OpenURL(m_sBulltinURL);
            m_sBulltinURL = string.Empty;
        }
    }
}
