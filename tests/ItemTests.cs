/*
 * Checks that the mod's shields, weapons, caster gear, foods and spell scrolls are registered once
 * in ZNetScene and ObjectDB, built from bundle models with their set stats. It also checks their
 * recipes, module-dependent icons and recipes, a boss drop and the caster status effects. A module
 * initializer renames the plains foods' bundle before any world is built, so the whole process
 * sees those foods without their bundle. AMissingBundleIsReportedOnceAndTheRestIsStillBuilt then
 * reads the load log for that case. Tests that flip module settings or build copied databases undo
 * this in finally blocks.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using EliteEquipment.Casters;
using EliteEquipment.Shields;
using EliteEquipment.Weapons;
using UnityEngine;
using Xunit;

namespace EliteEquipment.Tests;

public class ItemTests
{
    // The plains foods' bundle is not embedded under the name they ask for, as if it were missing
    // (set before any world wakes; the items are built once per process).
    private const string Missing = "ee_food_plains_missing";
    /// <summary>
    /// The static initializer runs before LoseThePlainsBundle, so Plains captures the foods by
    /// their real bundle name before it is renamed.
    /// </summary>
    private static readonly FoodPiece[] Plains = CasterFood.All.Where(f => f.Bundle == "ee_food_plains").ToArray();

    /// <summary>
    /// Runs when the test assembly loads, ahead of every test, so the items are built with the
    /// plains bundle missing.
    /// </summary>
    [ModuleInitializer]
    internal static void LoseThePlainsBundle()
    {
        foreach (var food in Plains) food.Bundle = Missing;
    }

    private static ObjectDB Db => ObjectDB.instance;
    private static ZNetScene Scene => ZNetScene.instance;
    private static ItemDrop.ItemData.SharedData Shared(GameObject go) => go.GetComponent<ItemDrop>().m_itemData.m_shared;
    private static GameObject Game(string name) => Scene.GetPrefab(name);

    // In the scene's list and each database's list exactly once
    private static void Listed(GameObject item, params ObjectDB[] dbs)
    {
        Assert.NotNull(item);
        // Assert.Single with a predicate requires exactly one match, so a duplicate registration
        // fails as surely as a missing one.
        Assert.Single(Scene.m_prefabs, p => p == item);
        foreach (var db in dbs) Assert.Single(db.m_items, p => p == item);
    }

    [Fact]
    public void ShieldsAreGameShieldCopiesWearingTheirBundleModels()
    {
        World.Ensure();
        // Registration is also checked in a copied ObjectDB, which finally destroys.
        var copy = GameWorld.CopyDatabase();
        try
        {
            Assert.Equal(7, ShieldSets.All.Count);
            foreach (var set in ShieldSets.All)
            {
                Listed(set.Item, Db, copy);
                var s = Shared(set.Item);
                // The name token is "$" plus the asset name, the parry value becomes the timed
                // block bonus, and the item has exactly one icon, named after the asset.
                Assert.Equal(("$" + set.Asset, set.Block, set.Kind.Parry, set.Durability, set.Asset + "_icon"),
                    (s.m_name, s.m_blockPower, s.m_timedBlockBonus, s.m_maxDurability, s.m_icons.Single().name));
                // The base game shield still carries its own token, so copying it did not rename
                // the original.
                Assert.Equal("$item_" + set.Base.ToLowerInvariant(), Shared(Game(set.Base)).m_name);
                var attach = set.Item.transform.Find("attach");
                var model = Assert.Single(attach.Cast<Transform>());
                Assert.Equal("model", model.name);
                Assert.NotNull(model.Find("board").GetComponent<MeshRenderer>());
                // The model's rotation must match the kind's hold rotation, with the angle zero to
                // two decimal places.
                Assert.Equal(0f, Quaternion.Angle(set.Kind.Hold, model.localRotation), 2);
                // The grip child is moved onto the attach point, within 1e-4 units.
                Assert.True((model.Find("grip").position - attach.position).magnitude < 1e-4f);
            }
        }
        finally { Object.DestroyImmediate(copy.gameObject); }
    }

    [Fact]
    public void WeaponsAreWornByTheirKindWithScaledDamagesAndTheSpearsOwnProjectile()
    {
        World.Ensure();
        var bundle = BundlePrefabs.EmbeddedBundle.Load(typeof(Plugin).Assembly, "ee_weapons");
        // A wearer is spawned to check the skinned weapons as they are shown in the hand.
        var wearer = GameWorld.SpawnPlayer(new Vector3(60, 0, 60), false);
        // 22 weapons, as the settings' text names them
        Assert.Equal(22, WeaponSets.All.Count);
        foreach (var set in WeaponSets.All)
        {
            Listed(set.Item, Db);
            var attach = set.Item.transform.Find("attach");
            var art = bundle.LoadAsset<GameObject>(set.Asset).transform;
            if (set.Kind == WeaponKind.Handed)
            {
                // The game's model gone, the bundle's in its place
                var worn = Assert.Single(attach.GetComponentsInChildren<MeshFilter>(true));
                Assert.Equal(attach.Find("ee_model/model"), worn.transform);
                Assert.Same(art.Find("model").GetComponent<MeshFilter>().sharedMesh, worn.sharedMesh);
            }
            else
            {
                var held = set.Item.transform.Find("attach_skin").GetComponentInChildren<SkinnedMeshRenderer>(true).sharedMesh;
                Assert.Equal(set.Asset + "_held", held.name);
                Assert.Equal(30, held.bindposes.Length);
                // Every vertex's first bone weight points at bone 10 or 29, and the mesh has 30
                // bind poses.
                Assert.Equal([10, 29], held.boneWeights.Select(w => w.boneIndex0).Distinct().OrderBy(b => b));
                // In the hand, the skinned pair bound to the wearer's bones
                Assert.True(wearer.EquipItem(wearer.GetInventory().AddItem(set.Item, 1)));
                GameWorld.Frames(1);
                var shown = wearer.m_visEquipment.m_rightItemInstance.GetComponentInChildren<SkinnedMeshRenderer>(true);
                Assert.Same(held, shown.sharedMesh);
                // The shown renderer shares the body model's bones array, so it deforms with the
                // wearer's skeleton.
                Assert.Same(wearer.m_visEquipment.m_bodyModel.bones, shown.bones);
                var boxes = attach.GetComponentsInChildren<BoxCollider>(true);
                // A Dual weapon has two box colliders, the first sized like the bundle's axe box.
                // Any other non-Handed kind has one box, sized like the bundle's claws box.
                if (set.Kind == WeaponKind.Dual)
                {
                    Assert.Equal(2, boxes.Length);
                    Assert.Equal(art.Find("col_box_axe").GetComponent<BoxCollider>().size, boxes[0].size);
                }
                else
                {
                    Assert.Same(art.Find("model").GetComponent<MeshFilter>().sharedMesh, attach.GetComponent<MeshFilter>().sharedMesh);
                    Assert.Equal(art.Find("col_box_claws").GetComponent<BoxCollider>().size, Assert.Single(boxes).size);
                }
            }
            // Damages replaced; per-level damages scaled by the ratio of totals
            var (mine, game) = (Shared(set.Item), Shared(Game(set.Base)));
            Assert.Equal(set.Damage.GetTotalDamage(), mine.m_damages.GetTotalDamage());
            // The per-level total scales by new total over game total. For example, game damages
            // 50 and per-level 6 with set damage 75 give 6 × 75 / 50 = 9, compared to three
            // decimal places.
            Assert.Equal(game.m_damagesPerLevel.GetTotalDamage() * set.Damage.GetTotalDamage() / game.m_damages.GetTotalDamage(),
                mine.m_damagesPerLevel.GetTotalDamage(), 3);
            // A projectile exists exactly when the set is thrown.
            Assert.Equal(set.Thrown, set.Projectile != null);
        }
        Object.DestroyImmediate(wearer.gameObject);
        Assert.Equal(13, WeaponSets.All.Count(s => s.Kind == WeaponKind.Handed));
        // Only one weapon set is thrown. Its secondary attack fires its own projectile, which is a
        // scene prefab but not an ObjectDB item.
        var spear = WeaponSets.All.Single(s => s.Thrown);
        Assert.Equal("EE_projectile_spear_blackmetal", spear.Projectile.name);
        Assert.Same(spear.Projectile, Shared(spear.Item).m_secondaryAttack.m_attackProjectile);
        Assert.Single(Scene.m_prefabs, p => p == spear.Projectile);
        Assert.DoesNotContain(spear.Projectile, Db.m_items);
        Assert.Same(spear.Item.transform.Find("attach/ee_model/model").GetComponent<MeshFilter>().sharedMesh,
            Assert.Single(spear.Projectile.GetComponentsInChildren<MeshFilter>(true)).sharedMesh);
        // The game's own spear still fires its original projectile.
        Assert.Equal("SpearWolfFang_projectile", Shared(Game("SpearWolfFang")).m_secondaryAttack.m_attackProjectile.name);
    }

    [Fact]
    public void CasterItemsAreBuiltWearingTheirBundleModels()
    {
        World.Ensure();
        var bolt = Game(WandBolt.Prefab);
        foreach (var wand in CasterGear.Wands)
        {
            Listed(wand.Item, Db);
            Assert.NotNull(wand.Item.transform.Find("attach/model/shaft"));
            var attack = Shared(wand.Item).m_attack;
            // Every wand fires the same bolt prefab with the staff charge animation.
            Assert.Same(bolt, attack.m_attackProjectile);
            Assert.Equal("staff_charge_attack", attack.m_attackAnimation);
        }
        Assert.Single(Scene.m_prefabs, p => p == bolt);
        // The bolt is registered in the scene only, not as an item.
        Assert.Null(Db.GetItemPrefab(WandBolt.Prefab));
        Listed(CasterGear.Focus.Item, Db);
        Assert.NotNull(CasterGear.Focus.Item.transform.Find("attach/model/focus"));
        Assert.Equal(21, CasterGear.Robes.Count);
        foreach (var piece in CasterGear.Robes)
        {
            Listed(piece.Item, Db);
            Assert.NotNull(piece.Item.transform.Find("model").GetComponent<MeshFilter>());
            Assert.NotEmpty(piece.Item.transform.Find("attach_skin").GetComponentsInChildren<SkinnedMeshRenderer>(true));
            Assert.Equal((piece.Token, piece.Armour), (Shared(piece.Item).m_name, Shared(piece.Item).m_armor));
            // (the trousers show their split icon while the Boots split is on)
            Assert.StartsWith(piece.Asset + "_", Shared(piece.Item).m_icons.Single().name);
        }
        Assert.Equal(12, CasterFood.All.Count);
        foreach (var food in CasterFood.All)
        {
            Listed(food.Item, Db);
            var s = Shared(food.Item);
            Assert.Equal((food.Health, food.Stamina, food.Eitr, food.Seconds, food.Regen),
                (s.m_food, s.m_foodStamina, s.m_foodEitr, s.m_foodBurnTime, s.m_foodRegen));
            // No food item keeps a child named fx_FoodSteam_Small.
            Assert.Null(food.Item.transform.Find("fx_FoodSteam_Small"));
            // Only the plains foods lack the bundle dish, because their bundle was renamed at
            // load.
            if (!Plains.Contains(food)) Assert.NotNull(food.Item.transform.Find("attach/model/dish"));
        }
        // Only these two scrolls are made by the mod, in this order.
        Assert.Equal(["EE_Spell_Hearthsong", "EE_Spell_Swiftness"], CasterItems.MadeSpellItems.Select(i => i.name));
        foreach (var scroll in CasterItems.MadeSpellItems)
        {
            Listed(scroll, Db);
            Assert.NotNull(scroll.transform.Find("model/scroll"));
            // A scroll has no food value, so consuming it to learn a spell feeds nothing.
            Assert.Equal(0f, Shared(scroll).m_food);
        }
    }

    [Fact]
    public void AMissingBundleIsReportedOnceAndTheRestIsStillBuilt()
    {
        World.Ensure();
        try
        {
            string log = World.LoadLog;
            // Several plains foods share the bundle, yet its name appears on exactly one log line.
            Assert.Single(log.Split('\n'), l => l.Contains(Missing));
            Assert.Contains($"the casters' bundle {Missing} is missing", log);
            // None of the items failed to be made.
            Assert.DoesNotContain("could not be made", log);
            foreach (var food in Plains)
            {
                // Built all the same, with its values and the game dish's look
                Listed(food.Item, Db);
                Assert.Equal(food.Eitr, Shared(food.Item).m_foodEitr);
                Assert.Null(food.Item.transform.Find("attach/model/dish"));
                Assert.Contains($"{food.Prefab} keeps the game dish's look", log);
            }
        }
        finally { foreach (var food in Plains) food.Bundle = "ee_food_plains"; }
    }

    /// <summary>
    /// The two overloads flatten recipe parts and gear costs into (item, amount, per level) tuples,
    /// so they compare directly with the recipe resources.
    /// </summary>
    private static IEnumerable<(string, int, int)> Parts(IEnumerable<Core.RecipePart> c) => c.Select(p => (p.Item, p.Amount, p.PerLevel));
    private static IEnumerable<(string, int, int)> Parts(IEnumerable<GearCost> c) => c.Select(p => (p.Item, p.Amount, p.PerLevel));
    private static Recipe RecipeOf(ObjectDB db, GameObject item) =>
        Assert.Single(db.m_recipes, r => r.m_item != null && r.m_item.gameObject == item);

    // Its station, level and sort order are the game recipe's; it costs its parts and the game recipe's upgrader parts
    private static void Beside(ObjectDB db, GameObject item, string beside, bool on, IEnumerable<(string, int, int)> parts, int makes = 1)
    {
        // The game recipe is the first one whose item is named beside. The mod's recipe must be
        // the only one for its item.
        var (mine, game) = (RecipeOf(db, item), db.m_recipes.First(r => r.m_item != null && r.m_item.name == beside));
        Assert.Equal((game.m_craftingStation, game.m_minStationLevel, game.m_listSortWeight, on, makes),
            (mine.m_craftingStation, mine.m_minStationLevel, mine.m_listSortWeight, mine.m_enabled, mine.m_amount));
        // Splits a recipe's resources into upgrader and non-upgrader parts. The mod's own parts
        // must match in order, and its upgrader parts must match the game recipe's.
        IEnumerable<(string, int, int)> Cost(Recipe r, bool up) =>
            r.m_resources.Where(q => q.m_upgraderResource == up).Select(q => (q.m_resItem.name, q.m_amount, q.m_amountPerLevel));
        Assert.Equal(parts, Cost(mine, false));
        Assert.Equal(Cost(game, true), Cost(mine, true));
    }

    [Fact]
    public void EachRecipeSitsBesideItsGameRecipeInEveryDatabase()
    {
        World.Ensure();
        // Every copied database goes into this list, so finally can destroy them all.
        var dbs = new List<ObjectDB> { GameWorld.CopyDatabase() };
        try
        {
            foreach (var db in new[] { Db, dbs[0] })
            {
                foreach (var s in ShieldSets.All) Beside(db, s.Item, s.Shield, true, Parts(s.Cost));
                foreach (var s in WeaponSets.All) Beside(db, s.Item, s.Beside, true, Parts(s.Cost));
                // The caster recipes are expected disabled, because the casters module is off
                // unless a test turns it on.
                foreach (var g in CasterGear.All) Beside(db, g.Item, g.RecipeBeside, false, Parts(g.Cost));
                foreach (var f in CasterFood.All) Beside(db, f.Item, f.RecipeBeside, false, Parts(f.Cost), f.Makes);
                // The Hearthsong scroll's recipe sits beside the wand's game recipe with its fixed
                // costs.
                Beside(db, Game(Spells.Hearthsong.Item), CasterGear.Wand.RecipeBeside, false,
                    [("Raspberry", 5, 0), ("Honey", 2, 0), ("Dandelion", 3, 0)]);
            }
            // A database without Resin: the Wood Buckler's recipe leaves it out, with a warning
            dbs.Add(GameWorld.CopyDatabase());
            dbs[1].m_items.RemoveAll(i => i.name == "Resin");
            // The third copy is built from the Resin-less copy. Its warning is captured, and that
            // copy's buckler recipe drops Resin.
            string log = World.Captured(() => dbs.Add(GameWorld.CopyDatabase(dbs[1])));
            Assert.Contains("the game has no Resin; Recipe_EE_BucklerWood costs none", log);
            Beside(dbs[2], ShieldSets.All[0].Item, "ShieldWood", true, [("Wood", 8, 4), ("LeatherScraps", 4, 2)]);
        }
        finally
        {
            dbs.Add(GameWorld.CopyDatabase()); // the shared recipes cost their parts again
            foreach (var db in dbs) Object.DestroyImmediate(db.gameObject);
        }
    }

    [Fact]
    public void GameShieldsAndWeaponsShowRemadeIconsWhileTheirModulesAreOn()
    {
        World.Ensure();
        var lying = GameWorld.Spawn("ShieldWood", new Vector3(4, 0, 4));
        // Reads the icon from the scene prefab, from the ObjectDB prefab and from a spawned world
        // item, so the swap must reach all three.
        string[] Icons() => [Shared(Game("ShieldWood")).m_icons[0].name, Shared(Db.GetItemPrefab("SwordIron")).m_icons[0].name,
            Shared(lying).m_icons[0].name];
        try
        {
            Assert.Equal(["ee_icon_ShieldWood", "ee_icon_SwordIron", "ee_icon_ShieldWood"], Icons());
            // The chained assignment turns both modules off at once, which brings back the game
            // icons.
            ShieldsSettings.Enabled.Value = WeaponsSettings.Enabled.Value = false;
            Assert.Equal(["shieldwood_icon", "swordiron_icon", "shieldwood_icon"], Icons());
            // With only Shields on, the shields show remade icons while the sword keeps the game
            // icon.
            ShieldsSettings.Enabled.Value = true;
            Assert.Equal(["ee_icon_ShieldWood", "swordiron_icon", "ee_icon_ShieldWood"], Icons());
        }
        finally
        {
            ShieldsSettings.Enabled.Value = WeaponsSettings.Enabled.Value = true;
            Object.DestroyImmediate(lying);
        }
    }

    [Fact]
    public void EikthyrDropsOneSwiftnessScrollPerPlayerWhileCastersIsOn()
    {
        World.Ensure();
        var drops = Game("Eikthyr").GetComponent<CharacterDrop>();
        var scroll = Game(Spells.Swiftness.Item);
        // A second player makes two players, so two scrolls are expected.
        var other = GameWorld.SpawnPlayer(new Vector3(3, 0, 0), false);
        // Sums the scroll amounts in one generated drop list.
        int Dropped() => drops.GenerateDropList().Where(d => d.Key == scroll).Sum(d => d.Value);
        try
        {
            Assert.Equal(0, Dropped());
            // The second pass checks that turning casters on again does not add a second drop
            // entry.
            for (int i = 0; i < 2; i++)
            {
                CastersSettings.Enabled.Value = true;
                Assert.Single(drops.m_drops, d => d.m_prefab == scroll);
                Assert.Equal(2, Dropped());
                CastersSettings.Enabled.Value = false;
                Assert.Equal(0, Dropped());
            }
        }
        finally
        {
            CastersSettings.Enabled.Value = false;
            Object.DestroyImmediate(other.gameObject);
        }
    }

    [Fact]
    public void CasterStatusEffectsAreInTheItemDatabase()
    {
        World.Ensure();
        // Looks up the effect by its stable hash and asserts that it is an SE_Stats.
        SE_Stats Se(string name) => Assert.IsType<SE_Stats>(Db.GetStatusEffect(name.GetStableHashCode()));
        foreach (var spell in new[] { Spells.Hearthsong, Spells.Swiftness })
            Assert.Equal((60f, 90f), (Se(spell.Effect).m_ttl, Se(spell.Effect + CasterStatus.LongSuffix).m_ttl));
        Assert.Equal(1.5f, Se(Spells.Hearthsong.Effect + CasterStatus.LongSuffix).m_healthRegenMultiplier);
        foreach (var set in RobeSets.All)
            Assert.All(set.Pieces, p => Assert.Equal((Se(set.BonusName), 3),
                (Shared(p.Item).m_setStatusEffect as SE_Stats, Shared(p.Item).m_setSize)));
        Assert.Equal(10f, Se(CasterStatus.HealStaminaName).m_staminaUpFront);
    }

    [Fact]
    public void TurningAModuleOnOrOffChangesItsRecipesAtOnce()
    {
        World.Ensure();
        // Each recipe in a group must share one enabled value. Single throws if the group is
        // mixed.
        bool On(IEnumerable<GameObject> items) => items.Select(i => RecipeOf(Db, i).m_enabled).Distinct().Single();
        var shields = ShieldSets.All.Select(s => s.Item);
        var weapons = WeaponSets.All.Select(s => s.Item);
        var casters = CasterGear.All.Select(g => g.Item).Concat(CasterFood.All.Select(f => f.Item)).Append(Game(Spells.Hearthsong.Item));
        try
        {
            ShieldsSettings.Enabled.Value = false;
            // Turning Shields off leaves the weapon and caster recipes as they were.
            Assert.Equal((false, true, false), (On(shields), On(weapons), On(casters)));
            WeaponsSettings.Enabled.Value = false;
            CastersSettings.Enabled.Value = true;
            Assert.Equal((false, false, true), (On(shields), On(weapons), On(casters)));
        }
        finally
        {
            ShieldsSettings.Enabled.Value = WeaponsSettings.Enabled.Value = true;
            CastersSettings.Enabled.Value = false;
        }
        // After finally, the defaults are back: shields and weapons on, casters off.
        Assert.Equal((true, true, false), (On(shields), On(weapons), On(casters)));
    }
}
