// Stand-in for the Unity engine: meshes, materials, textures, sprites, renderers, lights, LOD groups, particles.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType { Null, Vulkan }
}

namespace UnityEngine
{
    public struct BoneWeight
    {
        public int boneIndex0 { get; set; }
        public float weight0 { get; set; }
    }

    public sealed class Mesh : Object
    {
        private Vector3[] verts = Array.Empty<Vector3>(), norms = Array.Empty<Vector3>();
        private Vector2[] uvs = Array.Empty<Vector2>();
        private int[] tris = Array.Empty<int>();
        private BoneWeight[] weights = Array.Empty<BoneWeight>();
        private Matrix4x4[] poses = Array.Empty<Matrix4x4>();
        private Bounds box;
        public Mesh() { }
        public Mesh(string name) { objName = name; }

        // A blank unit cube (8 corners, 12 triangles): what the placeholder art uses.
        public static Mesh CreateCube(string name = "cube")
        {
            var m = new Mesh(name);
            var v = new List<Vector3>();
            for (int i = 0; i < 8; i++) v.Add(new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f));
            m.SetVertices(v);
            m.normals = v.Select(p => p.normalized).ToArray();
            m.uv = new Vector2[8];
            m.triangles = new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
            return m;
        }

        public Vector3[] vertices { get => (Vector3[])verts.Clone(); set { verts = (Vector3[])(value ?? Array.Empty<Vector3>()).Clone(); RecalculateBounds(); } }
        public Vector3[] normals { get => (Vector3[])norms.Clone(); set => norms = (Vector3[])(value ?? Array.Empty<Vector3>()).Clone(); }
        public Vector2[] uv { get => (Vector2[])uvs.Clone(); set => uvs = (Vector2[])(value ?? Array.Empty<Vector2>()).Clone(); }
        public int[] triangles { get => (int[])tris.Clone(); set => tris = (int[])(value ?? Array.Empty<int>()).Clone(); }
        public BoneWeight[] boneWeights { get => (BoneWeight[])weights.Clone(); set => weights = (BoneWeight[])(value ?? Array.Empty<BoneWeight>()).Clone(); }
        public Matrix4x4[] bindposes { get => (Matrix4x4[])poses.Clone(); set => poses = (Matrix4x4[])(value ?? Array.Empty<Matrix4x4>()).Clone(); }
        public Bounds bounds { get => box; set => box = value; }
        public void SetVertices(List<Vector3> v) => vertices = v.ToArray();
        public void SetNormals(List<Vector3> n) => norms = n.ToArray();
        /// <summary>
        /// Channels other than 0 are dropped here; Unity keeps UVs for each channel.
        /// </summary>
        public void SetUVs(int channel, List<Vector2> u) { if (channel == 0) uvs = u.ToArray(); }
        /// <summary>
        /// The submesh index is ignored and the list replaces all triangles; Unity sets only that
        /// submesh.
        /// </summary>
        public void SetTriangles(List<int> t, int submesh) => tris = t.ToArray();
        public void RecalculateBounds()
        {
            if (verts.Length == 0) { box = default; return; }
            var b = new Bounds(verts[0], Vector3.zero);
            foreach (Vector3 v in verts) b.Encapsulate(v);
            box = b;
        }
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }
    public sealed class Texture2D : Texture
    {
        /// <summary>
        /// Width and height are fixed at 4; Unity's Texture2D takes its size as arguments, not a
        /// name.
        /// </summary>
        public Texture2D(string name) { objName = name; width = height = 4; }
    }
    public sealed class Sprite : Object
    {
        private Sprite() { }
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>
        /// Makes its own 4 by 4 texture and rect from the name; Unity's Sprite.Create takes an
        /// existing texture, rect and pivot.
        /// </summary>
        public static Sprite Create(string name) => new() { objName = name, texture = new Texture2D(name), rect = new Rect(0, 0, 4, 4) };
    }

    // Shader-less: a material is a bag of named properties and keywords.
    public class Material : Object
    {
        private Dictionary<string, object> props = new();
        private HashSet<string> keywords = new();
        private Material() { }
        public Material(string name) { objName = name; props["_Color"] = Color.white; props["_MainTex"] = null; }
        public Material(Material source)
        {
            objName = source.name;
            props = new Dictionary<string, object>(source.props);
            keywords = new HashSet<string>(source.keywords);
            renderQueue = source.renderQueue;
        }
        public int renderQueue { get; set; } = 2000;
        /// <summary>
        /// True only for properties set so far, or the two the name constructor sets, while Unity
        /// answers from the material's shader.
        /// </summary>
        public bool HasProperty(string name) => props.ContainsKey(name);
        private T Get<T>(string name) => props.TryGetValue(name, out object v) && v is T t ? t : default;
        public void SetFloat(string name, float value) => props[name] = value;
        public float GetFloat(string name) => Get<float>(name);
        public void SetColor(string name, Color value) => props[name] = value;
        public Color GetColor(string name) => Get<Color>(name);
        public void SetTexture(string name, Texture value) => props[name] = value;
        public Texture GetTexture(string name) => Get<Texture>(name);
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
    }

    public class Renderer : Component
    {
        private Material[] mats = Array.Empty<Material>();
        public Material sharedMaterial { get => mats.Length > 0 ? mats[0] : null; set => sharedMaterials = new[] { value }; }
        public Material[] sharedMaterials { get => (Material[])mats.Clone(); set => mats = (Material[])(value ?? Array.Empty<Material>()).Clone(); }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = Array.Empty<Transform>();
        public Transform rootBone { get; set; }
    }
    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public sealed class Light : Behaviour
    {
    }

    public class LODGroup : Component
    {
    }

    public enum ParticleSystemShapeType { Cone, Box, MeshRenderer, SkinnedMeshRenderer }
    public enum ParticleSystemScalingMode { Hierarchy, Local }

    public sealed class ParticleSystem : Component
    {
        // The module structs write through to these plain holders, as the engine's modules do.
        internal sealed class MainData { public ParticleSystemScalingMode scalingMode = ParticleSystemScalingMode.Local; public MinMaxGradient startColor = new(Color.white); }
        internal sealed class ShapeData { public ParticleSystemShapeType shapeType = ParticleSystemShapeType.Cone; public MeshRenderer meshRenderer; public SkinnedMeshRenderer skinnedMeshRenderer; public Vector3 position, rotation, scale = Vector3.one; }
        private MainData mainData = new();
        private ShapeData shapeData = new();
        public MainModule main => new(mainData);
        public ShapeModule shape => new(shapeData);
        /// <summary>
        /// Does nothing, unlike Unity, where Play starts emitting particles.
        /// </summary>
        public void Play() { }

        public struct MainModule
        {
            private readonly MainData d;
            internal MainModule(MainData d) { this.d = d; }
            public ParticleSystemScalingMode scalingMode { get => d.scalingMode; set => d.scalingMode = value; }
            public MinMaxGradient startColor { get => d.startColor; set => d.startColor = value; }
        }
        public struct ShapeModule
        {
            private readonly ShapeData d;
            internal ShapeModule(ShapeData d) { this.d = d; }
            public ParticleSystemShapeType shapeType { get => d.shapeType; set => d.shapeType = value; }
            public MeshRenderer meshRenderer { get => d.meshRenderer; set => d.meshRenderer = value; }
            public SkinnedMeshRenderer skinnedMeshRenderer { get => d.skinnedMeshRenderer; set => d.skinnedMeshRenderer = value; }
            public Vector3 position { get => d.position; set => d.position = value; }
            public Vector3 rotation { get => d.rotation; set => d.rotation = value; }
            public Vector3 scale { get => d.scale; set => d.scale = value; }
        }
        public struct MinMaxGradient
        {
            public Color color { get; set; }
            public MinMaxGradient(Color color) { this.color = color; }
        }
    }
}
