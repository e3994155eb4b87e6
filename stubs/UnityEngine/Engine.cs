// Stand-in for the Unity engine itself (the host's side, not a Unity API): the object registry,
// message dispatch, the frame loop in Unity's order, deferred destroys, scene builders and prefabs.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        static readonly List<GameObject> s_Objects = new List<GameObject>();     // live objects, creation order
        static readonly List<GameObject> s_Assets = new List<GameObject>();      // prefab assets
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Object> s_DestroyNow = new List<Object>();
        static readonly List<KeyValuePair<Object, double>> s_DestroyLater = new List<KeyValuePair<Object, double>>();
        static readonly List<KeyValuePair<string, AsyncOperation>> s_SceneLoads = new List<KeyValuePair<string, AsyncOperation>>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        static int s_Building;
        static long s_Order;
        static double s_FixedAccum;

        public static Action<float, float> TweenUpdate;

        public static string ActiveScene { get; private set; }

        public static int FrameCount { get; private set; }

        // The last exception a message method or coroutine threw (logged, and the frame went on, as in Unity).
        public static Exception LastException { get; set; }

        public static void RegisterScene(string name, Action build)
        {
            s_Scenes[name] = build;
        }

        public static GameObject CreatePrefab(string name, Transform parent = null)
        {
            GameObject go = new GameObject(name, true, typeof(Transform));
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        public static void LoadScene(string name)
        {
            Action build;
            if (!s_Scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
                return;
            }
            foreach (GameObject go in s_Objects.ToArray())
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null && !go.m_DontDestroy) DestroyNow(go);
            Compact();
            ActiveScene = name;
            s_Building++;
            try { build(); }
            finally { s_Building--; }
            if (s_Building > 0) return;
            RunDeferred();
            FlushDestroys();
        }

        public static void Step(float seconds = 1f / 60f)
        {
            FrameCount++;
            Time.BeginFrame(seconds);
            Input.BeginFrame();

            RunStarts();
            s_FixedAccum += Time.deltaTime;
            while (s_FixedAccum >= Time.fixedDeltaTime - 1e-6 && Time.fixedDeltaTime > 0f)
            {
                s_FixedAccum -= Time.fixedDeltaTime;
                Time.BeginFixed();
                Broadcast("FixedUpdate");
                Time.EndFixed();
            }
            Broadcast("Update");
            Coroutines.Resume(false);
            Broadcast("LateUpdate");
            if (TweenUpdate != null)
            {
                try { TweenUpdate(Time.deltaTime, Time.unscaledDeltaTime); }
                catch (Exception e) { Report(e); }
            }
            Coroutines.Resume(true);

            double end = Time.s_Time + Time.deltaTime;
            for (int i = 0; i < s_DestroyLater.Count; i++)
            {
                if (s_DestroyLater[i].Value <= end + 1e-6)
                {
                    s_DestroyNow.Add(s_DestroyLater[i].Key);
                    s_DestroyLater.RemoveAt(i--);
                }
            }
            FlushDestroys();
            while (s_SceneLoads.Count > 0)
            {
                KeyValuePair<string, AsyncOperation> load = s_SceneLoads[0];
                s_SceneLoads.RemoveAt(0);
                LoadScene(load.Key);
                load.Value.Complete();
            }
            Compact();
            Time.EndFrame();
        }

        public static void Run()
        {
            Application.s_Quit = false;
            const double frame = 1.0 / 60.0;
            Stopwatch clock = Stopwatch.StartNew();
            double next = 0;
            while (!Application.s_Quit)
            {
                Step((float)frame);
                next += frame;
                double wait = next - clock.Elapsed.TotalSeconds;
                if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
                else if (wait < -0.25) next = clock.Elapsed.TotalSeconds;
            }
            Broadcast("OnApplicationQuit", false);
        }

        public static void Reset()
        {
            s_Building = 0;
            foreach (GameObject go in s_Objects.ToArray())
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null) DestroyNow(go);
            foreach (GameObject go in s_Assets.ToArray())
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null) DestroyNow(go);
            s_Objects.Clear();
            s_Assets.Clear();
            s_Behaviours.Clear();
            s_DestroyNow.Clear();
            s_DestroyLater.Clear();
            s_SceneLoads.Clear();
            Coroutines.Clear();
            s_FixedAccum = 0;
            FrameCount = 0;
            ActiveScene = null;
            LastException = null;
            TweenUpdate = null;
            Time.Reset();
            Input.Clear();
            PlayerPrefs.Forget();
            Application.s_Quit = false;
        }

        // ---- registry -------------------------------------------------------------------------

        internal static void Register(GameObject go)
        {
            (go.m_IsAsset ? s_Assets : s_Objects).Add(go);
        }

        internal static void MarkAsset(GameObject go)
        {
            if (go.m_IsAsset) return;
            go.m_IsAsset = true;
            s_Objects.Remove(go);
            s_Assets.Add(go);
            foreach (Component c in go.m_Components)
                if (c is MonoBehaviour mb) s_Behaviours.Remove(mb);
            foreach (Transform child in go.m_Transform.m_Children) MarkAsset(child.m_GameObject);
        }

        // A component was added to an object: live objects get Awake/OnEnable at once unless a
        // scene builder is running (then at its end) or `activate` is false (the cloner activates later).
        internal static void ComponentAdded(Component c, bool activate = true)
        {
            c.m_Order = ++s_Order;
            GameObject go = c.m_GameObject;
            if (go.m_IsAsset) return;
            if (c is MonoBehaviour mb) s_Behaviours.Add(mb);
            if (activate && s_Building == 0 && go.activeInHierarchy) Wake(c);
        }

        internal static bool Building { get { return s_Building > 0; } }

        // ---- activation -----------------------------------------------------------------------

        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            if (go.m_IsAsset || go.m_Destroyed) return;
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            if (now) { if (s_Building == 0) Activate(go); }
            else Deactivate(go);
        }

        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (!c.m_Destroyed) Wake(c);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf && go.activeInHierarchy) Activate(child.m_GameObject);
        }

        // Awake the first time, then OnEnable if the component is enabled and not yet enabled.
        static void Wake(Component c)
        {
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Send(c, "Awake");
            }
            if (c.m_Destroyed || !c.m_GameObject.activeInHierarchy) return;
            if (!c.m_EnabledCalled && (!(c is Behaviour b) || b.m_Enabled))
            {
                c.m_EnabledCalled = true;
                Send(c, "OnEnable");
            }
        }

        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
                if (c.m_EnabledCalled)
                {
                    c.m_EnabledCalled = false;
                    Send(c, "OnDisable");
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf) Deactivate(child.m_GameObject);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            GameObject go = b.m_GameObject;
            if (go == null || go.m_IsAsset || !b.m_Awoken || b.m_Destroyed) return;
            if (b.m_Enabled && !b.m_EnabledCalled && go.activeInHierarchy && s_Building == 0)
            {
                b.m_EnabledCalled = true;
                Send(b, "OnEnable");
            }
            else if (!b.m_Enabled && b.m_EnabledCalled)
            {
                b.m_EnabledCalled = false;
                Send(b, "OnDisable");
            }
        }

        // After a scene builder: Awake/OnEnable of everything it made (or enabled), in creation order.
        static void RunDeferred()
        {
            List<Component> pending = new List<Component>();
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.m_Components)
                    if (!c.m_Awoken || (!c.m_EnabledCalled && (!(c is Behaviour b) || b.m_Enabled))) pending.Add(c);
            }
            // Unity sets no order for Awake across different objects, but this stub always wakes
            // pending components in creation order (m_Order).
            pending.Sort((a, b) => a.m_Order.CompareTo(b.m_Order));
            foreach (Component c in pending)
                if (!c.m_Destroyed && c.m_GameObject.activeInHierarchy) Wake(c);
        }

        // ---- messages -------------------------------------------------------------------------

        static MethodInfo FindMessage(Type type, string name)
        {
            Dictionary<string, MethodInfo> cache;
            if (!s_Messages.TryGetValue(type, out cache)) s_Messages[type] = cache = new Dictionary<string, MethodInfo>();
            MethodInfo m;
            if (cache.TryGetValue(name, out m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            cache[name] = m;
            return m;
        }

        static void Send(Component c, string message)
        {
            if (!(c is MonoBehaviour)) return;
            MethodInfo m = FindMessage(c.GetType(), message);
            if (m == null) return;
            // Messages are called by reflection and their return value is dropped. So an
            // IEnumerator Start, or any other message written as an iterator, never runs its body
            // here, while Unity runs IEnumerator Start as a coroutine.
            try { m.Invoke(c, null); }
            catch (TargetInvocationException e) { Report(e.InnerException ?? e); }
        }

        internal static void Report(Exception e)
        {
            LastException = e;
            Debug.LogError(e.ToString());
        }

        static void RunStarts()
        {
            int started;
            do
            {
                started = 0;
                foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                {
                    if (mb.m_Started || mb.m_Destroyed || !mb.m_EnabledCalled) continue;
                    mb.m_Started = true;
                    started++;
                    Send(mb, "Start");
                }
            } while (started > 0);
        }

        static void Broadcast(string message, bool startedOnly = true)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (!mb.m_Destroyed && mb.m_EnabledCalled && (mb.m_Started || !startedOnly)) Send(mb, message);
        }

        // ---- destroying -----------------------------------------------------------------------

        internal static void QueueDestroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
            if (t > 0f) s_DestroyLater.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + t));
            else if (!s_DestroyNow.Contains(obj)) s_DestroyNow.Add(obj);
        }

        static void FlushDestroys()
        {
            while (s_DestroyNow.Count > 0)
            {
                Object[] batch = s_DestroyNow.ToArray();
                s_DestroyNow.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            GameObject go = obj as GameObject;
            if (!ReferenceEquals(go, null))
            {
                if (go.activeInHierarchy && !go.m_IsAsset) Deactivate(go);
                SendDestroy(go);
                if (go.m_Transform.m_Parent != null) go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
                MarkDestroyed(go);
                return;
            }
            Component c = obj as Component;
            if (!ReferenceEquals(c, null))
            {
                if (c is Transform)
                {
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    return;
                }
                if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
                if (c.m_EnabledCalled) { c.m_EnabledCalled = false; Send(c, "OnDisable"); }
                if (c.m_Awoken) Send(c, "OnDestroy");
                c.m_GameObject.m_Components.Remove(c);
                c.m_Destroyed = true;
                return;
            }
            obj.m_Destroyed = true;
        }

        static void SendDestroy(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
                if (c.m_Awoken) Send(c, "OnDestroy");
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) SendDestroy(child.m_GameObject);
        }

        static void MarkDestroyed(GameObject go)
        {
            foreach (Transform child in go.m_Transform.m_Children) MarkDestroyed(child.m_GameObject);
            foreach (Component c in go.m_Components)
            {
                c.m_Destroyed = true;
                if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
            }
            go.m_Destroyed = true;
        }

        static void Compact()
        {
            s_Objects.RemoveAll(go => go.m_Destroyed);
            s_Assets.RemoveAll(go => go.m_Destroyed);
            s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
        }

        internal static void QueueSceneLoad(string name, AsyncOperation op)
        {
            s_SceneLoads.Add(new KeyValuePair<string, AsyncOperation>(name, op));
        }
    }
}
