// Stand-in for the Unity engine (UnityEngine): Time, Screen, Input, Application, PlayerPrefs, Debug
// and Resources, driven by the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    // Simulated: a frame is 1/60 s of unscaled time; inside FixedUpdate deltaTime is fixedDeltaTime.
    public static class Time
    {
        public static float deltaTime { get { return World.inFixed ? World.fixedDeltaTime : World.deltaTime; } }
        public static float fixedDeltaTime { get { return World.fixedDeltaTime; } }
        public static float time { get { return (float)(World.inFixed ? World.fixedTime : World.time); } }
        public static float realtimeSinceStartup { get { return (float)World.realtime; } }
        public static float timeScale { get { return World.timeScale; } set { World.timeScale = value; } }
    }

    public static class Screen
    {
        internal static int _width = 1080, _height = 1920;
        internal static bool _fullScreen = true;

        public static int width { get { return _width; } }
        public static int height { get { return _height; } }
        public static bool fullScreen { get { return _fullScreen; } }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            _width = width;
            _height = height;
            _fullScreen = fullscreen;
        }
    }

    public static class Input
    {
        internal static Vector3 _mousePosition;
        internal static bool _held, _heldLastFrame, _down;

        internal static void BeginFrame()
        {
            _down = _held && !_heldLastFrame;
            _heldLastFrame = _held;
        }

        public static Vector3 mousePosition { get { return _mousePosition; } }
        /// <summary>
        /// Only button 0 is simulated, so GetMouseButton and GetMouseButtonDown always give false
        /// for 1 and 2, which Unity reports for the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && _held; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && _down; }
    }

    public static class Application
    {
        internal static string _persistentDataPath =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Football");

        public static string identifier { get { return "com.example.football"; } }
        public static string productName { get { return "Football"; } }
        public static string persistentDataPath { get { return _persistentDataPath; } }
        /// <summary>
        /// Stored only: each simulated frame still advances a fixed 1/60 s, whatever value is set
        /// here.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;

        public static void OpenURL(string url)
        {
            Console.Out.WriteLine("OpenURL: " + url);
            Host.OpenedURLs.Add(url);
        }

        public static void Quit() { Host.quit = true; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Out.WriteLine(message?.ToString() ?? "Null"); }
        public static void LogError(object message) { Console.Out.WriteLine("Error: " + (message?.ToString() ?? "Null")); }
    }

    public static class Resources
    {
        // The prefab registered for the path, built on its first load; null for an unknown path.
        public static Object Load(string path)
        {
            if (World.prefabs.TryGetValue(path, out var go)) return go;
            if (!World.prefabBuilders.TryGetValue(path, out var build)) return null;
            go = Host.Prefab(build);
            World.prefabs[path] = go;
            return go;
        }
    }

    // Kept in playerprefs.txt under Application.persistentDataPath, one "i|s <tab> key <tab> value"
    // line per key (backslash, tab and newline escaped), written on every Set.
    public static class PlayerPrefs
    {
        static Dictionary<string, (bool isInt, string value)> _prefs;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

        internal static void Reload()
        {
            _prefs = new Dictionary<string, (bool, string)>();
            if (!File.Exists(FilePath)) return;
            foreach (var line in File.ReadAllLines(FilePath, Encoding.UTF8))
            {
                var parts = line.Split('\t');
                if (parts.Length == 3) _prefs[Unescape(parts[1])] = (parts[0] == "i", Unescape(parts[2]));
            }
        }

        static Dictionary<string, (bool isInt, string value)> Prefs
        {
            get { if (_prefs == null) Reload(); return _prefs; }
        }

        static void Write()
        {
            var sb = new StringBuilder();
            foreach (var kv in Prefs)
                sb.Append(kv.Value.isInt ? "i" : "s").Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(kv.Value.value)).Append('\n');
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, sb.ToString(), Encoding.UTF8);
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Prefs.TryGetValue(key, out var v) && v.isInt && int.TryParse(v.value, out var i) ? i : defaultValue;
        }

        /// <summary>
        /// Each Set rewrites the whole file at once, whereas Unity writes PlayerPrefs to disk only
        /// on PlayerPrefs.Save or when quitting. This stub has no Save, HasKey or DeleteKey.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            Prefs[key] = (true, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            Write();
        }

        public static string GetString(string key, string defaultValue)
        {
            return Prefs.TryGetValue(key, out var v) && !v.isInt ? v.value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Prefs[key] = (false, value ?? "");
            Write();
        }
    }
}
