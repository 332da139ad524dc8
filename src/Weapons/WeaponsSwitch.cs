/*
 * Reinstalls the weapon recipes and sets the weapon icons to the setting, after ObjectDB.Awake and
 * CopyOtherDB through Harmony postfixes and when the setting changes.
 */
using HarmonyLib;

namespace EliteEquipment.Weapons;

public static class WeaponsSwitch
{
    public static void Changed()
    {
        Apply(ObjectDB.instance);
    }

    private static void Apply(ObjectDB db)
    {
        WeaponRecipes.Install(db);
        WeaponIcons.Apply(WeaponsSettings.On);
    }

    [HarmonyPatch(typeof(ObjectDB), "Awake")]
    private static class AwakePatch
    {
        /// <summary>
        /// A postfix, so it runs after the database's own method has finished.
        /// </summary>
        [HarmonyPostfix]
        private static void Postfix(ObjectDB __instance) => Apply(__instance);
    }

    [HarmonyPatch(typeof(ObjectDB), "CopyOtherDB")]
    private static class CopyPatch
    {
        [HarmonyPostfix]
        private static void Postfix(ObjectDB __instance) => Apply(__instance);
    }
}
