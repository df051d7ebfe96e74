// Stand-in for UnityEngine: Time, Input, Screen, Application, PlayerPrefs, Resources, Debug, Social, SystemInfo.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>Simulated time; EngineLoop advances it by a fixed step each frame.</summary>
    public static class Time
    {
        internal static double timeD, levelD;
        static float scale = 1f;

        public static float deltaTime { get; private set; } = EngineLoop.FrameTime;
        /// <summary>
        /// In Unity this is a smoothed average of recent frame times; this stub just returns the
        /// current deltaTime.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float time => (float)timeD;
        public static float timeSinceLevelLoad => (float)levelD;
        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get => scale;
            set => scale = Math.Max(0f, value);
        }

        internal static void BeginFrame(float frameTime)
        {
            frameCount++;
            deltaTime = frameTime * scale;
            timeD += deltaTime;
            levelD += deltaTime;
        }

        internal static void Reset()
        {
            timeD = levelD = 0;
            scale = 1f;
            frameCount = 0;
            deltaTime = EngineLoop.FrameTime;
        }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled,
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>
    /// Touches as the host sets them. What is set between frames takes effect at the start of the
    /// next frame and stays until changed. As on a phone, the first touch also drives the mouse
    /// (position and button 0).
    /// </summary>
    public static class Input
    {
        static Touch[] touchesNow = new Touch[0], touchesNext = new Touch[0];
        static Vector3 mouseNow, mouseNext;
        static bool pressedNow, pressedBefore, pressedNext;

        public static void SetTouches(params Touch[] touches)
        {
            touchesNext = (Touch[])(touches ?? new Touch[0]).Clone();
            if (touchesNext.Length > 0)
            {
                mouseNext = touchesNext[0].position;
                pressedNext = touchesNext[0].phase != TouchPhase.Ended && touchesNext[0].phase != TouchPhase.Canceled;
            }
            else pressedNext = false;
        }

        public static void ClearTouches() => SetTouches();

        internal static void BeginFrame()
        {
            touchesNow = touchesNext;
            mouseNow = mouseNext;
            pressedBefore = pressedNow;
            pressedNow = pressedNext;
        }

        internal static void Reset()
        {
            touchesNow = touchesNext = new Touch[0];
            mouseNow = mouseNext = Vector3.zero;
            pressedNow = pressedBefore = pressedNext = false;
        }

        public static int touchCount => touchesNow.Length;
        public static Touch[] touches => (Touch[])touchesNow.Clone();
        public static Touch GetTouch(int index) => touchesNow[index];

        public static Vector3 mousePosition => mouseNow;
        /// <summary>
        /// Buttons other than 0 always read false in this stub. In Unity, buttons 1 and 2 report
        /// the mouse's right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && pressedNow;
        public static bool GetMouseButtonDown(int button) => button == 0 && pressedNow && !pressedBefore;
        public static bool GetMouseButtonUp(int button) => button == 0 && !pressedNow && pressedBefore;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;

        /// <summary>
        /// The fullscreen argument is ignored here; Unity also switches fullscreen mode with this
        /// call.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public enum SystemLanguage
    {
        English = 10,
        Korean = 23,
        Unknown = 42,
    }

    public static class Application
    {
        static string dataPath = Path.Combine(Path.GetTempPath(), "UnityStandIn", "persistentData");

        /// <summary>Queued; done at the end of the frame (see EngineLoop).</summary>
        public static void LoadLevel(string name) => Scene.RequestLoad(name);

        public static string loadedLevelName { get; internal set; } = "";

        /// <summary>Folder for the game's files; created when read. The host may point it elsewhere.</summary>
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            // Unity's persistentDataPath has no setter; here the host can redirect it, and
            // PlayerPrefs then reads from the new folder.
            set => dataPath = value;
        }

        /// <summary>English unless the host sets it.</summary>
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
    }

    /// <summary>
    /// Preferences kept from one start to the next, as on a device: PlayerPrefs.json under
    /// persistentDataPath, read again when that folder changes and written on each change.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string file;

        static Dictionary<string, object> Values
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (path == file) return values;
                file = path;
                values = new Dictionary<string, object>();
                if (File.Exists(path))
                    foreach (var pair in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path)))
                        values[pair.Key] = pair.Value.ValueKind == JsonValueKind.Number ? pair.Value.GetInt32() : (object)pair.Value.GetString();
                return values;
            }
        }

        static void Set(string key, object value)
        {
            Values[key] = value;
            // Unity keeps changes in memory until Save or quit; this stub rewrites the whole file
            // on every set.
            File.WriteAllText(file, JsonSerializer.Serialize(values));
        }

        public static void SetString(string key, string value) => Set(key, value ?? "");

        public static void SetInt(string key, int value) => Set(key, value);

        public static string GetString(string key, string defaultValue = "") =>
            Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;

        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;

        public static void DeleteAll()
        {
            Values.Clear();
            File.Delete(file);
        }
    }

    /// <summary>Assets by path, as the host registers them.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static void Register(string path, Object asset) => assets[path] = asset;

        public static Object Load(string path)
        {
            if (assets.TryGetValue(path, out var asset) && asset) return asset;
            Debug.LogWarning("Resources.Load: nothing registered at '" + path + "'");
            return null;
        }

        public static T Load<T>(string path) where T : Object => Load(path) as T;

        internal static void Clear() => assets.Clear();
    }

    /// <summary>Prints to the console, one entry per call; Logged lets tests watch.</summary>
    public static class Debug
    {
        public static event Action<string> Logged;

        static void Write(string line)
        {
            Console.Out.WriteLine(line);
            Logged?.Invoke(line);
        }

        static string Text(object message) => message == null ? "Null" : message.ToString();

        public static void Log(object message) => Write(Text(message));
        /// <summary>
        /// The context object is ignored here; in Unity it links the log entry to that object in
        /// the Editor.
        /// </summary>
        public static void Log(object message, Object context) => Write(Text(message));
        public static void LogWarning(object message) => Write("[Warning] " + Text(message));
        public static void LogWarning(object message, Object context) => Write("[Warning] " + Text(message));
        public static void LogError(object message) => Write("[Error] " + Text(message));
        public static void LogError(object message, Object context) => Write("[Error] " + Text(message));

        /// <summary>The exception with its stack, minus the reflection frames of the engine's calls.</summary>
        public static void LogException(Exception exception)
        {
            var lines = new List<string>();
            foreach (string line in exception.ToString().Split('\n'))
                if (!line.TrimStart().StartsWith("at System.Reflection.")) lines.Add(line.TrimEnd('\r'));
            Write("[Error] " + string.Join(Environment.NewLine, lines));
        }
    }

    /// <summary>Achievements stand-in: reports are logged and always succeed.</summary>
    public static class Social
    {
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Debug.Log("[Social.ReportProgress] " + achievementID + " " + progress);
            callback?.Invoke(true);
        }
    }

    public static class SystemInfo
    {
        static readonly string deviceId = Guid.NewGuid().ToString("N");

        /// <summary>Fixed for the process; the DEVICE_ID environment variable overrides it.</summary>
        public static string deviceUniqueIdentifier =>
            Environment.GetEnvironmentVariable("DEVICE_ID") is string id && id.Length > 0 ? id : deviceId;
    }
}
