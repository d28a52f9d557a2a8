/*
 * Registers a builder for every scene the game loads by name, including one per stage index read
 * from the StageData resource. Each builder assembles its scene from fresh GameObjects that carry
 * the game's components, with their fields and UI handlers wired. RegisterAll fills _worlds, and
 * SelectStage later reads it to build one world presenter and one stage grid per World element, so
 * registration must run before the stage select scene is built. Small helpers create named
 * objects, hidden groups and event-sending animators, and the layer constants are shared with
 * Host's collision setup and the stage scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using IxveRio.EgoProtocol;
using IxveRio.EgoProtocol.Ads;
using IxveRio.EgoProtocol.Data;
using IxveRio.EgoProtocol.Sound;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds each scene the game loads by name out of the game's own components, wired as the
/// scene files would wire them. Buttons are named Object.Method after the handler they call.
/// </summary>
public static partial class Scenes
{
    /// <summary>
    /// Physics layer numbers. Code that needs a mask shifts them: 1 &lt;&lt; TilesLayer is 256.
    /// </summary>
    public const int TilesLayer = 8, HeroLayer = 9, HeroBulletLayer = 10, ZoneLayer = 11;

    /// <summary>
    /// When the splash scene creates the sound player, it makes one SoundPlayer clip per name here.
    /// </summary>
    private static readonly string[] ClipNames =
    {
        "btnErr", "btnHi", "btnLo", "door", "gameover", "get_ammo", "gizmo", "no_ammo", "player_death", "robot_destroy",
        "shoot", "stage_exit", "stageclear_1", "stageclear_2", "stageclear_3", "stageclear_load", "switch", "teleport", "tile_move"
    };

    /// <summary>
    /// Stage index strings grouped by world, in document order. SelectStage builds World1, World2
    /// and so on from it.
    /// </summary>
    private static List<List<string>> _worlds = new List<List<string>>();

    public static void RegisterAll()
    {
        Engine.Register("SplashScreen", Splash);
        Engine.Register("Main menu", MainMenu);
        Engine.Register("Select stage", SelectStage);
        Engine.Register("New Stage clear", StageClear);
        Engine.Register("Options", Options);
        Engine.Register("Tutorial", Tutorial);
        Engine.Register("congrats", Congrats);
        Engine.Register("Story", Story);

        var data = new XmlDocument();
        data.LoadXml(Resources.Load<TextAsset>("StageData").text);
        // Cleared first so that running registration again does not add the worlds a second time.
        _worlds.Clear();
        foreach (XmlElement world in data.GetElementsByTagName("World"))
        {
            // For example, a World whose Stage elements have index attributes "a" and "b" adds the
            // list ["a", "b"] and registers both strings as scene names.
            var indices = world.GetElementsByTagName("Stage").Cast<XmlElement>().Select(s => s.GetAttribute("index")).ToList();
            _worlds.Add(indices);
            foreach (var index in indices)
            {
                var name = index;
                // Each delegate builds the same stage layout, passing its own index so Stage can
                // read that stage's data.
                Engine.Register(name, delegate { Stage(name); });
            }
        }
    }

    private static GameObject Make(string name, Transform parent, params Type[] types)
    {
        // Objects made with a null parent stay at the scene root.
        var go = new GameObject(name, types);
        if (parent != null)
        {
            go.transform.parent = parent;
        }
        return go;
    }

    private static T Add<T>(string name, Transform parent) where T : Component
    {
        // Each call creates a new object named name that holds just T. Names given here are what
        // Host's press and show commands see.
        return Make(name, parent).AddComponent<T>();
    }

    private static Text Label(string name, Transform parent, string text)
    {
        var label = Add<Text>(name, parent);
        label.text = text;
        return label;
    }

    private static Button Press(string name, Transform parent, Action click)
    {
        var button = Add<Button>(name, parent);
        button.onClick.AddListener(click);
        return button;
    }

    private static Toggle Switch(string name, Transform parent, Action<bool> changed)
    {
        var toggle = Add<Toggle>(name, parent);
        toggle.onValueChanged.AddListener(changed);
        return toggle;
    }

    private static RectTransform Inactive(string name, Transform parent)
    {
        var go = Make(name, parent);
        go.SetActive(false);
        // The object stays inactive, so Host treats everything under it as not visible until the
        // game activates it.
        return (RectTransform)go.transform;
    }

    private static CanvasGroup Hidden(GameObject go)
    {
        // Zero alpha alone makes Host.Visible hide everything beneath. The other two settings also
        // block interaction and raycasts.
        var group = go.AddComponent<CanvasGroup>();
        group.alpha = 0;
        group.interactable = false;
        group.blocksRaycasts = false;
        return group;
    }

    /// <summary>An animator whose clips send events: key (trigger or "parameter=value"), delay, method, repeated.</summary>
    private static Animator Clips(GameObject go, params object[] events)
    {
        var animator = go.AddComponent<Animator>();
        // Events come as flat triples, so the array length must be a multiple of three. For
        // example, ("Flash", 0.4, "FlashAnimationEndedCallback") adds one event. Convert.ToSingle
        // turns the double literals that callers pass into floats.
        for (var i = 0; i < events.Length; i += 3)
        {
            animator.AddEvent((string)events[i], Convert.ToSingle(events[i + 1]), (string)events[i + 2]);
        }
        return animator;
    }

    private static void Splash()
    {
        // The sound and ad managers are created only if none exist, so loading the splash scene
        // again does not add duplicates.
        if (UnityEngine.Object.FindObjectOfType<SoundPlayer>() == null)
        {
            var sound = Add<SoundPlayer>("SoundPlayer", null);
            // Six background tracks named music0 to music5.
            sound.BackgroundMusicTracks = Enumerable.Range(0, 6).Select(i => new AudioClip("music" + i, 90)).ToArray();
            sound.AudioClips = ClipNames.Select(n =>
            {
                var clip = new SoundPlayer.AudioClipData();
                clip.Name = n;
                clip.AudioClip = new AudioClip(n, 0.5f);
                return clip;
            }).ToArray();
        }
        if (UnityEngine.Object.FindObjectOfType<AdManager>() == null)
        {
            var ads = Add<AdManager>("AdManager", null);
            ads.UnityAdsGameID = "ego-protocol";
            ads.AdMobBannerID = "ego-protocol-banner";
        }
        Add<SplashScreen>("SplashScreen", null);
    }

    private static void MainMenu()
    {
        var menu = Add<MainMenu>("MainMenu", null);
        menu.MainMenuAnimator = menu.gameObject.AddComponent<Animator>();
        menu.Loading = Inactive("Loading", null);
        Label("Title", null, "Ego Protocol");
        Press("MainMenu.Play", null, menu.Play);
        Press("MainMenu.Options", null, menu.Options);
        Press("MainMenu.Tutorial", null, menu.Tutorial);
        Press("MainMenu.Credits", null, menu.Credits);
        Press("MainMenu.Quit", null, menu.Quit);
        // The buy-no-ads button is also kept in a field of the menu, unlike the other buttons.
        menu.NoAdsButton = Press("MainMenu.BuyNoAds", null, menu.BuyNoAds);
        Press("MainMenu.Consume", null, menu.Consume);
    }

    private static void SelectStage()
    {
        var select = Add<NewSelectStage>("NewSelectStage", null);
        var title = Label("ScreenTitle", null, "World Select");
        // The loading overlay starts transparent and lets raycasts through.
        var loading = Make("Loading", null).AddComponent<CanvasGroup>();
        loading.alpha = 0;
        loading.blocksRaycasts = false;
        select.TransformsToHide = new RectTransform[0];
        select.Presenters = new WorldPresenter[_worlds.Count];
        for (var w = 0; w < _worlds.Count; w++)
        {
            var name = "World" + (w + 1);
            var presenter = Make(name, null).AddComponent<WorldPresenter>();
            // Both the presenter and its stage grid start hidden, so none of their controls are
            // listed or pressable until the game reveals them.
            Hidden(presenter.gameObject);
            presenter.Title = Label(name + " title", presenter.transform, "");
            presenter.Stars = Label(name + " stars", presenter.transform, "");
            Press(name + ".Select", presenter.transform, presenter.Select);
            // The grid is a root object of its own, linked to its presenter only through
            // ButtonGrid.
            var grid = Make(name + " stages", null).AddComponent<StagesGridPresenter>();
            Hidden(grid.gameObject);
            grid.ScreenTitle = title;
            grid.WorldName = Label(name + " name", grid.transform, "");
            foreach (var index in _worlds[w])
            {
                var button = Make(index, grid.transform).AddComponent<NewStageButton>();
                button.Locked = Add<Image>(index + " locked", button.transform);
                button.Unlocked = Add<Image>(index + " unlocked", button.transform);
                button.Fill = Add<Image>(index + " stars", button.transform);
                button.StageNumber = Label(index + " number", button.transform, "");
                // The click button sits under the Unlocked image, so it is only reachable while
                // that image's object is active.
                Press(index + ".Click", button.Unlocked.transform, button.Click);
            }
            presenter.ButtonGrid = grid;
            select.Presenters[w] = presenter;
        }
        Press("NewSelectStage.Previous", null, select.Previous);
        Press("NewSelectStage.Next", null, select.Next);
        Press("NewSelectStage.Back", null, select.Back);
    }

    private static void StageClear()
    {
        var clear = Add<NewStageClear>("NewStageClear", null);
        clear.CenterArrowAnimator = Add<Animator>("CenterArrow", null);
        clear.MiddleArcAnimator = Add<Animator>("MiddleArc", null);
        clear.MiddleCircleAnimator = Add<Animator>("MiddleCircle", null);
        clear.TopPointerAnimator = Add<Animator>("TopPointer", null);
        clear.BottomPointerAnimator = Add<Animator>("BottomPointer", null);
        clear.LockShapeAnimator = Add<Animator>("LockShape", null);
        var fill = Make("OuterFill", null, typeof(ClearStageOuterFill));
        // One Ding event per star earned: StarsEarned=1 gives Ding1 at 0.5, 2 adds Ding2 at 0.8,
        // and 3 adds Ding3 at 1.1.
        clear.OuterFillAnimator = Clips(fill, "StarsEarned=1", 0.5, "Ding1", "StarsEarned=2", 0.5, "Ding1", "StarsEarned=2", 0.8, "Ding2",
            "StarsEarned=3", 0.5, "Ding1", "StarsEarned=3", 0.8, "Ding2", "StarsEarned=3", 1.1, "Ding3");
        clear.OuterFillImage = fill.AddComponent<Image>();
        clear.CurrentStageText = Label("CurrentStage", null, "");
        clear.PercentageText = Label("Stars", null, "");
        clear.GradeText = Label("Grade", null, "");
        clear.NextStageText = Label("NextStage", null, "");
        clear.LoadingScreen = Inactive("Loading", null);
        // The four menu buttons sit under this group, so Host can only see and press them while
        // its alpha and interactable allow it.
        clear.MenuContainer = Make("Menu", null).AddComponent<CanvasGroup>();
        Press("NewStageClear.Next", clear.MenuContainer.transform, clear.Next);
        Press("NewStageClear.Restart", clear.MenuContainer.transform, clear.Restart);
        Press("NewStageClear.Stages", clear.MenuContainer.transform, clear.Stages);
        Press("NewStageClear.Quit", clear.MenuContainer.transform, clear.Quit);
    }

    private static void Options()
    {
        var options = Add<OptionsScene>("OptionsScene", null);
        var frame = (RectTransform)Make("OptionsFrame", null).transform;
        options.OptionsFrame = frame;
        // Each toggle is named after the handler it calls, so Host's toggle command reaches that
        // handler.
        options.SfxToggle = Switch("OptionsScene.HandleSoundToggle", frame, options.HandleSoundToggle);
        options.MusicToggle = Switch("OptionsScene.HandleMusicToggle", frame, options.HandleMusicToggle);
        options.UiSwapToggle = Switch("OptionsScene.HandleUiSwapToggle", frame, options.HandleUiSwapToggle);
        options.ShadersToggle = Switch("OptionsScene.HandleShadersToggle", frame, options.HandleShadersToggle);
        Press("OptionsScene.UnlockAll", frame, options.UnlockAll);
        Press("OptionsScene.ClearProgress", frame, options.ClearProgress);
        Press("OptionsScene.Close", frame, options.Close);
        // Inactive until clear progress is asked for, so confirm and cancel cannot be pressed
        // before that.
        options.QuestionFrame = Inactive("QuestionFrame", null);
        Label("Question", options.QuestionFrame, "Clear all progress?");
        Press("OptionsScene.ConfirmClearProgress", options.QuestionFrame, options.ConfirmClearProgress);
        Press("OptionsScene.CancelClearProgress", options.QuestionFrame, options.CancelClearProgress);
    }

    private static void Tutorial()
    {
        var tutorial = Add<Tutorial>("Tutorial", null);
        tutorial.Screens = new TutorialScreen[3];
        string[] pages = { "Drag tiles to build the hero's path.", "Press the action button on action tiles.", "Find the switch, then the exit." };
        for (var i = 0; i < 3; i++)
        {
            tutorial.Screens[i] = Add<TutorialScreen>("Screen" + (i + 1), null);
            Label("Page" + (i + 1), tutorial.Screens[i].transform, pages[i]);
            // Only the first page starts active.
            tutorial.Screens[i].gameObject.SetActive(i == 0);
        }
        Press("Tutorial.Previous", null, tutorial.Previous);
        Press("Tutorial.Next", null, tutorial.Next);
        Press("Tutorial.Back", null, tutorial.Back);
    }

    private static void Congrats()
    {
        var congrats = Add<CongratsScreen>("CongratsScreen", null);
        congrats.TopText = Label("TopText", null, "Congratulations");
        congrats.MiddleText = Label("MiddleText", null, "All stages cleared");
        Press("CongratsScreen.OkClick", null, congrats.OkClick);
    }

    private static void Story()
    {
        var story = Add<StoryScene>("StoryScene", null);
        // The template object carries a Button, is named StoryEntry.Show, and becomes a prefab
        // once its image and two labels are added.
        var entry = Make("StoryEntry.Show", null, typeof(Button)).AddComponent<StoryEntryViewModel>();
        Add<Image>("Image", entry.transform);
        Label("TopText", entry.transform, "");
        Label("BottomText", entry.transform, "");
        story.EntryTemplate = Engine.MakePrefab(entry);
        story.List = (RectTransform)Make("List", null).transform;
        story.Content = Label("Content", null, "");
        Press("StoryScene.Back", null, story.Back);
    }
}
