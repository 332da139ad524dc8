/*
 * A Harmony postfix on the six-argument static ItemData.GetTooltip overload. While the caster
 * switch is on, it appends orange figure lines to the returned text.
 */
using System;
using HarmonyLib;

namespace EliteEquipment.Casters
{
    /// <summary>
    /// Puts the made gear's own figures on its tooltip: a wand's heal power and eitr, the focus's
    /// heal power and a robe's eitr.
    /// </summary>
    [HarmonyPatch(typeof(ItemDrop.ItemData), "GetTooltip", new Type[] { typeof(ItemDrop.ItemData), typeof(int), typeof(bool), typeof(float), typeof(int), typeof(bool) })]
    public static class CasterTooltip
    {
        [HarmonyPostfix]
        private static void Postfix(ItemDrop.ItemData item, int qualityLevel, ref string __result)
        {
            if (item == null || !CastersSettings.On) { return; }
            if (CasterGearWorn.IsWand(item))
            {
                float heal = HealPower.Base(item, qualityLevel);
                // Heal power shows at most one decimal, so 12.5 prints as "12.5" and 12.0 as "12".
                __result += Line("ee_heal_power", heal.ToString("0.#")) + Line("ee_eitr_bonus", "+" + CasterGearWorn.WandPiece(item).Eitr);
            }
            else if (CasterGearWorn.IsFocus(item)) { __result += Line("ee_heal_power", "+" + 3f); }
            else
            {
                // Any other item gets one line for each robe whose token equals the item's shared
                // name.
                foreach (GearPiece robe in CasterGear.Robes) { if (item.m_shared.m_name == robe.Token) { __result += Line("ee_eitr_bonus", "+" + robe.Eitr); } }
            }
        }

        private static string Line(string key, string value)
        {
            return "\n" + Translations.Lang.Format(key, "<color=orange>" + value + "</color>");
        }
    }
}
