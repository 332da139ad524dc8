/*
 * Installs a recipe for each built shield beside the recipe of the game shield its set names,
 * passing the shields setting so each install follows the switch.
 */
using System.Collections.Generic;
using EliteEquipment.Core;

namespace EliteEquipment.Shields;

// Every shield its own recipe, crafted beside the game shield it names
public static class ShieldRecipes
{
    private static readonly Dictionary<ShieldSet, Recipe> made = [];

    public static void Install(ObjectDB db)
    {
        if (db == null)
        {
            return;
        }

        foreach (var set in ShieldSets.All)
        {
            if (set.Item == null)
            {
                continue;
            }

            var anchor = RecipeBeside.Find(db, set.Shield);

            if (anchor == null)
            {
                continue;
            }

            // One Recipe per set, created on first install and reused for every later database.
            if (!made.TryGetValue(set, out var recipe))
            {
                made[set] = recipe = RecipeBeside.Create(set.Item);
            }

            RecipeBeside.Install(db, recipe, anchor, set.Cost, ShieldsSettings.On);
        }
    }
}
