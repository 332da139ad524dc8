/*
 * Keeps one shared icon set for a fixed list of the game's weapon prefabs, from swords through
 * fists, and forwards both calls to it. Prepare hands over the prefab list and the loaded asset
 * bundle, and Apply switches the icons by a flag. WeaponItems.Build calls Prepare once, after its
 * probe weapon is found in the list.
 */
using System.Collections.Generic;
using BundlePrefabs;
using EliteEquipment.Core;
using UnityEngine;

namespace EliteEquipment.Weapons;

/// <summary>The game's weapons whose icons are prepared and switched with the module.</summary>
public static class WeaponIcons
{
    /// <summary>
    /// Created once with the class and shared by both methods, so what Prepare sets up is what
    /// Apply later switches.
    /// </summary>
    private static readonly GameIcons icons = new(
        // Swords
        "SwordBronze", "SwordIron", "SwordSilver", "SwordBlackmetal", "SwordMistwalker",
        "SwordNiedhogg", "SwordDyrnwyn", "SwordGold", "SwordWood",
        // Bows
        "Bow", "BowFineWood", "BowHuntsman", "BowDraugrFang", "BowSpineSnap", "BowAshlands",
        "BowAshlandsRoot", "BowAshlandsStorm", "BowGold",
        // Clubs
        "Club", "MaceBronze", "MaceIron", "MaceSilver", "MaceNeedle", "MaceEldner", "MaceGold",
        // Knives
        "KnifeFlint", "KnifeCopper", "KnifeButcher", "KnifeChitin", "KnifeSilver", "KnifeBlackMetal",
        "KnifeSkollAndHati", "KnifeGold",
        // Two-handed
        "THSwordKrom", "THSwordSlayer", "THSwordGold",
        // Spears
        "SpearFlint", "SpearBronze", "SpearElderbark", "SpearWolfFang", "SpearCarapace", "SpearSplitner", "SpearGold",
        // Atgeirs
        "AtgeirBronze", "AtgeirIron", "AtgeirBlackmetal", "AtgeirHimminAfl", "AtgeirGold",
        // Axes and pairs
        "AxeStone", "AxeFlint", "AxeBronze", "AxeIron", "AxeBlackMetal", "AxeJotunBane", "AxeGold",
        "Battleaxe", "BattleaxeCrystal", "BattleaxeBlackmetal", "BattleaxeSkullSplittur", "BattleaxeGold",
        "AxeEarly", "AxeBerzerkr",
        // Fists
        "FistBjornClaw", "FistFenrirClaw", "FistBjornUndeadClaw", "FistGold");

    public static void Prepare(List<GameObject> prefabs, AssetBundle bundle) => icons.Prepare(prefabs, bundle);
    public static void Apply(bool on) => icons.Apply(on);
}
