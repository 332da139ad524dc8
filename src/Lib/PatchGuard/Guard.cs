using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using BepInEx.Logging;
using HarmonyLib;

namespace PatchGuard;

// Keeps a failing step or patch of the plug-in from taking the game down with it, and reports each
// failure once per place so a failure that repeats every frame does not flood the log
public static class Guard
{
    private static readonly HashSet<string> reported = [];
    private static readonly HashSet<Assembly> guarded = [];
    private static ManualLogSource log;

    private static ManualLogSource Log => log ??= new ManualLogSource(nameof(PatchGuard));

    public static void Run(string what, Action action)
    {
        try { action(); }
        catch (Exception e) { Report(what, $"{what} failed: {e}"); }
    }

    public static void Install(Harmony harmony, ManualLogSource logger, Assembly assembly)
    {
        log = logger;
        guarded.Add(assembly);
        var finalizer = new HarmonyMethod(typeof(Guard), nameof(Finalizer));
        var patches = new HashSet<MethodInfo>();
        foreach (var original in harmony.GetPatchedMethods().ToList())
        {
            var info = Harmony.GetPatchInfo(original);
            if (info == null || info.Finalizers.Any(f => f.PatchMethod.DeclaringType == typeof(Guard))) continue;
            var ours = info.Prefixes.Concat(info.Postfixes).Concat(info.Transpilers).Concat(info.Finalizers)
                .Where(p => p.owner == harmony.Id && p.PatchMethod.DeclaringType?.Assembly == assembly).ToList();
            if (ours.Count == 0) continue;
            // Each patch method that runs with the game's is guarded itself, so a throwing prefix
            // still lets the game's method run
            foreach (var patch in ours.Where(p => !info.Transpilers.Contains(p)).Select(p => p.PatchMethod).Where(patches.Add))
            {
                var own = new HarmonyMethod(typeof(Guard), patch.ReturnType == typeof(bool) ? nameof(PrefixFinalizer) : nameof(PatchFinalizer));
                Try(original, () => harmony.Patch(patch, finalizer: own));
            }
            // The game's method is guarded too, for what its patches throw past their own guard
            Try(original, () => harmony.Patch(original, finalizer: finalizer));
        }
    }

    private static void Try(MethodBase original, Action patch)
    {
        try { patch(); }
        catch (Exception e) { Report("guard " + original, $"could not guard {original.DeclaringType?.Name}.{original.Name}: {e.Message}"); }
    }

    // A patch method that throws returns as if it had done nothing; a prefix answers true, so the
    // game's method goes on
    private static Exception PatchFinalizer(Exception __exception, MethodBase __originalMethod) =>
        __exception == null ? null : Swallowed(__exception, $"{__originalMethod.DeclaringType?.FullName}.{__originalMethod.Name}", "");

    private static Exception PrefixFinalizer(Exception __exception, MethodBase __originalMethod, ref bool __result)
    {
        if (__exception != null) __result = true;
        return PatchFinalizer(__exception, __originalMethod);
    }

    // An exception that passed through one of the guarded assemblies' methods came from a patch (or
    // what it called) and is swallowed; anything else is the game's own and goes on as thrown
    private static Exception Finalizer(Exception __exception, MethodBase __originalMethod)
    {
        if (__exception == null) return null;
        var frame = new StackTrace(__exception, false).GetFrames()
            .Select(f => f.GetMethod())
            .LastOrDefault(m => m?.DeclaringType != null && guarded.Contains(m.DeclaringType.Assembly));
        if (frame == null) return __exception;
        return Swallowed(__exception, $"{frame.DeclaringType.FullName}.{frame.Name}",
            $" in {__originalMethod?.DeclaringType?.Name}.{__originalMethod?.Name}");
    }

    private static Exception Swallowed(Exception e, string patch, string where)
    {
        Report(patch + where, $"{patch} threw{where}, the game goes on: {e.GetType().Name}: {e.Message}");
        return null;
    }

    private static void Report(string place, string text)
    {
        lock (reported) if (!reported.Add(place)) return;
        Log.LogError(text);
    }
}
