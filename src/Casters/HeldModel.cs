using System.Collections.Generic;
using UnityEngine;

namespace EliteEquipment.Casters
{
  /// <summary>
  /// Replaces a copied game item's held model with a bundle model, aligned by its grip point.
  /// </summary>
  public static class HeldModel
  {
    /// <summary>
    /// These children of the game item's holder survive the model swap.
    /// </summary>
    private static readonly string[] Keep = new string[2]
    {
      "UpgraderGlow",
      "equiped"
    };
    public static readonly Quaternion InFist = Quaternion.Euler(90f, 0.0f, 0.0f);
    public static readonly Quaternion OnHand = Quaternion.LookRotation(new Vector3(0.49f, -0.87f, -0.055f), new Vector3(0.012f, -0.056f, 0.998f));
    private const string Holder = "attach";
    private const string Grip = "grip";
    private const float Gloss = 0.1f;

    public static void Wear(GameObject item, GameObject game, GameObject model, Quaternion hold)
    {
      Transform holder1 = item.transform.Find("attach");
      if ((Object) holder1 == (Object) null || (Object) model == (Object) null)
      {
        Plugin.Log.LogWarning((object) ("EliteEquipment: " + item.name + " keeps the " + game.name + " look (no attach or no workshop model)"));
      }
      else
      {
        HeldModel.Clear(holder1);
        GameObject target = Object.Instantiate<GameObject>(model, holder1, false);
        target.name = "model";
        foreach (Collider componentsInChild in target.GetComponentsInChildren<Collider>(true))
          Object.DestroyImmediate((Object) componentsInChild);
        foreach (Transform componentsInChild in target.GetComponentsInChildren<Transform>(true))
          componentsInChild.gameObject.layer = holder1.gameObject.layer;
        HeldModel.Dress(target, BundlePrefabs.GameMaterials.Borrow(game, "attach", false));
        HeldModel.Place(target.transform, hold, item.name);
        // Bounds are taken after Place, so the collider and glow fit the final pose.
        Bounds holder2 = BundlePrefabs.ModelBounds.In(target, holder1);
        HeldModel.Collide(holder1, holder2);
        HeldModel.Glow(holder1, holder2);
      }
    }

    public static Transform Tip(Transform attach)
    {
      Transform transform = (Object) attach != (Object) null ? attach.Find("model") : (Transform) null;
      return (UnityEngine.Object) transform != (UnityEngine.Object) null ? BundlePrefabs.GameMaterials.Find(transform, "tip") : (Transform) null;
    }

    private static void Clear(Transform holder)
    {
      for (int index = holder.childCount - 1; index >= 0; --index)
      {
        Transform child = holder.GetChild(index);
        if (System.Array.IndexOf<string>(HeldModel.Keep, child.name) < 0)
          Object.DestroyImmediate((Object) child.gameObject);
      }
    }

    private static void Dress(GameObject model, Material game)
    {
      Dictionary<Material, Material> dictionary = new Dictionary<Material, Material>();
      foreach (Renderer componentsInChild in model.GetComponentsInChildren<Renderer>(true))
      {
        Material sharedMaterial1 = componentsInChild.sharedMaterial;
        if (!((UnityEngine.Object) sharedMaterial1 == (UnityEngine.Object) null))
        {
          Material sharedMaterial2;
          if (!dictionary.TryGetValue(sharedMaterial1, out sharedMaterial2))
          {
            // Each source material is converted once and shared by every renderer that used it.
            sharedMaterial2 = HeldModel.Look(componentsInChild, sharedMaterial1, game);
            dictionary[sharedMaterial1] = sharedMaterial2;
          }
          componentsInChild.sharedMaterial = sharedMaterial2;
        }
      }
    }

    private static Material Look(Renderer renderer, Material placeholder, Material game)
    {
      // Renderers named "glow", or any when no game material is found, keep their own material
      // with emission turned on.
      if (renderer.name.StartsWith("glow") || (UnityEngine.Object) game == (UnityEngine.Object) null)
      {
        Material material = new Material(placeholder);
        material.EnableKeyword("_EMISSION");
        return material;
      }
      return BundlePrefabs.GameMaterials.Plain(BundlePrefabs.GameMaterials.Dress(game, placeholder), 0.1f);
    }

    private static void Place(Transform model, Quaternion hold, string name)
    {
      model.localRotation = hold;
      model.localScale = Vector3.one;
      Transform transform = model.Find("grip");
      if ((UnityEngine.Object) transform == (UnityEngine.Object) null)
        Plugin.Log.LogWarning((object) ("EliteEquipment: " + name + "'s model has no grip point; it is held by its origin"));
      // Offsets the model by the rotated grip position so the grip, not the origin, sits at the
      // holder.
      model.localPosition = (UnityEngine.Object) transform != (UnityEngine.Object) null ? -(hold * transform.localPosition) : Vector3.zero;
    }

    private static void Collide(Transform holder, Bounds bounds)
    {
      GameObject gameObject = new GameObject("collider");
      gameObject.transform.SetParent(holder, false);
      gameObject.layer = holder.gameObject.layer;
      BoxCollider boxCollider = gameObject.AddComponent<BoxCollider>();
      boxCollider.center = bounds.center;
      boxCollider.size = Vector3.Max(bounds.size, Vector3.one * 0.05f);
    }

    private static void Glow(Transform holder, Bounds bounds)
    {
      // The upgrade glow particles are refit to the new model's bounds.
      Transform transform = holder.Find("UpgraderGlow");
      if ((UnityEngine.Object) transform == (UnityEngine.Object) null)
        return;
      foreach (ParticleSystem componentsInChild in transform.GetComponentsInChildren<ParticleSystem>(true))
      {
        ParticleSystem.ShapeModule shape = componentsInChild.shape;
        shape.shapeType = ParticleSystemShapeType.Box;
        shape.position = bounds.center;
        shape.rotation = Vector3.zero;
        shape.scale = bounds.size;
      }
    }
  }
}
