/*
 * Boots the title screen. Awake sets up preferences, the unlock flag and the singleton, and gives
 * two NGUI atlases their replacements. OnControlStart waits for CommonData, preloads the gender
 * candidates, picks the iPhone or iPad layout and starts the title music. The chosen layout sets
 * the UIRoot height and mainBaseX and hands its manager to the gender screen before showing it;
 * AddBlocker then shifts the side anchors and places colliders beyond the base width. For
 * screenshots, CameraMode starts a wait, _TakeShot saves the image, and camera mode turns off
 * ShotDuration later.
 */
using System.Xml.Serialization;
using UnityEngine;

public class K2UIMain : NGUIVisibleControlBase 
{
    public enum K2MainVersion
    {
        Auto,
        iOS,
        Web,
    }

    public K2MainVersion K2MainSelectVersion;

    public bool LiteWeight = false;
    public bool IsOnline = false;
    public bool UnlockAllLevels = false;
	public UIRoot attachedRoot;

    /// <summary>
    /// Set once in Awake, either from the inspector flag or from the Unlock_Scene preference being
    /// 1.
    /// </summary>
    static private bool mb_Debug_UnlockAll = false;
    static public bool UnlockAll  {
        get 
        {
            return mb_Debug_UnlockAll;
        }
    }
    void Awake()
    {
        MPlayerPrefab.CheckInit();
        mb_Debug_UnlockAll = UnlockAllLevels|| (MPlayerPrefab.GetInt("Unlock_Scene", 0) == 1 );

        // Instance is valid from Awake until OnControlDespose clears it.
        m_Inst = this;

        BGAtlasRef = Resources.Load("NGUI/UI Atlas/BGAtlas", typeof(UIAtlas)) as UIAtlas;
        MainAtlasRef = Resources.Load("NGUI/UI Atlas/MainAtlas", typeof(UIAtlas)) as UIAtlas;

        if (BGAtlasRef)
        {
            // NGUI atlas replacement makes widgets that reference BGAtlas draw from the background
            // atlas; OnControlDespose unloads both atlases.
            BGAtlasRef.replacement = Resources.Load("NGUI/UI Atlas/backgrounds/BackgroundAtlas", typeof(UIAtlas)) as UIAtlas;
        }
        if (MainAtlasRef)
        {
            MainAtlasRef.replacement = Resources.Load("NGUI/UI Atlas/layout2/LayoutAtlas2", typeof(UIAtlas)) as UIAtlas;
        }
    }
	
	// 如果資料尚未準備好,就會blocking loop直到完成
	// 在這部分完成之前,不會開啟遊戲
    protected override void OnControlStart()
    {
        while (!CommonData.ReadyToUse)
        {

        }

        // PreLoad runs before ChangeVersion, so the candidate models are already loading when
        // GenderSelectManager.Show decides what to display.
        if (GenderSelectManager)
        {
            GenderSelectManager.PreLoad();
        }

        ChangeVersion();
        PlaySound.PlayTitleMusic();
    }

    protected override void OnControlUpdate()
    {
        base.OnControlUpdate();

        // State 1 waits for the shot, state 2 waits to leave camera mode after the shot, and 0 is
        // idle.
        if (m_iCameraModeState == 1)
        {
            if (m_fCameraShotTime < Time.time)
            {
                _TakeShot();
            }
        }
        else if (m_iCameraModeState == 2)
        {
            if (m_fCameraShotTime < Time.time)
            {
                CameraMode = false;
            }
        }

    }

    /// <summary>
    /// Show and Hide are empty, so the Hide calls in ShowIPhone and ShowIPad leave this object
    /// unchanged.
    /// </summary>
    public override void Show()
    {
    }

    public override void Hide()
    {
    }

    public override void ToParent()
    {

    }
	
    void ChangeVersion()
    {
        // Auto becomes iOS, while the layout itself is chosen only by CUICommon.Is960x640.
        if (K2MainSelectVersion == K2MainVersion.Auto)
        {
            K2MainSelectVersion = K2MainVersion.iOS;
        }

        if (CUICommon.Is960x640)
        {
            ShowIPhone();
        }
        else
        {
            ShowIPad();
        }
    }

    public void ShowIPhone()
    {
        if (iPhoneMainManager)
        {
            mainBaseX = 960;
			attachedRoot.manualHeight = 640;
			
			
            iOSUIK2MainPageUIManager iOSIPhoneMainManger = iPhoneMainManager as iOSUIK2MainPageUIManager;
            iOSIPhoneMainManger.UIiOSMode = iOSUIK2MainPageUIManager.EUIiOSMode.iPhone;
			
            {
                // SelectVersion must be set before Show, since Show may call Confirm straight away
                // and reach _NextPage.
                GenderSelectManager.SelectVersion = iPhoneMainManager;
                GenderSelectManager.Show();

                // In LiteWeight mode the unused layout's object is destroyed.
                if (LiteWeight && iPadMainManager)
                {
                    Destroy(iPadMainManager.gameObject);
                }
            }

            // AddBlocker reads manualHeight and mainBaseX, so it runs only after both are set
            // above.
            AddBlocker();
        }
		
		
        // 隱藏自己
        Hide();
    }

    public void ShowIPad()
    {
        if (iPadMainManager)
        {
            mainBaseX = 1024;
			attachedRoot.manualHeight = 768;
			
            iOSUIK2MainPageUIManager iOSIPadMainManger = iPadMainManager as iOSUIK2MainPageUIManager;
            iOSIPadMainManger.UIiOSMode = iOSUIK2MainPageUIManager.EUIiOSMode.iPad;

            {
                GenderSelectManager.SelectVersion = iPadMainManager;
                GenderSelectManager.Show();

                if (LiteWeight && iPhoneMainManager)
                {
                    Destroy(iPhoneMainManager.gameObject);
                }
            }
            AddBlocker();
        }

        // 隱藏自己
        Hide();
    }

    static K2UIMain m_Inst = null;
    static public K2UIMain Instance
    {
        get
        {
            return m_Inst;
        }
    }

    private int m_iCameraModeState = 0;
    private float m_fCameraShotTime = 0.0f;

    public float CameraShotGap = 1.5f;
    public float ShotDuration = 0.5f;

    /// <summary>
    /// Static setter acting on the current Instance, so it needs a live K2UIMain; the manager of the
    /// shown layout is used.
    /// </summary>
    static public bool CameraMode
    {
        set
        {
            iOSUIK2MainPageUIManager iOSMainManger = null;

            // Uses the iPhone manager unless the iPad layout is active (mainBaseX 1024), and
            // otherwise falls back to the iPad manager if one exists.
            if (Instance.iPhoneMainManager && Instance.mainBaseX != 1024)
            {
                iOSMainManger = Instance.iPhoneMainManager as iOSUIK2MainPageUIManager;
            }
            else if (Instance.iPadMainManager)
            {
                iOSMainManger = Instance.iPadMainManager as iOSUIK2MainPageUIManager;
            }
            if (iOSMainManger != null)
            {
                iOSMainManger.CameraMode = value;
            }

            if (value == true)
            {
                Instance.m_iCameraModeState = 1;
                // Example: with CameraShotGap 1.5 at Time.time 10, the shot is taken on the first
                // update after 11.5.
                Instance.m_fCameraShotTime = Time.time + Instance.CameraShotGap;
            }
            else
            {
                Instance.m_iCameraModeState = 0;
            }
        }
    }

    void TakeScreenShot()
    {
        CameraMode = true;
    }

    /// <summary>
    /// Switches to state 2 so OnControlUpdate turns camera mode off ShotDuration seconds later (0.5
    /// by default); the image is always saved under the same file name.
    /// </summary>
    void _TakeShot()
    {
        PlaySound.PlayGlobalSound("camra_shot01");

        PlatformAPI.takeScreenShotAndSaveToAlbum("M2.jpg");

        m_iCameraModeState = 2;
        m_fCameraShotTime = Time.time + ShotDuration;

    }
    /// <summary>
    /// Screen aspect times manualHeight gives the virtual screen width, and half its excess over
    /// mainBaseX, divided by that width, is the relative offset. Example: a 1136x640 screen with
    /// height 640 gives 1136; with base 960 the excess is (1136-960)/2 = 88, so the offset is
    /// 88/1136 ≈ 0.077. Left anchors move right by this offset and right anchors move left.
    /// </summary>
    private void AddBlocker()
    {
        UIAnchor[] itemAnchors = attachedRoot.GetComponentsInChildren<UIAnchor>();
        float CurrenntScren = ((float)Screen.width / Screen.height);
        CurrenntScren *= attachedRoot.manualHeight;
        Vector2 post = new Vector2((CurrenntScren - mainBaseX) / 2.0f, 0f);
        post /= CurrenntScren;

        foreach (UIAnchor item in itemAnchors)
        {

            if (item.side == UIAnchor.Side.Left || item.side == UIAnchor.Side.TopLeft || item.side == UIAnchor.Side.BottomLeft)
            {
                item.relativeOffset = post;
            }
            if (item.side == UIAnchor.Side.Right || item.side == UIAnchor.Side.TopRight || item.side == UIAnchor.Side.BottomRight)
            {
                item.relativeOffset = -post;
            }

        }
        // The two blockers are created once and reused, so repeated calls only reposition them.
        if (mlgo == null)
            mlgo = new GameObject("_LGOB");

        BoxCollider bc = mlgo.GetComponent<BoxCollider>();

        if (bc == null)
            bc = mlgo.AddComponent<BoxCollider>();

        mlgo.transform.parent = attachedRoot.transform;
		mlgo.layer = attachedRoot.gameObject.layer;
        mlgo.transform.localScale = Vector3.one;
        // The left blocker sits at -mainBaseX/2, and its centre is pushed a further mainBaseX/2
        // outward; for a base of 960 it covers x from -1440 to -480, outside the base area.
        mlgo.transform.localPosition = new Vector3(-mainBaseX/2, 0, -1.9f*attachedRoot.manualHeight/2);
        bc.size = new Vector3(mainBaseX, CUICommon.BaseY, 0);

        bc.center = -new Vector3(mainBaseX / 2, 0, 0);

        if (mrgo == null)
            mrgo = new GameObject("_RGOB");

        bc = mrgo.GetComponent<BoxCollider>();

        if (bc == null)
            bc = mrgo.AddComponent<BoxCollider>();

        mrgo.transform.parent = attachedRoot.transform;
		mrgo.layer = attachedRoot.gameObject.layer;
        mrgo.transform.localScale = Vector3.one;

        // The right blocker mirrors the left one and covers x from 480 to 1440 for a base of 960.
        mrgo.transform.localPosition = new Vector3(mainBaseX/2, 0, -1.9f*attachedRoot.manualHeight/2);
        bc.size = new Vector3(mainBaseX, CUICommon.BaseY, 0);

        bc.center = new Vector3(mainBaseX / 2, 0, 0);
    }
    GameObject mlgo;
    GameObject mrgo;

    int mainBaseX = 0;

    /// <summary>
    /// Destroys both blockers, clears Instance, and unloads each replacement atlas before the atlas
    /// that pointed to it.
    /// </summary>
    protected override void OnControlDespose()
    {
        base.OnControlDespose();

        GameObject.Destroy(mlgo);
        GameObject.Destroy(mrgo);

        m_Inst = null;

        UIAtlas AtlasRef = null;
        if (BGAtlasRef)
        {
            AtlasRef = BGAtlasRef.replacement;
            NGUIControlUitility.UnLoadAtlas(ref AtlasRef);
            NGUIControlUitility.UnLoadAtlas(ref BGAtlasRef);
        }
        if (MainAtlasRef)
        {
            AtlasRef = MainAtlasRef.replacement;
            NGUIControlUitility.UnLoadAtlas(ref AtlasRef);
            NGUIControlUitility.UnLoadAtlas(ref MainAtlasRef);
        }

    }

    UIAtlas BGAtlasRef = null;
    UIAtlas MainAtlasRef = null;

    public NGUIVisibleControlBase iPhoneMainManager;
    public NGUIVisibleControlBase iPadMainManager;
    public K2UIGenderSelectManager GenderSelectManager;
	public K2UIPCViewers PCViewers;
}
