using UnityEngine;

namespace EliteEquipment.Shields;

public static class ShieldItem
{
    // Block power gained per upgrade level
    private const float BlockPerLevel = 6;

    // Durability gained per upgrade level
    private const float DurabilityPerLevel = 50;

    // A copy of a game shield wearing the bundle's model, with its own name, icon and stats
    public static GameObject Build(ShieldSet set, GameObject game, GameObject? look,
        AssetBundle bundle)
    {
        // The copy keeps the game shield's components, so only what is set below differs from it
        var item = BundlePrefabs.PrefabBench.Copy(game, set.Prefab);

        ShieldModel.Wear(item, game, look, BundlePrefabs.EmbeddedBundle.Prefab(bundle, set.Asset), set);

        var drop   = item.GetComponent<ItemDrop>();
        var shared = drop.m_itemData.m_shared;

        Describe(shared, set, bundle);
        Stats(shared, set);

        return item;
    }

    // Its own name and description, and the bundle's icon where there is one
    private static void Describe(ItemDrop.ItemData.SharedData shared, ShieldSet set, AssetBundle bundle)
    {
        shared.m_name        = set.Token;
        shared.m_description = set.DescriptionToken;
        // Zero variants, so the copy never offers the game shield's colour choices
        shared.m_variants    = 0;

        var icon = bundle.LoadAsset<Sprite>(set.Asset + "_icon");

        if (icon != null)
        {
            // Without the bundle icon the copy keeps the game shield's icons
            shared.m_icons = [icon];
        }
        else
        {
            Plugin.Log.LogWarning($"EliteEquipment: the bundle has no {set.Asset}_icon; the "
                                  + $"{set.Prefab} shows the {set.Base} icon");
        }
    }

    private static void Stats(ItemDrop.ItemData.SharedData shared, ShieldSet set)
    {
        shared.m_blockPower             = set.Block;
        shared.m_blockPowerPerLevel     = BlockPerLevel;
        shared.m_deflectionForce        = set.Deflection;
        shared.m_deflectionForcePerLevel = set.DeflectionPerLevel;
        shared.m_timedBlockBonus        = set.Kind.Parry;
        shared.m_perfectBlockAdrenaline = set.Kind.Adrenaline;
        shared.m_movementModifier       = set.Kind.Movement;
        shared.m_maxDurability          = set.Durability;
        shared.m_durabilityPerLevel     = DurabilityPerLevel;
        shared.m_weight                 = set.Weight;

        // No damage modifiers of the copied shield
        shared.m_damageModifiers = [];
    }
}
