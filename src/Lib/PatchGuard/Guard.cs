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
        foreach (var original in harmony.GetPatchedMethods().ToList())
        {
            var info = Harmony.GetPatchInfo(original);
            if (info == null || info.Finalizers.Any(f => f.PatchMethod.DeclaringType == typeof(Guard))) continue;
            var ours = info.Prefixes.Concat(info.Postfixes).Concat(info.Transpilers).Concat(info.Finalizers)
                .Any(p => p.owner == harmony.Id && p.PatchMethod.DeclaringType?.Assembly == assembly);
            if (!ours) continue;
            try { harmony.Patch(original, finalizer: finalizer); }
            catch (Exception e) { Report("guard " + original, $"could not guard {original.DeclaringType?.Name}.{original.Name}: {e.Message}"); }
        }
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
        var patch = $"{frame.DeclaringType.FullName}.{frame.Name}";
        var original = $"{__originalMethod?.DeclaringType?.Name}.{__originalMethod?.Name}";
        Report(patch + " on " + original, $"{patch} threw in {original}, the game goes on: {__exception.GetType().Name}: {__exception.Message}");
        return null;
    }

    private static void Report(string place, string text)
    {
        lock (reported) if (!reported.Add(place)) return;
        Log.LogError(text);
    }
}
