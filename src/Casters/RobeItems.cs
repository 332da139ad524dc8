namespace EliteEquipment.Casters;

using UnityEngine;

/// <summary>Builds the Eitr robe pieces as worn items that draw on the game mage look.</summary>
public static class RobeItems
{
  public static GameObject Build(GearPiece piece, GameObject game, GameObject helmet)
  {
    // The game item is copied first so every field not set below keeps the game value.
    GameObject item = BundlePrefabs.PrefabBench.Copy(game, piece.Prefab);

    // The look goes on before the stats, because Wear may swap the armour material on the same
    // shared data.
    RobeLook.Wear(piece, item, game, helmet, CasterBundles.Prefab(piece.Bundle, piece.Asset));

    ItemDrop.ItemData.SharedData shared = item.GetComponent<ItemDrop>().m_itemData.m_shared;
    CasterItemLook.Describe(shared, piece);
    Stats(shared, piece);
    return item;
  }

  /// <summary>Points every piece of a set at the set bonus once the effects exist.</summary>
  public static void Join(RobeSet set)
  {
    foreach (GearPiece piece in set.Pieces)
    {
      // Set bonuses are made after the items, so this second pass points each piece at the
      // finished effect; pieces left null are skipped.
      if (piece.Item != null) piece.Item.GetComponent<ItemDrop>().m_itemData.m_shared.m_setStatusEffect = set.SetBonus;
    }
  }

  /// <summary>Fixed armour, weight and movement, no Eitr regen and no equip effect.</summary>
  private static void Stats(ItemDrop.ItemData.SharedData shared, GearPiece piece)
  {
    shared.m_armor = piece.Armour;
    // Upgrades add 2 armour per level, so a Meadows piece at level 3 reads 1 + 2 × 2 = 5.
    shared.m_armorPerLevel = CasterGear.ArmourPerLevel;
    shared.m_weight = 1f;
    shared.m_movementModifier = piece.Movement;
    shared.m_eitrRegenModifier = 0f;
    // A fresh empty list drops any resistances copied from the game item, so bonuses come only
    // from the set.
    shared.m_damageModifiers = new System.Collections.Generic.List<HitData.DamageModPair>();
    shared.m_equipStatusEffect = null;

    shared.m_setName = "ee_seer_" + piece.Set.Tier;
    // Always 3 here, so the bonus needs hood, robe and trousers together.
    shared.m_setSize = piece.Set.Pieces.Count;
    shared.m_setStatusEffect = piece.Set.SetBonus;
  }
}
