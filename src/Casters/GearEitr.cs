/*
 * A Harmony postfix that adds the eitr from the player's worn caster gear to the eitr total that
 * GetTotalFoodValue returns.
 */
using HarmonyLib;

namespace EliteEquipment.Casters
{
  [HarmonyPatch(typeof (Player), "GetTotalFoodValue")]
  public static class GearEitr
  {
    [HarmonyPostfix]
    private static void Postfix(Player __instance, ref float eitr)
    {
      eitr += CasterGearWorn.Eitr(__instance);
    }
  }
}
