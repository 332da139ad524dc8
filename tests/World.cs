using System;
using System.IO;
using BepInEx;
using BepInEx.Bootstrap;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EliteEquipment.Tests;

/// <summary>
/// The one loaded plug-in and the one world that every test shares: the patches and the plug-in's
/// state are process-wide, so the loader runs once and the tests run one after another.
/// </summary>
public static class World
{
    private static readonly object Gate = new();
    private static string loadLog;

    /// <summary>What the console showed while the loader loaded the plug-in and the world started.</summary>
    public static string LoadLog { get { Ensure(); return loadLog; } }

    public static string ConfigFile => Path.Combine(Paths.ConfigPath, Plugin.PluginGuid + ".cfg");

    public static void Ensure()
    {
        lock (Gate)
        {
            if (loadLog != null) return;
            Paths.BepInExRootPath = Path.Combine(Path.GetTempPath(), "ee-tests-" + Environment.ProcessId, "BepInEx");
            loadLog = Captured(() =>
            {
                Chainloader.Load(typeof(Plugin).Assembly);
                GameWorld.Start();
                GameWorld.Frames(5);
            });
        }
    }

    /// <summary>Runs the action with the console captured, and still shows what it wrote.</summary>
    public static string Captured(Action action)
    {
        var was = Console.Out;
        var text = new StringWriter();
        Console.SetOut(text);
        try { action(); }
        finally { Console.SetOut(was); was.Write(text.ToString()); }
        return text.ToString();
    }
}
