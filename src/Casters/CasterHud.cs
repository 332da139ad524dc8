/*
 * Drives the casters' per-frame work after each HUD update. When a local player is present, it
 * ticks the caster components in a fixed order, all inside one CasterSafe.Run call.
 */
using HarmonyLib;
using UnityEngine;

namespace EliteEquipment.Casters
{
    [HarmonyPatch(typeof(Hud), "Update")]
    public static class CasterHud
    {
        [HarmonyPostfix]
        private static void Postfix() => CasterSafe.Run("EliteEquipment casters hud", Tick);

        private static void Tick()
        {
            if (Player.m_localPlayer == null) return;

            HealTarget.Tick();
            CastTurn.Tick();
            ChargeOrb.Tick();
            ChargeStream.Tick();
            WandAnimations.Tick();
            WandMoves.Tick();
            SpellBar.Tick();
            Spellbook.Tick();
        }
    }
}
