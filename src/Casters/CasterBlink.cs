/*
 * A prefix runs before UpdateDodge: for the local player with a queued dodge, settings on, a wand
 * worn and a free, grounded state, it clears the queued dodge and, if the cooldown has passed and
 * stamina and eitr can be paid, teleports the player. The postfix then keeps the dodge-invincible
 * flag set for 0.5 s after each blink. Three static fields hold state shared by every call: the
 * cooldown end, the invincibility end and a lazily built layer mask. Reach and Ground use that
 * mask to place the landing spot.
 */
using UnityEngine;

namespace EliteEquipment.Casters
{
    // With a wand worn, the dodge is a blink: up to five metres along the dodge
    // direction, stopped short of anything solid and set down on the ground there.
    [HarmonyLib.HarmonyPatch(typeof(Player), "UpdateDodge")]
    public static class CasterBlink
    {
        private const float Distance = 5f;
        private const float Cooldown = 0.8f;
        private const float Lift = 0.3f;
        private const float GroundSearch = 4f;
        private const float Safe = 0.5f;
        private const float EitrShare = 0.5f;
        /// <summary>
        /// Time.time at which the next blink may start; set to now plus 0.8 s on each paid blink.
        /// </summary>
        private static float ready;
        /// <summary>
        /// Time.time until which the postfix forces dodge invincibility on.
        /// </summary>
        private static float safeUntil;
        /// <summary>
        /// Built on the first Reach call; zero means it has not been built yet.
        /// </summary>
        private static int solidMask;

        [HarmonyLib.HarmonyPrefix]
        private static void Prefix(Player __instance)
        {
            if (__instance != Player.m_localPlayer ||
                __instance.m_queuedDodgeTimer <= 0f || !CastersSettings.On ||
                CasterGearWorn.Wand(__instance) == null || !Ready(__instance))
            {
                return;
            }
            // Cleared before the cooldown and cost checks, so a dodge pressed during the cooldown
            // or without enough stamina or eitr is used up and does nothing.
            __instance.m_queuedDodgeTimer = 0f;
            if (Time.time < ready)
            {
                return;
            }
            if (!Pay(__instance))
            {
                return;
            }
            // Both timers are set only after payment succeeds.
            ready = Time.time + Cooldown;
            safeUntil = Time.time + Safe;
            CasterSafe.Run("blink", delegate { Blink(__instance, __instance.m_queuedDodgeDir); });
        }

        [HarmonyLib.HarmonyPostfix]
        private static void Postfix(Player __instance)
        {
            if (__instance != Player.m_localPlayer || Time.time >= safeUntil ||
                __instance.m_dodgeInvincibleCached)
            {
                return;
            }
            // Sets both the cached flag and the ZDO value. The cached check above skips repeat
            // writes on later frames.
            __instance.m_dodgeInvincibleCached = true;
            __instance.m_nview.GetZDO()?.Set(ZDOVars.s_dodgeinv, true);
        }

        // Costs the dodge's stamina and a share of it in eitr; an empty gauge flashes.
        private static bool Pay(Player player)
        {
            // Both gauges are checked before either is spent, so a shortfall in one takes nothing
            // from the other. For example, a dodge cost of 10 needs 10 stamina and 5 eitr.
            float stamina = player.GetDodgeStaminaUse();
            float eitr = stamina * EitrShare;
            bool won = player.HaveStamina(stamina);
            bool well = player.HaveEitr(eitr);
            if (!won) { Hud.instance?.StaminaBarEmptyFlash(); }
            if (!well) { Hud.instance?.EitrBarEmptyFlash(); }
            if (!won || !well)
            {
                return false;
            }
            player.UseStamina(stamina);
            player.UseEitr(eitr);
            return true;
        }

        private static bool Ready(Player player)
        {
            return player.IsOnGround() && !player.IsDead() && !player.InAttack() &&
                !player.IsEncumbered() && !player.InDodge() && !player.IsStaggering();
        }

        private static void Blink(Player player, Vector3 direction)
        {
            // Flattened to horizontal. A direction shorter than 0.1 after that gives no move, even
            // though cost and cooldown have already been taken.
            direction.y = 0f;
            if (direction.sqrMagnitude < 0.01f)
            {
                return;
            }
            direction.Normalize();
            Vector3 from = player.transform.position;
            // The landing spot is the capsule's reach along the direction, then dropped onto
            // ground near the starting height.
            Vector3 to = Ground(from + direction * Reach(player, from, direction), from.y);
            CasterFx.Send(CasterFx.BoltHit, from + Vector3.up, ZDOID.None, null, true);
            player.transform.position = to;
            // The rigidbody is moved as well and its velocity zeroed, so the body starts from the
            // new spot at rest.
            if (player.m_body != null)
            {
                player.m_body.position = to;
                player.m_body.linearVelocity = Vector3.zero;
            }
            CasterFx.Send(CasterFx.BoltHit, to + Vector3.up, ZDOID.None, null, true);
        }

        // How far the body's capsule can travel before it meets something solid.
        private static float Reach(Player player, Vector3 from, Vector3 direction)
        {
            if (solidMask == 0)
            {
                solidMask = LayerMask.GetMask("Default", "static_solid", "Default_small",
                    "piece", "terrain", "vehicle");
            }
            CapsuleCollider capsule = player.m_collider;
            // The cast capsule is 90% of the body's radius, and its bottom is raised 0.3 m above
            // the feet to stay clear of the floor being stood on. With no collider, it assumes a
            // radius of 0.3 and a height of 1.8.
            float radius = capsule != null ? capsule.radius * 0.9f : Lift;
            float height = capsule != null ? capsule.height : 1.8f;
            Vector3 bottom = from + Vector3.up * (radius + Lift);
            // The Max keeps the top point at or above the bottom one when the capsule is short.
            Vector3 top = from + Vector3.up * Mathf.Max(radius + Lift, height - radius);
            if (!Physics.CapsuleCast(bottom, top, radius, direction,
                out RaycastHit hit, Distance, solidMask, QueryTriggerInteraction.Ignore))
            {
                return Distance;
            }
            // Stops 0.1 m short of the hit and never goes below zero. For example, a hit at 3 m
            // gives 2.9, and a hit at 0.05 m gives 0.
            return Mathf.Max(0f, hit.distance - 0.1f);
        }

        // Down to real ground where there is any; otherwise the starting height.
        private static Vector3 Ground(Vector3 spot, float height)
        {
            // Casts down 4 m from 2 m above the starting height, so ground is found only within 2
            // m above or below where the player stood.
            if (!Physics.Raycast(new Vector3(spot.x, height + 2f, spot.z),
                Vector3.down, out RaycastHit hit, GroundSearch, solidMask,
                QueryTriggerInteraction.Ignore))
            {
                return new Vector3(spot.x, height, spot.z);
            }
            return hit.point;
        }
    }
}
