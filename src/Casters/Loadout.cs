/*
 * Stores a wand's two spell slots as comma-joined keys in the item's custom data. A wand with no
 * saved entry reads as the Mend key in slot 0 and an empty slot 1. Read pads or cuts the list to
 * exactly Slots entries. Set removes the spell from any other slot before writing it, so a spell
 * sits in at most one slot. In gives null for a slot out of range, a key that matches no spell, or
 * a spell the player does not know.
 */
namespace EliteEquipment.Casters
{
  public static class Loadout
  {
    public const int Slots = 2;
    public const string SlotsKey = "EliteEquipment.loadout";

    public static string[] Read(ItemDrop.ItemData wand)
    {
      string[] keys = new string[Slots];
      string[] saved = (wand.m_customData.TryGetValue(SlotsKey, out string joined) ? joined : Spells.MendKey).Split(',');
      for (int index = 0; index < Slots; ++index)
        keys[index] = index < saved.Length ? saved[index] : "";
      return keys;
    }

    public static void Set(ItemDrop.ItemData wand, int slot, Spell spell)
    {
      string[] keys = Read(wand);
      for (int index = 0; index < Slots; ++index)
      {
        // With keys ["a", "b"], setting "a" into slot 1 clears slot 0 first and gives ["", "a"]; a
        // null spell just empties the slot.
        if (spell != null && keys[index] == spell.Key)
          keys[index] = "";
      }
      keys[slot] = spell != null ? spell.Key : "";
      wand.m_customData[SlotsKey] = string.Join(",", keys);
    }

    public static Spell In(Player player, ItemDrop.ItemData wand, int slot)
    {
      if (slot < 0 || slot >= Slots)
        return null;
      Spell spell = Spells.Find(Read(wand)[slot]);
      return !KnownSpells.Knows(player, spell) ? null : spell;
    }

    public static bool Holds(Player player, ItemDrop.ItemData wand, SpellKind kind)
    {
      for (int slot = 0; slot < Slots; ++slot)
      {
        Spell spell = In(player, wand, slot);
        // True if any slot holds a known spell of that kind.
        if (spell != null && spell.Kind == kind)
          return true;
      }
      return false;
    }
  }
}
