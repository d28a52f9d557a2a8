/*
 * Drives the menus through Game's commands and checks output lines, PlayerPrefs and the save
 * folder. "wait" advances time, "press" and "toggle" act on a named handler, and "show" lists what
 * is on screen. Most tests first wait 1.6 seconds to get past the splash, which hands over to the
 * main menu at 1.5 seconds. Tests that play a stage use Game.Stage, which does that wait itself.
 */
using System.IO;
using System.Linq;
using IxveRio.EgoProtocol;
using IxveRio.EgoProtocol.Ads;
using IxveRio.EgoProtocol.Data;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class MenuTests
{
    [Fact]
    public void Launch_SeedsPrefsBuildsStageDataStartsAdsAndShowsMainMenuAfterOneAndAHalfSeconds()
    {
        using (var game = new Game())
        {
            // The main menu appears between 1.4 and 1.6 seconds. By then launch has seeded the
            // default prefs, written StageData.xml and initialized ads.
            game.Do("wait 1.4");
            Assert.False(game.Saw("scene Main menu"));
            game.Do("wait 0.2");
            Assert.True(game.Saw("scene Main menu"));
            Assert.Equal(1, PlayerPrefs.GetInt("Credits"));
            Assert.Equal("True", PlayerPrefs.GetString("Shaders"));
            Assert.Equal("False", PlayerPrefs.GetString("PanelsSwitched"));
            Assert.True(PlayerPrefs.HasKey("AdCounterPlayerDeaths"));
            Assert.True(File.Exists(Path.Combine(game.Folder, "StageData.xml")));
            Assert.True(game.Saw("log Unity Ads initialized"));
        }
    }

    [Fact]
    public void MainMenu_PlaysMenuMusicShowsBannerAndOpensEachScreen()
    {
        using (var game = new Game())
        {
            game.Do("wait 1.6");
            // Without noads owned, the menu shows the banner; the OwnedNoAds test checks the
            // opposite case.
            Assert.True(game.Saw("sound music0"));
            Assert.True(game.Saw("ad banner shown"));
            game.Do("press MainMenu.Credits");
            // With the Credits pref at its seeded 1, the congrats screen shows the game's title as
            // its top text.
            Assert.Contains("text TopText: Ego Protocol", game.Show());
            game.Do("press CongratsScreen.OkClick", "press MainMenu.Tutorial", "press Tutorial.Back", "press MainMenu.Options",
                "press OptionsScene.Close", "press MainMenu.Play");
            // Skip(3) passes over the three scene lines logged before congrats, so the rest must
            // be exactly the screens opened here. Each Back or Close returns to Main menu.
            Assert.Equal(new[] { "congrats", "Main menu", "Tutorial", "Main menu", "Options", "Main menu", "Select stage" },
                game.Lines.Where(l => l.StartsWith("scene ")).Skip(3).Select(l => l.Substring(6)).ToArray());
            // The short wait lets the stage selection screen start before its Back is pressed;
            // Quit is then read back through Engine.QuitRequested.
            game.Do("wait 0.1", "press NewSelectStage.Back", "press MainMenu.Quit");
            Assert.True(Engine.QuitRequested);
        }
    }

    [Fact]
    public void Congrats_KeepsItsOwnTextsOnceTheLastStageResetCredits()
    {
        using (var game = new Game())
        {
            game.Do("wait 1.6");
            // With Credits set to 0, the congrats screen keeps its own Congratulations text
            // instead of the title.
            PlayerPrefs.SetInt("Credits", 0);
            game.Do("press MainMenu.Credits");
            Assert.Contains("text TopText: Congratulations", game.Show());
        }
    }

    [Fact]
    public void BuyNoAds_TheStoreAnswersUnpaidSoAdsStay()
    {
        using (var game = new Game())
        {
            // The test store refuses both buying and consuming noads, so banner ads stay on and
            // the buy button is still listed.
            game.Do("wait 1.6", "press MainMenu.BuyNoAds", "press MainMenu.Consume");
            Assert.True(game.Saw("billing: the store did not sell noads"));
            Assert.True(game.Saw("billing: the store did not consume noads"));
            Assert.False(Game.Get<AdManager>().NoBannerAds);
            Assert.Contains("button MainMenu.BuyNoAds", game.Show());
        }
    }

    [Fact]
    public void OwnedNoAds_TurnsAdsOffHidesTheButtonAndConsumeRestarts()
    {
        using (var game = new Game())
        {
            // Owning noads before launch lets start-up find it. Both kinds of ad turn off, the
            // banner never shows and the buy button is hidden, while consuming it sends the game
            // back to the splash scene.
            GoogleIAB.OwnForTest("noads");
            game.Do("wait 1.6");
            Assert.True(Game.Get<AdManager>().NoBannerAds);
            Assert.True(Game.Get<AdManager>().NoInterstitialAds);
            Assert.False(game.Saw("ad banner shown"));
            Assert.DoesNotContain("button MainMenu.BuyNoAds", game.Show());
            game.Do("press MainMenu.Consume");
            Assert.True(game.Saw("scene SplashScreen"));
        }
    }

    [Fact]
    public void SelectStage_PagesWorldsRefusesALockedWorldAndLoadsAnUnlockedStage()
    {
        using (var game = new Game())
        {
            game.Do("wait 1.6");
            // Clearing D1S1 unlocks D1S2 but leaves World 2 locked, so selecting World 2 plays the
            // error sound.
            new StageRepository().SetStageCleared("D1S1", 10, 2, false);
            game.Do("press MainMenu.Play", "wait 0.1", "press NewSelectStage.Next");
            Assert.Contains("text World2 title: World 2", game.Show());
            game.Do("press World2.Select");
            Assert.True(game.Saw("sound btnErr"));
            game.Do("press NewSelectStage.Previous", "press World1.Select");
            var shown = game.Show();
            Assert.Contains("text D1S1 number: 1", shown);
            Assert.Contains("text D1S2 number: 2", shown);
            // D1S3 is still locked, so it lists no click button and shows its Locked child instead
            // of Unlocked.
            Assert.DoesNotContain("button D1S3.Click", shown);
            Assert.Equal(1, Game.Get<NewStageButton>().Fill.fillAmount);
            var locked = UnityEngine.Object.FindObjectsOfType<NewStageButton>().First(b => b.name == "D1S3");
            Assert.True(locked.Locked.gameObject.activeSelf);
            Assert.False(locked.Unlocked.gameObject.activeSelf);
            // Clicking an unlocked stage stores its index in CurrentIndex and loads the scene of
            // that name.
            game.Do("press D1S1.Click");
            Assert.True(game.Saw("scene D1S1"));
            Assert.Equal("D1S1", PlayerPrefs.GetString("CurrentIndex"));
        }
    }

    [Fact]
    public void Options_OpensOnANewSaveWithItsTogglesSetAndWritesThem()
    {
        using (var game = new Game())
        {
            game.Do("wait 1.6", "press MainMenu.Options");
            var shown = game.Show();
            // A new save opens Options with UI swap off and shaders on, as the seeded prefs say,
            // and no exception line appears.
            Assert.Contains("toggle OptionsScene.HandleUiSwapToggle: False", shown);
            Assert.Contains("toggle OptionsScene.HandleShadersToggle: True", shown);
            Assert.DoesNotContain(game.Lines, l => l.StartsWith("exception"));
            // Turning sound off is written to PlayerPrefs.txt as a tab-separated Sound line, and
            // later button sounds are reported as muted.
            game.Do("toggle OptionsScene.HandleSoundToggle", "toggle OptionsScene.HandleShadersToggle", "press OptionsScene.Close",
                "press MainMenu.Tutorial");
            Assert.Equal("False", PlayerPrefs.GetString("Shaders"));
            Assert.Contains("Sound\tFalse", File.ReadAllLines(Path.Combine(game.Folder, "PlayerPrefs.txt")));
            Assert.True(game.Saw("sound btnLo (muted)"));
        }
    }

    [Fact]
    public void ClearProgress_AsksFirstThenWipesStagesStoryAndAchievements()
    {
        using (var game = new Game())
        {
            game.Do("wait 1.6");
            new StageRepository().SetStageCleared("D1S1", 10, 2, true);
            AchievementManager.Jumps = 3;
            // Cancel keeps progress, so D1S2 stays open. Confirm wipes stars and unlocks, seen
            // story items and the stored achievement counters, which Init reads back as 0.
            game.Do("press MainMenu.Options", "press OptionsScene.ClearProgress", "press OptionsScene.CancelClearProgress");
            Assert.True(new StageRepository().GetStage("D1S2").Unlocked);
            game.Do("press OptionsScene.ClearProgress", "press OptionsScene.ConfirmClearProgress");
            Assert.False(new StageRepository().GetStage("D1S2").Unlocked);
            Assert.Equal(0, new StageRepository().GetStage("D1S1").StarsEarned);
            Assert.DoesNotContain(new StoryDataRepository().StoryItems, i => i.Seen);
            AchievementManager.Init();
            Assert.Equal(0, AchievementManager.Jumps);
        }
    }

    [Fact]
    public void UnlockAll_UnlocksEveryStage()
    {
        using (var game = new Game())
        {
            // UnlockAll writes to the saved stage data, since a repository constructed afterwards
            // finds every stage unlocked.
            game.Do("wait 1.6", "press MainMenu.Options", "press OptionsScene.UnlockAll");
            Assert.All(new StageRepository().GetStagesFlat(), s => Assert.True(s.Unlocked));
        }
    }

    [Fact]
    public void Tutorial_PagesWithinItsScreens()
    {
        using (var game = new Game())
        {
            // Three Next presses from the first page still leave Page3 shown, so paging stops at
            // the last page. Previous then shows Page2 with Page3 hidden.
            game.Do("wait 1.6", "press MainMenu.Tutorial", "press Tutorial.Next", "press Tutorial.Next", "press Tutorial.Next");
            Assert.Contains("text Page3: Find the switch, then the exit.", game.Show());
            game.Do("press Tutorial.Previous");
            var shown = game.Show();
            Assert.Contains("text Page2: Press the action button on action tiles.", shown);
            Assert.DoesNotContain(shown, l => l.StartsWith("text Page3"));
            game.Do("press Tutorial.Back");
            Assert.True(game.Saw("scene Main menu"));
        }
    }

    [Fact]
    public void Commands_RightAfterASceneLoadMeetTheStartedScene()
    {
        using (var game = new Game())
        {
            // Next comes in the same Do as the scene load, with no wait between, and still moves
            // the new tutorial to Page2.
            game.Do("wait 1.6", "press MainMenu.Tutorial", "press Tutorial.Next");
            var shown = game.Show();
            Assert.Contains("text Page2: Press the action button on action tiles.", shown);
            Assert.DoesNotContain(shown, l => l.StartsWith("text Page1"));
            // D1S1.Click and Pause also follow their loads with no wait. The game-over menu is not
            // open, so its Quit press only logs that there is no such button, and the stage shows
            // a hero line.
            game.Do("press Tutorial.Back", "press MainMenu.Play", "wait 0.1", "press World1.Select", "press D1S1.Click",
                "press PauseMenu.Pause", "press GameOverMenu.Quit");
            Assert.Contains(game.Show(), l => l.StartsWith("hero "));
            Assert.True(game.Saw("no button GameOverMenu.Quit"));
            Assert.DoesNotContain(game.Lines, l => l.StartsWith("exception"));
        }
    }

    [Fact]
    public void Story_ListsTheCollectedLogShowsTheChosenTextAndGoesBack()
    {
        using (var game = new Game())
        {
            game.Do("wait 1.6");
            new StageRepository().SetStageCleared("D1S1", 30, 1, true);
            // The Story scene reads this pref: from names the scene that Back returns to, and
            // index names the stage whose collected log is shown, here titled Engineer.
            PlayerPrefs.SetString("StorySceneQueryString", "?from=Main menu&index=D1S1");
            Application.LoadLevel("Story");
            game.Do("wait 0.1");
            var shown = game.Show();
            Assert.Contains("text TopText: Engineer", shown);
            Assert.Contains("text Content: The tiles move, but the unit never stops walking.", shown);
            game.Do("press StoryScene.Back");
            Assert.True(game.Saw("scene Main menu"));
        }
    }

    [Fact]
    public void Interstitial_ShowsOnTheRoutedButtonTheCounterReaches()
    {
        using (var game = new Game())
        {
            // Game.Stage loads D1S1 past its story and intro splashes. Five pause rounds show no
            // ad; the sixth shows the interstitial, resets AdCounterPlayerDeaths to 0 and hides
            // the banner.
            game.Stage("D1S1");
            for (var i = 0; i < 5; i++)
            {
                game.Do("press PauseMenu.Pause", "press PauseMenu.Unpause");
            }
            Assert.False(game.Saw("ad interstitial shown"));
            game.Do("press PauseMenu.Pause", "press PauseMenu.Unpause");
            Assert.True(game.Saw("ad interstitial shown"));
            Assert.Equal(0, PlayerPrefs.GetInt("AdCounterPlayerDeaths"));
            Assert.True(game.Saw("ad banner hidden"));
        }
    }

    [Fact]
    public void Interstitial_IsNeverShownWhereAdsAreUnsupported()
    {
        using (var game = new Game())
        {
            // Marking ads unsupported before the stage loads turns interstitials off, so six
            // rounds, which were enough in the test above, show none.
            Advertisement.isSupported = false;
            game.Stage("D1S1");
            for (var i = 0; i < 6; i++)
            {
                game.Do("press PauseMenu.Pause", "press PauseMenu.Unpause");
            }
            Assert.True(Game.Get<AdManager>().NoInterstitialAds);
            Assert.False(game.Saw("ad interstitial shown"));
        }
    }
}
