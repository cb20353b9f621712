/*
 * Runs the in-game NGUI HUD: Awake registers the single instance and caches the UIRoot, and
 * OnControlStart calls Init. Init sizes the UI root from the screen, loads the player through
 * _InitHUDData, then positions and starts each assigned sub-control. Static fields share the
 * player, main controller, player record and pause controller, and the controllers are looked up
 * lazily by scene object name. The shop is loaded from a Resources prefab on OpenShop and
 * destroyed on CloseShop, with the game paused while it is open. The other public methods pass
 * game events on to the sub-controls.
 */
using UnityEngine;
using System;
using GameInterfaces;

public class K2HUD_Main : NGUIControlBase, HUDControlInterface
{
	public Vector2 HUD_Combo_Offset = Vector2.zero;
	public Vector2 HUD_TL_Offset = Vector2.zero;
	public Vector2 HUD_TR_Offset = Vector2.zero;
	public Vector2 HUD_BR_Offset = Vector2.zero;
	public K2HUD_Comboer HUD_Comboer;
	public K2HUD_PlayerStats PlayerStats;
	public K2HUD_TR HUD_TR;
	public K2HUD_MainPad MainPad;
	public K2HUD_Shop HUD_Shop;

	private GameObject HUD_ShopObj;
	public UIPanel HUD_HPBar_Panel;
	public K2HUD_HPBar m_HPBarRef;

	public bool EnableShopOverlay = false;

	// Single Instance
	private static K2HUD_Main m_Inst = null;

	// Static Represent Variable
	private static CMainPlayer m_PC;
	private static MainController m_MainCtrl;
	private static MPlayerRecord m_PlayerRecord;

	/// <summary>
	/// Width of the centred band that _AddBlocker keeps content inside and places the side blockers
	/// around.
	/// </summary>
	private float mainBaseX = 960.0f;

	/// <summary>
	/// Virtual HUD resolution; Init overwrites it, and WorldToNGUIPoint scales by it.
	/// </summary>
	private Vector2 hudScaleSize = new Vector2(960.0f, 640.0f);

	UIRoot m_UIRoot;

	/// <summary>
	/// Left and right blocker objects made by _AddBlocker and destroyed in OnDestroy.
	/// </summary>
	private GameObject mlgo, mrgo;

	void Awake()
	{
		m_Inst = this;
		// Init and _AddBlocker use this, so the component must sit on the same object as a UIRoot.
		m_UIRoot = gameObject.GetComponent<UIRoot>();
	}

	void OnDestroy()
	{
		// After teardown, Instance and MainPlayer return null, and MainControl searches the scene
		// again on its next access.
		m_Inst = null;
		m_PC = null;
		m_MainCtrl = null;
		m_HPBarRef = null;
		Destroy(mlgo);
		Destroy(mrgo);
		MRelease.ClearAllObjectPoint(this);
	}

	// Use this for control initialization overloading
	override protected void OnControlStart()
	{
		Init();
	}

	public void CanOpenShop(bool bCheck)
	{
		HUD_TR.bOpenShop = bCheck;
	}

	public void Init()
	{
		float baseY = Screen.height;
		// Snaps the virtual height to 640 or 768. At 1920x1080 it gives 768 with a width of
		// 1920/1080*768 ≈ 1365.3; at 1136x640 it gives 640 by 1136.
		baseY = (baseY < 768.0f ? 640 : 768); // 사이즈가 768보다 작으면 640 
		
		float baseX = Screen.width;
		hudScaleSize = Vector2.zero;

		hudScaleSize.y = baseY;
		hudScaleSize.x = (baseX / Screen.height) * baseY;
		m_UIRoot.manualHeight = (int)hudScaleSize.y;

		// Runs before the sub-controls' Init calls, so m_PC is already set when they run.
		_InitHUDData();

		if (HUD_Comboer)
		{
			HUD_Comboer.ShowPosition = HUD_Combo_Offset;
			HUD_Comboer.Init(this);
			HUD_Comboer.ControlUpdateEnabled = true;
		}

		if (PlayerStats)
		{
			PlayerStats.gameObject.transform.localPosition = HUD_TL_Offset;
			PlayerStats.Init(this);
			PlayerStats.ControlUpdateEnabled = true;
		}

		if (HUD_TR)
		{
			HUD_TR.gameObject.transform.localPosition = HUD_TR_Offset; 
			HUD_TR.Init(this);
			HUD_TR.ControlUpdateEnabled = true;
		}

		if (MainPad)
		{
			MainPad.gameObject.transform.localPosition = HUD_BR_Offset;
			MainPad.Init(this);
			MainPad.ControlUpdateEnabled = true;
		}

	}

	private void _AddBlocker()
	{
		UIAnchor[] anchors = m_UIRoot.GetComponentsInChildren<UIAnchor>();

		// Virtual screen width; the offset is the half-margin outside the centred band, as a
		// fraction of that width. At width 1365.3: (1365.3-960)/2 ≈ 202.7, /1365.3 ≈ 0.148.
		float baseX = ((float)Screen.width / Screen.height);
		baseX *= m_UIRoot.manualHeight;
		Vector2 offset = new Vector2((baseX - mainBaseX) / 2.0f, 0.0f);
		offset /= baseX;

		// Left-side anchors move right and right-side anchors move left by the same fraction,
		// pulling both edges into the band.
		foreach (UIAnchor anchor in anchors)
		{
			if ( anchor.side == UIAnchor.Side.Left ||
				 anchor.side == UIAnchor.Side.TopLeft ||
				 anchor.side == UIAnchor.Side.BottomLeft)
			{
				anchor.relativeOffset = offset;
			}

			if (anchor.side == UIAnchor.Side.Right ||
				anchor.side == UIAnchor.Side.TopRight ||
				anchor.side == UIAnchor.Side.BottomRight)
			{
				anchor.relativeOffset = -offset;
			}
		}

		// 좌우 가림막
		if (mlgo == null)
		{
			mlgo = new GameObject("_LGOB");
		}
		BoxCollider cldr = mlgo.GetComponent<BoxCollider>();
		if (cldr == null)
		{
			cldr = mlgo.AddComponent<BoxCollider>();
		}

		mlgo.transform.parent = m_UIRoot.transform;
		mlgo.layer = m_UIRoot.gameObject.layer;
		mlgo.transform.localScale = Vector3.one;
		// Sits at the band's left edge, and the collider's centre is shifted a further half-width
		// left, so it covers the area just outside the band; z moves it ahead of the UI.
		mlgo.transform.localPosition = new Vector3(-mainBaseX / 2.0f, 0.0f, -1.9f * m_UIRoot.manualHeight / 2.0f);
		cldr.size = new Vector3(mainBaseX, CUICommon.BaseY);
		cldr.center = -new Vector3(mainBaseX / 2.0f, 0.0f);

		if (mrgo == null)
		{
			mrgo = new GameObject("_RGOB");
		}
		cldr = mrgo.GetComponent<BoxCollider>();
		if (cldr == null)
		{
			cldr = mrgo.AddComponent<BoxCollider>();
		}

		mrgo.transform.parent = m_UIRoot.transform;
		mrgo.layer = m_UIRoot.gameObject.layer;
		mrgo.transform.localScale = Vector3.one;
		mrgo.transform.localPosition = new Vector3(mainBaseX / 2.0f, 0.0f, -1.9f * m_UIRoot.manualHeight / 2.0f);
		cldr.size = new Vector3(mainBaseX, CUICommon.BaseY);
		cldr.center = new Vector3(mainBaseX / 2.0f, 0.0f);
	}

	public void RefreshHUD()
	{
		if (MainPad)
		{
			MainPad.UpdateItems(this);
		}
	}

	public void OpenShop(int item_index)
	{
		if (HUD_Shop == null)
		{
			// Loaded only when no shop exists, and parented under the scene object named
			// "ShopPanel", which must exist.
			GameObject oContainer = (GameObject)Resources.Load("NGUI/Prefabs/HUD/SHOP", typeof(GameObject));
			
			if(oContainer != null)
			{
				HUD_ShopObj = (GameObject)Instantiate(oContainer);
				if(HUD_ShopObj != null)
				{
					HUD_ShopObj.name = "SHOP";
					HUD_ShopObj.transform.parent = GameObject.Find("ShopPanel").transform;
					HUD_ShopObj.transform.localScale = new Vector3(1, 1, 1);
					HUD_Shop = HUD_ShopObj.GetComponent<K2HUD_Shop>();
					if (HUD_Shop)
					{
						HUD_Shop.Init(this);
						HUD_Shop.ControlUpdateEnabled = true;
					}
				}
			}
		}

		// If the prefab could not be loaded, the shop stays closed and nothing is paused.
		if (HUD_Shop == null)
			return;
		
		HUD_Shop.IsOpened = true;
		// PlayerDead opens the shop with index 3.
		HUD_Shop.MenuIndex = item_index;

		if (m_MainCtrl)
		{
			m_MainCtrl.ShowFriendName(false);
		}

		if (PauseControl)
			PauseControl.PauseGame(true);
	}

	public void CloseShop()
	{
		if (HUD_Shop == null)
			return;

        HUD_Shop.IsOpened = false;
        // 레퍼런스를 null로 만든다
        HUD_Shop = null;
        // Destroy()로 지워주기
        Destroy(HUD_ShopObj);
        HUD_ShopObj = null;

		if (m_MainCtrl)
		{
			m_MainCtrl.ShowFriendName(true);
		}

		// Needs m_PC set by Init. When the player is dead, the game exits instead of resuming.
		if (m_PC.HP <= 0) // 캐릭이 죽었으면 무조건 종료
		{
			_CheckExitGame(true);
		}
		else if (PauseControl)
			PauseControl.PauseGame(false);
	}

	public void LeaveGame()
	{
		if (HUD_Shop)
		{
			// The shop is disabled while the confirm dialog is up; the _CheckExitGame callback
			// enables it again.
			HUD_Shop.DisableShop();
		}
        
		// Tutorials use a different prompt text id.
		string sContent = (MainControl != null && MainControl.IsTutorial()) ? CommonData.UIContent(4103) : CommonData.UIContent(4100);
		CUICheckDialog.Popup(string.Empty, sContent, TextAnchor.UpperCenter,
                             CommonData.UIContent(4101), CommonData.UIContent(4102), _CheckExitGame);
		
	}

	public K2HUD_HPBar CreateHUDHPBar()
	{
		// Clones the m_HPBarRef template under the panel and returns null if either one is
		// missing.
		if (HUD_HPBar_Panel == null || m_HPBarRef == null)
			return null;

		GameObject go = NGUITools.AddChild(HUD_HPBar_Panel.gameObject, m_HPBarRef.gameObject);
		if (go == null)
			return null;

		K2HUD_HPBar hud_hpbar = go.GetComponent<K2HUD_HPBar>();

		return hud_hpbar;
	}

	/// <summary>
	/// Dialog and CloseShop callback. A true result destroys the shop object and asks the main
	/// controller to exit.
	/// </summary>
	void _CheckExitGame(bool bResult)
	{
		if (HUD_Shop)
		{
			HUD_Shop.EnableShop();
			if (bResult)
			{
				Destroy(HUD_Shop.gameObject);
			}
		}

		if (bResult &&
			MainControl != null)
		{
            MainControl.ExitGame();
		}
	}

	void _InitHUDData()
	{
		// With a "main_control" tagged object, the player comes from MainControl, which looks up
		// "MainController" by name instead. Otherwise a standalone CMainPlayer is added here and
		// loaded.
		GameObject oMainController = GameObject.FindGameObjectWithTag("main_control");

		if (oMainController)
		{
			m_PC = MainControl.GetPlayer();
		}
		else
		{
			m_PC = gameObject.AddComponent<CMainPlayer>();
			m_PC.LoadData();
		}

		GameObject goPR = GameObject.Find ("PlayerRecord");
		if(goPR)
		{
			m_PlayerRecord = goPR.GetComponent<MPlayerRecord>();
		}
	}

	// int onslaught : 모드 (지금은 대전, 아케이드, 튜토리얼로 나누어진다.)
	// int iScene : 스테이지
	// int wave_numer : 현재 게임중인 WAVE
	// int type : 기존과 같이 TEST_GAME의 QUICK_PATH(0) or 신규인 대전(1)이나 Arcade(2)를 구분한다.
	// Onslaught Mode에서 올라가면 안되서 원래 있던걸 1000001에 넣어뒀습니다.
	public void SetWaveNumber(int onslaught, int iScene,	int wave_number, int type)
	{
		string message = "";

		// Any other type leaves the text empty, which clears StageInfo. For ARENA, onslaught 1
		// maps to m_iUIcontentArenaDifficultStart. WAVE text ends with "wave / 5".
		if (type == (int)CommonData.GAME_MODE.ARCADE)
			message = CommonData.UIContent (1000200) + " - " + wave_number;
        else if (type == (int)CommonData.GAME_MODE.ARENA)
            message = CommonData.UIContent(CommonData.m_iUIcontentArenaDifficultStart + onslaught - 1) + " - " + wave_number;
		else if (type == (int)CommonData.GAME_MODE.WAVE)
			message = CommonData.UIContent(1000001) + onslaught + " - " 
				+ CommonData.UIContent(CommonData.m_iUIcontentSceneStart + iScene) + " " 
				+ wave_number + " / 5";

		if (HUD_TR)
		{
			HUD_TR.StageInfo = message;
		}
	}

	public void SetReward(int get_silver, float reward_rate)
	{
		if (HUD_TR == null)
			return;

		HUD_TR.SetReward(get_silver, reward_rate);
	}

	public void SetRewardRate(float rate)
	{
		if (HUD_TR == null)
			return;

		HUD_TR.SetRewardRate(rate);
	}

	public void AddSilver(int silver)
	{
		if (HUD_TR == null)
			return;

		HUD_TR.AddSilver(silver);
	}

	public void SetPromptMode(int step)
	{
		// Requires MainPad to be assigned. Listed steps enable the pad's four buttons one more at
		// a time, and any unlisted step enables all of them.
		switch (step)
		{
		case 10001:
			MainPad.ActiveButton(false, false, false, false);
			break;
		case 10002:
			MainPad.ActiveButton(true, false, false, false);
			break;
		case 10003:
			MainPad.ActiveButton(true, true, false, false);
			break;
		case 10006:
			MainPad.ActiveButton(true, true, true, false);
			break;
		case 10007:
			MainPad.ActiveButton(true, true, true, true);
			break;
		
		default:
			MainPad.ActiveButton(true, true, true, true);
			break;
		}
	}

	public void PlayerDead()
	{
		OpenShop(3);
	}

	public void PlayerSwitchMode()
	{
	}

	public int CheckButton(float x, float y)
	{
		return 0;
	}

	public void ChangeItemCount(int item_id)
	{
		// Ids missing from the item table cause no refresh.
		if(!CommonData.m_pItemTable.m_mapEntry.ContainsKey(item_id))
			return ;

		if (MainPad)
		{
			MainPad.UpdateItems(this);
		}	
	}

	public void KillCount(int iKillCount)
	{
		if (PlayerStats)
			PlayerStats.KillCount = iKillCount;
	}

	public Vector2 WorldToNGUIPoint(Vector3 pos, Camera cameraMain) 
	{
		pos = cameraMain.WorldToViewportPoint(pos);

		Vector2 heroIconPos = new Vector2(pos.x, pos.y);

		// Viewport coordinates (0..1) are scaled to HUD units and then shifted so the screen
		// centre is the origin. At 1365.3x768, viewport (0.75, 0.5) → (1024, 384) − (682.7, 384) =
		// (341.3, 0).
		heroIconPos = Vector2.Scale(heroIconPos, hudScaleSize);

		heroIconPos -= (hudScaleSize * 0.5f);

		return heroIconPos;
	}

	#region get, set 

	public static K2HUD_Main Instance
	{
		get { return m_Inst; }
	}

	public static CMainPlayer MainPlayer
	{
		get { return m_PC; }
	}

	public static MainController MainControl
	{
		get 
		{
			// If the lookup fails, it is retried on every access until the object exists.
			if (m_MainCtrl == null)
			{
				GameObject oMainController = GameObject.Find("MainController");
				if (oMainController)
				{
					m_MainCtrl = oMainController.GetComponent<MainController>();
				}
			}
			return m_MainCtrl; 
		}
	}

	public static MPlayerRecord MainPlayerRecord
	{
		get { return m_PlayerRecord; }
	}

	private static PauseController m_PauseControl;
	private static PauseController PauseControl
	{
		get
		{
			// Same lazy lookup as MainControl, by the name "PauseController"; callers skip pausing
			// when it returns null.
			if (m_PauseControl == null)
			{
				GameObject oPauseController = GameObject.Find("PauseController");
				if (oPauseController)
				{
					m_PauseControl = oPauseController.GetComponent<PauseController>();
				}
			}
			return m_PauseControl; 
		}
	}

	public Vector2 HUDScaleSize
	{
		get { return hudScaleSize; }
	}
	#endregion

}
