/*
 * Runs the level-select screen. It reads unlock progress from saved player prefs, draws the title,
 * the intro text, the arrow buttons and the row indicators, and hosts two linked scroll menus:
 * onslaught icons and a grid of stage icons. Awake finds the two CUIScrollMenu components by name
 * and hooks their move and draw callbacks. Start restores progress and scrolls both menus to the
 * latest unlocked onslaught. Column changes go to both menus, and drags are rescaled between their
 * grid widths. Clicking an unlocked stage saves the selection and loads the loading scene.
 */
using UnityEngine;

public class LevelPage : MonoBehaviour
{
    public GUISkin m_Skin;

    public int m_iGUIDepth = 0;

    public Rect m_vLevelNamePos = new Rect(36f, 105f, 400f, 35f); //placement of level title in level_select, plus size

    public Rect m_vLevelIntroPos = new Rect(60f, 150f, 400f, 100f); //placement and size of intro text

    public int m_iLevel = 1; // set which texture to get from texture2D array Level Names

    public GameObject Prefab_Player;
    public GameObject Prefab_Driver;
    public GameObject Prefab_Knight;
    public CMainPlayer m_PC;

    private MPlayerViewer m_pViewer;
    private MPlayerViewer m_pSFXViewer;

    private Rect m_rLevelNameRect;

    public Texture[] m_aLevelNameTextures; //level title textures - Onslaught 1, Onslaught 2, etc

    private Rect m_vBackButtonPos = new Rect(860f, 45f, 100f, 50f);

    public Texture m_tForegroundTexture;

    public Texture m_tLockedOnslaughtIcon;
    public Texture m_tLockedStageIcon;

    public Texture[] m_aStageIcons;

    public Texture[] m_aOnslaughtIcons;
    public Texture[] m_aSelectedOnslaughtIcons;

    public Texture[] m_tIndicatorTextures;

    public Texture m_tChainsTexture;

    private Rect m_rArrowRectLeft = new Rect(30f, 274f, 30f, 30f);
    private Rect m_rArrowRectRight = new Rect(437f, 274f, 30f, 30f);
    private Rect m_rArrowRectUp = new Rect(237f, 360f, 30f, 30f);
    private Rect m_rArrowRectDown = new Rect(237f, 636f, 30f, 30f);

    private CUIScrollMenu m_uiOnslaughtMenu;
    private CUIScrollMenu m_uiStageMenu;

    /// <summary>
    /// Both are 1-based and keep 1 until Start reads the saved values.
    /// </summary>
    private int m_iOnslaughtUnlocked = 1;
    private int m_iWaveUnlocked = 1;

    /// <summary>
    /// Indexed [onslaught-1, wave-1]; an entry is true when the matching "Perfect_" pref key
    /// exists.
    /// </summary>
    private bool[,] m_aPerfetct;

    private string m_sIntro = string.Empty;

    /// <summary>
    /// Centres a 1024x768 layout on the screen, using the size at creation with integer division:
    /// on a 1280x800 screen the offset is (128, 16), and a smaller screen gives a negative offset.
    /// </summary>
    private Matrix4x4 m_GUIMatrix = Matrix4x4.TRS(
    new Vector3((Screen.width - 1024) / 2, (Screen.height - 768) / 2, 0), Quaternion.identity, Vector3.one);
    private Rect m_rForegroundRect = new Rect(0, 0, 1024f, 768f);

    private Vector2 m_vIndicatorTexturesPos = new Vector2(458f, 450f);
    public Vector2 m_vChainsTexturePos = new Vector2(112f, 84f);

    void Awake()
    {
        // Spins until CommonData reports ready, because the table lookups below read its data.
        while(!CommonData.ReadyToUse)	{	}

        // Both menus must be on this GameObject, named "Onslaught" and "Stage", or the callback
        // assignments below dereference null.
        foreach(CUIScrollMenu menu in GetComponents(typeof(CUIScrollMenu))) {
            if(menu.m_sName=="Onslaught") {
                m_uiOnslaughtMenu = menu;
            }
            else if(menu.m_sName=="Stage") {
                m_uiStageMenu = menu;
            }
        }

        m_uiOnslaughtMenu.m_fnOnMoved = OnOnslaughtMenuMoved;
        m_uiOnslaughtMenu.m_fnOnGUI = OnOnslaughtMenuGUI;

        m_uiStageMenu.m_fnOnMoved = OnStageMenuMoved;
        m_uiStageMenu.m_fnOnGUI = OnStageMenuGUI;
        m_uiOnslaughtMenu.useGUILayout = false;
        m_uiStageMenu.useGUILayout = false;

        GameObject obj = new GameObject("MainPlayer");
        m_PC = obj.AddComponent<CMainPlayer>();

        // m_iLevel is 1-based, so level 1 uses texture index 0.
        Texture texLevelName = m_aLevelNameTextures[m_iLevel-1];
        m_rLevelNameRect = new Rect(
        m_vLevelNamePos.x, m_vLevelNamePos.y,
        texLevelName.width, texLevelName.height);


        if (CommonData.m_pUIContentTable.m_mapEntry.ContainsKey(2000 + m_iLevel)) //intro text of a level is entry 2000 + level
        {
            m_sIntro = CommonData.m_pUIContentTable.m_mapEntry[2000 + m_iLevel].m_Text;
        }
    }

    // Use this for initialization
    void Start()
    {
        string sCurrLanguage = "ScenePageData/LevelPage_01/ENG/";
        CUICommon.AutoReplaceAllFontsAndTextures(this, sCurrLanguage);

        // Keys look like "Level_1_Onslaught"; with no saved value, only the first onslaught and
        // wave count as unlocked.
        m_iOnslaughtUnlocked = MPlayerPrefab.GetInt("Level_" + m_iLevel + "_Onslaught", 1);
        m_iWaveUnlocked      = MPlayerPrefab.GetInt("Level_" + m_iLevel + "_Wave", 1);

        m_aPerfetct = new bool[10,60];
        for (int iRow = 0; iRow < 10; ++iRow)
        {
            for (int iCol = 0; iCol < 60; ++iCol )
            {
                // For level 1, row 0 and column 4 the key is "Perfect_1_1_5".
                string sPrefKey = "Perfect_" + m_iLevel + "_" + (iRow+1) + "_" + (iCol + 1);
                m_aPerfetct[iRow, iCol] = MPlayerPrefab.HasKey(sPrefKey);
            }
        }

        // Moves both menus to the 0-based column of the highest unlocked onslaught.
        m_uiOnslaughtMenu.GotoCol(m_iOnslaughtUnlocked - 1, float.MaxValue);
        m_uiStageMenu.GotoCol(m_iOnslaughtUnlocked - 1, float.MaxValue);

        // Ten waves per row: with wave 25 unlocked, (25-1)/10 selects row 2.
        m_uiStageMenu.GotoRow((m_iWaveUnlocked - 1) / 10, float.MaxValue);


        m_PC.LoadData();
        // The equipped weapon is read after LoadData, so the SFX lookup below depends on this
        // order.
        m_PC.SwitchRobotMode();
        GameObject obj = GameObject.Find("PCViewerCamera");
        if (obj != null)
        {
            m_pViewer = obj.GetComponent<MPlayerViewer>();
            m_pViewer.SetPlayer(m_PC);
        }
        else
        {
            // Falls back to the non-pro viewer camera, which is given the player but not stored in
            // m_pViewer.
            obj = GameObject.Find("PCViewerCamera_nonpro");
            if(obj)
            {
                MPlayerViewer tvr = obj.GetComponent<MPlayerViewer>();
                tvr.SetPlayer(m_PC);
            }
        }

        GameObject objSFX = GameObject.Find("PCSFXViewerCamera");
        if (objSFX)
        {
            m_pSFXViewer = objSFX.GetComponent<MPlayerViewer>();
            // Uses the shop SFX of the item-table entry for the currently equipped weapon.
            m_pSFXViewer.SetSFXMaterial(CommonData.m_pItemTable.m_mapEntry[m_PC.GetEquipCurrentWeapon()].m_sShopSFX);
        }


        GameObject objHUD = GameObject.Find("PlayerHUD");
        if (objHUD != null)
        {
            MPlayerHUD pHUD = objHUD.GetComponent<MPlayerHUD>();
            pHUD.SetPlayer(m_PC);
        }
        else
        {
            Debug.Log("LevelPage: Have not PlayerHUD!!");
        }

        CUIPrompt.Popup((int)CommonData.PROMPT_ID.LEVEL_SELECT);


    }

    void Update()
    {
    }

    void OnGUI()
    {
        MProfile.Begin("LevelPage:OnGUI");
        // All rects below are in 1024x768 layout space, shifted by the centring offset.
        GUI.matrix = m_GUIMatrix;
        GUI.depth = m_iGUIDepth;

        if (m_Skin)
        {
            GUI.skin = m_Skin;
        }

        // The title is text-table entry 7002, drawn as a label, not the level-name texture.
        CUICommon.DrawLabel(m_vLevelNamePos, CommonData.m_pUIContentTable.m_mapEntry[7002].m_Text, "StageTitle");
        CUICommon.DrawLabel(m_vLevelIntroPos, m_sIntro);

        if (m_tForegroundTexture)
            GUI.DrawTexture(m_rForegroundRect, m_tForegroundTexture);

        // The else-if chain handles one arrow per event; left and right move both menus to the
        // same column so they stay aligned.
        if (GUI.Button(m_rArrowRectLeft, string.Empty))
        {
            int iCurrColIdx = m_uiOnslaughtMenu.iColIdx - 1;
            m_uiOnslaughtMenu.GotoCol(iCurrColIdx);
            m_uiStageMenu.GotoCol(iCurrColIdx);
        }
        else if (GUI.Button(m_rArrowRectRight, string.Empty))
        {
            int iCurrColIdx = m_uiOnslaughtMenu.iColIdx + 1;
            m_uiOnslaughtMenu.GotoCol(iCurrColIdx);
            m_uiStageMenu.GotoCol(iCurrColIdx);
        }
        else if (GUI.Button(m_rArrowRectUp, string.Empty))
        {
            m_uiStageMenu.GotoRow(m_uiStageMenu.iRowIdx - 1);
        }
        else if (GUI.Button(m_rArrowRectDown, string.Empty))
        {
            m_uiStageMenu.GotoRow(m_uiStageMenu.iRowIdx + 1);
        }

        
        // More than 10 rows show 10 indicators, and one row or none shows no indicator, so the
        // division below never sees a row count of zero.
        int iIndicatorCount = m_uiStageMenu.m_iRowCount;
        if (iIndicatorCount > 10) iIndicatorCount = 10;
        if (iIndicatorCount <= 1) iIndicatorCount = 0;

        for (int iIndicatorIdx = 0; iIndicatorIdx < iIndicatorCount; ++iIndicatorIdx)
        {
            Vector2 vIndicatorPos = m_vIndicatorTexturesPos;
            // Indicators stack downward, spaced by the height of the first indicator texture.
            vIndicatorPos.y += iIndicatorIdx * m_tIndicatorTextures[0].height;

            // Maps the current row onto the indicators: with 20 rows and row 7, 10*7/20 gives
            // indicator 3.
            int iIndicatorSelected = iIndicatorCount * m_uiStageMenu.iRowIdx / m_uiStageMenu.m_iRowCount;

            Texture texIndicator = (iIndicatorIdx==iIndicatorSelected)?m_tIndicatorTextures[1]:m_tIndicatorTextures[0];

            CUICommon.DrawTexture(texIndicator, vIndicatorPos);
        }

        MProfile.End("LevelPage:OnGUI");

    }

    private void OnOnslaughtMenuGUI(int iColIdx, int iRowIdx)
    {
        MProfile.Begin("LevelPage:OnOnslaughtMenuGUI");
        if (m_Skin)
        {
            GUI.skin = m_Skin;
        }

        // Only the cell at the menu's current position is fully opaque; the others are drawn at
        // half alpha.
        bool bIsMiddle = (iColIdx==m_uiOnslaughtMenu.iColIdx && iRowIdx==m_uiOnslaughtMenu.iRowIdx);
        // Column indexes are 0-based: with 3 onslaughts unlocked, columns 0, 1 and 2 are unlocked.
        bool bUnlocked = (iColIdx+1 <= m_iOnslaughtUnlocked);
        Color clrGUI = Color.white;
        clrGUI.a = bIsMiddle?1.0f:0.5f;
        GUI.color = clrGUI;

        Texture texIconSelected = bIsMiddle?
            m_aSelectedOnslaughtIcons[iColIdx]:m_aOnslaughtIcons[iColIdx];
        Rect rIconRect = CUICommon.DrawTexture(bUnlocked?texIconSelected:m_tLockedOnslaughtIcon);

        if (GUI.Button(rIconRect, string.Empty))
        {
            // A click that ends a drag does not jump the menus.
            if (!m_uiOnslaughtMenu.bDragged)
            {
                m_uiOnslaughtMenu.GotoCol(iColIdx);
                m_uiStageMenu.GotoCol(iColIdx);
            }
        }

        MProfile.End("LevelPage:OnOnslaughtMenuGUI");
    }

    private void OnStageMenuGUI(int iColIdx, int iRowIdx)
    {
        MProfile.Begin("LevelPage:OnStageMenuGUI");
        if (m_Skin)
        {
            GUI.skin = m_Skin;
        } 

        // draw stage icons
        float fOriginX = 35;
        float fOriginY = 25f;
        float fIntervalX = 10;

        // Column 0 gets no left chain and column 9 gets no chain after its last icon.
        bool bFirstCol = (iColIdx==0);
        bool bLastCol = (iColIdx==9);
        


        Rect rStageIconRect = new Rect(fOriginX, fOriginY, 0, 0);
        // Each onslaught cell shows 2 rows of 3 stages, each stage covering ten waves starting at
        // iLevelIdx.
        for(int iRow = 0; iRow < 2; iRow++) {

            if(!bFirstCol) {
            CUICommon.DrawTexture(m_tChainsTexture, -15, rStageIconRect.y);
            }

            for(int iCol = 0; iCol < 3; iCol++) {
                // 1~6

                int iStageIdx = 1 + iCol + 3*iRow;
                // 1~10, 11~20, ..., 51~60
                int iLevelIdx = (iStageIdx - 1) * 10 + 1;

                // Earlier onslaughts are fully open. In the current one, a stage opens once its
                // first wave is reached: with onslaught 2 and wave 25, stages starting at 1, 11
                // and 21 open there.
                bool bUnlocked = ((iColIdx+1<m_iOnslaughtUnlocked)
                    || ((iColIdx+1==m_iOnslaughtUnlocked)&&(iLevelIdx<=m_iWaveUnlocked)));

                if(!(bLastCol && iCol==2))
                    CUICommon.DrawTexture(m_tChainsTexture, rStageIconRect.x+ 105f, rStageIconRect.y);

                Texture texStageIcon = bUnlocked?m_aStageIcons[iStageIdx-1]:m_tLockedStageIcon;
                // The returned rect is sized to the drawn texture and serves both as the button
                // area and for the step to the next icon.
                rStageIconRect = CUICommon.DrawTexture(texStageIcon,rStageIconRect.x, rStageIconRect.y);
                

                // GUI.Button runs first, so locked icons still take the click but do nothing.
                if (GUI.Button(rStageIconRect, string.Empty, GUIStyle.none) && bUnlocked && !m_uiStageMenu.bDragged)
                {
                    MPlayerPrefab.SetInt("Selected_Level", m_iLevel);
                    MPlayerPrefab.SetInt("Selected_Onslaught", iColIdx + 1);
                    // The selected wave is the first wave of the stage, for example 31 for the
                    // fourth stage.
                    MPlayerPrefab.SetInt("Selected_Wave", iLevelIdx);

                    MPlayerPrefab.SetString("NextLoadingPage", "Fighting_01");
                    CommonData.LoadScene("LoadingPage");
                }

                // Steps right by the icon width plus a 10-unit gap.
                rStageIconRect.x += rStageIconRect.width + fIntervalX;
            }

            // Returns to the left edge and moves down by the height of the last icon drawn.
            rStageIconRect.x = fOriginX;
            rStageIconRect.y += rStageIconRect.height;
        }

        MProfile.End("LevelPage:OnStageMenuGUI");

    }

    private void OnOnslaughtMenuMoved(float fMoveX, float fMoveY)
    {
        // Rescales the drag to the stage grid: a 10-unit move with widths 500 and 100 becomes 50.
        m_uiStageMenu.UserMoveX(fMoveX * m_uiStageMenu.m_fGridWidth / m_uiOnslaughtMenu.m_fGridWidth);
    }

    private void OnStageMenuMoved(float fMoveX, float fMoveY)
    {
        // Snaps the onslaught menu to the stage menu's column at the stage menu's current speed,
        // then forwards the rescaled drag.
        m_uiOnslaughtMenu.GotoCol(m_uiStageMenu.iColIdx, m_uiStageMenu.velocity.magnitude);
        m_uiOnslaughtMenu.UserMoveX(fMoveX * m_uiOnslaughtMenu.m_fGridWidth / m_uiStageMenu.m_fGridWidth);
    }
}
