/*
 * A window that offers to resume a saved game. Show reads the saved level, wave and difficulty,
 * fills the chapter caption, map image and wave text, and slides in only when a save exists.
 * Continue records which scene loads next and opens either the equipment suggestion page or the
 * loading page. OnLocalization builds the index-aligned map name and image lists that GameMapID
 * reads, so it must run before Show for those captions to appear. Cancel hands control back to the
 * parent window.
 */
using UnityEngine;
using System.Collections.Generic;
/*
 content of the window.
 chapter image. number
 chapter number and difficult
 wave number (1 - 10)

*/
[RequireComponent (typeof (TweenPosition))]
public class iOSUIContinueGameWindow : NGUITweenPositionControl
{
	public iOSUIK2MainPageUIManager K2MainUIManger;
	public UISprite MapImage;
	public NGUIControlLabel TitleLabel;
	public NGUIControlLabel ContinueGameLabel;
	public NGUIControlLabel CancelLabel;
	public NGUIControlLabel ChapterNameLabel;
	public NGUIControlLabel WaveCountLabel;
	
	/// <summary>
	/// Difficulty text appended to the chapter name; GameDifficulty sets it.
	/// </summary>
	private string mDifficulty;
	protected string mWaveCountUICaption;
	

	/// <summary>
	/// Index i of the names and images lists belongs to map ID i; after OnLocalization each holds
	/// seven entries.
	/// </summary>
	protected List<string> GameMapNames = new List<string>();
	protected List<string> GameMapImageIDs = new List<string>();
	protected List<string> GameMapDifficulties = new List<string>();	

	
	protected override void OnControlStart ()
	{
		base.OnControlStart ();
		
		// Falls back to the parent control when no manager is assigned in the inspector.
		if(K2MainUIManger == null)
		{
			K2MainUIManger = ParentControl as iOSUIK2MainPageUIManager;
		}		
	}
	
	protected override void OnControlDespose ()
	{
		base.OnControlDespose ();
		
		MapImage = null;
		TitleLabel = null;
		ContinueGameLabel = null;
		CancelLabel = null;
		ChapterNameLabel = null;
		WaveCountLabel = null;
	}
	
	public override void Show ()
	{
		// A stored level of 0, or no stored value, means there is nothing to continue, and the
		// window stays hidden.
		int iContinue_Level = MPlayerPrefab.GetInt("Continue_Level", 0);
		if (iContinue_Level == 0)
		{
			return;
		}
		
		// Saved waves count across chapters in blocks of ten. Wave 23 on level 2 shows wave
		// (23-1)%10+1 = 3 and map ID (2-1)*3 + 22/10 = 5.
		int iContinue_Level1 = MPlayerPrefab.GetInt("Continue_Level", 1);
		int iContinue_Wave1 = MPlayerPrefab.GetInt("Continue_Wave", 1);
		// The difficulty is set before GameMapID because the chapter caption includes mDifficulty.
		GameDifficulty = MPlayerPrefab.GetInt("Continue_Onslaught", 1);
		GameWave = (iContinue_Wave1 - 1) % 10 + 1;
	    GameMapID = (iContinue_Level1 - 1) * 3 + (iContinue_Wave1 - 1) / 10;
			
		TweenToPosition(ShowPosition);
	}
	
	public void Continue ()
	{
		MPlayerPrefab.SetInt("Selected_Continue", 1);

		int iContinue_Wave = MPlayerPrefab.GetInt("Continue_Wave", 1);
		string sScene = CommonData.FightingScene(MPlayerPrefab.GetInt("Continue_Level", 1), iContinue_Wave);
			
		// On the first wave of a ten-wave block (1, 11, 21) with a logged-in account, HelpPage is
		// loaded first and the fight scene is kept under NextFightingScene. Otherwise the fight
		// scene becomes the next loading page directly.
		if (iContinue_Wave % 10 == 1 && CAccount.isLoggedIn)
		{
			MPlayerPrefab.SetString("NextFightingScene", sScene);
			MPlayerPrefab.SetString("NextLoadingPage", "HelpPage");
		}
		else
		{
			MPlayerPrefab.SetString("NextLoadingPage", sScene);
		}
		
		// SuggestPlayerEquip receives the difficulty, the fight index and the next loading page
		// just stored; a true result sends the player to SuggestPage first.
		if (K2MainUIManger.SuggestPlayerEquip(MPlayerPrefab.GetInt("Continue_Onslaught", 1), CommonData.FightingIndex(MPlayerPrefab.GetInt("Continue_Level", 1), iContinue_Wave), MPlayerPrefab.GetString("NextLoadingPage")))
		{
			CommonData.LoadScene("SuggestPage");
		}
		else
		{
			CommonData.LoadScene("LoadingPage");
		}
		
	}
	public void Cancel ()
	{
		ToParent();
		
		if(K2MainUIManger)
		{
			// After ToParent, the parent becomes the main page manager's active control.
			K2MainUIManger.ActiveControl = ParentControl as NGUIVisibleControlBase;
		}
	}
	
	//Logic
	public int GameMapID {
		set 
		{
			// IDs outside the lists change nothing, and before OnLocalization has filled them
			// every ID is outside.
			if(value >= 0 && value < GameMapNames.Count)
			{
				ChapterNameUICaption = GameMapNames[value] + " - " + mDifficulty;
				MapImageID = GameMapImageIDs[value];
			}
		}
	}
	
	public int GameWave {
		set {
			// mWaveCountUICaption carries a %NUMBER% placeholder; wave 3 replaces it with "3".
			WaveCountUICaption = mWaveCountUICaption.Replace("%NUMBER%", value.ToString());
		}
	}
	
	public int GameDifficulty {
		// A prefix caption from CommonData followed by the number, so difficulty 2 gives that
		// prefix and then "2".
		set { mDifficulty = CommonData.UIContent(1000001) + value.ToString();}
	}

	
	//Local UI Caption
	protected string MapImageID {
		set { if(MapImage)
		{
			// A null or empty sprite name hides the image instead of showing a blank sprite.
			if(string.IsNullOrEmpty(value))
			{
				MapImage.enabled = false;
			}
			else
			{
				MapImage.spriteName = value;
				MapImage.enabled = true;
			}
		}
	}
}

protected string TitleUICaption {
	set { if(TitleLabel) TitleLabel.text = value;}
}

protected string ContinueGameUICaption {
	set { if(ContinueGameLabel) ContinueGameLabel.text = value;}
}

protected string CancelUICaption {
	set { if(CancelLabel) CancelLabel.text = value;}
}

protected string ChapterNameUICaption {
	set { if(ChapterNameLabel) ChapterNameLabel.text = value;}
}

protected string WaveCountUICaption {
	set { if(WaveCountLabel) WaveCountLabel.text = value;}
}

public override void OnLocalization (NGUIControlLocalization localization)
{
	// Lists and captions are rebuilt only when the language changes. Clearing first keeps each
	// list at its fixed length instead of growing with every change.
	if(localization.CurrentLanguage != ControlLanguage)
	{
		ControlLanguage = localization.CurrentLanguage;
		
		K2UIControlLocalization k2localization = localization as K2UIControlLocalization;
		
		if(k2localization == null)
			return;
		
		GameMapNames.Clear();
		GameMapImageIDs.Clear();
		GameMapDifficulties.Clear();

		GameMapNames.Add(k2localization.GetUICaption(1000201));
		GameMapNames.Add(k2localization.GetUICaption(1000202));
		GameMapNames.Add(k2localization.GetUICaption(1000203));
		GameMapNames.Add(k2localization.GetUICaption(1000204));
		GameMapNames.Add(k2localization.GetUICaption(1000205));
		GameMapNames.Add(k2localization.GetUICaption(1000206));
		GameMapNames.Add(k2localization.GetUICaption(1000207));
		
		GameMapImageIDs.Add(k2localization.GetUICaption(1000208));
		GameMapImageIDs.Add(k2localization.GetUICaption(1000209));
		GameMapImageIDs.Add(k2localization.GetUICaption(1000210));
		GameMapImageIDs.Add(k2localization.GetUICaption(1000211));
		GameMapImageIDs.Add(k2localization.GetUICaption(1000212));
		GameMapImageIDs.Add(k2localization.GetUICaption(1000213));
		GameMapImageIDs.Add(k2localization.GetUICaption(1000214));
		
		GameMapDifficulties.Add(k2localization.GetUICaption(1000100));
		GameMapDifficulties.Add(k2localization.GetUICaption(1000101));
		GameMapDifficulties.Add(k2localization.GetUICaption(1000102));
		GameMapDifficulties.Add(k2localization.GetUICaption(1000103));
		GameMapDifficulties.Add(k2localization.GetUICaption(1000104));

		// The wave template that GameWave fills in.
		mWaveCountUICaption = k2localization.GetUICaption(1000400);
		
		TitleUICaption			= k2localization.GetUICaption(20101);
		ContinueGameUICaption	= k2localization.GetUICaption(1000004);
		CancelUICaption			= k2localization.GetUICaption(100000001);		
	}
}
}
