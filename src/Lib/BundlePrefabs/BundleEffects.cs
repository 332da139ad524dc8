using UnityEngine;

namespace BundlePrefabs;

public static class BundleEffects
{
    // A copy of the bundle's effect, so the copy can be tinted or trimmed without touching the
    // bundle's own, kept inactive so each instance wakes only once it is placed and switched on
    public static GameObject Prepare(AssetBundle bundle, string name, string copyName = null)
    {
        var copy = Object.Instantiate(EmbeddedBundle.Prefab(bundle, name), PrefabBench.Holder, false);
        copy.name = copyName ?? name;
        copy.SetActive(false);
        return copy;
    }
}
