using BundlePrefabs;
using EliteEquipment.Core;
using Translations;
using UnityEngine;

namespace EliteEquipment.Weapons;

/// <summary>One weapon, built from the game's record of the base it copies.</summary>
public static class WeaponItem
{
    /// <summary>A copy of the base, wearing the bundle's model.</summary>
    public static GameObject Build(WeaponSet set, GameObject game, GameObject look, AssetBundle bundle)
    {
        var item = PrefabBench.Copy(game, set.Prefab);
        var model = EmbeddedBundle.Prefab(bundle, set.Asset);
        var material = WeaponParts.Material(look, set);
        // The kind decides how the model is worn. Any kind other than Dual or Fist uses the
        // one-handed path.
        if (set.Kind == WeaponKind.Dual) WeaponPair.Wear(item, model, material, set);
        else if (set.Kind == WeaponKind.Fist) WeaponFist.Wear(item, model, material, set);
        else WeaponModel.Wear(item, model, material, set);
        // This is null unless the set is Thrown and the base has a secondary attack projectile.
        set.Projectile = WeaponProjectile.Build(set, item, model, material);

        var shared = item.GetComponent<ItemDrop>().m_itemData.m_shared;
        Describe(shared, set, bundle);
        Damage(shared, set);
        return item;
    }

    private static void Describe(ItemDrop.ItemData.SharedData shared, WeaponSet set, AssetBundle bundle)
    {
        shared.m_name = set.Token;
        shared.m_description = set.DescriptionToken;
        // The bundle ships an icon per weapon, named after its asset. Where it is missing
        // the copy keeps the base's icon.
        var icon = bundle.LoadAsset<Sprite>(set.Asset + "_icon");
        if (icon != null) shared.m_icons = [icon];
        else Plugin.Log.LogWarning($"EliteEquipment: the bundle has no {set.Asset}_icon; the {set.Prefab} shows the {set.Base} icon");
    }

    /// <summary>
    /// The per-level damages are scaled by the copy's total over the base's total, then the
    /// copy's own damages replace the base's.
    /// </summary>
    private static void Damage(ItemDrop.ItemData.SharedData shared, WeaponSet set)
    {
        // Example: a copy total of 120 over a base total of 60 doubles the per-level damages.
        // Max(1) keeps a base with no damage from dividing by zero.
        float relative = set.Damage.GetTotalDamage() / Mathf.Max(1f, shared.m_damages.GetTotalDamage());
        var scaled = shared.m_damagesPerLevel.Clone();
        scaled.Modify(relative);
        shared.m_damagesPerLevel = scaled;
        // The base's damages are replaced only after their total has been read above.
        shared.m_damages = set.Damage;
    }
}
