/*
 * Turns the local player toward a chosen character for at most one second after Begin. It rotates
 * only around the vertical axis. The turn stops early when the player holds no wand, or once an
 * attack that started during the turn has ended. Tick has to be called repeatedly to advance it.
 */
using UnityEngine;

namespace EliteEquipment.Casters
{
    /// <summary>
    /// Turns the caster toward a friend for a short while during the cast.
    /// </summary>
    public static class CastTurn
    {
        private const float Seconds = 1f;
        private const float DegreesPerSecond = 720f;

        private static Character target;
        private static float until;
        private static bool attacking;

        public static void Begin(Character friend)
        {
            target = friend;
            until = Time.time + Seconds;
            attacking = false;
        }

        public static void Tick()
        {
            Player player = Player.m_localPlayer;
            if (!Turning(player)) { target = null; return; }

            Vector3 direction = target.transform.position - player.transform.position;
            direction.y = 0f;
            if (direction.sqrMagnitude < 0.01f) { return; }
            // Each call turns by at most 720 × deltaTime degrees, so at 0.016 s a frame that is
            // about 11.5 degrees.
            Quaternion rotation = Quaternion.RotateTowards(player.transform.rotation, Quaternion.LookRotation(direction), DegreesPerSecond * Time.deltaTime);
            player.transform.rotation = rotation;
            if (player.m_body != null) { player.m_body.rotation = rotation; }
        }

        private static bool Turning(Player player)
        {
            if (target == null || Time.time > until || player == null || CasterGearWorn.Wand(player) == null) { return false; }
            bool under = player.InAttack();
            if (attacking && !under) { return false; }
            attacking |= under;
            return true;
        }
    }
}
