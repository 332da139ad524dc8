/*
 * Defines the seven shields in the order ShieldItems builds and registers them and ShieldRecipes
 * installs their recipes. Each set names a kind, the prefab to create, its bundle asset, the game
 * shield copied (Base), the one whose recipe it sits beside (Shield) and, for some, a game shield
 * whose material it wears (Look). Block, deflection, weight and durability here replace the copied
 * shield's values, with block and durability per level fixed in ShieldItem and deflection per
 * level set here. The sets are shared objects: ShieldItems writes each built prefab into its Item.
 */
using System.Collections.Generic;

namespace EliteEquipment.Shields;

public static class ShieldSets
{
    /// <summary>
    /// The iron buckler copied for the metal bucklers; it is also the prefab whose presence
    /// ShieldItems waits for before building.
    /// </summary>
    private const string MetalBase = "ShieldIronBuckler";

    /// <summary>
    /// Each Cost entry is a RecipePart of item name, amount and per-level amount, the order
    /// WeaponSets' P passes them in.
    /// </summary>
    public static readonly IReadOnlyList<ShieldSet> All =
    [
        // Bucklers
        new()
        {
            // With no Look, this buckler wears a material composed from ShieldWood's own and the
            // bundle model's, at Gloss 0.1 and no metal gloss; Base and Shield name the same game
            // shield, so it is copied from ShieldWood and crafted beside its recipe. Its cost is 8
            // Wood, 4 Leather Scraps and 2 Resin, with 4, 2 and 1 per level.
            Kind     = ShieldKind.Buckler,
            Prefab   = "EE_BucklerWood",
            Asset = "ee_buckler_wood",
            Base     = "ShieldWood",
            Shield   = "ShieldWood",
            Block    = 4,
            Deflection         = 20,
            DeflectionPerLevel = 0,
            Weight             = 3,
            Durability  = 200,
            Gloss              = 0.1f,
            MetalGloss         = 0,
            Cost     = [new("Wood", 8, 4), new("LeatherScraps", 4, 2), new("Resin", 2, 1)]
        },

        // Round shields
        new()
        {
            Kind     = ShieldKind.Round,
            Prefab   = "EE_ShieldBronze",
            Asset = "ee_shield_bronze",
            Base     = "ShieldBanded",
            Shield   = "ShieldBronzeBuckler",
            Block    = 30,
            Deflection         = 30,
            DeflectionPerLevel = 5,
            Weight             = 5,
            Durability  = 200,
            Gloss              = 0.2f,
            MetalGloss         = 0.62f,
            Cost     = [new("Wood", 10, 5), new("Bronze", 8, 4)]
        },
        // Silver and Black Metal wear the look of the game shield they are crafted beside
        new()
        {
            Kind = ShieldKind.Buckler,
            Prefab   = "EE_BucklerSilver",
            Asset    = "ee_buckler_silver",
            Base     = MetalBase,
            Shield   = "ShieldSilver",
            Look     = "ShieldSilver",
            Block    = 45,
            Deflection         = 30,
            DeflectionPerLevel = 5,
            Weight             = 4,
            Durability = 200,
            Gloss              = 0.29f,
            MetalGloss         = 0.65f,
            Cost     = [new("Silver", 10, 5), new("FineWood", 4, 1)]
        },
        new()
        {
            Kind = ShieldKind.Tower,
            Prefab   = "EE_TowerSilver",
            Asset    = "ee_tower_silver",
            Base     = "ShieldIronTower",
            Shield   = "ShieldSilver",
            Look     = "ShieldSilver",
            Block    = 78,
            Deflection         = 125,
            DeflectionPerLevel = 5,
            Weight             = 5,
            Durability = 200,
            Gloss              = 0.29f,
            MetalGloss         = 0.65f,
            Cost     = [new("FineWood", 15, 10), new("Silver", 10, 5)]
        },
        new()
        {
            Kind     = ShieldKind.Buckler,
            Prefab   = "EE_BucklerBlackmetal",
            Asset = "ee_buckler_blackmetal",
            Base     = MetalBase,
            Shield   = "ShieldBlackmetal",
            Look     = "ShieldBlackmetal",
            Block    = 61,
            Deflection         = 40,
            DeflectionPerLevel = 5,
            Weight             = 4,
            Durability  = 200,
            Gloss              = 0.19f,
            MetalGloss         = 0.65f,
            Cost     = [new("BlackMetal", 10, 5), new("FineWood", 4, 1), new("Chain", 2, 1)]
        },
        // The Carapace Tower wears the game Carapace Shield's look
        new()
        {
            Kind = ShieldKind.Tower,
            Prefab   = "EE_TowerCarapace",
            Asset    = "ee_tower_carapace",
            Base     = "ShieldBlackmetalTower",
            Shield   = "ShieldCarapace",
            Look     = "ShieldCarapace",
            Block    = 122,
            Deflection         = 150,
            DeflectionPerLevel = 5,
            Weight             = 5,
            Durability  = 250,
            Gloss              = 0.5f,
            MetalGloss         = 0,
            Cost     = [new("Carapace", 25, 12), new("ScaleHide", 5, 3), new("Eitr", 10, 3)]
        },
        new()
        {
            Kind = ShieldKind.Buckler,
            Prefab   = "EE_BucklerFlametal",
            Asset = "ee_buckler_flametal",
            Base     = MetalBase,
            Shield   = "ShieldFlametal",
            Block    = 83,
            Deflection         = 40,
            DeflectionPerLevel = 5,
            Weight             = 4,
            Durability = 300,
            Gloss              = 0.26f,
            MetalGloss         = 0.77f,
            Cost = [new("FlametalNew", 10, 5), new("Blackwood", 4, 1), new("AskHide", 2, 1)]
        },
    ];
}
