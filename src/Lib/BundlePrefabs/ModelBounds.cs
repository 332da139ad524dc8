using UnityEngine;

namespace BundlePrefabs;

public static class ModelBounds
{
    // The box around every mesh under the model, inactive parts too, in the frame's local space
    public static Bounds In(GameObject model, Transform frame)
    {
        var into = frame.worldToLocalMatrix;
        Bounds? box = null;
        foreach (var filter in model.GetComponentsInChildren<MeshFilter>(true))
            Add(ref box, filter.sharedMesh, into * filter.transform.localToWorldMatrix);
        // A skinned mesh is taken where its renderer stands, unposed
        foreach (var skin in model.GetComponentsInChildren<SkinnedMeshRenderer>(true))
            Add(ref box, skin.sharedMesh, into * skin.transform.localToWorldMatrix);

        // A model with no mesh is a point at its origin
        return box ?? new Bounds(frame.InverseTransformPoint(model.transform.position), Vector3.zero);
    }

    // All eight corners are moved, so a turned mesh still fits inside the box
    private static void Add(ref Bounds? box, Mesh mesh, Matrix4x4 to)
    {
        if (mesh == null) return;
        var b = mesh.bounds;
        for (var i = 0; i < 8; i++)
        {
            var corner = to.MultiplyPoint3x4(new Vector3(
                b.center.x + ((i & 1) == 0 ? -b.extents.x : b.extents.x),
                b.center.y + ((i & 2) == 0 ? -b.extents.y : b.extents.y),
                b.center.z + ((i & 4) == 0 ? -b.extents.z : b.extents.z)));
            if (box is { } grown)
            {
                grown.Encapsulate(corner);
                box = grown;
            }
            else box = new Bounds(corner, Vector3.zero);
        }
    }
}
