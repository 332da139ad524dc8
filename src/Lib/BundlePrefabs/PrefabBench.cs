using System.Reflection;
using UnityEngine;

namespace BundlePrefabs;

// New prefabs are made here, out of the world, until the game registers them
public static class PrefabBench
{
    private static GameObject bench;

    private static readonly MethodInfo memberwise =
        typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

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
        copy.name = name;

        // The engine copies item data already; this makes sure of it, since the copy's name,
        // icons and stats are rewritten and must never reach the game's item
        var game = source.GetComponent<ItemDrop>()?.m_itemData;
        var data = copy.GetComponent<ItemDrop>()?.m_itemData;
        if (game != null && data != null)
        {
            if (ReferenceEquals(data, game)) copy.GetComponent<ItemDrop>().m_itemData = data = Clone(data);
            if (data.m_shared != null && ReferenceEquals(data.m_shared, game.m_shared)) data.m_shared = Clone(data.m_shared);
        }
        return copy;
    }

    private static T Clone<T>(T data) => (T)memberwise.Invoke(data, null);
}
