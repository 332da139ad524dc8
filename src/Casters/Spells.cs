/*
 * Defines the fixed set of spells and looks them up by key or by scroll prefab name. Both lookups
 * walk All in order and return the first match, or null.
 */
using System.Collections.Generic;

namespace EliteEquipment.Casters;

/// <summary>The three spells.</summary>
public static class Spells
{
    public const string MendKey = "mend";

    public static Spell Find(string key)
    {
        foreach (var spell in All)
        {
            if (spell.Key == key)
            {
                return spell;
            }
        }

        return null;
    }

    public static Spell ByItem(string prefab)
    {
        foreach (var spell in All)
        {
            // Mend has no Item. Without the null check, a null prefab name would match Mend.
            // Because of it, Mend is never returned, so it cannot come from a scroll.
            if (spell.Item != null && spell.Item == prefab)
            {
                return spell;
            }
        }

        return null;
    }

    public static readonly Spell Mend = new()
    {
        Key = MendKey,
        Icon = "ee_spellicon_mend",
        Eitr = 8f,
        Kind = SpellKind.Heal,
    };

    public static readonly Spell Hearthsong = new()
    {
        Key = "hearthsong",
        Icon = "ee_spellicon_hearthsong",
        Eitr = 15f,
        Kind = SpellKind.Chant,
        Effect = "EE_SE_Hearthsong",
        Item = "EE_Spell_Hearthsong",
        ItemIcon = "ee_spell_hearthsong_icon",
    };

    public static readonly Spell Swiftness = new()
    {
        Key = "swiftness",
        Icon = "ee_spellicon_swiftness",
        Eitr = 15f,
        Kind = SpellKind.Chant,
        Effect = "EE_SE_Swiftness",
        Item = "EE_Spell_Swiftness",
        ItemIcon = "ee_spell_swiftness_icon",
        HueShift = 0.2f,
        Saturation = 0.75f,
    };

    /// <summary>
    /// C# runs static field initializers in the order they are written. All therefore has to come
    /// after the three spells, or it would hold nulls.
    /// </summary>
    public static readonly IReadOnlyList<Spell> All = new[] { Mend, Hearthsong, Swiftness };
}
