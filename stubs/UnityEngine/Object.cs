// Stand-in for the Unity engine (not Unity's code): scene objects, components and the script
// lifecycle. The host's frames (Host.cs) run them; nothing is drawn and nothing is heard.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string _name;

        public virtual string name { get { return _name; } set { _name = value; } }

        // As in Unity, a destroyed object equals null and tests false.
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().Name + ")";

        /// <summary>A live copy of the object's GameObject with its components' serialized fields and
        /// its children, at the position and rotation; references inside the copied hierarchy point
        /// at the copy.</summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original is Component c ? c.gameObject : original as GameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = GameObject.Copy(source, null, map);
            copy.name = source.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform))
                    CopyFields(from, (Component)pair.Value, map);
            Host.Awaken(copy);
            return (T)map[original];
        }

        /// <summary>
        /// Each field value is copied by reference, except Object references and Object arrays,
        /// which Remap redirects. A List or a plain serializable class is therefore shared between
        /// the original and the copy in this stub. Unity instead serializes such fields, so its
        /// clone gets its own list.
        /// </summary>
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b) ((Behaviour)to)._enabled = b._enabled;
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly)
                        f.SetValue(to, Remap(f.GetValue(from), map));
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object copy) ? copy : o;
            if (!(value is Object[] array)) return value;
            Array result = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
            for (int i = 0; i < array.Length; i++) result.SetValue(Remap(array[i], map), i);
            return result;
        }

        /// <summary>Destroys the object at the end of the frame.</summary>
        public static void Destroy(Object obj) => Host.toDestroy.Add(obj);
        public static void DestroyImmediate(Object obj) => Host.DestroyNow(obj);

        /// <summary>
        /// Unity accepts only root objects here and warns otherwise without keeping the object.
        /// This stub instead marks as persistent the root of whatever hierarchy holds the target.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
            => ((target as GameObject) ?? ((Component)target).gameObject).transform.root.gameObject.persistent = true;

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();

        /// <summary>Live scene objects only: not prefabs, not inactive objects.</summary>
        public static Object[] FindObjectsOfType(Type type)
            => Host.objects.Where(g => g.InScene && g.activeInHierarchy)
                .SelectMany(g => g.components.Where(c => !c.destroyed && type.IsInstanceOfType(c)))
                .ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool prefab, persistent;
        bool _activeSelf = true;

        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            prefab = Host.makingPrefab;
            transform = new Transform();
            Attach(transform);
            Host.objects.Add(this);
        }

        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>Unity's older name for the active state.</summary>
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

        internal bool IsPrefab => transform.root.gameObject.prefab;
        internal bool InScene => !destroyed && !IsPrefab;

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            if (was != activeInHierarchy) Host.ActiveChanged(this, value);
        }

        public static GameObject Find(string name)
            => Host.objects.FirstOrDefault(g => g.name == name && g.InScene && g.activeInHierarchy);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            if (component is MonoBehaviour b && InScene && activeInHierarchy && !Host.loading) Host.Awaken(b);
            return component;
        }

        void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        /// <summary>Finds the first component of the type, subclasses included.</summary>
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

        /// <summary>Calls the method on every MonoBehaviour of this object: with the value where it
        /// takes one parameter, without it where it takes none.</summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray())
            {
                MethodInfo method = Host.FindMessage(b.GetType(), methodName, value);
                if (method == null || b.destroyed) continue;
                received = true;
                ParameterInfo[] parameters = method.GetParameters();
                Host.Call(b, method, parameters.Length == 0 ? null : new[] { Host.Convert(value, parameters[0].ParameterType) });
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        internal static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { _activeSelf = source._activeSelf };
            copy.transform.parent = parent;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
                if (!(c is Transform) && !c.destroyed)
                {
                    var clone = (Component)Activator.CreateInstance(c.GetType(), true);
                    copy.Attach(clone);
                    map[c] = clone;
                }
            foreach (Transform child in source.transform.children)
                Copy(child.gameObject, copy.transform, map);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => gameObject.SendMessage(methodName, value);
        public void SendMessage(string methodName, SendMessageOptions options) => gameObject.SendMessage(methodName, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
            => gameObject.SendMessage(methodName, value, options);
    }

    /// <summary>Position and rotation; a child's position follows its parent's (rotation and scale
    /// of parents are not composed in this stand-in).</summary>
    public sealed class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform _parent;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.position + localPosition; }
            set { localPosition = _parent == null ? value : value - _parent.position; }
        }
        public Quaternion rotation { get { return localRotation; } set { localRotation = value; } }

        public Transform parent { get { return _parent; } set { SetParent(value); } }

        public void SetParent(Transform newParent)
        {
            Vector3 world = position;
            if (!ReferenceEquals(_parent, null)) _parent.children.Remove(this);
            _parent = newParent;
            if (!ReferenceEquals(newParent, null)) newParent.children.Add(this);
            position = world;
        }

        public Transform root => _parent == null ? this : _parent.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour b && b.awoken && gameObject.activeInHierarchy && !destroyed)
                    Host.Call(b, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            Host.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public Coroutine StartCoroutine(string methodName)
            => StartCoroutine((IEnumerator)Host.FindMessage(GetType(), methodName, null).Invoke(this, null));

        public void StopAllCoroutines() => Host.StopCoroutines(this);

        /// <summary>Calls the method after time seconds of game time.</summary>
        public void Invoke(string methodName, float time)
            => Host.invokes.Add(new Host.Invocation { owner = this, method = methodName, at = Time.time + time, frame = Time.frameCount });

        public static void print(object message) => Debug.Log(message);
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>A running coroutine: null or any other value waits a frame, WaitForSeconds waits
    /// scaled time, a WWW waits until it is done, a nested IEnumerator or Coroutine runs to its end.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        object waitingFor;
        float until;
        int notBefore;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Ready()
        {
            if (Time.frameCount < notBefore) return false;
            switch (waitingFor)
            {
                case WaitForSeconds _: return Time.time >= until;
                case WWW www: return www.isDone;
                case Coroutine other: return other.done;
                default: return true;
            }
        }

        internal void Step()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); done = true; return; }
                if (!more)
                {
                    stack.Pop();
                    done = stack.Count == 0;
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                waitingFor = top.Current;
                notBefore = Time.frameCount + 1;
                if (waitingFor is WaitForSeconds wait) until = Time.time + wait.seconds;
                return;
            }
        }
    }
}
