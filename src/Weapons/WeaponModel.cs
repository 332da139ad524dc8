using BundlePrefabs;
using UnityEngine;

namespace EliteEquipment.Weapons;

/// <summary>
/// A one-handed weapon: the bundle's model under the copy's own attach, in place of the
/// game's model.
/// </summary>
public static class WeaponModel
{
    private const string Holder = "attach";
    private const string Name = "ee_model";

    public static void Wear(GameObject item, GameObject model, Material material, WeaponSet set)
    {
        var attach = item.transform.Find(Holder);
        if (attach == null)
        {
            Plugin.Log.LogWarning($"EliteEquipment: the {set.Base} copy has no {Holder}; the {set.Prefab} shows the game's model");
            return;
        }

        // The game's model is removed before the bundle's part is placed, so the new part is never
        // removed with it.
        WeaponParts.RemoveGameModel(attach);

        // The bundle's model goes in at the attach's origin, unturned.
        var part = WeaponParts.Place(model, attach, Vector3.zero, Quaternion.identity, material);
        part.name = Name;
        WeaponParts.Glow(attach, part.GetComponentInChildren<MeshRenderer>(true));
        WeaponParts.Trail(attach, set);

        // The copy drops the LOD group it inherited.
        WeaponParts.NoLod(item);
    }
}
