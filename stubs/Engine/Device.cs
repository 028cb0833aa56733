// Stand-in for the device side of UnityEngine: Time, Input, Random, Screen, Application, Debug, PlayerPrefs
// (kept in the file named by $PLAYERPREFS), Resources, Camera and ParticleSystem.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        public static float time => (float)Engine.now;
        public static float deltaTime { get; internal set; } = Engine.FrameTime;
        /// <summary>
        /// Fixed at 0.02 with no setter, whereas Unity lets fixedDeltaTime be assigned.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public static class Input
    {
        internal static bool tap, back;

        public static bool anyKeyDown => tap || back;
        /// <summary>
        /// Ignores the key and reports the back flag for every KeyCode, while Unity checks the key
        /// named.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => back;
    }

    public static class Random
    {
        /// <summary>
        /// Seeded with 1 here and reseeded by Engine.NewWorld, so every run draws the same numbers,
        /// while Unity seeds differently at each launch.
        /// </summary>
        static System.Random random = new System.Random(1);

        public static void InitState(int seed) => random = new System.Random(seed);
        public static int Range(int min, int max) => max <= min ? min : random.Next(min, max);
        /// <summary>
        /// NextDouble never returns 1, so max is never produced here, while Unity's float Range can
        /// return max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
    }

    public static class Application
    {
        public static bool isEditor => false;
        public static string version => "1.0";
        public static string identifier => "com.example.anotherspacegame";

        /// <summary>
        /// Only prints the address to the transcript, while Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Engine.Print("[url] " + url);

        /// <summary>
        /// Only sets a flag that stops Engine.Run and saves the prefs; the process keeps running.
        /// </summary>
        public static void Quit()
        {
            Engine.QuitRequested = true;
            PlayerPrefs.Save();
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Print(message?.ToString() ?? "Null");
        public static void LogFormat(string format, params object[] args) => Engine.Print(string.Format(format, args));
        public static void LogWarning(object message) => Log(message);
        public static void LogWarningFormat(string format, params object[] args) => LogFormat(format, args);
        public static void LogError(object message) => Log(message);
        public static void LogErrorFormat(string format, params object[] args) => LogFormat(format, args);

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }
    }

    // File format: one "key<TAB>int|float|string<TAB>value" line per key; \ tab and newline escaped with '\'.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();
        static bool loaded;

        static string FilePath => Environment.GetEnvironmentVariable("PLAYERPREFS") is string p && p != "" ? p : "playerprefs.txt";

        internal static void Reset(bool restart)
        {
            prefs.Clear();
            loaded = !restart;
            if (!restart && File.Exists(FilePath))
            {
                File.Delete(FilePath);
            }
        }

        static Dictionary<string, object> Data
        {
            get
            {
                if (!loaded)
                {
                    loaded = true;
                    Load();
                }
                return prefs;
            }
        }

        static void Load()
        {
            if (!File.Exists(FilePath))
            {
                return;
            }
            foreach (string[] p in File.ReadAllLines(FilePath).Select(l => l.Split('\t')).Where(p => p.Length == 3))
            {
                string v = Unescape(p[2]);
                prefs[Unescape(p[0])] = p[1] switch
                {
                    "int" => int.Parse(v, CultureInfo.InvariantCulture),
                    "float" => float.Parse(v, CultureInfo.InvariantCulture),
                    _ => v
                };
            }
        }

        public static void Save() => File.WriteAllLines(FilePath, Data.Select(kv => Escape(kv.Key) + "\t" +
            (kv.Value is int ? "int" : kv.Value is float ? "float" : "string") + "\t" + Escape(Convert.ToString(kv.Value, CultureInfo.InvariantCulture))));

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    c = s[++i] switch { 't' => '\t', 'n' => '\n', 'r' => '\r', char x => x };
                }
                sb.Append(c);
            }
            return sb.ToString();
        }

        public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Data[key] = value;
        public static void SetString(string key, string value) => Data[key] = value ?? "";
        public static bool HasKey(string key) => Data.ContainsKey(key);
    }

    public static class Resources
    {
        public static Object[] LoadAll(string path) => Engine.resources.TryGetValue(path, out List<Object> list) ? list.ToArray() : new Object[0];
    }

    // Orthographic camera with the screen's aspect (1080 x 1920).
    public class Camera : Behaviour
    {
        const float Aspect = 1080f / 1920f;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;

        public static Camera main =>
            Engine.comps.OfType<Camera>().FirstOrDefault(c => c.Alive && c.enabled && c.go.activeInHierarchy && c.go.CompareTag("MainCamera"));

        /// <summary>
        /// Treats every camera as orthographic with a fixed 1080 by 1920 aspect, while Unity
        /// handles perspective cameras and the real screen shape.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            float h = 2 * orthographicSize;
            return transform.position + transform.right * ((p.x - 0.5f) * h * Aspect) + transform.up * ((p.y - 0.5f) * h) + transform.forward * p.z;
        }
    }

    public class ParticleSystem : Component
    {
        bool playing;

        public bool isPlaying => playing;
        public bool isPaused => false;
        public bool isStopped => !playing;
        public void Play() => playing = true;
        public void Stop() => playing = false;
    }
}
