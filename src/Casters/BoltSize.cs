/*
 * After a projectile is set up, a wand bolt fired by the local player is scaled by a factor
 * between 0.8 and 2 taken from WindUp.Thrown, and its ray radius is multiplied by the same factor.
 */
using UnityEngine;

namespace EliteEquipment.Casters
{
    // The local player's wand bolt grows with the wind-up, its hit radius with it.
    [HarmonyLib.HarmonyPatch(typeof(Projectile), "Setup")]
    public static class BoltSize
    {
        private const float Smallest = 0.8f;
        private const float Largest = 2f;

        [HarmonyLib.HarmonyPostfix]
        private static void Postfix(Projectile __instance, Character owner,
            ItemDrop.ItemData item)
        {
            if (owner == null || owner != Player.m_localPlayer ||
                !CasterGearWorn.IsWand(item) || __instance.m_nview == null)
            {
                return;
            }
            // Lerp clamps Thrown to 0..1, so Thrown 0.5 gives 0.8 + 0.5 × 1.2 = 1.4.
            float size = Mathf.Lerp(Smallest, Largest, WindUp.Thrown);
            __instance.m_nview.SetLocalScale(__instance.transform.localScale * size);
            __instance.m_rayRadius *= size;
        }
    }
}
