namespace EliteEquipment.Casters;

using System.Linq;
using UnityEngine;

/// <summary>Replaces a robe item's look with the bundle model, dressed in the game skin material.</summary>
public static class RobeLook
{
  private const float Gloss = 0.1f;
  private const string Worn = "attach_skin";

  public static void Wear(GearPiece piece, GameObject item, GameObject game, GameObject helmet, GameObject model)
  {
    // Without a bundle model the copied game look stays whole, so the item still works.
    if (model == null)
    {
      Plugin.Log.LogWarning($"EliteEquipment: {item.name} keeps the {game.name} look (no workshop robes)");
      return;
    }

    // The skin material of the game helmet, or else of the game item.
    Material worn = BundlePrefabs.GameMaterials.Borrow(helmet, Worn, false)
      ?? BundlePrefabs.GameMaterials.Borrow(game, Worn, false);

    // Copied children and components go before the new parts are added, or the old mesh would draw
    // under the robe.
    Strip(item);
    foreach (Transform skin in model.transform)
    {
      GameObject part = Object.Instantiate(skin.gameObject, item.transform, false);
      // Keeps the bundle name without the "(Clone)" suffix, since later lookups find parts like
      // "model" by name.
      part.name = skin.name;
    }

    ItemDrop.ItemData.SharedData shared = item.GetComponent<ItemDrop>().m_itemData.m_shared;
    // Keeps the copied material when the piece has no chest or legs texture.
    shared.m_armorMaterial = Armour(piece, shared.m_armorMaterial) ?? shared.m_armorMaterial;

    Dress(item.transform, worn);
    Collide(item);
    // Only the hood changes hair; robe and trousers leave the copied values.
    if (piece.Part == "hood") Head(shared, piece.Set);
  }

  /// <summary>Removes the copied children, colliders and renderers.</summary>
  private static void Strip(GameObject item)
  {
    // Walks backwards because DestroyImmediate removes the child at once and would shift later
    // indexes.
    for (int i = item.transform.childCount - 1; i >= 0; i--)
    {
      Object.DestroyImmediate(item.transform.GetChild(i).gameObject);
    }
    foreach (Collider collider in item.GetComponents<Collider>()) Object.DestroyImmediate(collider);
    foreach (Renderer renderer in item.GetComponents<Renderer>()) Object.DestroyImmediate(renderer);
  }

  /// <summary>The creator material for the armour slot the robe part covers, the game material as the fallback.</summary>
  private static Material Armour(GearPiece piece, Material game)
  {
    // Only robe and trousers map to an armour slot; the hood gets no creator material.
    string slot = piece.Part == "robe" ? "Chest" : piece.Part == "trousers" ? "Legs" : null;
    if (slot == null || game == null) return null;

    string stem = piece.Asset + "_" + slot.ToLowerInvariant();
    Texture2D tex = CasterBundles.Texture(piece.Bundle, stem);
    if (tex == null) return null;

    // A copy of the game material, so the shared game one is left as it was.
    Material creator = new(game) { name = piece.Asset };
    // For a robe this sets "_ChestTex" and "_ChestBumpMap"; a missing bump texture is passed on as
    // null.
    creator.SetTexture("_" + slot + "Tex", tex);
    creator.SetTexture("_" + slot + "BumpMap", CasterBundles.Texture(piece.Bundle, stem + "_bump"));
    return creator;
  }

  /// <summary>Dresses every renderer in the skin material and puts it on the item's layer.</summary>
  private static void Dress(Transform item, Material skin)
  {
    foreach (Renderer renderer in item.GetComponentsInChildren<Renderer>(true))
    {
      // Renderers with no material, or no skin found, keep what they have but still move layer.
      if (skin != null && renderer.sharedMaterial != null)
      {
        renderer.sharedMaterial = BundlePrefabs.GameMaterials.Plain(BundlePrefabs.GameMaterials.Dress(skin, renderer.sharedMaterial), Gloss);
      }
      renderer.gameObject.layer = item.gameObject.layer;
    }
  }

  /// <summary>Hover and hitpoints need a collider and a rough box beats no hit at all.</summary>
  private static void Collide(GameObject item)
  {
    Transform model = item.transform.Find("model");
    if (model == null) return;

    Bounds bounds = BundlePrefabs.ModelBounds.In(model.gameObject, item.transform);
    BoxCollider box = item.AddComponent<BoxCollider>();
    box.center = bounds.center;
    // Each side is at least 0.05 so a flat mesh still gives a box that can be hit.
    box.size = Vector3.Max(bounds.size, Vector3.one * 0.05f);
  }

  /// <summary>The hood hides the hair as the set says, never the beard.</summary>
  private static void Head(ItemDrop.ItemData.SharedData shared, RobeSet set)
  {
    shared.m_helmetHideHair = set.Hair;
    // The beard always shows, whatever the set says for hair.
    shared.m_helmetHideBeard = ItemDrop.ItemData.HelmetHairType.Default;
  }
}
