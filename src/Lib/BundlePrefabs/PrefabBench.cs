using UnityEngine;

namespace BundlePrefabs;

// New prefabs are made here, out of the world, until the game registers them
public static class PrefabBench
{
    private static GameObject bench;

    // Inactive, so nothing placed under it wakes (no Awake, no network view) or shows
    internal static Transform Holder
    {
        get
        {
            // Made again if a world teardown destroyed it
            if (bench == null)
            {
                bench = new GameObject("EliteEquipment_PrefabBench");
                bench.SetActive(false);
                Object.DontDestroyOnLoad(bench);
            }
            return bench.transform;
        }
    }

    public static GameObject Copy(GameObject source, string name)
    {
        var copy = Object.Instantiate(source, Holder, false);
        // The engine's copy deep-copies the item data, so renaming or restating the copy never
        // reaches the game's item
        copy.name = name;
        return copy;
    }
}
