using System.Collections.Generic;
using UnityEngine;

namespace EliteEquipment.Boots;

public static class BootSets
{
    private static readonly List<BootSet> all = [];

    public static IReadOnlyList<BootSet> All => all;

    /// <summary>
    /// Registers the plug-in's own boots for one of its trousers; they are built once the
    /// trousers are in a prefab list
    /// </summary>
    public static void AddOwn(string key, string trousersPrefab, Sprite? bootsIcon, Sprite? trousersIcon,
        Texture2D? legs, Texture2D? legsBump)
    {
        // A key comes once, or its boots would be listed twice under one prefab name
        if (all.Exists(set => set.Key == key))
        {
            return;
        }

        all.Add(new()
        {
            Key       = key,
            Trousers  = trousersPrefab,
            BootsIcon = bootsIcon,
            SplitIcon = trousersIcon,
            Legs      = legs,
            LegsBump  = legsBump
        });
    }
}
