/*
 * Builds the caster status effects once as SE_Stats objects and adds each one to any status effect
 * list that lacks it. Repeated Prepare calls from several databases therefore share the same
 * objects. Each chant spell gets two effects with the same stats: one lasts Spell.ChantSeconds,
 * and one named with LongSuffix lasts 90 seconds. Each robe set gets a bonus effect kept in
 * SetBonus, and the heal effect gives 10 stamina up front.
 */
using System;
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

namespace EliteEquipment.Casters
{
    /// <summary>
    /// The effects a cast puts on its caster: a chant's (Hearthsong's regeneration, Stag's
    /// Swiftness's speed and cheaper running), each in a plain and a long form, the robe sets'
    /// bonuses and a heal's stamina.
    /// </summary>
    public static class CasterStatus
    {
        public const string HealStaminaName = "EE_SE_SunweaveStamina";

        /// <summary>The long form's name: the effect's name with this added.</summary>
        public const string LongSuffix = "_Long";

        private const float LongChant = 1.5f;
        private const float HealStamina = 10f;
        private const float Instant = 0.1f;

        /// <summary>
        /// Recomputed from the name on each read.
        /// </summary>
        public static int HealStaminaHash { get { return StringExtensionMethods.GetStableHashCode(HealStaminaName); } }

        private static bool built;
        private static readonly List<StatusEffect> made = new List<StatusEffect>();

        /// <summary>Puts the effects in the database once; done again, nothing changes.</summary>
        public static void Prepare(List<StatusEffect> effects)
        {
            if (effects == null) { return; }
            Build();
            foreach (StatusEffect status in made) { if (!effects.Contains(status)) { effects.Add(status); } }
        }

        private static void Build()
        {
            if (built) { return; }
            built = true;
            // Hearthsong multiplies health regeneration by 1.5.
            Chant(Spells.Hearthsong, delegate (SE_Stats se) { se.m_healthRegenMultiplier = LongChant; });
            // Swiftness sets the speed modifier to 0.1 and lowers run stamina drain by 0.2.
            Chant(Spells.Swiftness, delegate (SE_Stats se)
            {
                se.m_speedModifier = Instant;
                se.m_runStaminaDrainModifier = -0.2f;
            });
            foreach (RobeSet set in RobeSets.All) { Bonus(set); }
            // The heal stamina effect has no name word, tooltip or icon and lasts 0.1 seconds.
            SE_Stats upkeep = Make(HealStaminaName, "", "", null, Instant);
            upkeep.m_staminaUpFront = HealStamina;
            made.Add(upkeep);
        }

        private static void Chant(Spell spell, Action<SE_Stats> stats)
        {
            SE_Stats wholeChant = Make(spell.Effect, spell.Token, "", spell.Icon, Spell.ChantSeconds);
            SE_Stats refreshed = Make(spell.Effect + LongSuffix, spell.Token, "", spell.Icon, 90f);
            stats(wholeChant);
            stats(refreshed);
            made.Add(wholeChant);
            made.Add(refreshed);
        }

        private static void Bonus(RobeSet set)
        {
            SE_Stats bonus = Make(set.BonusName, Translations.Lang.Token(set.SetWord), Translations.Lang.Token(set.SetWord + "_tip"), Spells.Mend.Icon, 0f);
            // A set without a Bonus action keeps the default stats. Join runs only after SetBonus
            // is assigned.
            if (set.Bonus != null) { set.Bonus(bonus); }
            set.SetBonus = bonus;
            made.Add(bonus);
            RobeItems.Join(set);
        }

        private static SE_Stats Make(string name, string word, string tooltip, string icon, float seconds)
        {
            SE_Stats se = ScriptableObject.CreateInstance<SE_Stats>();
            se.name = name;
            se.m_name = word;
            se.m_tooltip = tooltip;
            // No icon name means no sprite; otherwise the sprite is loaded from the spell bundle.
            se.m_icon = icon != null ? CasterBundles.Sprite(CasterBundles.Spells, icon) : null;
            se.m_ttl = seconds;
            return se;
        }
    }
}
