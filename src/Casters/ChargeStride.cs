/*
 * A Harmony postfix that, while the local player charges with a wand worn, caps the attack
 * movement factor at the wand attack's speed factor. Min leaves in place any factor that is
 * already lower.
 */
using HarmonyLib;
using UnityEngine;

namespace EliteEquipment.Casters
{
  [HarmonyPatch(typeof (Humanoid), "GetAttackSpeedFactorMovement")]
  public static class ChargeStride
  {
    [HarmonyPostfix]
    private static void Postfix(Humanoid __instance, ref float __result)
    {
      if (!WindUp.Charging || __instance != Player.m_localPlayer)
        return;
      ItemDrop.ItemData wand = CasterGearWorn.Wand(__instance);
      if (wand == null)
        return;
      __result = Mathf.Min(__result, wand.m_shared.m_attack.m_speedFactor);
    }
  }
}
