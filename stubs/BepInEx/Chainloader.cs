// Stand-in for the BepInEx mod loader: a plain chainloader that makes each plug-in on a manager object.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx.Bootstrap;

public static class Chainloader
{
    private static readonly ManualLogSource log = new("BepInEx");

    public static Dictionary<string, PluginInfo> PluginInfos { get; } = new();
    public static GameObject ManagerObject { get; private set; }

    // Adds every BepInPlugin type of the assembly as a component (Awake runs then); a plug-in already
    // loaded or missing a hard dependency is skipped, as the loader would
    public static List<BaseUnityPlugin> Load(Assembly assembly)
    {
        if (ManagerObject == null)
        {
            ManagerObject = new GameObject("BepInEx_Manager");
            UnityEngine.Object.DontDestroyOnLoad(ManagerObject);
        }
        var types = assembly.GetTypes()
            .Where(t => !t.IsAbstract && typeof(BaseUnityPlugin).IsAssignableFrom(t) && t.IsDefined(typeof(BepInPlugin)))
            .ToList();
        log.LogInfo($"{types.Count} plugin{(types.Count == 1 ? "" : "s")} to load");
        var loaded = new List<BaseUnityPlugin>();
        foreach (var type in types)
        {
            var meta = type.GetCustomAttribute<BepInPlugin>();
            if (PluginInfos.ContainsKey(meta.GUID)) { log.LogWarning($"Skipping [{meta.Name}]: already loaded"); continue; }
            var missing = type.GetCustomAttributes<BepInDependency>()
                .Where(d => d.Flags.HasFlag(BepInDependency.DependencyFlags.HardDependency) && !PluginInfos.ContainsKey(d.DependencyGUID))
                .Select(d => d.DependencyGUID).ToList();
            if (missing.Count > 0) { log.LogError($"Skipping [{meta.Name}]: missing {string.Join(", ", missing)}"); continue; }
            try
            {
                var plugin = (BaseUnityPlugin)ManagerObject.AddComponent(type);
                PluginInfos[meta.GUID] = plugin.Info;
                loaded.Add(plugin);
            }
            catch (Exception e) { log.LogError($"Error loading [{meta.Name}]: {e}"); }
        }
        return loaded;
    }
}
