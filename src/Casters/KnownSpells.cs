using System.Collections.Generic;
using UnityEngine;

namespace EliteEquipment.Casters
{
  /// <summary>
  /// Learned spell keys are stored comma-joined in the player's custom data.
  /// </summary>
  public static class KnownSpells
  {
    public const string Key = "EliteEquipment.spells";

    public static bool Knows(Player player, Spell spell)
    {
      // Spells known by all need no saved entry and work even with a null player.
      return spell != null && (spell.KnownByAll || (Object) player != (Object) null && KnownSpells.Saved(player).Contains(spell.Key));
    }

    public static List<Spell> Of(Player player)
    {
      List<Spell> spellList = new List<Spell>();
      foreach (Spell spell in Spells.All)
      {
        if (KnownSpells.Knows(player, spell))
          spellList.Add(spell);
      }
      return spellList;
    }

    public static bool Learn(Player player, Spell spell)
    {
      if ((Object) player == (Object) null || KnownSpells.Knows(player, spell))
        return false;
      List<string> stringList = KnownSpells.Saved(player);
      stringList.Add(spell.Key);
      player.m_customData["EliteEquipment.spells"] = string.Join(",", (IEnumerable<string>) stringList);
      return true;
    }

    private static List<string> Saved(Player player)
    {
      List<string> stringList = new List<string>();
      string str;
      if (player.m_customData.TryGetValue("EliteEquipment.spells", out str) && !string.IsNullOrEmpty(str))
      {
        foreach (string a in str.Split(','))
        {
          // Empty pieces, for example from doubled commas, are skipped.
          if (a.Length > 0)
            stringList.Add(a);
        }
      }
      return stringList;
    }
  }
}
