// Stand-in for Unity's core services: Time, Application, PlayerPrefs, Resources, Debug, Input, Camera, settings and attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        internal static float frameTime, fixedTime, frameDelta, unscaledTime;
        internal static bool inFixedStep;
        public static float timeScale = 1;
        public static float fixedDeltaTime = 0.02f;

        public static float time
        {
            get { return inFixedStep ? fixedTime : frameTime; }
        }

        public static float deltaTime
        {
            get { return inFixedStep ? fixedDeltaTime : frameDelta; }
        }

        internal static void Reset()
        {
            frameTime = fixedTime = frameDelta = unscaledTime = 0;
            inFixedStep = false;
            timeScale = 1;
            fixedDeltaTime = 0.02f;
        }
    }

    public static class Application
    {
        public static string persistentDataPath = "";
        public static string loadedLevelName = "";
        public static int targetFrameRate;

        public static void LoadLevel(string name)
        {
            Engine.PendingLevel = name;
        }

        public static void Quit()
        {
            Engine.QuitRequested = true;
        }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, string> _values = new Dictionary<string, string>();

        private static string FileName
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
        }

        internal static void Load()
        {
            _values.Clear();
            if (File.Exists(FileName))
            {
                foreach (var line in File.ReadAllLines(FileName))
                {
                    var tab = line.IndexOf('\t');
                    _values[line.Substring(0, tab)] = line.Substring(tab + 1);
                }
            }
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FileName, _values.Select(v => v.Key + "\t" + v.Value));
        }

        public static bool HasKey(string key)
        {
            return _values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            _values.Remove(key);
        }

        public static string GetString(string key)
        {
            string value;
            return _values.TryGetValue(key, out value) ? value : "";
        }

        public static void SetString(string key, string value)
        {
            _values[key] = value;
        }

        public static int GetInt(string key)
        {
            int value;
            return int.TryParse(GetString(key), out value) ? value : 0;
        }

        public static void SetInt(string key, int value)
        {
            _values[key] = value.ToString();
        }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public class Sprite : Object
    {
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            var folder = Path.Combine(AppContext.BaseDirectory, "Resources");
            // The stub reads files from a Resources folder beside the program, taking .png files
            // as sprites and any other file as text, whereas Unity loads assets built into the
            // player.
            var file = Directory.Exists(folder)
                ? Directory.GetFiles(folder).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == path
                    && (typeof(T) == typeof(TextAsset)) == (Path.GetExtension(f) != ".png"))
                : null;
            if (file == null)
            {
                return null;
            }
            Object asset;
            if (typeof(T) == typeof(TextAsset))
            {
                var text = new TextAsset();
                text.text = File.ReadAllText(file);
                asset = text;
            }
            else
            {
                // Sprites carry only their name in this stub, with no image, unlike Unity, which
                // loads the texture.
                asset = new Sprite();
            }
            asset.name = path;
            return asset as T;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.Print("log " + message);
        }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    public enum KeyCode
    {
        None = 0,
        B = 98
    }

    public static class Input
    {
        private static List<Touch> _touches = new List<Touch>();
        private static HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();
        public static Vector3 mousePosition;

        public static Touch[] touches
        {
            get { return _touches.ToArray(); }
        }

        public static int touchCount
        {
            get { return _touches.Count; }
        }

        public static Touch GetTouch(int index)
        {
            return _touches[index];
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return _keysDown.Contains(key);
        }

        /// <summary>Host: a touch in the coming frame.</summary>
        public static void AddTouch(TouchPhase phase, Vector2 position)
        {
            var touch = new Touch();
            touch.phase = phase;
            touch.position = position;
            _touches.Add(touch);
        }

        /// <summary>Host: a key pressed down in the coming frame.</summary>
        public static void PressKey(KeyCode key)
        {
            _keysDown.Add(key);
        }

        internal static void Clear()
        {
            _touches.Clear();
            _keysDown.Clear();
        }
    }

    public class Camera : Behaviour
    {
        public float aspect = 16f / 9f;
        public float orthographicSize = 5;

        public static Camera main
        {
            // Any Camera found counts here, whereas Unity's Camera.main is the first enabled
            // camera tagged MainCamera.
            get { return Object.FindObjectOfType<Camera>(); }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            // Returns the point unchanged in this stub, whereas Unity maps screen pixels through
            // the camera's projection into world space.
            return position;
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount;
        public static int antiAliasing;
        public static int shadowCascades;
        public static float shadowDistance;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        public static int sleepTimeout;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type type;

        public RequireComponent(Type type)
        {
            this.type = type;
        }
    }
}
