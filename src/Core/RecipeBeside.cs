/*
 * Builds a recipe for an item and installs it into ObjectDB next to an existing "beside" recipe,
 * copying that recipe's crafting and repair stations, minimum station level and sort weight. Find
 * locates the beside recipe by item name, Create makes a new one-unit recipe, and Install fills it
 * and adds it to db.m_recipes. The cost joins the given parts with the beside recipe's
 * upgrade-only resources.
 */
using UnityEngine;
using Object = UnityEngine.Object;

namespace EliteEquipment.Core
{
    /// <summary>One part of a recipe.</summary>
    public readonly struct RecipePart
    {
/// <summary>Gets the Item.</summary>

        public readonly string Item;
/// <summary>Gets the Amount.</summary>
        public readonly int Amount;
/// <summary>Gets the PerLevel.</summary>
        public readonly int PerLevel;

        public RecipePart(string item, int amount, int perLevel)
        {
            Item = item;
            Amount = amount;
            PerLevel = perLevel;
        }
    }

    /// <summary>Methods for recipe Beside.</summary>
    public static class RecipeBeside
    {
        /// <summary>Finds one.</summary>
        /// <param name="db">The db.</param>
        /// <param name="item">The item.</param>
        /// <returns>The result.</returns>
        public static Recipe Find(ObjectDB db, string item)
        {
            // Returns the first recipe whose item prefab name matches exactly, or null. Entries
            // with no item are skipped.
            return db.m_recipes.Find(r => r != null && r.m_item != null && r.m_item.name == item);
        }

        /// <summary>Creates one.</summary>
        /// <param name="item">The item.</param>
        /// <returns>The result.</returns>
        public static Recipe Create(GameObject item)
        {
            // Recipe is a ScriptableObject, so it is made through CreateInstance.
            Recipe recipe = ScriptableObject.CreateInstance<Recipe>();
            // This name also appears in Cost's warnings.
            recipe.name = "Recipe_" + item.name;
            recipe.m_item = item.GetComponent<ItemDrop>();
            recipe.m_amount = 1;
            return recipe;
        }

        /// <summary>Performs install.</summary>
        /// <param name="db">The db.</param>
        /// <param name="recipe">The recipe.</param>
        /// <param name="beside">The beside.</param>
        /// <param name="cost">The cost.</param>
        /// <param name="on">Enabled.</param>
        public static void Install(
            ObjectDB db,
            Recipe recipe,
            Recipe beside,
            RecipePart[] cost,
            bool on)
        {
            recipe.m_craftingStation = beside.m_craftingStation;
            recipe.m_repairStation = beside.m_repairStation;
            recipe.m_minStationLevel = beside.m_minStationLevel;
            recipe.m_listSortWeight = beside.m_listSortWeight;
            recipe.m_resources = Cost(db, cost, beside, recipe.name);
            // Enabled only when asked, when the beside recipe is enabled and when it has a
            // crafting station. A beside recipe with no station leaves this one disabled even when
            // on is true.
            recipe.m_enabled = on && beside.m_enabled && beside.m_craftingStation != null;

            // The Contains check lets Install run again on the same recipe without adding a
            // duplicate, while still rewriting its fields and cost.
            if (!db.m_recipes.Contains(recipe))
            {
                db.m_recipes.Add(recipe);
            }
        }

        // Our own parts first, then the upgrader resources of the recipe beside. A part
        // the game does not know is left out with a warning.
        private static Piece.Requirement[] Cost(
            ObjectDB db, RecipePart[] parts, Recipe beside, string name)
        {
            System.Collections.Generic.List<Piece.Requirement> costs
                = new System.Collections.Generic.List<Piece.Requirement>();
            foreach (RecipePart part in parts)
            {
                // A part such as (X, 5, 2) becomes a requirement with amount 5 and per-level
                // amount 2, marked for recovery, if the db knows X.
                ItemDrop item = db.GetItemPrefab(part.Item)?.GetComponent<ItemDrop>();
                if (item != null)
                {
                    costs.Add(new Piece.Requirement
                    {
                        m_resItem = item,
                        m_amount = part.Amount,
                        m_amountPerLevel = part.PerLevel,
                        m_recover = true
                    });
                }
                else
                {
                    Plugin.Log.LogWarning(
                        $"EliteEquipment: the game has no {part.Item}; {name} costs none");
                }
            }
            // Only entries flagged m_upgraderResource are taken, each copied into a new
            // Requirement instead of reusing the beside recipe's object. A null m_resources counts
            // as empty.
            foreach (Piece.Requirement cost in beside.m_resources ?? new Piece.Requirement[0])
            {
                if (cost != null && cost.m_resItem != null && cost.m_upgraderResource)
                {
                    costs.Add(new Piece.Requirement
                    {
                        m_resItem = cost.m_resItem,
                        m_amount = cost.m_amount,
                        m_amountPerLevel = cost.m_amountPerLevel,
                        m_upgraderResource = true,
                        m_recover = cost.m_recover
                    });
                }
            }
            return costs.ToArray();
        }
    }
}
