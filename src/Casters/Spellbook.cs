/*
 * Runs once per frame to drive the spellbook window while the inventory is visible and a wand is
 * worn. SpellbookUi builds the widgets and calls back into Toggle and PickSlot, and spell rows
 * call PickSpell. Both pick handlers write to the wand's loadout through Loadout.Set and set
 * dirty. The next open Tick then sees the change and redraws the slots, rows and detail text. The
 * editing field is shared between the two handlers: choosing a slot sets it, and the next spell
 * pick lands there.
 */
namespace EliteEquipment.Casters;

using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The spellbook opened from the inventory, for loading known spells into the worn wand.</summary>
public static class Spellbook
{
  private static bool dirty = true; // Forces the next refresh.
  private static bool open;
  /// <summary>
  /// Starts at 0 and is not reset when the book closes.
  /// </summary>
  private static int editing;
  private static string shownKnown;
  private static int shownWords = -1;
  private static ItemDrop.ItemData shownWand;
  private static string shownLoadout;

  public static void Tick()
  {
    Player player = Player.m_localPlayer;
    ItemDrop.ItemData wand = CastersSettings.On && InventoryGui.IsVisible() ? CasterGearWorn.Wand(player) : null;
    // Hide also clears open, so the book starts closed the next time it shows.
    if (wand == null) { Hide(); return; }

    // Nothing is shown while SpellbookUi cannot build its widgets, and the next tick tries again.
    if (!SpellbookUi.Ensure(Toggle, PickSlot)) return;
    if (!SpellbookUi.OpenButton.gameObject.activeSelf) SpellbookUi.OpenButton.gameObject.SetActive(true);
    SpellbookUi.Relabel();

    // A closed book skips change checks and redraws.
    if (open && Changed(player, wand)) Refresh(player, wand);
  }

  /// <summary>Closes the book and hides its window and button.</summary>
  private static void Hide()
  {
    open = false;
    if (SpellbookUi.Window != null && SpellbookUi.Window.gameObject.activeSelf) SpellbookUi.Window.gameObject.SetActive(false);
    if (SpellbookUi.OpenButton != null && SpellbookUi.OpenButton.gameObject.activeSelf) SpellbookUi.OpenButton.gameObject.SetActive(false);
  }

  /// <summary>
  /// Setting dirty forces a full redraw on the first open tick, even when nothing else changed.
  /// </summary>
  private static void Toggle() { open = !open; SpellbookUi.Window.gameObject.SetActive(open); dirty = true; }

  /// <summary>A slot asks for a pick, picking again out of it clears it.</summary>
  private static void PickSlot(int slot)
  {
    ItemDrop.ItemData wand = CasterGearWorn.Wand(Player.m_localPlayer);
    // Clicking the slot already being edited while it holds a spell empties it. With editing 0 and
    // slot 0 filled, clicking slot 0 clears it, and clicking slot 1 only moves editing to 1.
    if (wand != null && slot == editing && Loadout.Read(wand)[slot].Length > 0) Loadout.Set(wand, slot, null);
    editing = slot;
    dirty = true;
  }

  /// <summary>A row lands in the selected slot.</summary>
  private static void PickSpell(Spell spell)
  {
    ItemDrop.ItemData wand = CasterGearWorn.Wand(Player.m_localPlayer);
    // With no wand worn the pick is dropped, but dirty still forces a redraw.
    if (wand != null) Loadout.Set(wand, editing, spell);
    dirty = true;
  }

  private static bool Changed(Player player, ItemDrop.ItemData wand)
  {
    wand.m_customData.TryGetValue(Loadout.SlotsKey, out string loadout);
    string known = player.m_customData.TryGetValue(KnownSpells.Key, out string list) ? list : "";
    // dirty skips the comparison, so any pick or toggle redraws.
    if (!dirty && wand == shownWand && loadout == shownLoadout && known == shownKnown && Translations.Lang.Version == shownWords) return false;

    // A changed list of known spells rebuilds the rows.
    if (known != shownKnown) SpellbookUi.ClearRows();
    dirty = false; shownWand = wand; shownLoadout = loadout; shownKnown = known; shownWords = Translations.Lang.Version;
    return true;
  }

  private static void Refresh(Player player, ItemDrop.ItemData wand)
  {
    for (int i = 0; i < Loadout.Slots; i++)
    {
      ShowSlot(SpellbookUi.Slots[i], Loadout.In(player, wand, i), i == editing);
    }

    List<Spell> known = KnownSpells.Of(player);
    Spell picked = Loadout.In(player, wand, editing);
    for (int i = 0; i < known.Count; i++)
    {
      // Rows are reused by index, and a known spell with no row yet gets one built, wired to
      // PickSpell.
      GameObject row = i < SpellbookUi.Rows.Count ? SpellbookUi.Rows[i] : SpellbookUi.Row(i, known[i], PickSpell);
      ShowRow(row, known[i], known[i] == picked, player);
    }
    // With nothing in the edited slot, the detail text shows the hint.
    SpellbookUi.Detail.text = Translations.Lang.Get(picked != null ? picked.DescriptionToken : "ee_spellbook_hint");
  }

  private static void ShowSlot(GameObject slot, Spell spell, bool picked)
  {
    Image icon = slot.transform.Find("icon")?.GetComponent<Image>();
    if (icon != null)
    {
      icon.gameObject.SetActive(spell != null);
      icon.sprite = spell != null ? CasterBundles.Sprite(CasterBundles.Spells, spell.Icon) : null;
    }
    // Only the slot being edited shows its selected frame.
    slot.transform.Find("selected")?.gameObject.SetActive(picked);
  }

  private static void ShowRow(GameObject row, Spell spell, bool inPicked, Player player)
  {
    Image icon = row.transform.Find("icon")?.GetComponent<Image>();
    if (icon != null) icon.sprite = CasterBundles.Sprite(CasterBundles.Spells, spell.Icon);

    TMP_Text name = row.transform.Find("name")?.GetComponent<TMP_Text>();
    if (name != null)
    {
      // Rounded up like the spell bar's cost, so both views show the same number.
      string cost = Translations.Lang.Format("ee_spellbook_cost", Mathf.CeilToInt(SpellCost.Of(player, spell)));
      name.text = Translations.Lang.Get(spell.Token) + "  <color=#9a9a9a>" + cost + "</color>";
      // The row whose spell sits in the edited slot turns gold, and all others stay white.
      name.color = inPicked ? new Color(1f, 0.83f, 0.4f) : Color.white;
    }
  }
}
