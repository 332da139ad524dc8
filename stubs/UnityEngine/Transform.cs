// Stand-in for the Unity engine: Transform and RectTransform with real parent/child maths.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal List<Transform> children = new();
        [NonSerialized] internal Vector3 lp;
        [NonSerialized] internal Quaternion lr = Quaternion.identity;
        [NonSerialized] internal Vector3 ls = Vector3.one;

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = Quaternion.Normalize(value); }
        public Vector3 localScale { get => ls; set => ls = value; }

        public Matrix4x4 localToWorldMatrix => parentT == null ? Matrix4x4.TRS(lp, lr, ls) : parentT.localToWorldMatrix * Matrix4x4.TRS(lp, lr, ls);
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;
        public Vector3 position
        {
            get => parentT == null ? lp : parentT.localToWorldMatrix.MultiplyPoint3x4(lp);
            set => lp = parentT == null ? value : parentT.worldToLocalMatrix.MultiplyPoint3x4(value);
        }
        public Quaternion rotation
        {
            get => parentT == null ? lr : parentT.rotation * lr;
            set => lr = Quaternion.Normalize(parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value);
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        /// <summary>
        /// Multiplies scales axis by axis, ignoring rotation between parent and child; Unity takes
        /// lossyScale from the world matrix, where a rotated child under a non-uniformly scaled
        /// parent mixes the axes.
        /// </summary>
        public Vector3 lossyScale => parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls);
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }

        public Vector3 TransformPoint(Vector3 point) => localToWorldMatrix.MultiplyPoint3x4(point);
        public Vector3 InverseTransformPoint(Vector3 point) => worldToLocalMatrix.MultiplyPoint3x4(point);

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == parentT) return;
            for (Transform t = parent; t != null; t = t.parentT) if (t == this) return; // no cycles
            Vector3 wp = position, sc = lossyScale; Quaternion wr = rotation;
            bool wasActive = go != null && go.activeInHierarchy;
            parentT?.children.Remove(this);
            parentT = parent;
            parent?.children.Add(this);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
                ls = new Vector3(ps.x != 0 ? sc.x / ps.x : sc.x, ps.y != 0 ? sc.y / ps.y : sc.y, ps.z != 0 ? sc.z / ps.z : sc.z);
            }
            if (go != null && !go.destroyed && go.activeInHierarchy != wasActive) Lifecycle.Refresh(go);
        }

        // Each path part names a direct child, as the engine does.
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                t = t.children.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
        /// <summary>
        /// Enumerates a copy of the child list, so a foreach that reparents children still visits
        /// each one; Unity's enumerator reads the live list by index and skips some.
        /// </summary>
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        // AddComponent<RectTransform> on a plain object swaps its transform in place.
        internal void BecomeRect()
        {
            var r = new RectTransform { parentT = parentT, children = children, lp = lp, lr = lr, ls = ls };
            if (parentT != null) parentT.children[parentT.children.IndexOf(this)] = r;
            foreach (Transform c in children) c.parentT = r;
            r.go = go;
            go.comps[0] = r;
            destroyed = true;
        }
    }

    public sealed class RectTransform : Transform
    {
        [NonSerialized] internal Vector2 aMin = new(0.5f, 0.5f), aMax = new(0.5f, 0.5f), pv = new(0.5f, 0.5f), ap, sd = new(100, 100);
        public Vector2 anchorMin { get => aMin; set => aMin = value; }
        public Vector2 anchorMax { get => aMax; set => aMax = value; }
        public Vector2 pivot { get => pv; set => pv = value; }
        public Vector2 anchoredPosition { get => ap; set => ap = value; }
        public Vector2 sizeDelta { get => sd; set => sd = value; }
        private Rect ParentRect => parentT is RectTransform p ? p.rect : new Rect(0, 0, 0, 0);
        // Width = parent width * (anchorMax - anchorMin) + sizeDelta; a root is its sizeDelta.
        public Rect rect
        {
            get
            {
                Rect pr = ParentRect;
                float w = pr.width * (aMax.x - aMin.x) + sd.x, h = pr.height * (aMax.y - aMin.y) + sd.y;
                return new Rect(-pv.x * w, -pv.y * h, w, h);
            }
        }
        // offsetMin/offsetMax: the rect's lower-left/upper-right corners relative to the anchors.
        public Vector2 offsetMin
        {
            get => ap - Vector2.Scale(sd, pv);
            set { Vector2 d = value - offsetMin; sd -= d; ap += Vector2.Scale(d, Vector2.one - pv); }
        }
        public Vector2 offsetMax
        {
            get => ap + Vector2.Scale(sd, Vector2.one - pv);
            set { Vector2 d = value - offsetMax; sd += d; ap += Vector2.Scale(d, pv); }
        }
    }
}
