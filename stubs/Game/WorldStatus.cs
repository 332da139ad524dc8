// Stand-in for the game: status effects, a character's status effect manager, and skills.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public partial class StatusEffect : ScriptableObject
{
    public string m_name = "";
    public string m_tooltip = "";
    public Sprite m_icon;
    // Seconds the effect lasts; 0 lasts until removed (set bonuses, equipment).
    public float m_ttl;
    public float m_time;
    public Character m_character;
    public int m_nameHash;

    // The effect is known by the hash of its object name.
    public int NameHash() => m_nameHash != 0 ? m_nameHash : m_nameHash = name.GetStableHashCode();

    public virtual void Setup(Character character)
    {
        m_character = character;
        m_time = 0f;
    }

    public virtual void UpdateStatusEffect(float dt) => m_time += dt;
    public virtual bool IsDone() => m_ttl > 0f && m_time >= m_ttl;
    public void ResetTime() => m_time = 0f;

    public virtual void ModifySpeed(float baseSpeed, ref float speed) { }
    public virtual void ModifySkillLevel(Skills.SkillType skill, ref float level) { }
    public virtual void ModifyDamageMods(List<HitData.DamageModPair> mods) { }
}

public partial class SE_Stats : StatusEffect
{
    public float m_healthRegenMultiplier = 1f;
    public float m_speedModifier;
    public float m_runStaminaDrainModifier;
    public float m_staminaUpFront;
    public List<HitData.DamageModPair> m_mods = new List<HitData.DamageModPair>();
    public Skills.SkillType m_skillLevel = Skills.SkillType.None;
    public float m_skillLevelModifier;

    // Stamina given up front, as the effect starts.
    public override void Setup(Character character)
    {
        base.Setup(character);
        if (m_staminaUpFront > 0f && character != null) character.AddStamina(m_staminaUpFront);
    }

    public override void ModifySpeed(float baseSpeed, ref float speed) => speed += baseSpeed * m_speedModifier;
    public override void ModifyDamageMods(List<HitData.DamageModPair> mods) => mods.AddRange(m_mods);

    public override void ModifySkillLevel(Skills.SkillType skill, ref float level)
    {
        if (skill == m_skillLevel || m_skillLevel == Skills.SkillType.All) level += m_skillLevelModifier;
    }
}

public partial class SEMan
{
    public Character m_character;
    public readonly List<StatusEffect> m_statusEffects = new List<StatusEffect>();

    public SEMan(Character character, ZNetView nview) => m_character = character;

    public List<StatusEffect> GetStatusEffects() => m_statusEffects;
    public bool HaveStatusEffect(int hash) => GetStatusEffect(hash) != null;
    public StatusEffect GetStatusEffect(int hash) => m_statusEffects.Find(se => se != null && se.NameHash() == hash);

    // Known effects come from the item database; a running one only has its time reset.
    public StatusEffect AddStatusEffect(int hash, bool resetTime = false)
    {
        StatusEffect had = GetStatusEffect(hash);
        if (had != null)
        {
            if (resetTime) had.ResetTime();
            return had;
        }
        StatusEffect known = ObjectDB.instance != null ? ObjectDB.instance.GetStatusEffect(hash) : null;
        return known != null ? AddStatusEffect(known, resetTime) : null;
    }

    // Each character gets its own copy of the effect.
    public StatusEffect AddStatusEffect(StatusEffect effect, bool resetTime = false)
    {
        StatusEffect had = GetStatusEffect(effect.NameHash());
        if (had != null)
        {
            if (resetTime) had.ResetTime();
            return had;
        }
        StatusEffect copy = Object.Instantiate(effect);
        copy.name = effect.name;
        copy.m_nameHash = effect.NameHash();
        copy.Setup(m_character);
        m_statusEffects.Add(copy);
        return copy;
    }

    public bool RemoveStatusEffect(int hash, bool quiet = false)
    {
        // The quiet flag is ignored here and the removed effect is not stopped, whereas the game
        // stops the effect as it takes it off the character.
        StatusEffect had = GetStatusEffect(hash);
        return had != null && m_statusEffects.Remove(had);
    }

    public void Update(float dt)
    {
        foreach (StatusEffect se in m_statusEffects.ToArray()) se.UpdateStatusEffect(dt);
        m_statusEffects.RemoveAll(se => se == null || se.IsDone());
    }

    public void ModifySpeed(float baseSpeed, ref float speed) { foreach (var se in m_statusEffects) se.ModifySpeed(baseSpeed, ref speed); }
    public void ModifySkillLevel(Skills.SkillType skill, ref float level) { foreach (var se in m_statusEffects) se.ModifySkillLevel(skill, ref level); }
    public void ModifyDamageMods(List<HitData.DamageModPair> mods) { foreach (var se in m_statusEffects) se.ModifyDamageMods(mods); }

    // The summed speed modifiers, as a share of the base speed.
    public float GetSpeedModifier()
    {
        float speed = 0f;
        ModifySpeed(1f, ref speed);
        return speed;
    }

    // Damage after the effects' modifiers; of several for one type, the most protective counts.
    public HitData.DamageTypes ModifyDamage(HitData.DamageTypes damage)
    {
        var mods = new List<HitData.DamageModPair>();
        ModifyDamageMods(mods);
        var factor = new Dictionary<HitData.DamageType, float>();
        foreach (HitData.DamageModPair mod in mods)
        {
            float f = mod.m_modifier switch
            {
                HitData.DamageModifier.Resistant => 0.5f, HitData.DamageModifier.VeryResistant => 0.25f,
                HitData.DamageModifier.Weak => 1.5f, HitData.DamageModifier.VeryWeak => 2f,
                HitData.DamageModifier.Immune or HitData.DamageModifier.Ignore => 0f, _ => 1f
            };
            factor[mod.m_type] = factor.TryGetValue(mod.m_type, out float had) ? Mathf.Min(had, f) : f;
        }
        float F(HitData.DamageType type) => factor.TryGetValue(type, out float f) ? f : 1f;
        damage.m_blunt *= F(HitData.DamageType.Blunt); damage.m_slash *= F(HitData.DamageType.Slash);
        damage.m_pierce *= F(HitData.DamageType.Pierce); damage.m_fire *= F(HitData.DamageType.Fire);
        damage.m_frost *= F(HitData.DamageType.Frost); damage.m_lightning *= F(HitData.DamageType.Lightning);
        damage.m_poison *= F(HitData.DamageType.Poison); damage.m_spirit *= F(HitData.DamageType.Spirit);
        return damage;
    }
}

public partial class Skills
{
    public enum SkillType
    {
        None, Swords, Knives, Clubs, Polearms, Spears, Blocking, Axes, Bows, ElementalMagic, BloodMagic, Unarmed, All = 999
    }

    // Points of practice a skill needs for each level.
    public float m_pointsPerLevel = 1f;
    public Character m_owner;
    public readonly Dictionary<SkillType, float> m_levels = new Dictionary<SkillType, float>();
    public readonly Dictionary<SkillType, float> m_accumulator = new Dictionary<SkillType, float>();

    public Skills(Character owner) => m_owner = owner;

    public float GetSkillLevel(SkillType skill) => m_levels.TryGetValue(skill, out float level) ? level : 0f;
    public void SetSkillLevel(SkillType skill, float level) => m_levels[skill] = Mathf.Clamp(level, 0f, 100f);

    // Practice adds up; each full level's worth of points raises the skill by one.
    public void RaiseSkill(SkillType skill, float factor = 1f)
    {
        if (skill == SkillType.None) return;
        float points = (m_accumulator.TryGetValue(skill, out float had) ? had : 0f) + factor;
        float need = m_pointsPerLevel * (1f + GetSkillLevel(skill) * 0.1f);
        while (points >= need && GetSkillLevel(skill) < 100f)
        {
            points -= need;
            SetSkillLevel(skill, GetSkillLevel(skill) + 1f);
            need = m_pointsPerLevel * (1f + GetSkillLevel(skill) * 0.1f);
        }
        m_accumulator[skill] = points;
    }
}
