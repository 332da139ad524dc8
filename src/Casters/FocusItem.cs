/*
 * Builds the focus off-hand item by copying a game shield prefab. It swaps the visual for the
 * bundle model, worn with the OnHand rotation. It then gives the item the focus name and look, and
 * writes its own block, eitr regen, weight and durability stats over the copied shield values.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EliteEquipment.Casters
{
  public static class FocusItem
  {
    public static GameObject Build(GameObject shield)
    {
      GearPiece focus = CasterGear.Focus;
      GameObject gameObject = BundlePrefabs.PrefabBench.Copy(shield, focus.Prefab);
      HeldModel.Wear(gameObject, shield, CasterBundles.Prefab(focus.Bundle, focus.Asset), HeldModel.OnHand);
      ItemDrop.ItemData.SharedData shared = gameObject.GetComponent<ItemDrop>().m_itemData.m_shared;
      CasterItemLook.Describe(shared, focus);
      Stats(shared);
      return gameObject;
    }

    private static void Stats(ItemDrop.ItemData.SharedData shared)
    {
      shared.m_blockPower = 2f;
      shared.m_blockPowerPerLevel = 1f;
      shared.m_deflectionForce = 5f;
      shared.m_timedBlockBonus = 1.5f;
      shared.m_eitrRegenModifier = CasterGear.FocusEitrRegen;
      // The copied shield stats are overwritten, so zero here clears any movement penalty from the
      // shield.
      shared.m_movementModifier = 0.0f;
      shared.m_weight = 0.5f;
      shared.m_maxDurability = 100f;
      shared.m_durabilityPerLevel = 50f;
      // A fresh empty list drops every resistance the shield copy carried.
      shared.m_damageModifiers = new List<HitData.DamageModPair>();
    }
  }
}
