/*
 * Swaps the visible model of a copied shield prefab for a model from the bundle. Wear works under
 * the "attach" child, or the prefab's root if there is none: it picks a material, clears the
 * holder, instantiates the bundle model there, applies the material, gives every part the holder's
 * layer and hands the model to Place. Place sets the model's turn from the shield kind and moves
 * its grip point onto the holder.
 */
using UnityEngine;

namespace EliteEquipment.Shields;

public static class ShieldModel
{
    private const string Holder  = "attach";
    private const string ModelName  = "model";
    private const string Grip   = "grip";

    public static void Wear(GameObject item, GameObject game, GameObject? look, GameObject model,
        ShieldSet set)
    {
        var holder = item.transform.Find(Holder) ?? item.transform;

        var material = look != null ? GameLook(look) : Look(game, model, set);

        // Backwards, because DestroyImmediate removes each child at once and shifts the indices of
        // those after it.
        for (var i = holder.childCount - 1; i >= 0; i--)
        {
            UnityEngine.Object.DestroyImmediate(holder.GetChild(i).gameObject);
        }

        var worn = UnityEngine.Object.Instantiate(model, holder, false);

        worn.name = ModelName;

        // With no material the model keeps the materials it has in the bundle.
        if (material != null)
        {
            BundlePrefabs.GameMaterials.Apply(worn, _ => material);
        }

        foreach (var t in worn.GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = holder.gameObject.layer;
        }

        Place(worn.transform, holder, item.name, set.Kind.Hold);
    }

    // Turns the model into the hold and puts its grip point on the holder; without one
    // the model is held by the middle of its bounds
    private static void Place(Transform model, Transform holder, string name, Quaternion hold)
    {
        model.localRotation = hold;
        model.localScale    = Vector3.one;

        var grip = model.Find(Grip);

        if (grip != null)
        {
            // With scale one, the grip's offset in holder space is the hold applied to its local
            // position; negating it puts the grip on the holder, so a grip at (0, 0.1, 0) under an
            // identity hold puts the model at (0, -0.1, 0).
            model.localPosition = -(hold * grip.localPosition);
        }
        else
        {
            Plugin.Log.LogWarning($"EliteEquipment: {name}'s model has no grip point; it is "
                                  + "held by its middle");

            // Zeroed first so the bounds are measured with the model at the holder's origin.
            model.localPosition = Vector3.zero;
            model.localPosition = -BundlePrefabs.ModelBounds.In(model.gameObject, holder).center;
        }
    }

    // The material of another game shield, worn as it is
    private static Material? GameLook(GameObject look)
    {
        var material = BundlePrefabs.GameMaterials.Borrow(look, Holder, false);

        return material != null ? BundlePrefabs.GameMaterials.Unstyled(material) : null;
    }

    // The copied shield's material dressed with the model's own, at the set's gloss
    private static Material? Look(GameObject game, GameObject model, ShieldSet set)
    {
        var wood  = BundlePrefabs.GameMaterials.Borrow(game, Holder, false);
        var metal  = model.GetComponentInChildren<Renderer>(true);

        // Both a material to borrow from the copied shield and one on the model are needed to
        // compose a look.
        if (wood == null || metal == null || metal.sharedMaterial == null)
        {
            return null;
        }

        var tint = metal.sharedMaterial;

        var material = BundlePrefabs.GameMaterials.Dress(wood, tint);

        return BundlePrefabs.GameMaterials.Metal(
            BundlePrefabs.GameMaterials.Plain(material, set.Gloss), tint, set.MetalGloss);
    }
}
