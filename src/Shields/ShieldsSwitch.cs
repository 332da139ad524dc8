/*
 * Keeps recipes and icons in line with the setting. On each change of the setting, and after the
 * game's item database wakes or copies another, it installs the shield recipes into that database
 * and sets the icons from ShieldsSettings.On.
 */
using HarmonyLib;

namespace EliteEquipment.Shields;

public static class ShieldsSwitch
{
    public static void Changed()
    {
        // Uses the live database; Install does nothing with null, the icons still switch
        Apply(ObjectDB.instance);
    }

    private static void Apply(ObjectDB db)
    {
        ShieldRecipes.Install(db);
        ShieldIcons.Apply(ShieldsSettings.On);
    }

    [HarmonyPatch(typeof(ObjectDB), "Awake")]
    private static class AwakePatch
    {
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
