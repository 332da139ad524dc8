// Stand-in for the Unity engine: meshes, materials, textures, sprites, renderers, lights, LODs, particles.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType { Null, Direct3D11, Direct3D12, OpenGLCore, Vulkan, Metal }
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine
{
    public struct BoneWeight
    {
        public int boneIndex0 { get; set; }
        public int boneIndex1 { get; set; }
        public int boneIndex2 { get; set; }
        public int boneIndex3 { get; set; }
        public float weight0 { get; set; }
        public float weight1 { get; set; }
        public float weight2 { get; set; }
        public float weight3 { get; set; }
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
        public int vertexCount => verts.Length;
        public int subMeshCount => 1;
        public bool isReadable => true;
        public int[] GetTriangles(int submesh) => triangles;
        public void SetVertices(List<Vector3> v) => vertices = v.ToArray();
        public void SetNormals(List<Vector3> n) => norms = n.ToArray();
        public void SetUVs(int channel, List<Vector2> u) { if (channel == 0) uvs = u.ToArray(); }
        public void SetTriangles(List<int> t, int submesh) => tris = t.ToArray();
        public void Clear() { verts = norms = Array.Empty<Vector3>(); uvs = Array.Empty<Vector2>(); tris = Array.Empty<int>(); weights = Array.Empty<BoneWeight>(); box = default; }
        public void RecalculateBounds()
        {
            if (verts.Length == 0) { box = default; return; }
            var b = new Bounds(verts[0], Vector3.zero);
            foreach (Vector3 v in verts) b.Encapsulate(v);
            box = b;
        }
        public void RecalculateNormals()
        {
            var n = new Vector3[verts.Length];
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 f = Vector3.Cross(verts[tris[i + 1]] - verts[tris[i]], verts[tris[i + 2]] - verts[tris[i]]);
                for (int k = 0; k < 3; k++) n[tris[i + k]] += f;
            }
            norms = n.Select(v => v.normalized).ToArray();
        }
        public void RecalculateTangents() { }
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }
    public sealed class Texture2D : Texture
    {
        public Texture2D(string name) { objName = name; width = height = 4; }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }
    public sealed class Sprite : Object
    {
        private Sprite() { }
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public static Sprite Create(string name) => new() { objName = name, texture = new Texture2D(name), rect = new Rect(0, 0, 4, 4) };
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new() { objName = texture?.name ?? "", texture = texture, rect = rect, pivot = pivot };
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
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public bool HasProperty(string name) => props.ContainsKey(name);
        private T Get<T>(string name) => props.TryGetValue(name, out object v) && v is T t ? t : default;
        public void SetFloat(string name, float value) => props[name] = value;
        public float GetFloat(string name) => Get<float>(name);
        public void SetInt(string name, int value) => props[name] = (float)value;
        public int GetInt(string name) => (int)Get<float>(name);
        public void SetColor(string name, Color value) => props[name] = value;
        public Color GetColor(string name) => Get<Color>(name);
        public void SetVector(string name, Vector4 value) => props[name] = value;
        public Vector4 GetVector(string name) => Get<Vector4>(name);
        public void SetTexture(string name, Texture value) => props[name] = value;
        public Texture GetTexture(string name) => Get<Texture>(name);
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
        public string[] shaderKeywords { get => keywords.ToArray(); set => keywords = new HashSet<string>(value ?? Array.Empty<string>()); }
        public void CopyPropertiesFromMaterial(Material m) { props = new Dictionary<string, object>(m.props); keywords = new HashSet<string>(m.keywords); }
    }

    public class Renderer : Component
    {
        private Material[] mats = Array.Empty<Material>();
        private bool instanced;
        public bool enabled { get; set; } = true;
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public Material sharedMaterial { get => mats.Length > 0 ? mats[0] : null; set => sharedMaterials = new[] { value }; }
        public Material[] sharedMaterials { get => (Material[])mats.Clone(); set { mats = (Material[])(value ?? Array.Empty<Material>()).Clone(); instanced = false; } }
        // The first use of .material(s) gives this renderer its own copies, as the engine does.
        public Material[] materials
        {
            get { if (!instanced) { mats = mats.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray(); instanced = true; } return (Material[])mats.Clone(); }
            set { sharedMaterials = value; instanced = true; }
        }
        public Material material { get { var m = materials; return m.Length > 0 ? m[0] : null; } set => materials = new[] { value }; }
        protected virtual Mesh BoundsMesh => GetComponent<MeshFilter>()?.sharedMesh;
        public Bounds bounds => Physics.WorldBox(transform.localToWorldMatrix, BoundsMesh?.bounds ?? new Bounds(Vector3.zero, Vector3.zero));
        public Bounds localBounds => BoundsMesh?.bounds ?? default;
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = Array.Empty<Transform>();
        public Transform rootBone { get; set; }
        public bool updateWhenOffscreen { get; set; }
        protected override Mesh BoundsMesh => sharedMesh;
    }
    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public sealed class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
    }
    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")) ?? FindObjectOfType<Camera>();
    }

    public struct LOD
    {
        public float screenRelativeTransitionHeight;
        public Renderer[] renderers;
        public LOD(float height, Renderer[] renderers) { screenRelativeTransitionHeight = height; this.renderers = renderers; }
    }
    public class LODGroup : Component
    {
        private LOD[] lods = Array.Empty<LOD>();
        public bool enabled { get; set; } = true;
        public int lodCount => lods.Length;
        public LOD[] GetLODs() => (LOD[])lods.Clone();
        public void SetLODs(LOD[] value) => lods = (LOD[])(value ?? Array.Empty<LOD>()).Clone();
        public void RecalculateBounds() { }
    }

    public enum ParticleSystemShapeType { Sphere, Hemisphere, Cone, Box, Mesh, ConeVolume, Circle, SingleSidedEdge, MeshRenderer, SkinnedMeshRenderer }
    public enum ParticleSystemScalingMode { Hierarchy, Local, Shape }

    public sealed class ParticleSystem : Component
    {
        // The module structs write through to these plain holders, as the engine's modules do.
        internal sealed class MainData { public ParticleSystemScalingMode scalingMode = ParticleSystemScalingMode.Local; public MinMaxGradient startColor = new(Color.white); public float duration = 1f; public bool loop = true; public MinMaxCurve startSize = new(1f), startLifetime = new(1f), startSpeed = new(1f); }
        internal sealed class ShapeData { public ParticleSystemShapeType shapeType = ParticleSystemShapeType.Cone; public MeshRenderer meshRenderer; public SkinnedMeshRenderer skinnedMeshRenderer; public Mesh mesh; public Vector3 position, rotation, scale = Vector3.one; public float radius = 1f; public bool enabled = true; }
        internal sealed class EmissionData { public bool enabled = true; public MinMaxCurve rateOverTime = new(10f); }
        private MainData mainData = new();
        private ShapeData shapeData = new();
        private EmissionData emissionData = new();
        [NonSerialized] private bool playing;
        public MainModule main => new(mainData);
        public ShapeModule shape => new(shapeData);
        public EmissionModule emission => new(emissionData);
        public bool isPlaying => playing;
        public bool isStopped => !playing;
        public int particleCount => 0;
        public void Play() => Play(true);
        public void Play(bool withChildren) { playing = true; if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>()) p.playing = true; }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) { playing = false; if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) p.playing = false; }
        public void Clear() => Clear(true);
        public void Clear(bool withChildren) { }
        public void Emit(int count) { }

        public struct MainModule
        {
            private readonly MainData d;
            internal MainModule(MainData d) { this.d = d; }
            public ParticleSystemScalingMode scalingMode { get => d.scalingMode; set => d.scalingMode = value; }
            public MinMaxGradient startColor { get => d.startColor; set => d.startColor = value; }
            public MinMaxCurve startSize { get => d.startSize; set => d.startSize = value; }
            public MinMaxCurve startLifetime { get => d.startLifetime; set => d.startLifetime = value; }
            public MinMaxCurve startSpeed { get => d.startSpeed; set => d.startSpeed = value; }
            public float duration { get => d.duration; set => d.duration = value; }
            public bool loop { get => d.loop; set => d.loop = value; }
        }
        public struct ShapeModule
        {
            private readonly ShapeData d;
            internal ShapeModule(ShapeData d) { this.d = d; }
            public bool enabled { get => d.enabled; set => d.enabled = value; }
            public ParticleSystemShapeType shapeType { get => d.shapeType; set => d.shapeType = value; }
            public MeshRenderer meshRenderer { get => d.meshRenderer; set => d.meshRenderer = value; }
            public SkinnedMeshRenderer skinnedMeshRenderer { get => d.skinnedMeshRenderer; set => d.skinnedMeshRenderer = value; }
            public Mesh mesh { get => d.mesh; set => d.mesh = value; }
            public Vector3 position { get => d.position; set => d.position = value; }
            public Vector3 rotation { get => d.rotation; set => d.rotation = value; }
            public Vector3 scale { get => d.scale; set => d.scale = value; }
            public float radius { get => d.radius; set => d.radius = value; }
        }
        public struct EmissionModule
        {
            private readonly EmissionData d;
            internal EmissionModule(EmissionData d) { this.d = d; }
            public bool enabled { get => d.enabled; set => d.enabled = value; }
            public MinMaxCurve rateOverTime { get => d.rateOverTime; set => d.rateOverTime = value; }
        }
        public struct MinMaxGradient
        {
            public Color color { get; set; }
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color c) => new(c);
        }
        public struct MinMaxCurve
        {
            public float constant { get; set; }
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float v) => new(v);
        }
    }
}
