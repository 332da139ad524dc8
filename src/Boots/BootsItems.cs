using System;
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

namespace EliteEquipment.Boots;

public static class BootsItems
{
    /// <summary>
    /// Called from three patches with different lists; each list gets the boots once and each
    /// pair is built once. Built whatever the setting says, so boots already made always load
    /// </summary>
    private static void Prepare(List<GameObject>? prefabs)
    {
        if (prefabs == null)
        {
            return;
        }

        foreach (var set in BootSets.All)
        {
            // One pair failing leaves the others
            try
            {
                Build(set, prefabs);

                if (set.Item != null && !prefabs.Contains(set.Item))
                {
                    prefabs.Add(set.Item);
                }
            }
            catch (Exception e)
            {
                Plugin.Log.LogError($"EliteEquipment: the {set.Prefab} could not be made and is "
                                    + $"not in the game: {e}");
            }
        }
    }

    private static void Build(BootSet set, List<GameObject> prefabs)
    {
        // Waits for a list that holds the trousers: the casters put them in first
        var trousers = set.Built ? null : prefabs.Find(p => p != null && p.name == set.Trousers);

        if (trousers == null)
        {
            return;
        }

        set.Built = true;

        // Read before the split can change the trousers, and kept for when it is turned off
        var own = trousers.GetComponent<ItemDrop>().m_itemData.m_shared;
        set.OwnIcons    = own.m_icons;
        set.OwnMaterial = own.m_armorMaterial;

        if (set.Legs != null && own.m_armorMaterial != null)
        {
            // A copy, so the trousers' own material stays as it was for Off
            set.SplitMaterial = new Material(own.m_armorMaterial) { name = own.m_armorMaterial.name + "_split" };
            set.SplitMaterial.SetTexture("_LegsTex", set.Legs);
            set.SplitMaterial.SetTexture("_LegsBumpMap", set.LegsBump);
        }

        var boots  = BundlePrefabs.PrefabBench.Copy(trousers, set.Prefab);
        var shared = boots.GetComponent<ItemDrop>().m_itemData.m_shared;
        shared.m_name        = Translations.Lang.Token(set.Word);
        shared.m_description = Translations.Lang.Token(set.Word + "_desc");

        // Without the bundle icon the boots show the trousers' own
        if (set.BootsIcon != null)
        {
            shared.m_icons = [set.BootsIcon];
        }

        set.Item = boots;
    }

    // The caster items' prefixes run at high priority and build the trousers; these run after
    [HarmonyPatch(typeof(ZNetScene), "Awake")]
    private static class ScenePatch
    {
        [HarmonyPrefix]
        [HarmonyPriority(Priority.Low)]
        private static void Prefix(ZNetScene __instance) => Prepare(__instance.m_prefabs);
    }

    [HarmonyPatch(typeof(ObjectDB), "Awake")]
    private static class DatabasePatch
    {
        [HarmonyPrefix]
        [HarmonyPriority(Priority.Low)]
        private static void Prefix(ObjectDB __instance) => Prepare(__instance.m_items);
    }

    [HarmonyPatch(typeof(ObjectDB), "CopyOtherDB")]
    private static class CopyPatch
    {
        /// <summary>
        /// Prepares the list being copied from, so the copy takes the boots with it
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPriority(Priority.Low)]
        private static void Prefix(ObjectDB other) => Prepare(other.m_items);
    }
}
