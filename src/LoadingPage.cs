/*
 * Shows a loading screen between scenes using IMGUI. Awake clears the sound and font caches and
 * sizes the background, logo and spinner rects. Start reads the next scene name from
 * MPlayerPrefab, begins an asset unload and a garbage collection, and picks a loading tip. Update
 * advances the spinner and logo frames on separate timers, sets a load time a few seconds after
 * the unload finishes, fades the sound a second earlier, and loads the next scene once. OnGUI
 * draws it all each frame.
 */
using System;
using UnityEngine;

public class LoadingPage : MonoBehaviour
{
	public GUISkin m_Skin;
	private GUIStyle m_Style;
	public Texture[] m_vLoadingAnime;
	private Rect m_rLoadingAnime;
	private int m_iCurrentTexture;
	public Texture[] m_tLogo;
	public Rect m_rLogoRect;
	private int m_iCurLogo;
	public int m_iTestLoadingTip;
	private int m_iLoadingTipIndex;
	private Rect m_rLoadingTipRect;
	private Texture m_tLoadingTipBackground;
	private Rect m_rLoadingTipBackgroundRect;
	/// <summary>
	/// Timers count down by deltaTime. The spinner changes frame every 0.42 s and the logo every
	/// 0.02 s, with the first change after 0.0666 s.
	/// </summary>
	private float m_fAnimeTimer = 0.0666f;
	private float m_fAnimeSpeed = 0.42f;
	private float m_fLogoTimer = 0.0666f;
	private float m_fLogoSpeed = 0.02f;
	private string[] m_vTexName = new string[]
	{
		"001",
		"002"
	};
	private float fTimePass;
	private Texture m_tBackTex;
	private Rect m_rBack;
	private string sNextPage = string.Empty;
	private AsyncOperation m_pRelease;
	/// <summary>
	/// The 10 s load time applies if the unload has not finished by then; once it finishes, Update
	/// replaces it.
	/// </summary>
	private float m_fLoadTime = 10f;
	private float m_fGCTime = 10f;
	private bool m_bFadeOutSE;
	private bool m_bLoadingScene;

	private void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}

	private void Awake()
	{
		PlaySFX.Clear();
		PlaySound.Clear();
		CUICommon.ClearFonts();

		int texIndex = (int)(UnityEngine.Random.value * this.m_vTexName.Length);
		texIndex = Mathf.Clamp(texIndex, 0, this.m_vTexName.Length);
		string curLanguage = MutiLanguage.GetCurLanguage();
		this.m_tBackTex = (UnityEngine.Resources.Load("ScenePageData/LoadingPage/k2_11_p1", typeof(Texture)) as Texture);
		this.m_rBack.width = this.m_tBackTex.width;
		this.m_rBack.height = this.m_tBackTex.height;
		// The spinner is drawn at 1.2 times its texture size in the bottom-right of a 1024 by 768
		// layout, 7 units from the right edge and 28 from the bottom, then mapped through
		// NearScreen.
		this.m_rLoadingAnime.x = 1024f - this.m_vLoadingAnime[0].width*1.2f - 7f;
		this.m_rLoadingAnime.y = 768f - this.m_vLoadingAnime[0].height*1.2f - 28f;
		this.m_rLoadingAnime.width = this.m_vLoadingAnime[0].width*1.2f;
		this.m_rLoadingAnime.height = this.m_vLoadingAnime[0].height*1.2f;
		this.m_rLoadingAnime = CUICommon.NearScreen(this.m_rLoadingAnime);
		this.m_rLogoRect.width = this.m_tLogo[0].width;
		this.m_rLogoRect.height = this.m_tLogo[0].height;
		this.m_rLogoRect = CUICommon.NearScreen(this.m_rLogoRect);
	}

	private void Start()
	{
		UnityEngine.Debug.Log("Loading Start...");

		SEPlayerManager.Play("surface_horse_01", 1f, true, UnityEngine.GameObject.Find("Camera").transform.position);

		this.sNextPage = MPlayerPrefab.GetString("NextLoadingPage", string.Empty);
		this.m_pRelease = UnityEngine.Resources.UnloadUnusedAssets();
		System.GC.Collect(0);

		ITapjoyAD.DisplayAD(ITapjoyAD.EAlign.LEFT_BOTTM);

		CUICommon.AutoReplaceAllFontsAndTextures(this, "ScenePageData/LoadingPage/ENG/");

		while (!CommonData.ReadyToUse) ;

		// Reached only after CommonData.ReadyToUse is true, since the loop above spins on the main
		// thread until then.
		this.m_Style = this.m_Skin.GetStyle("LoadingTip");
		this.m_rLoadingTipRect.x = 30f;
		this.m_rLoadingTipRect.y = CUICommon.height - 230f;
		if (CUICommon.Is960x640) this.m_rLoadingTipRect.y -= 80f;
		this.m_rLoadingTipRect.width = CUICommon.width - 60f;
		this.m_rLoadingTipRect.height = 100f;

		// A nonzero test index forces that tip and also keeps Update from ever loading the scene.
		// Otherwise the index is drawn from 1 to the entry count, so tip keys are expected to run
		// from 1 to N.
		if (m_iTestLoadingTip != 0)
			m_iLoadingTipIndex = m_iTestLoadingTip;
		else
			m_iLoadingTipIndex = UnityEngine.Random.Range(1, CommonData.m_pLoadingTipTable.m_mapEntry.Count + 1);

		int margin = 10;
		string tip = CommonData.m_pLoadingTipTable.m_mapEntry[m_iLoadingTipIndex].m_sTip;
		// The backdrop is the tip's one-line width plus 30 and its wrapped height plus 10, centred
		// horizontally on the tip rect and raised by 5.
		this.m_rLoadingTipBackgroundRect.width = this.m_Style.CalcSize(new GUIContent(tip)).x + 30f;
		this.m_rLoadingTipBackgroundRect.height = this.m_Style.CalcHeight(new GUIContent(tip), this.m_rLoadingTipRect.width) + margin;
		this.m_rLoadingTipBackgroundRect.x = this.m_rLoadingTipRect.x + (this.m_rLoadingTipRect.width - this.m_rLoadingTipBackgroundRect.width) * 0.5f;
		this.m_rLoadingTipBackgroundRect.y = this.m_rLoadingTipRect.y - margin * 0.5f;

		m_tLoadingTipBackground = Resources.Load("Common/alpha_50") as Texture;
	}

	private void Update()
	{
		Time.timeScale = 1f;

		m_fAnimeTimer -= Time.deltaTime;
		if (m_fAnimeTimer <= 0f)
		{
			m_fAnimeTimer = m_fAnimeSpeed;
			if (++m_iCurrentTexture == m_vLoadingAnime.Length)
				m_iCurrentTexture = 0;
		}

		m_fLogoTimer -= Time.deltaTime;
		if (m_fLogoTimer <= 0f)
		{
			m_fLogoTimer = m_fLogoSpeed;
			if (++m_iCurLogo == m_tLogo.Length)
				m_iCurLogo = 0;
		}

		if (m_bLoadingScene)
			return;

		fTimePass += Time.deltaTime;

		// After the unload completes, the load happens 3 s later, or 4 s later for ShopPage,
		// NGUIMain or any name containing "Fighting" (5 s in the Lite build).
		if (m_pRelease != null && m_pRelease.isDone)
		{
			m_pRelease = null;
			System.GC.Collect(0);
			m_fGCTime = fTimePass;
			m_fLoadTime = fTimePass + 3f;

			if (sNextPage == "ShopPage" || sNextPage == "NGUIMain" || sNextPage.IndexOf("Fighting") != -1)
			{
				m_fLoadTime = fTimePass + 4f;
				if (CommonData.Lite)
					m_fLoadTime = fTimePass + 5f;
			}
		}

		if (UnityEngine.Input.GetKeyUp(KeyCode.F12))
			sNextPage = "Test";

		if (fTimePass > m_fLoadTime && m_iTestLoadingTip == 0)
		{
			// An empty name falls back to NGUIMain. The stored keys are deleted, and
			// m_bLoadingScene stops this branch from running again.
			if (sNextPage.Length == 0)
				sNextPage = "NGUIMain";
			MPlayerPrefab.DeleteKey("NextLoadingPage");
			MPlayerPrefab.DeleteKey("NextLoadingBKTexture");

			m_bLoadingScene = true;
			CommonData.LoadScene(sNextPage);
		}
		else if (!m_bFadeOutSE && fTimePass > m_fLoadTime - 1f)
		{
			// The fade starts only once, one second before the load time.
			m_bFadeOutSE = true;
			SEPlayerManager.FadeOut();
		}

	}

	private void OnGUI()
	{
		if (m_Skin)
			GUI.skin = m_Skin;

		GUI.matrix = CUICommon.GUIMatrix;

		GUI.DrawTexture(this.m_rBack, this.m_tBackTex);
		GUI.DrawTexture(this.m_rLogoRect, this.m_tLogo[m_iCurLogo]);
		GUI.DrawTexture(m_rLoadingAnime, m_vLoadingAnime[m_iCurrentTexture]);
		GUI.DrawTexture(this.m_rLoadingTipBackgroundRect, m_tLoadingTipBackground);

		// The tip text is drawn only when its index is a key in the table, but the backdrop is
		// drawn regardless.
		if(CommonData.m_pLoadingTipTable.m_mapEntry.ContainsKey(m_iLoadingTipIndex))
			CUICommon.DrawLabel(this.m_rLoadingTipRect, CommonData.m_pLoadingTipTable.m_mapEntry[m_iLoadingTipIndex].m_sTip, this.m_Style);
	}
}
