using BundlePrefabs;
using UnityEngine;

namespace EliteEquipment.Weapons;

/// <summary>
/// The copy's own projectile, when it throws one: a copy of the base's, with the bundle's model
/// in place of the base's, set as the copy's secondary attack projectile.
/// </summary>
public static class WeaponProjectile
{
    public static GameObject Build(WeaponSet set, GameObject item, GameObject model, Material material)
    {
        var shared = item.GetComponent<ItemDrop>().m_itemData.m_shared;
        var game = shared.m_secondaryAttack?.m_attackProjectile;
        // Weapons that are not thrown, or whose base has no projectile, get no projectile.
        if (!set.Thrown || game == null) return null;

        // Asset must be at least 3 characters long. Its first 3 are dropped from the name.
        var projectile = PrefabBench.Copy(game, "EE_projectile_" + set.Asset.Substring(3));
        WeaponParts.RemoveGameModel(projectile.transform);

        var part = WeaponParts.Place(model, projectile.transform, set.ThrownPosition,
            Quaternion.Euler(set.ThrownRotation), material);
        // The projectile keeps the base's colliders; the model's own are removed.
        foreach (var collider in part.GetComponentsInChildren<Collider>(true))
            Object.DestroyImmediate(collider);

        // The copy throws its own projectile instead of the base's.
        shared.m_secondaryAttack.m_attackProjectile = projectile;
        return projectile;
    }
}
