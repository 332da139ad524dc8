using System;
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

namespace EliteEquipment.Core
{
    // Every live copy of a game item's shared data, by prefab name: the item database's prefab,
    // the scene's, and each item the world has woken. The engine copies shared data with each
    // item, so changing the prefab alone would miss the items already out in the world.
    public sealed class ItemCopies
    {
        private const string Clone = "(Clone)";

        public static ItemCopies Copies { get; } = new ItemCopies();

        private readonly Dictionary<string, List<ItemDrop>> woken = new Dictionary<string, List<ItemDrop>>();

        /// <summary>
        /// Calls change once for each distinct shared data of each name; copies that share one
        /// object are changed once.
        /// </summary>
        public void Apply(IEnumerable<string> names, Action<string, ItemDrop.ItemData.SharedData> change)
        {
            HashSet<object> done = new HashSet<object>(ReferenceEqualityComparer.Instance);
            foreach (string name in names)
            {
                List<GameObject> items = new List<GameObject>
                {
                    ObjectDB.instance != null ? ObjectDB.instance.GetItemPrefab(name) : null,
                    ZNetScene.instance != null ? ZNetScene.instance.GetPrefab(name) : null
                };
                if (woken.TryGetValue(name, out List<ItemDrop> drops))
                {
                    drops.RemoveAll(d => d == null);
                    items.AddRange(drops.ConvertAll(d => d.gameObject));
                }
                foreach (GameObject item in items)
                {
                    var shared = item != null ? item.GetComponent<ItemDrop>()?.m_itemData?.m_shared : null;
                    if (shared != null && done.Add(shared)) change(name, shared);
                }
            }
        }

        internal void Woke(ItemDrop drop)
        {
            // A world item is named after its prefab plus "(Clone)".
            string name = drop.name.EndsWith(Clone, StringComparison.Ordinal)
                ? drop.name.Substring(0, drop.name.Length - Clone.Length)
                : drop.name;
            if (!woken.TryGetValue(name, out List<ItemDrop> drops)) woken[name] = drops = new List<ItemDrop>();
            // Destroyed items are dropped here too, so a name's list holds only what lives.
            drops.RemoveAll(d => d == null);
            if (!drops.Contains(drop)) drops.Add(drop);
        }
    }

    [HarmonyPatch(typeof(ItemDrop), "Awake")]
    public static class ItemDropAwakePatch
    {
        [HarmonyPostfix]
        public static void Postfix(ItemDrop __instance)
        {
            ItemCopies.Copies.Woke(__instance);
        }
    }
}
