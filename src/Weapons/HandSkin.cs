using System;
using System.Collections.Generic;
using UnityEngine;

namespace EliteEquipment.Weapons;

/// <summary>Builds a held weapon mesh that is skinned to the player's hands.</summary>
public sealed class HandSkin
{
    /// <summary>The player's right-hand skin bone in the mesh's bind poses.</summary>
    public const int RightHand = 29;
    /// <summary>The player's left-hand skin bone in the mesh's bind poses.</summary>
    public const int LeftHand = 10;

    private readonly Matrix4x4[] bindposes;
    private readonly List<Vector3> vertices = [];
    private readonly List<Vector3> normals = [];
    private readonly List<Vector2> uvs = [];
    private readonly List<int> triangles = [];
    private readonly List<BoneWeight> weights = [];

    public HandSkin(Mesh game)
    {
        bindposes = game.bindposes;
        // The mesh needs bind poses up to index 29 (RightHand), which puts LeftHand's index 10 in
        // range as well.
        if (bindposes == null || bindposes.Length <= RightHand)
            throw new InvalidOperationException(game.name + " has no hand bind poses");
    }

    /// <summary>Placement of a part for the hand bone's bind pose and the given <paramref name="attach"/>.</summary>
    public Matrix4x4 Hand(int bone, Matrix4x4 attach) => bindposes[bone].inverse * attach;

    /// <summary>Add one part, each vertex weighted to the bone chosen for it and moved by its placement.</summary>
    public void Add(Mesh mesh, Func<Vector3, (int bone, Matrix4x4 placement)> place)
    {
        // Triangle indices of this part are shifted past the vertices already added. If 120
        // vertices came before, its index 0 becomes 120.
        int offset = vertices.Count;
        var source = mesh.vertices;
        var sourceNormals = mesh.normals;
        var sourceUv = mesh.uv;

        // Each vertex is weighted wholly to one bone.
        for (int i = 0; i < source.Length; i++)
        {
            var (bone, placement) = place(source[i]);
            vertices.Add(placement.MultiplyPoint3x4(source[i]));
            // Missing normals default to up and missing UVs to zero, so every list stays as long
            // as the vertex list.
            normals.Add(i < sourceNormals.Length ? placement.MultiplyVector(sourceNormals[i]).normalized : Vector3.up);
            uvs.Add(i < sourceUv.Length ? sourceUv[i] : Vector2.zero);
            weights.Add(new BoneWeight { boneIndex0 = bone, weight0 = 1f });
        }
        foreach (var triangle in mesh.triangles) triangles.Add(offset + triangle);
    }

    public Mesh Finish(string name)
    {
        var mesh = new Mesh { name = name };
        mesh.SetVertices(vertices);
        mesh.SetNormals(normals);
        mesh.SetUVs(0, uvs);
        mesh.SetTriangles(triangles, 0);
        mesh.boneWeights = weights.ToArray();
        // The base mesh's bind poses are reused, so bone indices 10 and 29 still refer to the
        // player's hand bones.
        mesh.bindposes = bindposes;
        // Bounds are recalculated because the vertices were moved by their placements.
        mesh.RecalculateBounds();
        return mesh;
    }

    /// <summary>How a part sits in each hand.</summary>
    public static readonly Matrix4x4 RightAttach = Matrix4x4.TRS(
        new Vector3(0.0000f, 0.00105f, 0.0003f), new Quaternion(-0.5f, -0.5f, 0.5f, 0.5f),
        Vector3.one * 0.01f);
    /// <summary>
    /// Only the rotation differs from RightAttach. Position and the 0.01 scale are the same.
    /// </summary>
    public static readonly Matrix4x4 LeftAttach = Matrix4x4.TRS(
        new Vector3(0.0000f, 0.00105f, 0.0003f), new Quaternion(0.5f, 0.5f, 0.5f, 0.5f),
        Vector3.one * 0.01f);
}
