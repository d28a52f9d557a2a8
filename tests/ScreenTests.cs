/*
 * Builds screens by hand inside Engine.Build from GameObjects made by Child, then waits a moment
 * so their start-up runs before checking texts, sprites, prefs and output lines. The two screens
 * that read stage data first wait 1.6 seconds, so launch has seeded prefs and built StageData.xml.
 * Other tests set prefs or the test store before Build, so start-up sees them.
 */
using System;
using System.Linq;
using IxveRio.EgoProtocol;
using IxveRio.EgoProtocol.Data;
using IxveRio.EgoProtocol.Sound;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Screens no scene name reaches, each set up here as its scene would set it up.
/// </summary>
public class ScreenTests
{
    /// <summary>
    /// Creates a GameObject with the given name, parents it under parent's transform when a parent
    /// is given, and adds the component T.
    /// </summary>
    private static T Child<T>(string name, Component parent) where T : Component
    {
        var go = new GameObject(name);
        if (parent != null)
        {
            go.transform.parent = parent.transform;
        }
        return go.AddComponent<T>();
    }

    [Fact]
    public void SelectStage_InitsItsWorldContainersPagesAndAStageButtonLoadsItsStage()
    {
        using (var game = new Game())
        {
            game.Do("wait 1.6");
            SelectStage select = null;
            var sprites = new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite() };
            Engine.Build(delegate
            {
                select = Child<SelectStage>("SelectStage", null);
                select.Loading = (RectTransform)new GameObject("Loading").transform;
                select.Loading.gameObject.SetActive(false);
                // Five worlds of nine buttons make the 45 stages. Small image i sits at x = i, so
                // the indicator's x tells which world is shown.
                select.DeckSprites = Enumerable.Range(0, 5).Select(i => new Sprite()).ToArray();
                select.DeckImage = Child<Image>("Deck", null);
                select.Indicator = (RectTransform)new GameObject("Indicator").transform;
                select.SmallImages = Enumerable.Range(0, 5).Select(i => Child<Image>("Small" + i, null)).ToArray();
                for (var i = 0; i < 5; i++)
                {
                    select.SmallImages[i].transform.position = new Vector3(i, 0, 0);
                    var container = Child<WorldContainer>("Container", null);
                    container.Title = Child<Text>("Title", container);
                    for (var s = 0; s < 9; s++)
                    {
                        var stage = Child<StageButton>("Stage", container);
                        stage.gameObject.AddComponent<Image>();
                        stage.gameObject.AddComponent<Button>();
                        Child<Text>("Number", stage);
                        stage.Locked = sprites[0];
                        stage.ZeroStars = sprites[1];
                        stage.ThreeStars = sprites[2];
                    }
                }
            });
            // After start-up the first container shows World 1. D1S1, open but with no stars,
            // takes the ZeroStars sprite, and the locked D1S2 takes the Locked sprite.
            game.Do("wait 0.1");
            var first = Game.Get<WorldContainer>();
            Assert.Equal("World 1", first.Title.text);
            Assert.Same(sprites[1], first.Buttons[0].GetComponent<Image>().sprite);
            Assert.Same(sprites[0], first.Buttons[1].GetComponent<Image>().sprite);
            // Next moves to World 2, whose first button is numbered 10, and moves the indicator to
            // small image 1 at x = 1.
            select.Next();
            Assert.Equal("World 2", Game.Get<WorldContainer>().Title.text);
            Assert.Equal("10", Game.Get<WorldContainer>().Buttons[0].GetComponentInChildren<Text>().text);
            Assert.Equal(1, select.Indicator.position.x);
            select.Previous();
            // Story, called with World 1 shown again, stores a query that returns to Main menu and
            // names D1S1.
            select.Story();
            Assert.Equal("?from=Main menu&index=D1S1", PlayerPrefs.GetString("StorySceneQueryString"));
            var index = PlayerPrefs.GetString("CurrentIndex");
            // Clicking the locked button leaves CurrentIndex unchanged. Clicking D1S1 stores it,
            // sets ShowIntroSplash and loads the stage once a frame has passed.
            first.Buttons[1].GetComponent<Button>().onClick.Invoke();
            Assert.Equal(index, PlayerPrefs.GetString("CurrentIndex"));
            first.Buttons[0].GetComponent<Button>().onClick.Invoke();
            game.Do("wait 0.02");
            Assert.True(game.Saw("scene D1S1"));
            Assert.Equal("D1S1", PlayerPrefs.GetString("CurrentIndex"));
            Assert.Equal("true", PlayerPrefs.GetString("ShowIntroSplash"));
        }
    }

    [Fact]
    public void StageClear_LightsItsStarsInTurnThenEarnsTheStageAchievements()
    {
        using (var game = new Game())
        {
            game.Do("wait 1.6");
            // D1S1 is cleared in 30 seconds with both coins; the screen shows these against the
            // 60-second limit and the stage's two coins.
            new StageRepository().SetStageCleared("D1S1", 30, 2, false);
            PlayerPrefs.SetString("CurrentIndex", "D1S1");
            StageClear clear = null;
            Text achievement = null;
            Engine.Build(delegate
            {
                clear = Child<StageClear>("StageClear", null);
                clear.CurrentStageTextField = Child<Text>("Current", null);
                clear.StatsTimeText = Child<Text>("Time", null);
                clear.StatsCoinsText = Child<Text>("Coins", null);
                clear.Images = Enumerable.Range(0, 3).Select(i => Child<Image>("Star", null)).ToArray();
                clear.On = new Sprite();
                clear.Loading = (RectTransform)new GameObject("Loading").transform;
                var presenter = Child<AchievementPresenter>("Presenter", null);
                // The event added here calls AnimationEndedCallback 2 seconds into Show. The waits
                // below rely on it to pass from one achievement to the next.
                presenter.gameObject.AddComponent<Animator>().AddEvent("Show", 2, "AnimationEndedCallback");
                achievement = Child<Text>("Achievement", presenter);
            });
            game.Do("wait 0.1");
            Assert.Equal("Stage 1 Clear", clear.CurrentStageTextField.text);
            Assert.Equal("30 / 60", clear.StatsTimeText.text);
            Assert.Equal("2 / 2", clear.StatsCoinsText.text);
            // Stars light one at a time: 1.1 seconds after start-up only the first is on, and at
            // 1.8 all three are on, with the first achievement shown.
            game.Do("wait 1");
            Assert.Equal(new[] { true, false, false }, clear.Images.Select(i => i.sprite == clear.On).ToArray());
            game.Do("wait 0.7");
            Assert.All(clear.Images, i => Assert.Same(clear.On, i.sprite));
            Assert.Equal("First clear", achievement.text);
            // After the 2-second Show event, Perfect stage replaces First clear.
            game.Do("wait 2.1");
            Assert.Equal("Perfect stage", achievement.text);
            // Story here writes the same query as the selection screen and loads the Story scene a
            // frame later.
            clear.Story();
            game.Do("wait 0.02");
            Assert.Equal("?from=Main menu&index=D1S1", PlayerPrefs.GetString("StorySceneQueryString"));
            Assert.True(game.Saw("scene Story"));
        }
    }

    [Fact]
    public void ActionButton_ShowsTheActionSpriteAndPushesOnlyWhileVisible()
    {
        using (var game = new Game())
        {
            ActionButton button = null;
            Engine.Build(delegate
            {
                button = Child<ActionButton>("ActionButton", null);
                button.gameObject.AddComponent<Animator>();
                button._image = Child<Image>("Image", button);
                button.JumpAction = new Sprite();
            });
            game.Do("wait 0.02");
            var pushes = 0;
            button.OnPush += (s, e) => pushes++;
            // Push before Show and after Hide raises nothing, so the one push counted is the one
            // made while visible. Show also sets the action's sprite and the Animator's Visible
            // flag, and Hide deactivates the image.
            button.Push();
            button.Show(TileAction.Jump);
            Assert.Same(button.JumpAction, button._image.sprite);
            Assert.True(button.GetComponent<Animator>().GetBool("Visible"));
            button.Push();
            button.Hide();
            button.Push();
            Assert.Equal(1, pushes);
            Assert.False(button._image.gameObject.activeSelf);
        }
    }

    [Fact]
    public void BGMPlayer_PlaysAClampedTrackMutedByTheMusicSetting()
    {
        using (var game = new Game())
        {
            // The Music pref is set before the player starts, so it starts muted.
            PlayerPrefs.SetString("Music", "False");
            BGMPlayer player = null;
            Engine.Build(delegate
            {
                player = Child<BGMPlayer>("BGM", null);
                player.MusicTracks = new[] { new AudioClip("menu", 60), new AudioClip("world", 60) };
            });
            game.Do("wait 0.02");
            Assert.True(player.Muted);
            // With two tracks, asking for track 5 clamps to the last index, 1. The muted player
            // still counts as playing, and its output line is marked muted.
            player.Play(5);
            Assert.Equal(1, player.CurrentTrack);
            Assert.True(player.IsPlaying);
            Assert.True(game.Saw("sound world (muted)"));
            player.Stop();
            Assert.False(player.IsPlaying);
        }
    }

    [Fact]
    public void IabWrapper_ReportsBillingAndAnOwnedNoAds()
    {
        using (var game = new Game())
        {
            IAB_Wrapper wrapper = null;
            // Owning noads before the wrapper starts lets its start-up report billing support and
            // the bought state. TestPurchse then tries a purchase, which the test store refuses.
            GoogleIAB.OwnForTest("noads");
            Engine.Build(delegate
            {
                wrapper = Child<IAB_Wrapper>("IAB", null);
                wrapper.BillingSupportedText = Child<Text>("Billing", null);
                wrapper.NoAdsBoughtText = Child<Text>("NoAds", null);
            });
            game.Do("wait 0.1");
            Assert.Equal("Billing is supported", wrapper.BillingSupportedText.text);
            Assert.Equal("NO ADS BOUGHT", wrapper.NoAdsBoughtText.text);
            wrapper.TestPurchse();
            Assert.True(game.Saw("billing: the store did not sell noads"));
        }
    }

    [Fact]
    public void FollowMouse_FollowsThePointerOnTheZeroPlane()
    {
        using (var game = new Game())
        {
            FollowMouse follower = null;
            Engine.Build(delegate
            {
                Child<Camera>("Camera", null);
                follower = Child<FollowMouse>("Follower", null);
            });
            // With a camera present, the mouse at (3, 4, 5) puts the follower at (3, 4, 0). x and
            // y follow the pointer and z stays 0, while the logged vector keeps z = 5.
            Input.mousePosition = new Vector3(3, 4, 5);
            game.Do("wait 0.02");
            Assert.Equal(new Vector3(3, 4, 0), follower.transform.position);
            Assert.True(game.Saw("log (3.0, 4.0, 5.0)"));
        }
    }
}
