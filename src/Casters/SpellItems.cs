/*
 * Builds scroll items and lets players learn spells from them. Build copies the given berries
 * prefab under the spell's Item name, swaps its look for the bundled scroll model through Look and
 * Strip, and then rewrites the shared item data so the item names and describes the spell and no
 * longer acts as food. SpellLearning runs before Player.ConsumeItem. When the used item's drop
 * prefab matches a spell, it handles the use itself, so the game's consume code never runs for a
 * scroll.
 */
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using UnityEngine;

namespace EliteEquipment.Casters;

/// <summary>
/// A scroll item per spell, cloned from the berry prefab. Using a scroll teaches its spell.
/// </summary>
public static class SpellItems
{
    /// <summary>Scrolls per stack.</summary>
    private const int Stack = 10;

    public static GameObject Build(Spell spell, GameObject berries)
    {
        var item = BundlePrefabs.PrefabBench.Copy(berries, spell.Item);

        // Look runs before the shared data is edited. It only changes objects and components, so
        // the order of these two steps does not affect the text fields.
        Look(item, CasterBundles.Prefab(CasterBundles.Spells, "ee_spell_scroll"));

        var shared = item.GetComponent<ItemDrop>().m_itemData.m_shared;
        shared.m_name = spell.ItemToken;
        // The description is the generic scroll text, a blank line, then the spell's own
        // description token.
        shared.m_description = Translations.Lang.Token("ee_spellitem_desc") + "\n\n" + spell.DescriptionToken;

        shared.m_variants = 0;
        CasterItemLook.Icon(shared, CasterBundles.Sprite(CasterBundles.Spells, spell.ItemIcon));
        // This clears every food value on the copy, so using a scroll restores nothing and adds no
        // consume effect.
        NoFood(shared);

        return item;
    }

    /// <summary>
    /// The clone is no longer food, and becomes a light, stackable, teleportable scroll.
    /// </summary>
    private static void NoFood(ItemDrop.ItemData.SharedData shared)
    {
        shared.m_food = 0f;
        shared.m_foodStamina = 0f;
        shared.m_foodEitr = 0f;
        shared.m_foodRegen = 0f;
        shared.m_foodBurnTime = 0f;
        shared.m_consumeStatusEffect = null;
        shared.m_maxStackSize = Stack;
        shared.m_weight = 0.1f;
        shared.m_teleportable = true;
    }

    private static void Look(GameObject item, GameObject scroll)
    {
        // With no scroll model in the bundle, the copy keeps the berry's look unchanged.
        if (scroll == null)
        {
            return;
        }

        // This is taken before Strip runs, while the copy still has the berry's renderers.
        var dresser = BundlePrefabs.GameMaterials.Borrow(item, null, false);
        Strip(item);

        // Passing false keeps the model's local position, rotation and scale relative to the
        // item's root.
        var model = Object.Instantiate(scroll, item.transform, false);
        model.name = "model";

        // The model's own colliders go; the drop gets one box around it.
        foreach (var collider in model.GetComponentsInChildren<Collider>(true))
        {
            Object.DestroyImmediate(collider);
        }

        foreach (var tr in model.GetComponentsInChildren<Transform>(true))
        {
            // Every part of the model is moved onto the item's layer, so it is drawn and hit like
            // the drop it belongs to.
            tr.gameObject.layer = item.layer;
        }

        foreach (var part in model.GetComponentsInChildren<Renderer>(true))
        {
            if (dresser != null && part.sharedMaterial != null)
            {
                part.sharedMaterial = BundlePrefabs.GameMaterials.Plain(
                    BundlePrefabs.GameMaterials.Dress(dresser, part.sharedMaterial), 0.1f);
            }
        }

        var box = BundlePrefabs.ModelBounds.In(model, item.transform);
        var col = item.AddComponent<BoxCollider>();
        col.center = box.center;
        // Each axis is at least 0.05. A flat model measuring (0.3, 0, 0.2) gets a box of (0.3,
        // 0.05, 0.2).
        col.size = Vector3.Max(box.size, Vector3.one * 0.05f);
    }

    /// <summary>Removes the berry's renderers, meshes, colliders and LOD groups from the clone.</summary>
    private static void Strip(GameObject item)
    {
        foreach (var renderer in item.GetComponentsInChildren<Renderer>(true))
        {
            // DestroyImmediate removes objects at once. A renderer nested under a child that was
            // already destroyed compares equal to null when its turn comes, and this check skips
            // it.
            if (renderer != null)
            {
                // A renderer on a child destroys that whole child object. A renderer on the root
                // loses only the component, because destroying the root object would destroy the
                // item itself.
                if (renderer.gameObject != item)
                {
                    Object.DestroyImmediate(renderer.gameObject);
                }
                else
                {
                    Object.DestroyImmediate(renderer);
                }
            }
        }

        // Only the root's mesh filters are read here. Children that carried renderers are already
        // gone.
        foreach (var mesh in item.GetComponents<MeshFilter>())
        {
            Object.DestroyImmediate(mesh);
        }

        foreach (var collider in item.GetComponentsInChildren<Collider>(true))
        {
            Object.DestroyImmediate(collider);
        }

        foreach (var group in item.GetComponentsInChildren<LODGroup>(true))
        {
            Object.DestroyImmediate(group);
        }
    }
}

/// <summary>
/// Using a spell scroll learns its spell and uses up the scroll; a spell already known is refused.
/// </summary>
[HarmonyLib.HarmonyPatch(typeof(Player), nameof(Player.ConsumeItem))]
public static class SpellLearning
{
    [HarmonyLib.HarmonyPrefix]
    private static bool Prefix(Player __instance, Inventory inventory, ItemDrop.ItemData item, ref bool __result)
    {
        // A null item, or an item with no drop prefab, is not a scroll, and the game's own
        // ConsumeItem runs as normal.
        var spell = item?.m_dropPrefab != null ? Spells.ByItem(item.m_dropPrefab.name) : null;

        if (spell == null)
        {
            return true;
        }

        // From here on, returning false skips the game's consume. The scroll is never eaten the
        // normal way.
        __result = false;

        if (!CastersSettings.On)
        {
            // With casters turned off, using a scroll does nothing and keeps the scroll.
            return false;
        }

        var name = Translations.Lang.Get(spell.Token);

        // One scroll is removed only when Learn returns true. Otherwise the scroll stays and the
        // player is told the spell is already known.
        if (KnownSpells.Learn(__instance, spell))
        {
            inventory.RemoveOneItem(item);
            __instance.Message(MessageHud.MessageType.Center, Translations.Lang.Format("ee_spell_learned", name));
        }
        else
        {
            __instance.Message(MessageHud.MessageType.Center, Translations.Lang.Format("ee_spell_known", name));
        }

        return false;
    }
}
