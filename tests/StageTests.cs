/*
 * Runs stage play end to end through a scripted Game harness. Each xUnit fact creates a Game in a
 * using block and feeds it text commands (wait, press, drag, tap, key) through Do. It then checks
 * the printed screen from Show, the event log through Saw and Lines, and live Unity objects read
 * with Game.Get. Most facts start a level with Stage(...) and chain Do onto it, and Game.Place
 * puts the hero at world coordinates so an encounter can be set up without walking there. The
 * asserted positions imply a three-by-three grid with eight-unit spacing: columns 1 to 3 at x -8,
 * 0 and 8, and rows 2 and 3 at y 0 and -8.
 */
using System.Linq;
using IxveRio.EgoProtocol;
using IxveRio.EgoProtocol.Data;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StageTests
{
    /// <summary>
    /// One fixed tap shared by every fact that uses the action button, so each press in a sequence
    /// hits the same screen point.
    /// </summary>
    private const string Action = "tap -16 -6";

    /// <summary>
    /// Looked up on every access rather than cached, so it still finds the hero after a restart
    /// reloads the scene.
    /// </summary>
    private static CharacterAI Hero
    {
        get { return Game.Get<CharacterAI>(); }
    }

    /// <summary>
    /// Tiles are found by their object name, for example row 3, column 3 gives "Tile 3 3"; the Row
    /// and Column properties then show where a tile has moved to. Enumerable.First throws if no
    /// tile carries that name.
    /// </summary>
    private static Tile TileNamed(int row, int column)
    {
        return TileMechanicsBase.Tiles.First(t => t.name == "Tile " + row + " " + column);
    }

    [Fact]
    public void StageStart_TypesTheStoryThenShowsTheIntroAndPlayStartsTheGame()
    {
        using (var game = new Game())
        {
            // The wait runs before the level is loaded by hand, and the facts that load a level
            // directly repeat it.
            game.Do("wait 1.6");
            // The stage index is written before LoadLevel. The stage-clear fact later reads the
            // same key back to confirm that Next advanced it.
            PlayerPrefs.SetString("CurrentIndex", "D1S1");
            Application.LoadLevel("D1S1");
            game.Do("wait 6");
            var shown = game.Show();
            // Six seconds gives the story text time to appear in full before it is compared; the
            // Play button must still be absent, so the intro waits for the story to be confirmed.
            Assert.Contains("text StoryText: Control: /  / Wake up, unit, and find the switch that opens the exit.", shown);
            Assert.DoesNotContain("button IntroSplash.Play", shown);
            game.Do("press StorySplash.Confirm");
            shown = game.Show();
            Assert.Contains("text IntroTitle: Stage 1", shown);
            Assert.Contains("text IntroMechanics: move columns", shown);
            Assert.Contains("text IntroTime: 60", shown);
            Assert.Contains("text IntroCoins: 2", shown);
            // The intro alone does not start play; GameStarted flips only after Play plus a short
            // wait.
            Assert.False(Game.Get<StageEngine>().GameStarted);
            game.Do("press IntroSplash.Play", "wait 0.2");
            Assert.True(Game.Get<StageEngine>().GameStarted);
            Assert.True(Hero.GetComponent<SpriteRenderer>().enabled);
            Assert.True(game.Saw("sound music1"));
            // A new repository is read, so the check is that the message was stored as seen, not
            // only that it was shown.
            Assert.True(new StoryDataRepository().StoryItems.First(i => i.Index == "D1S1" && i.ItemType == StoryItemType.Message).Seen);
        }
    }

    [Fact]
    public void StageWithoutAMessage_ShowsItsIntroAtOnceAndQuitGoesToSelectStage()
    {
        using (var game = new Game())
        {
            game.Do("wait 1.6");
            PlayerPrefs.SetString("CurrentIndex", "D1S2");
            Application.LoadLevel("D1S2");
            // This stage has no story message, so the intro text is already present 0.1 s after
            // loading.
            game.Do("wait 0.1");
            Assert.Contains("text IntroMechanics: move rows & columns", game.Show());
            game.Do("press IntroSplash.Quit");
            Assert.True(game.Saw("scene Select stage"));
        }
    }

    [Fact]
    public void PauseMenuRestart_ReloadsTheStageWithoutItsIntro()
    {
        using (var game = new Game())
        {
            // A restart from the pause menu still brings back the story splash, which is why
            // Confirm is pressed again.
            game.Stage("D1S1").Do("press PauseMenu.Pause", "press PauseMenu.Restart", "wait 0.1", "press StorySplash.Confirm", "wait 0.3");
            // Two "scene D1S1" entries mean the first load plus exactly one reload.
            Assert.Equal(2, game.Lines.Count(l => l == "scene D1S1"));
            Assert.True(Game.Get<StageEngine>().GameStarted);
            // After a restart play has already started and no IntroSplash exists. Reaching the
            // stage again through stage select (next line) brings the Play button back.
            Assert.Null(Game.Get<IntroSplash>());
            game.Do("press PauseMenu.Pause", "press PauseMenu.Stages", "wait 0.1", "press World1.Select", "press D1S1.Click", "press StorySplash.Confirm");
            Assert.Contains("button IntroSplash.Play", game.Show());
        }
    }

    [Fact]
    public void Columns_DragMovesTheColumnWrappingAndRefusesTheHerosColumn()
    {
        using (var game = new Game())
        {
            // Dragging from (8, -8) to (8, 0) pushes column 3 up by one tile. Tile 3 3 moves to
            // row 2 at y 0 and tile 1 3 wraps from the top into row 3 at y -8.
            game.Stage("D1S1").Do("drag 8 -8 8 0", "wait 0.3");
            Assert.Equal(2, TileNamed(3, 3).Row);
            Assert.Equal(0, TileNamed(3, 3).transform.position.y, 3);
            Assert.Equal(3, TileNamed(1, 3).Row);
            Assert.Equal(-8, TileNamed(1, 3).transform.position.y, 3);
            Assert.True(game.Saw("sound tile_move"));
            // The same upward drag on column 1 is refused: tile 1 1 keeps row 1, and the blocked
            // indicator is placed over that tile at (-8, 8, -1) with its Flash flag set.
            game.Do("drag -8 -8 -8 0", "wait 0.3");
            Assert.Equal(1, TileNamed(1, 1).Row);
            Assert.Equal(new Vector3(-8, 8, -1), Game.Get<StageEngine>().TileBlockedIndicator.transform.position);
            Assert.True(Game.Get<StageEngine>().TileBlockedIndicator.GetComponent<Animator>().GetBool("Flash"));
        }
    }

    [Fact]
    public void Cross_MovesRowsOfMovableTilesOnly()
    {
        using (var game = new Game())
        {
            game.Stage("D1S2");
            // Marking one tile in row 3 as immovable makes the row 3 drag below a no-op: tile 3 1
            // stays in column 1.
            TileNamed(3, 2).Movable = false;
            game.Do("drag -8 -8 0 -8", "wait 0.3");
            Assert.Equal(1, TileNamed(3, 1).Column);
            // Row 2 has no fixed tile, so a one-tile drag right shifts it. Tile 2 1 moves to
            // column 2 at x 0 and tile 2 3 wraps round to column 1 at x -8.
            game.Do("drag -8 0 0 0", "wait 0.3");
            Assert.Equal(2, TileNamed(2, 1).Column);
            Assert.Equal(0, TileNamed(2, 1).transform.position.x, 3);
            Assert.Equal(1, TileNamed(2, 3).Column);
            Assert.Equal(-8, TileNamed(2, 3).transform.position.x, 3);
        }
    }

    [Fact]
    public void Swapper_SwapsNeighboursOnly()
    {
        using (var game = new Game())
        {
            // A drag from column 1 to column 3 spans two tiles and is refused, so tile 2 1 stays
            // in column 1.
            game.Stage("D1S3").Do("drag -8 0 8 0", "wait 0.3");
            Assert.Equal(1, TileNamed(2, 1).Column);
            // A one-tile drag from x 0 to x 8 swaps tiles 2 2 and 2 3, and tile 2 2 lands at x 8.
            game.Do("drag 0 0 8 0", "wait 0.3");
            Assert.Equal(3, TileNamed(2, 2).Column);
            Assert.Equal(8, TileNamed(2, 2).transform.position.x, 3);
            Assert.Equal(2, TileNamed(2, 3).Column);
        }
    }

    [Fact]
    public void MissingTile_SwapsOnlyWithTheBlank()
    {
        using (var game = new Game())
        {
            // On this stage the same neighbour drag leaves tile 2 2 in column 2.
            game.Stage("D1S4").Do("drag 0 0 8 0", "wait 0.3");
            Assert.Equal(2, TileNamed(2, 2).Column);
            // Dragging tile 3 3 one tile left goes through: it trades places with tile 3 2, which
            // ends in column 3 at x 8.
            game.Do("drag 8 -8 0 -8", "wait 0.3");
            Assert.Equal(2, TileNamed(3, 3).Column);
            Assert.Equal(3, TileNamed(3, 2).Column);
            Assert.Equal(8, TileNamed(3, 2).transform.position.x, 3);
        }
    }

    [Fact]
    public void ActionButton_GoStartsTheWalkAndHidesTheTileIconsAndCrosshair()
    {
        using (var game = new Game())
        {
            game.Stage("D1S1");
            var button = Game.Get<NewActionButton>();
            Assert.Contains("action Go", game.Show());
            // Before the first tap, three action icons are expected on the tiles.
            Assert.Equal(3, Object.FindObjectsOfType<SpriteRenderer>().Count(s => s.name == "ActionIcon(Clone)"));
            // One second after Go the hero has moved right of x -9, and the button text, the tile
            // icons and the switch crosshair have all gone.
            game.Do(Action, "wait 1");
            Assert.True(Hero.transform.position.x > -9);
            Assert.False(button.TextSprite.gameObject.activeSelf);
            Assert.Equal(0, Object.FindObjectsOfType<SpriteRenderer>().Count(s => s.name == "ActionIcon(Clone)"));
            Assert.Null(Game.Get<SwitchCrosshair>());
            // The button label follows the walk. After 1.8 s it reads Jump; a tap and 3.5 s later
            // it reads Halt; the next tap gives Go and the one after that Halt. Three seconds
            // later no action line is printed at all.
            Assert.Equal(new[] { "action Jump" }, game.Do("wait 1.8").Show().Where(l => l.StartsWith("action")).ToArray());
            Assert.Equal(new[] { "action Halt" }, game.Do(Action, "wait 3.5").Show().Where(l => l.StartsWith("action")).ToArray());
            Assert.Equal(new[] { "action Go" }, game.Do(Action).Show().Where(l => l.StartsWith("action")).ToArray());
            Assert.Equal(new[] { "action Halt" }, game.Do(Action).Show().Where(l => l.StartsWith("action")).ToArray());
            Assert.DoesNotContain(game.Do("wait 3").Show(), l => l.StartsWith("action"));
            // At (5.5, -9.9) the offered action becomes Shoot, and other facts use the same spot
            // to fire.
            Game.Place(Hero, 5.5f, -9.9f);
            Assert.Equal(new[] { "action Shoot" }, game.Do("wait 0.1").Show().Where(l => l.StartsWith("action")).ToArray());
        }
    }

    [Fact]
    public void Halt_StopsForFiveSecondsOrUntilThePressThatSaysGo()
    {
        using (var game = new Game())
        {
            game.Stage("D1S1").Do(Action);
            // The hero is put at (4.6, 6.1), where the 0.1 s wait below is expected to make the
            // button offer Halt; the tap that follows stops the hero.
            Game.Place(Hero, 4.6f, 6.1f);
            game.Do("wait 0.1", Action, "wait 0.2");
            var x = Hero.transform.position.x;
            game.Do("wait 1");
            // With a halt running, one more second leaves x unchanged to three places and the
            // countdown fully visible at alpha 1.
            Assert.Equal(x, Hero.transform.position.x, 3);
            Assert.Equal(1, Game.Get<HaltTimerCountdown>().GetComponent<CanvasGroup>().alpha);
            game.Do(Action, "wait 0.5");
            Assert.True(Hero.transform.position.x > x);
            Assert.False(Hero.IsHalting);
            Game.Place(Hero, 4.6f, 6.1f);
            // The second halt is left to expire. It is still active 4.9 s after the tap (0.1 + 4.8
            // is counted from before the tap, so 4.8 after it) and over 0.4 s later (about 5.2 s
            // after the tap) it has ended and the countdown has faded to alpha 0.
            game.Do("wait 0.1", Action, "wait 4.8");
            Assert.True(Hero.IsHalting);
            game.Do("wait 0.4");
            Assert.False(Hero.IsHalting);
            Assert.Equal(0, Game.Get<HaltTimerCountdown>().GetComponent<CanvasGroup>().alpha);
            // Both halts count as stops.
            Assert.Equal(2, AchievementManager.Stops);
        }
    }

    [Fact]
    public void Shoot_WithoutAmmoPlaysNoAmmo()
    {
        using (var game = new Game())
        {
            game.Stage("D1S1");
            Game.Place(Hero, 5.5f, -9.9f);
            // No ammo has been picked up here, so tapping Shoot only plays the no_ammo sound.
            game.Do("wait 0.2", Action);
            Assert.True(game.Saw("sound no_ammo"));
        }
    }

    [Fact]
    public void Hero_JumpsTheGapCollectsTheSwitchAndReachesTheExit()
    {
        using (var game = new Game())
        {
            // The second tap, 2.8 s into the walk, is the jump. Only 0.06 s later the hero must
            // already be airborne.
            game.Stage("D1S1").Do(Action, "wait 2.8", Action, "wait 0.06");
            Assert.False(Hero.CharacterPhysics.IsGrounded);
            // By 0.3 s after the jump the hero is above y 6.5, the jump particles have played once
            // and the jump counter is 1.
            game.Do("wait 0.24");
            Assert.True(Hero.transform.position.y > 6.5f);
            Assert.Equal(1, Hero.GetComponentInChildren<ParticleSystem>().played);
            Assert.Equal(1, AchievementManager.Jumps);
            // The remaining walk is checked in two nine-second stages: first the switch sound and
            // the hero down at y -1.9, then the exit sound, the clear scene and footstep sounds.
            game.Do("wait 9");
            Assert.True(game.Saw("sound switch"));
            Assert.Equal(-1.9f, Hero.transform.position.y, 1);
            game.Do("wait 9");
            Assert.True(game.Saw("sound stage_exit"));
            Assert.True(game.Saw("scene New Stage clear"));
            Assert.True(game.Saw("sound step"));
        }
    }

    [Fact]
    public void Hero_FallsThroughTheGapWithoutAJumpAndLandsBelow()
    {
        using (var game = new Game())
        {
            // Without the jump tap the hero falls through the gap, lands at y -1.9 and is back to
            // Walking within five seconds.
            game.Stage("D1S1").Do(Action, "wait 5");
            Assert.Equal(-1.9f, Hero.transform.position.y, 1);
            Assert.Equal(CharacterPhysicsState.Walking, Hero.CharacterPhysics.CurrentState);
        }
    }

    [Fact]
    public void Hero_TurnsAtAWall()
    {
        using (var game = new Game())
        {
            game.Stage("D1S1").Do(Action);
            // At x 10.5 the hero is walking into the right wall. A negative x scale shows the
            // sprite has flipped and x stays below 11.
            Game.Place(Hero, 10.5f, -1.9f);
            game.Do("wait 1.5");
            Assert.True(Hero.transform.position.x < 11);
            Assert.Equal(-1, Hero.transform.localScale.x);
        }
    }

    [Fact]
    public void Hero_HopsALowStep()
    {
        using (var game = new Game())
        {
            game.Stage("D1S1").Do(Action);
            Game.Place(Hero, -4.5f, -1.9f);
            var highest = Hero.transform.position.y;
            // Eighty samples 0.02 s apart cover 1.6 s. The peak height must rise more than 0.4
            // above the starting y of -1.9, and x must end past -1.4, so the hero climbed the step
            // instead of stopping or turning.
            for (var i = 0; i < 80; i++)
            {
                game.Do("wait 0.02");
                highest = System.Math.Max(highest, Hero.transform.position.y);
            }
            Assert.True(highest > -1.5f);
            Assert.True(Hero.transform.position.x > -1.4f);
        }
    }

    [Fact]
    public void Hero_DiesOffTheGridAndTheGameOverMenuStopsTheGame()
    {
        using (var game = new Game())
        {
            game.Stage("D1S1").Do(Action);
            // y -14 lies below the lowest row, whose centre is at -8.
            Game.Place(Hero, 0, -14);
            game.Do("wait 0.1");
            Assert.True(Hero.IsDead);
            Assert.True(game.Saw("sound player_death"));
            Assert.DoesNotContain("button GameOverMenu.Restart", game.Show());
            // The game-over menu only appears after about a second, and it freezes time at scale
            // 0.
            game.Do("wait 1.2");
            Assert.Contains("button GameOverMenu.Restart", game.Show());
            Assert.Equal(0, Time.timeScale);
            game.Do("press GameOverMenu.Stages");
            Assert.True(game.Saw("scene Select stage"));
        }
    }

    [Fact]
    public void Items_GizmoAndAmmoCountOnTheHud()
    {
        using (var game = new Game())
        {
            game.Stage("D1S1").Do(Action, "wait 2.8");
            var shown = game.Show();
            Assert.Contains("text Gizmos: 1 / 2", shown);
            Assert.Contains("text Ammo: 1", shown);
            Assert.True(game.Saw("sound gizmo"));
            Assert.True(game.Saw("sound get_ammo"));
        }
    }

    [Fact]
    public void Items_TheExitWaitsForTheSwitch()
    {
        using (var game = new Game())
        {
            game.Stage("D1S1");
            // x -8, y -1.9 is treated as the exit. Standing there 1.5 s before the switch is
            // collected plays no exit sound.
            Game.Place(Hero, -8, -1.9f);
            game.Do("wait 1.5");
            Assert.False(game.Saw("sound stage_exit"));
            // (6, 6.1) is where the switch is taken.
            Game.Place(Hero, 6, 6.1f);
            game.Do("wait 0.2");
            // The hero steps off to x -10 before returning to -8, so the exit is reached again
            // after the switch rather than stood on throughout.
            Game.Place(Hero, -10, -1.9f);
            game.Do("wait 0.2");
            Game.Place(Hero, -8, -1.9f);
            // The exit sound comes within 0.9 s, while the clear scene only loads 0.2 s later, so
            // the two are separated by a delay.
            game.Do("wait 0.9");
            Assert.True(game.Saw("sound stage_exit"));
            Assert.False(game.Saw("scene New Stage clear"));
            game.Do("wait 0.2");
            Assert.True(game.Saw("scene New Stage clear"));
        }
    }

    [Fact]
    public void Items_SpikesKill()
    {
        using (var game = new Game())
        {
            game.Stage("D1S1");
            Game.Place(Hero, -11.5f, 6.1f);
            game.Do("wait 0.1");
            Assert.True(Hero.IsDead);
        }
    }

    [Fact]
    public void Items_TeleportMovesTheHeroToTheOtherPad()
    {
        using (var game = new Game())
        {
            game.Stage("D1S1");
            // Standing on the pad at x -7 for 1.2 s moves the hero to the other pad near x -11,
            // alive.
            Game.Place(Hero, -7, -9.9f);
            game.Do("wait 1.2");
            Assert.Equal(-11, Hero.transform.position.x, 1);
            Assert.True(game.Saw("sound teleport"));
            Assert.False(Hero.IsDead);
            // The hero is put back on the pad and killed 0.2 s later. It stays at x -7 after
            // another 1.2 s, so a dead hero is not teleported.
            Game.Place(Hero, -7, -9.9f);
            game.Do("wait 0.2");
            Hero.Die();
            game.Do("wait 1.2");
            Assert.Equal(-7, Hero.transform.position.x, 1);
        }
    }

    [Fact]
    public void Items_StoryLogTakenOnTheWayToTheExitIsSeenAndTheTrapLedgeGivesWay()
    {
        using (var game = new Game())
        {
            // The drag on column 1 happens while the hero is airborne after the second tap. The
            // route then reaches the story log, the teleport and the exit within 20 s.
            game.Stage("D1S1").Do(Action, "wait 2.8", Action, "drag -8 -8 -8 0", "wait 20");
            Assert.Equal(1, AchievementManager.LogsCollected);
            Assert.True(game.Saw("sound teleport"));
            Assert.True(game.Saw("scene New Stage clear"));
            Assert.True(new StoryDataRepository().StoryItems.First(i => i.Index == "D1S1" && i.ItemType == StoryItemType.Log).Seen);
        }
        // A second Game walks the stage with no taps or drags. After 25 s the trap ledge has
        // dropped its floor collider and the hero is dead.
        using (var game = new Game())
        {
            game.Stage("D1S1").Do(Action, "wait 25");
            Assert.False(Game.Get<TrapLedgeItem>().FloorCollider.enabled);
            Assert.True(Hero.IsDead);
        }
    }

    [Fact]
    public void Items_FakeWallOpensWhenShot()
    {
        using (var game = new Game())
        {
            game.Stage("D1S1");
            // (-3, 6.1) holds the ammo pickup. This fact, the robot-shot fact and the achievement
            // fact all stand there before doing anything that needs ammo.
            Game.Place(Hero, -3, 6.1f);
            game.Do("wait 0.2");
            Game.Place(Hero, 5.5f, -9.9f);
            // The shot from (5.5, -9.9) opens the fake wall and uses the single round, leaving
            // AmmoCount at 0.
            game.Do("wait 0.2", Action, "wait 0.5");
            Assert.True(game.Saw("sound shoot"));
            Assert.True(game.Saw("sound door"));
            Assert.True(Game.Get<FakeWallItem>().Destroyed);
            Assert.Equal(0, Hero.AmmoCount);
        }
    }

    [Fact]
    public void Items_RobotWakesAtItsActivatorPatrolsAndKillsOnTouch()
    {
        using (var game = new Game())
        {
            game.Stage("D1S1");
            var robot = Game.Get<EnemyRobot>();
            // (5.5, -9.9) is where the robot is woken. One second in, its x is recorded; after
            // four more it has moved but stays within 7.4 to 11.6.
            Game.Place(Hero, 5.5f, -9.9f);
            game.Do("wait 1");
            var x = robot.transform.position.x;
            game.Do("wait 4");
            Assert.NotEqual(x, robot.transform.position.x);
            Assert.InRange(robot.transform.position.x, 7.4f, 11.6f);
            Assert.False(Hero.IsDead);
            // The robot's current x is read just before placing, so the hero lands on it and dies
            // within 0.1 s.
            Game.Place(Hero, robot.transform.position.x, -9.9f);
            game.Do("wait 0.1");
            Assert.True(Hero.IsDead);
        }
    }

    [Fact]
    public void Items_RobotDiesWhenShot()
    {
        using (var game = new Game())
        {
            game.Stage("D1S1");
            Game.Place(Hero, -3, 6.1f);
            game.Do("wait 0.2");
            // After the ammo pickup the hero shoots from x 7.9. The robot logs its death and the
            // kill counter rises within 0.6 s, but the object only disappears after another 0.6 s.
            Game.Place(Hero, 7.9f, -9.9f);
            game.Do("wait 0.2", Action, "wait 0.6");
            Assert.True(game.Saw("log Robot dies"));
            Assert.Equal(1, AchievementManager.RobotsKilled);
            // The robot object is removed only after this extra wait, once the death log has
            // already been written.
            game.Do("wait 0.6");
            Assert.Null(Game.Get<EnemyRobot>());
        }
    }

    [Fact]
    public void Items_CannonKills()
    {
        using (var game = new Game())
        {
            game.Stage("D1S1");
            // Standing at (4.5, -9.9) for 2.5 s is enough for the cannon to hit the hero.
            Game.Place(Hero, 4.5f, -9.9f);
            game.Do("wait 2.5");
            Assert.True(Hero.IsDead);
        }
    }

    [Fact]
    public void Hud_TimerRunsFromTheFirstPressAndTurnsRedPastTheTarget()
    {
        using (var game = new Game())
        {
            // Two idle seconds leave the timer at 0 out of a 60 s target, so it only starts with
            // the first action.
            game.Stage("D1S1").Do("wait 2");
            Assert.Contains("text Timer: 0 / 60", game.Show());
            // This drag and tap start the clock. The hero is then parked at (10, -1.9), where the
            // three seconds that follow read as exactly 3.
            game.Do("drag 0 -8 0 0", Action);
            Game.Place(Hero, 10, -1.9f);
            game.Do("wait 3");
            Assert.Contains("text Timer: 3 / 60", game.Show());
            // The green channel is 1 (white's red) while under the target. After 58 more seconds,
            // 61 in all, it drops to 0, meaning past 60.
            Assert.Equal(Color.white.r, Game.Get<TempTimer>().GetComponent<Text>().color.g);
            game.Do("wait 58");
            Assert.Equal(0, Game.Get<TempTimer>().GetComponent<Text>().color.g);
        }
    }

    [Fact]
    public void Hud_SpeedUpAndDown()
    {
        using (var game = new Game())
        {
            game.Stage("D1S1").Do("press StageEngine.SpeedUp", "wait 0.1");
            Assert.Equal(2, Time.timeScale);
            game.Do("press StageEngine.SpeedDown", "wait 0.1");
            Assert.Equal(1, Time.timeScale);
        }
    }

    [Fact]
    public void Hud_RestartButtonAfterTenSecondsStuckOnOneTile()
    {
        using (var game = new Game())
        {
            game.Stage("D1S1");
            // The hero is left at (10, -1.9). The restart button is still hidden after 9.5 s and
            // usable by 10.5 s.
            Game.Place(Hero, 10, -1.9f);
            game.Do("wait 9.5");
            Assert.False(Game.Get<StageEngine>().RestartButton.gameObject.activeSelf);
            // Pressing it reloads the stage, giving the second "scene D1S1" entry.
            game.Do("wait 1", "press RestartButton.Restart");
            Assert.Equal(2, game.Lines.Count(l => l == "scene D1S1"));
        }
    }

    [Fact]
    public void PauseMenu_StopsTimeSwitchesPanelsRemembersThemAndLeaves()
    {
        using (var game = new Game())
        {
            game.Stage("D1S1").Do(Action, "press PauseMenu.Pause");
            var x = Hero.transform.position.x;
            // While paused, one second of waiting leaves x unchanged because time scale is 0. Key
            // B switches the panels, stores "True" and moves the action button to (16, 8, -1).
            game.Do("wait 1", "key B");
            Assert.Equal(x, Hero.transform.position.x);
            Assert.Equal(0, Time.timeScale);
            Assert.Equal("True", PlayerPrefs.GetString("PanelsSwitched"));
            Assert.Equal(new Vector3(16, 8, -1), Game.Get<NewActionButton>().transform.position);
            // Two presses of the switch button cancel each other. After a restart the button is
            // still at (16, 8, -1), so the stored choice survives a reload.
            game.Do("press PauseMenu.SwitchActionButtonPosition", "press PauseMenu.SwitchActionButtonPosition", "press PauseMenu.Unpause");
            Assert.Equal(1, Time.timeScale);
            game.Do("press PauseMenu.Pause", "press PauseMenu.Restart", "wait 0.1");
            Assert.Equal(new Vector3(16, 8, -1), Game.Get<NewActionButton>().transform.position);
            game.Do("press StorySplash.Confirm", "wait 0.3", "press PauseMenu.Pause", "press PauseMenu.Quit");
            Assert.True(game.Saw("scene Main menu"));
        }
    }

    [Fact]
    public void StageClear_GradesTheRunSavesProgressAndNextLoadsTheNextStage()
    {
        using (var game = new Game())
        {
            // The full route from the main menu: two column drags and their return, then go, jump
            // and a 20 s walk. It must log no exception and no missing button.
            game.Do("wait 2", "press MainMenu.Play", "wait 0.1", "press World1.Select", "press D1S1.Click", "wait 6",
                "press StorySplash.Confirm", "press IntroSplash.Play", "wait 0.5", "drag 8 -8 8 0", "wait 0.5", "drag 8 0 8 -8",
                "wait 0.5", Action, "wait 2.8", Action, "wait 20");
            var shown = game.Show();
            Assert.DoesNotContain(game.Lines, l => l.StartsWith("exception") || l.StartsWith("no button"));
            Assert.Contains("text CurrentStage: Stage 1 complete", shown);
            // The Stars text is compared literally as shown.
            Assert.Contains("text Stars: {{{", shown);
            Assert.Contains("text Grade: Perfect!", shown);
            Assert.Contains("text NextStage: 2", shown);
            Assert.True(game.Saw("sound stageclear_3"));
            // A new repository confirms that the three stars and the unlock of D1S2 were saved.
            var repository = new StageRepository();
            Assert.Equal(3, repository.GetStage("D1S1").StarsEarned);
            Assert.True(repository.GetStage("D1S2").Unlocked);
            game.Do("press NewStageClear.Next");
            Assert.True(game.Saw("scene D1S2"));
            Assert.Equal("D1S2", PlayerPrefs.GetString("CurrentIndex"));
        }
    }

    [Fact]
    public void StageClear_TheLastStageLeadsToCongratsAndEveryButtonFollowsTheAdCadence()
    {
        using (var game = new Game())
        {
            game.Do("wait 1.6");
            // The last stage is marked cleared through the repository before a StageClear is built
            // by hand. One Text serves as all three of its text fields, and Loading starts
            // inactive.
            new StageRepository().SetStageCleared("D5S45", 70, 0, false);
            PlayerPrefs.SetString("CurrentIndex", "D5S45");
            var clear = new GameObject("StageClear").AddComponent<StageClear>();
            clear.CurrentStageTextField = clear.StatsTimeText = clear.StatsCoinsText = clear.gameObject.AddComponent<Text>();
            clear.Loading = (RectTransform)new GameObject("Loading").transform;
            clear.Loading.gameObject.SetActive(false);
            game.Do("wait 0.1");
            // Next on the last stage leaves Loading inactive.
            clear.Next();
            Assert.False(clear.Loading.gameObject.activeSelf);
            Application.LoadLevel("New Stage clear");
            game.Do("wait 0.1", "press NewStageClear.Restart");
            Assert.True(game.Saw("scene D5S45"));
            Application.LoadLevel("New Stage clear");
            game.Do("wait 0.1", "press NewStageClear.Stages");
            Assert.True(game.Saw("scene Select stage"));
            // Restart and Stages from the clear screen show no interstitial ad. Next, pressed
            // after a three-second wait, does show one and then goes to congrats.
            Assert.False(game.Saw("ad interstitial shown"));
            Application.LoadLevel("New Stage clear");
            game.Do("wait 3", "press NewStageClear.Next");
            Assert.True(game.Saw("ad interstitial shown"));
            Assert.True(game.Saw("scene congrats"));
            // Credits read 0 after the ad has been shown.
            Assert.Equal(0, PlayerPrefs.GetInt("Credits"));
        }
    }

    [Fact]
    public void Achievements_ACounterEarnsItsAchievementOnceAcrossStagesShownInTheStage()
    {
        using (var game = new Game())
        {
            game.Stage("D1S1");
            // Each visit to the ammo spot at (-3, 6.1) raises AmmoCollected by one, and the count
            // is kept across restarts.
            Game.Place(Hero, -3, 6.1f);
            game.Do("wait 0.5");
            Assert.Contains("text Achievement: ", game.Show());
            // After the first pickup the achievement text is empty. The second pickup, after a
            // restart, shows "Collector" with the Show animator flag set.
            game.Do("press PauseMenu.Pause", "press PauseMenu.Restart", "wait 0.1", "press StorySplash.Confirm", "wait 0.3");
            Game.Place(Hero, -3, 6.1f);
            game.Do("wait 0.5");
            Assert.Contains("text Achievement: Collector", game.Show());
            Assert.True(Game.Get<AchievementPresenter>().GetComponent<Animator>().GetBool("Show"));
            game.Do("press PauseMenu.Pause", "press PauseMenu.Restart", "wait 0.1", "press StorySplash.Confirm", "wait 0.3");
            Game.Place(Hero, -3, 6.1f);
            game.Do("wait 0.5");
            // The third pickup brings AmmoCollected to 3 but leaves the achievement text empty, so
            // the achievement is shown only once.
            Assert.Equal(3, AchievementManager.AmmoCollected);
            Assert.Contains("text Achievement: ", game.Show());
        }
    }

    [Fact]
    public void Look_CameraBloomLightAndBlockedFlash()
    {
        using (var game = new Game())
        {
            game.Stage("D1S2");
            // D1S2 expects camera size 12, light intensity 1.25 and the "Cross left" panel sprite.
            Assert.Equal(12, Camera.main.orthographicSize);
            Assert.Equal(1.25f, Game.Get<Light>().intensity);
            Assert.Equal("Cross left", Game.Get<SpritePanelsSetter>().LeftPanel.sprite.name);
            var bloom = Camera.main.GetComponent<UnityStandardAssets.ImageEffects.BloomOptimized>();
            Assert.True(bloom.enabled);
            // Toggling bloom turns the effect off and stores "False" under Shaders.
            game.Do("press CameraBloom.ToggleBloom");
            Assert.False(bloom.enabled);
            Assert.Equal("False", PlayerPrefs.GetString("Shaders"));
            // Column 1 holds the hero, so this upward drag is refused. After 1.5 s the indicator's
            // Flash flag is still set and Off is clear.
            game.Do("drag -8 0 -8 8", "wait 1.5");
            var flash = Game.Get<StageEngine>().TileBlockedIndicator.GetComponent<Animator>();
            Assert.True(flash.GetBool("Flash"));
            Assert.False(flash.GetBool("Off"));
        }
    }
}
