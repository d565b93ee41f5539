// Stand-in for UnityEngine (engine core): the object registry, scenes and the frame loop behind EngineHost.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal sealed class SceneData
    {
        internal int handle;
        internal string name;
        internal bool isLoaded;
        internal readonly List<Transform> roots = new List<Transform>();
    }

    internal sealed class InvokeScheduler
    {
        sealed class Entry { public MonoBehaviour owner; public string name; public float time, rate; }
        readonly List<Entry> m_Entries = new List<Entry>();

        internal void Add(MonoBehaviour owner, string name, float delay, float rate)
        {
            if (Messages.Find(owner.GetType(), name, 0) == null)
            {
                Debug.LogError($"Trying to Invoke method: {owner.GetType().Name}.{name} couldn't be called.");
                return;
            }
            m_Entries.Add(new Entry { owner = owner, name = name, time = Time.time + delay, rate = rate });
        }
        internal void Cancel(MonoBehaviour owner, string name) => m_Entries.RemoveAll(e => e.owner == (object)owner && (name == null || e.name == name));
        internal bool IsInvoking(MonoBehaviour owner, string name) => m_Entries.Exists(e => e.owner == (object)owner && (name == null || e.name == name));

        internal void Run()
        {
            foreach (var e in m_Entries.ToArray())
            {
                if (!m_Entries.Contains(e)) continue;
                if (e.owner == null) { m_Entries.Remove(e); continue; }
                if (Time.time < e.time) continue;
                if (e.rate > 0f) e.time += e.rate; else if (e.rate == 0f) e.time = Time.time; else m_Entries.Remove(e);
                Messages.Call(e.owner, e.name);
            }
        }
    }

    internal sealed class Runtime
    {
        internal readonly CoroutineScheduler Coroutines = new CoroutineScheduler();
        internal readonly InvokeScheduler Invokes = new InvokeScheduler();

        readonly Dictionary<string, Action> m_Builders = new Dictionary<string, Action>();
        readonly Dictionary<int, SceneData> m_Scenes = new Dictionary<int, SceneData>();
        readonly List<SceneData> m_Loaded = new List<SceneData>();
        readonly SceneData m_DontDestroy, m_Assets;
        SceneData m_Active, m_Building;
        int m_NextHandle = 1;

        readonly List<MonoBehaviour> m_Behaviours = new List<MonoBehaviour>();
        internal readonly List<Collider2D> Colliders = new List<Collider2D>();
        internal readonly List<Rigidbody2D> Bodies = new List<Rigidbody2D>();
        internal readonly List<Camera> Cameras = new List<Camera>();
        readonly List<MonoBehaviour> m_PendingStart = new List<MonoBehaviour>();
        readonly List<Object> m_DestroyQueue = new List<Object>();
        readonly List<(Object obj, float time)> m_TimedDestroys = new List<(Object, float)>();
        readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> m_PendingLoads = new List<(string, LoadSceneMode, AsyncOperation)>();

        int m_SuspendDepth;
        readonly List<GameObject> m_Deferred = new List<GameObject>();

        internal Runtime()
        {
            m_Assets = NewScene("", false);
            m_DontDestroy = NewScene("DontDestroyOnLoad", true);
            m_Active = NewScene("Untitled", true);
            m_Loaded.Add(m_Active);
        }

        SceneData NewScene(string name, bool loaded)
        {
            var s = new SceneData { handle = m_NextHandle++, name = name, isLoaded = loaded };
            m_Scenes[s.handle] = s;
            return s;
        }

        // ---- scenes ----
        internal SceneData Scene(int handle) => m_Scenes.TryGetValue(handle, out var s) ? s : null;
        internal SceneData ActiveScene => m_Active;
        internal IReadOnlyList<SceneData> LoadedScenes => m_Loaded;

        internal void RegisterScene(string name, Action build)
        {
            m_Builders[name] = build;
        }

        internal AsyncOperation RequestLoad(string name, LoadSceneMode mode)
        {
            if (name == null || !m_Builders.ContainsKey(name))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new AsyncOperation();
            m_PendingLoads.Add((name, mode, op));
            return op;
        }

        internal void ProcessSceneLoads()
        {
            while (m_PendingLoads.Count > 0)
            {
                var (name, mode, op) = m_PendingLoads[0];
                if (!op.allowSceneActivation) { op.m_Progress = 0.9f; return; }
                m_PendingLoads.RemoveAt(0);
                if (mode == LoadSceneMode.Single)
                    foreach (var s in m_Loaded.ToArray()) UnloadScene(s);
                var scene = NewScene(name, true);
                m_Loaded.Add(scene);
                // The builder's objects go into the new scene; an additive load leaves the active scene as it
                // was, also while the new objects wake.
                if (mode == LoadSceneMode.Single || m_Active == null || !m_Active.isLoaded) m_Active = scene;
                Build(() => { m_Building = scene; try { m_Builders[name](); } finally { m_Building = null; } });
                op.Complete();
                SceneManager.RaiseSceneLoaded(new Scene(scene.handle), mode);
            }
        }

        // Moves the roots of source into destination and unloads source.
        internal void MergeScenes(SceneData source, SceneData destination)
        {
            if (source == null || destination == null || !source.isLoaded || !destination.isLoaded || source == destination) return;
            foreach (var root in source.roots.ToArray())
            {
                SetSceneHandle(root, destination.handle);
                destination.roots.Add(root);
            }
            source.roots.Clear();
            if (m_Active == source) m_Active = destination;
            UnloadScene(source);
        }

        void UnloadScene(SceneData s)
        {
            foreach (var root in s.roots.ToArray()) DestroyNow(root.m_GameObject);
            s.isLoaded = false;
            m_Loaded.Remove(s);
            if (m_Active == s) m_Active = m_Loaded.Count > 0 ? m_Loaded[m_Loaded.Count - 1] : null;
        }

        // Objects made while building get Awake/OnEnable after the builder has set them up.
        internal void Build(Action build)
        {
            m_SuspendDepth++;
            try { build(); }
            finally
            {
                m_SuspendDepth--;
                if (m_SuspendDepth == 0)
                {
                    var deferred = m_Deferred.ToArray();
                    m_Deferred.Clear();
                    foreach (var go in deferred) Reconcile(go);
                }
            }
        }

        // ---- objects ----
        internal void Register(GameObject go)
        {
            if (m_Active == null) { m_Active = NewScene("Untitled", true); m_Loaded.Add(m_Active); }
            SceneData s = m_Building ?? m_Active;
            go.m_SceneHandle = s.handle;
            s.roots.Add(go.m_Transform);
        }

        internal void MakeAsset(GameObject go)
        {
            SiblingList(go.m_Transform).Remove(go.m_Transform);
            go.m_IsAsset = true;
            SetSceneHandle(go.m_Transform, m_Assets.handle);
            m_Assets.roots.Add(go.m_Transform);
        }

        internal void MoveToDontDestroyOnLoad(GameObject go)
        {
            if (go.m_Transform.m_Parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            if (go.m_IsAsset || go.m_SceneHandle == m_DontDestroy.handle) return;
            SiblingList(go.m_Transform).Remove(go.m_Transform);
            SetSceneHandle(go.m_Transform, m_DontDestroy.handle);
            m_DontDestroy.roots.Add(go.m_Transform);
        }

        static void SetSceneHandle(Transform t, int handle)
        {
            t.m_GameObject.m_SceneHandle = handle;
            foreach (var c in t.m_Children) SetSceneHandle(c, handle);
        }

        internal List<Transform> SiblingList(Transform t)
        {
            if (t.m_Parent != null) return t.m_Parent.m_Children;
            var s = Scene(t.m_GameObject.m_SceneHandle);
            return s != null ? s.roots : new List<Transform>();
        }

        internal void Reparent(Transform t, Transform parent)
        {
            SiblingList(t).Remove(t);
            t.m_Parent = parent;
            t.Touch();
            if (parent != null)
            {
                parent.m_Children.Add(t);
                SetSceneHandle(t, parent.m_GameObject.m_SceneHandle);
            }
            else
            {
                var s = Scene(t.m_GameObject.m_SceneHandle);
                if (s == null || (!s.isLoaded && s != m_Assets)) { s = m_Active; SetSceneHandle(t, s.handle); }
                s.roots.Add(t);
            }
        }

        internal IEnumerable<GameObject> RootObjects()
        {
            foreach (var s in m_Loaded.ToArray())
                foreach (var t in s.roots.ToArray()) yield return t.m_GameObject;
            foreach (var t in m_DontDestroy.roots.ToArray()) yield return t.m_GameObject;
        }

        // EngineHost.Reset: every object of this runtime is gone (compares as null), without messages.
        internal void Drop()
        {
            foreach (var go in new List<GameObject>(AllSceneObjects()))
            {
                go.m_Destroyed = true;
                foreach (var c in go.m_Components) MarkDestroyed(c);
            }
        }

        internal IEnumerable<GameObject> AllSceneObjects()
        {
            foreach (var root in RootObjects())
                foreach (var go in Subtree(root)) yield return go;
        }

        // Depth-first, parents before children, in sibling order.
        static IEnumerable<GameObject> Subtree(GameObject go)
        {
            if (go.m_Destroyed) yield break;
            var stack = new Stack<Transform>();
            stack.Push(go.m_Transform);
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                if (t.m_GameObject.m_Destroyed) continue;
                yield return t.m_GameObject;
                var children = t.m_Children;
                for (int i = children.Count - 1; i >= 0; i--) stack.Push(children[i]);
            }
        }

        internal IEnumerable<Object> EnumerateObjects(Type type, bool includeInactive)
        {
            foreach (var go in AllSceneObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                var components = go.m_Components;
                for (int i = 0; i < components.Count; i++)
                    if (!components[i].m_Destroyed && type.IsInstanceOfType(components[i])) yield return components[i];
            }
        }

        internal Component AddComponent(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError($"AddComponent asking for invalid type {type}");
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(go.m_Transform is RectTransform)) ReplaceTransform(go);
                return go.m_Transform;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && go.GetComponent(t) == null) AddComponent(go, t);

            // The component knows its GameObject before its constructor (field initialisers) runs.
            var comp = (Component)RuntimeHelpers.GetUninitializedObject(type);
            comp.m_GameObject = go;
            var ctor = type.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            try { ctor?.Invoke(comp, null); }
            catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException); }
            go.m_Components.Add(comp);
            switch (comp)
            {
                case MonoBehaviour mb: m_Behaviours.Add(mb); break;
                case Collider2D col: Colliders.Add(col); break;
                case Rigidbody2D body: Bodies.Add(body); break;
                case Camera cam: Cameras.Add(cam); break;
            }
            ReconcileComponent(comp);
            return comp;
        }

        void ReplaceTransform(GameObject go)
        {
            Transform old = go.m_Transform;
            var rt = new RectTransform { m_GameObject = go };
            rt.CopyFrom(old);
            rt.m_Parent = old.m_Parent;
            var siblings = SiblingList(old);
            int i = siblings.IndexOf(old);
            if (i >= 0) siblings[i] = rt;
            foreach (var c in old.m_Children) { c.m_Parent = rt; rt.m_Children.Add(c); }
            old.m_Children.Clear();
            go.m_Components[go.m_Components.IndexOf(old)] = rt;
            go.m_Transform = rt;
            old.m_Destroyed = true;
        }

        // Brings each behaviour of the subtree to its state: Awake once active, OnEnable/OnDisable as active and enabled change.
        internal void Reconcile(GameObject root)
        {
            if (root == null || root.m_Destroyed) return;
            if (m_SuspendDepth > 0) { m_Deferred.Add(root); return; }
            if (root.IsAsset) return;
            foreach (var c in root.m_Components.ToArray()) ReconcileComponent(c);
            foreach (var child in root.m_Transform.m_Children.ToArray()) Reconcile(child.m_GameObject);
        }

        internal void ReconcileComponent(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.m_Destroyed) return;
            GameObject go = mb.m_GameObject;
            if (m_SuspendDepth > 0) { m_Deferred.Add(go); return; }
            if (go.IsAsset) return;
            if (go.activeInHierarchy && !mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Messages.Call(mb, "Awake");
                if (mb.m_Destroyed) return;
            }
            bool active = go.activeInHierarchy;
            bool want = active && mb.m_Enabled && mb.m_Awoken;
            if (want && !mb.m_OnEnableCalled)
            {
                mb.m_OnEnableCalled = true;
                Messages.Call(mb, "OnEnable");
                if (!mb.m_Started && !mb.m_StartQueued) { mb.m_StartQueued = true; m_PendingStart.Add(mb); }
            }
            else if (!want && mb.m_OnEnableCalled)
            {
                mb.m_OnEnableCalled = false;
                Messages.Call(mb, "OnDisable");
            }
            if (!go.activeInHierarchy) Coroutines.StopAll(mb);
        }

        // ---- destroy ----
        internal void QueueDestroy(Object obj)
        {
            if (obj.m_DestroyQueued) return;
            obj.m_DestroyQueued = true;
            m_DestroyQueue.Add(obj);
        }

        internal void DestroyLater(Object obj, float t) => m_TimedDestroys.Add((obj, Time.time + t));

        internal void DestroyNow(Object obj)
        {
            if (obj == null) return;
            switch (obj)
            {
                case GameObject go:
                    var all = new List<GameObject>(Subtree(go));
                    foreach (var g in all) g.m_DestroyQueued = true;
                    foreach (var g in all)
                        foreach (var c in g.m_Components.ToArray())
                            if (c is MonoBehaviour mb && mb.m_OnEnableCalled) { mb.m_OnEnableCalled = false; Messages.Call(mb, "OnDisable"); }
                    foreach (var g in all)
                        foreach (var c in g.m_Components.ToArray())
                            if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed) Messages.Call(mb, "OnDestroy");
                    if (!go.m_Destroyed) SiblingList(go.m_Transform).Remove(go.m_Transform);
                    if (go.m_Transform.m_Parent != null) go.m_Transform.m_Parent = null;
                    foreach (var g in all)
                    {
                        g.m_Destroyed = true;
                        foreach (var c in g.m_Components) MarkDestroyed(c);
                    }
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component comp:
                    if (comp is MonoBehaviour b)
                    {
                        if (b.m_OnEnableCalled) { b.m_OnEnableCalled = false; Messages.Call(b, "OnDisable"); }
                        if (b.m_Awoken) Messages.Call(b, "OnDestroy");
                    }
                    comp.m_GameObject?.m_Components.Remove(comp);
                    MarkDestroyed(comp);
                    break;
                default:
                    obj.m_Destroyed = true;
                    break;
            }
        }

        void MarkDestroyed(Component c)
        {
            c.m_Destroyed = true;
            if (c is MonoBehaviour mb)
            {
                Coroutines.StopAll(mb);
                Invokes.Cancel(mb, null);
            }
        }

        // ---- frame loop ----
        internal void SendToAll(string message)
        {
            foreach (var mb in m_Behaviours.ToArray())
                if (!mb.m_Destroyed && mb.m_Awoken) Messages.Call(mb, message);
        }

        void RunStarts()
        {
            for (int guard = 0; guard < 16 && m_PendingStart.Count > 0; guard++)
            {
                var batch = m_PendingStart.ToArray();
                m_PendingStart.Clear();
                foreach (var mb in batch)
                {
                    mb.m_StartQueued = false;
                    if (mb.m_Destroyed || mb.m_Started || !mb.m_OnEnableCalled) continue;
                    mb.m_Started = true;
                    Messages.Call(mb, "Start");
                }
            }
        }

        void CallOnAll(string message)
        {
            foreach (var mb in m_Behaviours.ToArray())
                if (mb.m_Started && mb.m_OnEnableCalled && !mb.m_Destroyed && Messages.Has(mb, message)) Messages.Call(mb, message);
        }

        internal void RunFrame(float frameTime)
        {
            ProcessSceneLoads();

            Time.s_FrameCount++;
            Time.s_UnscaledDeltaTime = frameTime;
            Time.s_DeltaTime = frameTime * Time.timeScale;
            Time.s_Time += Time.s_DeltaTime;
            Time.s_UnscaledTime += frameTime;
            Time.s_RealTime += frameTime;

            RunStarts();
            while (Time.fixedDeltaTime > 0f && Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time)
            {
                Time.s_FixedTime += Time.fixedDeltaTime;
                Time.s_InFixedStep = true;
                try
                {
                    CallOnAll("FixedUpdate");
                    Physics2D.Simulate(Time.fixedDeltaTime);
                    Coroutines.RunPhase<WaitForFixedUpdate>();
                }
                finally { Time.s_InFixedStep = false; }
            }

            RunStarts();
            CallOnAll("Update");
            Invokes.Run();
            Coroutines.RunUpdatePhase();
            CallOnAll("LateUpdate");
            Camera.RenderAll();
            Coroutines.RunPhase<WaitForEndOfFrame>();

            foreach (var (obj, time) in m_TimedDestroys.ToArray())
                if (Time.time >= time) { m_TimedDestroys.Remove((obj, time)); if (obj != null) QueueDestroy(obj); }
            while (m_DestroyQueue.Count > 0)
            {
                var batch = m_DestroyQueue.ToArray();
                m_DestroyQueue.Clear();
                foreach (var obj in batch) DestroyNow(obj);
            }
            ProcessSceneLoads();
            m_Behaviours.RemoveAll(b => b.m_Destroyed);
            Colliders.RemoveAll(c => c.m_Destroyed);
            Bodies.RemoveAll(c => c.m_Destroyed);
            Cameras.RemoveAll(c => c.m_Destroyed);
        }
    }
}
