/*
 * Builds the mod's shield prefabs and adds them to the game's prefab lists. Harmony prefixes on
 * ZNetScene.Awake, ObjectDB.Awake and ObjectDB.CopyOtherDB hand their list to Prepare before the
 * original method runs. Build does its work once, on the first list that holds the probe shield:
 * it loads the embedded bundle, prepares the shield icons and stores each built shield in its
 * set's Item. Every later call only adds the stored items to the list it is given.
 */
using System;
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

namespace EliteEquipment.Shields;

public static class ShieldItems
{
    private const string Bundle = "ee_shields";
    /// <summary>
    /// Build waits for a list holding this game shield, so a list without it builds nothing and a
    /// later call can still build.
    /// </summary>
    private const string Probe = "ShieldIronBuckler";

    private static bool built;

    private static void Prepare(List<GameObject>? prefabs)
    {
        // A failure here only costs the shields
        try
        {
            Build(prefabs);

            // Registered once per list
            foreach (var set in ShieldSets.All)
            {
                // Item is null for a set that failed or was skipped; the Contains check keeps a
                // list met twice from holding a shield twice.
                if (set.Item != null && !prefabs!.Contains(set.Item))
                {
                    prefabs!.Add(set.Item);
                }
            }
        }
        catch (Exception e)
        {
            Plugin.Log.LogError($"EliteEquipment: the shields could not be made: {e}");
        }
    }

    private static void Build(List<GameObject>? prefabs)
    {
        if (built || prefabs == null || Find(prefabs, Probe) == null)
        {
            return;
        }

        // Set before the bundle loads, so a failure from here on is not retried by the next list.
        built = true;

        var bundle = BundlePrefabs.EmbeddedBundle.Load(typeof(ShieldItems).Assembly, Bundle);

        ShieldIcons.Prepare(prefabs, bundle);

        foreach (var set in ShieldSets.All)
        {
            try
            {
                BuildSet(set, prefabs, bundle);
            }
            catch (Exception e)
            {
                // One shield failing leaves the others
                Plugin.Log.LogError($"EliteEquipment: the {set.Prefab} could not be "
                                    + $"made and is not in the game: {e}");
            }
        }
    }

    // The game shield copied, and the game shield whose look it borrows, if any
    private static void BuildSet(ShieldSet set, List<GameObject> prefabs, AssetBundle bundle)
    {
        var game = Find(prefabs, set.Base);

        if (game == null || game.GetComponent<ItemDrop>() == null)
        {
            Plugin.Log.LogWarning($"EliteEquipment: the game's {set.Base} was not "
                                  + $"found: there is no {set.Prefab}");

            return;
        }

        // Null when the set names no Look or it is missing; ShieldModel then composes the material
        // from the copied shield and the model.
        var look = set.Look != null ? Find(prefabs, set.Look) : null;

        if (set.Look != null && look == null)
        {
            Plugin.Log.LogWarning($"EliteEquipment: the game's {set.Look} was not "
                                  + $"found: the {set.Prefab} wears its own look");
        }

        set.Item = ShieldItem.Build(set, game, look, bundle);
    }

    private static GameObject? Find(List<GameObject> prefabs, string name) =>
        prefabs.Find(p => p != null && p.name == name);

    [HarmonyPatch(typeof(ZNetScene), "Awake")]
    private static class ScenePatch
    {
        [HarmonyPrefix]
        private static void Prefix(ZNetScene __instance) => Prepare(__instance.m_prefabs);
    }

    [HarmonyPatch(typeof(ObjectDB), "Awake")]
    private static class DatabasePatch
    {
        [HarmonyPrefix]
        private static void Prefix(ObjectDB __instance) => Prepare(__instance.m_items);
    }

    [HarmonyPatch(typeof(ObjectDB), "CopyOtherDB")]
    private static class CopyPatch
    {
        [HarmonyPrefix]
        private static void Prefix(ObjectDB other) => Prepare(other.m_items);
    }
}
