// Stand-in for the Unity engine: AssetBundle, reading the placeholder text form of the plug-in's bundles.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        private readonly List<Object> assets = new();
        private static GameObject holder;
        private AssetBundle() { }

        // Prefabs live under one inactive object, so they never wake or show up in the scene.
        private static Transform Holder
        {
            get
            {
                if (holder == null) { holder = new GameObject("AssetBundle prefabs"); holder.SetActive(false); }
                return holder.transform;
            }
        }

        /// <summary>
        /// Unity reads binary bundle files; this stub reads only its own text layout. Unity also
        /// refuses a bundle whose files are already loaded and returns null; this stub builds a
        /// new, separate bundle on every call.
        /// </summary>
        public static AssetBundle LoadFromMemory(byte[] data)
        {
            if (data == null || data.Length == 0 || Array.IndexOf(data, (byte)0) >= 0) return null;
            string text;
            try { text = new UTF8Encoding(false, true).GetString(data); }
            catch (DecoderFallbackException) { return null; }
            var bundle = new AssetBundle();
            var parts = new List<Transform>(); // the last part seen at each depth
            foreach (string raw in text.Replace("\r", "").Split('\n'))
            {
                if (raw.Trim().Length == 0 || raw.TrimStart().StartsWith("#")) continue;
                int indent = raw.Length - raw.TrimStart(' ').Length;
                string line = raw.Trim();
                if (indent == 0) { parts.Clear(); bundle.Top(line, parts); continue; }
                int depth = indent / 2;
                if (depth < 1 || depth > parts.Count) { Debug.LogWarning($"AssetBundle: part out of place: '{line}'"); continue; }
                Split(line, out string name, out string comps);
                var part = new GameObject(name, parts[depth - 1], Type.EmptyTypes);
                AddParts(part, comps);
                parts.RemoveRange(depth, parts.Count - depth);
                parts.Add(part.transform);
            }
            return bundle.assets.Count > 0 ? bundle : null;
        }

        private void Top(string line, List<Transform> parts)
        {
            int space = line.IndexOf(' ');
            string type = space < 0 ? line : line.Substring(0, space), rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            switch (type)
            {
                case "GameObject":
                    Split(rest, out string name, out string comps);
                    var go = new GameObject(name, Holder, Type.EmptyTypes);
                    AddParts(go, comps);
                    assets.Add(go);
                    parts.Add(go.transform);
                    break;
                case "Sprite": assets.Add(Sprite.Create(rest)); break;
                case "Texture2D": assets.Add(new Texture2D(rest)); break;
                case "Material": assets.Add(new Material(rest)); break;
                case "AnimationClip":
                    int last = rest.LastIndexOf(' ');
                    if (last > 0 && float.TryParse(rest.Substring(last + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out float length))
                        assets.Add(new AnimationClip(rest.Substring(0, last).Trim(), length));
                    else assets.Add(new AnimationClip(rest));
                    break;
                default: Debug.LogWarning($"AssetBundle: unknown asset type '{type}'"); break;
            }
        }

        private static void Split(string line, out string name, out string comps)
        {
            int at = line.IndexOf(": ", StringComparison.Ordinal);
            if (at < 0 && line.EndsWith(":")) at = line.Length - 1;
            name = at < 0 ? line.Trim() : line.Substring(0, at).Trim();
            comps = at < 0 ? "" : line.Substring(Math.Min(line.Length, at + 2));
        }

        private static void AddParts(GameObject go, string comps)
        {
            foreach (string c in comps.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0))
            {
                if (c == "Mesh")
                {
                    go.AddComponent<MeshFilter>().sharedMesh = Mesh.CreateCube(go.name);
                    go.AddComponent<MeshRenderer>().sharedMaterial = new Material(go.name + "_mat");
                }
                else if (c == "Skinned")
                {
                    var skin = go.AddComponent<SkinnedMeshRenderer>();
                    skin.sharedMesh = Mesh.CreateCube(go.name);
                    skin.sharedMaterial = new Material(go.name + "_mat");
                }
                else if (ComponentType(c) is Type t) go.AddComponent(t);
                else Debug.LogWarning($"AssetBundle: unknown component '{c}' on '{go.name}'");
            }
        }

        private static readonly Dictionary<string, Type> types = new();
        private static Type ComponentType(string name)
        {
            if (types.TryGetValue(name, out Type found)) return found;
            found = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => { try { return a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .Where(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && (t.Name == name || t.FullName == name))
                .OrderBy(t => t.Assembly == typeof(Component).Assembly ? 0 : 1).FirstOrDefault();
            if (found != null) types[name] = found;
            return found;
        }

        private Object Find(string name, Type type)
        {
            if (name == null) return null;
            // Engine-style paths ("assets/x/name.prefab") match by their file name too.
            string shortName = System.IO.Path.GetFileNameWithoutExtension(name);
            foreach (Object a in assets.Where(Alive))
            {
                if (!a.name.Equals(name, StringComparison.OrdinalIgnoreCase) && !a.name.Equals(shortName, StringComparison.OrdinalIgnoreCase)) continue;
                if (type.IsInstanceOfType(a)) return a;
                if (a is GameObject g && typeof(Component).IsAssignableFrom(type) && g.GetComponent(type) is Component c) return c;
            }
            return null;
        }
        public T LoadAsset<T>(string name) where T : Object => (T)Find(name, typeof(T));
    }
}
