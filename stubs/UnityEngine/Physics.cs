// Stand-in for the Unity engine: colliders, rigidbodies, layers and physics queries answered from collider boxes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        internal virtual Bounds LocalBox => new(Vector3.zero, Vector3.zero);
    }
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Bounds LocalBox => new(center, size);
    }
    // Answers as its bounding box (direction 0/1/2 = x/y/z).
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
        internal override Bounds LocalBox
        {
            get { Vector3 s = Vector3.one * (2 * radius); s[direction] = Mathf.Max(height, 2 * radius); return new Bounds(center, s); }
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        public Vector3 linearVelocity { get; set; }
    }

    public struct LayerMask
    {
        private static readonly string[] names = new string[32];
        static LayerMask()
        {
            // Layer names come from this fixed table, unlike Unity, which reads them from the
            // project's layer settings; NameToLayer gives -1 and GetMask skips any name not in it.
            string[] known = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, null, "character", "piece", "terrain",
                "item", "ghost", "character_trigger", "static_solid", "piece_nonsolid", "character_net", "vehicle", "hitbox", "character_noenv",
                "Default_small", "character_ghost", "WaterVolume", "effect", "smoke", "viewblock" };
            Array.Copy(known, names, known.Length);
        }
        public static int NameToLayer(string name) => Array.IndexOf(names, name);
        public static int GetMask(params string[] layers)
        {
            int mask = 0;
            foreach (string n in layers) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = -1;
        public static bool queriesHitTriggers { get; set; } = true;

        internal static Vector3 Closest(Collider c, Vector3 p)
        {
            Bounds box = c.LocalBox;
            return c.transform.TransformPoint(box.ClosestPoint(c.transform.InverseTransformPoint(p)));
        }

        private static IEnumerable<Collider> Candidates(int mask, QueryTriggerInteraction q)
        {
            bool triggers = q == QueryTriggerInteraction.Collide || q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers;
            // Each query tests a collider only as its local box, unlike Unity, which tests the
            // collider's real shape.
            return Object.FindObjectsOfType<Collider>().Where(c => c.enabled && (mask & (1 << c.gameObject.layer)) != 0 && (triggers || !c.isTrigger));
        }

        // Slab test in the collider's local space, its box grown by the swept radius; the ray's t stays in world units.
        private static bool Cast(Collider c, Vector3 origin, Vector3 dir, float radius, float max, out RaycastHit hit)
        {
            hit = default;
            Transform t = c.transform;
            Matrix4x4 inv = t.worldToLocalMatrix;
            Vector3 o = inv.MultiplyPoint3x4(origin), d = inv.MultiplyVector(dir), s = t.lossyScale;
            Bounds box = c.LocalBox;
            Vector3 lo = box.min, hi = box.max;
            // Growing the box by the radius gives it square corners, so near edges a swept sphere
            // hits sooner than in Unity, whose sweep has rounded corners; dividing by each axis's
            // scale keeps the padding in world units.
            for (int i = 0; i < 3; i++) { float pad = s[i] != 0 ? radius / Mathf.Abs(s[i]) : 0; lo[i] -= pad; hi[i] += pad; }
            float tin = float.NegativeInfinity, tout = float.PositiveInfinity; int axis = -1; float sign = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-9f) { if (o[i] < lo[i] || o[i] > hi[i]) return false; continue; }
                float a = (lo[i] - o[i]) / d[i], b = (hi[i] - o[i]) / d[i];
                float near = Math.Min(a, b), far = Math.Max(a, b);
                if (near > tin) { tin = near; axis = i; sign = d[i] > 0 ? -1 : 1; }
                tout = Math.Min(tout, far);
            }
            // A cast that starts inside a collider does not report it, as the engine does.
            if (tin > tout || tin < 0 || tin > max || axis < 0) return false;
            Vector3 n = Vector3.zero; n[axis] = sign;
            Vector3 at = origin + dir * tin;
            hit = new RaycastHit { distance = tin, collider = c, normal = (t.rotation * n).normalized, point = radius > 0 ? Closest(c, at) : at };
            return true;
        }

        private static bool Nearest(Vector3 origin, Vector3 dir, float radius, float max, int mask, QueryTriggerInteraction q, out RaycastHit hit)
        {
            hit = default;
            float m = dir.magnitude;
            if (m < 1e-9f) return false;
            dir /= m;
            bool any = false;
            foreach (Collider c in Candidates(mask, q))
                if (Cast(c, origin, dir, radius, max, out RaycastHit h) && (!any || h.distance < hit.distance)) { hit = h; any = true; }
            return any;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Nearest(origin, direction, 0, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Linecast(start, end, out _, layerMask, queryTriggerInteraction);
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Nearest(start, end - start, 0, (end - start).magnitude, layerMask, queryTriggerInteraction, out hitInfo);
        // A swept capsule is taken as spheres swept from five points along its segment.
        public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default;
            bool any = false;
            for (int i = 0; i <= 4; i++)
                if (Nearest(Vector3.Lerp(point1, point2, i / 4f), direction, radius, maxDistance, layerMask, queryTriggerInteraction, out RaycastHit h)
                    && (!any || h.distance < hitInfo.distance)) { hitInfo = h; any = true; }
            return any;
        }
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Candidates(layerMask, queryTriggerInteraction).Where(c => (Closest(c, position) - position).sqrMagnitude <= radius * radius).ToArray();
    }
}
