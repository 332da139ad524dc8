/*
 * Prepare must run first. For each named item, it records the prefab's current icon array and a
 * remade array of the same length loaded from the bundle. Only items with a complete remade set
 * enter the two dictionaries, which share the same keys. Apply then passes those names to
 * ItemCopies.Copies.Apply and sets each copy's shared icons to the remade array or the recorded
 * original.
 */
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

namespace EliteEquipment.Core
{
    // Swaps the named items' icons in every live item for remade ones loaded from our
    // bundle, and swaps back to the original arrays when off. An item without a full set
    // of remade icons keeps its own.
    public sealed class GameIcons
    {
        private const string Prefix = "ee_icon_";
        private readonly string[] items;
        private readonly Dictionary<string, Sprite[]> originals = new Dictionary<string, Sprite[]>();
        private readonly Dictionary<string, Sprite[]> remade = new Dictionary<string, Sprite[]>();

        public GameIcons(params string[] items)
        {
            this.items = items;
        }

        public void Prepare(List<GameObject> prefabs, AssetBundle bundle)
        {
            // With no graphics device, such as a headless server, nothing is recorded, so Apply
            // later does nothing.
            if (SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.Null)
            {
                return;
            }
            foreach (string name in items)
            {
                Sprite[] current = prefabs.Find(p => p != null && p.name == name)?
                    .GetComponent<ItemDrop>()?.m_itemData.m_shared.m_icons;
                // A prefab that is not found, or has no ItemDrop, skips Remade and takes the
                // warning path.
                Sprite[] made = current == null ? null : Remade(bundle, name, current.Length);
                if (made == null)
                {
                    Plugin.Log.LogWarning($"EliteEquipment: no remade icons for the game's {name}; it keeps its own");
                    continue;
                }
                originals[name] = current;
                remade[name] = made;
            }
        }

        public void Apply(bool on)
        {
            // Names skipped in Prepare are never touched here.
            if (originals.Count > 0)
            {
                ItemCopies.Copies.Apply(originals.Keys, (name, shared) =>
                    shared.m_icons = on ? remade[name] : originals[name]);
            }
        }

        private static Sprite[] Remade(AssetBundle bundle, string name, int count)
        {
            // Always at least one slot, so an empty icon array still looks for one asset. A single
            // icon is loaded as ee_icon_<name>; three icons load ee_icon_<name>_0 to _2. Any
            // missing asset rejects the whole set.
            Sprite[] icons = new Sprite[Mathf.Max(1, count)];
            for (int i = 0; i < icons.Length; i++)
            {
                icons[i] = bundle.LoadAsset<Sprite>(count > 1
                    ? $"{Prefix}{name}_{i}"
                    : Prefix + name);
                if (icons[i] == null)
                {
                    return null;
                }
            }
            return icons;
        }
    }
}
