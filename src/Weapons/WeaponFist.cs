using BundlePrefabs;
using UnityEngine;

namespace EliteEquipment.Weapons;

/// <summary>
/// A fist weapon: claws on the right hand and on the left, as one skinned mesh through the
/// player's own skin.
/// </summary>
public static class WeaponFist
{
    // Vertices with a z beyond this belong to the right claw, the rest to the left one.
    private const float Middle = -0.1f;

    public static void Wear(GameObject item, GameObject model, Material material, WeaponSet set)
    {
        // Both the held skin and the dropped mesh are required. Without either one, nothing is
        // changed.
        var held = item.transform.Find("attach_skin")?.GetComponentInChildren<SkinnedMeshRenderer>(true);
        var dropped = model.transform.Find("model")?.GetComponentInChildren<MeshFilter>(true);
        if (held == null || dropped == null)
        {
            Plugin.Log.LogWarning($"EliteEquipment: the {set.Prefab} is missing a part (attach_skin or model); it keeps the game's look");
            return;
        }

        // The held mesh is rebuilt and named after the set's asset, with the suffix "_held".
        held.sharedMesh = Held(held.sharedMesh, dropped.sharedMesh, set.Asset);
        if (material != null) held.sharedMaterials = [material];

        // If there is no "attach" child, Dropped returns without changing anything.
        Dropped(item.transform.Find("attach"), model.transform, dropped.sharedMesh, material);
    }

    private static Mesh Held(Mesh game, Mesh claws, string name)
    {
        var skin = new HandSkin(game);
        var right = skin.Hand(HandSkin.RightHand, HandSkin.RightAttach);
        // The left claw is placed as the right one, turned over onto the left hand.
        var left = skin.Hand(HandSkin.LeftHand, HandSkin.LeftAttach) * LeftFromRight;

        // Vertices are split against Middle (-0.1). A vertex at z -0.05 goes to the right hand,
        // and one at -0.15 goes to the left.
        skin.Add(claws, vertex => vertex.z > Middle
            ? (HandSkin.RightHand, right)
            : (HandSkin.LeftHand, left));
        return skin.Finish(name + "_held");
    }

    /// <summary>What lies on the ground: the claws on the attach, with the model's collider box.</summary>
    private static void Dropped(Transform attach, Transform root, Mesh claws, Material material)
    {
        var filter = attach != null ? attach.GetComponent<MeshFilter>() : null;
        if (filter == null) return;
        filter.sharedMesh = claws;
        var renderer = attach.GetComponent<MeshRenderer>();
        if (renderer != null && material != null) renderer.sharedMaterials = [material];

        var collider = attach.GetComponent<BoxCollider>();
        var game = root.Find("col_box_claws");
        var gameCollider = game != null ? game.GetComponent<BoxCollider>() : null;
        if (collider == null || gameCollider == null) return;
        // The claws' box centre is moved from col_box_claws space into the model root's space. The
        // size is copied without that transform.
        collider.center = WeaponParts.Relative(root, game).MultiplyPoint3x4(gameCollider.center);
        collider.size = gameCollider.size;
    }

    /// <summary>The right claw's placement, turned for the left hand — see Held.</summary>
    private static readonly Matrix4x4 LeftFromRight = Matrix4x4.Rotate(Quaternion.Euler(180, 0, 0))
        * Matrix4x4.Translate(new Vector3(0, 0, 0.2f));
}
