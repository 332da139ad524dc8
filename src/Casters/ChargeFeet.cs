using HarmonyLib;
using UnityEngine;

namespace EliteEquipment.Casters
{
    /// <summary>
    /// Moves a standing, charging caster's feet sideways as it turns, so the turn shows in its
    /// steps.
    /// </summary>
    public static class ChargeFeet
    {
        private static readonly int Sideways = ZSyncAnimation.GetHash("sideway_speed");

        /// <summary>Least turn rate that shows as steps, in degrees a second.</summary>
        private const float DeadZone = 12f;
        /// <summary>Turn rate, in degrees a second, that gives full sideways steps.</summary>
        private const float FullTurn = 240f;
        /// <summary>Sideways speed at full steps.</summary>
        private const float StepSpeed = 1.2f;
        /// <summary>How far the turn rate moves toward the new reading each frame.</summary>
        private const float Smoothing = 0.3f;

        [HarmonyPatch(typeof(Player), "AlwaysRotateCamera")]
        private static class Facing
        {
            /// <summary>Keeps the local caster turning with the camera while it winds up.</summary>
            [HarmonyPostfix]
            private static void Postfix(Player __instance, ref bool __result)
            {
                // Only ever turns the result to true, never false, and only for the local charging
                // caster.
                if (!__result && WindUp.Charging && __instance == Player.m_localPlayer) { __result = true; }
            }
        }

        /// <summary>
        /// Static: only the local player's turn is tracked.
        /// </summary>
        private static float lastYaw;
        private static float turnRate;

        /// <summary>Reads the turn for the feet after the caster's movement has been decided.</summary>
        [HarmonyPatch(typeof(Character), "UpdateWalking")]
        private static class Steps
        {
            [HarmonyPostfix]
            private static void Postfix(Character __instance, float dt)
            {
                if (__instance != Player.m_localPlayer || dt <= 0f) { return; }
                float yaw = __instance.transform.eulerAngles.y;
                // DeltaAngle wraps, so going from 359 to 1 degree reads +2, not -358. Dividing by
                // dt gives degrees a second.
                float rate = Mathf.DeltaAngle(lastYaw, yaw) / dt;
                // Updated every frame, charging or not, so the first charging frame sees no jump.
                lastYaw = yaw;

                bool standing = __instance.m_moveDir.sqrMagnitude < 0.01f;
                // Eases toward the reading. From 0 at a steady 100°/s it goes 30, 51, 65.7. Moving
                // or not charging resets it to 0.
                turnRate = WindUp.Charging && standing ? Mathf.Lerp(turnRate, rate, Smoothing) : 0f;
                // Below 12°/s the game's own sideways speed is left as it is.
                if (Mathf.Abs(turnRate) < DeadZone) { return; }
                // Example: 120°/s gives 0.5 × 1.2 = 0.6. At 240°/s or more it caps at 1.2.
                __instance.m_zanim.SetFloat(Sideways, Mathf.Clamp(turnRate / FullTurn, -1f, 1f) * StepSpeed);
            }
        }
    }
}
