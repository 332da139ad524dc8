namespace EliteEquipment.Casters;

/// <summary>One spell.</summary>
public sealed class Spell
{
  public const float ChantRange = 10f;

  public const float ChantSeconds = 60f;

  public string Key;           // The suffix the tokens build from.
  public string Icon;          // The sprite name in the spell bundle.
  public float Eitr;           // The base Eitr cost.
  public SpellKind Kind;
  public float HueShift;
  public string Effect;
  public string Item;          // Null when every caster knows it.
  public string ItemIcon;
  public float Saturation = 1f;

  /// <summary>No hue shift and full saturation.</summary>
  public bool Gold => HueShift == 0f && Saturation == 1f;

  public string Token => Translations.Lang.Token("ee_spell_" + Key);
  public string DescriptionToken => Translations.Lang.Token("ee_spell_" + Key + "_desc");
  public string ItemToken => Translations.Lang.Token("ee_spellitem_" + Key);
  /// <summary>
  /// An empty string counts as an item, so only null makes a spell known by all.
  /// </summary>
  public bool KnownByAll => Item == null;
}
