using UnityEngine;

namespace EliteEquipment.Boots;

// One pair of own boots, split off its trousers
public sealed class BootSet
{
    public string Key      = "";
    public string Trousers = "";

    // Each may be missing from its bundle; what is missing keeps the trousers' own
    public Sprite?    BootsIcon;
    public Sprite?    SplitIcon;
    public Texture2D? Legs;
    public Texture2D? LegsBump;

    /// <summary>
    /// Set before the build runs, so a throw partway through never causes a second try
    /// </summary>
    public bool Built;

    /// <summary>
    /// Null until built and after a failed build; recipes and registration pass over it then
    /// </summary>
    public GameObject? Item;
    public Recipe?     Recipe;

    // The trousers' own look, read before the split changes it, so Off can give it back
    public Sprite[]?  OwnIcons;
    public Material?  OwnMaterial;
    public Material?  SplitMaterial;

    public string Prefab => "EE_Boots_" + Key;
    /// <summary>
    /// The token CasterBoots matches: "$ee_boots_seermeadows" for the key "SeerMeadows"
    /// </summary>
    public string Word => "ee_boots_" + Key.ToLowerInvariant();
}
