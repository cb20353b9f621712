/*
 * Draws a board panel with back and home buttons and, while a player is attached, its Money,
 * FriendPoint and Silver counts beside their icons. Open attaches a player and shows the panel;
 * Close detaches it and hides it. Every position is an offset from m_HUDPos, which Awake converts
 * once with NearScreen. Button presses send the configured message names to the root object.
 */
using UnityEngine;

public class HUDPlayerInfo : MonoBehaviour
{
	public CMainPlayer m_PC = null;
	public GUISkin guiSkin;
	public Texture m_tBoardTexture;
	public Texture m_tDiamond;
	public Texture m_tFriend;
	public Texture m_tSilver;
	/// <summary>
	/// Anchor for the whole panel; the icon, background and button positions are offsets from it.
	/// </summary>
	public Vector2 m_HUDPos = new Vector2(567.0f, 91.0f);
	private Vector2 m_SilverPos = new Vector2(162.0f, -18.0f);
	private Vector2 m_FriendPos = new Vector2(162.0f, 17.0f);
	private Vector2 m_DiamondPos = new Vector2(162.0f, 52.0f);
	/// <summary>
	/// Only x and y are set, every frame in OnGUI, from the icon position plus 40 right and 7 down.
	/// </summary>
	private Rect m_rDiamondNum;
	private Rect m_rFriendNum;
	private Rect m_rSilverNum;
	
	public Texture m_tMoneyBackground;
	public Texture m_tBtnBackground;
	public string BackBtnEventFunction;
	public string HomeBtnEventFunction;
	private Vector2[] m_vMoneyBackground = new Vector2[]{new Vector2(160.0f, -15.0f), new Vector2(160.0f, 20.0f), new Vector2(160.0f, 56.0f)};
	private Vector2[] m_vBtnBackground = new Vector2[]{new Vector2(289.0f, -78.0f), new Vector2(289.0f, 45.0f)};
	private Rect m_rBackBtn = new Rect(293.0f, -73.0f, 117.0f, 117.0f);
	private Rect m_rHomeBtn = new Rect(293.0f, 48.0f, 117.0f, 117.0f);
	
	private bool bVisible = false;
	
	/// <summary>
	/// Folds the converted anchor into the button rects in place, so it must run only once; the
	/// back button's x of 293 becomes 293 plus the anchor's x.
	/// </summary>
	void Awake()
	{
		Rect rFix = new Rect(m_HUDPos.x, m_HUDPos.y, 0, 0);
		rFix = CUICommon.NearScreen(rFix);
		m_HUDPos.x = rFix.x;
		m_HUDPos.y = rFix.y;
		
		m_rBackBtn.x += m_HUDPos.x;
		m_rBackBtn.y += m_HUDPos.y;
		m_rHomeBtn.x += m_HUDPos.x;
		m_rHomeBtn.y += m_HUDPos.y;
	}
	
	// Use this for initialization
	void Start ()
	{

	}
	
	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnGUI()
	{
		if(!bVisible)
			return;
		GUI.depth = -2147483637;
		
		if (guiSkin)
			GUI.skin = guiSkin;
		GUI.matrix = CUICommon.GUIMatrix;
		
		CUICommon.DrawTexture(m_tBoardTexture, m_HUDPos);
		for(int i = 0; i < m_vBtnBackground.Length; ++i){
			CUICommon.DrawTexture(m_tBtnBackground, m_vBtnBackground[i] + m_HUDPos);
		}
        
        if (m_PC != null)
	    {
			for(int i = 0; i < m_vMoneyBackground.Length; ++i){
				CUICommon.DrawTexture(m_tMoneyBackground, m_vMoneyBackground[i] + m_HUDPos);
			}
			
			CUICommon.DrawTexture(m_tDiamond, m_DiamondPos + m_HUDPos);
			CUICommon.DrawTexture(m_tFriend, m_FriendPos + m_HUDPos);
			CUICommon.DrawTexture(m_tSilver, m_SilverPos + m_HUDPos);

			// With an anchor of (567, 91), the diamond label lands at x 162 + 567 + 40 = 769 and y
			// 52 + 91 + 7 = 150.
			m_rDiamondNum.x = m_DiamondPos.x + m_HUDPos.x + 40.0f;
			m_rDiamondNum.y = m_DiamondPos.y + m_HUDPos.y + 7.0f;
			m_rFriendNum.x = m_FriendPos.x + m_HUDPos.x + 40.0f;
			m_rFriendNum.y = m_FriendPos.y + m_HUDPos.y + 7.0f;
			m_rSilverNum.x = m_SilverPos.x + m_HUDPos.x + 40.0f;
			m_rSilverNum.y = m_SilverPos.y + m_HUDPos.y + 7.0f;
			// N0 adds group separators and drops decimals, giving 12345 as "12,345" in cultures
			// that group with commas.
			CUICommon.DrawLabel(m_rDiamondNum, m_PC.Money.ToString("N0"), "MoneyText");
			CUICommon.DrawLabel(m_rFriendNum, m_PC.FriendPoint.ToString("N0"), "MoneyText");
			CUICommon.DrawLabel(m_rSilverNum, m_PC.Silver.ToString("N0"), "MoneyText");
	    }
					
		// The buttons are drawn even without a player. DontRequireReceiver keeps SendMessage from
		// erroring when nothing on the root handles the name.
		if (GUI.Button(m_rBackBtn, string.Empty, "BackBtn")){
			transform.root.SendMessage(BackBtnEventFunction, SendMessageOptions.DontRequireReceiver);
		}
		if (GUI.Button(m_rHomeBtn, string.Empty, "HomeBtn")){
			transform.root.SendMessage(HomeBtnEventFunction, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// Shows the panel for pc; OnGUI draws nothing until this is called.
	/// </summary>
	public void Open(CMainPlayer pc)
	{
		m_PC = pc;
		bVisible = true;
	}
	
	/// <summary>
	/// Clearing the player hides the counts as well as the panel.
	/// </summary>
	public void Close()
	{
		m_PC = null;
		bVisible = false;
	}
}
