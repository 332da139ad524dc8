/*
 * Puts the Swiftness spell item on Eikthyr's drop table or takes it off, following
 * CastersSettings.On. Refresh first removes every entry for that item, so calling it again never
 * stacks duplicates. When the setting is on, it then adds one drop of one item per player, with
 * full chance and no scaling by level. If the boss or item prefab is missing, it logs a warning
 * and changes nothing.
 */
using UnityEngine;

namespace EliteEquipment.Casters
{
  public static class EikthyrDrop
  {
    private const string Boss = "Eikthyr";

    public static void Refresh(ZNetScene scene)
    {
      if (scene == null)
        return;
      GameObject item = scene.GetPrefab(Spells.Swiftness.Item);
      CharacterDrop characterDrop = scene.GetPrefab(Boss)?.GetComponent<CharacterDrop>();
      if (item == null || characterDrop == null)
      {
        Plugin.Log.LogWarning("EliteEquipment: Eikthyr drops no " + Spells.Swiftness.Item + " (boss or item missing)");
      }
      else
      {
        characterDrop.m_drops.RemoveAll(d => d.m_prefab == item);
        if (!CastersSettings.On)
          return;
        characterDrop.m_drops.Add(new CharacterDrop.Drop()
        {
          m_prefab = item,
          m_amountMin = 1,
          m_amountMax = 1,
          m_chance = 1f,
          m_onePerPlayer = true,
          m_levelMultiplier = false,
          m_dontScale = true
        });
      }
    }
  }
}
