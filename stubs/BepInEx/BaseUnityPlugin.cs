// Stand-in for the BepInEx mod loader: the plug-in base class, its attributes and the loader's paths.
using System;
using System.IO;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx;

public abstract class BaseUnityPlugin : MonoBehaviour
{
    public PluginInfo Info { get; }
    public ConfigFile Config { get; }
    protected ManualLogSource Logger { get; }

    // The loader reads the plug-in's attribute when the component is made, before Awake runs
    protected BaseUnityPlugin()
    {
        var meta = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin))
                   ?? throw new InvalidOperationException($"{GetType()} has no BepInPlugin attribute");
        Info = new PluginInfo(meta);
        Logger = new ManualLogSource(meta.Name);
        Config = new ConfigFile(Path.Combine(Paths.ConfigPath, meta.GUID + ".cfg"), true, meta);
    }
}

[AttributeUsage(AttributeTargets.Class)]
public class BepInPlugin(string guid, string name, string version) : Attribute
{
    public string GUID { get; } = guid;
    public string Name { get; } = name;
    public Version Version { get; } = System.Version.Parse(version);
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class BepInDependency(string guid, BepInDependency.DependencyFlags flags = BepInDependency.DependencyFlags.HardDependency) : Attribute
{
    [Flags]
    public enum DependencyFlags { HardDependency = 1, SoftDependency = 2 }

    public string DependencyGUID { get; } = guid;
    public DependencyFlags Flags { get; } = flags;
}

public class PluginInfo(BepInPlugin metadata)
{
    public BepInPlugin Metadata { get; } = metadata;
}

public static class Paths
{
    private static string root;

    // Settable so a host or test can keep its files apart; the default is beside the process
    public static string BepInExRootPath
    {
        get => root ??= Path.Combine(Directory.GetCurrentDirectory(), "BepInEx");
        set => root = value;
    }

    public static string ConfigPath => Path.Combine(BepInExRootPath, "config");
}
