// Stand-in for the Unity engine (not rebuilt): objects, components and the hierarchy in their plainest form.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string _name;
        internal bool _destroyed;
        public virtual string name { get => _name; set => _name = value; }

        // A destroyed object counts as null, as in the engine.
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o._destroyed;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (!a && !b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        internal virtual void Reset_Clone() { }

        /// <summary>
        /// Clones the object's whole GameObject with its children and components; references that point
        /// inside the original (arrays and lists included) point inside the copy.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            Clone_Tree(source, map);
            // Every field of every copy is kept and remapped here, private and unserialised fields
            // and dictionaries included; Unity's clone keeps only serialised fields, so other
            // fields start from their initial values there.
            foreach (Object copy in map.Values) Remap_Fields(copy, map);
            GameObject root = (GameObject)map[source];
            root.transform._parent = null;
            foreach (Object copy in map.Values)
                if (copy is Component c) Engine.Register(c);
            Engine.Awaken(root);
            return (T)map[original];
        }

        private static void Clone_Tree(GameObject go, Dictionary<object, object> map)
        {
            // The copy keeps the original's name, where Unity appends "(Clone)" to the cloned
            // root's name.
            map[go] = go.MemberwiseClone();
            foreach (Component c in go._components)
            {
                var copy = (Component)c.MemberwiseClone();
                copy.Reset_Clone();
                map[c] = copy;
            }
            foreach (Transform child in go.transform._children) Clone_Tree(child.gameObject, map);
        }

        private static void Remap_Fields(object copy, Dictionary<object, object> map)
        {
            for (Type t = copy.GetType(); t != null; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(copy, Remap(f.GetValue(copy), map));
        }

        private static object Remap(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (map.TryGetValue(value, out object mapped)) return mapped;
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            if (value is IDictionary dict)
            {
                var copy = (IDictionary)Activator.CreateInstance(value.GetType());
                foreach (DictionaryEntry e in dict) copy[e.Key] = Remap(e.Value, map);
                return copy;
            }
            return value;
        }

        public static void Destroy(Object obj)
        {
            // Destruction takes effect at once here; Unity defers Destroy until the end of the
            // current frame, so the object still answers as alive until then.
            if (!obj) return;
            if (obj is GameObject go)
            {
                go.transform._parent?._children.Remove(go.transform);
                foreach (Component c in go.GetComponentsInChildren<Component>(true)) { c._destroyed = true; c.gameObject._destroyed = true; }
                return;
            }
            obj._destroyed = true;
            if (obj is Component comp) comp.gameObject._components.Remove(comp);
        }

        /// <summary>
        /// Does nothing here; Unity moves the object into a scene that survives scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> _components = new List<Component>();
        internal bool _active = true;
        private SceneManagement.Scene _scene;
        public int layer;
        public Transform transform;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public bool activeSelf => _active;
        public bool activeInHierarchy => _active && (transform?._parent == null || transform._parent.gameObject.activeInHierarchy);
        // Children belong to their root's scene.
        public SceneManagement.Scene scene { get => transform._parent ? transform._parent.gameObject.scene : _scene; set => _scene = value; }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            _components.Add(c);
            Engine.Register(c);
            if (activeInHierarchy) Engine.Awaken(c);
            return c;
        }

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => _components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }
        private static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            found.AddRange(go._components.OfType<T>());
            foreach (Transform child in go.transform._children) Collect(child.gameObject, includeInactive, found);
        }
        /// <summary>
        /// Inactive parents are searched here too; Unity's GetComponentInParent skips components on
        /// inactive objects unless told to include them.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t._parent)
                foreach (T c in t.gameObject._components.OfType<T>()) return c;
            return default;
        }

        public void SetActive(bool value)
        {
            _active = value;
            if (activeInHierarchy) Engine.Awaken(this);
        }

        /// <summary>
        /// Calls the method of that name on every MonoBehaviour of this object.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            // A name that no behaviour defines is silently ignored here; with its default options
            // Unity logs an error when a message has no receiver.
            foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
            {
                MethodInfo m = Engine.Find_Method(mb.GetType(), methodName);
                if (m != null) Engine.Call(mb, m, m.GetParameters().Length == 0 ? null : new[] { value });
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field here: changing it calls no OnEnable or OnDisable, unlike Unity's enabled
        /// property.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken, _started;
        internal List<(string name, double time)> _invokes = new List<(string, double)>();
        internal List<Coroutine> _routines = new List<Coroutine>();

        internal override void Reset_Clone()
        {
            _awoken = _started = false;
            _invokes = new List<(string, double)>();
            _routines = new List<Coroutine>();
        }

        public void Invoke(string methodName, float time) => _invokes.Add((methodName, Time._time + time));
        public bool IsInvoking(string methodName) => _invokes.Exists(i => i.name == methodName);
        public void CancelInvoke(string methodName) => _invokes.RemoveAll(i => i.name == methodName);

        /// <summary>
        /// Runs the routine up to its first yield at once; later steps run after LateUpdate.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { _routine = routine };
            if (c.Step()) _routines.Add(c);
            return c;
        }

        // As in the engine, only routines started by name stop by name.
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            MethodInfo m = Engine.Find_Method(GetType(), methodName);
            Coroutine c = StartCoroutine((IEnumerator)m.Invoke(this, value == null ? null : new[] { value }));
            c._name = methodName;
            return c;
        }
        public void StopCoroutine(string methodName) => _routines.RemoveAll(c => c._name == methodName);
    }

    public class Coroutine
    {
        internal IEnumerator _routine;
        internal string _name;
        internal double _resumeAt;
        internal int _frame;

        internal bool Step()
        {
            _frame = Time.frameCount;
            if (!_routine.MoveNext()) return false;
            _resumeAt = _routine.Current is WaitForSeconds w ? Time._time + w._seconds : 0;
            return true;
        }
    }

    public class WaitForSeconds
    {
        internal float _seconds;
        public WaitForSeconds(float seconds) => _seconds = seconds;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => Activator.CreateInstance<T>();
    }

    /// <summary>
    /// World position and rotation follow the parents; scale does not enter world positions.
    /// </summary>
    public class Transform : Component
    {
        internal Transform _parent;
        internal List<Transform> _children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => _parent; set => SetParent(value); }

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            _parent?._children.Remove(this);
            _parent = parent;
            parent?._children.Add(this);
            if (worldPositionStays) { position = pos; rotation = rot; }
        }

        public Vector3 position
        {
            get => _parent ? _parent.position + _parent.rotation * localPosition : localPosition;
            set => localPosition = _parent ? Quaternion.Inverse(_parent.rotation) * (value - _parent.position) : value;
        }

        public Quaternion rotation
        {
            get => _parent ? _parent.rotation * localRotation : localRotation;
            set => localRotation = _parent ? Quaternion.Inverse(_parent.rotation) * value : value;
        }

        public Vector3 forward => rotation * Vector3.forward;
    }
}
