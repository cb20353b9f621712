/*
 * Drives the challenge-mode panel. It shows the reward and entry cost for the difficulty picked in
 * DifficultyMenu. On activation it checks the player's level, charges the silver cost and starts
 * the game through the main page manager. Refresh looks the selected difficulty up in the arena
 * reward and condition tables, offset by one, and writes the results to labels. Show and Hide
 * slide the panel with its TweenPosition and switch the ITapjoyAD advert off and on.
 * OnLocalization fills the captions and the two messages ActivateChallengeMode shows when entry is
 * refused.
 */
using UnityEngine;
using System;

public class iOSUIChallengeModeManager : NGUIVisibleControlBase
{
    public iOSUIK2MainPageUIManager K2MainUIManager;

    public UILabel 		TitleLabel;
	public UILabel 		DescriptionLabel;

	public NGUIScrollMenuControl 	DifficultyMenu;
	

	public UILabel 		RewardLabel;
	public UILabel 		RewardedFameLabel;

    public UILabel      EntryConditionLabel;
    public UILabel      RewardedCoinLabel;

    public UILabel 		GoButtonLabel;

    public iOSUILevelMenuManager LevelMenuManager;

	protected TweenPosition 	m_TweenPosition;
	/// <summary>
	/// Fetched lazily from this GameObject on first read, so it also works before OnControlStart
	/// has assigned it.
	/// </summary>
	protected TweenPosition		CachedTweenPosition
	{
		get 
		{
			if(m_TweenPosition == null)
				m_TweenPosition = GetComponent<TweenPosition>();
			return m_TweenPosition; 
		}
		set { m_TweenPosition = value; }
	}

    private bool bActivateChallengeMode = false;

    /// <summary>
    /// Both are set by OnLocalization; mLevelUnlock carries a %NUMBER% placeholder for the required
    /// level.
    /// </summary>
    protected string mNotEnoughCoin;
    protected string mLevelUnlock;

	#region Start and Update
	protected override void OnControlStart ()
	{
		CachedTweenPosition = GetComponent<TweenPosition>();
		// Caption and value labels get fixed colours given as hex RGB strings.
		NGUIControlUitility.ChangeUILabelColor(TitleLabel, "6dcff6");
		NGUIControlUitility.ChangeUILabelColor(DescriptionLabel, "d7d7d7");
		NGUIControlUitility.ChangeUILabelColor(RewardLabel, "6dcff6");
		NGUIControlUitility.ChangeUILabelColor(RewardedFameLabel, "ffffff");
        NGUIControlUitility.ChangeUILabelColor(EntryConditionLabel, "6dcff6");
        NGUIControlUitility.ChangeUILabelColor(RewardedCoinLabel, "ffffff");

        // The reward labels start blank until Refresh finds table entries for the selected
        // difficulty.
        RewardedFame = string.Empty;
        RewardedCoin = string.Empty;

		if(DifficultyMenu)
		{
            // Only a K2UIDifficultyMenu exposes OnItemSelected; a menu of any other type is left
            // without the handler.
            K2UIDifficultyMenu myDifficultMenu = DifficultyMenu as K2UIDifficultyMenu;

            if(myDifficultMenu != null)
                myDifficultMenu.OnItemSelected += OnDifficultChanged;
		}
	}	
	
	protected override void OnControlDespose ()
	{
		base.OnControlDespose();
		TitleLabel = null;
		DescriptionLabel = null;
		RewardLabel = null;
		RewardedFameLabel = null;
        EntryConditionLabel = null;
        RewardedCoinLabel = null;
		GoButtonLabel = null;
	}
	
	protected override void OnControlUpdate ()
	{
		base.OnControlUpdate();

		if(DifficultyMenu)
		{
            K2UIDifficultyMenu myDifficultMenu = DifficultyMenu as K2UIDifficultyMenu;
            
            if(myDifficultMenu != null)
                myDifficultMenu.OnItemSelected -= OnDifficultChanged;
		}

		// Refresh also runs on every update, so the labels follow the selection frame by frame.
		Refresh();
	}
	#endregion

	#region TransitionEffect API
	public override void Show ()
	{
		if(CachedTweenPosition != null)
			CachedTweenPosition.Play(true);

		// The advert is hidden while the panel is shown, and Hide puts it back at the bottom left.
		ITapjoyAD.HideAD();
		
		Refresh();
	}
	public override void Hide ()
	{
		ITapjoyAD.DisplayAD(ITapjoyAD.EAlign.LEFT_BOTTM);
	
		if(CachedTweenPosition != null)
			CachedTweenPosition.Play(false);
	}
	public override void ToParent ()
	{
		base.ToParent ();

		// -1 tells the main page manager that no challenge difficulty is chosen.
		if(K2MainUIManager)
			K2MainUIManager.ChallengeDifficulty = -1;
	}
	#endregion
	
	#region Event Handler
	public void OnDifficultChanged ()
	{
		Refresh();
	}
	#endregion

	public void Refresh ()
	{
		// -1 means there is no difficulty menu or no selection; the labels then keep their current
		// text.
		if(ChallengeDifficulty == -1)
			return;

		// Menu IDs start at 0 and table keys at 1, so selected ID 2 reads key 3. A gold percentage
		// of 50 shows as "50%". A missing key leaves that label unchanged.
		if(CommonData.ArenaRewardTable != null &&
			CommonData.ArenaRewardTable.m_mapEntry.ContainsKey(ChallengeDifficulty+1))
		{
			CArenaRewardEntry entry = CommonData.ArenaRewardTable.m_mapEntry[ChallengeDifficulty+1];
			float gold = entry.m_fGoldPercentage;
			RewardedFame = gold.ToString()+"%";
		}

        if (CommonData.ArenaConditionTable != null &&
			CommonData.ArenaConditionTable.m_mapEntry.ContainsKey(ChallengeDifficulty + 1))
        {
            CArenaConditionEntry entry = CommonData.ArenaConditionTable.m_mapEntry[ChallengeDifficulty + 1];
            int cost = entry.m_iSilver;

            RewardedCoin = cost.ToString();
        }
	}

	/// <summary>
	/// Starts a challenge game at the selected difficulty. When UnlockAll is set, or the condition
	/// table has no entry for this difficulty, no level check or charge is made.
	/// </summary>
	public void ActivateChallengeMode ()
	{
		if(LevelMenuManager && K2MainUIManager)
		{
            if (!K2UIMain.UnlockAll && CommonData.ArenaConditionTable != null &&
                CommonData.ArenaConditionTable.m_mapEntry.ContainsKey(ChallengeDifficulty + 1))
            {
                // Blocks a second tap from charging again; a refused entry clears it, so the
                // player can pick another difficulty and try again.
                if (bActivateChallengeMode) return;
                bActivateChallengeMode = true;

                CMainPlayer pc = K2MainUIManager.m_PC;
                
                // Without a player object the cost is neither checked nor charged, and the game
                // still starts.
                if (pc)
                {
                    CArenaConditionEntry entry = CommonData.ArenaConditionTable.m_mapEntry[ChallengeDifficulty + 1];
                    int cost = entry.m_iSilver;
                    int level = entry.m_iLevel;

                    //Check if arena entry level
                    if (pc.LV < level)
                    {
                        // The level check comes before spending, so a player below the required
                        // level is never charged. For a required level of 12, "%NUMBER%" in the
                        // message becomes "12".
                        K2MainUIManager.SystemUI.ShowMessageBox(mLevelUnlock.Replace("%NUMBER%", level.ToString()), string.Empty);
                        bActivateChallengeMode = false;
                        return;
                    }
                    else if (!pc.ExpendSilver(cost))
                    {
                        // A false result from ExpendSilver is treated as not enough silver, and
                        // the refusal message is shown.
                        K2MainUIManager.SystemUI.ShowMessageBox(mNotEnoughCoin, string.Empty);
                        bActivateChallengeMode = false;
                        return;
                    }

                    //Save
                    pc.SaveExpMoneyData();
                    // The player and prefs data are saved right after the charge, before the game
                    // starts.
                    MPlayerPrefab.Save();
                }
            }
			
			K2MainUIManager.ChallengeDifficulty = ChallengeDifficulty;
			K2MainUIManager.StartGame();
		}
	}
	
	/// <summary>
	/// The selected ID of DifficultyMenu, or -1 when no menu is assigned.
	/// </summary>
	public int ChallengeDifficulty
	{
		get 
		{
			if(DifficultyMenu)
				return DifficultyMenu.SelectedID;
			return -1;
		}
	}
	
	public string RewardedFame
	{
		set 
		{
			if(RewardedFameLabel)
				RewardedFameLabel.text = value;
		}
	}

    public string RewardedCoin
    {
        set
        {
            if (RewardedCoinLabel)
                RewardedCoinLabel.text = value;
        }
    }

	#region Localization API
	public override void OnLocalization (NGUIControlLocalization localization)
	{
		// Captions are rebuilt only when the language changes. ControlLanguage is updated before
		// the cast, so a localization that is not a K2UIControlLocalization marks the language as
		// applied without setting any text.
		if(localization.CurrentLanguage != ControlLanguage)
		{
			ControlLanguage = localization.CurrentLanguage;
			
			K2UIControlLocalization k2localization = localization as K2UIControlLocalization;
			
			if(k2localization == null)
				return;

			if(DescriptionLabel)
			{
				// Description text is scaled to 24 for "TW" and to 18 for every other language.
				if(localization.CurrentLanguage == "TW")
				{
					DescriptionLabel.cachedTransform.localScale = new Vector2(24.0f, 24.0f);
				}
				else
				{
					DescriptionLabel.cachedTransform.localScale = new Vector2(18.0f, 18.0f);
				}
			}

			if(GoButtonLabel)
			{
				GoButtonLabel.cachedTransform.localScale = new Vector2(24.0f, 24.0f);
			}

			TitleUICaption       = k2localization.GetUICaption(1000000);
			DescriptionUICaption = k2localization.GetUICaption(1000001);
            RewardUICaption = k2localization.GetUICaption(1000002);
            EntryConditionUICaption = k2localization.GetUICaption(1000003);
            GoButtonUICaption = k2localization.GetUICaption(1000004);

            // These two texts are used only for the refusal messages in ActivateChallengeMode.
            mLevelUnlock = k2localization.GetUICaption(1000105);
            mNotEnoughCoin = k2localization.GetUICaption(1000106);
		}
	}
	/// <summary>
	/// These caption setters skip labels that are unassigned or destroyed.
	/// </summary>
	protected string TitleUICaption
	{ set { if(TitleLabel) TitleLabel.text = value; } }
	protected string DescriptionUICaption
	{ set { if(DescriptionLabel) DescriptionLabel.text = value; } }
	protected string RewardUICaption
	{ set { if(RewardLabel) RewardLabel.text = value; } }
	protected string EntryConditionUICaption
	{ set { if(EntryConditionLabel) EntryConditionLabel.text = value; } }
	protected string GoButtonUICaption
	{ set { if(GoButtonLabel) GoButtonLabel.text = value; } }
	#endregion
}
