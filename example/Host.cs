/*
 * Drives the game from text commands. Start prepares the save folder, the collision rules and the
 * scene registry, then loads the splash scene. Each Execute call parses one line, acts on the UI
 * or on input, and runs the engine forward. Buttons and toggles are found by object name among the
 * controls a player could reach, using the same CanvasGroup and active-state rules as Show, so a
 * control that Show does not list cannot be pressed. Handler exceptions are printed instead of
 * thrown, and Execute's result tells the caller whether to keep reading lines.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using IxveRio.EgoProtocol;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Unity's part: sets up the engine stand-in, registers the scenes the game loads by name and runs
/// the frame loop from typed commands.
/// </summary>
public static class Host
{
    public static void Start(string dataPath)
    {
        // Creating a folder that already exists does nothing, so a save folder from an earlier run
        // is reused. The engine then gets its absolute path.
        Directory.CreateDirectory(dataPath);
        Engine.Reset(Path.GetFullPath(dataPath));
        // The hero's own bullets pass through the hero and through the trigger zones on ZoneLayer
        // instead of colliding with them.
        Physics.IgnoreLayerCollision(Scenes.HeroLayer, Scenes.HeroBulletLayer, true);
        Physics.IgnoreLayerCollision(Scenes.ZoneLayer, Scenes.HeroBulletLayer, true);
        // Scenes are registered before the first load, which asks for one by name.
        Scenes.RegisterAll();
        Engine.LoadScene("SplashScreen");
    }

    /// <summary>Runs one command; false once the game has quit or the command is quit.</summary>
    public static bool Execute(string line)
    {
        // Runs of spaces count as one separator. A blank line does nothing and only reports
        // whether a quit is pending.
        var words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return !Engine.QuitRequested;
        }
        // The name is everything after the command word, trimmed, so names with spaces survive:
        // "press  World1.Select " gives "World1.Select".
        var rest = line.Trim().Substring(words[0].Length).Trim();
        switch (words[0])
        {
            case "wait":
                // The argument goes through Number, so it must be an invariant-culture float such
                // as 0.5.
                Engine.Run(Number(words[1]));
                break;
            case "press":
                var button = Find<Button>(rest);
                if (button == null)
                {
                    Engine.Print("no button " + rest);
                    break;
                }
                // The click runs inside Guard so a throwing handler is reported with the button's
                // name, and a frame runs afterwards either way.
                Guard(button.onClick.Invoke, rest);
                Engine.Frame();
                break;
            case "toggle":
                var toggle = Find<Toggle>(rest);
                if (toggle == null)
                {
                    Engine.Print("no toggle " + rest);
                    break;
                }
                // The flip also goes through Guard, so an exception from whatever reacts to the
                // change is printed with the toggle's name.
                Guard(delegate { toggle.isOn = !toggle.isOn; }, rest);
                Engine.Frame();
                break;
            case "tap":
                // A tap is a drag that begins and ends at the same point.
                Touch(Number(words[1]), Number(words[2]), Number(words[1]), Number(words[2]));
                break;
            case "drag":
                Touch(Number(words[1]), Number(words[2]), Number(words[3]), Number(words[4]));
                break;
            case "key":
                // The word must match a KeyCode member name exactly, for example "key Escape", or
                // Enum.Parse throws.
                Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                Engine.Frame();
                break;
            case "show":
                Show();
                break;
            case "quit":
                return false;
            default:
                Engine.Print("unknown command " + words[0]);
                break;
        }
        // After any other command the game itself may have asked to quit, for example from a Quit
        // button.
        return !Engine.QuitRequested;
    }

    private static float Number(string text)
    {
        // The invariant culture makes "0.5" parse the same on every system locale.
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    private static void Guard(Action action, string name)
    {
        try
        {
            action();
        }
        catch (Exception e)
        {
            Engine.Print("exception " + e.GetType().Name + ": " + e.Message + " (" + name + ")");
        }
    }

    private static void Touch(float x1, float y1, float x2, float y2)
    {
        // Each touch phase gets its own frame, so the game sees Began before Ended rather than
        // both at once.
        Input.AddTouch(TouchPhase.Began, new Vector2(x1, y1));
        Engine.Frame();
        Input.AddTouch(TouchPhase.Ended, new Vector2(x2, y2));
        Engine.Frame();
    }

    /// <summary>Active, and not under a hidden or non-interactable CanvasGroup, as Unity's UI raycast sees it.</summary>
    private static bool Visible(Component component, bool clickable)
    {
        if (!component.gameObject.activeInHierarchy)
        {
            return false;
        }
        // Walks from the component up to the root. A fully transparent group hides everything
        // under it. For controls, a non-interactable group does too, while text in such a group
        // still counts as visible.
        for (var t = component.transform; t != null; t = t.parent)
        {
            var group = t.GetComponent<CanvasGroup>();
            if (group != null && (group.alpha <= 0 || (clickable && !group.interactable)))
            {
                return false;
            }
        }
        return true;
    }

    private static T Find<T>(string name) where T : Behaviour
    {
        // When several visible objects share the name, the first one FindObjectsOfType returns
        // wins.
        return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(b => b.name == name && Visible(b, true));
    }

    public static void Show()
    {
        Engine.Print("scene " + Application.loadedLevelName);
        foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.enabled && Visible(t, false)))
        {
            // Newlines become " / " so each text stays on one output line.
            Engine.Print("text " + text.name + ": " + text.text.Replace("\n", " / "));
        }
        foreach (var button in UnityEngine.Object.FindObjectsOfType<Button>().Where(b => Visible(b, true)))
        {
            Engine.Print("button " + button.name);
        }
        foreach (var toggle in UnityEngine.Object.FindObjectsOfType<Toggle>().Where(b => Visible(b, true)))
        {
            Engine.Print("toggle " + toggle.name + ": " + toggle.isOn);
        }
        var hero = UnityEngine.Object.FindObjectOfType<CharacterAI>();
        if (hero != null)
        {
            Engine.Print("hero " + hero.transform.position + " " + hero.CharacterPhysics.CurrentState + (hero.IsDead ? " dead" : "")
                + " ammo " + hero.AmmoCount + " gizmos " + hero.GizmoCount);
        }
        var action = UnityEngine.Object.FindObjectOfType<NewActionButton>();
        if (action != null && action.TextSprite.gameObject.activeInHierarchy && action.TextSprite.sprite != null)
        {
            Engine.Print("action " + action.TextSprite.sprite.name);
        }
        // Tiles are listed only inside a stage, where a hero exists, sorted by row and then by
        // column.
        if (hero != null && TileMechanicsBase.Tiles != null)
        {
            foreach (var tile in TileMechanicsBase.Tiles.OrderBy(t => t.Row).ThenBy(t => t.Column))
            {
                Engine.Print("tile " + tile.Row + " " + tile.Column + " " + tile.ActionType + (tile.BlankTile ? " blank" : "") + " " + tile.transform.position);
            }
        }
    }
}
