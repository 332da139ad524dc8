using BundlePrefabs;
using UnityEngine;

namespace EliteEquipment.Weapons;

/// <summary>Prefab work shared by every copy: materials, models, particles, trails.</summary>
public static class WeaponParts
{
    public static Material Material(GameObject look, WeaponSet set)
    {
        var material = look != null ? GameMaterials.Borrow(look, set.LookPart) : null;
        if (material == null)
            Plugin.Log.LogWarning($"EliteEquipment: no {set.Look}/{set.LookPart} material for the {set.Prefab}; it draws untextured");
        // The borrowed material is passed through Unstyled. A missing one stays null.
        return material != null ? GameMaterials.Unstyled(material) : null;
    }

    /// <summary>A copy of <paramref name="source"/> at a given place under the parent, on the parent's layer.</summary>
    public static GameObject Place(GameObject source, Transform parent, Vector3 position, Quaternion rotation, Material material)
    {
        // Passing false keeps the source's local values, which are then overwritten below.
        var part = Object.Instantiate(source, parent, false);
        part.transform.localPosition = position;
        part.transform.localRotation = rotation;
        // Scale is reset, so the part takes only the parent's scale.
        part.transform.localScale = Vector3.one;
        if (material != null) GameMaterials.Apply(part, _ => material);
        // Every child takes the parent's layer, inactive children included.
        foreach (var child in part.GetComponentsInChildren<Transform>(true))
            child.gameObject.layer = parent.gameObject.layer;
        return part;
    }

    /// <summary>Removes whatever the copy drew itself: a mesh, a skinned mesh or a light.</summary>
    public static void RemoveGameModel(Transform parent)
    {
        // The loop runs in reverse because DestroyImmediate shifts the indices of later children.
        for (int i = parent.childCount - 1; i >= 0; i--)
        {
            var child = parent.GetChild(i).gameObject;
            if (child.GetComponent<MeshFilter>() != null || child.GetComponent<SkinnedMeshRenderer>() != null
                || child.GetComponent<Light>() != null)
                Object.DestroyImmediate(child);
        }
    }

    /// <summary>
    /// Points the attach's particle systems that emit from a renderer at our renderer, where the
    /// renderer kinds match; other shapes are left as they are.
    /// </summary>
    public static void Glow(Transform attach, Renderer ours)
    {
        if (ours == null) return;
        foreach (var particles in attach.GetComponentsInChildren<ParticleSystem>(true))
        {
            var shape = particles.shape;
            // A renderer is assigned only when its kind matches the shape. Other shapes are left
            // as they are.
            if (shape.shapeType == ParticleSystemShapeType.MeshRenderer && ours is MeshRenderer part)
                shape.meshRenderer = part;
            else if (shape.shapeType == ParticleSystemShapeType.SkinnedMeshRenderer && ours is SkinnedMeshRenderer skin)
                shape.skinnedMeshRenderer = skin;
        }
    }

    /// <summary>Moves the attach's trail base and tip to the set's markers.</summary>
    public static void Trail(Transform attach, WeaponSet set)
    {
        var holder = GameMaterials.Find(attach, "trail");
        var grip = holder?.Find("base");
        var tip = holder?.Find("tip");
        // Sets without both markers keep the base's trail.
        if (grip == null || tip == null || set.TrailBase == null || set.TrailTip == null) return;
        grip.position = attach.TransformPoint(set.TrailBase.Value);
        tip.position = attach.TransformPoint(set.TrailTip.Value);
    }

    /// <summary>Removes the item's LOD group, if it has one.</summary>
    public static void NoLod(GameObject item)
    {
        var lod = item.GetComponent<LODGroup>();
        if (lod != null) Object.DestroyImmediate(lod);
    }

    /// <summary>Where <paramref name="part"/> belongs, taken in the space of <paramref name="frame"/>.</summary>
    public static Matrix4x4 Relative(Transform frame, Transform part) =>
        frame.worldToLocalMatrix * part.localToWorldMatrix;
}
