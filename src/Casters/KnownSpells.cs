/*
 * Tracks which spells a player has learned, as a comma-joined list of spell keys in the player's
 * custom data. Spells marked KnownByAll count as known without any saved entry. Learn adds a key
 * only when the spell is not yet known, so no key is stored twice, and reports whether it added
 * one. Of returns the known spells in Spells.All order.
 */
using System.Collections.Generic;

namespace EliteEquipment.Casters
{
  public static class KnownSpells
  {
    public const string Key = "EliteEquipment.spells";

    public static bool Knows(Player player, Spell spell)
    {
      // A null spell is never known; a KnownByAll spell counts as known even for a null player.
      return spell != null && (spell.KnownByAll || player != null && Saved(player).Contains(spell.Key));
    }

    public static List<Spell> Of(Player player)
    {
      List<Spell> known = new List<Spell>();
      foreach (Spell spell in Spells.All)
      {
        if (Knows(player, spell))
          known.Add(spell);
      }
      return known;
    }

    public static bool Learn(Player player, Spell spell)
    {
      if (player == null || Knows(player, spell))
        return false;
      List<string> keys = Saved(player);
      keys.Add(spell.Key);
      // The whole list is written again each time, so the stored string holds every key learned so
      // far.
      player.m_customData[Key] = string.Join(",", keys);
      return true;
    }

    private static List<string> Saved(Player player)
    {
      List<string> keys = new List<string>();
      if (player.m_customData.TryGetValue(Key, out string saved) && !string.IsNullOrEmpty(saved))
      {
        // Empty pieces, such as those between two commas in a row, are skipped.
        foreach (string key in saved.Split(','))
        {
          if (key.Length > 0)
            keys.Add(key);
        }
      }
      return keys;
    }
  }
}
