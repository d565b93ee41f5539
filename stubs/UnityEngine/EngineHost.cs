// Stand-in for UnityEngine (engine core): EngineHost — the host's side of the engine, called by the start (example/) and tests.
//
//   EngineHost.ResourcesRoot = ".../src/Resources";     // Resources.Load reads <root>/<path>.<any extension>
//   EngineHost.PersistentDataPath = "/tmp/...";         // Application.persistentDataPath (PlayerPrefs file lives here)
//   EngineHost.RegisterScene("Title", () => { ... });   // builds the scene's objects; their Awake/OnEnable run after the builder
//   EngineHost.RegisterResource("Prefabs/X", prefab);   // what Resources.Load("Prefabs/X") returns (otherwise a blank placeholder)
//   EngineHost.RedirectWebHost("news.example", "http://127.0.0.1:8080");   // web requests to that host go to this address instead
//   var prefab = EngineHost.CreatePrefab("X");          // a template object outside any scene (no lifecycle, not found by Find)
//   EngineHost.LoadScene("Title");                      // SceneManager.LoadScene, carried out at once
//   EngineHost.RunFrame(); EngineHost.RunFrames(600);   // one frame = FrameTime seconds (default 1/60); FixedUpdate every Time.fixedDeltaTime
//   EngineHost.RunUntil(() => cond, maxFrames);         // frames until cond holds; returns whether it did
//   EngineHost.QuitRequested                            // set by Application.Quit (OnApplicationQuit has run then)
//   EngineHost.Build(() => { ... });                    // creates objects with Awake/OnEnable deferred to the end, like a loaded scene
//   EngineHost.Reset();                                 // for tests: drops all objects, scenes, registrations and time
//   InputHost.Press(0, screenPos, uiObject); InputHost.Release(0);   // a finger on the touch screen (on a UI object or the world)
//
// Single-threaded: everything runs on the caller's thread. With Paced = true each frame sleeps to last FrameTime of wall-clock time.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static Runtime Runtime = new Runtime();
        static string s_ResourcesRoot, s_PersistentDataPath;

        public static float FrameTime { get; set; } = 1f / 60f;
        public static bool Paced { get; set; }
        public static bool QuitRequested { get; internal set; }

        public static string ResourcesRoot
        {
            get => s_ResourcesRoot ?? System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
            set { s_ResourcesRoot = value; Resources.ClearCache(); }
        }

        public static string PersistentDataPath
        {
            get
            {
                if (s_PersistentDataPath == null)
                    s_PersistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "unity-standin", "persistent");
                System.IO.Directory.CreateDirectory(s_PersistentDataPath);
                return s_PersistentDataPath;
            }
            set { s_PersistentDataPath = value; PlayerPrefs.Reload(); }
        }

        // Every Debug.Log* line with its level.
        public static event Action<string, LogType> LogReceived;
        internal static void RaiseLog(string text, LogType type) => LogReceived?.Invoke(text, type);

        public static void RegisterScene(string name, Action build) => Runtime.RegisterScene(name, build);
        public static void RegisterResource(string path, Object asset) => Resources.Register(path, asset);
        public static void RedirectWebHost(string host, string baseUrl) => Networking.Http.Redirects[host] = baseUrl.TrimEnd('/');

        public static GameObject CreatePrefab(string name)
        {
            var go = new GameObject(name);
            Runtime.MakeAsset(go);
            return go;
        }

        public static void LoadScene(string name)
        {
            SceneManagement.SceneManager.LoadScene(name);
            Runtime.ProcessSceneLoads();
        }

        public static void Build(Action build) => Runtime.Build(build);

        public static void RunFrame()
        {
            if (QuitRequested) return;
            var watch = Paced ? Stopwatch.StartNew() : null;
            Runtime.RunFrame(FrameTime);
            if (watch != null)
            {
                int rest = (int)(FrameTime * 1000f - watch.ElapsedMilliseconds);
                if (rest > 0) System.Threading.Thread.Sleep(rest);
            }
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count && !QuitRequested; i++) RunFrame();
        }

        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !QuitRequested; i++)
            {
                if (condition()) return true;
                RunFrame();
            }
            return condition();
        }

        public static void Reset()
        {
            Runtime.Drop();
            Runtime = new Runtime();
            Time.Reset();
            Resources.ClearCache();
            Resources.ClearRegistered();
            Physics2D.Reset();
            InputHost.Reset();
            SceneManagement.SceneManager.ClearEvents();
            PlayerPrefs.Reload();
            AndroidDialog.Clear();
            Networking.Http.Redirects.Clear();
            QuitRequested = false;
        }

        internal static void RequestQuit()
        {
            if (QuitRequested) return;
            Runtime.SendToAll("OnApplicationQuit");
            PlayerPrefs.Save();
            QuitRequested = true;
        }
    }
}
