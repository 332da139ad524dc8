// Stand-in for the Unity engine: Instantiate's copy, done like the engine's serialisation (fields by reflection).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static T Instantiate<T>(T original, Transform parent, bool worldSpace, Vector3? pos, Quaternion? rot) where T : Object
        {
            // Like Unity, a null or destroyed original throws an ArgumentException with this same
            // message.
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (!(original is GameObject) && !(original is Component))
            {
                Object asset = New<Object>(original.GetType());
                map[original] = asset;
                CopyFields(original, asset, map);
                asset.objName = original.name + "(Clone)";
                return (T)asset;
            }
            GameObject src = original as GameObject ?? ((Component)(Object)original).gameObject;
            GameObject root = Shell(src, null, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
            root.objName = src.name + "(Clone)";
            Transform rt = root.transform, st = src.transform;
            // The copy is placed before any script wakes, so Awake sees its final place.
            if (parent != null) { rt.parentT = parent; parent.children.Add(rt); }
            if (pos.HasValue) { rt.position = pos.Value; rt.rotation = rot.Value; }
            else if (worldSpace || parent == null)
            {
                rt.position = st.position; rt.rotation = st.rotation;
                Vector3 ws = st.lossyScale, ps = parent != null ? parent.lossyScale : Vector3.one;
                rt.ls = new Vector3(ps.x != 0 ? ws.x / ps.x : ws.x, ps.y != 0 ? ws.y / ps.y : ws.y, ps.z != 0 ? ws.z / ps.z : ws.z);
            }
            Lifecycle.Refresh(root);
            return (T)map[original];
        }

        // Builds the copied objects and empty components (nothing wakes yet).
        private static GameObject Shell(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var g = new GameObject(src.name, parent, src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes)
            {
                layer = src.layer, tag = src.tag
            };
            g.selfActive = src.selfActive;
            map[src] = g;
            Transform s = src.transform, t = g.transform;
            map[s] = t;
            t.lp = s.lp; t.lr = s.lr; t.ls = s.ls;
            if (s is RectTransform sr && t is RectTransform tr) { tr.aMin = sr.aMin; tr.aMax = sr.aMax; tr.pv = sr.pv; tr.ap = sr.ap; tr.sd = sr.sd; }
            foreach (Component c in src.comps.Skip(1))
            {
                if (!Object.Alive(c)) continue;
                Component copy = New<Component>(c.GetType());
                g.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in s.children.ToList()) Shell(child.go, t, map);
            return g;
        }

        private static T New<T>(Type type) where T : class
        {
            bool plain = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
            return (T)(plain ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type));
        }

        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new();
        private static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType)));
            return fieldCache[type] = list.ToArray();
        }

        /// <summary>
        /// Unity's Instantiate copies only serialised fields: public or marked SerializeField, of
        /// types the engine can serialise. This stub copies every instance field that is not
        /// NonSerialized and not a delegate, including private ones and dictionaries, which Unity
        /// would leave as the constructor set them.
        /// </summary>
        private static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in Fields(src.GetType())) f.SetValue(dst, Map(f.GetValue(src), map));
        }

        private static readonly Dictionary<Type, bool> deepStruct = new();
        private static bool Immutable(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t.IsPointer;
        private static bool NeedsDeep(Type t)
        {
            if (Immutable(t)) return false;
            if (deepStruct.TryGetValue(t, out bool d)) return d;
            deepStruct[t] = false;
            return deepStruct[t] = Fields(t).Any(f => !f.FieldType.IsValueType ? !Immutable(f.FieldType) : NeedsDeep(f.FieldType));
        }

        // Engine objects map to their copies (or stay); plain data is copied once per Instantiate.
        private static object Map(object v, Dictionary<object, object> map)
        {
            if (v == null || v is Delegate) return v is Delegate ? null : v;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            Type t = v.GetType();
            if (Immutable(t)) return v;
            if (t.IsValueType) { if (NeedsDeep(t)) CopyFields(v, v, map); return v; }
            // Shared references among plain objects stay shared in the copy through this map;
            // Unity's default serialisation copies such objects by value, so a shared one becomes
            // separate copies.
            if (map.TryGetValue(v, out var seen)) return seen;
            if (v is Array a)
            {
                if (a.Rank != 1) return a.Clone();
                Array c = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = c;
                for (int i = 0; i < a.Length; i++) c.SetValue(Map(a.GetValue(i), map), i);
                return c;
            }
            if (v is IDictionary dict)
            {
                object cmp = t.GetProperty("Comparer")?.GetValue(v);
                var copy = (IDictionary)(cmp != null && t.GetConstructor(new[] { cmp.GetType().GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEqualityComparer<>)) ?? typeof(object) }) != null
                    ? Activator.CreateInstance(t, cmp) : Activator.CreateInstance(t));
                map[v] = copy;
                foreach (DictionaryEntry e in dict) { object k = Map(e.Key, map); if (k != null) copy[k] = Map(e.Value, map); }
                return copy;
            }
            MethodInfo add = v is IEnumerable ? t.GetMethods().FirstOrDefault(mi => mi.Name == "Add" && mi.GetParameters().Length == 1) : null;
            if (add != null && t.GetConstructor(Type.EmptyTypes) != null)
            {
                object copy = Activator.CreateInstance(t);
                map[v] = copy;
                foreach (object item in (IEnumerable)v) add.Invoke(copy, new[] { Map(item, map) });
                return copy;
            }
            // Other library objects (types, comparers, random sources...) are shared, as they hold no game data.
            if (t.Assembly == typeof(object).Assembly || t.Namespace != null && t.Namespace.StartsWith("System")) return v;
            object clone = New<object>(t);
            map[v] = clone;
            CopyFields(v, clone, map);
            return clone;
        }
    }
}
