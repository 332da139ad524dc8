using EliteEquipment.Core;
using UnityEngine;

namespace EliteEquipment.Weapons;

/// <summary>How a weapon's model is worn.</summary>
public enum WeaponKind { Fist, Dual, Handed }

/// <summary>
/// What a weapon copies, where its model goes, what it deals and what it costs.
/// </summary>
public sealed class WeaponSet
{
    public WeaponKind Kind;
    /// <summary>The copy's prefab name.</summary>
    public string Prefab;
    /// <summary>The bundle's model and icon name.</summary>
    public string Asset;

    /// <summary>The game's item the copy is made from.</summary>
    public string Base;
    /// <summary>The game's item the material is borrowed from.</summary>
    public string Look;
    /// <summary>The part of that item the material is taken from.</summary>
    public string LookPart;
    /// <summary>The copy's damages.</summary>
    public HitData.DamageTypes Damage;

    /// <summary>The game's item whose recipe the copy's recipe is placed beside.</summary>
    public string Beside;
    /// <summary>
    /// Cost is passed as is to every install of the recipe.
    /// </summary>
    public RecipePart[] Cost;
    /// <summary>Where the trail's base and tip go, in the attach's space.</summary>
    public Vector3? TrailBase;
    public Vector3? TrailTip;

    /// <summary>Thrown weapons throw the copy's own projectile, the base's model swapped for the bundle's.</summary>
    public bool Thrown;
    /// <summary>
    /// ThrownPosition and ThrownRotation are read only when Thrown is set. The rotation is in Euler
    /// degrees.
    /// </summary>
    public Vector3 ThrownPosition;
    public Vector3 ThrownRotation;

    /// <summary>
    /// The name and description tokens are derived from Asset.
    /// </summary>
    public string Token => Translations.Lang.Token(Asset);
    public string DescriptionToken => Translations.Lang.Token(Asset + "_desc");

    /// <summary>
    /// Item and Projectile are filled in while building, and stay null for a set that was not made.
    /// </summary>
    public GameObject Item;
    public GameObject Projectile;
}
