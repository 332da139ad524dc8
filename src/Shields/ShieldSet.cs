using EliteEquipment.Core;
using UnityEngine;

namespace EliteEquipment.Shields;

public sealed class ShieldSet
{
    public ShieldKind Kind = null!;

    public string Prefab    = "";
    public string Asset = "";

    // The game shield the item is copied from
    public string Base     = "";

    // The game shield whose recipe the item's is crafted beside
    public string Shield = "";

    // The game shield whose material the item wears, if any
    public string? Look;

    public float Block;

    public float Deflection;
    public float DeflectionPerLevel;

    public float Weight;

    public float Durability;

    public float Gloss;

    public float MetalGloss;

    /// <summary>
    /// Each part is the first level's amount plus its per-level increase
    /// </summary>
    public RecipePart[] Cost = null!;

    /// <summary>
    /// Null until built and after a failed build; recipes and registration pass over it then
    /// </summary>
    public GameObject? Item;

    public string Token => Translations.Lang.Token(Word);
    public string DescriptionToken => Translations.Lang.Token($"{Word}_desc");
    /// <summary>
    /// The asset name is the language key, so the name reads the key "ee_buckler_wood" and its
    /// description "ee_buckler_wood_desc"
    /// </summary>
    public string Word => Asset;
}
