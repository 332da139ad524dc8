/*
 * Builds the spellbook window and its open button inside the inventory GUI by copying the game's
 * own pieces. The open button copies the craft button, the backdrop and headings come from the
 * crafting panel, the loadout slots from hotbar elements, and the spell list from recipe rows.
 * Ensure builds everything once. It returns false without building while any source piece is
 * missing, so it can be called again later. Rows are added from outside through Row and removed
 * through ClearRows. Every text is stored with its translation key in labels, so Relabel can
 * refresh them after a language change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace EliteEquipment.Casters;

/// <summary>
/// Pick two spells, then cast them. The rows are cloned recipe rows, and the open button is a
/// clone of the game's own Craft button, so no styling had to be written by hand.
/// </summary>
public static class SpellbookUi
{
    private const float Width = 440f;
    private const float Height = 480f;
    /// <summary>
    /// Side is the left margin. Width minus 52 gives 388 units of content width, which leaves 26 on
    /// each side.
    /// </summary>
    private const float Side = 26f;
    private const float RowsTop = -214f;
    /// <summary>
    /// Row n sits at RowsTop minus n times RowHeight. Row 2 is at -214 - 68 = -282 and is 32 units
    /// tall, leaving a 2-unit gap.
    /// </summary>
    private const float RowHeight = 34f;

    /// <summary>
    /// The index in this array is the slot number that is passed to pickSlot.
    /// </summary>
    public static readonly GameObject[] Slots = new GameObject[Loadout.Slots];
    public static readonly List<GameObject> Rows = new();

    private static readonly List<KeyValuePair<TMP_Text, string>> labels = new();
    /// <summary>
    /// It starts at -1, so the first Relabel call applies labels unless the language version is
    /// itself -1.
    /// </summary>
    private static int labelled = -1;

    public static RectTransform Window { get; private set; }
    public static Button OpenButton { get; private set; }
    public static TMP_Text Detail { get; private set; }

    private static InventoryGui gui;

    public static bool Ensure(Action toggle, Action<int> pickSlot)
    {
        // Unity objects compare equal to null once destroyed, so a window lost along with its
        // scene is built again here.
        if (Window != null)
        {
            return true;
        }

        gui = InventoryGui.instance;

        var hotbar = Hud.instance != null ? Hud.instance.GetComponentInChildren<HotkeyBar>(true) : null;

        // Every game object that the copies come from must exist. If any is missing, nothing is
        // built and false is returned.
        if (gui == null || gui.m_player == null || gui.m_crafting == null || gui.m_craftButton == null
            || gui.m_recipeElementPrefab == null || hotbar == null || hotbar.m_elementPrefab == null)
        {
            return false;
        }

        // The labels and rows from an earlier build would point at destroyed objects, so the lists
        // start empty.
        labels.Clear();
        Rows.Clear();

        MakeButton(toggle);
        MakeWindow(hotbar, pickSlot);

        return true;
    }

    public static GameObject Row(int index, Spell spell, Action<Spell> pick)
    {
        var button = CasterUiCopies.Button(
            gui.m_recipeElementPrefab.transform,
            Window,
            $"EE_SpellRow_{spell.Key}",
            null,
            () => pick(spell));

        // Rows are placed below the slot area and spaced by RowHeight from the index the caller
        // gives.
        CasterUiCopies.Place((RectTransform)button.transform, Side, RowsTop - index * RowHeight, Width - 52f, RowHeight - 2f);

        foreach (var child in new[] { "Durability", "QualityLevel", "selected" })
        {
            // Parts of a recipe row that mean nothing for a spell are hidden. Missing children are
            // skipped.
            button.transform.Find(child)?.gameObject.SetActive(false);
        }

        Rows.Add(button.gameObject);

        return button.gameObject;
    }

    public static void Relabel()
    {
        // Labels are only rewritten when the language version has changed since the last run.
        if (labelled == Translations.Lang.Version)
        {
            return;
        }

        labelled = Translations.Lang.Version;

        // An entry whose text is null is skipped.
        foreach (var entry in labels.Where(entry => entry.Key != null))
        {
            entry.Key.text = Translations.Lang.Get(entry.Value);
        }

        for (var slot = 0; slot < Slots.Length; slot++)
        {
            if (Slots[slot] != null)
            {
                // Slot binding texts are refreshed through SpellBar.Label, the same call Slot uses
                // when it builds them.
                SpellBar.Label(Slots[slot].transform.Find("binding")?.GetComponent<TMP_Text>(), slot);
            }
        }
    }

    private static void MakeButton(Action toggle)
    {
        // The copy is parented to the player box, shows the translated text, and calls toggle when
        // clicked.
        OpenButton = CasterUiCopies.Button(
            gui.m_craftButton,
            gui.m_player,
            "EE_SpellbookButton",
            Translations.Lang.Get("ee_spellbook"),
            toggle);

        var label = OpenButton.GetComponentInChildren<TMP_Text>(true);

        labels.Add(new(label, "ee_spellbook"));

        // Just under the player box.
        CasterUiCopies.Place((RectTransform)OpenButton.transform, 0f, -(gui.m_player.rect.height + 6f), 170f, 40f);
        // The button starts hidden.
        OpenButton.gameObject.SetActive(false);
    }

    private static void MakeWindow(HotkeyBar hotbar, Action<int> pickSlot)
    {
        Window = CasterUiCopies.Rect("EE_Spellbook", gui.m_player.parent);
        // With centred anchors and pivot, the position of (560, 60) is measured from the parent's
        // centre.
        Window.anchorMin = Window.anchorMax = Window.pivot = new(0.5f, 0.5f);
        Window.anchoredPosition = new(560f, 60f);
        Window.sizeDelta = new(Width, Height);

        // The backdrop is added first. Later siblings draw on top of it, so the labels and buttons
        // stay visible.
        Backdrop();

        Label("ee_spellbook", -14f, 30f, TextAlignmentOptions.Center);
        Label("ee_spellbook_prepared", -62f, 20f, TextAlignmentOptions.MidlineLeft);

        for (var slot = 0; slot < Loadout.Slots; slot++)
        {
            Slots[slot] = Slot(hotbar, slot, pickSlot);
        }

        Label("ee_spellbook_known", -178f, 20f, TextAlignmentOptions.MidlineLeft);

        // If the game has no recipe description text, the recipe name text is copied instead.
        Detail = CasterUiCopies.Text(
            gui.m_recipeDecription != null ? gui.m_recipeDecription : gui.m_recipeName,
            Window,
            "Detail",
            16f,
            TextAlignmentOptions.TopLeft);
        Detail.textWrappingMode = TextWrappingModes.Normal;
        CasterUiCopies.Place(Detail.rectTransform, Side, -370f, Width - 52f, 96f);

        // The window starts hidden, the same as the open button.
        Window.gameObject.SetActive(false);
    }

    private static void Backdrop()
    {
        var darken = gui.m_crafting.Find("Darken");

        if (darken != null)
        {
            // Each backdrop piece is copied only if the crafting panel has it.
            CasterUiCopies.Fill(CasterUiCopies.Copy(darken, Window, "Darken").GetComponent<RectTransform>(), -50f);
        }

        var bkg = gui.m_crafting.Find("Bkg");

        if (bkg != null)
        {
            CasterUiCopies.Fill(CasterUiCopies.Copy(bkg, Window, "Bkg").GetComponent<RectTransform>(), 0f);
        }
    }

    /// <summary>
    /// Clone the crafting window's own heading, or the recipe name, so the font matches the game's.
    /// </summary>
    private static void Label(string key, float y, float size, TextAlignmentOptions align)
    {
        // The crafting heading is used when it exists. Otherwise the recipe name text is copied.
        var heading = gui.m_crafting.Find("topic")?.GetComponent<TMP_Text>() ?? gui.m_recipeName;
        var text = CasterUiCopies.Text(heading, Window, "Label", size, align);
        text.text = Translations.Lang.Get(key);
        // The text is registered so that Relabel can translate it again later.
        labels.Add(new(text, key));
        CasterUiCopies.Place(text.rectTransform, Side, y, Width - 52f, size + 16f);
    }

    private static GameObject Slot(HotkeyBar hotbar, int index, Action<int> pickSlot)
    {
        var button = CasterUiCopies.Button(
            hotbar.m_elementPrefab.transform,
            Window,
            $"EE_SpellSlot{index}",
            null,
            () => pickSlot(index));

        // Anchored at the top left of the window.
        button.transform.GetComponent<RectTransform>().anchorMin = new(0f, 1f);
        button.transform.GetComponent<RectTransform>().anchorMax = new(0f, 1f);
        // Slots sit in a row using the hotbar's own spacing. Slot 1 is at x = 62 + m_elementSpace,
        // and every slot is at y = -126.
        button.transform.GetComponent<RectTransform>().anchoredPosition = new(62f + index * hotbar.m_elementSpace, -126f);

        foreach (var child in new[] { "durability", "equiped", "queued", "amount" })
        {
            // Inventory-only parts of the hotbar element are hidden.
            button.transform.Find(child)?.gameObject.SetActive(false);
        }

        SpellBar.Label(button.transform.Find("binding")?.GetComponent<TMP_Text>(), index);

        return button.gameObject;
    }

    /// <summary>Destroy the spell rows.</summary>
    public static void ClearRows()
    {
        foreach (var row in Rows)
        {
            // Destroy takes effect at the end of the frame, but the list is emptied right away.
            Object.Destroy(row);
        }

        Rows.Clear();
    }
}
