/*
 * Tests the wand's spell bar under the hotbar and the spellbook window in the inventory. Each test
 * runs inside Caster, which turns the casters module on and clears known spells and skills. It
 * also takes a snapshot of the player's items, skills and health, and puts them back in its
 * finally block. After most state changes the tests advance one frame with GameWorld.Frames(1), so
 * the UI can redraw before the assertions read it. Slot contents are set with Loadout.Set or read
 * from the wand's m_customData under Loadout.SlotsKey. Spells are learned by consuming scroll
 * items.
 */
using System;
using System.Linq;
using EliteEquipment.Casters;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace EliteEquipment.Tests;

public class HudTests
{
    [Fact]
    public void SpellBarShowsTheWornWandsSpellsBelowTheHotbarAndRedrawsOnChange()
    {
        World.Ensure();
        Player player = Player.m_localPlayer;
        Transform hotbar = Hud.instance.GetComponentInChildren<HotkeyBar>(true).transform;
        Caster(player, () =>
        {
            // Blood magic 30: Mend costs 8 x 0.901 = 7.2 (shown 8), Hearthsong 15 x 0.901 = 13.5 (shown 14)
            player.GetSkills().m_levels[Skills.SkillType.BloodMagic] = 30f;
            // A freshly worn wand has its default loadout, which the asserts below show as Mend in
            // slot 0 and nothing in slot 1.
            ItemDrop.ItemData wand = Wear(player);
            // One frame lets the bar appear under the hotbar before it is looked up.
            GameWorld.Frames(1);
            Transform bar = hotbar.Find("EE_SpellBar");
            // A negative local y places the bar below the hotbar's origin.
            Assert.True(bar.gameObject.activeInHierarchy && bar.localPosition.y < 0f);
            Transform first = bar.Find("EE_Spell0"), second = bar.Find("EE_Spell1");
            // The two slots sit exactly 70 units apart along x.
            Assert.Equal(70f, second.localPosition.x - first.localPosition.x);
            AssertSlot(first, "ee_spellicon_mend", "8", "RMB");
            AssertSlot(second, null, null, "RMB + LMB");
            // This passes when the slot has no Button, or when its Button is not interactable. The
            // null-conditional and ?? false cover both cases.
            Assert.False(first.GetComponent<Button>()?.IsInteractable() ?? false);
            // The HUD bar never shows the selection marker that the spellbook uses.
            Assert.False(first.Find("selected").gameObject.activeSelf);

            // The loadout names a spell not yet known: the slot stays empty until it is learned
            Loadout.Set(wand, 1, Spells.Hearthsong);
            GameWorld.Frames(1);
            AssertSlot(second, null, null, "RMB + LMB");
            Learn(player, "EE_Spell_Hearthsong");
            GameWorld.Frames(1);
            AssertSlot(second, "ee_spellicon_hearthsong", "14", "RMB + LMB");
            // Loading Hearthsong into slot 0 also clears it from slot 1, so a spell holds at most
            // one slot.
            Loadout.Set(wand, 0, Spells.Hearthsong);
            GameWorld.Frames(1);
            AssertSlot(first, "ee_spellicon_hearthsong", "14", "RMB");
            AssertSlot(second, null, null, "RMB + LMB");

            // The language is set up again: the texts are drawn again
            first.Find("binding").GetComponent<TMP_Text>().text = "";
            Localization.instance.SetLanguage("English");
            GameWorld.Frames(1);
            AssertSlot(first, "ee_spellicon_hearthsong", "14", "RMB");

            // Another wand, with its own (default) loadout
            ItemDrop.ItemData other = Wear(player);
            GameWorld.Frames(1);
            AssertSlot(first, "ee_spellicon_mend", "8", "RMB");

            // Hidden when dead, when the casters are off and without a wand
            float health = player.m_health;
            // Zero health counts as dead for hiding the bar. The old value is kept so it can be
            // restored two lines down.
            player.m_health = 0f;
            GameWorld.Frames(1);
            Assert.False(bar.gameObject.activeSelf);
            player.m_health = health;
            GameWorld.Frames(1);
            Assert.True(bar.gameObject.activeSelf);
            CastersSettings.Enabled.Value = false;
            GameWorld.Frames(1);
            Assert.False(bar.gameObject.activeSelf);
            CastersSettings.Enabled.Value = true;
            // With this wand unequipped no wand is worn, which is the third hiding case.
            player.UnequipItem(other);
            GameWorld.Frames(1);
            Assert.False(bar.gameObject.activeSelf);
        });
    }

    [Fact]
    public void SpellbookFromTheInventoryLoadsKnownSpellsIntoTheWandsSlots()
    {
        World.Ensure();
        Player player = Player.m_localPlayer;
        InventoryGui gui = InventoryGui.instance;
        Caster(player, () =>
        {
            ItemDrop.ItemData wand = Wear(player);
            GameWorld.Frames(1);
            gui.Show();
            GameWorld.Frames(1);
            // The open button lives under the inventory's player box and shows the text
            // "Spellbook".
            Button open = gui.m_player.Find("EE_SpellbookButton").GetComponent<Button>();
            Assert.True(open.gameObject.activeInHierarchy);
            Assert.Equal("Spellbook", open.GetComponentInChildren<TMP_Text>(true).text);
            var place = (RectTransform)open.transform; // hung from the player box's top, below its height
            // Anchor and pivot at the top, with a y offset below minus the box height, place the
            // button just under the player box.
            Assert.True(place.anchorMax.y == 1f && place.pivot.y == 1f && place.anchoredPosition.y < -gui.m_player.rect.height);

            // The window is a sibling of the player box, found under its parent. It starts closed.
            Transform window = gui.m_player.parent.Find("EE_Spellbook");
            Assert.False(window.gameObject.activeSelf);
            Click(open);
            Assert.True(window.gameObject.activeInHierarchy);
            Transform first = window.Find("EE_SpellSlot0"), second = window.Find("EE_SpellSlot1");
            Assert.Equal("ee_spellicon_mend", first.Find("icon").GetComponent<Image>().sprite.name);
            // On opening, slot 0 is the selected slot to edit.
            Assert.True(first.Find("selected").gameObject.activeSelf);
            Assert.NotEqual(Color.white, Row(window, "mend").color); // Mend is in the edited slot: gold
            Assert.StartsWith("Mend  ", Row(window, "mend").text);
            Assert.Contains("8 eitr", Row(window, "mend").text);
            Assert.Equal("ee_spellicon_mend", window.Find("EE_SpellRow_mend/icon").GetComponent<Image>().sprite.name);
            Assert.StartsWith("Heals the friend", Detail(window));

            // Slot 2 selected, then Mend loaded there: it leaves slot 1
            Click(second.GetComponent<Button>());
            Assert.True(second.Find("selected").gameObject.activeSelf);
            Assert.False(first.Find("selected").gameObject.activeSelf);
            Assert.StartsWith("Pick a slot", Detail(window));
            Assert.Equal(Color.white, Row(window, "mend").color);
            Click(window.Find("EE_SpellRow_mend").GetComponent<Button>());
            // Slots are stored as comma-separated spell keys, one per slot. ",mend" means slot 0
            // is empty and slot 1 holds Mend, so the spell moved rather than being copied.
            Assert.Equal(",mend", wand.m_customData[Loadout.SlotsKey]);
            Assert.False(first.Find("icon").gameObject.activeSelf);
            Assert.Equal("ee_spellicon_mend", second.Find("icon").GetComponent<Image>().sprite.name);

            // Picking the selected filled slot again empties it
            Click(second.GetComponent<Button>());
            Assert.Equal(",", wand.m_customData[Loadout.SlotsKey]);
            Assert.False(second.Find("icon").gameObject.activeSelf);

            // Spells learned while the book is open: the rows are built again, in the spells' order
            Learn(player, "EE_Spell_Swiftness");
            GameWorld.Frames(1);
            Learn(player, "EE_Spell_Hearthsong");
            GameWorld.Frames(1);
            Assert.Equal(["EE_SpellRow_mend", "EE_SpellRow_hearthsong", "EE_SpellRow_swiftness"],
                window.Cast<Transform>().Where(c => c.name.StartsWith("EE_SpellRow_")).Select(c => c.name));
            // Slot 1 is still selected, so the chosen row is loaded into it.
            Click(window.Find("EE_SpellRow_hearthsong").GetComponent<Button>());
            Assert.StartsWith("Hearthsong  ", Row(window, "hearthsong").text);
            Assert.Equal(",hearthsong", wand.m_customData[Loadout.SlotsKey]);

            // Closing the inventory hides both; the wand going does too
            gui.Hide();
            GameWorld.Frames(1);
            Assert.False(window.gameObject.activeSelf);
            Assert.False(open.gameObject.activeSelf);
            gui.Show();
            GameWorld.Frames(1);
            // Reopening the inventory brings back the button, but the window stays closed until it
            // is clicked.
            Assert.True(open.gameObject.activeSelf);
            Assert.False(window.gameObject.activeSelf);
            Click(open);

            // The inventory screen made anew, as after a logout and login: the book is built again, rows too
            UnityEngine.Object.DestroyImmediate(gui.gameObject);
            GameWorld.Frames(1);
            gui = GameContent.MakeInventoryGui();
            // The new GUI is activated so it can wake before Show is called.
            gui.gameObject.SetActive(true);
            gui.Show();
            GameWorld.Frames(1);
            window = gui.m_player.parent.Find("EE_Spellbook");
            open = gui.m_player.Find("EE_SpellbookButton").GetComponent<Button>();
            Click(open);
            Click(window.Find("EE_SpellRow_swiftness").GetComponent<Button>());
            // The stored ",swiftness" shows the row went into slot 1, replacing Hearthsong.
            Assert.Equal(",swiftness", wand.m_customData[Loadout.SlotsKey]);
            // Unequipping the wand while the inventory is open closes the window and hides the
            // button.
            player.UnequipItem(wand);
            GameWorld.Frames(1);
            Assert.False(window.gameObject.activeSelf);
            Assert.False(open.gameObject.activeSelf);
        });
    }

    // Casters on, with the player's gear, known spells, skills and health put back afterwards.
    private static void Caster(Player player, Action body)
    {
        // Each value read before the try block is restored in finally, whatever body does or
        // throws.
        bool was = CastersSettings.Enabled.Value;
        // If the key is absent, known stays null, and finally then removes the key instead of
        // writing a value back.
        player.m_customData.TryGetValue(KnownSpells.Key, out string known);
        // The skill levels are copied, because the live dictionary is cleared both before and
        // after body.
        var skills = player.GetSkills().m_levels.ToDictionary(p => p.Key, p => p.Value);
        // This snapshot lets finally find the items that body added, using Except.
        var items = player.GetInventory().GetAllItems().ToList();
        float health = player.m_health;
        try
        {
            CastersSettings.Enabled.Value = true;
            // With no known spells and no skill levels, each test starts from the default loadout
            // and the base costs.
            player.m_customData.Remove(KnownSpells.Key);
            player.GetSkills().m_levels.Clear();
            body();
        }
        finally
        {
            InventoryGui.instance.Hide();
            // ToList materialises the added items first, so removing them does not change the
            // inventory list while it is being enumerated.
            foreach (var item in player.GetInventory().GetAllItems().Except(items).ToList())
            {
                // Each added item is unequipped before it is removed from the inventory.
                player.UnequipItem(item);
                player.GetInventory().RemoveItem(item);
            }
            if (known != null) player.m_customData[KnownSpells.Key] = known;
            else player.m_customData.Remove(KnownSpells.Key);
            player.GetSkills().m_levels.Clear();
            foreach (var p in skills) player.GetSkills().m_levels[p.Key] = p.Value;
            player.m_health = health;
            CastersSettings.Enabled.Value = was;
            // One frame lets the HUD redraw with the restored state before the next test runs.
            GameWorld.Frames(1);
        }
    }

    /// <summary>
    /// Adds one Meadows wand, asserts that equipping it succeeded and returns the inventory's item.
    /// Loadouts are stored on that item.
    /// </summary>
    private static ItemDrop.ItemData Wear(Player player)
    {
        var wand = player.GetInventory().AddItem(ObjectDB.instance.GetItemPrefab("EE_Wand_Meadows"), 1);
        Assert.True(player.EquipItem(wand));
        return wand;
    }

    // Reads a spell scroll, as the player uses it from the inventory.
    private static void Learn(Player player, string scroll)
    {
        var item = player.GetInventory().AddItem(ObjectDB.instance.GetItemPrefab(scroll), 1);
        player.ConsumeItem(player.GetInventory(), item);
    }

    private static void Click(Button button)
    {
        // Press runs the button's handlers. The frame that follows lets any redraw finish before
        // the asserts run.
        button.Press();
        GameWorld.Frames(1);
    }

    private static TMP_Text Row(Transform window, string spell) => window.Find("EE_SpellRow_" + spell).Find("name").GetComponent<TMP_Text>();

    private static string Detail(Transform window) => window.Find("Detail").GetComponent<TMP_Text>().text;

    /// <summary>
    /// A null icon or amount means that child must be inactive. The key binding text is always
    /// compared.
    /// </summary>
    private static void AssertSlot(Transform slot, string icon, string amount, string key)
    {
        Assert.Equal(icon != null, slot.Find("icon").gameObject.activeSelf);
        if (icon != null) Assert.Equal(icon, slot.Find("icon").GetComponent<Image>().sprite.name);
        Assert.Equal(amount != null, slot.Find("amount").gameObject.activeSelf);
        if (amount != null) Assert.Equal(amount, slot.Find("amount").GetComponent<TMP_Text>().text);
        Assert.Equal(key, slot.Find("binding").GetComponent<TMP_Text>().text);
    }
}
