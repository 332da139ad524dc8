namespace EliteEquipment.Casters
{
  /// <summary>
  /// A wand stores its two spell slots in its custom data as "key,key". An empty key means the slot
  /// is free.
  /// </summary>
  public static class Loadout
  {
    public const int Slots = 2;
    public const string SlotsKey = "EliteEquipment.loadout";

    public static string[] Read(ItemDrop.ItemData wand)
    {
      string[] strArray = new string[2];
      string saved;
      // A wand with no saved loadout starts with "mend" in slot 0 and slot 1 empty.
      string[] strArray2 = (wand.m_customData.TryGetValue("EliteEquipment.loadout", out saved) ? saved : "mend").Split(',');
      for (int index = 0; index < 2; ++index)
        strArray[index] = index < strArray2.Length ? strArray2[index] : "";
      return strArray;
    }

    public static void Set(ItemDrop.ItemData wand, int slot, Spell spell)
    {
      string[] strArray = Loadout.Read(wand);
      for (int index = 0; index < 2; ++index)
      {
        // A spell is held in one slot at most. Any other slot holding it is cleared first.
        if (spell != null && strArray[index] == spell.Key)
          strArray[index] = "";
      }
      strArray[slot] = spell != null ? spell.Key : "";
      wand.m_customData["EliteEquipment.loadout"] = string.Join(",", strArray);
    }

    public static Spell In(Player player, ItemDrop.ItemData wand, int slot)
    {
      if (slot < 0 || slot >= 2)
        return (Spell) null;
      Spell key = Spells.Find(Loadout.Read(wand)[slot]);
      // A slot holding an unknown or unlearned spell reads as empty.
      return !KnownSpells.Knows(player, key) ? (Spell) null : key;
    }

    public static bool Holds(Player player, ItemDrop.ItemData wand, SpellKind kind)
    {
      for (int slot = 0; slot < 2; ++slot)
      {
        Spell spell = Loadout.In(player, wand, slot);
        if (spell != null && spell.Kind == kind)
          return true;
      }
      return false;
    }
  }
}
