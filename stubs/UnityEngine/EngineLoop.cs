// Stand-in for the Unity engine: the frame loop, script lifecycle by name, Time, Application, SystemInfo, Debug.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<Object> pendingDestroy = new();
        internal sealed class Timer { public float at; public Action run; public Object owner; public string method; }
        internal static readonly List<Timer> timers = new();
        internal static readonly List<Coroutine> coroutines = new();

        internal static void After(float seconds, Action run, Object owner = null, string method = null) =>
            timers.Add(new Timer { at = Time.time + seconds, run = run, owner = owner, method = method });
        internal static void Cancel(Object owner, string method) => timers.RemoveAll(t => t.owner == (object)owner && (method == null || t.method == method));

        // One frame: time moves on, scripts start and update, animators advance, then destroys happen.
        public static void Step(float deltaTime = 0.02f)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;
            List<MonoBehaviour> live = Running();
            foreach (var b in live) if (!b.started && Runs(b)) { b.started = true; Lifecycle.Call(b, "Start"); }
            foreach (var b in live) if (Runs(b)) Lifecycle.Call(b, "FixedUpdate");
            foreach (var b in live) if (Runs(b)) Lifecycle.Call(b, "Update");
            foreach (var t in timers.Where(t => t.at <= Time.time).ToList()) { timers.Remove(t); t.run(); }
            foreach (var c in coroutines.ToList()) c.Tick();
            foreach (var a in Object.FindObjectsOfType<Animator>()) if (a.enabled) a.Update(deltaTime);
            foreach (var b in live) if (Runs(b)) Lifecycle.Call(b, "LateUpdate");
            FlushDestroys();
        }
        public static void FlushDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                Object o = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                Object.DestroyImmediate(o);
            }
        }
        private static bool Runs(MonoBehaviour b) => Object.Alive(b) && b.enabledState;
        private static List<MonoBehaviour> Running() =>
            GameObject.all.ToArray().Where(g => g.activeInHierarchy).SelectMany(g => g.comps).OfType<MonoBehaviour>().Where(b => b.enabledState).ToList();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            c.Tick();
            return c;
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal bool stopped;
        internal readonly Stack<IEnumerator> stack = new();
        private float wakeAt;
        // Runs the routine up to its next yield; nested routines run first.
        internal void Tick()
        {
            if (Time.time < wakeAt) return;
            while (!stopped && Object.Alive(owner) && stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                if (!top.MoveNext()) { stack.Pop(); continue; }
                switch (top.Current)
                {
                    case WaitForSeconds w: wakeAt = Time.time + w.seconds; return;
                    case IEnumerator inner: stack.Push(inner); continue;
                    default: return;
                }
            }
            EngineLoop.coroutines.Remove(this);
        }
    }

    // Calls script messages by name (private allowed, base classes searched most-derived first).
    internal static class Lifecycle
    {
        private static readonly Dictionary<(Type, string), MethodInfo> cache = new();
        internal static MethodInfo Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out var m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
            {
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) break;
            }
            return cache[(type, name)] = m;
        }
        internal static void Call(Object target, string name)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null) return;
            try { m.Invoke(target, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        // Brings scripts in line with their object's state: Awake once when first active, OnEnable/OnDisable as it changes.
        internal static void Refresh(GameObject root, bool subtree = true)
        {
            IEnumerable<GameObject> objs = subtree ? root.Walk(true).ToList() : new List<GameObject> { root };
            foreach (GameObject g in objs)
            {
                foreach (Component c in g.comps.ToList())
                {
                    if (!(c is MonoBehaviour b) || b.destroyed) continue;
                    bool active = !g.destroyed && g.activeInHierarchy;
                    if (active && !b.awoken) { b.awoken = true; Call(b, "Awake"); }
                    bool on = !b.destroyed && b.enabled && g.activeInHierarchy;
                    if (on && !b.enabledState) { b.enabledState = true; Call(b, "OnEnable"); }
                    else if (!on && b.enabledState) { b.enabledState = false; Call(b, "OnDisable"); }
                }
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; } = 0.02f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
        public static float unscaledTime => time;
        public static float fixedTime => time;
        public static double timeAsDouble => time;
    }

    public static class Application
    {
        public static bool isBatchMode { get; set; }
        public static bool isPlaying => true;
        public static string version { get; set; } = "0.0.0";
        public static string productName { get; set; } = "Game";
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string persistentDataPath { get; set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "unity-data");
        public static void Quit() { }
    }
    public enum RuntimePlatform { WindowsPlayer, LinuxPlayer, OSXPlayer }

    public static class SystemInfo
    {
        public static Rendering.GraphicsDeviceType graphicsDeviceType =>
            Application.isBatchMode ? Rendering.GraphicsDeviceType.Null : Rendering.GraphicsDeviceType.Vulkan;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(message);
        public static void LogWarning(object message) => Console.Out.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Out.WriteLine("Error: " + message);
        public static void LogException(Exception e) => Console.Out.WriteLine("Exception: " + e);
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawRay(Vector3 a, Vector3 d) { }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
}
