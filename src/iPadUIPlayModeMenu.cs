/*
 * Replaces the click handling of iOSUIPlayModeMenu for iPad without calling the base handler. Item
 * 0 behaves as in the base class. Items 1 and 2 open the level menu without hiding this menu, so
 * both stay on screen, and the level menu becomes ActiveControl. Item 3 hides this menu before
 * showing the challenge screen, which is the reverse of the base order. Messages are written with
 * Console.WriteLine instead of Debug.Log.
 */
using System;

public class iPadUIPlayModeMenu : iOSUIPlayModeMenu
{
    /// <summary>
    /// Because the base handler is never called, edits to the base switch do not reach the iPad
    /// menu.
    /// </summary>
    public override void OnMenuItemClick(Int32 id)
    {
        Boolean bModeChanged = false;

        if (!IsValid(id))
        {
            return;
        }

        switch (id)
        {
            case 0:
                {
                    if (K2MainUIManager && K2MainUIManager.ContinueGameWindow)
                    {
                        K2MainUIManager.ContinueGameWindow.ParentControl = this;

                        if (LevelMenuManager != null)
                        {
                            LevelMenuManager.Hide();
                        }

                        if (ChallengeModeManager != null)
                        {
                            ChallengeModeManager.Hide();
                        }

                        Hide();

                        K2MainUIManager.ContinueGameWindow.Show();

                        GameModeID = iOSUIK2MainPageUIManager.EGameModeID.undefined;
                        GameLevel = -1;

                        K2MainUIManager.ActiveControl = K2MainUIManager.ContinueGameWindow;
                    }
                }
                break;
            case 1:
                {
                    // The mode is set before GameLevel is read; this does not affect the check,
                    // which depends on GameLevel alone.
                    Console.WriteLine("Normal Mode");

                    GameModeID = iOSUIK2MainPageUIManager.EGameModeID.NormalMode;

                    bModeChanged = false;

                    // Coming from level 2, the level menu is swapped instead of shown again.
                    // Example: level 2 followed by a click on item 1 leads to SwapLevel, while
                    // level -1 leads to Show.
                    if (GameLevel == 2)
                    {
                        bModeChanged = true;
                    }

                    GameLevel = 1;

                    if (ChallengeModeManager != null)
                    {
                        ChallengeModeManager.Hide();
                    }

                    // Unlike the base class, this menu is not hidden here and stays visible next
                    // to the level menu.
                    if (LevelMenuManager != null)
                    {
                        LevelMenuManager.ParentControl = this;

                        if (bModeChanged)
                        {
                            LevelMenuManager.SwapLevel();
                        }
                        else
                        {
                            LevelMenuManager.Show();
                        }

                        if (K2MainUIManager)
                        {
                            K2MainUIManager.ActiveControl = LevelMenuManager;
                        }
                    }
                }
                break;
            case 2:
                {
                    Console.WriteLine("Hero Mode");

                    bModeChanged = false;

                    // Mirror of item 1: coming from level 1 counts as a change and leads to
                    // SwapLevel.
                    if (GameLevel == 1)
                    {
                        bModeChanged = true;
                    }

                    GameModeID = iOSUIK2MainPageUIManager.EGameModeID.NormalMode;
                    GameLevel = 2;

                    if (ChallengeModeManager != null)
                    {
                        ChallengeModeManager.Hide();
                    }

                    // As with item 1, this menu stays visible while the level menu opens at level
                    // 2.
                    if (LevelMenuManager != null)
                    {
                        LevelMenuManager.ParentControl = this;

                        if (bModeChanged)
                        {
                            LevelMenuManager.SwapLevel();
                        }
                        else
                        {
                            LevelMenuManager.Show();
                        }

                        if (K2MainUIManager)
                        {
                            K2MainUIManager.ActiveControl = LevelMenuManager;
                        }
                    }
                }
                break;
            case 3:
                {
                    Console.WriteLine("Challenge mode");

                    if (LevelMenuManager != null)
                    {
                        LevelMenuManager.Hide();
                    }

                    if (ChallengeModeManager != null)
                    {
                        ChallengeModeManager.ParentControl = this;

                        // Hidden before the challenge screen is shown; Hide still does nothing
                        // while a fold is pending.
                        Hide();

                        ChallengeModeManager.Show();

                        // The menu is hidden above, so only the challenge screen shows.
                        GameModeID = iOSUIK2MainPageUIManager.EGameModeID.ChallengeMode;
                        GameLevel = -1;

                        if (K2MainUIManager)
                        {
                            K2MainUIManager.ActiveControl = ChallengeModeManager;
                        }
                    }
                }
                break;
        }
    }
}
