/*
 * Defines one robe tier as a RobeSet and builds the seven tiers as static instances. Each factory
 * fills in the tier's stats and then calls Piece three times, once each for the hood, robe and
 * trousers. Piece derives every prefab, bundle, asset and token name from Tier and Title and
 * copies the tier's stats into each piece. Static fields initialise in textual order, so the seven
 * sets exist before All lists them, and All exists before Pieces flattens it. Moving All or Pieces
 * above the set fields would fill them with nulls.
 */
namespace EliteEquipment.Casters;

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>One Eitr robe tier, the same pieces for both sexes.</summary>
public sealed class RobeSet
{
  public string Tier; // The bundle and item suffix, lowercase.
  public string Title; // The item and set bonus name, one word.
  public ItemDrop.ItemData.HelmetHairType Hair; // The hair the hood hides.
  /// <summary>
  /// Copied unchanged into every piece of the set.
  /// </summary>
  public float Armour;
  /// <summary>
  /// Given to the robe and trousers only, because Piece sets the hood's movement to 0.
  /// </summary>
  public float Movement;
  /// <summary>
  /// Copied into every piece by Piece.
  /// </summary>
  public float Eitr;
  public Action<SE_Stats> Bonus; // The set bonus effect.
  /// <summary>
  /// Assigned by each factory after the set is constructed, so Pieces holds nulls until all three
  /// calls have run.
  /// </summary>
  public GearPiece Head, Robe, Trousers;

  /// <summary>
  /// Stays null until assigned elsewhere, and RobeItems copies it into each piece's shared data as
  /// the set status effect.
  /// </summary>
  public StatusEffect SetBonus;

  /// <summary>
  /// Tier "swamp" gives "ee_seer_swamp_set".
  /// </summary>
  public string SetWord => "ee_seer_" + Tier + "_set";

  /// <summary>
  /// Title "BlackForest" gives "EE_SE_SeerBlackForestSet".
  /// </summary>
  public string BonusName => "EE_SE_Seer" + Title + "Set";

  /// <summary>
  /// Computed again on every read from BonusName.
  /// </summary>
  public int BonusHash => BonusName.GetStableHashCode();

  /// <summary>
  /// Title "Mountains" gives "SeerMountains".
  /// </summary>
  public string BootsKey => "Seer" + Title;

  /// <summary>
  /// Returns a new array on every read, in head, robe, trousers order, and its count of 3 becomes
  /// each item's set size.
  /// </summary>
  public IReadOnlyList<GearPiece> Pieces => new[] { Head, Robe, Trousers };

  /// <summary>A robe piece of this set, the hood without a movement penalty.</summary>
  public GearPiece Piece(string part, string game, string beside, params GearCost[] cost) => new()
  {
    Prefab = "EE_Seer_" + Title + "_" + Capital(part),
    Base = game,
    Bundle = "ee_seer_" + Tier,
    Asset = "ee_seer_" + Tier + "_" + part,
    Word = "ee_seer_" + Tier + "_" + part,
    Eitr = Eitr,
    Armour = Armour,
    Movement = part == "hood" ? 0f : Movement,
    Part = part,
    Set = this,
    RecipeBeside = beside,
    Cost = cost,
  };

  /// <summary>
  /// Returns a closure that adds one Resistant modifier per listed type each time it runs, so
  /// running it twice on the same effect adds the pairs twice.
  /// </summary>
  public static Action<SE_Stats> Resist(params HitData.DamageType[] types) => effect =>
  {
    foreach (HitData.DamageType type in types)
    {
      effect.m_mods.Add(new HitData.DamageModPair { m_type = type, m_modifier = HitData.DamageModifier.Resistant });
    }
  };

  /// <summary>
  /// Raises the Blood Magic skill by the given number of levels; a later call on the same effect
  /// overwrites the earlier skill and amount.
  /// </summary>
  public static void BloodMagic(SE_Stats effect, float levels)
  {
    effect.m_skillLevel = Skills.SkillType.BloodMagic;
    effect.m_skillLevelModifier = levels;
  }

  /// <summary>
  /// Uppercases only the first letter, so "trousers" becomes "Trousers"; an empty id throws.
  /// </summary>
  private static string Capital(string id) => char.ToUpperInvariant(id[0]) + id.Substring(1);
}

/// <summary>The seven robe sets, one per biome.</summary>
public static class RobeSets
{
  /// <summary>
  /// Shorthand that passes item, amount and perLevel straight to the GearCost constructor.
  /// </summary>
  private static GearCost C(string item, int amount, int perLevel) => new(item, amount, perLevel);

  /// <summary>
  /// The Meadows tier sets no Bonus, so its Bonus stays null.
  /// </summary>
  private static RobeSet Deerhide()
  {
    RobeSet set = new()
    {
      Tier = "meadows",
      Title = "Meadows",
      Hair = ItemDrop.ItemData.HelmetHairType.HiddenHood,
      Armour = 1f,
      Movement = 0f,
      Eitr = 5f,
    };
    set.Head = set.Piece("hood", "HelmetMage", "HelmetLeather", C("DeerHide", 2, 1), C("LeatherScraps", 2, 1), C("Dandelion", 2, 1));
    set.Robe = set.Piece("robe", "ArmorMageChest", "ArmorLeatherChest", C("DeerHide", 4, 2), C("LeatherScraps", 3, 1), C("Dandelion", 3, 1));
    // Every tier's trousers use the game's leather legs as their base.
    set.Trousers = set.Piece("trousers", "ArmorLeatherLegs", "ArmorLeatherLegs", C("DeerHide", 3, 1), C("LeatherScraps", 3, 1), C("Dandelion", 2, 1));
    return set;
  }

  private static RobeSet Mossweave()
  {
    RobeSet set = new()
    {
      Tier = "blackforest",
      Title = "BlackForest",
      Hair = ItemDrop.ItemData.HelmetHairType.HiddenHood,
      Armour = 4f,
      Movement = -0.02f,
      Eitr = 8f,
    };
    set.Head = set.Piece("hood", "HelmetMage", "HelmetTrollLeather", C("TrollHide", 2, 1), C("Thistle", 3, 1), C("GreydwarfEye", 2, 1));
    set.Robe = set.Piece("robe", "ArmorMageChest", "ArmorTrollLeatherChest", C("TrollHide", 4, 2), C("Thistle", 4, 2), C("GreydwarfEye", 3, 1));
    set.Trousers = set.Piece("trousers", "ArmorLeatherLegs", "ArmorTrollLeatherLegs", C("TrollHide", 3, 1), C("Thistle", 3, 1), C("GreydwarfEye", 2, 1));
    return set;
  }

  /// <summary>
  /// The Swamp set bonus gives poison resistance.
  /// </summary>
  private static RobeSet Rootweave()
  {
    RobeSet set = new()
    {
      Tier = "swamp",
      Title = "Swamp",
      Hair = ItemDrop.ItemData.HelmetHairType.HiddenHat,
      Armour = 7f,
      Movement = -0.02f,
      Eitr = 10f,
      Bonus = RobeSet.Resist(HitData.DamageType.Poison),
    };
    set.Head = set.Piece("hood", "HelmetMage", "HelmetRoot", C("Root", 2, 1), C("ElderBark", 4, 2), C("Bloodbag", 2, 1));
    set.Robe = set.Piece("robe", "ArmorMageChest", "ArmorRootChest", C("Root", 4, 2), C("ElderBark", 6, 3), C("Bloodbag", 3, 1));
    set.Trousers = set.Piece("trousers", "ArmorLeatherLegs", "ArmorRootLegs", C("Root", 3, 1), C("ElderBark", 5, 2), C("Bloodbag", 2, 1));
    return set;
  }

  /// <summary>
  /// The Mountains set bonus gives frost resistance.
  /// </summary>
  private static RobeSet Wolfwool()
  {
    RobeSet set = new()
    {
      Tier = "mountains",
      Title = "Mountains",
      Hair = ItemDrop.ItemData.HelmetHairType.HiddenScarf,
      Armour = 10f,
      Movement = -0.02f,
      Eitr = 12f,
      Bonus = RobeSet.Resist(HitData.DamageType.Frost),
    };
    set.Head = set.Piece("hood", "HelmetMage", "HelmetDrake", C("WolfPelt", 2, 1), C("Silver", 2, 1), C("WolfFang", 2, 1));
    set.Robe = set.Piece("robe", "ArmorMageChest", "ArmorWolfChest", C("WolfPelt", 5, 2), C("Silver", 4, 2), C("WolfFang", 3, 1));
    set.Trousers = set.Piece("trousers", "ArmorLeatherLegs", "ArmorWolfLegs", C("WolfPelt", 4, 2), C("Silver", 3, 1), C("WolfFang", 2, 1));
    return set;
  }

  /// <summary>
  /// The Plains tier, like Meadows, has no Bonus.
  /// </summary>
  private static RobeSet Sunweave()
  {
    RobeSet set = new()
    {
      Tier = "plains",
      Title = "Plains",
      Hair = ItemDrop.ItemData.HelmetHairType.HiddenHat,
      Armour = 13f,
      Movement = -0.02f,
      Eitr = 15f,
    };
    set.Head = set.Piece("hood", "HelmetMage", "HelmetPadded", C("LinenThread", 10, 5), C("LoxPelt", 1, 1), C("BlackMetal", 2, 1));
    set.Robe = set.Piece("robe", "ArmorMageChest", "ArmorPaddedCuirass", C("LinenThread", 20, 10), C("LoxPelt", 2, 1), C("BlackMetal", 4, 2));
    set.Trousers = set.Piece("trousers", "ArmorLeatherLegs", "ArmorPaddedGreaves", C("LinenThread", 15, 5), C("LoxPelt", 2, 1), C("BlackMetal", 3, 1));
    return set;
  }

  /// <summary>
  /// The Mistlands set bonus raises Blood Magic by 15.
  /// </summary>
  private static RobeSet Mistweave()
  {
    RobeSet set = new()
    {
      Tier = "mistlands",
      Title = "Mistlands",
      Hair = ItemDrop.ItemData.HelmetHairType.HiddenHood,
      Armour = 16f,
      Movement = -0.02f,
      Eitr = 15f,
      Bonus = effect => RobeSet.BloodMagic(effect, 15f),
    };
    set.Head = set.Piece("hood", "HelmetMage", "HelmetMage", C("LinenThread", 10, 5), C("MushroomJotunPuffs", 5, 2), C("Carapace", 6, 3));
    set.Robe = set.Piece("robe", "ArmorMageChest", "ArmorMageChest", C("LinenThread", 20, 10), C("MushroomJotunPuffs", 10, 5), C("Carapace", 10, 5));
    set.Trousers = set.Piece("trousers", "ArmorLeatherLegs", "ArmorMageLegs", C("LinenThread", 15, 5), C("MushroomJotunPuffs", 8, 3), C("Carapace", 8, 4));
    return set;
  }

  private static RobeSet Emberweave()
  {
    RobeSet set = new()
    {
      Tier = "ashlands",
      Title = "Ashlands",
      Hair = ItemDrop.ItemData.HelmetHairType.HiddenScarf,
      Armour = 19f,
      Movement = -0.02f,
      Eitr = 15f,
      Bonus = effect =>
      {
        // Resist builds its closure and runs it at once on the same effect; BloodMagic then adds
        // 20 levels.
        RobeSet.Resist(HitData.DamageType.Fire).Invoke(effect);
        RobeSet.BloodMagic(effect, 20f);
      },
    };
    set.Head = set.Piece("hood", "HelmetMage", "HelmetMage_Ashlands", C("AskHide", 4, 2), C("FlametalNew", 4, 2), C("CelestialFeather", 2, 1));
    set.Robe = set.Piece("robe", "ArmorMageChest", "ArmorMageChest_Ashlands", C("AskHide", 8, 4), C("FlametalNew", 6, 3), C("CelestialFeather", 3, 1));
    set.Trousers = set.Piece("trousers", "ArmorLeatherLegs", "ArmorMageLegs_Ashlands", C("AskHide", 6, 3), C("FlametalNew", 5, 2), C("CelestialFeather", 2, 1));
    return set;
  }

  /// <summary>
  /// These must stay above All, because All reads them when it initialises.
  /// </summary>
  public static readonly RobeSet Meadows = Deerhide();
  public static readonly RobeSet BlackForest = Mossweave();
  public static readonly RobeSet Swamp = Rootweave();
  public static readonly RobeSet Mountains = Wolfwool();
  public static readonly RobeSet Plains = Sunweave();
  public static readonly RobeSet Mistlands = Mistweave();
  public static readonly RobeSet Ashlands = Emberweave();

  /// <summary>
  /// Lists the tiers in biome order, Meadows first and Ashlands last.
  /// </summary>
  public static readonly IReadOnlyList<RobeSet> All = new[] { Meadows, BlackForest, Swamp, Mountains, Plains, Mistlands, Ashlands };
  /// <summary>
  /// Flattens to 21 pieces, head, robe and trousers for each tier in All's order.
  /// </summary>
  public static readonly IReadOnlyList<GearPiece> Pieces = All.SelectMany(set => set.Pieces).ToArray();
}
