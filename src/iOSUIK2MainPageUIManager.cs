/*
 * Runs the main page. It finds or creates the shared MainPlayer object and switches a fixed set of
 * child panels and backdrops between three layouts: the normal main-menu layout, a login-reward
 * layout and a camera layout. Child menus write the game mode, level, chapter, map and challenge
 * difficulty into this object before StartGame is called. Show, Hide and the two mode properties
 * each set ActiveControl and the static m_bShow flag that bShow exposes. StartGame turns the
 * stored selection into player-pref keys and loads the next scene, first asking SuggestPlayerEquip
 * whether to go through the suggestion page.
 */
using UnityEngine;
using System;
using System.Security;
using App;

public class iOSUIK2MainPageUIManager : NGUIVisibleControlBase
{
    /// <summary>
    /// Specify iOS device the UI is currently focusing on
    /// </summary>
    public enum EUIiOSMode
    {
        iPhone,
        iPad,
    }
    /// <summary>
    /// Backing value for UIiOSMode; only AdjustingUI reads it, to pick the per-device positions.
    /// </summary>
    protected EUIiOSMode m_eUIiOSMode;
    /// <summary>
    /// Found or created in Awake and destroyed in OnDestroy, even when it was found in the scene
    /// rather than created here.
    /// </summary>
    public GameObject m_PCObj;
    /// <summary>
    /// SuggestPlayerEquip reads this component to check item ownership, and PopLockMessage in the
    /// level menu reads its LV.
    /// </summary>
    public CMainPlayer m_PC;
    public NGUICommonSystemUI SystemUI;
    // Control reference
    public NGUIVisibleControlBase ActiveControl;
    public K2UIPCViewers PCViewers;
    public iOSUIPlayerStatic PlayerStatic;
    public iOSUIMainMenu MainMenu;
    public iOSUIPlayModeMenu PlayModeMenu;
    public iOSUIChallengeModeManager ChallengeModeManager;
    public iOSUILevelMenuManager LevelMenuManager;
    public iOSUIContinueGameWindow ContinueGameWindow;
    public NGUIPositionControl Backdrops1;
    public NGUIPositionControl Backdrops2;
    public NGUIPositionControl Backdrops3;
    public NGUIPositionControl CameraLogo;
    public NGUITweenPositionControl CameraButton;
    /// <summary>
    /// Backing value for LoginRewardMode; the setter stores it before branching, so the branch
    /// always follows the new value.
    /// </summary>
    private bool m_bLoginRewardMode;
    private bool m_bCameraMode;
    /// <summary>
    /// Static, so bShow reports the page state without an instance. Only Show sets it to true;
    /// Hide, the true branches of LoginRewardMode and CameraMode, and OnDestroy clear it.
    /// </summary>
    private static bool m_bShow = false;
    public static bool bShow
    {
        get
        {
            return m_bShow;
        }
    }
    /// <summary>
    /// Set by the first StartGame call and not cleared anywhere in this class, so every later
    /// StartGame call on the same instance returns at once.
    /// </summary>
    bool bStartGameMessageBlock = false;

    protected override void OnControlStart()
    {
        // Each successful Tapjoy point query refreshes the stats panel. Show starts that query,
        // and OnDestroy removes this same handler.
        TapjoyPlugin.getTapPointsSucceeded += new Action<int>(_TapjoyRefresh);
    }

    private void _ContactSystemEventHandler( CContactSystem.eEvent e, object o )
    {
        if (e == CContactSystem.eEvent.GetHelperReward)
        {
            PlayerStatic.Refresh();
        }
    }

    /// <summary>
    /// Passed to CContactSystem.GetAndResetHiredCount in Show. It refreshes the stats panel and
    /// then removes itself from CUIPrompt.
    /// </summary>
    private void _PromptCallback()
    {
        if (PlayerStatic != null)
        {
            PlayerStatic.Refresh();
        }

        CUIPrompt.RemovePromptCallback(_PromptCallback);
    }

    private void _TapjoyRefresh(int value)
    {
        if (PlayerStatic != null)
        {
            PlayerStatic.Refresh();
        }
    }

    /// <summary>
    /// Awake is called when the script instance is being loaded.
    /// </summary>
    void Awake()
    {
        // Awake does not go on until CommonData reports ReadyToUse, so the player lookup and
        // LoadData below run only after that.
        while (!CommonData.ReadyToUse)
        {
            // wait for data loader progress done
        }
        // MainPlayer
        m_PCObj = GameObject.Find("MainPlayer");
        // An existing MainPlayer object in the scene is reused; otherwise one is created, so m_PC
        // always has a host object.
        if (m_PCObj == null)
        {
            m_PCObj = new GameObject("MainPlayer");
        }
        m_PC = m_PCObj.GetComponent<CMainPlayer>();
        if (m_PC == null)
        {
            m_PC = m_PCObj.AddComponent<CMainPlayer>();
            // LoadData runs only when the component was added here. A CMainPlayer already present
            // on a found object keeps its current state.
            if (m_PC)
                m_PC.LoadData();
        }
    }

    /// <summary>
    /// OnDestroy is called when the object is destroyed.
    /// </summary>
    void OnDestroy()
    {
        m_PC = null;
        GameObject.Destroy(m_PCObj);
        m_PCObj = null;
        m_bShow = false;
        // The static flag is cleared here too, so bShow reads false once the page is gone.
        MRelease.ClearAllObjectPoint(this);

        TapjoyPlugin.getTapPointsSucceeded -= new Action<int>(_TapjoyRefresh);
    }

    public override void Show()
    {
        // Show restores the main-menu layout: the stats panel, main menu, character viewer and all
        // three backdrops are shown, and the play-mode, challenge, level and continue panels are
        // hidden. MainMenu becomes the active control. The page then asks for hired-helper counts
        // and Tapjoy points, and the callbacks of both refresh the stats panel.
        if (PlayerStatic)
        {
            PlayerStatic.Show();
        }

        if (MainMenu)
        {
            MainMenu.Show();
        }

        if (PlayModeMenu)
        {
            PlayModeMenu.Hide();
        }

        if (ChallengeModeManager)
        {
            ChallengeModeManager.Hide();
        }

        if (LevelMenuManager)
        {
            LevelMenuManager.Hide();
        }

        if (PCViewers)
        {
            PCViewers.Show();
        }

        if (ContinueGameWindow)
        {
            ContinueGameWindow.Hide();
        }

        if (Backdrops1)
        {
            Backdrops1.Show();
        }

        if (Backdrops2)
        {
            Backdrops2.Show();
        }

        if (Backdrops3)
        {
            Backdrops3.Show();
        }

        ActiveControl = MainMenu;

        m_bShow = true;

        CContactSystem.GetAndResetHiredCount( true, _PromptCallback );

        TapjoyPlugin.GetTapPoints();
    }

    // Exit this control
    public override void Hide()
    {
        // Hides every panel that Show touches. CameraButton and CameraLogo are left alone, because
        // only the two mode properties move them.
        if (PlayerStatic)
        {
            PlayerStatic.Hide();
        }

        if (MainMenu)
        {
            MainMenu.Hide();
        }

        if (PlayModeMenu)
        {
            PlayModeMenu.Hide();
        }

        if (ChallengeModeManager)
        {
            ChallengeModeManager.Hide();
        }

        if (LevelMenuManager)
        {
            LevelMenuManager.Hide();
        }

        if (PCViewers)
        {
            PCViewers.Hide();
        }

        if (ContinueGameWindow)
        {
            ContinueGameWindow.Hide();
        }

        if (Backdrops1)
        {
            Backdrops1.Hide();
        }

        if (Backdrops2)
        {
            Backdrops2.Hide();
        }

        if (Backdrops3)
        {
            Backdrops3.Hide();
        }

        ActiveControl = null;

        m_bShow = false;
    }

    // Show parent's control
    public override void ToParent()
    {
        // Going up from the main page loads the logo scene instead of showing a parent control.
        CommonData.LoadScene("LogoPage");
    }

    public void ShowPCViewer()
    {
        if (PCViewers)
        {
            PCViewers.Show();
        }
    }

    public void HidePCViewer()
    {
        if (PCViewers)
        {
            PCViewers.Hide();
        }
    }

    // Show ActiveControl's parent control
    public void CurrentToParent()
    {
        // The parent is read before ToParent runs and then becomes the active control. If it is
        // not an NGUIVisibleControlBase, the cast yields null and ActiveControl is cleared.
        if (ActiveControl)
        {
            NGUIControlBase ParentControl = ActiveControl.ParentControl;
            ActiveControl.ToParent();
            ActiveControl = ParentControl as NGUIVisibleControlBase;
        }
    }

    public EUIiOSMode UIiOSMode
    {
        get
        {
            return m_eUIiOSMode;
        }
        set
        {
            // Setting the mode repositions the backdrops, camera button and viewer at once through
            // AdjustingUI.
            m_eUIiOSMode = value;
            AdjustingUI();
        }
    }

    public bool LoginRewardMode
    {
        get
        {
            return m_bLoginRewardMode;
        }
        set
        {
            m_bLoginRewardMode = value;
            // True shows only the stats panel and the first two backdrops, hides the third
            // backdrop, the menus and the camera button, and clears ActiveControl and bShow. False
            // runs the full Show and brings the camera button back.
            if (m_bLoginRewardMode)
            {
                if (PlayerStatic)
                {
                    PlayerStatic.Show();
                }

                if (MainMenu)
                {
                    MainMenu.Hide();
                }

                if (PlayModeMenu)
                {
                    PlayModeMenu.Hide();
                }

                if (ChallengeModeManager)
                {
                    ChallengeModeManager.Hide();
                }

                if (LevelMenuManager)
                {
                    LevelMenuManager.Hide();
                }

                if (ContinueGameWindow)
                {
                    ContinueGameWindow.Hide();
                }

                if (Backdrops1)
                {
                    Backdrops1.Show();
                }

                if (Backdrops2)
                {
                    Backdrops2.Show();
                }

                if (Backdrops3)
                {
                    Backdrops3.Hide();
                }

                if (CameraButton)
                {
                    CameraButton.Hide();
                }

                ActiveControl = null;

                m_bShow = false;
            }
            else
            {
                Show();

                if (CameraButton)
                {
                    CameraButton.Show();
                }
            }
        }
    }

    public bool CameraMode
    {
        get 
        { 
            return m_bCameraMode; 
        }
        set
        {
            // In camera mode
            if (value)
            {
                if (PlayerStatic)
                {
                    PlayerStatic.Hide();
                }

                if (MainMenu)
                {
                    MainMenu.Hide();
                }

                if (PlayModeMenu)
                {
                    PlayModeMenu.Hide();
                }

                if (ChallengeModeManager)
                {
                    ChallengeModeManager.Hide();
                }

                if (LevelMenuManager)
                {
                    LevelMenuManager.Hide();
                }

                if (ContinueGameWindow)
                {
                    ContinueGameWindow.Hide();
                }

                if (Backdrops1)
                {
                    Backdrops1.Hide();
                }

                if (Backdrops2)
                {
                    Backdrops2.Hide();
                }

                if (Backdrops3)
                {
                    Backdrops3.Hide();
                }

                ActiveControl = null;

                m_bShow = false;

                // The viewer switches into its own camera mode only after every panel and backdrop
                // has been hidden.
                if (PCViewers)
                {
                    PCViewers.CameraMode = true;
                }

                if (CameraButton)
                {
                    CameraButton.Hide();
                }

                if (CameraLogo)
                {
                    CameraLogo.Show();
                    // A zero-length tween snaps the logo to NGUIControlUitility.EmptyColor, then a
                    // 0.5 second tween takes it to white. Every entry into camera mode therefore
                    // restarts the fade from the same colour.
                    TweenColor.Begin(CameraLogo.gameObject, 0f, NGUIControlUitility.EmptyColor);
                    TweenColor.Begin(CameraLogo.gameObject, 0.5f, Color.white);
                }
            }
            // Out camera mode
            else
            {
                if (m_bCameraMode)
                {
                    Show();
                }

                if (PCViewers)
                {
                    PCViewers.CameraMode = false;
                }

                if (CameraButton)
                {
                    CameraButton.Show();
                }

                if (CameraLogo)
                {
                    CameraLogo.Hide();
                }
            }

            m_bCameraMode = value;
        }
    }

    private void AdjustingUI()
    {
        // Sets show positions for the chosen device mode. For example, Backdrops3 goes to y -300
        // on iPhone and y -355 on iPad, and Backdrops1 and Backdrops2 get a -40 offset only on
        // iPhone.
        if (Backdrops1)
        {
            if (m_eUIiOSMode == EUIiOSMode.iPhone)
            {
                Backdrops1.m_ShowPosition = new Vector3(-40.0f, 0f, 0f);
            }
            else
            {
                Backdrops1.m_ShowPosition = Vector3.zero;
            }
        }

        if (Backdrops2)
        {
            if (m_eUIiOSMode == EUIiOSMode.iPhone)
            {
                Backdrops2.m_ShowPosition = new Vector3(0f, -40f, 0f);
            }
            else
            {
                Backdrops2.m_ShowPosition = Vector3.zero;
            }
        }

        if (Backdrops3)
        {
            if (m_eUIiOSMode == EUIiOSMode.iPhone)
            {
                Backdrops3.m_ShowPosition = new Vector3(0f, -300f, 0f);
            }
            else
            {
                Backdrops3.m_ShowPosition = new Vector3(0f, -355f, 0f);
            }
        }

        if (CameraButton)
        {
            if (m_eUIiOSMode == EUIiOSMode.iPhone)
            {
                // The camera button shows at x -400 on iPhone and x -440 on iPad, and hides at x
                // -1024 in both modes, each on its own row.
                CameraButton.HidePosition = new Vector3(-1024f, -150f, 0f);
                CameraButton.ShowPosition = new Vector3(-400f, -150f, 0f);
            }
            else
            {
                CameraButton.HidePosition = new Vector3(-1024f, -235f, 0f);
                CameraButton.ShowPosition = new Vector3(-440f, -235f, 0f);
            }

            // Only the camera button is moved right away, to the hidden position for the new mode;
            // the other panels only get new target values here.
            CameraButton.transform.localPosition = CameraButton.HidePosition;
        }

        if (PCViewers)
        {
            if (m_eUIiOSMode == EUIiOSMode.iPhone)
            {
                // The viewer's show height differs by device (60 on iPhone, 70 on iPad); its x and
                // z stay 100 and 200.
                PCViewers.ShowPosition = new Vector3(100f, 60f, 200f);
            }
            else
            {
                PCViewers.ShowPosition = new Vector3(100f, 70f, 200f);
            }
        }
    }

    /// <summary>
    /// undefined is the reset value. With it, StartGame only clears the friend and stranger keys
    /// and the continue flag, and loads no scene.
    /// </summary>
    public enum EGameModeID
    {
        undefined = -1,
        NormalMode = 0,
        ChallengeMode = 1,
    }
    
    /// <summary>
    /// The level and challenge menus write these before StartGame. -1 marks a value as unset, and
    /// Default puts all of them back to these starting values.
    /// </summary>
    public EGameModeID m_GameModeID = EGameModeID.undefined;
    public int m_ChallengeDifficulty = -1;
    public int m_GameLevel = -1;
    public int m_GameChapterID = -1;
    public int m_GameMapID = -1;
    
    // to decide to which scene to load when user chooses to "start game"
    public EGameModeID GameModeID
    {
        get
        {
            return m_GameModeID;
        }
        set
        {
            m_GameModeID = value;
        }
    }

    // to decide to which scene to load when user chooses to "start game"
    public int ChallengeDifficulty
    {
        get
        {
            return m_ChallengeDifficulty;
        }
        set
        {
            m_ChallengeDifficulty = value;
        }
    }
    
    // to decide to which scene to load when user chooses to "start game"
    public int GameLevel
    {
        get
        {
            return m_GameLevel;
        }
        set
        {
            m_GameLevel = value;
        }
    }
    // to decide to which scene to load when user chooses to "start game"
    public int GameChapterID
    {
        get
        {
            return m_GameChapterID;
        }
        set
        {
            m_GameChapterID = value;
        }
    }
    // to decide to which scene to load when user chooses to "start game"
    public int GameMapID
    {
        get
        {
            return m_GameMapID;
        }
        set
        {
            m_GameMapID = value;
        }
    }

    // to decide to which scene to load when user chooses to "start game"
    public void StartGame()
    {
        // Only the first call gets through. It removes the friend and stranger keys and saves,
        // then writes the new selection with continue set to 0.
        if (bStartGameMessageBlock == true)
            return;
        bStartGameMessageBlock = true;
        MPlayerPrefab.DeleteKey("Friend_ID");
        MPlayerPrefab.DeleteKey("Stranger_ID");
        MPlayerPrefab.Save();
        MPlayerPrefab.SetInt("Selected_Continue", 0);
        // Normal mode stores the chapter 1-based and the wave as map * 10 + 1. For example,
        // chapter 2 and map 3 give Selected_Onslaught 3 and Selected_Wave 31.
        if (m_GameModeID == EGameModeID.NormalMode)
        {
            //Int : Level
            MPlayerPrefab.SetInt( "Selected_Level", m_GameLevel );
            //Int : Onslaught
            MPlayerPrefab.SetInt("Selected_Onslaught", m_GameChapterID + 1);
            //Int : Wave
            int iStage = m_GameMapID * 10 + 1;
            MPlayerPrefab.SetInt("Selected_Wave", iStage );

            //String : NextLoadingPage
            if( CAccount.isLoggedIn )
            {
                // A logged-in player goes through the help page first, with the fighting scene
                // kept under NextFightingScene. Otherwise the fighting scene itself is the next
                // loading page.
                MPlayerPrefab.SetString( "NextLoadingPage", "HelpPage" );
                //String : NextFightingScene
                MPlayerPrefab.SetString("NextFightingScene", CommonData.FightingScene(m_GameLevel, iStage));
            }
            else
                MPlayerPrefab.SetString( "NextLoadingPage", CommonData.FightingScene( m_GameLevel, iStage ) );

            // The suggestion check uses the 1-based chapter as its difficulty and the stored
            // NextLoadingPage as its scene. The result decides between SuggestPage and
            // LoadingPage.
            if( SuggestPlayerEquip( m_GameChapterID + 1, CommonData.FightingIndex( m_GameLevel, iStage ), MPlayerPrefab.GetString( "NextLoadingPage" ) ) )
                CommonData.LoadScene("SuggestPage");
            else
                CommonData.LoadScene("LoadingPage");
        }
        else if (m_GameModeID == EGameModeID.ChallengeMode)
        {
            //Int : Level
            MPlayerPrefab.SetInt( "Selected_Level", 10001 );
            //Int : Difficulty
            MPlayerPrefab.SetInt( "Selected_Difficulty", m_ChallengeDifficulty + 1 );
            // The gold bonus is looked up with the same 1-based difficulty, so
            // m_ChallengeDifficulty must be set before this branch runs. At -1 it reads entry 0.
            MPlayerPrefab.SetFloat("Arena_Bonus", CommonData.ArenaRewardTable.m_mapEntry[m_ChallengeDifficulty + 1].m_fGoldPercentage);

            //String : NextLoadingPage
            MPlayerPrefab.SetString( "NextLoadingPage", "Fighting_07" );

            // Challenge mode passes a fixed stage of 7 to the suggestion lookup, along with the
            // 1-based difficulty.
            if (SuggestPlayerEquip(m_ChallengeDifficulty + 1, 7, MPlayerPrefab.GetString("NextLoadingPage")))
                CommonData.LoadScene("SuggestPage");
            else
                CommonData.LoadScene("LoadingPage");
        }
    }

    /// <summary>
    /// Returns true only if the table has a non-zero suggestion for this difficulty and stage, a
    /// player component exists, the player lacks the item, and either the death marker was set or a
    /// roll of about 35% passes. The death marker is removed on every call that finds it.
    /// </summary>
    public bool SuggestPlayerEquip(int iDifficult, int iStage, string sFightingScene)
    {
        //记录玩家上次死亡
        bool bPlayerDeadBefore = false;
        if( MPlayerPrefab.HasKey( "Player_Dead_Before" ) )
        {
            MPlayerPrefab.DeleteKey( "Player_Dead_Before" );
            bPlayerDeadBefore = true;
        }

        //机率死亡
        if( UnityEngine.Random.value * 100 <= 35 )
            bPlayerDeadBefore = true;

        // Zero means there is no suggestion, and the method returns before SuggestItem is written.
        // For any non-zero item, SuggestItem is written even when the result ends up false.
        int iSuggestItemID = CommonData.m_pSuggestTable.GetSuggestItem(iDifficult, iStage);

        //沒推薦物品
        if (iSuggestItemID == 0)
            return false;

        //設定建議物品編號
        MPlayerPrefab.SetInt("SuggestItem", iSuggestItemID );

        if( m_PC == null )
            return false;

        if( m_PC.HaveItem( iSuggestItemID ) )
            return false;

        return bPlayerDeadBefore;
    }

    // Default value recover function after that return from fighting
    public void Default()
    {
        // Only the selection fields are reset. The device mode, the mode flags and the StartGame
        // guard keep their values.
        m_GameModeID = EGameModeID.undefined;
        m_GameLevel = -1;
        m_ChallengeDifficulty = -1;
        m_GameChapterID = -1;
        m_GameMapID = -1;
    }
}
