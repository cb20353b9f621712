/*
 * Lets the player pick one of up to five difficulty levels for an arena and pay silver to enter
 * it. Awake fills the reward, cost and level-limit arrays from the Arena_Reward and
 * Arena_Condition tables and lays out one icon rect per difficulty. The icons form a strip that
 * can be tapped, dragged or swiped, or stepped through with arrow buttons. Update and LateUpdate
 * track the touch and set the swipe flags, Update drags the strip or eases the selected icon back
 * to x = 0, and OnGUI draws the strip, reward and cost and starts the arena from the entry button.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ArenaShowcase : MonoBehaviour {
    public GUISkin m_Skin;
    public static CArenaRewardTable m_tbArenaRewardTable = new CArenaRewardTable();
    public static CArenaConditionTable m_tbArenaConditionTable = new CArenaConditionTable();
    Rect m_rTypeWindowPos;
    private float m_fSwipeInterval = 0.2f;					// Swipe判定，触摸时间单位：秒
    private float m_fSwipeDistMin = 2.0f;					// Swipe判定，触摸距离单位：像素
    private float m_fSwipeDistMax = 300.0f;					// Swipe判定，触摸距离单位：像素

    /// <summary>
    /// Nonzero while a touch that began inside the difficulty window is held; Update then drags the
    /// strip instead of easing it back.
    /// </summary>
    private int m_iDragWindow;
    /// <summary>
    /// Latest touch point, paired with m_OrgTouchedPos where the touch began, both with y measured
    /// from the top of the screen.
    /// </summary>
    private Vector2 m_TouchedPos;
    private Vector2 m_OrgTouchedPos;
    private float m_fBeganTouchedTime;
    private bool m_bSwiping;
    private bool m_bTouched;
    private bool m_bSwiped;
    /// <summary>
    /// Set when a button has already changed the difficulty, so the matching touch end skips the
    /// swipe and snap logic.
    /// </summary>
    private bool m_bGoto;
    private List<Rect> m_vTypeBtnPos = new List<Rect>();

    private Rect m_rDifficultyRect;
    public int m_iDifficultyPageSpan = 0;			// 难度选择Icon之间的间隔
    public int m_iDifficultyIconWidth = 128;			// 难度选择Icon的宽
    public int m_iDifficultyIconHeight = 74;			// 难度选择Icon的高
    public Texture[] m_aDifficultyIcons;		// 难度选择Icon图片
    public Texture[] m_aSelectedDifficultyIcons;		// 选中的难度选择Icon图片
    private int m_iCurDifficulty = 1;
    private string[] m_aString = new string[] { "Easy", "Normal", "Hard", "Hell", "Crazy" };

    /// <summary>
    /// Defaults per difficulty, with index 0 for Easy; Awake overwrites them when the table text
    /// parses.
    /// </summary>
    private float[] m_aGoldReward = new float[] { 100, 120, 150, 175, 200 };
    private int[] m_aSilverCost = new int[] { 1000, 1500, 2000, 2800, 3600 };
    private int[] m_aLevelLimit = new int[] { 25, 25, 25, 25, 25 };

    private Rect m_rButtonRect = new Rect(105, 590, 291, 60);
    private Rect m_rRewardRect = new Rect(193, 418, 256, 49);
    private Rect m_rCostRect = new Rect(193, 514, 256, 49);
    private Rect m_rRewardLabelRect = new Rect(105, 363, 291, 49);
    private Rect m_rCostLabelRect = new Rect(105, 466, 291, 49);

    public Texture m_tForeground;
    public Texture m_tStela;
    public Texture m_tRewardLabel;
    public Texture m_tCostLabel;
    public Texture m_tRewardValue;
    public Texture m_tCostValue;
    public Texture[] m_aButtonTextures;

    public int m_iMaxDifficulty = 5;

    public Vector2 m_vDifficultyWndPos = new Vector2(54, 248);
    public int m_iArena = 1;
    public Vector2 m_vStelaPos = new Vector2(17, 318);

    Rect m_rArrowRectLeft = new Rect(30, 274, 30, 30);
    Rect m_rArrowRectRight = new Rect(437, 274, 30, 30);

    public Vector2 m_vRewardLabelPos = new Vector2(93, 363);
    public Vector2 m_vCostLabelPos = new Vector2(97, 466);
    public Vector2 m_vRewardValuePos = new Vector2(141, 417);
    public Vector2 m_vCostValuePos = new Vector2(141, 513);

    private CMainPlayer m_pPC;
    /// <summary>
    /// Fetched lazily from the ArenaPage on this GameObject, which creates the player in its Awake.
    /// </summary>
    private CMainPlayer PC {
        get {
            if (m_pPC == null) {
                m_pPC = gameObject.GetComponent<ArenaPage>().m_PC;
            }
            return m_pPC;
        }
    }

    void OnDestroy() {
        MRelease.ClearAllObjectPoint(this);
    }

    void Awake() {
        while (!CommonData.ReadyToUse) {
        }

        // Both tables are indexed by arena and then by difficulty 1 to 5, hence i + 1; after a
        // failed parse the default arrays stay in use.
        if (m_tbArenaRewardTable.ParseText(((TextAsset)Resources.Load("Arena_Reward")).text))
        {
            for (int i = 0; i < 5; i++)
            {
                m_aGoldReward[i] = m_tbArenaRewardTable.m_mapArenaReward[m_iArena][i + 1].m_fGoldPercentage;
            }
        }
        else
        {
            UnityEngine.Debug.Log("Load Arena_Reward.txt Fail");
        }
        if (m_tbArenaConditionTable.ParseText(((TextAsset)Resources.Load("Arena_Condition")).text))
        {
            for (int i = 0; i < 5; i++)
            {
                m_aSilverCost[i] = m_tbArenaConditionTable.m_mapArenaCondition[m_iArena][i + 1].m_iSilver;
            }
            for (int i = 0; i < 5; i++)
            {
                m_aLevelLimit[i] = m_tbArenaConditionTable.m_mapArenaCondition[m_iArena][i + 1].m_iLevel;
            }
        }
        else
        {
            UnityEngine.Debug.Log("Load Arena_Condition.txt Fail");
        }
        int x = 0;
        int y = 0;
        // The window is three icons wide, so 128-wide icons give a width of 384.
        int width = m_iDifficultyIconWidth * 3;
        int height = m_iDifficultyIconHeight ;
        m_rTypeWindowPos = new Rect(m_vDifficultyWndPos.x + x, m_vDifficultyWndPos.y + y, width, height);

        // Each difficulty rect sits one icon plus the span further right: with width 128 and span
        // 0, x runs 0, 128, 256, 384, 512. The rect at x = 0 is the one drawn in the middle slot
        // of the window.
        width = m_iDifficultyIconWidth + m_iDifficultyPageSpan;
        height = m_iDifficultyIconHeight;
        for (int i = 0; i < m_iMaxDifficulty; i++) {
            m_vTypeBtnPos.Add(new Rect(i * width, 0, width, height));
        }
        m_rDifficultyRect = new Rect(0, 0, m_iDifficultyIconWidth, m_iDifficultyIconHeight);
    }

    // Use this for initialization
    void Start()
    {
        string sLocalizationFolderPath = "ScenePageData/ArenaPage_01/ENG/";
        CUICommon.AutoReplaceAllFontsAndTextures( this, sLocalizationFolderPath );
        CUICommon.Scale(GameObject.Find("k10_p07").guiTexture);
        CUICommon.Scale(GameObject.Find("k10_p08").guiTexture);
        CUICommon.Scale(GameObject.Find("_BG").guiTexture);
        CUICommon.Scale(GameObject.Find("_Stela").guiTexture);
    }


    void Update()
    {
        if (MGameInput.IsTouchBegan())
        {
            m_bTouched = true;
            m_fBeganTouchedTime = Time.time;

            Vector2 pos = MGameInput.Position;
            m_TouchedPos.x = m_OrgTouchedPos.x = pos.x;
            // Subtracting from Screen.height flips y so the point is measured from the top, the
            // same way as the GUI rects.
            m_TouchedPos.y = m_OrgTouchedPos.y = Screen.height - MGameInput.Position.y;
            _OnTouchBegan();
        }
        else if (MGameInput.IsTouchEnd())
        {
            // m_bSwiping was set by LateUpdate in earlier frames. It is copied here before being
            // cleared so _OnTouchEnd can tell a swipe from a slow drag, and LateUpdate clears
            // m_bSwiped again at the end of this frame.
            m_bSwiped = m_bSwiping;

            m_bTouched = false;
            m_bSwiping = false;
            _OnTouchEnd();
        }

        // While a drag is held the strip follows the finger; otherwise it eases back until the
        // selected rect sits at x = 0.
        if (m_iDragWindow > 0) {
            _DragShowcase();
        }
        else {
            _ReturnPositionOnHorizontal();
        }
    }

    void LateUpdate() {
        if (m_bTouched) {
            m_TouchedPos.x = MGameInput.Position.x;
            m_TouchedPos.y = Screen.height - MGameInput.Position.y;

            // A swipe is a touch younger than 0.2 seconds that has moved between 2 and 300 pixels:
            // 50 pixels in 0.1 seconds counts, but the same move in 0.3 seconds does not.
            float fTouchedDuraiton = Time.time - m_fBeganTouchedTime;
            float fTouchedDist = Vector2.Distance(m_TouchedPos, m_OrgTouchedPos);

            m_bSwiping = (fTouchedDuraiton < m_fSwipeInterval &&
                        fTouchedDist > m_fSwipeDistMin &&
                        fTouchedDist < m_fSwipeDistMax);
        }
        m_bSwiped = false;
    }

    void OnGUI()
    {
        if (m_Skin)
        {
            GUI.skin = m_Skin;
        }

        GUI.depth = 0;
        GUI.matrix = CUICommon.GUIMatrix;

        // The rect that GUI.Window returns is stored back, so the window keeps any position change
        // across frames.
        m_rTypeWindowPos = GUI.Window(1000, m_rTypeWindowPos, DoTypeWindow, string.Empty);

        GUI.matrix = CUICommon.GUIMatrix;

        CUICommon.DrawLabel(m_rRewardLabelRect, CommonData.UIContent(11006), "StageTitle");
        CUICommon.DrawLabel(m_rCostLabelRect, CommonData.UIContent(11007), "StageTitle");
        CUICommon.DrawTexture(m_tRewardValue, m_vRewardValuePos);
        CUICommon.DrawTexture(m_tCostValue, m_vCostValuePos);

        // Difficulty is 1-based and the arrays are 0-based, so difficulty 3 shows reward X 150%
        // and cost 2000 with the default arrays.
        int level = m_iCurDifficulty - 1;
		GUI.Label(m_rRewardRect, " X " + m_aGoldReward[level] + "%");
		GUI.Label(m_rCostRect, " " + m_aSilverCost[level] + "");

        if (GUI.Button(m_rButtonRect, string.Empty, "EntryBtn")) {
            // The level limit is checked before silver, so a player below the limit is not
            // charged; ExpendSilver's false result leads to the 100001 message.
            if (PC.LV < m_aLevelLimit[level])
            {
                CUISystemMsg.Popup(100002);
            }
            else if (!PC.ExpendSilver(m_aSilverCost[level]))
            {
                CUISystemMsg.Popup(100001);
            }
            else
            {
				PC.SaveData();
                // Arena, difficulty and bonus reach the next scene through MPlayerPrefab, with the
                // level id at 10000 plus the arena, e.g. 10001 for arena 1.
                MPlayerPrefab.SetInt("Selected_Level", m_iArena+10000);
                MPlayerPrefab.SetInt("Selected_Difficulty",  m_iCurDifficulty);
                MPlayerPrefab.SetFloat("Arena_Bonus", m_aGoldReward[level]);
                MPlayerPrefab.SetString("NextLoadingPage", "ZenFighting");
                CommonData.LoadScene( "LoadingPage" );
            }
		}

        // GUI.Button is called before the range test, so an arrow is still drawn at the ends of
        // the range, where a click changes nothing. Each pass overwrites m_bGoto with whether an
        // arrow changed the difficulty.
        if (m_bGoto = (GUI.Button(m_rArrowRectLeft, string.Empty) && m_iCurDifficulty > 1)) {
            m_iCurDifficulty--;
        }
		else if (m_bGoto = (GUI.Button(m_rArrowRectRight, string.Empty) && m_iCurDifficulty < m_iMaxDifficulty)) {
            m_iCurDifficulty++;
        }

        CUICommon.DrawTexture(m_tForeground);
    }

    void DoTypeWindow(int windowID) {
        for (int i = 0; i < m_iMaxDifficulty; i++) {
            Rect buttonPos = m_vTypeBtnPos[i];
            // Each rect is shifted one icon width right, so the rect at x = 0 lands in the middle
            // slot of the three-icon window and its neighbours fill the sides.
            buttonPos.x += m_iDifficultyIconWidth;

            GUI.BeginGroup(buttonPos);

            Texture defaultTexture = m_aDifficultyIcons[i];
            if ((i + 1) == m_iCurDifficulty) {
                defaultTexture = m_aSelectedDifficultyIcons[i];
            }

            // Without a texture, a button labelled with the difficulty name is drawn in the icon's
            // place.
            if (defaultTexture) {
                GUI.DrawTexture(m_rDifficultyRect, defaultTexture);
            }
            else
            {
                GUI.Button(m_rDifficultyRect, m_aString[i]);
            }

            // A transparent button over the icon selects it only when the touch has not moved, so
            // a drag that ends on an icon does not select that icon.
            if (GUI.Button(m_rDifficultyRect, string.Empty) && !IsDragged()) {
                    m_iCurDifficulty = i+1;
                    m_bGoto = true;
            }

            GUI.EndGroup();
        }
    }

    void _OnTouchBegan() {
        // The window rect is passed through CUICommon.Scale before it is hit-tested against the
        // touch point.
        if (CUICommon.Scale(m_rTypeWindowPos).Contains(m_TouchedPos)) {
            m_iDragWindow = 1;
        }
    }

    void _OnTouchEnd() {
        // A button already changed the difficulty during this touch, so the flag is consumed and
        // no swipe or snap follows.
        if (m_bGoto) {
            m_bGoto = false;
        }
        else if (m_iDragWindow != 0) {
            if (m_bSwiped) {
                _OnSwiped();
            }
            else {
                _ComputeCurDifficulty();
            }
        }

        m_iDragWindow = 0;
    }

    /// <summary>
    /// Only a mostly horizontal swipe counts. Moving left selects the next difficulty and moving
    /// right the previous one, within 1 to m_iMaxDifficulty; e.g. moveX -40 and moveY 10 at
    /// difficulty 2 give 3.
    /// </summary>
    void _OnSwiped() {
        float moveX = m_TouchedPos.x - m_OrgTouchedPos.x;
        float moveY = m_TouchedPos.y - m_OrgTouchedPos.y;

        if (Mathf.Abs(moveX) > Mathf.Abs(moveY)) {
            if (moveX < 0 && m_iCurDifficulty < m_iMaxDifficulty) {
                m_iCurDifficulty++;
            }
            else if (moveX > 0 && m_iCurDifficulty > 1) {
                m_iCurDifficulty--;
            }
        }
    }

    void _DragShowcase() {
        // m_TouchedPos was last updated in LateUpdate of the previous frame, so moveX is the
        // finger's horizontal movement over one frame.
        float moveX = MGameInput.Position.x - m_TouchedPos.x;
        float moveY = Screen.height - MGameInput.Position.y - m_TouchedPos.y;

        if (Mathf.Abs(moveX) > Mathf.Abs(moveY)) {
            int lastBtnIdx = m_vTypeBtnPos.Count - 1;
            // NOTE 不能拖动到底，因为当 Index == 0 && Index == Last 时无法判断当前选中的是哪一个
            if (m_vTypeBtnPos[0].x + moveX > 0 || m_vTypeBtnPos[lastBtnIdx].x + moveX < 0) {
                moveX /= 4;
            }

            _MoveShowcaseX(moveX);
            _ComputeCurDifficulty();
        }
    }

    void _ComputeCurDifficulty() {
        // During a swipe the choice is left to _OnSwiped at touch end.
        if (m_bSwiping) {
            return;	
        }

        int iTypeIdx = m_iCurDifficulty - 1;
        // The selection moves one step once the selected rect has slid more than half an icon off
        // x = 0: with 128-wide rects, x below -64 picks the next difficulty and x above 64 the
        // previous one. It moves only one step per call, so a fast drag catches up over several
        // frames.
        float fHalfWidth = m_vTypeBtnPos[iTypeIdx].width/2;
        if (m_vTypeBtnPos[iTypeIdx].x < -fHalfWidth && m_iCurDifficulty < m_iMaxDifficulty) {
            m_iCurDifficulty++;
        }
        else if (m_vTypeBtnPos[iTypeIdx].x > fHalfWidth && m_iCurDifficulty > 1) {
            m_iCurDifficulty--;
        }
    }

    void _ReturnPositionOnHorizontal() {	
        if (m_bSwiping) {
            return;	
        }

        int iTypeIdx = m_iCurDifficulty - 1;
        if (m_vTypeBtnPos[iTypeIdx].x != 0) {
            // The step is capped in either direction: at deltaTime 0.02 a rect at x = -100 moves
            // 16 to the right this frame, while one at x = 10 moves the whole 10.
            float fMoveDist = Time.deltaTime * 800; // NOTE 800 为回正的速度
            float fMoveRest = -m_vTypeBtnPos[iTypeIdx].x;

            if (fMoveRest > fMoveDist) {
                fMoveRest = fMoveDist;
            }
            else if (fMoveRest < -fMoveDist) {
                fMoveRest = -fMoveDist;
            }
            _MoveShowcaseX(fMoveRest);
        }
    }


    void _MoveShowcaseX(float x) {
        // All rects shift together and keep their spacing; Rect is a struct, so each one is
        // copied, moved and written back.
        for (int i = 0; i < m_vTypeBtnPos.Count; i++) {
            Rect pos = m_vTypeBtnPos[i];
            pos.x += x;
            m_vTypeBtnPos[i] = pos;
        }
    }

    /// <summary>
    /// Compares the latest touch point with the point where the touch began; any change counts as
    /// dragged.
    /// </summary>
    public bool IsDragged() {
        return m_TouchedPos.x != m_OrgTouchedPos.x || m_TouchedPos.y != m_OrgTouchedPos.y;
    }
}
