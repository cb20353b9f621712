/*
 * Draws an immediate-mode HUD through Unity's OnGUI, with a back button, the player's level and
 * three currency counts. Positions are set relative to m_HUDPos: Awake adds it once to the Rect
 * fields, while the Vector2 offsets get it added again at each draw. SetPlayer supplies the player
 * and caches its level text; without a player, only the board and the back button are drawn.
 * Turning m_bIsAutoDrawUI off leaves GUIDraw for another script to call.
 */
using UnityEngine;

public class MPlayerHUD : MonoBehaviour
{
    public CMainPlayer      m_PC;

    public GUISkin          guiSkin;
    public int              guiDepth;

    public Texture          m_tBoardTexture;
    public Vector2          m_HUDPos = new Vector2(610.0f, 400.0f);

    private string          m_sLv;
    public Rect             m_rLv = new Rect(382.0f, 122.0f, 10.0f, 0.0f);
    
    public Texture          m_tLVText;
    public Rect             m_rLVText = new Rect(316.0f, 103.0f, 39.0f,25.0f);

    public Texture          m_tLVBackground;
    public Rect             m_rLVBackground = new Rect(348.0f,95.0f,78.0f,77.0f);

    public Texture          m_tDiamond;
    public Texture          m_tFriend;
    public Texture          m_tSilver;

    public Vector2          m_SilverPos = new Vector2(150.0f, -18.0f);
    public Vector2          m_FriendPos = new Vector2(150.0f, 17.0f);
    public Vector2          m_DiamondPos = new Vector2(150.0f, 52.0f);

    private Rect            m_rDiamondNum;
    private Rect            m_rFriendNum;
    private Rect            m_rSilverNum;

    public Texture          m_tMoneyBackground;
    public Vector2[]        m_vMoneyBackground = new Vector2[] {new Vector2(148.0f, -15.0f), new Vector2(148.0f, 20.0f), new Vector2(148.0f, 56.0f) };

    public Texture          m_tBtnBackground;
    public Vector2          m_vBtnBackground = new Vector2(298.0f, -23.0f);

    public string           BackScene;
    public Rect             m_rBackBtn = new Rect(299.0f, -23.0f, 122.0f,122.0f);

    public bool             m_bStopExit = false;

    public bool             m_bIsAutoDrawUI = true;

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

    void Awake()
    {
        // The rects are shifted only here, so changing m_HUDPos later moves the textures but not
        // these rects; with defaults the back button lands at x 299+610=909, y -23+400=377.
        m_rBackBtn.x += m_HUDPos.x;
        m_rBackBtn.y += m_HUDPos.y;

        m_rLVBackground.x += m_HUDPos.x;
        m_rLVBackground.y += m_HUDPos.y;

        m_rLVText.x += m_HUDPos.x;
        m_rLVText.y += m_HUDPos.y;

        m_rLv.x += m_HUDPos.x;
        m_rLv.y += m_HUDPos.y;
    }

    void Start()
    {

    }

    public void SetPlayer(CMainPlayer pc)
    {
        m_PC = pc;
        // The level text is cached, so a later level change shows only after SetPlayer is called
        // again.
        m_sLv = m_PC.LV.ToString();
    }

    void Update()
    { 
        
    }

    public void GUIDraw()
    {
        GUI.depth = guiDepth;
        if (guiSkin)
        {
            GUI.skin = guiSkin;
        }
        // Every coordinate drawn below is taken in the space set by CUICommon.GUIMatrix, not in
        // raw screen pixels.
        GUI.matrix = CUICommon.GUIMatrix;

        CUICommon.DrawTexture(m_tBoardTexture, m_HUDPos);

        CUICommon.DrawTexture(m_tBtnBackground, m_vBtnBackground + m_HUDPos);

        //home button

            if( GUI.Button(m_rBackBtn, string.Empty, "BackBtn") )
            {
                // On a press, achievements are saved and the sound plays first; m_bStopExit blocks
                // only the scene change that follows.
                if( m_PC != null && m_PC.m_AchievementCheck != null )
                {
                    m_PC.m_AchievementCheck.SaveAchievementPercent();
                }

                PlaySound.PlayUIReturnSound();
                if (!m_bStopExit)
                {
                    // The target scene is handed over under NextLoadingPage, and LoadingPage is
                    // loaded in between.
                    MPlayerPrefab.SetString("NextLoadingPage", BackScene);
                    CommonData.LoadScene("LoadingPage");
                }
            }

        if (m_PC != null)
        {
            //lv
            GUI.DrawTexture(m_rLVBackground, m_tLVBackground);
            GUI.DrawTexture(m_rLVText, m_tLVText);
            CUICommon.DrawLabel(m_rLv, m_sLv, "LvText");  

            for (int i = 0; i != m_vMoneyBackground.Length; ++i)
            {
                CUICommon.DrawTexture(m_tMoneyBackground, m_vMoneyBackground[i] + m_HUDPos);
            }

            CUICommon.DrawTexture(m_tDiamond, m_DiamondPos + m_HUDPos);
            CUICommon.DrawTexture(m_tFriend, m_FriendPos + m_HUDPos);
            CUICommon.DrawTexture(m_tSilver, m_SilverPos + m_HUDPos);

            // Each number label sits 40 right and 7 below its icon; the diamond icon at (150,52)
            // plus (610,400) puts its label at (800,459).
            m_rDiamondNum.x = m_DiamondPos.x + m_HUDPos.x + 40.0f;
            m_rDiamondNum.y = m_DiamondPos.y + m_HUDPos.y + 7.0f;

            m_rFriendNum.x = m_FriendPos.x + m_HUDPos.x + 40.0f;
            m_rFriendNum.y = m_FriendPos.y + m_HUDPos.y + 7.0f;

            m_rSilverNum.x = m_SilverPos.x + m_HUDPos.x + 40.0f;
            m_rSilverNum.y = m_SilverPos.y + m_HUDPos.y + 7.0f;

            // The diamond slot shows Money; N0 adds group separators and drops decimals, so 12345
            // shows as "12,345" under a comma culture.
            CUICommon.DrawLabel(m_rDiamondNum, m_PC.Money.ToString("N0"), "MoneyText");
            CUICommon.DrawLabel(m_rFriendNum, m_PC.FriendPoint.ToString("N0"), "MoneyText");
            CUICommon.DrawLabel(m_rSilverNum, m_PC.Silver.ToString("N0"), "MoneyText");
        }
    }

    void OnGUI()
    {
        if (m_bIsAutoDrawUI)
        {
            GUIDraw();
        }
    }
}
