// Stand-in for the game: items and their shared data, inventories, hits and damage, effect lists.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

public partial class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new ItemData();

    // Wakes the item: a world copy knows the database prefab it drops as.
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake()
    {
        m_itemData ??= new ItemData();
        m_itemData.m_customData ??= new Dictionary<string, string>();
        if (m_itemData.m_dropPrefab == null && ObjectDB.instance != null)
            m_itemData.m_dropPrefab = ObjectDB.instance.GetItemPrefab(name.Replace("(Clone)", ""));
    }

    [Serializable]
    public partial class ItemData
    {
        public enum HelmetHairType { Default, HiddenHood, HiddenHat, HiddenScarf }

        public enum ItemType
        {
            Material, Consumable, OneHandedWeapon, Bow, Shield, Helmet, Chest, Legs, TwoHandedWeapon, Misc
        }

        public SharedData m_shared = new SharedData();
        public int m_stack = 1;
        public float m_durability = 100f;
        public int m_quality = 1;
        public bool m_equipped;
        public Dictionary<string, string> m_customData = new Dictionary<string, string>();
        public GameObject m_dropPrefab;

        // A new item of the same kind: shared data is shared, the item's own data is copied.
        public ItemData Clone()
        {
            var copy = (ItemData)MemberwiseClone();
            copy.m_customData = new Dictionary<string, string>(m_customData ?? new Dictionary<string, string>());
            return copy;
        }

        public float GetMaxDurability(int quality) => m_shared.m_maxDurability + Mathf.Max(0, quality - 1) * m_shared.m_durabilityPerLevel;
        public float GetArmor(int quality) => m_shared.m_armor + Mathf.Max(0, quality - 1) * m_shared.m_armorPerLevel;
        public float GetBlockPower(int quality) => m_shared.m_blockPower + Mathf.Max(0, quality - 1) * m_shared.m_blockPowerPerLevel;

        public HitData.DamageTypes GetDamage(int quality)
        {
            HitData.DamageTypes damage = m_shared.m_damages.Clone();
            damage.Add(m_shared.m_damagesPerLevel, Mathf.Max(0, quality - 1));
            return damage;
        }

        public string GetTooltip() => GetTooltip(this, m_quality, false, 0f, -1, false);

        // The game's plain tooltip: description then figures, localised.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetTooltip(ItemData item, int qualityLevel, bool crafting, float worldLevel, int stackOverride, bool compact)
        {
            // The text is a short labelled summary built in this stub, laid out unlike the game's
            // tooltip, and the worldLevel and compact arguments are not read at all.
            SharedData s = item.m_shared;
            var text = new StringBuilder(s.m_description ?? "");
            void Line(string label, object value) => text.Append('\n').Append(label).Append(": ").Append(value);
            if (s.m_maxStackSize > 1) Line("Stack", (stackOverride >= 0 ? stackOverride : item.m_stack) + "/" + s.m_maxStackSize);
            Line("Weight", s.m_weight.ToString("0.0"));
            if (qualityLevel > 1 || s.m_maxQuality > 1) Line("Quality", qualityLevel);
            if (s.m_useDurability) Line("Durability", Mathf.CeilToInt(crafting ? item.GetMaxDurability(qualityLevel) : item.m_durability) + "/" + Mathf.CeilToInt(item.GetMaxDurability(qualityLevel)));
            float damage = item.GetDamage(qualityLevel).GetTotalDamage();
            if (damage > 0f) Line("Damage", damage.ToString("0.#"));
            if (s.m_blockPower > 0f) Line("Block", item.GetBlockPower(qualityLevel).ToString("0.#"));
            if (s.m_armor > 0f) Line("Armor", item.GetArmor(qualityLevel).ToString("0.#"));
            if (s.m_movementModifier != 0f) Line("Movement", (s.m_movementModifier * 100f).ToString("+0;-0") + "%");
            if (s.m_eitrRegenModifier != 0f) Line("Eitr regen", (s.m_eitrRegenModifier * 100f).ToString("+0;-0") + "%");
            if (s.m_food > 0f) Line("Food", s.m_food + " health, " + s.m_foodStamina + " stamina, " + s.m_foodEitr + " eitr, " + s.m_foodBurnTime + " s");
            foreach (HitData.DamageModPair mod in s.m_damageModifiers) Line(mod.m_type.ToString(), mod.m_modifier);
            if (s.m_equipStatusEffect != null) Line("Effect", s.m_equipStatusEffect.m_name);
            if (s.m_setStatusEffect != null && s.m_setSize > 0) Line("Set (" + s.m_setSize + ")", s.m_setStatusEffect.m_name);
            if (s.m_consumeStatusEffect != null) Line("Effect", s.m_consumeStatusEffect.m_name);
            return Localization.instance.Localize(text.ToString());
        }

        [Serializable]
        public partial class SharedData
        {
            public string m_name = "";
            public string m_description = "";
            public ItemType m_itemType = ItemType.Misc;
            public Sprite[] m_icons = new Sprite[0];
            public int m_variants;
            public float m_weight = 1f;
            public int m_maxStackSize = 1;
            public int m_maxQuality = 1;
            public bool m_teleportable = true;
            public float m_maxDurability = 100f;
            public float m_durabilityPerLevel = 50f;
            public bool m_useDurability;
            public float m_useDurabilityDrain = 1f;
            public float m_movementModifier;
            public float m_eitrRegenModifier;
            public Skills.SkillType m_skillType = Skills.SkillType.Swords;
            public HitData.DamageTypes m_damages;
            public HitData.DamageTypes m_damagesPerLevel;
            public float m_attackForce = 30f;
            public Attack m_attack = new Attack();
            public Attack m_secondaryAttack = new Attack();
            public float m_blockPower = 10f;
            public float m_blockPowerPerLevel;
            public float m_deflectionForce;
            public float m_deflectionForcePerLevel;
            public float m_timedBlockBonus = 1.5f;
            public float m_perfectBlockAdrenaline;
            public float m_armor = 10f;
            public float m_armorPerLevel = 1f;
            public Material m_armorMaterial;
            public List<HitData.DamageModPair> m_damageModifiers = new List<HitData.DamageModPair>();
            public HelmetHairType m_helmetHideHair = HelmetHairType.Default;
            public HelmetHairType m_helmetHideBeard = HelmetHairType.Default;
            public StatusEffect m_equipStatusEffect;
            public string m_setName = "";
            public int m_setSize;
            public StatusEffect m_setStatusEffect;
            public float m_food;
            public float m_foodStamina;
            public float m_foodEitr;
            public float m_foodBurnTime;
            public float m_foodRegen;
            public StatusEffect m_consumeStatusEffect;
        }
    }
}

public partial class Inventory
{
    public string m_name = "Inventory";
    public int m_width = 8;
    public int m_height = 4;
    public List<ItemDrop.ItemData> m_inventory = new List<ItemDrop.ItemData>();
    public Action m_onChanged;

    public Inventory() { }

    public Inventory(string name, int w, int h)
    {
        m_name = name;
        m_width = w;
        m_height = h;
    }

    public List<ItemDrop.ItemData> GetAllItems() => m_inventory;

    // Stacks onto a same-named stack with room, else takes a slot; false when full.
    public bool AddItem(ItemDrop.ItemData item)
    {
        // Slots are only counted here, with no grid positions, and an item that does not fit whole
        // on one stack takes a new slot instead of topping up existing stacks, unlike the game,
        // which places items on its grid and fills stacks first.
        if (item == null) return false;
        ItemDrop.ItemData stack = item.m_shared.m_maxStackSize > 1
            ? m_inventory.Find(i => i != item && i.m_shared.m_name == item.m_shared.m_name && i.m_quality == item.m_quality
                && i.m_stack + item.m_stack <= i.m_shared.m_maxStackSize)
            : null;
        if (stack != null) stack.m_stack += item.m_stack;
        else if (m_inventory.Contains(item) || m_inventory.Count >= m_width * m_height) return false;
        else m_inventory.Add(item);
        Changed();
        return true;
    }

    // A new item made from an item prefab.
    public ItemDrop.ItemData AddItem(GameObject prefab, int amount)
    {
        ItemDrop drop = prefab != null ? prefab.GetComponent<ItemDrop>() : null;
        if (drop == null) return null;
        ItemDrop.ItemData item = drop.m_itemData.Clone();
        item.m_dropPrefab = prefab;
        item.m_stack = amount;
        item.m_durability = item.GetMaxDurability(item.m_quality);
        return AddItem(item) ? item : null;
    }

    public bool RemoveItem(ItemDrop.ItemData item)
    {
        if (!m_inventory.Remove(item)) return false;
        Changed();
        return true;
    }

    public void RemoveOneItem(ItemDrop.ItemData item)
    {
        if (!m_inventory.Contains(item)) return;
        if (--item.m_stack <= 0) m_inventory.Remove(item);
        Changed();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Changed() => m_onChanged?.Invoke();
}

public partial class HitData
{
    [Serializable]
    public partial struct DamageTypes
    {
        public float m_damage, m_blunt, m_slash, m_pierce, m_chop, m_fire, m_frost, m_lightning, m_poison, m_spirit;

        // Chop only fells trees; it hurts no one.
        public float GetTotalDamage() => m_damage + m_blunt + m_slash + m_pierce + m_fire + m_frost + m_lightning + m_poison + m_spirit;
        public DamageTypes Clone() => this;

        public void Modify(float multiplier)
        {
            m_damage *= multiplier; m_blunt *= multiplier; m_slash *= multiplier; m_pierce *= multiplier;
            m_chop *= multiplier; m_fire *= multiplier; m_frost *= multiplier;
            m_lightning *= multiplier; m_poison *= multiplier; m_spirit *= multiplier;
        }

        public void Add(DamageTypes other, int multiplier = 1)
        {
            m_damage += other.m_damage * multiplier; m_blunt += other.m_blunt * multiplier; m_slash += other.m_slash * multiplier;
            m_pierce += other.m_pierce * multiplier; m_chop += other.m_chop * multiplier;
            m_fire += other.m_fire * multiplier; m_frost += other.m_frost * multiplier; m_lightning += other.m_lightning * multiplier;
            m_poison += other.m_poison * multiplier; m_spirit += other.m_spirit * multiplier;
        }
    }

    [Serializable]
    public partial struct DamageModPair
    {
        public DamageType m_type;
        public DamageModifier m_modifier;
    }

    public enum DamageType { Blunt, Slash, Pierce, Fire, Frost, Lightning, Poison, Spirit }
    public enum DamageModifier { Normal, Resistant, Weak, Immune, Ignore, VeryResistant, VeryWeak }

    public DamageTypes m_damage;
    public Vector3 m_point;
    public Vector3 m_dir;
    public float m_pushForce;
    public Skills.SkillType m_skill;
    public ZDOID m_attacker = ZDOID.None;
}

[Serializable]
public partial class EffectList
{
    [Serializable]
    public partial class EffectData
    {
        public GameObject m_prefab;
        public bool m_enabled = true;
        public bool m_attach;
    }

    public EffectData[] m_effectPrefabs = new EffectData[0];

    // Spawns each enabled effect there; attached ones ride on the parent.
    public GameObject[] Create(Vector3 basePos, Quaternion baseRot, Transform baseParent = null, float scale = 1f)
    {
        var made = new List<GameObject>();
        foreach (EffectData effect in m_effectPrefabs)
        {
            if (effect == null || !effect.m_enabled || effect.m_prefab == null) continue;
            GameObject go = Object.Instantiate(effect.m_prefab, basePos, baseRot);
            if (effect.m_attach && baseParent != null) go.transform.SetParent(baseParent, true);
            if (scale != 1f) go.transform.localScale *= scale;
            made.Add(go);
        }
        return made.ToArray();
    }
}
