using System.Collections.Generic;
using EliteEquipment.Core;
using UnityEngine;

namespace EliteEquipment.Weapons;

/// <summary>Each weapon's recipe, made once and installed beside the recipe of the item it names.</summary>
public static class WeaponRecipes
{
    /// <summary>
    /// Each recipe is made once and then reused for every database it is installed into.
    /// </summary>
    private static readonly Dictionary<WeaponSet, Recipe> made = new();

    public static void Install(ObjectDB db)
    {
        if (db == null) return;
        foreach (var set in WeaponSets.All)
        {
            // A set whose item was not built, or whose Beside recipe is missing, gets no recipe.
            var beside = set.Item != null ? RecipeBeside.Find(db, set.Beside) : null;
            if (beside == null) continue;
            if (!made.TryGetValue(set, out var recipe))
                made[set] = recipe = RecipeBeside.Create(set.Item);
            // The module's On switch is passed with every install.
            RecipeBeside.Install(db, recipe, beside, set.Cost, WeaponsSettings.On);
        }
    }
}
