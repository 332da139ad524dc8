/*
 * Tracks the local wand button frame by frame. A short press casts, while holding past a threshold
 * starts a charge: it sets the synced hold bool, shows the charge orb and sends the raise move to
 * nearby players. Letting go turns the time held into a charge fraction. The next cast sends that
 * fraction as the charged segment, and the trigger patch turns it into extra damage. All of this
 * state is static, so there is one charge at a time.
 */
using HarmonyLib;
using UnityEngine;

namespace EliteEquipment.Casters
{
    public static class WindUp
    {
        // The animator bool that holds the charge pose.
        private const string Hold = "staff_charging";
        /// <summary>
        /// Seconds the button must be down before a charge may begin.
        /// </summary>
        private const float ChargeAfter = 0.2f;
        private const float OrbAt = 0.2f;
        private const float ChargeBonus = 0.3f;
        /// <summary>
        /// Seconds after showing at which the orb is hidden, once no charge is running.
        /// </summary>
        private const float OrbLongest = 4.5f;
        /// <summary>
        /// Seconds after a release during which a charged state waits for a cast before Forget
        /// drops it.
        /// </summary>
        private const float QueueLife = 0.6f;
        /// <summary>
        /// Seconds held for a full charge.
        /// </summary>
        private const float FullCharge = 3f;

        /// <summary>
        /// Charge fraction from 0 to 1 set by the last release; Started zeroes it unless a charged
        /// release is waiting.
        /// </summary>
        private static float castCharge;
        private static bool castCharged;
        private static bool pressCast;
        private static bool wasHeld;
        private static float pressedAt = -1f;
        private static float chargeAt = -1f;
        private static float releasedAt = -1f;
        private static bool shown;
        private static float shownAt;
        /// <summary>
        /// started is the attack this press began; spent is the last attack whose trigger was taken
        /// here, so repeat triggers of it are dropped.
        /// </summary>
        private static Attack started;
        private static Attack spent;

        public static bool Charging { get; private set; }
        /// <summary>
        /// True while the charge rides on a cast the press already started that has not yet been
        /// triggered.
        /// </summary>
        public static bool Prepaid { get; private set; }
        /// <summary>
        /// Charge fraction the last triggered bolt was thrown with.
        /// </summary>
        public static float Thrown { get; private set; }

        public static bool Step(Player player, bool held)
        {
            // Edges come from comparing with the previous call's held value.
            bool pressed = held && !wasHeld;
            bool released = wasHeld && !held;
            wasHeld = held;
            if (pressed) { pressedAt = Time.time; pressCast = false; }

            // A release returns true only when a charge was running; otherwise it returns false.
            if (released) { return Release(player); }

            Forget();

            // Charging waits ChargeAfter from the press, so a press at 5.0 s can begin charging no
            // earlier than 5.2 s.
            if (Charging && Interrupted(player)) { Cancel(player); }
            else if (!Charging && held && Time.time - pressedAt >= ChargeAfter && CanCharge(player)) { Begin(player); }

            Orb(player);
            return pressed;
        }

        // Readied and never fired; go away, never to be remembered as paid.
        private static void Forget()
        {
            // Released at 8.0 s, a cast up to 8.6 s still sees the charge; on any later call both
            // flags clear.
            if (!castCharged || Time.time - releasedAt <= QueueLife) { return; }
            castCharged = false;
            Prepaid = false;
        }

        // Equipment removed with the button down must go away.
        public static void Stop(Player player)
        {
            // Clearing wasHeld keeps the next Step from reading a release of the button that was
            // held before removal.
            wasHeld = false;
            if (Charging) { Cancel(player); }
            if (shown) { Hide(player); }
        }

        public static void Started(Player player)
        {
            started = player.m_currentAttack;
            pressCast = true;
            // A plain tap zeroes the charge, so the trigger adds no bonus.
            if (!castCharged) { castCharge = 0f; }

            // A charged cast plays the last segment.
            Attack cast = player.m_currentAttack;
            // Segment 3 for a charged cast, otherwise the chain level clamped to 0–2; chain level
            // 1, for example, plays the second segment.
            WandMoves.Send(player, castCharged ? WandMoves.Charged : Mathf.Clamp(cast.m_currentAttackCainLevel, 0, 2));
            // Cleared here so a charge is used by one cast only.
            castCharged = false;

            if (!shown) { Show(player, Time.time, Time.time); }
        }

        // Charging may start over the cast this press started, or when free.
        private static bool CanCharge(Player player)
        {
            Attack cast = player.m_currentAttack;
            // The charge may ride on the cast this press started, but only while that cast is
            // still running and has not been triggered.
            bool paid = pressCast && cast != null && !cast.IsDone() && cast == started
                && cast != spent;
            return paid || Free(player);
        }

        private static void Begin(Player player)
        {
            Attack cast = player.m_currentAttack;
            Prepaid = pressCast && cast != null && !cast.IsDone() && cast == started && cast != spent;
            Charging = true;
            chargeAt = Time.time;
            // Clears the player's queued attack timer as the charge begins.
            player.m_queuedAttackTimer = 0f;
            player.m_zanim.SetBool(Hold, true);
            WandMoves.Send(player, WandMoves.ToCharge);
            // The gesture's press, so it never starts later than the cast and
            // the bolt's power lines up with what the player saw.
            Show(player, pressedAt, -1f);
        }

        // The charge grows with the time held, full after FullCharge seconds.
        private static bool Release(Player player)
        {
            if (!Charging) { return false; }
            // Measured from the press, not from Begin: 1.5 s held gives 0.5, and 4 s held clamps
            // to 1.
            castCharge = Mathf.Clamp01((Time.time - pressedAt) / FullCharge);
            castCharged = true;
            releasedAt = Time.time;
            Charging = false;
            player.m_zanim.SetBool(Hold, false);
            if (shown) { ChargeState.Release(player, Time.time); }
            return true;
        }

        private static void Cancel(Player player)
        {
            Charging = false;
            Prepaid = false;
            castCharged = false;
            player.m_zanim.SetBool(Hold, false);
            if (shown) { Hide(player); }
        }

        private static void Orb(Player player)
        {
            // Begin already shows the orb, so this fires only when the orb was hidden mid-charge,
            // as Trigger does when a prepaid cast goes off.
            if (Charging && !shown && Time.time - chargeAt >= OrbAt)
            {
                Show(player, pressedAt, -1f);
                return;
            }
            // An orb left showing without a charge is hidden 4.5 s after it appeared.
            if (!Charging && shown && Time.time - shownAt >= OrbLongest) { Hide(player); }
        }

        private static bool Free(Player player)
        {
            // For the local player InAttack reports false during the wand hold, so that pose alone
            // does not block Free.
            return !player.InAttack() && !player.InDodge() && !player.IsStaggering()
                && !player.InMinorAction() && !player.IsDead() && !player.IsAttached() && !player.IsSwimming();
        }

        // Death, a hit, a grab, a dodge, a swim, or an emote ends the hold.
        private static bool Interrupted(Player player)
        {
            return player.InDodge() || player.IsStaggering() || player.IsDead()
                || player.IsAttached() || player.IsSwimming() || player.InMinorAction();
        }

        private static void Show(Player player, float from, float letGoAt)
        {
            shown = true;
            shownAt = Time.time;
            ChargeState.Show(player, from, letGoAt);
        }

        private static void Hide(Player player)
        {
            shown = false;
            ChargeState.Hide(player);
        }

        // The wand's running projectile cast, if any.
        private static Attack Bolt(Player player)
        {
            Attack cast = player.m_currentAttack;
            // Only a running projectile attack whose weapon is a wand counts.
            return cast != null && !cast.IsDone() && cast.m_attackType == Attack.AttackType.Projectile
                && CasterGearWorn.IsWand(cast.m_weapon)
                ? cast : null;
        }

        [HarmonyPatch(typeof(Attack), "OnAttackTrigger")]
        private static class Trigger
        {
            [HarmonyPrefix]
            private static bool Prefix(Attack __instance)
            {
                Player player = Player.m_localPlayer;
                // Other characters, other weapons and any attack that is not the running wand cast
                // go through untouched.
                if (player == null || __instance.m_character != player || __instance != Bolt(player)) { return true; }
                // Returning false skips the game's trigger, so a cast is boosted and fired from
                // here once.
                if (__instance == spent) { return false; }

                spent = __instance;
                Prepaid = false;
                Thrown = castCharge;
                // A full charge multiplies damage by 1.3, half a charge by 1.15 and a tap by 1.
                __instance.m_damageMultiplier *= 1f + ChargeBonus * Thrown;
                if (shown) { Hide(player); }
                return true;
            }
        }
    }
}
