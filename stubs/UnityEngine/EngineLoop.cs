// Stand-in for the Unity engine: the frame loop, script lifecycle by name, Time, Application, SystemInfo, Debug.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<Object> pendingDestroy = new();
        internal sealed class Timer { public float at; public Action run; }
        internal static readonly List<Timer> timers = new();

        internal static void After(float seconds, Action run) =>
            timers.Add(new Timer { at = Time.time + seconds, run = run });

        // One frame: time moves on, scripts start and update, animators advance, then destroys happen.
        public static void Step(float deltaTime = 0.02f)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;
            List<MonoBehaviour> live = Running();
            foreach (var b in live) if (!b.started && Runs(b)) { b.started = true; Lifecycle.Call(b, "Start"); }
            // Unity runs FixedUpdate on its own fixed step, zero or more times per frame; this
            // stub runs it exactly once per Step, with the frame's deltaTime.
            foreach (var b in live) if (Runs(b)) Lifecycle.Call(b, "FixedUpdate");
            foreach (var b in live) if (Runs(b)) Lifecycle.Call(b, "Update");
            foreach (var t in timers.Where(t => t.at <= Time.time).ToList()) { timers.Remove(t); t.run(); }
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
        public static int frameCount { get; internal set; }
    }

    public static class Application
    {
        public static bool isBatchMode { get; set; }
    }

    public static class SystemInfo
    {
        public static Rendering.GraphicsDeviceType graphicsDeviceType =>
            Application.isBatchMode ? Rendering.GraphicsDeviceType.Null : Rendering.GraphicsDeviceType.Vulkan;
    }

    public static class Debug
    {
        public static void LogWarning(object message) => Console.Out.WriteLine("Warning: " + message);
        public static void LogException(Exception e) => Console.Out.WriteLine("Exception: " + e);
    }
}
