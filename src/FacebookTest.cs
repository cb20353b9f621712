/*
 * Shows an on-screen test panel for CFacebook: Login and Logout buttons, plus, once logged in,
 * buttons for user info, friends, feed, photo and screenshot posts. Each request's result text
 * goes into a box shown on the panel.
 */
using UnityEngine;

public class FacebookTest : MonoBehaviour
{
    public Texture2D m_photo;
    public string m_sAppID;
    public string m_sRedirectURI;


	GameObject m_objDaemon;
    string     m_sAccessToken;
    string     m_sMessage;
    string     m_sResult;

	/// <summary>
	/// The strings start empty so the text area and result label are never given null.
	/// </summary>
	public FacebookTest()
	{
        m_sAccessToken = string.Empty;
        m_sMessage = string.Empty;
        m_sResult = string.Empty;
	}

    void Awake()
    {
        _Init();
    }
    /// <summary>
    /// Sends the inspector's app ID and redirect URI to CFacebook. It runs again before each Login
    /// so edited values are applied.
    /// </summary>
    void _Init()
    {
        CDaemon<CFacebook>.Create();
        CFacebook.appID = m_sAppID;
        CFacebook.redirectURI = m_sRedirectURI;

        // Looks up the daemon object by the name "#Daemon"; the reference is kept but not used
        // elsewhere in this class.
        m_objDaemon = GameObject.Find("#Daemon");
    }

    void OnGUI()
    {
        GUIStyle oBoxStyleLeft = new GUIStyle(GUI.skin.box);
        oBoxStyleLeft.alignment = TextAnchor.UpperLeft;

        GUIStyle oBoxStyleLeftWrap = new GUIStyle(oBoxStyleLeft);
        oBoxStyleLeftWrap.wordWrap = true;

        // Fits the panel to narrow screens, e.g. a 480-pixel-wide screen gives a 460-pixel panel,
        // and caps it at 620 pixels.
        int width = (Screen.width < 640) ? Screen.width - 20 : 620;
	    GUILayout.BeginArea(new Rect(10, 10, width, Screen.height - 20));

        GUILayout.Label("[ FACEBOOK TEST ]");
        GUILayout.Space(10.0f);

        GUILayout.BeginHorizontal();
        if (CFacebook.isAuthed == false)
        {
            if (GUILayout.Button("Login", GUILayout.MaxWidth(150)))
            {
                _Init();
                CFacebook.Login();
            }
            GUILayout.Space(10.0f);
        }
        else
        {
            // Logout also clears the panel's own token, message and result text.
            if (GUILayout.Button("Logout", GUILayout.MaxWidth(150)))
            {
                CFacebook.Logout();
                m_sAccessToken = string.Empty;
                m_sMessage = string.Empty;
                m_sResult = string.Empty;
            }
            GUILayout.Space(10.0f);

            if(CFacebook.isAuthed)
            if (GUILayout.Button("De-authorize", GUILayout.MaxWidth(150)))
            {
                // This call blocks the frame until the DELETE request returns, and its result is
                // shown directly.
                m_sResult = CFacebook.DelPermissions();
            }
        }
        GUILayout.EndHorizontal();

        if (CFacebook.isAuthed)
        {
            string sUserInfo = string.Format(" [userID] {0}\n [userName] {1}", CFacebook.userID, CFacebook.userName);
            GUILayout.Label(sUserInfo, oBoxStyleLeft);
            GUILayout.Space(20.0f);

            GUILayout.Label("Message:");
            m_sMessage = GUILayout.TextArea(m_sMessage, GUILayout.MinHeight(100));
            if (GUILayout.Button("User Info", GUILayout.MaxWidth(150)))
            {
                // Each request writes its raw result text to the panel on completion, whether it
                // succeeded or failed.
                CFacebook.GetUserInfo((bool bOK, string result) =>
                {
                    m_sResult = result;
                });
            }
            if (GUILayout.Button("Friends", GUILayout.MaxWidth(150)))
            {
                CFacebook.Friends((bool bOK, string result) =>
                {
                    m_sResult = result;
                });
            }
            if (GUILayout.Button("Feed", GUILayout.MaxWidth(150)))
            {
                CFacebook.Feed(m_sMessage, (bool bOK, string result) =>
                {
                    m_sResult = result;
                });
            }
            if (GUILayout.Button("Post Photo", GUILayout.MaxWidth(150)))
            {
                CFacebook.PostPhoto(m_photo, m_sMessage, (bool bOK, string result) =>
                {
                    m_sResult = result;
                });
            }
            if (GUILayout.Button("Post Screenshot", GUILayout.MaxWidth(150)))
            {
                CFacebook.PostScreenshot(m_sMessage, (bool bOK, string result) =>
                {
                    m_sResult = result;
                });
            }
            GUILayout.Space(20.0f);

            GUILayout.Label("Result:");
            GUILayout.Label(m_sResult, oBoxStyleLeftWrap, GUILayout.MinHeight(100));
            // Clear only empties the shown result; it sends nothing to Facebook.
            if (GUILayout.Button("Clear", GUILayout.MaxWidth(150)))
            {
                m_sResult = string.Empty;
            }
        }
        GUILayout.EndArea();
    }
}
