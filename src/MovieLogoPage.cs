/*
 * Drives the start-up logo scene as a step machine held in m_iStep. Step 0 shows an animated logo
 * image by image, step 1 shows the m_tClass image for TW, then a one-time full-screen movie plays,
 * and finally LoginPage is loaded. Update advances the steps and OnGUI draws the first two. The
 * static state property exposes the current step through m_Instance, which Awake sets and
 * OnDestroy clears. Awake sizes its rectangles from the assigned textures, so those must be set
 * before it runs. MovieStep plays the movie only while the PlayVideo preference is empty, and
 * PlayVideo stores that preference afterwards.
 */
using UnityEngine;


public class MovieLogoPage : MonoBehaviour
{
    #region IS LOGO

    /// <summary>
    /// Set in Awake and cleared in OnDestroy; state reads the step through it.
    /// </summary>
    static MovieLogoPage m_Instance = null;
    int m_iISLogoIndex = 0;
    /// <summary>
    /// Counts the frames shown for the current logo image. With m_iISLogoSpeed at 15 and the 60 fps
    /// target, each image stays about a quarter second.
    /// </summary>
    int m_iISLogoSpeedCounter = 0;
    public int m_iISLogoSpeed = 15;
    public Texture[] m_tISLogo;
    public Texture m_tISLogoBackground = null;
    public Rect m_rISLogo;
    #endregion

    public GUISkin m_Skin;
    public int depth = 1;

    public Texture m_BackTexture = null;
    public Texture m_TestLogo = null;
    public Texture m_TestGameStartBtn = null;

    float m_fWaitTime = 3.0f;
    Rect m_rBackTexture;
    public Rect m_rTestLogo;
    public Rect m_rTestGameStartBtn;

    
    public Rect m_rLabelRect;

    public Texture m_tClass;
    public Rect m_rClass;

    //STEP
    int m_iStep = 1;

    Rect m_rMenuPos;
    Texture m_tMenu;

    /// <summary>
    /// Reads the step of the live instance, or eISLogo when none exists, so other scenes can query
    /// it statically.
    /// </summary>
    public static LogoStep state
    {
        get
        {
            if (m_Instance != null)
                return (LogoStep)m_Instance.m_iStep;
            return LogoStep.eISLogo;
        }
    }

    #region 數據區

    Rect m_rPlayerInfo = new Rect(925, 613, 88, 88);
    Rect m_rReplay = new Rect(12, 613, 88, 88);
    #endregion

    #region for IS GAME BUTTON
    public Texture m_tISGame;
    public Rect m_rISGame;

    GUIStyle m_stMoreGame = new GUIStyle();
    GUIStyle m_stWarning = new GUIStyle();
    Rect m_rWarning = new Rect(90, 630, 844, 100);
    public Rect m_rMoreGame;
    #endregion
    
    void Awake()
    {
        Application.targetFrameRate = 60;
        m_Instance = this;

        // Starts at step 0, the animated logo, whatever the field's initial value.
        m_iStep = 0;

        m_rClass.width = 250;
        m_rClass.height = 250;
        // Centres the 250 by 250 class image in the 1024x768 layout, at x 387 and y 259.
        m_rClass.x = (1024.0f - m_rClass.width) * 0.5f;
        m_rClass.y = (768.0f - m_rClass.height) * 0.5f;


        m_rBackTexture.width = m_BackTexture.width;
        m_rBackTexture.height = m_BackTexture.height;

        m_rTestLogo.width = m_TestLogo.width;
        m_rTestLogo.height = m_TestLogo.height;
        // The logo and the start button are centred horizontally in CUICommon.BaseX. Their sizes
        // come from the textures, so those textures must be assigned.
        m_rTestLogo.x = (CUICommon.BaseX - m_rTestLogo.width) * 0.5f;

        m_rTestGameStartBtn.width = m_TestGameStartBtn.width;
        m_rTestGameStartBtn.height = m_TestGameStartBtn.height;
        m_rTestGameStartBtn.x = (CUICommon.BaseX - m_rTestGameStartBtn.width) * 0.5f;

        m_tMenu = Resources.Load("ScenePageData/LogoPage/k2_12_p4") as Texture;
        // The menu image sits below the start button, overlapping it by 5 units.
        m_rMenuPos = new Rect((CUICommon.BaseX - 198) * 0.5f, m_rTestGameStartBtn.yMax - 5, 198, 114);

        if (m_stMoreGame == null)
        {
            m_stMoreGame = new GUIStyle();
        }
        m_stMoreGame.alignment = TextAnchor.UpperCenter;
        m_stMoreGame.normal.textColor = new Color(1, 1, 1, 1);

        if (m_stWarning == null)
        {
            m_stWarning = new GUIStyle();
        }
        m_stWarning.alignment = TextAnchor.UpperCenter;
        m_stWarning.normal.textColor = new Color(1, 1, 1, 1);
        m_stWarning.wordWrap = true;
        m_stWarning.font = CUICommon.GetFont("1_TW");
        CUICommon.ReplaceGUIStyleFont(ref m_stWarning, MutiLanguage.GetCurLanguage());

        m_rPlayerInfo = CUICommon.NearScreen(m_rPlayerInfo);
        m_rReplay = CUICommon.NearScreen(m_rReplay);




        // is logo button
        m_rISGame = CUICommon.NearScreen(m_rISGame);

        // The warning spans the gap between the IS game button and its mirror on the other side.
        // With a width of 1024 and a button x of 900, it gets x 124 and width 776.
        m_rWarning.x = CUICommon.width - m_rISGame.x;
        m_rWarning.width = CUICommon.width - (CUICommon.width - m_rISGame.x) * 2;
        m_rWarning.height = m_stWarning.CalcHeight(new GUIContent(CommonData.UIContent(13000)), m_rWarning.width);
        // The warning is centred vertically on the button, then pushed up to stay 5 units above
        // the bottom.
        m_rWarning.y = (m_rISGame.y + m_rISGame.height * 0.5f - m_rWarning.height * 0.5f);
        if (m_rWarning.y + m_rWarning.height + 5 > CUICommon.height)
            m_rWarning.y = CUICommon.height - m_rWarning.height - 5;
    }

    void Start()
    {
        CUICommon.EnableSleepTimeOut = false;

        CUICommon.AutoReplaceAllFontsAndTextures(this, "ScenePageData/LogoPage/ENG/");
    }

    void MovieStep()
    {
        string saveMovieStep = MPlayerPrefab.GetStringUnique("PlayVideo", string.Empty);
        // A stored value means the movie was played before, so it is skipped and the next step
        // starts the game.
        if (saveMovieStep != string.Empty)
        {
            m_iStep = (int)LogoStep.ePreStartGame;
            return;
        }

        PlayVideo();
    }

    void PlayVideo()
    {
        m_iStep = (int)LogoStep.eMovie;
        // Control passes back only after the movie ends or is cancelled, so the Movie step lasts
        // no frame and the step goes straight to ePreStartGame.
        Handheld.PlayFullScreenMovie("Open.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput);
        m_iStep = (int)LogoStep.ePreStartGame;
        // Frees assets that are no longer referenced once the movie is done.
        ReleaseData();

        // Recording the play makes later launches skip the movie in MovieStep.
        MPlayerPrefab.SetStringUnique("PlayVideo", "Played");
    }


    void Update()
    {
        if (m_iStep == 0)
        {
            // Counts frames, not time, so the logo's speed follows the frame rate.
            ++m_iISLogoSpeedCounter;
            if (m_iISLogoSpeedCounter >= m_iISLogoSpeed)
            {
                m_iISLogoSpeedCounter = 0;
                ++m_iISLogoIndex;
            }
            // After the last image the wait is reset to 3 seconds. TW goes to step 1 and shows the
            // class image for that long; other languages go straight to the movie check.
            if (m_iISLogoIndex >= m_tISLogo.Length)
            {                
                m_fWaitTime = 3.0f;

                if (MutiLanguage.GetCurLanguage() == "TW")
                {
                    m_iStep = 1;
                }
                else
                {
                    MovieStep();                    
                }
            }
        }
        else if (m_iStep == 1)
        {
            if (m_fWaitTime > 0.0f)
            {
                m_fWaitTime -= Time.deltaTime;
            }

            // The wait ends on the first frame it is at or below zero, and MovieStep then changes
            // the step.
            if (m_fWaitTime <= 0.0f)
            {
                MovieStep();
            }
        }
        else if (m_iStep == 2)
        {
            //在影片中點任意鍵可中斷影片
            if (Input.GetMouseButtonDown(0))
            {
                // This is the same step PlayVideo sets after the movie, and assets are released
                // here too.
                m_iStep = (int)LogoStep.ePreStartGame;
                ReleaseData();
            }
        }
        else if (m_iStep == (int)LogoStep.ePreStartGame)
        {
            // eStartGame is set before the load so the scene is requested only once.
            m_iStep = (int)LogoStep.eStartGame;
            {
                CommonData.LoadScene("LoginPage");
            }
        }
        else if (m_iStep == (int)LogoStep.eStartGame)
        {            
        }
    }

    void ReleaseData()
    {
        Resources.UnloadUnusedAssets();
    }
    void OnDestroy()
    {
        // Clearing the instance makes state report eISLogo once this scene is gone.
        m_Instance = null;
        MRelease.ClearAllObjectPoint(this);
    }

    void OnGUI()
    {
        GUI.skin = m_Skin;
        GUI.depth = depth;
        GUI.matrix = CUICommon.GUIMatrix;
        switch (m_iStep)
        {
            case 0:
                {
                    // Step 0 draws the background over the full screen and the current logo image
                    // on top. Step 1 draws only the centred class image, and other steps draw
                    // nothing.
                    GUI.DrawTexture(CUICommon.FullScreen(), m_tISLogoBackground);

                    GUI.DrawTexture(m_rISLogo, m_tISLogo[m_iISLogoIndex]);
                }
                break;
            case 1:
                {
                    GUI.DrawTexture(m_rClass, m_tClass);
                }
                break;
        }
    }
}
