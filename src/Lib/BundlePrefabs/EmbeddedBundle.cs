using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace BundlePrefabs;

// The plug-in's art ships inside its own assembly, as resources named "Bundles.<name>"
public static class EmbeddedBundle
{
    // The engine will not load one bundle twice, so each name is read once
    private static readonly Dictionary<string, AssetBundle> loaded = [];

    public static AssetBundle Load(Assembly assembly, string name)
    {
        if (loaded.TryGetValue(name, out var bundle) && bundle != null) return bundle;

        using var stream = assembly.GetManifestResourceStream("Bundles." + name)
            ?? throw new FileNotFoundException($"the bundle {name} is not embedded in {assembly.GetName().Name}");
        using var bytes = new MemoryStream();
        stream.CopyTo(bytes);

        bundle = AssetBundle.LoadFromMemory(bytes.ToArray());
        if (bundle == null) throw new InvalidDataException($"the bundle {name} could not be read");
        // Named, so a missing asset can say which bundle it was asked of
        bundle.name = name;
        return loaded[name] = bundle;
    }

    public static GameObject Prefab(AssetBundle bundle, string asset)
    {
        var prefab = bundle != null ? bundle.LoadAsset<GameObject>(asset) : null;
        if (prefab == null) throw new KeyNotFoundException($"the bundle {bundle?.name} has no prefab {asset}");
        return prefab;
    }
}
