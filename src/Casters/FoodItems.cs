/*
 * Builds custom food items from a game dish prefab: copies it, replaces the visual under its
 * "attach" holder with a bundle model, and sets name, description, icon and food values from the
 * FoodPiece. Look removes the steam effect, strips the holder's old children and mesh, renderer
 * and collider parts, then places the model. It dresses the model's materials from the dish's
 * material at low gloss, and adds a box collider only if the item has no collider left. A missing
 * holder or model is logged and keeps the dish look, but the food values below are still set.
 */
using UnityEngine;

namespace EliteEquipment.Casters
{
  public static class FoodItems
  {
    private const string Holder = "attach";
    private const string Steam = "fx_FoodSteam_Small";
    private const float Gloss = 0.1f;

    public static GameObject Build(FoodPiece food, GameObject dish)
    {
      GameObject item = BundlePrefabs.PrefabBench.Copy(dish, food.Prefab);
      Look(item, CasterBundles.Prefab(food.Bundle, food.Asset));
      ItemDrop.ItemData.SharedData shared = item.GetComponent<ItemDrop>().m_itemData.m_shared;
      shared.m_name = food.Token;
      shared.m_description = food.DescriptionToken;
      // Zero variants, so the copied dish's style variants are not offered for the new item.
      shared.m_variants = 0;
      CasterItemLook.Icon(shared, CasterBundles.Sprite(food.Bundle, food.Asset + "_icon"));
      shared.m_food = food.Health;
      shared.m_foodStamina = food.Stamina;
      shared.m_foodEitr = food.Eitr;
      shared.m_foodBurnTime = food.Seconds;
      shared.m_foodRegen = food.Regen;
      return item;
    }

    private static void Look(GameObject item, GameObject model)
    {
      Transform steam = item.transform.Find(Steam);
      if (steam != null)
        Object.DestroyImmediate(steam.gameObject);
      Transform holder = item.transform.Find(Holder);
      if (holder == null || model == null)
      {
        Plugin.Log.LogWarning("EliteEquipment: " + item.name + " keeps the game dish's look (no workshop model)");
      }
      else
      {
        // The dish material is taken before Strip destroys the holder's children and renderers.
        Material material = BundlePrefabs.GameMaterials.Borrow(item, Holder, false);
        Strip(holder);
        GameObject copy = Object.Instantiate<GameObject>(model, holder, false);
        copy.name = "model";
        Dress(copy, material, holder.gameObject.layer);
        // Any collider left anywhere in the item, inactive ones included, is kept and no box is
        // added.
        if (item.GetComponentsInChildren<Collider>(true).Length != 0)
          return;
        Collide(holder, BundlePrefabs.ModelBounds.In(copy, holder));
      }
    }

    private static void Strip(Transform holder)
    {
      // Runs backwards because DestroyImmediate removes each child at once, shifting the indices
      // of those after it.
      for (int index = holder.childCount - 1; index >= 0; --index)
        Object.DestroyImmediate(holder.GetChild(index).gameObject);
      foreach (Component component in holder.GetComponents<Component>())
      {
        if (component is Renderer || component is MeshFilter || component is Collider || component is LODGroup)
          Object.DestroyImmediate(component);
      }
      // Resets the holder's scale so the new model is not scaled by the dish's old settings.
      holder.localScale = Vector3.one;
    }

    private static void Dress(GameObject model, Material game, int layer)
    {
      foreach (Renderer renderer in model.GetComponentsInChildren<Renderer>(true))
      {
        // Each renderer takes the holder's layer, so the model renders and collides like the dish
        // did.
        renderer.gameObject.layer = layer;
        if (game != null && renderer.sharedMaterial != null)
          renderer.sharedMaterial = BundlePrefabs.GameMaterials.Plain(BundlePrefabs.GameMaterials.Dress(game, renderer.sharedMaterial), Gloss);
      }
    }

    private static void Collide(Transform holder, Bounds bounds)
    {
      BoxCollider boxCollider = holder.gameObject.AddComponent<BoxCollider>();
      boxCollider.center = bounds.center;
      // Each axis is at least 0.05, so a flat model sized (0.3, 0, 0.3) gets a box of (0.3, 0.05,
      // 0.3).
      boxCollider.size = Vector3.Max(bounds.size, Vector3.one * 0.05f);
    }
  }
}
