// Stand-in for the game: Humanoid, a character with an inventory, worn items, and attacks.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public partial class Humanoid : Character
{
    /// <summary>
    /// This stub keeps only five equipment slots; the game's Humanoid also keeps cape, utility and
    /// ammo items.
    /// </summary>
    public ItemDrop.ItemData m_rightItem;
    public ItemDrop.ItemData m_leftItem;
    public ItemDrop.ItemData m_helmetItem;
    public ItemDrop.ItemData m_chestItem;
    public ItemDrop.ItemData m_legItem;
    [System.NonSerialized] public Inventory m_inventory;
    [System.NonSerialized] public Attack m_currentAttack;
    [System.NonSerialized] public Attack m_previousAttack;
    [System.NonSerialized] public float m_lastAttackTime = -100f;
    [System.NonSerialized] public bool m_blocking;
    // The status effects that worn items and completed sets give, by name hash.
    [System.NonSerialized] private List<StatusEffect> m_equipEffects;

    private void Awake() => SetUpHumanoid();

    protected void SetUpHumanoid()
    {
        SetUpCharacter();
        m_inventory ??= new Inventory(name, 8, 4);
    }

    public Inventory GetInventory() => m_inventory ??= new Inventory(name, 8, 4);

    public ItemDrop.ItemData GetCurrentWeapon() => m_rightItem ?? (m_leftItem != null && m_leftItem.m_shared.m_itemType == ItemDrop.ItemData.ItemType.Bow ? m_leftItem : null);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool IsItemEquiped(ItemDrop.ItemData item) => item != null && (item == m_rightItem || item == m_leftItem
        || item == m_helmetItem || item == m_chestItem || item == m_legItem);

    public bool IsBlocking() => m_blocking;

    // Puts the item into the slot its type wears, taking off whatever it displaces.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool EquipItem(ItemDrop.ItemData item, bool triggerEquipEffects = true)
    {
        if (item == null || IsItemEquiped(item)) return item != null;
        switch (item.m_shared.m_itemType)
        {
            case ItemDrop.ItemData.ItemType.OneHandedWeapon:
                if (m_rightItem != null) UnequipItem(m_rightItem, triggerEquipEffects);
                if (m_leftItem != null && m_leftItem.m_shared.m_itemType is ItemDrop.ItemData.ItemType.Bow) UnequipItem(m_leftItem, triggerEquipEffects);
                m_rightItem = item;
                break;
            case ItemDrop.ItemData.ItemType.TwoHandedWeapon:
                UnequipItem(m_rightItem, triggerEquipEffects);
                UnequipItem(m_leftItem, triggerEquipEffects);
                m_rightItem = item;
                break;
            case ItemDrop.ItemData.ItemType.Bow:
                UnequipItem(m_rightItem, triggerEquipEffects);
                UnequipItem(m_leftItem, triggerEquipEffects);
                m_leftItem = item;
                break;
            case ItemDrop.ItemData.ItemType.Shield:
                UnequipItem(m_leftItem, triggerEquipEffects);
                if (m_rightItem != null && m_rightItem.m_shared.m_itemType == ItemDrop.ItemData.ItemType.TwoHandedWeapon)
                    UnequipItem(m_rightItem, triggerEquipEffects);
                m_leftItem = item;
                break;
            case ItemDrop.ItemData.ItemType.Helmet: UnequipItem(m_helmetItem, triggerEquipEffects); m_helmetItem = item; break;
            case ItemDrop.ItemData.ItemType.Chest: UnequipItem(m_chestItem, triggerEquipEffects); m_chestItem = item; break;
            case ItemDrop.ItemData.ItemType.Legs: UnequipItem(m_legItem, triggerEquipEffects); m_legItem = item; break;
            // Capes, utility items, ammo and any other type not listed above end here unequipped,
            // with false; the game's Humanoid wears capes and utility items in slots of their own.
            default: return false;
        }
        item.m_equipped = true;
        UpdateEquipEffects();
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UnequipItem(ItemDrop.ItemData item, bool triggerEquipEffects = true)
    {
        if (item == null) return;
        if (m_rightItem == item) m_rightItem = null;
        if (m_leftItem == item) m_leftItem = null;
        if (m_helmetItem == item) m_helmetItem = null;
        if (m_chestItem == item) m_chestItem = null;
        if (m_legItem == item) m_legItem = null;
        item.m_equipped = false;
        UpdateEquipEffects();
    }

    public void UnequipAllItems()
    {
        foreach (var item in new[] { m_rightItem, m_leftItem, m_helmetItem, m_chestItem, m_legItem })
            UnequipItem(item, false);
    }

    public List<ItemDrop.ItemData> GetWornItems()
    {
        var worn = new List<ItemDrop.ItemData>();
        foreach (var item in new[] { m_rightItem, m_leftItem, m_helmetItem, m_chestItem, m_legItem })
            if (item != null) worn.Add(item);
        return worn;
    }

    // The worn items' own effects, and each set's effect once enough of its pieces are worn.
    private void UpdateEquipEffects()
    {
        var wanted = new List<StatusEffect>();
        var worn = GetWornItems();
        foreach (var item in worn)
        {
            var shared = item.m_shared;
            if (shared.m_equipStatusEffect != null && !wanted.Contains(shared.m_equipStatusEffect)) wanted.Add(shared.m_equipStatusEffect);
            if (shared.m_setStatusEffect == null || string.IsNullOrEmpty(shared.m_setName) || wanted.Contains(shared.m_setStatusEffect)) continue;
            int count = 0;
            foreach (var other in worn) if (other.m_shared.m_setName == shared.m_setName) count++;
            if (count >= shared.m_setSize) wanted.Add(shared.m_setStatusEffect);
        }
        var seman = GetSEMan();
        m_equipEffects ??= new();
        foreach (var effect in m_equipEffects)
            if (!wanted.Contains(effect)) seman.RemoveStatusEffect(effect.NameHash(), true);
        foreach (var effect in wanted)
            if (!m_equipEffects.Contains(effect)) seman.AddStatusEffect(effect, true);
        m_equipEffects.Clear();
        m_equipEffects.AddRange(wanted);
    }

    public virtual bool InAttack() => m_currentAttack != null && !m_currentAttack.IsDone();

    // Clones the weapon's attack, pays its costs and starts it.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool StartAttack(bool secondaryAttack)
    {
        if (IsDead() || IsStaggering() || InAttack() || InDodgeNow()) return false;
        var weapon = GetCurrentWeapon();
        var template = weapon == null ? null : secondaryAttack ? weapon.m_shared.m_secondaryAttack : weapon.m_shared.m_attack;
        if (template == null) return false;
        var attack = template.Clone();
        float since = Time.time - m_lastAttackTime;
        if (!attack.Start(this, m_zanim, weapon, m_previousAttack, since)) return false;
        m_currentAttack = attack;
        m_previousAttack = attack;
        m_lastAttackTime = Time.time;
        return true;
    }

    protected virtual bool InDodgeNow() => false;

    // Runs the current attack one frame.
    protected void UpdateAttack(float dt)
    {
        if (m_currentAttack != null && !m_currentAttack.IsDone()) m_currentAttack.Update(dt);
    }

    internal float AttackMoveFactor() => GetAttackSpeedFactorMovement();

    [MethodImpl(MethodImplOptions.NoInlining)]
    private float GetAttackSpeedFactorMovement()
    {
        return m_currentAttack != null && !m_currentAttack.IsDone() ? m_currentAttack.m_speedFactor : 1f;
    }

    public float GetEquipmentMovementModifier()
    {
        float sum = 0f;
        foreach (var item in GetWornItems()) sum += item.m_shared.m_movementModifier;
        return sum;
    }

    protected override float GetSpeedModifier() => base.GetSpeedModifier() + GetEquipmentMovementModifier();
}
