/*
 * Loads the casters' asset bundles from the assembly's embedded resources on first request, caches
 * them by name and hands out prefabs, textures and sprites from them. A bundle that fails to load
 * is logged once and cached as null, so every later request for it returns null without retrying.
 * A loaded bundle that lacks an asset logs on each request: an error for prefabs and a warning for
 * textures and sprites.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EliteEquipment.Casters
{
    public static class CasterBundles
    {
        public const string Spells = "ee_spells_meadows";
        public const string Effects = "ee_casterfx_meadows";

        private static readonly Dictionary<string, AssetBundle> loaded = new Dictionary<string, AssetBundle>();

        public static AssetBundle Get(string name)
        {
            if (loaded.TryGetValue(name, out AssetBundle bundle)) return bundle;

            try
            {
                bundle = BundlePrefabs.EmbeddedBundle.Load(typeof(CasterBundles).Assembly, name);
            }
            catch (Exception e)
            {
                Plugin.Log.LogError("EliteEquipment: the casters' bundle " + name + " is missing: " + e.Message);
                bundle = null;
            }

            // The null from a failed load is stored as well, and that is what stops the load being
            // retried.
            loaded[name] = bundle;
            return bundle;
        }

        public static GameObject Prefab(string bundle, string asset)
        {
            AssetBundle loadedBundle = Get(bundle);
            GameObject prefab = loadedBundle != null ? loadedBundle.LoadAsset<GameObject>(asset) : null;
            // Logs only when the bundle loaded, since a missing bundle was already reported by
            // Get.
            if (loadedBundle != null && prefab == null)
                Plugin.Log.LogError("EliteEquipment: the bundle " + bundle + " has no " + asset);
            return prefab;
        }

        public static Texture2D Texture(string bundle, string asset)
        {
            AssetBundle loadedBundle = Get(bundle);
            Texture2D texture = loadedBundle != null ? loadedBundle.LoadAsset<Texture2D>(asset) : null;
            if (loadedBundle != null && texture == null)
                Plugin.Log.LogWarning("EliteEquipment: the bundle " + bundle + " has no texture " + asset);
            return texture;
        }

        public static Sprite Sprite(string bundle, string asset)
        {
            AssetBundle loadedBundle = Get(bundle);
            Sprite sprite = loadedBundle != null ? loadedBundle.LoadAsset<Sprite>(asset) : null;
            if (loadedBundle != null && sprite == null)
                Plugin.Log.LogWarning("EliteEquipment: the bundle " + bundle + " has no sprite " + asset);
            return sprite;
        }
    }
}
