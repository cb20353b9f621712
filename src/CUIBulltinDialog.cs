/*
 * Shows one full-screen bulletin picture through a static state machine that moves Hide → Delay →
 * FadeIn → Display → FadeOut → Hide. PopUp creates the component on demand through Instance,
 * stores the picture and callback, and enters Delay. Update then switches states on real-time
 * checks, loads the skin and textures when the delay ends, and unloads unused assets after the
 * fade-out. OnGUI draws the background, picture and close button tinted by the current fade alpha.
 * All state is static, so every instance shares one dialog.
 */
using UnityEngine;

public class CUIBulltinDialog : MonoBehaviour
{
    private static CUIBulltinDialog m_Instance = null;

    /// <summary>
    /// Builds the host GameObject and component lazily on first access, so callers never need to
    /// place the dialog in a scene.
    /// </summary>
    public static CUIBulltinDialog Instance
    {
        get
        {
            if (m_Instance == null)
            {
                if (m_ObjAttached == null)
                {
                    m_ObjAttached = new GameObject("BulltinDialogObj");
                }

                m_Instance = m_ObjAttached.AddComponent<CUIBulltinDialog>();

            }

            return m_Instance;
        }
    }

    void Awake()
	{
	}
	
	// Use this for initialization
	void Start() 
	{
        // Seeds the last real-time stamp so the first fade step in Update measures from here, not
        // from application startup.
        m_fLastRealTime = Time.realtimeSinceStartup;
    }
	
    void OnDestroy()
    {
        m_Skin = null;
        m_tBackground = null;
        m_tBackButtonBackground = null;
        // These fields are static, so destroying the component also drops the assets for any later
        // popup until Initalize reloads them.
        MRelease.ClearAllObjectPoint(this);
    }

    static private GameObject m_ObjAttached = null;

    private enum State
    {
        Hide,
        Delay,
        FadeIn,
        Display,
        FadeOut
    }

    static private State m_State = State.Hide;
    static private GUISkin m_Skin = null;
    /// <summary>
    /// Unity draws lower GUI.depth values on top, and this value is close to int.MinValue, so the
    /// dialog covers GUI drawn at higher depths.
    /// </summary>
    static private int m_iGUIDepth = -2147483642;

    static private Rect m_rPic = new Rect(170.0f, 155.0f, 685.0f, 455.0f);
    static private Texture m_tPic = null;
    static private System.Action<bool> m_fnCallback = null;

    // display
    static private float m_fDefaultDelayTerm = 0.0f;
    /// <summary>
    /// With a zero delay, Delay ends on the first Update where real time has passed the activation
    /// time set by _PopUp.
    /// </summary>
    static private float m_fDelayTerm = m_fDefaultDelayTerm;
    static private float m_fActiveTime = 0.0f;
    static private float m_fExpiredActiveTerm = 2.0f;
    static private float m_fExpiredActiveTime = 0.0f;

    // fading
    static private float m_fFadeTerm = 1.0f;
    /// <summary>
    /// Starts equal to the fade length so no fade runs until _Close or the end of Delay resets it
    /// to 0.
    /// </summary>
    static private float m_fFadeTimer = m_fFadeTerm;
    static private float m_fLastRealTime = 0.0f;
    /// <summary>
    /// Only the alpha changes; OnGUI assigns this to GUI.color to fade everything it draws.
    /// </summary>
    static private Color m_FadeColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    // others
    static private Rect m_rMaskRect = new Rect(0.0f, 0.0f, 1024.0f, 768.0f);
    static private Rect m_vBackgroundPos = new Rect(0.0f, 0.0f, 1024.0f, 768.0f);
    static private Texture m_tBackground = null;
    static private Texture m_tBackButtonBackground = null;
    static private Rect m_rBackButton = new Rect(822.0f, 122.0f, 74.0f, 74.0f);

    private void Initalize() 
    {
        m_Skin = Resources.Load("Common/DialogSkin", typeof(GUISkin)) as GUISkin;
        m_tBackground = Resources.Load("Common/K2_14_01_p1", typeof(Texture)) as Texture;
        if (m_tBackground != null)
        {
			// Centres the background in the 1024x768 layout; for example, an 800x600 texture gives
			// x = 112 and y = 84.
			m_vBackgroundPos.x = (1024-m_tBackground.width) * 0.5f;
			m_vBackgroundPos.y = (768-m_tBackground.height) * 0.5f;
            m_vBackgroundPos.width = m_tBackground.width;
            m_vBackgroundPos.height = m_tBackground.height;
        }

        m_tBackButtonBackground = Resources.Load("Common/k2_03_p21_2", typeof(Texture)) as Texture;
        m_fLastRealTime = Time.realtimeSinceStartup;
    }

    private void Uninitalize() 
    {
		Resources.UnloadUnusedAssets();      
		
    }

    void Update()
    {
        switch (m_State)
        {
            case State.Hide:
                break;

            case State.Delay:
                if (Time.realtimeSinceStartup > m_fActiveTime)
                {
                    m_State = State.FadeIn;
                    m_fFadeTimer = 0.0f;
                    // Assets are loaded only when the fade-in begins, not in _PopUp.
                    Initalize();
                }
                break;

            case State.FadeIn:
                if (m_fFadeTimer >= m_fFadeTerm)
                {
                    m_State = State.Display;
                }
                break;

            case State.Display:
                break;

            case State.FadeOut:
                if (m_fFadeTimer >= m_fFadeTerm)
                {
                    m_State = State.Hide;
                    Uninitalize();
                }
                break;
        }

        // The state checks above run before this step, so Display or Hide is entered on the frame
        // after the timer reaches the fade length. The timer grows by the real-time gap between
        // frames, so the fade ignores Time.timeScale, and it is clamped. For example, a timer of
        // 0.9 plus a gap of 0.2 becomes 1.0.
        if (m_fFadeTimer < m_fFadeTerm)
        {
            m_fFadeTimer += Time.realtimeSinceStartup - m_fLastRealTime;
            if (m_fFadeTimer >= m_fFadeTerm)
            {
                m_fFadeTimer = m_fFadeTerm;
            }
            
            m_FadeColor.a = _FadeFactor();
        }

        m_fLastRealTime = Time.realtimeSinceStartup;
    }

    private float _FadeFactor()
    {
        // Gives full opacity outside a fade. Otherwise it returns the elapsed fraction: a timer of
        // 0.25 with a length of 1.0 gives alpha 0.25 in FadeIn and 0.75 in FadeOut.
        if ((m_State != State.FadeIn && m_State != State.FadeOut) ||
            m_fFadeTerm == 0.0f)
        {
            return 1.0f;
        }

        float fCurve = m_fFadeTimer / m_fFadeTerm;
        return (m_State == State.FadeIn) ? fCurve : 1.0f - fCurve;
    }

    private bool _IsActive()
    {
        return (m_State == State.Display);
    }

    void OnGUI()
    {
        // Nothing is drawn while hidden or waiting, so the assets that Initalize loads are only
        // used from FadeIn onward.
        if (m_State == State.Hide || m_State == State.Delay) return;

        if (m_Skin)
        {
            GUI.skin = m_Skin;
        }
        GUI.matrix = CUICommon.GUIMatrix;

        GUI.color = m_FadeColor;
        GUI.depth = m_iGUIDepth;

        GUI.DrawTexture(m_vBackgroundPos, m_tBackground);

        if (m_tPic != null)
        {            
            GUI.DrawTexture(m_rPic, m_tPic);

            // An invisible button over the picture reports a picture click through the callback
            // with true.
            if (GUI.Button(m_rPic, "", GUIStyle.none))
            {
                if (m_fnCallback != null)
                    m_fnCallback(true);
            }
        }

        GUI.DrawTexture(new Rect(798, 98, 122, 122), m_tBackButtonBackground);

        if (GUI.Button(m_rBackButton, "", "CloseButton"))
        {
            // Clicks on the close button during a fade are ignored; the dialog can only close once
            // fully shown.
            if (_IsActive())
            {
                _Close();
            }
        }		
		
        // Drawn last, this style-less button spans the whole layout. The earlier buttons get their
        // clicks first, and clicks anywhere else are taken by it.
        GUI.Button(m_rMaskRect, "", GUIStyle.none);
    }

    private void _Close()
    {
        m_State = State.FadeOut;
        // Resetting the timer restarts the fade, which Update runs toward Hide.
        m_fFadeTimer = 0.0f;
    }

    private bool _PopUp(Texture tex, System.Action<bool> fn)
    {
        m_tPic = tex;
        m_fnCallback = fn;
        // Calling PopUp again while the dialog is shown restarts it from Delay with the new
        // picture and callback.
        m_fActiveTime = Time.realtimeSinceStartup + m_fDelayTerm;
        m_fExpiredActiveTime = m_fActiveTime + m_fExpiredActiveTerm;
        m_State = State.Delay;
        return true;
    }

    public static bool PopUp(Texture tex, System.Action<bool> fn)
    {
        return Instance._PopUp(tex, fn);
    }
}
