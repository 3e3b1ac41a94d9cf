// Stand-in for the Unity engine (not Unity's code). Host is not Unity's API: it is the part that
// Unity's player plays around the scripts, for the program that hosts them (an example, tests):
// it registers how a scene index is built, advances frames and sets the input state.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Object> toDestroy = new List<Object>();
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
        internal static bool loading, makingPrefab;
        internal static int activeScene, frameCount;
        internal static int? pendingScene;
        internal static float time, deltaTime, realtime, timeScale = 1f;

        /// <summary>Every error and exception logged through Debug since the last Reset.</summary>
        public static readonly List<string> Errors = new List<string>();

        internal class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float at;
            public int frame;
        }

        /// <summary>Registers how the scene of this build index is built: the builder creates its
        /// objects and wires their fields, as the saved scene would hold them.</summary>
        public static void RegisterScene(int buildIndex, Action build) => scenes[buildIndex] = build;

        /// <summary>Makes an object outside the scene (a prefab) for Instantiate to copy: it gets no
        /// messages and Find and FindObjectOfType do not see it, nor its children.</summary>
        public static GameObject Prefab(string name)
        {
            makingPrefab = true;
            try { return new GameObject(name); }
            finally { makingPrefab = false; }
        }

        /// <summary>Destroys every scene object not kept by DontDestroyOnLoad, builds the scene
        /// again, then wakes its active objects (Awake, OnEnable) in the order they were made.</summary>
        public static void LoadScene(int buildIndex)
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && ReferenceEquals(go.transform.parent, null) && !go.persistent) DestroyNow(go);
            activeScene = buildIndex;
            loading = true;
            try { scenes[buildIndex](); }
            finally { loading = false; }
            foreach (GameObject go in objects.ToArray())
                if (ReferenceEquals(go.transform.parent, null)) Awaken(go);
        }

        /// <summary>Advances one frame of the given seconds, in Unity's order: Start, Update,
        /// coroutines, Invokes, then destroys and a requested scene load at the end of the frame.</summary>
        public static void Step(float seconds)
        {
            frameCount++;
            realtime += seconds;
            deltaTime = seconds * timeScale;
            time += deltaTime;
            foreach (MonoBehaviour b in Running())
                if (!b.started && Live(b))
                {
                    b.started = true;
                    Call(b, "Start");
                }
            foreach (MonoBehaviour b in Running())
                if (b.started && Live(b)) Call(b, "Update");
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && c.Ready()) c.Step();
            coroutines.RemoveAll(c => c.done);
            foreach (Invocation i in invokes.Where(i => time >= i.at && frameCount > i.frame).ToArray())
            {
                invokes.Remove(i);
                if (i.owner) Call(i.owner, i.method);
            }
            foreach (Object o in toDestroy.ToArray()) DestroyNow(o);
            toDestroy.Clear();
            if (pendingScene != null)
            {
                int scene = pendingScene.Value;
                pendingScene = null;
                LoadScene(scene);
            }
        }

        /// <summary>Destroys every object and clears the engine's state: time, input, PlayerPrefs,
        /// coroutines, logged errors, analytics events, the social platform and the editor flag.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                if (ReferenceEquals(go.transform.parent, null)) DestroyNow(go);
            objects.Clear();
            coroutines.Clear();
            invokes.Clear();
            toDestroy.Clear();
            Errors.Clear();
            pendingScene = null;
            frameCount = 0;
            time = deltaTime = realtime = 0f;
            timeScale = 1f;
            SetTouches();
            SetMouse(false, Vector3.zero);
            Input.keys.Clear();
            PlayerPrefs.DeleteAll();
            Analytics.Analytics.Events.Clear();
            Social.Active = null;
            Application.isEditor = false;
        }

        public static void SetTouches(params Touch[] touches) => Input.touches = touches;

        public static void SetMouse(bool leftButtonHeld, Vector3 position)
        {
            Input.mouseHeld = leftButtonHeld;
            Input.mouse = position;
        }

        public static void SetKey(KeyCode key, bool held)
        {
            if (held) Input.keys.Add(key);
            else Input.keys.Remove(key);
        }

        static MonoBehaviour[] Running()
            => objects.Where(g => g.InScene && g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray();

        static bool Live(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.InScene && b.gameObject.activeInHierarchy;

        internal static void Awaken(GameObject go)
        {
            if (!go.InScene || !go.activeInHierarchy || loading) return;
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
                if (!b.awoken) Awaken(b);
            foreach (Transform child in go.transform.children.ToArray()) Awaken(child.gameObject);
        }

        internal static void Awaken(MonoBehaviour b)
        {
            b.awoken = true;
            Call(b, "Awake");
            if (b.enabled && !b.destroyed) Call(b, "OnEnable");
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            if (loading || go.IsPrefab) return;
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
            {
                if (!active)
                {
                    if (b.awoken && b.enabled) Call(b, "OnDisable");
                    StopCoroutines(b);
                }
                else if (!b.awoken) Awaken(b);
                else if (b.enabled) Call(b, "OnEnable");
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) ActiveChanged(child.gameObject, active);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines)
                if (ReferenceEquals(c.owner, owner)) c.done = true;
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is Component component)
            {
                Dispose(component);
                component.gameObject.components.Remove(component);
            }
            else if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) Dispose(c);
                go.transform.parent = null;
                go.destroyed = true;
                objects.Remove(go);
            }
            else obj.destroyed = true;
        }

        static void Dispose(Component c)
        {
            if (c is MonoBehaviour b && b.awoken && !b.destroyed)
            {
                if (b.enabled && b.gameObject.activeInHierarchy) Call(b, "OnDisable");
                Call(b, "OnDestroy");
                StopCoroutines(b);
                invokes.RemoveAll(i => ReferenceEquals(i.owner, b));
            }
            c.destroyed = true;
        }

        internal static void Call(MonoBehaviour b, string methodName)
        {
            MethodInfo method = FindMessage(b.GetType(), methodName, null);
            if (method != null && method.GetParameters().Length == 0) Call(b, method, null);
        }

        /// <summary>Calls a script's method as the engine does: an IEnumerator result starts as a
        /// coroutine, and an exception is logged and the frame goes on.</summary>
        internal static void Call(MonoBehaviour b, MethodInfo method, object[] args)
        {
            try
            {
                if (method.Invoke(b, args) is System.Collections.IEnumerator routine) b.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        /// <summary>The script method of that name taking no parameter or one: the one-parameter
        /// form where a value is given and fits it, else the other.</summary>
        internal static MethodInfo FindMessage(Type type, string name, object value)
        {
            if (!methods.TryGetValue((type, name), out MethodInfo[] found))
            {
                var list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && m.GetParameters().Length <= 1));
                methods[(type, name)] = found = list.ToArray();
            }
            return found.FirstOrDefault(m => value == null ? m.GetParameters().Length == 0 : m.GetParameters().Length == 1 && Fits(value, m.GetParameters()[0].ParameterType))
                ?? found.FirstOrDefault();
        }

        static bool Fits(object value, Type type) => type.IsInstanceOfType(value) || (value is IConvertible && type.IsPrimitive);

        internal static object Convert(object value, Type type)
        {
            if (value == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            return type.IsInstanceOfType(value) ? value : System.Convert.ChangeType(value, type);
        }
    }
}
