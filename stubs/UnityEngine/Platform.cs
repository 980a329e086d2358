// Stand-in for the engine's platform layer: PlayerPrefs (a plain text file under persistentDataPath),
// a two-finger touch screen with the engine's mouse simulation from finger 0, Application, Screen, SleepTimeout,
// Handheld, and the phone's Java side (AndroidJavaClass/AndroidJavaObject) as a table of fields.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");

        /// <summary>The stored values, loaded from the file of the current persistentDataPath.</summary>
        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null && loadedFrom == FilePath) return values;
                loadedFrom = FilePath;
                values = new Dictionary<string, object>();
                if (File.Exists(loadedFrom))
                    foreach (var line in File.ReadAllLines(loadedFrom))
                    {
                        var parts = line.Split(' ');
                        if (parts.Length != 3) continue;
                        string key = Uri.UnescapeDataString(parts[1]), text = Uri.UnescapeDataString(parts[2]);
                        values[key] = parts[0] == "int" ? int.Parse(text)
                            : parts[0] == "float" ? float.Parse(text, System.Globalization.CultureInfo.InvariantCulture)
                            : (object)text;
                    }
                return values;
            }
        }

        public static IReadOnlyDictionary<string, object> All => Values;

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value ?? "";

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, Values.Select(kv =>
                (kv.Value is int ? "int" : kv.Value is float ? "float" : "string") + " " + Uri.EscapeDataString(kv.Key) + " " +
                Uri.EscapeDataString(Convert.ToString(kv.Value, System.Globalization.CultureInfo.InvariantCulture))));
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>
    /// A touch screen of up to two fingers. Finger 0 also drives the mouse: mousePosition follows it,
    /// button 0 is down in the frame it lands and up in the frame it lifts; in that frame the lifted
    /// finger is still among the touches, with phase Ended.
    /// </summary>
    public static class Input
    {
        static readonly SortedDictionary<int, Touch> fingers = new SortedDictionary<int, Touch>();

        public static Vector3 mousePosition { get; private set; }
        public static Touch[] touches => fingers.Values.ToArray();

        public static bool GetMouseButtonDown(int button) => button == 0 && fingers.TryGetValue(0, out var t) && t.phase == TouchPhase.Began;
        public static bool GetMouseButtonUp(int button) => button == 0 && fingers.TryGetValue(0, out var t) && t.phase == TouchPhase.Ended;

        internal static void Place(int finger, Vector2 position)
        {
            bool down = fingers.TryGetValue(finger, out var t) && t.phase != TouchPhase.Ended;
            fingers[finger] = new Touch { fingerId = finger, position = position, phase = down ? TouchPhase.Moved : TouchPhase.Began };
            if (finger == 0) mousePosition = position;
        }

        internal static void Lift(int finger)
        {
            if (fingers.TryGetValue(finger, out var t)) fingers[finger] = new Touch { fingerId = finger, position = t.position, phase = TouchPhase.Ended };
        }

        internal static void EndFrame()
        {
            foreach (var t in fingers.Values.ToArray())
            {
                if (t.phase == TouchPhase.Ended) fingers.Remove(t.fingerId);
                else fingers[t.fingerId] = new Touch { fingerId = t.fingerId, position = t.position, phase = TouchPhase.Stationary };
            }
        }

        internal static void Clear()
        {
            fingers.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11 }

    public static class Application
    {
        static readonly string advertisingId = Guid.NewGuid().ToString();

        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        /// <summary>The build's target.</summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;

        /// <summary>PERSISTENT_DATA_PATH, or a folder under the user's local application data.</summary>
        public static string persistentDataPath => Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") is string p && p != ""
            ? p : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "disc-game");

        public static void OpenURL(string url) => Debug.Log("Application.OpenURL " + url);

        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback callback)
        {
            callback(advertisingId, true, "");
            return true;
        }
    }

    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Handheld
    {
        public static void Vibrate() => Debug.Log("Handheld.Vibrate");
    }

    /// <summary>An object on the phone's Java side: its fields are read from a table that the host seeds.</summary>
    public class AndroidJavaObject
    {
        /// <summary>Field values by "class.field".</summary>
        public static readonly Dictionary<string, object> Fields = new Dictionary<string, object>();

        protected readonly string className;

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public T Get<T>(string fieldName) => Fields.TryGetValue(className + "." + fieldName, out var v) ? (T)v : default;

        /// <summary>Does nothing more: the Java side is not here.</summary>
        public void Call(string methodName, params object[] args) { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }

        public T GetStatic<T>(string fieldName) => Get<T>(fieldName);
    }
}
