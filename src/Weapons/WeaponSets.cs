/*
 * Defines every added weapon as a WeaponSet made by small factory helpers. Held fills the shared
 * fields: the Handed kind, a prefab name formed by putting "EE_" in place of the asset's first
 * three characters, the game weapon copied, the item and child part whose look is borrowed, the
 * weapon whose recipe it sits beside, the damage and the cost. Greatsword, Dual and Fist call Held
 * with a fixed game weapon, and Dual and Fist then overwrite the kind. Trail and Throw set extra
 * fields on the set they are given and return that same set, so they wrap a Held call inside the
 * list.
 */
using System.Collections.Generic;
using EliteEquipment.Core;
using UnityEngine;

namespace EliteEquipment.Weapons;

public static class WeaponSets
{
    /// <summary>
    /// A child part name in the game's sword prefabs, passed where a helper takes the look part.
    /// </summary>
    private const string Sword = "Viking_Sword (1)";

    // A damage line, every type not named left at zero
    private static HitData.DamageTypes Hit(
        float slash = 0, float pierce = 0, float blunt = 0, float chop = 0, float spirit = 0) =>
        new()
        {
            m_slash = slash, m_pierce = pierce, m_blunt = blunt, m_chop = chop, m_spirit = spirit
        };

    /// <summary>
    /// The per-level amount defaults to 0, so P("FineWood", 4) has no per-level amount.
    /// </summary>
    private static RecipePart P(string item, int amount, int perLevel = 0) => new(item, amount, perLevel);

    // A weapon built on a game weapon's kit, wearing another item's look and crafted
    // beside a third
    private static WeaponSet Held(string asset, string game, string look, string part,
        string beside, HitData.DamageTypes damage, params RecipePart[] cost) => new()
    {
        Kind = WeaponKind.Handed,
        Prefab = "EE_" + asset["ee_".Length..],
        Asset = asset,
        Base = game,
        Look = look,
        LookPart = part,
        Beside = beside,
        Damage = damage,
        Cost = cost
    };

    /// <summary>
    /// For tier "Black Metal", Key gives "blackmetal", so the asset is "ee_greatsword_blackmetal"
    /// and the prefab "EE_greatsword_blackmetal"; the set copies THSwordKrom, borrows the sword's
    /// look and sits beside that same sword.
    /// </summary>
    private static WeaponSet Greatsword(string tier, string sword, string part,
        HitData.DamageTypes damage, params RecipePart[] cost) =>
        Held("ee_greatsword_" + Key(tier), "THSwordKrom", sword, part, sword, damage, cost);

    /// <summary>
    /// Unlike Greatsword, look and beside are separate: the Silver pair borrows KnifeSilver's look
    /// and sits beside SwordSilver.
    /// </summary>
    private static WeaponSet Dual(string tier, string look, string part,
        string beside, HitData.DamageTypes damage, params RecipePart[] cost)
    {
        // Dual axes copy AxeBerzerkr; the kind is set after Held, which makes it one-handed
        var set = Held("ee_dualaxes_" + Key(tier), "AxeBerzerkr", look, part, beside, damage, cost);
        set.Kind = WeaponKind.Dual;
        return set;
    }

    /// <summary>
    /// Takes the whole asset name, so "ee_fist_flint" gives the prefab "EE_fist_flint", copied from
    /// FistFenrirClaw.
    /// </summary>
    private static WeaponSet Fist(string asset, string look, string part,
        string beside, HitData.DamageTypes damage, params RecipePart[] cost)
    {
        var set = Held(asset, "FistFenrirClaw", look, part, beside, damage, cost);
        // Set after Held, which always writes Handed.
        set.Kind = WeaponKind.Fist;
        return set;
    }

    // The ends of the swing trail along the blade
    private static WeaponSet Trail(WeaponSet set, Vector3 trailBase, Vector3 trailTip)
    {
        // The set is changed in place and returned.
        set.TrailBase = trailBase;
        set.TrailTip = trailTip;
        return set;
    }

    // The place and turn of a thrown weapon's model
    private static WeaponSet Throw(WeaponSet set, Vector3 position, Vector3 rotation)
    {
        // Of the sets in All, only the Black Metal spear goes through Throw, so it alone has
        // Thrown set here.
        set.Thrown = true;
        set.ThrownPosition = position;
        set.ThrownRotation = rotation;
        return set;
    }

    // The tier's name the file names are built of, with its spaces closed up
    private static string Key(string tier) =>
        tier.Replace(" ", "").ToLowerInvariant();

    /// <summary>
    /// Each Hit names only the damage types a weapon deals, so the Silver greatsword deals 98 slash
    /// and 30 spirit and nothing else. The three sets wrapped in Trail place the trail's two ends a
    /// short way apart along z, such as 0.50 to 0.78 for the Silver axe.
    /// </summary>
    public static readonly IReadOnlyList<WeaponSet> All =
    [
        // Greatswords

        Greatsword("Bronze", "SwordBronze", Sword, Hit(slash: 46),
            P("Wood", 4, 2), P("Bronze", 12, 6), P("LeatherScraps", 3, 2)),

        Greatsword("Iron", "SwordIron", Sword, Hit(slash: 72),
            P("Wood", 4, 2), P("Iron", 30, 15), P("LeatherScraps", 4, 2)),

        Greatsword("Silver", "SwordSilver", Sword, Hit(slash: 98, spirit: 30),
            P("Wood", 4, 2), P("Silver", 60, 30), P("Iron", 8, 4), P("LeatherScraps", 4, 2)),

        Greatsword("Black Metal", "SwordBlackmetal", "default", Hit(slash: 124),
            P("FineWood", 4), P("BlackMetal", 30, 15), P("LinenThread", 8, 5)),

        // Dual axes

        Dual("Bronze", "AxeBronze", "Viking_Axe", "AxeBronze", Hit(slash: 48, chop: 42),
            P("Wood", 8), P("Bronze", 12, 6), P("LeatherScraps", 4, 2)),

        Dual("Iron", "AxeIron", "Viking_Axe", "AxeIron", Hit(slash: 67, chop: 50),
            P("Wood", 8), P("Iron", 30, 15), P("LeatherScraps", 4, 2)),

        Dual("Silver", "KnifeSilver", "default", "SwordSilver", Hit(slash: 85, chop: 57, spirit: 15),
            P("Wood", 6), P("Silver", 40, 20), P("LeatherScraps", 4, 2)),

        Dual("Black Metal", "AxeBlackMetal", "Model", "AxeBlackMetal", Hit(slash: 103, chop: 65),
            P("FineWood", 8), P("BlackMetal", 30, 15), P("LinenThread", 6, 4)),

        Dual("Carapace", "SpearCarapace", "carapacespear", "SpearCarapace", Hit(slash: 122, chop: 72),
            P("YggdrasilWood", 8), P("Carapace", 16, 8), P("Mandible", 2, 1)),

        Dual("Bloodgold", "AxeGold", "Model", "AxeGold", Hit(slash: 158, chop: 88),
            P("Gold", 30, 15), P("Frostwood", 15, 5), P("MoldAxe", 1)),

        // Fists

        Fist("ee_fist_flint", "KnifeFlint", "knife", "AxeFlint",
            Hit(blunt: 14),
            P("Wood", 4, 2), P("Flint", 6, 3), P("LeatherScraps", 4, 2)),

        Fist("ee_fist_iron", "SwordIron", Sword, "SwordIron",
            Hit(slash: 42),
            P("Wood", 2), P("Iron", 20, 10), P("LeatherScraps", 6, 3)),

        Fist("ee_fist_flametal", "ShieldFlametal", "default", "THSwordSlayer",
            Hit(slash: 100),
            P("FlametalNew", 20, 10), P("AskHide", 4, 2), P("MorgenSinew", 2, 1)),

        // Daggers

        Held("ee_knife_iron", "KnifeSilver", "SwordIron", Sword,
            "SwordIron", Hit(slash: 18, pierce: 18),
            P("Wood", 2, 1), P("Iron", 10, 5), P("LeatherScraps", 2, 1)),

        Held("ee_knife_flametal", "KnifeBlackMetal", "THSwordSlayer", "default",
            "SpearSplitner", Hit(slash: 60, pierce: 60),
            P("Blackwood", 4), P("FlametalNew", 10, 5), P("AskHide", 2, 1)),

        // Atgeirs

        Held("ee_atgeir_silver", "AtgeirBlackmetal", "SwordSilver", Sword,
            "SwordSilver", Hit(pierce: 85, spirit: 15),
            P("Wood", 10), P("Silver", 30, 15), P("Iron", 4, 2), P("LeatherScraps", 3, 1)),

        Held("ee_atgeir_flametal", "AtgeirBlackmetal", "SpearSplitner", "default",
            "SpearSplitner", Hit(pierce: 150),
            P("Blackwood", 10), P("FlametalNew", 30, 15), P("AskHide", 4, 2)),

        // Axes
        Trail(Held("ee_axe_silver", "AxeBlackMetal", "ShieldSilver", "model", "SwordSilver",
            Hit(slash: 80, chop: 55, spirit: 15),
            P("Wood", 4), P("Silver", 20, 10), P("Iron", 2, 1), P("LeatherScraps", 2, 1)),
            new Vector3(0.24f, 0f, 0.50f), new Vector3(0.25f, 0f, 0.78f)),

        Trail(Held("ee_axe_flametal", "AxeBlackMetal", "ShieldFlametal", "default", "SpearSplitner",
            Hit(slash: 140, chop: 80),
            P("Blackwood", 4), P("FlametalNew", 20, 10), P("AskHide", 2, 1)),
            new Vector3(0.26f, 0f, 0.48f), new Vector3(0.27f, 0f, 0.80f)),

        Trail(Held("ee_battleaxe_flametal", "BattleaxeBlackmetal", "AxeBerzerkr", "default",
            "THSwordSlayer", Hit(slash: 160, chop: 60),
            P("Blackwood", 10), P("FlametalNew", 30, 15), P("AskHide", 5, 3)),
            new Vector3(0.20f, 0f, 1.00f), new Vector3(0.43f, 0f, 1.40f)),

        // Bow and spear

        Held("ee_bow_blackmetal", "BowDraugrFang", "AtgeirBlackmetal", "default",
            "SwordBlackmetal", Hit(pierce: 60),
            P("FineWood", 10, 5), P("BlackMetal", 15, 8), P("LinenThread", 10, 5)),

        Throw(Held("ee_spear_blackmetal", "SpearWolfFang", "AtgeirBlackmetal", "default",
            "SwordBlackmetal", Hit(pierce: 95),
            P("FineWood", 10, 5), P("BlackMetal", 10, 5), P("LinenThread", 4, 2)),
            new Vector3(0, 0, -0.854f), new Vector3(0, 180, 0))
    ];
}
