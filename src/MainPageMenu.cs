/*
 * Draws the main page's full-screen background on every GUI pass and, while shown, a row of four
 * buttons. Each button is sized from its skin style's normal background and placed at x 140, 320,
 * 500 and 680 on row `height`. The skin is taken from MainPage in Start, so MainPage must be on
 * this object. ShowMenu toggles only the buttons.
 */
using UnityEngine;

public class MainPageMenu : MonoBehaviour {
	public int 			height;
	public int 			speed 					= 380;
	public Texture		m_tBackground;
	public Texture		m_tBackgroundAlpha;

	private GUISkin 	guiSkin;
	private bool 		m_bShowMenu				= true;
	private CUIFadeInOut m_uiBackAlpha;

	private void OnDestroy() {
		MRelease.ClearAllObjectPoint(this);
	}

	// Use this for initialization
	void Start() {
		m_uiBackAlpha = gameObject.AddComponent<CUIFadeInOut>();
		m_uiBackAlpha.m_fnOnGUI = OnGUI_BackAlpha;
		m_uiBackAlpha.Hide();

		guiSkin = GetComponent<MainPage>().m_Skin;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void OnGUI() {
		GUI.skin = guiSkin;
		GUI.matrix = CUICommon.GUIMatrix;
		useGUILayout = false;
		
		// Drawn before the visibility check, so the background stays when MainPage hides the
		// buttons.
		GUI.DrawTexture(new Rect(0, 0, m_tBackground.width, m_tBackground.height), m_tBackground);

		if(!m_bShowMenu)
			return;

		Texture tmp = guiSkin.GetStyle("ShopBtn").normal.background;
		if(GUI.Button(new Rect(140, height, tmp.width, tmp.height), string.Empty, "ShopBtn")) {
			MPlayerPrefab.SetString("NextLoadingPage", "ShopPage");
			CommonData.LoadScene("LoadingPage");
		}
		tmp = guiSkin.GetStyle("EventBtn").normal.background;
		if(GUI.Button(new Rect(320, height, tmp.width, tmp.height), string.Empty, "EventBtn")) {
			// The event button reacts only when offline, by showing a message box.
			if(CWebCommon.IsConnectedToInternet == false) {
				ServerInterface.MessageBox(CommonData.UIContent(100013), CommonData.UIContent(100014));
			}
		}
		tmp = guiSkin.GetStyle("OptionBtn").normal.background;
		if(GUI.Button(new Rect(500, height, tmp.width, tmp.height), string.Empty, "OptionBtn")) {
			MPlayerPrefab.SetString("NextLoadingPage", "OptionPage");
			CommonData.LoadScene("LoadingPage");
		}
		tmp = guiSkin.GetStyle("MoreGamesBtn").normal.background;
		if(GUI.Button(new Rect(680, height, tmp.width, tmp.height), string.Empty, "MoreGamesBtn")) {
			// Opens an external store page.
			ServerInterface.OpenURL("http://itunes.apple.com/app/a+wordpuzzle-lite/id476515661");
		}
	}

	/// <summary>
	/// Each fade direction takes a random time clamped to 0.1–1 s, and the direction flips at each
	/// end so the overlay flickers.
	/// </summary>
	private void OnGUI_BackAlpha(float fFadeFactor) {
		GUI.skin = guiSkin;
		GUI.DrawTexture(new Rect(0, 0, m_tBackgroundAlpha.width, m_tBackgroundAlpha.height), m_tBackgroundAlpha);

		if(fFadeFactor <= 0) {
			m_uiBackAlpha.FadeIn(Mathf.Clamp(Random.value, 0.1f, 1));
		}
		else if(fFadeFactor >= 1) {
			m_uiBackAlpha.FadeOut(Mathf.Clamp(Random.value, 0.1f, 1));
		}
		// Restores full colour so later GUI drawing is not left tinted.
		GUI.color = Color.white;
	}
	
	public void ShowMenu(bool b) {
		m_bShowMenu = b;
	}
}
