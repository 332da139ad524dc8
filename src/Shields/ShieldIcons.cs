/*
 * Keeps one GameIcons instance over a fixed list of game shield prefab names and passes calls
 * straight through to it: Prepare hands it the prefab list and the shield bundle, and Apply
 * switches it on or off.
 */
using System.Collections.Generic;
using EliteEquipment.Core;
using UnityEngine;

namespace EliteEquipment.Shields;

// The game's shields whose icons are redrawn
public static class ShieldIcons
{
    private static readonly GameIcons icons = new(
        "ShieldBronzeBuckler", "ShieldIronBuckler", "ShieldCarapaceBuckler", "ShieldGoldBuckler",
        "ShieldWood", "ShieldBanded", "ShieldRoots", "ShieldSerpentscale",
        "ShieldSilver", "ShieldBlackmetal", "ShieldCarapace", "ShieldFlametal", "ShieldGold",
        "ShieldWoodTower", "ShieldBoneTower", "ShieldIronTower", "ShieldBlackmetalTower",
        "ShieldFlametalTower", "ShieldGoldTower");

    public static void Prepare(List<GameObject>? prefabs, AssetBundle bundle) =>
        icons.Prepare(prefabs, bundle);

    public static void Apply(bool on) => icons.Apply(on);
}
