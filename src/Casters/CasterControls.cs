/*
 * Reworks the local player's input while casters are on and a wand is in the right hand. Holding
 * block turns attack into a slot-1 cast and jump into a dodge, and a bare tap of block casts slot
 * 0. Blocking is dropped, and a held attack becomes a charged bolt that fires when WindUp.Step
 * says so. Without a wand the input passes through untouched and the charge state is reset.
 */
using HarmonyLib;
using UnityEngine;

namespace EliteEquipment.Casters
{
    [HarmonyPatch(typeof(Player), "SetControls")]
    public static class CasterControls
    {
        public const float FullCharge = 3f;

        public static int Slot { get; private set; }

        public static bool BoltHeld { get; private set; }

        /// <summary>
        /// held is block as seen last frame; used marks that this hold of block has already cast or
        /// dodged.
        /// </summary>
        private static bool held;
        private static bool used;
        private static bool dodgeNow;

        [HarmonyPrefix]
        private static void Prefix(Player __instance, ref bool attack, ref bool attackHold,
                                   ref bool secondaryAttack, ref bool block, ref bool blockHold,
                                   ref bool jump)
        {
            if (__instance != Player.m_localPlayer) return;

            if (!CastersSettings.On || CasterGearWorn.Wand(__instance) == null)
            {
                NoWand(__instance);
                return;
            }

            if (secondaryAttack) Slot = 0;

            bool right = blockHold;

            Spells(right, ref attack, ref secondaryAttack, ref jump);

            block = false;
            blockHold = false;

            BoltHeld = !right && attackHold;
            attackHold = false;
            attack = WindUp.Step(__instance, BoltHeld);

            if (WindUp.Charging) jump = false;
        }

        [HarmonyPostfix]
        private static void Postfix(Player __instance)
        {
            if (!dodgeNow || __instance != Player.m_localPlayer) return;
            dodgeNow = false;

            Vector3 dir = __instance.m_moveDir;
            // Standing still dodges away from the look direction, flattened to the ground.
            if (dir.magnitude < 0.1f) { dir = -__instance.m_lookDir; dir.y = 0f; dir.Normalize(); }

            __instance.Dodge(dir);
        }

        private static void NoWand(Player player)
        {
            held = used = false;
            BoltHeld = false;
            WindUp.Stop(player);
        }

        private static void Spells(bool right, ref bool attack, ref bool secondaryAttack, ref bool jump)
        {
            if (right && jump) { dodgeNow = used = true; jump = false; }

            if (right && attack && !used)
            {
                used = true;
                Slot = 1;
                secondaryAttack = true;
            }

            // Block was released without any combo during the hold, so the tap casts slot 0.
            if (held && !right && !used) { Slot = 0; secondaryAttack = true; }

            if (!right) used = false;

            held = right;
        }
    }
}
