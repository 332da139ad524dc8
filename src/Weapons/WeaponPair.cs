using BundlePrefabs;
using UnityEngine;

namespace EliteEquipment.Weapons;

/// <summary>
/// The paired axes: one skinned mesh holding both axes, skinned to the player's own hands
/// through the attach_skin rig; and what lies on the ground, both axes under the world attach.
/// </summary>
public static class WeaponPair
{
    public static void Wear(GameObject item, GameObject model, Material material, WeaponSet set)
    {
        var held = item.transform.Find("attach_skin")?.GetComponentInChildren<SkinnedMeshRenderer>(true);
        var frame = model.transform.Find("model");
        // The left axe is a separate child. Without it, the item keeps the game's look.
        var left = model.transform.Find("left");
        if (held == null || frame == null || left == null)
        {
            Plugin.Log.LogWarning($"EliteEquipment: the {set.Prefab} is missing a part (attach_skin, model or left); it keeps the game's look");
            return;
        }

        held.sharedMesh = Held(held.sharedMesh, model.transform, frame, left, set.Asset);
        if (material != null) held.sharedMaterials = [material];

        Dropped(item.transform.Find("attach"), model.transform, frame, left, material);
    }

    /// <summary>One mesh, both axes, each skinned to its own hand.</summary>
    private static Mesh Held(Mesh game, Transform root, Transform right, Transform left, string name)
    {
        var skin = new HandSkin(game);
        // The right axe is measured in the root's frame and the left in its own. Because of this,
        // the left child's own offset is not carried into the held mesh.
        AddAxe(skin, root, right, HandSkin.RightHand, HandSkin.RightAttach);
        AddAxe(skin, left, left, HandSkin.LeftHand, HandSkin.LeftAttach);
        return skin.Finish(name + "_held");
    }

    /// <summary>One axe, wholly weighted to its hand bone.</summary>
    private static void AddAxe(HandSkin skin, Transform frame, Transform part, int bone, Matrix4x4 attach)
    {
        foreach (var filter in part.GetComponentsInChildren<MeshFilter>(true))
        {
            // The hand placement is applied after the mesh's pose in its frame, so one matrix
            // moves each whole filter.
            var matrix = skin.Hand(bone, attach) * WeaponParts.Relative(frame, filter.transform);
            skin.Add(filter.sharedMesh, _ => (bone, matrix));
        }
    }

    /// <summary>What lies on the ground: both axes under the attach, each at its own pose.</summary>
    private static void Dropped(Transform attach, Transform root, Transform right, Transform left, Material material)
    {
        if (attach == null) return;
        WeaponParts.RemoveGameModel(attach);
        // The dropped poses are fixed values under the attach. They do not come from the model's
        // transforms.
        var axe = WeaponParts.Place(right.gameObject, attach, RightDropped, RightDroppedTurn, material);
        var second = WeaponParts.Place(left.gameObject, attach, LeftDropped, LeftDroppedTurn, material);

        // The model's collider boxes, one per axe.
        Box(root.Find("col_box_axe"), right, axe.transform);
        // The left box is measured in the left frame, matching how the left axe was added to the
        // held mesh.
        Box(root.Find("col_box_left_axe"), left, second.transform);
    }

    private static void Box(Transform source, Transform frame, Transform axe)
    {
        var gameBox = source != null ? source.GetComponent<BoxCollider>() : null;
        if (gameBox == null) return;
        var relative = WeaponParts.Relative(frame, source);
        // The box is put on the placed axe, so it follows that axe's pose.
        var box = axe.gameObject.AddComponent<BoxCollider>();
        box.center = relative.MultiplyPoint3x4(gameBox.center);
        box.size = gameBox.size;
    }

    /// <summary>Where each axe lies under the dropped item's attach.</summary>
    private static readonly Vector3 RightDropped = new(0.0591f, 0.0066f, 0.1622f);
    private static readonly Quaternion RightDroppedTurn = new(-0.0364f, -0.9718f, 0.0410f, 0.2292f);
    private static readonly Vector3 LeftDropped = new(-0.2084f, -0.0119f, 0.1941f);
    private static readonly Quaternion LeftDroppedTurn = new(0.9676f, 0.1477f, 0.2044f, 0.0116f);
}
