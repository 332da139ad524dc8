/*
 * Builds the caster items from the game's own prefabs and adds them to the prefab lists the game
 * reads at startup. Harmony prefixes on ZNetScene.Awake, ObjectDB.Awake and CopyOtherDB pass their
 * lists to Prepare before the original method runs. Items are built once, from the first list that
 * holds the probe prefab, and the wand bolt is built once, only from the scene's list. Later calls
 * only append made objects the list lacks. Every build step runs inside Safe, so a failure logs an
 * error and leaves only that object unmade.
 */
using System;
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

namespace EliteEquipment.Casters
{
    public static class CasterItems
    {
        /// <summary>
        /// A list that contains this prefab is taken to hold the game's item prefabs. A list
        /// without it builds nothing, and a later list can still do the build.
        /// </summary>
        private const string Probe = "Club";

        private static bool itemsBuilt;
        private static bool boltBuilt;
        private static GameObject bolt;

        private static readonly List<GameObject> spellItems = new List<GameObject>();

        public static IReadOnlyList<GameObject> MadeSpellItems { get { return spellItems; } }

        private static void Prepare(List<GameObject> prefabs, bool scene)
        {
            Safe("items", delegate ()
            {
                if (prefabs == null) { return; }
                CasterBoots.Register();
                BuildItems(prefabs);
                if (scene) { BuildBolt(prefabs); }
                foreach (GameObject made in Made(scene))
                {
                    // The Contains check keeps a second Prepare on the same list from adding
                    // duplicates.
                    if (!prefabs.Contains(made)) { prefabs.Add(made); }
                }
            });
        }

        private static void BuildItems(List<GameObject> prefabs)
        {
            // The flag is set before building, so a piece that fails is not retried on a later
            // call.
            if (itemsBuilt || Find(prefabs, Probe) == null) { return; }
            itemsBuilt = true;

            foreach (GearPiece wand in CasterGear.Wands)
            {
                Make(wand, delegate ()
                {
                    // A missing base prefab makes Need throw. The surrounding Safe logs it and
                    // leaves that wand's Item as it was, while the other pieces still build.
                    return WandItem.Build(wand, Need(prefabs, wand.Base), Need(prefabs, "StaffFireball"));
                });
            }
            Make(CasterGear.Focus, delegate () { return FocusItem.Build(Need(prefabs, CasterGear.Focus.Base)); });
            foreach (GearPiece piece in CasterGear.Robes)
            {
                Make(piece, delegate ()
                {
                    return RobeItems.Build(piece, Need(prefabs, piece.Base), Need(prefabs, "HelmetMage"));
                });
            }
            foreach (FoodPiece food in CasterFood.All)
            {
                Safe(food.Prefab, delegate () { food.Item = FoodItems.Build(food, Need(prefabs, food.Base)); });
            }
            foreach (Spell spell in Spells.All)
            {
                if (spell.KnownByAll) { continue; }
                Safe(spell.Item, delegate () { spellItems.Add(SpellItems.Build(spell, Need(prefabs, "Raspberry"))); });
            }
            // ArmWands runs after both the items and the bolt are built, so the wands receive the
            // bolt whichever list is prepared first.
            ArmWands();
        }

        private static void ArmWands()
        {
            foreach (GearPiece wand in CasterGear.Wands) { WandItem.Arm(wand.Item, bolt); }
        }

        private static void BuildBolt(List<GameObject> prefabs)
        {
            if (boltBuilt || Find(prefabs, WandBolt.GameName) == null) { return; }
            boltBuilt = true;
            Safe(WandBolt.Prefab, delegate () { bolt = WandBolt.Build(Need(prefabs, WandBolt.GameName)); });
            ArmWands();
        }

        private static IEnumerable<GameObject> Made(bool scene)
        {
            // Only objects that were built are yielded; failed ones stay null and are skipped.
            foreach (GearPiece piece in CasterGear.All) { if (piece.Item != null) { yield return piece.Item; } }
            foreach (GameObject spell in spellItems) { yield return spell; }
            foreach (FoodPiece food in CasterFood.All) { if (food.Item != null) { yield return food.Item; } }
            if (scene && bolt != null) { yield return bolt; }
        }

        private static void Make(GearPiece piece, Func<GameObject> build)
        {
            Safe(piece.Prefab, delegate () { piece.Item = build(); });
        }

        private static GameObject Need(List<GameObject> prefabs, string name)
        {
            // Throwing instead of returning null aborts only the delegate it runs in, which Safe
            // then catches.
            return Find(prefabs, name) ?? throw new InvalidOperationException("the game has no " + name);
        }

        private static GameObject Find(List<GameObject> prefabs, string name)
        {
            return prefabs.Find(delegate (GameObject p) { return p != null && p.name == name; });
        }

        private static void Safe(string what, Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                Plugin.Log.LogError("EliteEquipment: casters, " + what + " could not be made: " + e);
            }
        }

        [HarmonyPatch(typeof(ZNetScene), "Awake")]
        private static class ScenePatch
        {
            [HarmonyPrefix]
            [HarmonyPriority(Priority.High)]
            private static void Prefix(ZNetScene __instance)
            {
                Prepare(__instance.m_prefabs, true);
            }

            [HarmonyPostfix]
            private static void Postfix(ZNetScene __instance)
            {
                // This runs after the original Awake, so the bolt is dressed and Eikthyr's drop is
                // refreshed once the scene's own setup has run.
                Safe("scene", delegate () { WandBolt.Dress(bolt); EikthyrDrop.Refresh(__instance); });
            }
        }

        [HarmonyPatch(typeof(ObjectDB), "Awake")]
        private static class DatabasePatch
        {
            [HarmonyPrefix]
            [HarmonyPriority(Priority.High)]
            private static void Prefix(ObjectDB __instance)
            {
                Prepare(__instance.m_items, false);
                // Status effects are prepared together with the items, so the database holds both
                // before its own Awake runs.
                Safe("status effects", delegate () { CasterStatus.Prepare(__instance.m_StatusEffects); });
            }
        }

        [HarmonyPatch(typeof(ObjectDB), "CopyOtherDB")]
        private static class CopyPatch
        {
            [HarmonyPrefix]
            [HarmonyPriority(Priority.High)]
            private static void Prefix(ObjectDB other)
            {
                Prepare(other.m_items, false);
                Safe("status effects", delegate () { CasterStatus.Prepare(other.m_StatusEffects); });
            }
        }
    }
}
