using System.Collections.Generic;
using BundlePrefabs;
using EliteEquipment.Core;
using HarmonyLib;
using UnityEngine;

namespace EliteEquipment.Weapons;

/// <summary>The weapons themselves: copies of the game's own, added to the game's prefab lists.</summary>
public static class WeaponItems
{
    private const string Bundle = "ee_weapons";
    /// <summary>A base weapon that must be in the list before anything is built.</summary>
    private const string Probe = "THSwordKrom";
    /// <summary>
    /// This stays set even if building fails partway, so the copies are never built twice.
    /// </summary>
    private static bool built;

    /// <summary>Builds the copies once, then adds them (and, for the scene, their projectiles) to the list.</summary>
    private static void Prepare(List<GameObject> prefabs, bool scene)
    {
        try
        {
            Build(prefabs);
            foreach (var set in WeaponSets.All)
            {
                // Every list is checked on every call, since the scene and the database each hold
                // their own list. Items that failed are null and are skipped.
                AddOnce(prefabs, set.Item);
                // Projectiles go only into the scene's list.
                if (scene) AddOnce(prefabs, set.Projectile);
            }
        }
        catch (System.Exception e)
        {
            Plugin.Log.LogError($"EliteEquipment: the weapons could not be made: {e}");
        }
    }

    private static void Build(List<GameObject> prefabs)
    {
        // Lists that do not yet hold the probe are skipped, and building waits for a later call
        // that has it.
        if (built || prefabs == null || Find(prefabs, Probe) == null) return;
        built = true;

        var bundle = EmbeddedBundle.Load(typeof(WeaponItems).Assembly, Bundle);
        WeaponIcons.Prepare(prefabs, bundle);
        foreach (var set in WeaponSets.All)
        {
            try
            {
                BuildSet(set, prefabs, bundle);
            }
            catch (System.Exception e)
            {
                // One set failing leaves the other sets to be built.
                Plugin.Log.LogError($"EliteEquipment: the {set.Prefab} could not be made and is not in the game: {e}");
            }
        }
    }

    /// <summary>One copy, made only when its base is in the list.</summary>
    private static void BuildSet(WeaponSet set, List<GameObject> prefabs, AssetBundle bundle)
    {
        var game = Find(prefabs, set.Base);
        if (game == null || game.GetComponent<ItemDrop>() == null)
        {
            Plugin.Log.LogWarning($"EliteEquipment: the game's {set.Base} was not found: there is no {set.Prefab}");
            return;
        }
        // Look may not be found. The copy then draws without its material.
        set.Item = WeaponItem.Build(set, game, Find(prefabs, set.Look), bundle);
    }

    private static void AddOnce(List<GameObject> prefabs, GameObject prefab)
    {
        if (prefab != null && !prefabs.Contains(prefab)) prefabs.Add(prefab);
    }

    private static GameObject Find(List<GameObject> prefabs, string name) =>
        prefabs.Find(p => p != null && p.name == name);

    // The scene also registers the thrown weapons' projectiles as prefabs of their own.
    [HarmonyPatch(typeof(ZNetScene), "Awake")]
    private static class ScenePatch
    {
        /// <summary>
        /// As a prefix, this adds the prefabs before the scene's Awake reads its list.
        /// </summary>
        [HarmonyPrefix]
        private static void Prefix(ZNetScene __instance) => Prepare(__instance.m_prefabs, true);
    }

    [HarmonyPatch(typeof(ObjectDB), "Awake")]
    private static class DatabasePatch
    {
        [HarmonyPrefix]
        private static void Prefix(ObjectDB __instance) => Prepare(__instance.m_items, false);
    }

    [HarmonyPatch(typeof(ObjectDB), nameof(ObjectDB.CopyOtherDB))]
    private static class CopyPatch
    {
        /// <summary>
        /// The other database's list is filled before its items are copied.
        /// </summary>
        [HarmonyPrefix]
        private static void Prefix(ObjectDB other) => Prepare(other.m_items, false);
    }
}
