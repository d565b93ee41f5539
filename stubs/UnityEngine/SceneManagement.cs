// Stand-in for UnityEngine.SceneManagement: scenes are built by what EngineHost.RegisterScene registered for each name.
using System;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        readonly int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }
        SceneData Data => EngineHost.Runtime.Scene(m_Handle);

        public int handle => m_Handle;
        public string name => Data?.name;
        public bool isLoaded => Data?.isLoaded ?? false;
        public bool IsValid() => Data != null;

        public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
        public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
        public bool Equals(Scene other) => m_Handle == other.m_Handle;
        public override bool Equals(object other) => other is Scene s && s.m_Handle == m_Handle;
        public override int GetHashCode() => m_Handle;
    }

    public static class SceneManager
    {
        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static void RaiseSceneLoaded(Scene scene, LoadSceneMode mode) => sceneLoaded?.Invoke(scene, mode);
        internal static void ClearEvents() { sceneLoaded = null; }

        public static Scene GetActiveScene() => new Scene(EngineHost.Runtime.ActiveScene?.handle ?? 0);
        public static Scene GetSceneByName(string name)
        {
            foreach (var s in EngineHost.Runtime.LoadedScenes) if (s.name == name) return new Scene(s.handle);
            return default;
        }

        // The load is carried out at the end of the current frame (or at the start of the next one).
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => EngineHost.Runtime.RequestLoad(sceneName, mode);

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => EngineHost.Runtime.RequestLoad(sceneName, mode);

        public static void MergeScenes(Scene sourceScene, Scene destinationScene) =>
            EngineHost.Runtime.MergeScenes(EngineHost.Runtime.Scene(sourceScene.handle), EngineHost.Runtime.Scene(destinationScene.handle));
    }
}
