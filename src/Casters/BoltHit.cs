/*
 * After any projectile's hit, this postfix checks that it is a wand bolt owned by this client,
 * then sends one bolt-hit effect at the hit point through CasterSafe.Run.
 */
using HarmonyLib;
using UnityEngine;

namespace EliteEquipment.Casters
{
    // The flash where our wand bolt strikes, sent by the bolt's owner.
    [HarmonyPatch(typeof(Projectile), "OnHit")]
    public static class BoltHit
    {
        [HarmonyPostfix]
        private static void Postfix(Projectile __instance, Vector3 hitPoint)
        {
            // Only the owning client gets past this check, so other clients that run the same
            // projectile send nothing.
            if (!__instance.name.StartsWith(WandBolt.Prefab) ||
                __instance.m_nview == null || !__instance.m_nview.IsOwner())
            {
                return;
            }
            CasterSafe.Run("bolt hit", delegate
            {
                CasterFx.Send(CasterFx.BoltHit, hitPoint, ZDOID.None, null, true);
            });
        }
    }
}
