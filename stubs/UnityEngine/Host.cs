// Stand-in for the Unity engine (UnityEngine): Host, what only the host (the example's program or
// a test) calls — what Unity itself does for the scripts: scenes, prefabs, the frame loop, input
// and screen, and a reset of the whole world.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Host
    {
        internal static bool quit;

        // Plug-in stand-ins clear their state here; never cleared by Reset.
        public static event Action WorldReset;

        // Once a frame after Update and the coroutines, before LateUpdate; never cleared.
        public static event Action Ticked;

        internal static void RaiseTicked() { Ticked?.Invoke(); }

        public static bool QuitRequested { get { return quit; } }
        public static bool PointerOverUI { get; set; }

        // The addresses Application.OpenURL was given, oldest first.
        public static List<string> OpenedURLs { get; } = new List<string>();

        // The GUI.Label texts of the last frame.
        public static List<string> Labels { get { return World.lastLabels; } }

        public static void Reset(string persistentDataPath)
        {
            World.Reset();
            Input._mousePosition = Vector3.zero;
            Input._held = Input._heldLastFrame = Input._down = false;
            Screen._width = 1080;
            Screen._height = 1920;
            Screen._fullScreen = true;
            Application.targetFrameRate = -1;
            PointerOverUI = false;
            quit = false;
            OpenedURLs.Clear();
            RenderTexture.active = null;
            Random.InitState(0);
            Directory.CreateDirectory(persistentDataPath);
            Application._persistentDataPath = persistentDataPath;
            PlayerPrefs.Reload();
            WorldReset?.Invoke();
        }

        // The builder runs inside a build scope: what it makes gets Awake/OnEnable after it returns.
        public static void RegisterScene(string name, Action build) { World.scenes[name] = build; }

        // A prefab asset: no messages, not found by Find*.
        public static GameObject Prefab(Func<GameObject> build)
        {
            World.prefabDepth++;
            try { return build(); }
            finally { World.prefabDepth--; }
        }

        // Built on the first Resources.Load(path).
        public static void RegisterPrefab(string path, Func<GameObject> build)
        {
            World.prefabBuilders[path] = build;
            World.prefabs.Remove(path);
        }

        // Loads the scene now, as at a frame's end.
        public static void LoadScene(string name) { World.LoadSceneNow(name); }

        public static void RunFrame() { World.RunFrame(); }

        // Frames for that many unscaled seconds (60 a second); stops early once quit.
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds * 60.0);
            for (int i = 0; i < frames && !quit; i++) World.RunFrame();
        }

        // GetMouseButtonDown(0) is true in the first frame after held goes true.
        public static void SetMouse(Vector3 position, bool held)
        {
            Input._mousePosition = position;
            Input._held = held;
        }

        // The root motion of the animator's run clip, in units a second at speed 1.
        public static void SetRootSpeed(Animator animator, float unitsPerSecond) { animator.rootSpeed = unitsPerSecond; }
    }
}
