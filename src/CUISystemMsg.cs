/*
 * Shows short system messages one at a time in a yellow, word-wrapped box near the screen's
 * middle, with optional icons. Static Popup calls create the hidden singleton on demand; a message
 * goes straight on screen when nothing is showing, otherwise it waits in a small ring of numbered
 * slots. OnGUI draws the current message each GUI pass and, once its three seconds of real time
 * run out, takes the next slot or hides the box. All state is static, so it is shared by every
 * caller.
 */
using UnityEngine;
using System.Collections.Generic;

public class CUISystemMsg : MonoBehaviour {
	private static CUISystemMsg m_Instance = null;
	private static GameObject	m_ObjAttached = null;
	private static int m_iGUIDepth = -2147483645;
	
	private static bool		m_bActive			= false;
	private static int		m_iMaxMsg			= 5;
	/// <summary>
	/// Ring of pending messages keyed by slot number 0 to m_iMaxMsg-1; m_iMsgIndex is the next slot
	/// to show.
	/// </summary>
	private static Dictionary<int, CSystemMsg>	m_mapMsg = new Dictionary<int, CSystemMsg>();
	private static int		m_iMsgIndex = 0;
	
	private static string	m_sMsg = null;
	private static string	m_sDefaultFont = "0_ENG";
	private static string	m_sDefaultFontColor = "#FFFF00";
	private static GUIStyle	m_GUIStyle = null;
	private static float	m_fExpiredActiveTime = 0f;
	private static float	m_fExpiredActiveTerm = 3f;
	
	private static Rect		m_rLayoutRect			= new Rect(128f,256f,768f,768f);
	private static Rect		m_rBackgroundRect		= new Rect(0f,0f,1024f,768f);
	private static Texture	m_tBackground			= null;
	private static float	m_fPadding				= 20f;
	
	private static Texture[] m_tTexture = null;
	private static Rect[] m_rRect = null;
	
	public static CUISystemMsg Instance {
        get {
            if(m_Instance == null) {
                if(m_ObjAttached == null) {
					m_ObjAttached = new GameObject("SystemMsgObj");
					
                }
                m_Instance = m_ObjAttached.AddComponent<CUISystemMsg>();
            }
            return m_Instance;
        }
    }
	
	void Awake() {
		m_Instance = this;
		m_ObjAttached = gameObject;
		if(null == m_GUIStyle) {
			m_GUIStyle = new GUIStyle();
			m_GUIStyle.wordWrap = true;
			m_GUIStyle.alignment = TextAnchor.UpperCenter;
			m_GUIStyle.normal.textColor = CUIHtml.ColorFromHtml(m_sDefaultFontColor);
		
			Font font = CUICommon.GetFont(m_sDefaultFont);
			CUICommon.ReplaceFont(ref font,MutiLanguage.GetCurLanguage(),"ENG");
			m_GUIStyle.font = font;
		}

		if(m_tBackground == null) {
			m_tBackground = (Texture)Resources.Load("Common/alpha_60",typeof(Texture));
		}
		// The background starts one padding above the text, so with the default rects its y is 256
		// - 20 = 236.
		m_rBackgroundRect.y = m_rLayoutRect.y - m_fPadding;
		//sync check
		while(!CommonData.ReadyToUse);
	}
	void OnDestroy() {
		m_tBackground = null;
		m_tTexture = null;
		m_mapMsg.Clear();
		MRelease.ClearAllObjectPoint(this);
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	void OnGUI () {
		if(!m_bActive)	return;
		GUI.depth = m_iGUIDepth;
		GUI.matrix = CUICommon.GUIMatrix;
		
		// Background height follows the wrapped text height plus padding on both sides; text 60
		// high gives 60 + 40 = 100.
		m_rBackgroundRect.height = m_GUIStyle.CalcHeight(new GUIContent(m_sMsg),m_rLayoutRect.width) + m_fPadding*2f;
		GUI.DrawTexture(m_rBackgroundRect,m_tBackground);
		GUI.Label(m_rLayoutRect,m_sMsg,m_GUIStyle);
		if(m_rRect!=null && m_tTexture!=null) {
			for(int i=0; i<Mathf.Min(m_rRect.Length,m_tTexture.Length);++i) {
				// Each icon sits just left of the centred text. With a screen width of 1024, text
				// 400 wide and an icon 32 wide, x = (1024 - 400) * 0.5 - 32 = 280.
				m_rRect[i].x = (CUICommon.width - m_GUIStyle.CalcSize(new GUIContent(m_sMsg)).x) * 0.5f - m_rRect[i].width;;
				if(CUICommon.Is960x640)
					m_rRect[i].x -= 20;
				m_rRect[i].y = m_rBackgroundRect.y + (m_rBackgroundRect.height-m_rRect[i].height)*0.5f;
				GUI.DrawTexture(m_rRect[i],m_tTexture[i]);
			}
		}
		
		// Uses real time, so the three-second display holds even when Time.timeScale is zero.
		if(Time.realtimeSinceStartup > m_fExpiredActiveTime) {
			if(m_mapMsg.ContainsKey(m_iMsgIndex)) {
				m_sMsg = m_mapMsg[m_iMsgIndex].m_sMsg;
				m_rRect = m_mapMsg[m_iMsgIndex].m_rRect;
				m_tTexture = m_mapMsg[m_iMsgIndex].m_tTexture;
				m_fExpiredActiveTime = Time.realtimeSinceStartup + m_fExpiredActiveTerm;
				m_mapMsg.Remove(m_iMsgIndex);
				m_iMsgIndex++;
				// Slot numbers wrap, so with five slots the index goes 3, 4, 0.
				if(m_iMsgIndex>=m_iMaxMsg)	m_iMsgIndex = 0;
				m_bActive = true;
			}
			else {
				m_sMsg = string.Empty;
				m_bActive = false;
			}
		}
		
	}
	
	void _Popup(int iUIContentID)
	{
		_Popup(CommonData.UIContent(iUIContentID),null,null);
	}
	void _Popup(string sMsg, Rect[] r, Texture[] t)	
	{
		// With nothing on screen the message is shown at once and its three seconds start now,
		// skipping the queue.
		if(!m_bActive) {
			m_sMsg = sMsg;
			m_rRect = r;
			m_tTexture = t;
			m_fExpiredActiveTime = Time.realtimeSinceStartup + m_fExpiredActiveTerm;
		}
		else {
			int index = m_iMsgIndex;
			// Walks the ring from the slot to be shown next and takes the first free one; when all
			// five are full it comes back to the start and the message is not stored.
			do {
				if(!m_mapMsg.ContainsKey(index)) {
					CSystemMsg csm = new CSystemMsg();
					csm.m_sMsg = sMsg;
					csm.m_rRect = r;
					csm.m_tTexture = t;
					m_mapMsg.Add(index,csm);
					break;
				}
				else {
					index++;
					if(index>=m_iMaxMsg) index = 0;
				}
			} while(index != m_iMsgIndex);
		}
		m_bActive = true;
	}
	public static void Popup(int iUIContentID)	{
		Instance._Popup(iUIContentID);
	}
	public static void Popup(string sMsg)	{
		Instance._Popup(sMsg,null,null);
	}
	
	public static void Popup(string sMsg, Rect[] r, Texture[] t)	{
		Instance._Popup(sMsg,r,t);
	}
}
