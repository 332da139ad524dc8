/*
 * Adds a recipe to an ObjectDB for each made caster item, the Hearthsong spell item and each
 * caster food. Each recipe copies the crafting station, repair station, station level and sort
 * weight from the game recipe for a named neighbour item. Install runs after ObjectDB.Awake and
 * CopyOtherDB, and again through Refresh when the switch changes. Recipes are cached by item name,
 * so every run updates the same Recipe objects instead of adding new ones.
 */
using System;
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

namespace EliteEquipment.Casters
{
    /// <summary>
    /// Puts the caster line on the game's recipe list. A cost item the game lacks is left out
    /// with a warning and the recipe keeps the rest.
    /// </summary>
    public static class CasterRecipes
    {
        /// <summary>
        /// Keyed by item name, so one Recipe object is shared by every database it is added to.
        /// </summary>
        private static readonly Dictionary<string, Recipe> made = new Dictionary<string, Recipe>();
        private static readonly GearCost[] HearthsongCost = {
            new GearCost("Raspberry", 5, 0), new GearCost("Honey", 2, 0), new GearCost("Dandelion", 3, 0), };

        public static void Refresh()
        {
            Install(ObjectDB.instance);
        }

        public static void Install(ObjectDB db)
        {
            if (db == null) { return; }
            foreach (GearPiece piece in CasterGear.All) { Add(db, piece.Item, piece.RecipeBeside, piece.Cost); }
            GameObject hearthsong = db.GetItemPrefab(Spells.Hearthsong.Item);
            // Hearthsong's recipe sits beside the wand's recipe.
            Add(db, hearthsong, CasterGear.Wand.RecipeBeside, HearthsongCost);
            foreach (FoodPiece food in CasterFood.All) { Add(db, food.Item, food.RecipeBeside, food.Cost, food.Makes); }
        }

        private static void Add(ObjectDB db, GameObject item, string beside, GearCost[] cost, int makes = 1)
        {
            // The item takes the first recipe whose item is named by RecipeBeside. If the item was
            // not built or no such recipe exists, the item gets no recipe at all.
            Recipe station = item != null
                ? db.m_recipes.Find(delegate (Recipe r) { return r != null && r.m_item != null && r.m_item.name == beside; }) : null;
            if (station == null) { return; }

            Recipe mine = RecipeOf(item);
            mine.m_amount = makes;
            mine.m_craftingStation = station.m_craftingStation;
            mine.m_repairStation = station.m_repairStation;
            mine.m_minStationLevel = station.m_minStationLevel;
            mine.m_listSortWeight = station.m_listSortWeight;
            // Resources are only built while the array is empty. If every cost item is missing,
            // the array stays empty and the next Install tries again.
            if (mine.m_resources == null || mine.m_resources.Length == 0) { mine.m_resources = Cost(db, item.name, cost); }
            // When the switch is off, or the neighbour recipe is disabled or has no station, the
            // recipe stays in the list but cannot be crafted.
            mine.m_enabled = CastersSettings.On && station.m_enabled && station.m_craftingStation != null;
            if (!db.m_recipes.Contains(mine)) { db.m_recipes.Add(mine); }
        }

        private static Recipe RecipeOf(GameObject item)
        {
            Recipe known;
            if (made.TryGetValue(item.name, out known)) { return known; }
            Recipe crafted = ScriptableObject.CreateInstance<Recipe>();
            crafted.name = "Recipe_" + item.name;
            crafted.m_item = item.GetComponent<ItemDrop>();
            crafted.m_amount = 1;
            made[item.name] = crafted;
            return crafted;
        }

        private static Piece.Requirement[] Cost(ObjectDB db, string item, GearCost[] cost)
        {
            List<Piece.Requirement> need = new List<Piece.Requirement>();
            foreach (GearCost part in cost)
            {
                ItemDrop drop = db.GetItemPrefab(part.Item)?.GetComponent<ItemDrop>();
                if (drop != null) { need.Add(new Piece.Requirement { m_resItem = drop, m_amount = part.Amount, m_amountPerLevel = part.PerLevel, m_recover = true }); }
                else { Plugin.Log.LogWarning("EliteEquipment: the game has no " + part.Item + "; " + item + " costs none"); }
            }
            return need.ToArray();
        }

        [HarmonyPatch(typeof(ObjectDB), "Awake")]
        private static class DatabasePatch
        {
            [HarmonyPostfix]
            [HarmonyPriority(Priority.High)]
            private static void Postfix(ObjectDB __instance)
            {
                Install(__instance);
            }
        }

        [HarmonyPatch(typeof(ObjectDB), "CopyOtherDB")]
        private static class CopyPatch
        {
            [HarmonyPostfix]
            [HarmonyPriority(Priority.High)]
            private static void Postfix(ObjectDB __instance)
            {
                Install(__instance);
            }
        }
    }
}
