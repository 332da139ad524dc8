/*
 * Sets up the plugin when the game loads it. A logger and a synced configuration with a lock
 * setting are made first, then the language hooks are installed. The boots, shields, weapons and
 * casters modules each receive the synced configuration. After that, every patch class in the
 * assembly is applied and the synced configuration is finished with the same Harmony instance, so
 * the modules are set up before their patches are applied.
 */
using System.Reflection;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using Translations;

namespace EliteEquipment;

[BepInPlugin(PluginGuid, PluginName, PluginVersion)]
[BepInDependency("com.EliteCrafting", BepInDependency.DependencyFlags.SoftDependency)]
public class Plugin : BaseUnityPlugin
{
    public const string PluginGuid = "evdenia.eliteequipment";
    public const string PluginName = "EliteEquipment";
    public const string PluginVersion = "0.4.2";

    public static ManualLogSource Log { get; private set; } = null!;
    public static SyncedConfig.SyncedConfiguration Synced { get; private set; } = null!;
    public static ConfigEntry<bool> LockConfiguration { get; private set; } = null!;

    private void Awake()
    {
        Log = Logger;
        Synced = new SyncedConfig.SyncedConfiguration(this, Logger, PluginName, PluginVersion);
        LockConfiguration = Synced.BindLocking("General", "Lock Configuration", true,
            "[Server Only] Clients cannot change synced settings while connected to a server that has this on.");

        var harmony = new Harmony(PluginGuid);
        Lang.Install(harmony, Assembly.GetExecutingAssembly(), PluginName, Logger);

        Boots.BootsModule.Initialize(Synced);
        Shields.ShieldsModule.Initialize(Synced);
        Weapons.WeaponsModule.Initialize(Synced);
        Casters.CastersModule.Initialize(Synced);
        var missed = PatchEverything(harmony);
        Synced.Finish(harmony);

        Log.LogInfo($"Loading [{PluginName} {PluginVersion}]" +
                    (missed > 0 ? $" with {missed} failed patches, see above" : ""));
        PatchGuard.Guard.Install(harmony, Logger, Assembly.GetExecutingAssembly());
    }

    private static int PatchEverything(Harmony harmony)
    {
        int missed = 0;
        foreach (var type in AccessTools.GetTypesFromAssembly(Assembly.GetExecutingAssembly()))
        {
            // Only types that carry a HarmonyPatch attribute, inherited ones included, are
            // patched; the rest of the assembly is skipped.
            if (type.GetCustomAttributes(typeof(HarmonyPatch), true).Length == 0) continue;
            // Each class is patched inside its own try, so a failing class is counted and logged
            // while the others still apply.
            try { harmony.CreateClassProcessor(type).Patch(); }
            catch (System.Exception e)
            {
                missed++;
                Log.LogError($"Patch {type.FullName} failed to apply: {e.Message}");
            }
        }
        return missed;
    }
}
