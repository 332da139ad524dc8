/*
 * Each Tick walks every player and keeps one charge orb effect per player at the wand tip while
 * ChargeState reports a charge, sizing it from that charge. A new tip or an ended charge destroys
 * the old effects before any new one is made. Sweep then drops entries whose player or tip has
 * been destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EliteEquipment.Casters
{
    /// <summary>
    /// Draws the orb at the wand tip while a caster winds up, grows it with the charge and adds a
    /// glow and a sound once it is full.
    /// </summary>
    public static class ChargeOrb
    {
        /// <summary>The orb's scale at a full charge.</summary>
        private const float Largest = 2.2f;

        private sealed class Drawn
        {
            public Transform Tip;
            public GameObject Orb;
            /// <summary>
            /// Made only once the charge is full; null until then.
            /// </summary>
            public GameObject Glow;
        }

        private static readonly Dictionary<Player, Drawn> drawn = new Dictionary<Player, Drawn>();
        private static readonly List<Player> gone = new List<Player>();

        public static void Tick()
        {
            foreach (Player player in Player.GetAllPlayers()) { Draw(player); }
            if (drawn.Count > 0) { Sweep(); }
        }

        /// <summary>
        /// Makes the effect's particles scale with the objects it hangs under.
        /// </summary>
        public static void ScaleWithParent(GameObject effect)
        {
            foreach (ParticleSystem system in effect.GetComponentsInChildren<ParticleSystem>(true))
            {
                ParticleSystem.MainModule main = system.main;
                // Hierarchy scaling lets the particles follow the orb's transform scale set in
                // Size.
                main.scalingMode = ParticleSystemScalingMode.Hierarchy;
            }
        }

        private static void Draw(Player player)
        {
            float charge;
            Transform tip = ChargeState.Read(player, out charge) ? TipSpawn.Tip(player) : null;

            Drawn drawn;
            // The local drawn hides the field of the same name, so the field is written as
            // ChargeOrb.drawn.
            ChargeOrb.drawn.TryGetValue(player, out drawn);
            if (drawn != null && drawn.Tip != tip) { Remove(drawn); ChargeOrb.drawn.Remove(player); drawn = null; }
            if (tip == null) { return; }
            if (drawn == null) { ChargeOrb.drawn[player] = drawn = Make(tip); }

            Size(drawn, charge);
        }

        private static Drawn Make(Transform tip)
        {
            GameObject effect = LocalEffects.LocalEffect.Attach(CasterFx.Prepared(CasterFx.Charge), tip, tip.position);
            if (effect != null) { ScaleWithParent(effect); }
            return new Drawn { Tip = tip, Orb = effect };
        }

        private static void Size(Drawn now, float charge)
        {
            if (now.Orb != null)
            {
                // Dividing by the tip's world scale keeps the orb's size independent of the tip.
                // Charge 0.5 gives 1.6, and under a tip scaled 0.8 the local scale becomes 2.
                now.Orb.transform.localScale = Vector3.one * Mathf.Lerp(1f, Largest, charge) / Mathf.Max(0.001f, now.Tip.lossyScale.x);
            }
            // The glow and the ready sound come once per orb, because a non-null Glow skips this
            // block.
            if (charge >= 1f && now.Glow == null)
            {
                now.Glow = LocalEffects.LocalEffect.Attach(CasterFx.Prepared(CasterFx.ChargeFull), now.Tip, now.Tip.position);
                CasterFx.Here(CasterFx.ChargeReady, now.Tip.position);
            }
        }

        private static void Remove(Drawn now)
        {
            if (now.Orb != null) { Object.Destroy(now.Orb); }
            if (now.Glow != null) { Object.Destroy(now.Glow); }
        }

        private static void Sweep()
        {
            gone.Clear();
            foreach (KeyValuePair<Player, Drawn> pair in drawn)
            {
                // Keys are collected first because the dictionary cannot change during
                // enumeration. The == null checks also catch destroyed Unity objects.
                if (pair.Key == null || pair.Value.Tip == null) { gone.Add(pair.Key); }
            }
            foreach (Player player in gone)
            {
                Remove(drawn[player]);
                drawn.Remove(player);
            }
        }
    }
}
