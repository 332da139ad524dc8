/*
 * Holds the casters' equipment table: two wands, one focus and the robe pieces from RobeSets. Each
 * is a GearPiece with its item prefab, base item, art, translation word, stats and crafting cost.
 * All joins them once at type load for lookups such as ByPrefab.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace EliteEquipment.Casters
{
    public sealed class GearPiece
    {
        public string Prefab;                 // "EE_Wand_Meadows", "EE_Focus_Meadows"
        public string Base;
        public string Bundle;
        public string Asset;
        public string Word;
        public float Eitr;                    // added while worn

        /// <summary>
        /// The wand and focus entries here leave Armour, Movement, Part and Set unset; the wands
        /// use Eitr, HealPower and Bolt.
        /// </summary>
        public float Armour;
        public float HealPower;
        public float Bolt;
        public float Movement;
        public string Part;
        public RobeSet Set;

        public string RecipeBeside;
        public GearCost[] Cost;

        public GameObject Item;

        public string Token => Translations.Lang.Token(Word);
        public string DescriptionToken => Translations.Lang.Token(Word + "_desc");
    }

    /// <summary>
    /// One recipe ingredient; the meadows wand's Wood line, for example, is 5 at base with 2 more
    /// per level.
    /// </summary>
    public sealed class GearCost
    {
        public string Item;        // item prefab name
        public int Amount;         // base amount
        public int PerLevel;       // added per level

        public GearCost(string item, int amount, int perLevel)
        {
            Item = item;
            Amount = amount;
            PerLevel = perLevel;
        }
    }

    public static class CasterGear
    {
        public const float HealPowerPerQuality = 1.5f;

        public const float FocusHealPower = 3f;
        public const float FocusEitrRegen = 0.1f;
        public const float ArmourPerLevel = 2f;

        public static readonly GearPiece Wand = new GearPiece
        {
            Prefab = "EE_Wand_Meadows", Base = "Club",
            Bundle = "ee_wand_meadows",
            Asset = "ee_wand_meadows", Word = "ee_wand_meadows",
            Eitr = 10f, HealPower = 15f, Bolt = 6f,
            RecipeBeside = "AxeFlint",
            Cost = new[]
            {
                new GearCost("Wood", 5, 2), new GearCost("Resin", 3, 1),
                new GearCost("Feathers", 2, 1), new GearCost("Dandelion", 3, 1)
            }
        };

        public static readonly GearPiece Greywood = new GearPiece
        {
            Prefab = "EE_Wand_BlackForest", Base = "Club",
            Bundle = "ee_wand_blackforest",
            Asset = "ee_wand_blackforest", Word = "ee_wand_blackforest",
            Eitr = 15f, HealPower = 25f, Bolt = 7f,
            RecipeBeside = "MaceBronze",
            Cost = new[]
            {
                new GearCost("FineWood", 4, 2), new GearCost("Bronze", 2, 1),
                new GearCost("GreydwarfEye", 6, 3)
            }
        };

        /// <summary>
        /// CasterGearWorn recognises wands only through this list, so a wand missing from it never
        /// counts as held.
        /// </summary>
        public static readonly IReadOnlyList<GearPiece> Wands = new[] { Wand, Greywood };

        /// <summary>
        /// The focus sets no Eitr, HealPower or Bolt, so they stay zero.
        /// </summary>
        public static readonly GearPiece Focus = new GearPiece
        {
            Prefab = "EE_Focus_Meadows", Base = "ShieldWood",
            Bundle = "ee_focus_meadows",
            Asset = "ee_focus_meadows", Word = "ee_focus_meadows",
            RecipeBeside = "ShieldWood",
            Cost = new[]
            {
                new GearCost("Feathers", 4, 2), new GearCost("LeatherScraps", 3, 1),
                new GearCost("Flint", 2, 1)
            }
        };

        public static readonly IReadOnlyList<GearPiece> Robes = RobeSets.Pieces;

        /// <summary>
        /// Ordered as wands, then focus, then robes, and built once, reading RobeSets.Pieces during
        /// initialisation.
        /// </summary>
        public static readonly IReadOnlyList<GearPiece> All =
            new[] { Wand, Greywood, Focus }.Concat(Robes).ToArray();

        /// <summary>
        /// A linear search: the first piece with that prefab name wins, and null is returned when
        /// none matches.
        /// </summary>
        public static GearPiece ByPrefab(string prefab)
        {
            foreach (GearPiece piece in All) if (piece.Prefab == prefab) return piece;
            return null;
        }
    }
}
