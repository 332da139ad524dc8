/*
 * Harmony postfix on VisEquipment.AttachArmor that runs after the game attaches armour objects.
 * When the attached item is a robe set's chest piece, it switches each attached object's male and
 * female body meshes so only the one matching the wearer stays active.
 */
namespace EliteEquipment.Casters;

using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

/// <summary>Shows the robe body that matches the wearer's model, male or female.</summary>
[HarmonyPatch(typeof(VisEquipment), "AttachArmor")]
public static class RobeBody
{
  private const string Male = "robe_male";
  private const string Female = "robe_female";

  [HarmonyPostfix]
  private static void Postfix(VisEquipment __instance, int itemHash, List<GameObject> __result)
  {
    // A null result, or any item that is not a set's robe, leaves the attached objects as the game
    // made them.
    if (__result == null || !IsRobe(itemHash)) return;

    // Armour stands always show the male body.
    bool female = !__instance.m_isArmorStand && __instance.m_modelIndex == 1;

    foreach (GameObject instance in __result)
    {
      if (instance == null) continue;
      Show(instance.transform, Male, !female);
      Show(instance.transform, Female, female);
    }
  }

  private static bool IsRobe(int itemHash)
  {
    foreach (RobeSet set in RobeSets.All)
    {
      GameObject item = set.Robe.Item;
      // Only each set's chest robe is checked, by comparing the stable hash of its prefab name, so
      // hoods and trousers never pass.
      if (item != null && itemHash == item.name.GetStableHashCode()) return true;
    }
    return false;
  }

  private static void Show(Transform worn, string mesh, bool on)
  {
    Transform body = BundlePrefabs.GameMaterials.Find(worn, mesh);
    // A mesh missing from the model is skipped, and SetActive is called only when the state must
    // change.
    if (body != null && body.gameObject.activeSelf != on) body.gameObject.SetActive(on);
  }
}
