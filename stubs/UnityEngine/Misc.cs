// Stand-in for UnityEngine (modules held as data): ParticleSystem, Animator, JsonUtility, the Android bridge (not on Android:
// Java calls are remembered and answer defaults; an alert dialog is shown to the host through AndroidDialog), Tilemaps.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        bool m_Playing;
        float m_StartTime, m_Duration = 5f;

        public struct MainModule
        {
            internal ParticleSystem m_System;
            public float duration { get => m_System.m_Duration; set => m_System.m_Duration = value; }
        }

        public MainModule main => new MainModule { m_System = this };
        // Plays for its duration once started.
        public bool isPlaying
        {
            get
            {
                if (m_Playing && Time.time - m_StartTime >= m_Duration) m_Playing = false;
                return m_Playing;
            }
        }
        public void Play() { m_Playing = true; m_StartTime = Time.time; }
        public void Stop() { m_Playing = false; }
    }

    // Keeps its parameters and the state last asked for with Play.
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_Params = new Dictionary<string, object>();

        public string currentState { get; private set; }
        public void SetTrigger(string name) => m_Params[name] = true;
        public void SetBool(string name, bool value) => m_Params[name] = value;
        public bool GetBool(string name) => m_Params.TryGetValue(name, out var v) && v is bool b && b;
        public void Play(string stateName) => currentState = stateName;
    }

    // JSON of the public fields of [Serializable] classes.
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions { IncludeFields = true };
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, s_Options);
    }

    // ---- Android bridge: this host is not Android ----
    public delegate void AndroidJavaRunnable();

    // An object of the Java side: calls are remembered, builder calls return the object itself, an
    // activity runs what it is handed for its UI thread, and a dialog's show() puts it on the screen
    // that AndroidDialog reads.
    public class AndroidJavaObject : IDisposable
    {
        internal readonly string className;
        internal readonly Dictionary<string, object[]> calls = new Dictionary<string, object[]>();

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }
        public void Call(string methodName, params object[] args)
        {
            calls[methodName] = args;
            if (methodName == "runOnUiThread" && args.Length == 1 && args[0] is AndroidJavaRunnable run) run();
            else if (methodName == "show") AndroidDialog.Show(this);
        }
        public T Call<T>(string methodName, params object[] args)
        {
            Call(methodName, args);
            return this is T self ? self : default;
        }
        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) => default;
        public T GetStatic<T>(string fieldName) => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(fieldName) : default;
        public void Dispose() { }
    }

    // The dialog on the screen, for the host: its title and message, and its neutral button to press.
    public static class AndroidDialog
    {
        static AndroidJavaObject shown;

        public static string Title => Text("setTitle");
        public static string Message => Text("setMessage");

        static string Text(string call) => shown != null && shown.calls.TryGetValue(call, out var args) ? (string)args[0] : null;

        internal static void Clear() => shown = null;

        internal static void Show(AndroidJavaObject dialog)
        {
            shown = dialog;
            Debug.Log("Dialog: " + Title + ": " + Message);
        }

        public static void PressNeutralButton()
        {
            var args = shown.calls["setNeutralButton"];
            shown = null;
            args[1].GetType().GetMethod("onClick").Invoke(args[1], new object[] { null, -3 });
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public class AndroidJavaProxy
    {
        public readonly string javaInterface;
        public AndroidJavaProxy(string javaInterface) { this.javaInterface = javaInterface; }
    }
}

namespace UnityEngine.Tilemaps
{
    public class Tilemap : Component { }
}
