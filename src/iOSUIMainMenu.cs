/*
 * Runs the main menu. On start it caches the slide tween and gives every caption one parsed
 * colour. Show and Hide play that tween forward or backward and show or hide K2MainUIManager's
 * camera button. A click either hands control to PlayModeMenu or saves a destination page under
 * NextLoadingPage and loads the LoadingPage scene. Localization refills the five captions whenever
 * the language changes.
 */
using UnityEngine;

public class iOSUIMainMenu : NGUIMenuControl
{
	#region Menu.

    public iOSUIK2MainPageUIManager K2MainUIManager;
    public iOSUIPlayModeMenu PlayModeMenu;

    /// <summary>
    /// Filled lazily by CachedTweenPosition and stays null when no TweenPosition is attached; Show
    /// and Hide check for that.
    /// </summary>
    protected TweenPosition m_TweenPosition;

    protected bool m_ShowFlag = true;
    protected TweenPosition CachedTweenPosition
    {
        get
        {
            if (m_TweenPosition == null)
            {
                m_TweenPosition = GetComponent<TweenPosition>();
            }
            return m_TweenPosition;
        }

        set
        {
            m_TweenPosition = value;
        }
    }
    protected override void OnControlStart()
    {
        base.OnControlStart();
        CachedTweenPosition = GetComponent<TweenPosition>();

        Color32 cl;
        // The parsed colour is repeated five times, once per menu item; the setter gives any item
        // past the fifth EmptyColor.
        NGUIControlUitility.ToColor32("fdfbfb", out cl);
        Color[] cls = new Color[] { cl, cl, cl, cl, cl };
        MenuUICaptionColors = cls;
    }

    public override void Show()
    {
        if (CachedTweenPosition != null)
        {
            CachedTweenPosition.Play(true);
        }
        m_ShowFlag = true;
        if (K2MainUIManager)
        {
            if (K2MainUIManager.CameraButton)
            {
                K2MainUIManager.CameraButton.Show();
            }
            // Clears any previously chosen game mode each time the main menu is shown again.
            K2MainUIManager.GameModeID = iOSUIK2MainPageUIManager.EGameModeID.undefined;
        }
    }

    public override void Hide()
    {
        if (K2MainUIManager && K2MainUIManager.CameraButton)
        {
            K2MainUIManager.CameraButton.Hide();
        }

        if (CachedTweenPosition != null)
        {
            CachedTweenPosition.Play(false);
        }
    }

    public override void OnMenuItemClick(int id)
    {
        if (Menu == null) return;
        if (id < 0 || id > Menu.Items.Length) return;

        switch (id)
        {
            case 0: //play
                if (PlayModeMenu != null)
                {
                    // Links the play mode menu back to this one before unfolding it. This menu
                    // then slides out, and the play mode menu becomes K2MainUIManager's active
                    // control.
                    PlayModeMenu.ParentControl = this;
                    PlayModeMenu.UnFold();
                    this.Hide();
                    if (K2MainUIManager)
                    {
                        K2MainUIManager.ActiveControl = PlayModeMenu;
                    }
                }
                break;
            case 1: //shop

                MPlayerPrefab.SetString("NextLoadingPage", "ShopPage");
                CommonData.LoadScene("LoadingPage");

                break;
            case 2: //friend
                // The key is written before the connection and login checks, so it stays set to
                // FriendPage even when no scene is loaded here.
                MPlayerPrefab.SetString("NextLoadingPage", "FriendPage");

                // Checks run in order: with no connection a message box shows captions 100013 and
                // 100014, without a login CWebAPI.CheckLogin is started, and only a connected,
                // logged-in player moves to the loading scene.
                if (!CWebCommon.IsConnectedToInternet) 
                {
                    ServerInterface.MessageBox(CommonData.UIContent(100013), CommonData.UIContent(100014));
                } 
                else if (!CAccount.isLoggedIn) 
                {
                    CWebAPI.CheckLogin();

                } 
                else
                {
                    CommonData.LoadScene("LoadingPage");
                }
                break;

            // Case order does not matter: item 4 opens options and item 3 opens statistics,
            // matching caption ids 20004 and 20003 set in OnLocalization.
            case 4:
                MPlayerPrefab.SetString("NextLoadingPage", "OptionPage");
                CommonData.LoadScene("LoadingPage");
                break;
            case 3: //statistics
                MPlayerPrefab.SetString("NextLoadingPage", "AchievementViewPage");
				CommonData.LoadScene("LoadingPage");
                break;
			default:
				break;
        }
    }

    /// <summary>
    /// The getter returns null when there are no items, leaves null for missing item objects and
    /// gives an empty string for items without a label.
    /// </summary>
    public string[] MenuUICaptions
    {
        get
        {
            if (MenuItemCount <= 0) return null;
            string[] ss = new string[MenuItemCount];
            for (int i = 0, ncnt = MenuItemCount; i < ncnt; i++)
            {
                GameObject item = Menu.Items[i];
                if (item == null) continue;
                NGUIControlLabel lb = item.GetComponent<NGUIControlLabel>();
                if (lb)
                {
                    ss[i] = lb.text;
                }
                else
                {
                    ss[i] = string.Empty; ;
                }
            }
            return ss;
        }
        set
        {
            if (MenuItemCount <= 0) return;
            for (int i = 0, ncnt = MenuItemCount; i < ncnt; i++)
            {
                GameObject item = Menu.Items[i];
                if (item == null) continue;
                NGUIControlLabel lb = item.GetComponent<NGUIControlLabel>();
                if (lb)
                {
                    // A short or null array blanks the rest: with five items and three values,
                    // items 3 and 4 get empty text.
                    if (value == null || value.Length <= i)
                        lb.text = string.Empty;
                    else
                        lb.text = value[i];
                }
            }
        }
    }
    /// <summary>
    /// Works like MenuUICaptions but for label colours, with EmptyColor in place of null or empty
    /// text.
    /// </summary>
    protected Color[] MenuUICaptionColors
    {
        get
        {
            if (MenuItemCount <= 0) return null;
            Color[] cls = new Color[MenuItemCount];
            for (int i = 0, ncnt = MenuItemCount; i < ncnt; i++)
            {
                GameObject item = Menu.Items[i];
                if (item == null) cls[i] = NGUIControlUitility.EmptyColor;
                else
                {
                    NGUIControlLabel lb = item.GetComponent<NGUIControlLabel>();
                    if (lb)
                    {
                        cls[i] = lb.color;
                    }
                    else
                    {
                        cls[i] = NGUIControlUitility.EmptyColor;
                    }
                }

            }
            return cls;
        }
        set
        {
            if (MenuItemCount <= 0) return;
            for (int i = 0, ncnt = MenuItemCount; i < ncnt; i++)
            {
                GameObject item = Menu.Items[i];
                if (item == null) continue;
                NGUIControlLabel lb = item.GetComponent<NGUIControlLabel>();
                if (lb)
                {
                    if (value == null || value.Length <= i)
                        lb.color = NGUIControlUitility.EmptyColor;
                    else
                        lb.color = value[i];
                }
            }
        }
    }

    #endregion Menu.

    #region UIControl.
    public override void OnLocalization(NGUIControlLocalization localization)
    {
        // ControlLanguage is recorded before the cast, so a localization that is not a
        // K2UIControlLocalization still counts as applied and leaves the captions unchanged.
        if (localization.CurrentLanguage != ControlLanguage)
        {
            ControlLanguage = localization.CurrentLanguage;

            K2UIControlLocalization l = localization as K2UIControlLocalization;
            if (l == null) return;

            // Caption ids 20000 to 20004 map in order to menu items 0 to 4, the same ids
            // OnMenuItemClick switches on.
            string[] ss = { l.GetUICaption(20000)
                           ,l.GetUICaption(20001)
                           ,l.GetUICaption(20002)
						   ,l.GetUICaption(20003) //Achievement
                           ,l.GetUICaption(20004) //Option
            };
            MenuUICaptions = ss;
        }
    }
    #endregion UIControl.
}
