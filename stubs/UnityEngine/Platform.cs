// Stand-in for UnityEngine (engine core): Application, PlayerPrefs (a file under the persistent data path), Resources
// (files under EngineHost.ResourcesRoot, placeholders for art and prefabs), Screen (fixed 1280x720), Input (the host's
// touches, see InputHost), SystemInfo.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }

    public static class Application
    {
        public static bool isPlaying => true;
        public static bool isMobilePlatform => false;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string version { get; set; } = "1.0";
        public static string bundleIdentifier => "com.example.game";
        public static int targetFrameRate { get; set; } = -1;
        public static string persistentDataPath => EngineHost.PersistentDataPath;
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Data");

        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
        public static void Quit() => EngineHost.RequestQuit();
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> s_Values;
        static string FilePath => Path.Combine(EngineHost.PersistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (s_Values == null)
                {
                    s_Values = new Dictionary<string, JsonElement>();
                    try
                    {
                        if (File.Exists(FilePath))
                            s_Values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) ?? s_Values;
                    }
                    catch (Exception e) { Debug.LogWarning("PlayerPrefs file unreadable, starting empty: " + e.Message); }
                }
                return s_Values;
            }
        }

        internal static void Reload() { s_Values = null; }

        static void Set(string key, object value) { Values[key] = JsonSerializer.SerializeToElement(value); Save(); }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) =>
            Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int i) ? i : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) =>
            Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) =>
            Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Registered = new Dictionary<string, Object>();
        static readonly Dictionary<(string, Type), Object> s_Cache = new Dictionary<(string, Type), Object>();

        internal static void Register(string path, Object asset) => s_Registered[Normalize(path)] = asset;
        internal static void ClearRegistered() => s_Registered.Clear();
        internal static void ClearCache() => s_Cache.Clear();
        static string Normalize(string path) => path.Replace('\\', '/').Trim('/');

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        // Registered assets first; text/bytes from a file "<root>/<path>.<ext>"; other asset kinds as blank placeholders.
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            string key = Normalize(path);
            if (s_Registered.TryGetValue(key, out var registered))
                return registered != null && systemTypeInstance.IsInstanceOfType(registered) ? registered : null;
            if (s_Cache.TryGetValue((key, systemTypeInstance), out var cached) && cached != null) return cached;

            Object result = null;
            string file = FindFile(key);
            if (systemTypeInstance == typeof(TextAsset) || (systemTypeInstance == typeof(Object) && file != null && !IsImage(file)))
            {
                if (file != null) result = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
            }
            else result = Placeholder(key, systemTypeInstance);
            if (result != null) s_Cache[(key, systemTypeInstance)] = result;
            return result;
        }

        static bool IsImage(string file)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            return ext == ".png" || ext == ".jpg" || ext == ".psd" || ext == ".tga";
        }

        static string FindFile(string key)
        {
            string dir = Path.Combine(EngineHost.ResourcesRoot, Path.GetDirectoryName(key) ?? "");
            string stem = Path.GetFileName(key);
            if (!Directory.Exists(dir)) return null;
            foreach (var f in Directory.GetFiles(dir))
                if (Path.GetFileNameWithoutExtension(f) == stem && !f.EndsWith(".meta")) return f;
            return null;
        }

        static Object Placeholder(string key, Type type)
        {
            string name = Path.GetFileName(key);
            if (type == typeof(Object) || type == typeof(GameObject))
            {
                var go = EngineHost.CreatePrefab(name);
                return go;
            }
            if (type == typeof(Sprite)) return new Sprite { name = name };
            if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(1, 1) { name = name };
            if (type == typeof(Material)) return new Material(Shader.Find("Sprites/Default")) { name = name };
            if (type == typeof(AudioClip)) return new AudioClip { name = name };
            if (!type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null && !typeof(Component).IsAssignableFrom(type))
            {
                var o = (Object)Activator.CreateInstance(type);
                o.name = name;
                return o;
            }
            return null;
        }

        public static void UnloadAsset(Object assetToUnload) { }
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1280;
        public static int height { get; internal set; } = 720;
        public static float dpi => 96f;
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    // Input: the touch screen's fingers as the host puts them down (InputHost); the first finger also
    // works the left mouse button, as Unity simulates the mouse with touches. The keys are the ones the host presses.
    public static class Input
    {
        public static Vector3 mousePosition { get { var t = FirstTouch(); return t.HasValue ? (Vector3)t.Value.position : Vector3.zero; } }
        public static int touchCount => InputHost.Touches().Length;
        public static Touch[] touches => InputHost.Touches();
        public static string inputString => "";
        public static bool GetKeyDown(KeyCode key) => InputHost.KeyFrames(key).down == Time.frameCount;
        public static bool GetKeyUp(KeyCode key) => InputHost.KeyFrames(key).up == Time.frameCount;
        public static bool GetMouseButton(int button) => button == 0 && FirstTouch().HasValue && FirstTouch().Value.phase != TouchPhase.Ended;
        public static bool GetMouseButtonDown(int button) => button == 0 && FirstTouch()?.phase == TouchPhase.Began;
        public static bool GetMouseButtonUp(int button) => button == 0 && FirstTouch()?.phase == TouchPhase.Ended;

        static Touch? FirstTouch()
        {
            var all = InputHost.Touches();
            return all.Length > 0 ? all[0] : (Touch?)null;
        }
        public static float GetAxis(string axisName) => 0f;
    }

    // The host's fingers on the touch screen (the start and tests put them down). A finger is Began the frame after
    // it is put down, Stationary while it stays, Ended the frame after it is lifted and gone after that. A finger put on
    // a UI object is over the UI: the event system presses that object instead of the game seeing a tap in the world.
    // A key is down the frame after it is pressed, held until it is released and up the frame after that.
    public static class InputHost
    {
        sealed class Key { public KeyCode code; public int down, up = int.MaxValue; }
        static readonly List<Key> s_Keys = new List<Key>();

        public static void PressKey(KeyCode key)
        {
            s_Keys.RemoveAll(k => k.code == key);
            s_Keys.Add(new Key { code = key, down = Time.frameCount + 1 });
        }

        public static void ReleaseKey(KeyCode key)
        {
            foreach (var k in s_Keys) if (k.code == key && k.up == int.MaxValue) k.up = Math.Max(k.down, Time.frameCount + 1);
        }

        // The frames the key goes down and up (int.MaxValue: not yet, or never pressed).
        internal static (int down, int up) KeyFrames(KeyCode key)
        {
            foreach (var k in s_Keys) if (k.code == key) return (k.down, k.up);
            return (int.MaxValue, int.MaxValue);
        }

        sealed class Finger { public int id, down, up = int.MaxValue; public Vector2 position; public GameObject target; }
        static readonly List<Finger> s_Fingers = new List<Finger>();

        public static void Press(int fingerId, Vector2 position, GameObject uiTarget = null)
        {
            s_Fingers.RemoveAll(f => f.id == fingerId);
            s_Fingers.Add(new Finger { id = fingerId, position = position, target = uiTarget, down = Time.frameCount + 1 });
        }

        public static void Release(int fingerId)
        {
            foreach (var f in s_Fingers) if (f.id == fingerId && f.up == int.MaxValue) f.up = Math.Max(f.down, Time.frameCount + 1);
        }

        // The UI object the finger is on (null: none, or no such finger).
        public static GameObject GetTarget(int fingerId)
        {
            foreach (var f in s_Fingers) if (f.id == fingerId && Time.frameCount >= f.down && Time.frameCount <= f.up) return f.target;
            return null;
        }

        internal static Touch[] Touches()
        {
            int now = Time.frameCount;
            s_Fingers.RemoveAll(f => now > f.up);
            var touches = new List<Touch>();
            foreach (var f in s_Fingers)
            {
                if (now < f.down) continue;
                var phase = now == f.up ? TouchPhase.Ended : now == f.down ? TouchPhase.Began : TouchPhase.Stationary;
                touches.Add(new Touch { fingerId = f.id, position = f.position, phase = phase });
            }
            return touches.ToArray();
        }

        internal static void Reset() { s_Fingers.Clear(); s_Keys.Clear(); }
    }

    public enum TouchScreenKeyboardType { Default = 0, ASCIICapable = 1, NumbersAndPunctuation = 2, URL = 3, NumberPad = 4, PhonePad = 5, NamePhonePad = 6, EmailAddress = 7, Social = 9, Search = 10 }

    public enum KeyCode { None = 0, Escape = 27, F = 102, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, LeftControl = 306 }

    public static class SystemInfo
    {
        public static int systemMemorySize => 8192;
        public static bool supportsImageEffects => true;
    }
}
