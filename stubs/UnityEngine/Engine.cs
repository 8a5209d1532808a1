// Stand-in for the Unity engine (not rebuilt): the frame loop, time and key input.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The stand-in's own entry, beyond the engine's API: the start and the tests play the engine's
    /// part by running frames and pressing or releasing keys.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<Component> _components = new List<Component>();
        // Set by the networking stand-in: runs once a frame after LateUpdate.
        internal static Action _afterLateUpdate;
        private static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();

        public static void Press(KeyCode key) { Input._held.Add(key); Input._pending.Add(key); }
        public static void Release(KeyCode key) => Input._held.Remove(key);

        /// <summary>
        /// Runs one frame: Start before a behaviour's first Update, Update, LateUpdate, then due
        /// Invokes and coroutines.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            Time.frameCount++;
            Time.deltaTime = deltaTime;
            Time._time += deltaTime;
            Input._down = new HashSet<KeyCode>(Input._pending);
            Input._pending.Clear();
            _components.RemoveAll(c => c._destroyed);

            foreach (MonoBehaviour mb in Running())
                if (!mb._started) { mb._started = true; Send(mb, "Start"); }
            foreach (MonoBehaviour mb in Running()) if (mb._started) Send(mb, "Update");
            foreach (MonoBehaviour mb in Running()) if (mb._started) Send(mb, "LateUpdate");
            _afterLateUpdate?.Invoke();

            foreach (MonoBehaviour mb in Running())
            {
                foreach (var due in mb._invokes.Where(i => i.time <= Time._time).ToArray())
                {
                    mb._invokes.Remove(due);
                    Send(mb, due.name);
                }
                foreach (Coroutine c in mb._routines.ToArray())
                    if (c._frame < Time.frameCount && c._resumeAt <= Time._time && !Step(mb, c)) mb._routines.Remove(c);
            }
        }

        private static MonoBehaviour[] Running() =>
            _components.OfType<MonoBehaviour>().Where(mb => !mb._destroyed && mb.enabled && mb.gameObject.activeInHierarchy).ToArray();

        internal static void Register(Component c) => _components.Add(c);

        // Awake runs once, when a behaviour first sits on an active object.
        internal static void Awaken(Component c)
        {
            if (c is MonoBehaviour mb && !mb._awoken) { mb._awoken = true; Send(mb, "Awake"); }
        }
        internal static void Awaken(GameObject go)
        {
            foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>()) Awaken(mb);
        }

        private static bool Step(MonoBehaviour mb, Coroutine c)
        {
            try { return c.Step(); }
            catch (Exception e) { Debug.LogError(e); return false; }
        }

        private static void Send(MonoBehaviour mb, string name)
        {
            MethodInfo m = Find_Method(mb.GetType(), name);
            if (m != null) Call(mb, m, null);
        }

        // Messages are found by name, private ones included; the most derived declaration wins.
        internal static MethodInfo Find_Method(Type type, string name)
        {
            if (_methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                         .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
            return _methods[(type, name)] = found;
        }

        // As in the engine, an exception in one script is logged and the frame goes on.
        internal static void Call(object target, MethodInfo m, object[] args)
        {
            try { m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }
    }

    public static class Time
    {
        internal static double _time;
        public static float deltaTime { get; internal set; }
        public static float time => (float)_time;
        public static int frameCount { get; internal set; }
    }

    public static class Input
    {
        internal static HashSet<KeyCode> _held = new HashSet<KeyCode>(), _pending = new HashSet<KeyCode>(), _down = new HashSet<KeyCode>();
        // True in the frame a key went down.
        public static bool GetKeyDown(KeyCode key) => _down.Contains(key);
        public static bool GetKey(KeyCode key) => _held.Contains(key);
    }

    public enum KeyCode
    {
        None, Return, Space, BackQuote, LeftShift, Mouse0, E, W, S, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6
    }
}
