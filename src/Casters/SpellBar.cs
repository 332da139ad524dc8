/*
 * Runs once per frame to show the local player's worn wand spells in slots cloned from the hotbar
 * element. Tick hides the bar when there is no living player, the setting is off or no wand is
 * worn. Otherwise it builds the bar once through Ensure and redraws the slots only when Changed
 * sees a different wand, loadout string, known spell list or language version. The shown* fields
 * are the cached state for that comparison.
 */
namespace EliteEquipment.Casters;

using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The worn wand's spells, shown in two slots below the hotbar.</summary>
public static class SpellBar
{
  /// <summary>
  /// Local y offset of the bar inside the hotbar's transform.
  /// </summary>
  private const float Below = -78f;

  /// <summary>
  /// Sized to Loadout.Slots and filled once by Ensure.
  /// </summary>
  private static readonly GameObject[] slots = new GameObject[Loadout.Slots];
  private static RectTransform bar;
  private static ItemDrop.ItemData shownWand;
  private static string shownLoadout;
  private static string shownKnown;
  private static int shownWords = -1;

  public static void Tick()
  {
    Player player = Player.m_localPlayer;
    // A dead or missing player, or the setting turned off, yields no wand.
    ItemDrop.ItemData wand = player != null && !player.IsDead() && CastersSettings.On ? CasterGearWorn.Wand(player) : null;
    // Ensure fails while the HUD or its hotbar prefab is missing, and Tick then tries again on the
    // next frame.
    if (wand == null || !Ensure())
    {
      if (bar != null && bar.gameObject.activeSelf) bar.gameObject.SetActive(false);
      // Clearing the cached wand makes Changed report a change when a wand shows again.
      shownWand = null;
      return;
    }

    if (!bar.gameObject.activeSelf) bar.gameObject.SetActive(true);
    if (Changed(player, wand)) Refresh(player, wand);
  }

  private static bool Changed(Player player, ItemDrop.ItemData wand)
  {
    // A wand without the loadout key leaves loadout null, and that matches a cached null.
    wand.m_customData.TryGetValue(Loadout.SlotsKey, out string loadout);
    string known = player.m_customData.TryGetValue(KnownSpells.Key, out string list) ? list : "";
    if (wand == shownWand && loadout == shownLoadout && known == shownKnown && Translations.Lang.Version == shownWords) return false;

    shownWand = wand; shownLoadout = loadout; shownKnown = known; shownWords = Translations.Lang.Version;
    return true;
  }

  private static void Refresh(Player player, ItemDrop.ItemData wand)
  {
    for (int i = 0; i < Loadout.Slots; i++)
    {
      if (slots[i] == null) continue;
      Show(slots[i], Loadout.In(player, wand, i), player);
      Label(slots[i].transform.Find("binding")?.GetComponent<TMP_Text>(), i);
    }
  }

  /// <summary>A slot icon and the Eitr it will cost, the amount is empty with nothing picked.</summary>
  private static void Show(GameObject slot, Spell spell, Player player)
  {
    Image icon = slot.transform.Find("icon")?.GetComponent<Image>();
    if (icon != null)
    {
      icon.gameObject.SetActive(spell != null);
      icon.sprite = spell != null ? CasterBundles.Sprite(CasterBundles.Spells, spell.Icon) : null;
    }

    TMP_Text amount = slot.transform.Find("amount")?.GetComponent<TMP_Text>();
    if (amount != null)
    {
      amount.gameObject.SetActive(spell != null);
      // The cost is rounded up, so 12.2 Eitr shows as "13".
      amount.text = spell != null ? Mathf.CeilToInt(SpellCost.Of(player, spell)).ToString() : "";
    }
  }

  /// <summary>Two slots cloned from the hotbar element.</summary>
  private static bool Ensure()
  {
    if (bar != null) return true;
    HotkeyBar hotbar = Hud.instance != null ? Hud.instance.GetComponentInChildren<HotkeyBar>(true) : null;
    if (hotbar == null || hotbar.m_elementPrefab == null) return false;

    bar = new GameObject("EE_SpellBar", typeof(RectTransform)).GetComponent<RectTransform>();
    bar.SetParent(hotbar.transform, false);
    bar.localPosition = new Vector3(0f, Below, 0f);

    // Each slot sits at index times the hotbar element spacing, so slot 0 is at x 0.
    for (int i = 0; i < Loadout.Slots; i++) slots[i] = Slot(hotbar, i);
    return true;
  }

  private static GameObject Slot(HotkeyBar hotbar, int index)
  {
    GameObject slot = Object.Instantiate(hotbar.m_elementPrefab, bar, false);
    slot.name = "EE_Spell" + index;
    slot.transform.localPosition = new Vector3(index * hotbar.m_elementSpace, 0f, 0f);

    Button button = slot.GetComponent<Button>();
    if (button != null) button.interactable = false;
    // These cloned hotbar parts are hidden.
    foreach (string part in new[] { "durability", "equiped", "queued", "selected" })
    {
      slot.transform.Find(part)?.gameObject.SetActive(false);
    }
    Label(slot.transform.Find("binding")?.GetComponent<TMP_Text>(), index);
    return slot;
  }

  /// <summary>The keybind label of a slot.</summary>
  public static void Label(TMP_Text binding, int slot)
  {
    if (binding == null) return;
    binding.text = CasterWords.KeyOf(slot);
    // Auto-sizing down to a minimum size of 8, with no wrapping, keeps long key names on one line.
    binding.enableAutoSizing = true;
    binding.fontSizeMin = 8f;
    binding.textWrappingMode = TextWrappingModes.NoWrap;
  }
}
