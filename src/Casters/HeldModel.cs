/*
 * Replaces a held item's visual with a bundle model, under the item's "attach" holder. Wear clears
 * the holder's children, keeping only those named in Keep, then places the model copy and strips
 * its colliders. It gives every part the holder's layer and dresses its materials from the game
 * prefab. It then sets the model's rotation and grip position, adds one box collider, and fits the
 * upgrade glow particles to the model's bounds. A missing holder or model is logged and leaves the
 * item's look unchanged. Tip finds the "tip" point under the placed "model" for other code to
 * anchor effects on.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EliteEquipment.Casters
{
  public static class HeldModel
  {
    /// <summary>
    /// Children with these names stay under the holder when it is cleared, and Glow later reshapes
    /// the first one.
    /// </summary>
    private static readonly string[] Keep = new string[]
    {
      "UpgraderGlow",
      "equiped"
    };
    /// <summary>
    /// A 90° turn about the X axis.
    /// </summary>
    public static readonly Quaternion InFist = Quaternion.Euler(90f, 0.0f, 0.0f);
    /// <summary>
    /// Built from a forward and an up vector, giving the rotation FocusItem uses for the focus.
    /// </summary>
    public static readonly Quaternion OnHand = Quaternion.LookRotation(new Vector3(0.49f, -0.87f, -0.055f), new Vector3(0.012f, -0.056f, 0.998f));
    private const string Holder = "attach";
    private const string Grip = "grip";
    private const float Gloss = 0.1f;

    public static void Wear(GameObject item, GameObject game, GameObject model, Quaternion hold)
    {
      Transform holder = item.transform.Find(Holder);
      if (holder == null || model == null)
      {
        Plugin.Log.LogWarning("EliteEquipment: " + item.name + " keeps the " + game.name + " look (no attach or no workshop model)");
      }
      else
      {
        Clear(holder);
        GameObject copy = Object.Instantiate<GameObject>(model, holder, false);
        copy.name = "model";
        // The model's own colliders are removed, and Collide later adds a single box instead.
        foreach (Collider collider in copy.GetComponentsInChildren<Collider>(true))
          Object.DestroyImmediate(collider);
        foreach (Transform part in copy.GetComponentsInChildren<Transform>(true))
          part.gameObject.layer = holder.gameObject.layer;
        // The material is taken from the game prefab, not from the item, because Clear has already
        // emptied the item's holder.
        Dress(copy, BundlePrefabs.GameMaterials.Borrow(game, Holder, false));
        Place(copy.transform, hold, item.name);
        Bounds bounds = BundlePrefabs.ModelBounds.In(copy, holder);
        Collide(holder, bounds);
        Glow(holder, bounds);
      }
    }

    public static Transform Tip(Transform attach)
    {
      Transform model = attach != null ? attach.Find("model") : null;
      return model != null ? BundlePrefabs.GameMaterials.Find(model, "tip") : null;
    }

    private static void Clear(Transform holder)
    {
      for (int index = holder.childCount - 1; index >= 0; --index)
      {
        Transform child = holder.GetChild(index);
        // Runs backwards because DestroyImmediate shifts the indices of later children.
        if (System.Array.IndexOf(Keep, child.name) < 0)
          Object.DestroyImmediate(child.gameObject);
      }
    }

    private static void Dress(GameObject model, Material game)
    {
      // Maps each placeholder material to its replacement, so renderers sharing a placeholder also
      // share one new material.
      Dictionary<Material, Material> dressed = new Dictionary<Material, Material>();
      foreach (Renderer renderer in model.GetComponentsInChildren<Renderer>(true))
      {
        Material placeholder = renderer.sharedMaterial;
        if (placeholder != null)
        {
          if (!dressed.TryGetValue(placeholder, out Material look))
          {
            look = Look(renderer, placeholder, game);
            dressed[placeholder] = look;
          }
          renderer.sharedMaterial = look;
        }
      }
    }

    private static Material Look(Renderer renderer, Material placeholder, Material game)
    {
      // Renderers named with a "glow" prefix, or every renderer when no game material was found,
      // get a copy of their placeholder with emission turned on.
      if (renderer.name.StartsWith("glow") || game == null)
      {
        Material material = new Material(placeholder);
        material.EnableKeyword("_EMISSION");
        return material;
      }
      return BundlePrefabs.GameMaterials.Plain(BundlePrefabs.GameMaterials.Dress(game, placeholder), Gloss);
    }

    private static void Place(Transform model, Quaternion hold, string name)
    {
      model.localRotation = hold;
      // The scale is set to 1 first, so the grip offset below works out in the model's unscaled
      // space.
      model.localScale = Vector3.one;
      Transform grip = model.Find(Grip);
      if (grip == null)
        Plugin.Log.LogWarning("EliteEquipment: " + name + "'s model has no grip point; it is held by its origin");
      // Moves the model so its grip lands on the holder's origin: with no rotation and a grip at
      // (0, 0.2, 0), the model sits at (0, -0.2, 0). Without a grip, the model's origin is used.
      model.localPosition = grip != null ? -(hold * grip.localPosition) : Vector3.zero;
    }

    private static void Collide(Transform holder, Bounds bounds)
    {
      // The collider is placed on its own child at identity under the holder, so the bounds apply
      // in the holder's space.
      GameObject gameObject = new GameObject("collider");
      gameObject.transform.SetParent(holder, false);
      gameObject.layer = holder.gameObject.layer;
      BoxCollider boxCollider = gameObject.AddComponent<BoxCollider>();
      boxCollider.center = bounds.center;
      // Each side is at least 0.05 so a thin model still gets a box with some depth.
      boxCollider.size = Vector3.Max(bounds.size, Vector3.one * 0.05f);
    }

    private static void Glow(Transform holder, Bounds bounds)
    {
      Transform glow = holder.Find("UpgraderGlow");
      if (glow == null)
        return;
      foreach (ParticleSystem particles in glow.GetComponentsInChildren<ParticleSystem>(true))
      {
        ParticleSystem.ShapeModule shape = particles.shape;
        // Each particle system's emitter becomes a box at the model's bounds, so the upgrade glow
        // wraps the new model rather than the old one.
        shape.shapeType = ParticleSystemShapeType.Box;
        shape.position = bounds.center;
        shape.rotation = Vector3.zero;
        shape.scale = bounds.size;
      }
    }
  }
}
