/*
 * Makes the wand's projectile prefab from a copy of the game's ice shard projectile and, once per
 * run, gives a bolt its own visual. Build shapes the copy, and Dress then adds the visual to the
 * bolt it is given.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace EliteEquipment.Casters
{
    public static class WandBolt
    {
        public const string Prefab = "EE_WandBolt";

        private const string Game = "staff_iceshard_projectile";
        private const float Gravity = 0f;

        // Lifetime of the bolt.
        private const float Seconds = 3f;

        private static bool dressed;

        public static GameObject Build(GameObject shard)
        {
            GameObject bolt = BundlePrefabs.PrefabBench.Copy(shard, Prefab);

            // Drop the shard's own children.
            for (int i = bolt.transform.childCount - 1; i >= 0; i--)
            {
                // Children go from last to first because DestroyImmediate removes each one at once
                // and would shift the indices of the rest.
                Object.DestroyImmediate(bolt.transform.GetChild(i).gameObject);
            }

            var projectile = bolt.GetComponent<Projectile>();
            // Zero gravity keeps the bolt on a straight line; it spawns no object and plays no
            // effects on hit.
            projectile.m_gravity = Gravity;
            projectile.m_ttl = Seconds;
            projectile.m_hitEffects = new EffectList();
            projectile.m_hitWaterEffects = new EffectList();
            projectile.m_spawnOnHit = null;

            bolt.GetComponent<ZNetView>().m_syncInitialScale = true;
            return bolt;
        }

        public static string GameName => Game;

        public static void Dress(GameObject bolt)
        {
            // The flag makes this run only on the first bolt given in the process.
            if (dressed || bolt == null) { return; }
            if (SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.Null) { return; }
            // The flag is set before the source check, so a missing visual is never tried again.
            dressed = true;
            GameObject source = CasterFx.Prepared(CasterFx.Bolt);
            if (source == null) { return; }

            GameObject look = Object.Instantiate(source, bolt.transform, false);
            look.name = "visual";
            // The copy rides Projectile's timer, not its own.
            foreach (var timed in look.GetComponentsInChildren<TimedDestruction>(true))
            {
                Object.DestroyImmediate(timed);
            }
            ChargeOrb.ScaleWithParent(look);
            look.SetActive(true);
        }

    }
}
