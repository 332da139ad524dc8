/*
 * Tests that switching a module's setting while the game runs changes existing recipes and items
 * in place, that the seer boots' share of eitr survives turning Boots off, and that inventory
 * changes are counted. Each test calls World.Ensure first and puts the settings back in finally:
 * Shields, Weapons and Boots on, and Casters off.
 */
using EliteEquipment.Boots;
using EliteEquipment.Casters;
using EliteEquipment.Core;
using EliteEquipment.Shields;
using EliteEquipment.Weapons;
using UnityEngine;
using Xunit;

namespace EliteEquipment.Tests;

public class ModuleTests
{
    /// <summary>
    /// Resolves the recipe for an item name through RecipeBeside.Find on the live ObjectDB. The
    /// tests compare the result by reference to show that the same recipe object is kept when a
    /// module is toggled.
    /// </summary>
    private static Recipe RecipeOf(string item) => RecipeBeside.Find(ObjectDB.instance, item);

    /// <summary>
    /// Reads the name of the first icon on the item's shared data, which tells the game's own icon
    /// apart from the remade ee_icon_ one.
    /// </summary>
    private static string Icon(GameObject item) => item.GetComponent<ItemDrop>().m_itemData.m_shared.m_icons[0].name;

    [Fact]
    public void ShieldsOffKeepsTheirRecipesUncraftableAndGivesTheGameIconsBack()
    {
        World.Ensure();
        var recipe = RecipeOf("EE_BucklerWood");
        var shield = ObjectDB.instance.GetItemPrefab("ShieldWood");
        Assert.True(recipe.m_enabled);
        Assert.Equal("ee_icon_ShieldWood", Icon(shield));
        try
        {
            ShieldsSettings.Enabled.Value = false;
            // Assert.Same shows that turning the module off only disables the existing recipe. It
            // is not removed or replaced.
            Assert.Same(recipe, RecipeOf("EE_BucklerWood"));
            Assert.False(recipe.m_enabled);
            // Turning the module off puts the game's icon back on the shared item data, and
            // turning it on again swaps in the remade icon.
            Assert.Equal("shieldwood_icon", Icon(shield));

            ShieldsSettings.Enabled.Value = true;
            Assert.True(recipe.m_enabled);
            Assert.Equal("ee_icon_ShieldWood", Icon(shield));
        }
        finally { ShieldsSettings.Enabled.Value = true; }
    }

    [Fact]
    public void SwordInTheWorldShowsTheRemadeIconWhileWeaponsIsOn()
    {
        World.Ensure();
        GameObject sword = null;
        try
        {
            // Weapons is turned off before the spawn, so the sword starts out with the game's
            // icon. Turning the module on must then update an item already lying in the world, not
            // only the prefab.
            WeaponsSettings.Enabled.Value = false;
            sword = GameWorld.Spawn("SwordIron", new Vector3(3, 0, 3));
            Assert.Equal("swordiron_icon", Icon(sword));
            WeaponsSettings.Enabled.Value = true;
            Assert.Equal("ee_icon_SwordIron", Icon(sword));
        }
        finally
        {
            WeaponsSettings.Enabled.Value = true;
            if (sword != null) Object.DestroyImmediate(sword);
        }
    }

    [Fact]
    public void SeerBootsCarryAFifthOfTheTrousersEitrWhileTheSplitIsOn()
    {
        World.Ensure();
        var player = GameWorld.SpawnPlayer(new Vector3(40, 0, 40), false);
        try
        {
            CastersSettings.Enabled.Value = true;
            var inventory = player.GetInventory();
            var trousers = inventory.AddItem(ObjectDB.instance.GetItemPrefab("EE_Seer_Meadows_Trousers"), 1);
            var boots = inventory.AddItem(ObjectDB.instance.GetItemPrefab("EE_Boots_SeerMeadows"), 1);
            // The baseline lets the later checks be relative: the trousers alone give +4, and
            // adding their boots brings the pair to +5.
            float bare = player.GetMaxEitr();
            Assert.True(player.EquipItem(trousers));
            Assert.Equal(bare + 4f, player.GetMaxEitr(), 3);
            Assert.True(player.EquipItem(boots));
            // Equipping the boots leaves the trousers in the leg slot, so both pieces are worn
            // together.
            Assert.Same(trousers, player.m_legItem);
            Assert.Equal(bare + 5f, player.GetMaxEitr(), 3);
            Assert.True(RecipeOf("EE_Boots_SeerMeadows").m_enabled);

            // With Boots off, the total stays at +5 both while the boots are worn and after they
            // come off, and the boots' recipe is disabled.
            BootsSettings.Enabled.Value = false;
            Assert.Equal(bare + 5f, player.GetMaxEitr(), 3);
            player.UnequipItem(boots);
            Assert.Equal(bare + 5f, player.GetMaxEitr(), 3);
            Assert.False(RecipeOf("EE_Boots_SeerMeadows").m_enabled);
        }
        finally
        {
            // The player is destroyed before the settings are reset, so the toggles do not act on
            // its gear.
            Object.DestroyImmediate(player.gameObject);
            BootsSettings.Enabled.Value = true;
            CastersSettings.Enabled.Value = false;
        }
    }

    [Fact]
    public void EveryInventoryChangeIsCounted()
    {
        World.Ensure();
        var inventory = new Inventory("test", 4, 2);
        // The counter is read relatively because other tests also change inventories. An add, a
        // single removal and a full removal must each add exactly one.
        int count = InventoryChanges.Count;
        var wood = inventory.AddItem(ObjectDB.instance.GetItemPrefab("Wood"), 2);
        Assert.Equal(count + 1, InventoryChanges.Count);
        inventory.RemoveOneItem(wood);
        Assert.Equal(count + 2, InventoryChanges.Count);
        inventory.RemoveItem(wood);
        Assert.Equal(count + 3, InventoryChanges.Count);
    }
}
