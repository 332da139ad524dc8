using System;
using HarmonyLib;

namespace EliteEquipment.Boots;

/// <summary>
/// Boots are worn in a place of their own: only their m_equipped mark says they are on, so the
/// trousers stay in the legs slot beside them
/// </summary>
public static class BootsWear
{
    private const string Token = "$ee_boots_";

    public static bool IsBoots(ItemDrop.ItemData? item) =>
        item?.m_shared?.m_name?.StartsWith(Token, StringComparison.Ordinal) == true;

    [HarmonyPatch(typeof(Humanoid), "EquipItem")]
    private static class EquipPatch
    {
        /// <summary>
        /// One pair at a time; the game's own equipping is skipped, as it would put the boots,
        /// copies of trousers, in the legs slot
        /// </summary>
        [HarmonyPrefix]
        private static bool Prefix(Humanoid __instance, ItemDrop.ItemData item, ref bool __result)
        {
            if (!IsBoots(item))
            {
                return true;
            }

            foreach (var other in __instance.GetInventory().GetAllItems())
            {
                if (other != item && IsBoots(other))
                {
                    other.m_equipped = false;
                }
            }

            item.m_equipped = true;
            __result        = true;
            return false;
        }
    }

    [HarmonyPatch(typeof(Humanoid), "UnequipItem")]
    private static class UnequipPatch
    {
        [HarmonyPrefix]
        private static bool Prefix(ItemDrop.ItemData item)
        {
            if (!IsBoots(item))
            {
                return true;
            }

            item.m_equipped = false;
            return false;
        }
    }

    [HarmonyPatch(typeof(Humanoid), "IsItemEquiped")]
    private static class WornPatch
    {
        /// <summary>
        /// The game asks its slots, which never hold boots
        /// </summary>
        [HarmonyPrefix]
        private static bool Prefix(ItemDrop.ItemData item, ref bool __result)
        {
            if (!IsBoots(item))
            {
                return true;
            }

            __result = item.m_equipped;
            return false;
        }
    }
}
