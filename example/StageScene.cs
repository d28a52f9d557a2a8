/*
 * Builds the stage scene the same way for every stage index, taking only the mechanics type from
 * the stored stage data. It sets up the camera and light, a 3 by 3 grid of tiles with floor
 * colliders, the hero, items and hazards placed in tile-local coordinates, and the in-game UI.
 * Everything a tile carries is parented to that tile, so it moves with it. StageEngine and the
 * other components receive the objects they use through their fields. Buttons follow the
 * Object.Method naming that Host's press command relies on.
 */
using IxveRio.EgoProtocol;
using IxveRio.EgoProtocol.Data;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// The stage scene, one layout for every stage index (README, "The stage"). Tiles are 8 units
/// wide, centred at x -8/0/8 and, rows 1 to 3, at y 8/0/-8; each floor's top lies 3 below its
/// tile's centre, where the hero stands 1.9 below it.
/// </summary>
public static partial class Scenes
{
    private static void Stage(string index)
    {
        // Only MechanicsType is read from this data, further down.
        var data = new StageRepository().GetStage(index);

        var camera = Add<Camera>("Main Camera", null);
        camera.tag = "MainCamera";
        camera.gameObject.AddComponent<AspectRatioCamera>();
        var bloom = camera.gameObject.AddComponent<CameraBloom>();
        bloom.Bloom = camera.gameObject.AddComponent<BloomOptimized>();
        var light = Make("Light", null, typeof(Light)).AddComponent<LightSettings>();
        light.Settings = new LightSettings.Setting[4];
        // One setting per MechanicsType value 0 to 3, with intensity rising by a quarter each
        // time: 1, 1.25, 1.5, 1.75.
        for (var m = 0; m < 4; m++)
        {
            light.Settings[m] = new LightSettings.Setting();
            light.Settings[m].Mechanics = (MechanicsType)m;
            light.Settings[m].Intensity = 1 + 0.25f * m;
            light.Settings[m].BounceIntensity = 1;
            light.Settings[m].Color = Color.white;
        }
        Add<PlayerInputManager>("PlayerInputManager", null);

        // Indexed [row - 1, column - 1]. Row 1 holds Start, Jump and Halt, the bottom-right tile
        // is Shoot, and the rest do nothing.
        TileAction[,] actions =
        {
            { TileAction.Start, TileAction.Jump, TileAction.Halt },
            { TileAction.Nothing, TileAction.Nothing, TileAction.Nothing },
            { TileAction.Nothing, TileAction.Nothing, TileAction.Shoot }
        };
        // Sized 4 by 4 so the indices match the 1-based Row and Column. Row 0 and column 0 stay
        // unused.
        var tiles = new Tile[4, 4];
        for (var row = 1; row <= 3; row++)
        {
            for (var column = 1; column <= 3; column++)
            {
                var go = Make("Tile " + row + " " + column, null);
                go.layer = TilesLayer;
                // For example, row 1, column 3 gives (8, 8) and row 3, column 1 gives (-8, -8).
                go.transform.position = new Vector3((column - 2) * 8, (2 - row) * 8, 0);
                var tile = go.AddComponent<Tile>();
                tile.Row = row;
                tile.Column = column;
                tile.ActionType = actions[row - 1, column - 1];
                // Row 3, column 2 is the single blank tile. It gets no floor below, and it alone
                // keeps its full-tile collider enabled.
                tile.BlankTile = row == 3 && column == 2;
                tile.TileContents = new Tile.TileContent[0];
                go.GetComponent<BoxCollider>().size = new Vector3(8, 8, 2);
                go.GetComponent<BoxCollider>().enabled = tile.BlankTile;
                tiles[row, column] = tile;
            }
        }
        // Floor spans are tile-local x ranges within -4 to 4. Tile 1,2 has a gap between -1.5 and
        // 1.5, tile 1,3 ends at 1, and tile 3,1 starts at -2 because the trap ledge supplies -4 to
        // -2.
        Floor(tiles[1, 1], -4, 4);
        Floor(tiles[1, 2], -4, -1.5f);
        Floor(tiles[1, 2], 1.5f, 4);
        Floor(tiles[1, 3], -4, 1);
        Floor(tiles[2, 1], -4, 4);
        Floor(tiles[2, 2], -4, 4);
        Floor(tiles[2, 3], -4, 4);
        Floor(tiles[3, 1], -2, 4);
        Floor(tiles[3, 3], -4, 4);
        // The step starts as a 1-wide floor centred at x -2. It is then lowered and given half the
        // height, so its top sits at -2.5, half a unit above the floor tops at -3.
        var step = Floor(tiles[2, 2], -2.5f, -1.5f);
        step.transform.localPosition = new Vector3(-2, -2.75f, 0);
        step.size = new Vector3(1, 0.5f, 2);
        // The two walls at x -12.5 and 12.5 are 1 wide and 24 tall. They sit just outside the
        // grid's outer edges at ±12 and span all three rows.
        for (var side = -1; side <= 1; side += 2)
        {
            var wall = Make("Wall", null, typeof(BoxCollider));
            wall.layer = TilesLayer;
            wall.transform.position = new Vector3(12.5f * side, 0, 0);
            wall.GetComponent<BoxCollider>().size = new Vector3(1, 24, 2);
        }

        var hero = Make("Hero", null, typeof(BoxCollider));
        hero.layer = HeroLayer;
        // Start point: the centre of tile 1,1 at (-8, 8), moved 2 left and 1.9 down, which puts
        // the hero on that tile's floor.
        hero.transform.position = new Vector3(-10, 6.1f, 0);
        hero.GetComponent<BoxCollider>().size = new Vector3(1, 2, 1);
        hero.AddComponent<SpriteRenderer>().enabled = false;
        var character = hero.AddComponent<CharacterAI>();
        // This is a layer mask, not a layer number: 1 << 8 is 256.
        hero.GetComponent<CharacterPhysics>().TilesLayer = 1 << TilesLayer;
        // TeleportIn appears twice, so one clip fires the teleport-in callback at 0.5 and the
        // teleport-out callback at 1.
        Clips(hero, "Appear", 0.5, "AppearOnStageAnimationEndedCallback", "Dead", 1, "DeathAnimationCallback",
            "Shoot", 0.5, "ShootingAnimationEndedCallback", "TeleportIn", 0.5, "TeleportInEndedCallback",
            "TeleportIn", 1, "TeleportOutEndedCallback", "ExitStage", 1.5, "ExitStageAnimationEndedCallback", "Walking", 0.3, "StepCallback");
        // Hero bullets go on HeroBulletLayer, which Host.Start keeps from colliding with the hero
        // and with zones.
        hero.AddComponent<CharacterShooting>().Bullet = BulletPrefab("HeroBullet", HeroBulletLayer, 0.3f);
        hero.GetComponent<CharacterShooting>().Bullet.tag = "CharacterBullet";
        hero.AddComponent<AudioSource>().clip = new AudioClip("step", 0.2f);
        hero.AddComponent<CharacterWalkSoundPlayer>();
        Make("Jet", hero.transform, typeof(ParticleSystem)).AddComponent<JetParticels>();
        character.NoAmmoAnimator = Add<Animator>("NoAmmo", hero.transform);

        // Items are placed by tile-local x. Exit and Spikes stay after being collected instead of
        // clearing.
        Item(tiles[1, 1], "Gizmo", 2, ItemType.Gizmo);
        Item(tiles[2, 3], "Gizmo", -2, ItemType.Gizmo);
        Item(tiles[1, 2], "Ammo", -3, ItemType.Ammo);
        Item(tiles[1, 3], "Switch", -2, ItemType.Switch);
        Item(tiles[2, 1], "Exit", 0, ItemType.Exit).ClearOnCollected = false;
        Item(tiles[1, 1], "Spikes", -3.5f, ItemType.Spikes).ClearOnCollected = false;
        Item(tiles[3, 1], "StoryLog", 3, ItemType.StoryLog);
        // The two teleports point at each other, so each knows its partner.
        var teleportA = Item<TeleportItem>(tiles[3, 1], "TeleportA", 1, ItemType.Gizmo);
        var teleportB = Item<TeleportItem>(tiles[2, 1], "TeleportB", -3, ItemType.Gizmo);
        teleportA.Other = teleportB;
        teleportB.Other = teleportA;

        var trap = Make("TrapLedge", tiles[3, 1].transform, typeof(BoxCollider));
        trap.transform.localPosition = new Vector3(-3, -2.5f, 0);
        trap.GetComponent<BoxCollider>().size = new Vector3(2, 1, 1);
        trap.GetComponent<BoxCollider>().isTrigger = true;
        Clips(trap, "Clear", 0.5, "FadeAnimationEndedCallback");
        // The ledge's own floor piece fills tile 3,1 from -4 to -2 and is handed to the trap as
        // FloorCollider.
        trap.AddComponent<TrapLedgeItem>().FloorCollider = Floor(tiles[3, 1], -4, -2);

        var cannon = Make("Cannon", tiles[3, 3].transform);
        cannon.transform.localPosition = new Vector3(-3.5f, 1, 0);
        // Cannon bullets use layer 0, unlike the hero's.
        cannon.AddComponent<Cannon>().Bullet = BulletPrefab("CannonBullet", 0, 0.4f);
        Clips(cannon).AddLoop(2, "Shoot");

        var fakeWall = Make("FakeWall", tiles[3, 3].transform, typeof(BoxCollider));
        fakeWall.layer = TilesLayer;
        fakeWall.transform.localPosition = new Vector3(-1.5f, 0, 0);
        fakeWall.GetComponent<BoxCollider>().size = new Vector3(1, 6, 2);
        fakeWall.AddComponent<FakeWallItem>();
        fakeWall.AddComponent<Animator>();
        var robot = Make("Robot", tiles[3, 3].transform, typeof(BoxCollider));
        robot.transform.localPosition = new Vector3(1.5f, -1.9f, 0);
        robot.GetComponent<BoxCollider>().size = new Vector3(1, 2, 1);
        robot.GetComponent<BoxCollider>().isTrigger = true;
        var enemy = robot.AddComponent<EnemyRobot>();
        Clips(robot, "Awake", 0.5, "AwakeAnimationEndedCallback", "Death", 0.5, "DeathAnimationCallback");
        // The bounds sit at tile-local x -0.5 and 3.5, either side of the robot at 1.5. The single
        // activator zone is at -3.
        enemy.Bound1 = Zone(tiles[3, 3], "Bound1", -0.5f, 0.5f);
        enemy.Bound2 = Zone(tiles[3, 3], "Bound2", 3.5f, 0.5f);
        enemy.Activators = new[] { Zone(tiles[3, 3], "Activator", -3, 1) };

        var panel = (RectTransform)Make("InfoPanel", null).transform;
        panel.position = new Vector3(16, 4, 0);
        var pauseMenu = Menu("PauseMenu", false);
        var gameOverMenu = Menu("GameOverMenu", true);
        Press("PauseMenu.Unpause", pauseMenu.transform, pauseMenu.Unpause);
        Press("PauseMenu.SwitchActionButtonPosition", pauseMenu.transform, pauseMenu.SwitchActionButtonPosition);

        var engine = Add<StageEngine>("StageEngine", null);
        engine.TilesLayer = 1 << TilesLayer;
        engine.Mechanics = data.MechanicsType;
        engine.TileBlockedIndicator = Indicator("TileBlockedIndicator");
        engine.TileActionIndicator = Indicator("TileActionIndicator");
        engine.PauseMenu = (RectTransform)pauseMenu.transform;
        engine.Loading = Inactive("Loading", null);
        engine.HintImage = Add<Image>("Hint", null);
        engine.StageTitle = Label("StageTitle", panel, "");
        engine.DeckBackgroundImage = Add<Image>("DeckBackground", null);
        engine.DeckBackgroundImage.gameObject.AddComponent<Animator>();
        // The restart button calls the pause menu's Restart and starts inactive, so it cannot be
        // pressed until the game shows it.
        engine.RestartButton = Press("RestartButton.Restart", null, pauseMenu.Restart);
        engine.RestartButton.gameObject.SetActive(false);
        Press("StageEngine.SpeedUp", panel, engine.SpeedUp);
        Press("StageEngine.SpeedDown", panel, engine.SpeedDown);
        Press("PauseMenu.Pause", panel, pauseMenu.Pause);
        Press("CameraBloom.ToggleBloom", panel, bloom.ToggleBloom);

        var story = Add<StorySplash>("StorySplash", null);
        story.ContentHolder = Label("StoryText", story.transform, "");
        Press("StorySplash.Confirm", story.transform, story.Confirm);
        engine.StorySplash = story;

        var intro = Add<IntroSplash>("IntroSplash", null);
        intro.Title = Label("IntroTitle", intro.transform, "");
        intro.MechanicsTypeName = Label("IntroMechanics", intro.transform, "");
        intro.TimeText = Label("IntroTime", intro.transform, "");
        intro.CoinText = Label("IntroCoins", intro.transform, "");
        intro.HintImage = Add<Image>("IntroHint", intro.transform);
        Press("IntroSplash.Play", intro.transform, intro.Play);
        Press("IntroSplash.Quit", intro.transform, intro.Quit);
        // Deactivated after wiring, so Play and Quit are unreachable until the game shows the
        // intro.
        intro.gameObject.SetActive(false);
        engine.IntroSplash = intro;

        var button = Make("ActionButton", null).AddComponent<NewActionButton>();
        button.transform.position = new Vector3(-16, 0, -1);
        button.Frame = Add<SpriteRenderer>("Frame", button.transform);
        button.TextSprite = Add<SpriteRenderer>("Label", button.transform);
        button.Arrow = Add<SpriteRenderer>("Arrow", button.transform);
        button.Button = Add<SpriteRenderer>("Button", button.transform);
        button.ButtonAnimator = button.gameObject.AddComponent<Animator>();
        // These blank sprite names are what Host.Show prints as the action label, for example
        // "action Halt".
        button.GoSprite = Blank("Go");
        button.HaltSprite = Blank("Halt");
        button.ShootSprite = Blank("Shoot");
        button.JumpSprite = Blank("Jump");
        button.ButtonOnSprite = Blank("ButtonOn");
        button.ButtonOffSprite = Blank("ButtonOff");
        var inspector = Add<TileActionInspector>("TileActionInspector", null);
        inspector.JumpSprite = Blank("JumpIcon");
        inspector.HaltSprite = Blank("HaltIcon");
        inspector.ShootSprite = Blank("ShootIcon");
        inspector.Indicator = Engine.MakePrefab(Make("ActionIcon", null, typeof(SpriteRenderer)));
        Add<SwitchCrosshair>("Crosshair", null).Outside = Make("CrosshairOutside", null);

        Label("Timer", panel, "").gameObject.AddComponent<TempTimer>();
        Label("Gizmos", panel, "").gameObject.AddComponent<GizmoGui>();
        // The ammo label starts at "0", while the timer and gizmo labels start empty.
        Label("Ammo", panel, "0").gameObject.AddComponent<AmmoGui>();
        var halt = Make("HaltCountdown", null, typeof(Image));
        // The halt countdown starts hidden, with alpha 0 and no interaction.
        Hidden(halt);
        halt.AddComponent<HaltTimerCountdown>();
        var presenter = Make("AchievementPresenter", null).AddComponent<AchievementPresenter>();
        Label("Achievement", presenter.transform, "");
        Clips(presenter.gameObject, "Show", 2, "AnimationEndedCallback");

        var switcher = Add<PanelSwitcher>("PanelSwitcher", null);
        switcher.InfoPanel = panel;
        switcher.ActionBtn = button.transform;
        Press("PanelSwitcher.SwitchPanels", panel, switcher.SwitchPanels);
        var panels = Add<SpritePanelsSetter>("SpritePanels", null);
        panels.LeftPanel = Add<SpriteRenderer>("LeftPanel", null);
        panels.RightPanel = Add<SpriteRenderer>("RightPanel", null);
        panels.Columns = PanelSet("Columns");
        panels.Cross = PanelSet("Cross");
        panels.Swapper = PanelSet("Swapper");
        panels.MissingTile = PanelSet("MissingTile");
    }

    private static SpritePanelsSetter.Set PanelSet(string mechanics)
    {
        var set = new SpritePanelsSetter.Set();
        // Names combine the mechanics and the side, for example "Cross left".
        set.Left = Blank(mechanics + " left");
        set.Right = Blank(mechanics + " right");
        return set;
    }

    /// <summary>A blank placeholder for missing art, named after what it stands for.</summary>
    private static Sprite Blank(string name)
    {
        var sprite = new Sprite();
        sprite.name = name;
        return sprite;
    }

    private static BoxCollider Floor(Tile tile, float from, float to)
    {
        var floor = Add<BoxCollider>("Floor", tile.transform);
        floor.gameObject.layer = TilesLayer;
        // Each floor is centred at the midpoint of its span, 3.5 below the tile centre, with
        // height 1, so its top lies 3 below. For example, -4 to 1 gives centre -1.5 and width 5.
        floor.transform.localPosition = new Vector3((from + to) / 2, -3.5f, 0);
        floor.size = new Vector3(to - from, 1, 2);
        return floor;
    }

    private static StageItem Item(Tile tile, string name, float x, ItemType type)
    {
        return Item<StageItem>(tile, name, x, type);
    }

    private static T Item<T>(Tile tile, string name, float x, ItemType type) where T : StageItem
    {
        var go = Make(name, tile.transform, typeof(BoxCollider), typeof(Animator));
        // Items sit 1.9 below the tile centre, the same height as the hero.
        go.transform.localPosition = new Vector3(x, -1.9f, 0);
        go.GetComponent<BoxCollider>().isTrigger = true;
        var item = go.AddComponent<T>();
        item.Type = type;
        item.ClearOnCollected = true;
        // Every item except Exit loses its collider after a collision. Callers may still turn off
        // ClearOnCollected afterwards.
        item.DeactivateColliderAfterCollision = type != ItemType.Exit;
        return item;
    }

    private static TriggerCollisionItem Zone(Tile tile, string name, float x, float width)
    {
        var go = Make(name, tile.transform, typeof(SpriteRenderer));
        // Zones go on ZoneLayer, which hero bullets pass through.
        go.layer = ZoneLayer;
        go.transform.localPosition = new Vector3(x, -1.9f, 0);
        // The width sets only the zone's x extent. Height 2 matches the hero's collider.
        go.AddComponent<TriggerCollisionItem>().GetComponent<BoxCollider>().size = new Vector3(width, 2, 1);
        return go.GetComponent<TriggerCollisionItem>();
    }

    private static Bullet BulletPrefab(string name, int layer, float size)
    {
        var go = Make(name, null, typeof(BoxCollider), typeof(SpriteRenderer));
        go.layer = layer;
        go.GetComponent<BoxCollider>().size = new Vector3(size, size, 1);
        go.GetComponent<BoxCollider>().isTrigger = true;
        Clips(go, "Splash", 0.3, "SplashAnimationEnded");
        // The built object becomes a prefab, and its Bullet component is returned for the shooter
        // fields.
        return Engine.MakePrefab(go.AddComponent<Bullet>());
    }

    private static TileBlockedIndicator Indicator(string name)
    {
        var go = Make(name, null);
        Clips(go, "Flash", 0.4, "FlashAnimationEndedCallback");
        return go.AddComponent<TileBlockedIndicator>();
    }

    private static IngameMenu Menu(string name, bool gameOver)
    {
        // PauseMenu and GameOverMenu differ only in ShowOnGameover here. Each gets Restart, Stages
        // and Quit buttons named after the menu.
        var menu = Make(name, null, typeof(CanvasGroup)).AddComponent<IngameMenu>();
        menu.ShowOnGameover = gameOver;
        Press(name + ".Restart", menu.transform, menu.Restart);
        Press(name + ".Stages", menu.transform, menu.Stages);
        Press(name + ".Quit", menu.transform, menu.Quit);
        return menu;
    }
}
