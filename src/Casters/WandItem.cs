/*
 * Builds the wand item from a copy of a club prefab that wears the wand's bundle model. It gives
 * the wand magic stats and two attacks cloned from a staff's primary attack. The primary is a
 * single straight projectile cast left without a projectile or animation, and Arm fills both once
 * the bolt prefab exists, so Build must come before Arm.
 */
using HarmonyLib;
using UnityEngine;

namespace EliteEquipment.Casters
{
    public static class WandItem
    {
        private const string Cast = "staff_fireball";
        private const string Release = "staff_charge_attack";

        public static GameObject Build(GearPiece wand, GameObject club, GameObject staff)
        {
            GameObject prefab = BundlePrefabs.PrefabBench.Copy(club, wand.Prefab);
            HeldModel.Wear(prefab, club, CasterBundles.Prefab(wand.Bundle, wand.Asset), HeldModel.InFist);

            ItemDrop.ItemData.SharedData shared = prefab.GetComponent<ItemDrop>().m_itemData.m_shared;
            CasterItemLook.Describe(shared, wand);
            Stats(shared, wand.Bolt);
            // Only the staff's primary attack is read; both wand attacks are cloned from it.
            Attacks(shared, staff.GetComponent<ItemDrop>().m_itemData.m_shared.m_attack);
            return prefab;
        }

        // The bolt only joins once its own prefab exists.
        public static void Arm(GameObject wand, GameObject bolt)
        {
            if (wand == null || bolt == null) { return; }
            // This is the primary attack that Attacks set, so Arm touches only the projectile cast
            // and never the secondary.
            Attack release = wand.GetComponent<ItemDrop>().m_itemData.m_shared.m_attack;
            release.m_attackProjectile = bolt;
            release.m_attackAnimation = Release;
        }

        private static void Stats(ItemDrop.ItemData.SharedData shared, float bolt)
        {
            shared.m_skillType = Skills.SkillType.ElementalMagic;
            // The bolt value goes into both pierce and spirit, so a bolt of 20 deals 20 of each at
            // base, and each level adds 1 more of both.
            shared.m_damages = new HitData.DamageTypes { m_pierce = bolt, m_spirit = bolt };
            shared.m_damagesPerLevel = new HitData.DamageTypes { m_pierce = 1f, m_spirit = 1f };

            shared.m_weight = 1f;
            shared.m_maxDurability = 100f;
            shared.m_durabilityPerLevel = 50f;
            shared.m_useDurability = true;
            shared.m_useDurabilityDrain = 1f;

            shared.m_attackForce = 10f;
            shared.m_eitrRegenModifier = 0f;
        }

        private static void Attacks(ItemDrop.ItemData.SharedData shared, Attack cast)
        {
            Attack secondary = Clean(cast, Attack.AttackType.None, stamina: 0f);
            secondary.m_speedFactorRotation = 0f;
            shared.m_secondaryAttack = secondary;

            Attack primary = Clean(cast, Attack.AttackType.Projectile, stamina: 0);
            // One projectile with zero launch angle and zero accuracy values.
            primary.m_projectiles = 1;
            primary.m_launchAngle = 0f;
            primary.m_projectileAccuracy = 0f;
            primary.m_projectileAccuracyMin = 0f;
            // Three chain levels match the 0–2 clamp in WindUp.Started, which picks the cast
            // segment from the current chain level.
            primary.m_attackChainLevels = 3;
            primary.m_attackRandomAnimations = 0;
            // Left empty until Arm sets the release animation.
            primary.m_attackAnimation = "";
            shared.m_attack = primary;
        }

        // Self is untouched, and fx tables are replaced rather than cleared.
        private static Attack Clean(Attack cast, Attack.AttackType type, float stamina)
        {
            Attack attack = cast.Clone();
            attack.m_attackType = type;
            attack.m_attackProjectile = null;
            attack.m_attackEitr = 0f;
            attack.m_attackStamina = stamina;
            attack.m_attackHealth = 0f;
            attack.m_attackHealthPercentage = 0f;
            attack.m_startEffect = new EffectList();
            attack.m_triggerEffect = new EffectList();
            attack.m_trailStartEffect = new EffectList();
            attack.m_hitEffect = new EffectList();
            attack.m_burstEffect = new EffectList();
            return attack;
        }
    }
}
