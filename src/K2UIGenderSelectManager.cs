/*
 * Lets the player choose a male or female character, or skips the choice when a gender is already
 * stored. PreLoad reads the "PC_Gender" preference, loads only the candidate models that could be
 * needed, and adds a CMainPlayer component. Show then either calls Confirm at once or shows both
 * candidates through _ShowAll, which sets m_FirstTime. A double click on a model reaches
 * SelectMale or SelectFemale, which set m_iSelectSex and call Confirm. On a first visit Confirm
 * loads the tutorial through the loading page; otherwise it requests the announcement, moves the
 * chosen model into PCViewers and calls _NextPage to show the SelectVersion layout.
 */
using System.Xml.Serialization;
using UnityEngine;

public class K2UIGenderSelectManager : NGUITweenPositionControl
{
    public NGUIVisibleControlBase SelectVersion;
    public K2UIGenderSelect GenderSelect;
    public K2UIPCViewers PCViewers;
    public CMainPlayerLoader PCMale;
    public CMainPlayerLoader PCFemale;
    public UILabel SelectGenderLabel;
    
    public GameObject LogoIcon;
    /// <summary>
    /// Only _ShowAll sets this to true; once it is set, Confirm goes to the tutorial and never
    /// reaches the lobby code.
    /// </summary>
    protected bool m_FirstTime = false;// 第一次進入遊戲,強制轉入教學內容
    
    /// <summary>
    /// When true, PreLoad and Show both ignore the stored preference, so both candidates are always
    /// offered.
    /// </summary>
    public bool m_DebugEnableSexReset = false; // 測試用,每次都強迫Reset性別開關
    public bool m_IsOnline = true;

    /// <summary>
    /// Stays -1 until the stored preference or SelectMale/SelectFemale sets it; with -1, Confirm
    /// only requests the announcement.
    /// </summary>
    protected int m_iSelectSex = -1;	// MainPlayer 的性別(-1:沒記錄, 0:男性, 1:女性)
    protected override void OnControlStart()
    {
        base.OnControlStart();

        NGUIControlUitility.ChangeUILabelColor(SelectGenderLabel, "29313f");
    }
	
	// 回收資源
    protected override void OnControlDespose()
    {
        base.OnControlDespose();
        SelectGenderLabel = null;
    }

    public void PreLoad()
    {
        if (m_DebugEnableSexReset == false)
        {
            m_iSelectSex = MPlayerPrefab.GetInt("PC_Gender", -1);
        }
        else
        {
            m_iSelectSex = -1;
        }

        // A stored 0 loads only the male model and a stored 1 only the female one; -1, or any
        // other value, fails both tests and loads both, since either could be picked.
        if (m_iSelectSex != 1)
        {
            if (PCMale)
            {
                PCMale.LoadPC();
            }
        }
        if (m_iSelectSex != 0)
        {
            if (PCFemale)
            {
                PCFemale.LoadPC();
            }
        }

        // AddComponent attaches a new CMainPlayer on every call, so PreLoad belongs once per
        // manager; K2UIMain calls it from OnControlStart.
        CMainPlayer mp = gameObject.AddComponent<CMainPlayer>();
        mp.LoadData();
    }

    public override void Show()
    {
        base.Show();
        // Reads the preference again, with the same debug override as PreLoad, instead of relying
        // on the value PreLoad left.
        if (m_DebugEnableSexReset == false)
        {
            m_iSelectSex = MPlayerPrefab.GetInt("PC_Gender", -1);
        }
        else
        {
            m_iSelectSex = -1;
        }

        // A stored gender skips the choice; m_FirstTime is still false on this path, so Confirm
        // heads for the lobby rather than the tutorial.
        if (m_iSelectSex != -1)
        {
            // 不需要秀出兩個角色做選擇
            Confirm();
        }
        else
        {
            // 秀出兩個角色來做選擇
            _ShowAll();
        }
    }

    /// <summary>
    /// Hide first returns the slot to origin; if the model is loaded, the human and robot models
    /// are reparented to the loader at zero offset facing 180 degrees, and the robot is hidden.
    /// Show then applies the slot's configured pose. If the model is not loaded, only the slot
    /// moves.
    /// </summary>
    private void _ShowMale()
    {
        K2UIPCTransformControl MaleTransform = PCMale.gameObject.GetComponent<K2UIPCTransformControl>();
        if (MaleTransform)
        {
            MaleTransform.Hide();
            if (PCMale.IsLoaded == true)
            {
                // Focus
                PCMale.DisplayPC.DisplayHumanModel.transform.parent = PCMale.gameObject.transform;
                PCMale.DisplayPC.DisplayHumanModel.transform.localPosition = Vector3.zero;
				
                PCMale.DisplayPC.DisplayHumanModel.transform.localEulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
				PCMale.DisplayPC.DisplayRobotModel.transform.parent = PCMale.gameObject.transform;
                PCMale.DisplayPC.DisplayRobotModel.transform.localPosition = Vector3.zero;
                PCMale.DisplayPC.DisplayRobotModel.transform.localEulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
                PCMale.DisplayPC.DisplayRobotModel.active = false;
                PCMale.DisplayPC.SwitchHumanMode();
                PCMale.DisplayPC.DisplayReLoadAvator();
            }
         
            MaleTransform.Show();
        }
    }

    /// <summary>
    /// Mirror of _ShowMale for the female loader and its slot.
    /// </summary>
    private void _ShowFemale()
    {
        K2UIPCTransformControl FemaleTransform = PCFemale.gameObject.GetComponent<K2UIPCTransformControl>();
        if (FemaleTransform)
        {
            FemaleTransform.Hide();
            if (PCFemale.IsLoaded == true)
            {
                // Focus
                PCFemale.DisplayPC.DisplayHumanModel.transform.parent = PCFemale.gameObject.transform;
                PCFemale.DisplayPC.DisplayHumanModel.transform.localPosition = Vector3.zero;
                PCFemale.DisplayPC.DisplayHumanModel.transform.localEulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
                PCFemale.DisplayPC.DisplayRobotModel.transform.parent = PCFemale.gameObject.transform;
                PCFemale.DisplayPC.DisplayRobotModel.transform.localPosition = Vector3.zero;
                PCFemale.DisplayPC.DisplayRobotModel.transform.localEulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
                PCFemale.DisplayPC.DisplayRobotModel.active = false;
                PCFemale.DisplayPC.SwitchHumanMode();
                PCFemale.DisplayPC.DisplayReLoadAvator();
            }
            FemaleTransform.Show();
        }
    }

	//兩個性別角色同時顯示在畫面上
    private void _ShowAll()
    {
        ITapjoyAD.HideAD();

        // Marks a first visit so the coming Confirm sends the player to the tutorial, and clears
        // any earlier selection.
        m_FirstTime = true;
        m_iSelectSex = -1;

        GenderSelect.Reset();

        if (LogoIcon)
        {
            LogoIcon.active = true;
            LogoIcon.transform.localPosition = new Vector3(0.0f, 240.0f, 0.0f);
        }

        // Calls the base Show directly, because this class's Show would read the preference again
        // and route back into _ShowAll or Confirm.
        base.Show();

        // Returns the lobby viewer slots to origin while the two candidates are on screen.
        PCViewers.HidePC();

        if (PCMale)
        {
            _ShowMale();
        }
        if (PCFemale)
        {
            _ShowFemale();
        }
    }

    /// <summary>
    /// With from and to both at HidePosition, the tween plays no slide and the panel jumps straight
    /// to its hidden spot.
    /// </summary>
    public override void Hide()
    {
        m_TweenPosition.from = HidePosition;
        m_TweenPosition.to = HidePosition;
        m_TweenPosition.Reset();
        m_TweenPosition.Play(true);
    }

    /// <summary>
    /// Reached from K2UIGenderSelectMessage after a double click; it updates the toggle widget if
    /// one is assigned, then goes through the same Confirm path as a stored gender.
    /// </summary>
    public void SelectMale()
    {
        if (GenderSelect)
        {
            GenderSelect.SelectMale();
        }
        m_iSelectSex = 0;
        Confirm();
    }

    private bool _IsOnline()
    {
        return m_IsOnline;
    }

    public void SelectFemale()
    {
        if (GenderSelect)
        {
            GenderSelect.SelectFemale();
        }
        m_iSelectSex = 1;
        Confirm();
    }

    // 切換頁面
    private void Confirm()
    {
        // 如果是第一次進入遊戲
        if (m_FirstTime == true)
        {
            // Stores the target page name and loads the shared loading scene, returning before the
            // announcement request and before any model is moved.
            MPlayerPrefab.SetString("NextLoadingPage", "Tutorial");
            CommonData.LoadScene("LoadingPage");
            return;
        }

        // The result of this request is handled by OnAnnouncementResponse, apart from the lobby
        // switch below.
        CWebAPI.Announcement(OnAnnouncementResponse);

        // With m_iSelectSex still -1, neither branch runs and the page does not change.
        if (m_iSelectSex == 0)
        {
            EnterLobbyWithMale();
        }
        else if (m_iSelectSex == 1)
        {
            EnterLobbyWithFemale();
        }
    }

    /// <summary>
    /// Acts only on a result set whose RowCount is exactly 2, reading the first fetched row as
    /// version and text. The message box appears only when that version is above
    /// CommonData.m_iAnnouncementVersion, which is then raised. Example: stored 3, received 4, so
    /// it is shown and 4 is stored; a later 4 shows nothing.
    /// </summary>
    protected void OnAnnouncementResponse(DBResultSet rs)
    {
        if (rs == null)
            return;
        if (rs.RowCount() != 2)
            return;
        if (rs.FetchRow())
        {
            int version = rs.GetField<int>(0);
            string Announcement = rs.GetField<string>(1);
            if (CommonData.m_iAnnouncementVersion < version)
            {
                ServerInterface.MessageBox(CommonData.UIContent(230001), Announcement);
                CommonData.m_iAnnouncementVersion = version;
            }
        }
    }

    private void OnDestroy()
    {

    }
    /// <summary>
    /// If the female model is loaded, it leaves the choice layout: the human and robot models go
    /// under PCViewers' HumanModel and RobotModel slots at zero offset facing 180 degrees, both
    /// active. _NextPage runs whether or not the model was loaded.
    /// </summary>
    public void EnterLobbyWithFemale()
    {
        // 切換選定性別的角色站姿,成為使用者的主角
        if (PCFemale)
        {
            K2UIPCTransformControl FemaleTransform = PCFemale.gameObject.GetComponent<K2UIPCTransformControl>();
            if (FemaleTransform)
            {
                FemaleTransform.Hide();
            }

            if (PCFemale.IsLoaded == true)
            {
                PCFemale.DisplayPC.DisplayHumanModel.transform.parent = PCViewers.HumanModel.transform;
                PCFemale.DisplayPC.DisplayHumanModel.transform.localPosition = Vector3.zero;
                PCFemale.DisplayPC.DisplayHumanModel.transform.localEulerAngles = new Vector3(0.0f, 180.0f, 0.0f);

                PCFemale.DisplayPC.DisplayRobotModel.transform.parent = PCViewers.RobotModel.transform;
                PCFemale.DisplayPC.DisplayRobotModel.transform.localPosition = Vector3.zero;
                PCFemale.DisplayPC.DisplayRobotModel.transform.localEulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
                PCFemale.DisplayPC.SwitchHumanMode();
                PCFemale.DisplayPC.DisplayReLoadAvatorBoth();
                PCFemale.DisplayPC.DisplayHumanModel.active = true;
                PCFemale.DisplayPC.DisplayRobotModel.active = true;
            }
        }
        _NextPage();
    }

    /// <summary>
    /// Male counterpart of EnterLobbyWithFemale, with the same reparenting into the PCViewers slots
    /// followed by _NextPage.
    /// </summary>
    public void EnterLobbyWithMale()
    {
        // 切換選定性別的角色站姿,成為使用者的主角
        if (PCMale)
        {
            K2UIPCTransformControl MaleTransform = PCMale.gameObject.GetComponent<K2UIPCTransformControl>();
            if (MaleTransform)
            {
                MaleTransform.Hide();
            }
            if (PCMale.IsLoaded == true)
            {
                PCMale.DisplayPC.DisplayHumanModel.transform.parent = PCViewers.HumanModel.transform;
                PCMale.DisplayPC.DisplayHumanModel.transform.localPosition = Vector3.zero;
                PCMale.DisplayPC.DisplayHumanModel.transform.localEulerAngles = new Vector3(0.0f, 180.0f, 0.0f);

                PCMale.DisplayPC.DisplayRobotModel.transform.parent = PCViewers.RobotModel.transform;
                PCMale.DisplayPC.DisplayRobotModel.transform.localPosition = Vector3.zero;
                PCMale.DisplayPC.DisplayRobotModel.transform.localEulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
                PCMale.DisplayPC.SwitchHumanMode();
                PCMale.DisplayPC.DisplayReLoadAvatorBoth();
                PCMale.DisplayPC.DisplayHumanModel.active = true;
                PCMale.DisplayPC.DisplayRobotModel.active = true;
            }
        }
        _NextPage();
    }

    /// <summary>
    /// Needs SelectVersion to be assigned; K2UIMain assigns it before calling Show, because Show
    /// can reach this method at once. The logo moves from y 240 down to -240 and is hidden.
    /// </summary>
    private void _NextPage()
    {
        Hide();

        PCViewers.ShowPC();
        SelectVersion.Show();

        if (LogoIcon)
        {
            LogoIcon.active = false;
            LogoIcon.transform.localPosition = new Vector3(0.0f, -240.0f, 0.0f);
        }

    }

    /// <summary>
    /// Acts only when the language changes. ControlLanguage is stored before the type check, so a
    /// localization that is not K2UIControlLocalization is not tried again for the same language.
    /// TW scales the label to 20, ENG to 30, and other languages keep the current scale; the
    /// caption text is entry 10001.
    /// </summary>
    public override void OnLocalization(NGUIControlLocalization localization)
    {
        if (localization.CurrentLanguage != ControlLanguage)
        {
            ControlLanguage = localization.CurrentLanguage;

            K2UIControlLocalization controlLocalization = localization as K2UIControlLocalization;

            if (null == controlLocalization)
            {
                return;
            }

            if(ControlLanguage == "TW")
            {
                if(SelectGenderLabel)
                {
                    SelectGenderLabel.transform.localScale = new Vector2(20,20);
                }
                
            }
            else if(ControlLanguage == "ENG")
            {
                if (SelectGenderLabel)
                {
                    SelectGenderLabel.transform.localScale = new Vector3(30, 30, 0);
                }
            }
            
            SelectGenderUICaption = controlLocalization.GetUICaption(10001);
        }
    }

    /// <summary>
    /// Write-only caption; the value is dropped when no label is assigned.
    /// </summary>
    protected string SelectGenderUICaption
    {
        set
        {
            if (SelectGenderLabel)
            {
                SelectGenderLabel.text = value;
            }
        }
    }


}
