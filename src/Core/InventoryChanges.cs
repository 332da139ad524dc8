/*
 * A Harmony prefix on Inventory.Changed raises a static counter. Code that reads Count twice can
 * tell whether any inventory changed between the two reads.
 */
using HarmonyLib;
using UnityEngine;

namespace EliteEquipment.Core
{
    // Counts inventory changes: every `Inventory.Changed` call bumps the count.
    public static class InventoryChanges
    {
        public static int Count { get; private set; }

        internal static void Mark()
        {
            Count++;
        }
    }

    [HarmonyPatch(typeof(Inventory), "Changed")]
    public static class InventoryChangedPatch
    {
        [HarmonyPrefix]
        public static void Prefix()
        {
            InventoryChanges.Mark();
        }
    }
}
