namespace EliteEquipment.Casters;

/// <summary>
/// What a wand attack costs in Eitr: a small fixed cost for a bolt, and the spell's own cost for a
/// cast, both lowered by skill.
/// </summary>
[HarmonyLib.HarmonyPatch(typeof(Attack), nameof(Attack.GetAttackEitr), typeof(Character), typeof(ItemDrop.ItemData))]
public static class SpellCost
{
    /// <summary>
    /// For example, at skill factor 1 a bolt costs 4 × (1 - 0.33) = 2.68 Eitr.
    /// </summary>
    private const float BoltEitr = 4f;

    /// <summary>The Meadows robe set's saving on Mend.</summary>
    private const float SetSaving = 0.25f;

    /// <summary>The saving at full skill.</summary>
    private const float SkillSaving = 0.33f;

    /// <summary>
    /// Only the local player pays for a wand attack; anyone else is charged nothing.
    /// </summary>
    [HarmonyLib.HarmonyPostfix]
    private static void Postfix(Attack __instance, Character character, ItemDrop.ItemData weapon, ref float __result)
    {
        if (!CasterGearWorn.IsWand(weapon))
        {
            return;
        }

        // A wand in anyone else's hands costs nothing here, since only the local player's Eitr is
        // used.
        if (character == null || character != Player.m_localPlayer)
        {
            __result = 0f;
            return;
        }

        // AttackType.None marks a cast; any other type is a bolt.
        if (__instance.m_attackType != Attack.AttackType.None)
        {
            // The bolt, free once the windup has already paid for it.
            __result = WindUp.Prepaid ? 0f : BoltEitr * (1f - SkillSaving * character.GetSkillFactor(Skills.SkillType.ElementalMagic));

            return;
        }

        // Falls back to the slotted spell when the cost is asked for before StartAttack has set
        // Casting.
        var spell = SpellCast.Casting ?? Loadout.In(Player.m_localPlayer, weapon, CasterControls.Slot);

        __result = spell != null ? Of(character, spell) : 0f;
    }

    /// <summary>
    /// Example: Mend with the Meadows set at skill factor 0.5 costs 8 × 0.75 × (1 - 0.165) = 5.01.
    /// </summary>
    public static float Of(Character caster, Spell spell)
    {
        var cost = spell.Eitr;

        if (spell == Spells.Mend && caster.GetSEMan().HaveStatusEffect(RobeSets.Meadows.BonusHash))
        {
            cost *= 1f - SetSaving;
        }

        return cost * (1f - SkillSaving * caster.GetSkillFactor(Skills.SkillType.BloodMagic));
    }
}
