// Stand-in for the game: Attack, one weapon swing, shot or cast: its costs, its trigger and what it does then.
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public partial class Attack
{
    public enum AttackType { Horizontal, Projectile, None }

    public Character m_character;
    public ItemDrop.ItemData m_weapon;
    public AttackType m_attackType;
    public string m_attackAnimation = "";
    public int m_attackRandomAnimations;
    public int m_attackChainLevels;
    public int m_currentAttackCainLevel;
    public float m_attackStamina = 20f;
    public float m_attackEitr;
    public float m_attackHealth;
    public float m_attackHealthPercentage;
    public float m_speedFactor = 0.2f;
    public float m_speedFactorRotation = 0.2f;
    public float m_damageMultiplier = 1f;
    public float m_attackRange = 1.5f;
    public float m_attackAngle = 90f;
    public GameObject m_attackProjectile;
    public float m_projectileVel = 10f;
    public int m_projectiles = 1;
    public float m_launchAngle;
    public float m_projectileAccuracy = 10f;
    public float m_projectileAccuracyMin = 1f;
    // Seconds from the start to the trigger, and the whole attack.
    public float m_triggerTime = 0.3f;
    public float m_attackLength = 0.6f;
    public EffectList m_hitEffect = new();
    public EffectList m_startEffect = new();
    public EffectList m_triggerEffect = new();
    public EffectList m_trailStartEffect = new();
    public EffectList m_burstEffect = new();

    [NonSerialized] private float m_time;
    [NonSerialized] private bool m_triggered;
    [NonSerialized] private bool m_done;
    [NonSerialized] private bool m_started;

    private static readonly int s_chargeHold = Animator.StringToHash("staff_charging");
    private static MethodInfo s_setTrigger;
    private static MethodInfo s_setup;
    private static readonly MethodInfo s_memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

    public Attack Clone()
    {
        var copy = (Attack)MemberwiseClone();
        copy.m_hitEffect = Copy(m_hitEffect);
        copy.m_startEffect = Copy(m_startEffect);
        copy.m_triggerEffect = Copy(m_triggerEffect);
        copy.m_trailStartEffect = Copy(m_trailStartEffect);
        copy.m_burstEffect = Copy(m_burstEffect);
        return copy;
    }

    private static EffectList Copy(EffectList list)
    {
        if (list == null) return null;
        var copy = (EffectList)s_memberwise.Invoke(list, null);
        copy.m_effectPrefabs = Array.ConvertAll(list.m_effectPrefabs ?? [], e => e == null ? null : (EffectList.EffectData)s_memberwise.Invoke(e, null));
        return copy;
    }

    // Takes the stamina, eitr and health the attack costs and starts its animation; false when they are short.
    public bool Start(Humanoid character, ZSyncAnimation zanim, ItemDrop.ItemData weapon, Attack previousAttack, float timeSinceLastAttack)
    {
        m_character = character;
        m_weapon = weapon;
        var player = character as Player;
        float stamina = GetAttackStamina();
        float eitr = GetAttackEitr(character, weapon);
        float health = m_attackHealth + character.GetMaxHealth() * m_attackHealthPercentage / 100f;
        if (player != null)
        {
            if (stamina > 0f && !player.HaveStamina(stamina)) { Hud.instance?.StaminaBarEmptyFlash(); return false; }
            if (eitr > 0f && !player.HaveEitr(eitr)) { Hud.instance?.EitrBarEmptyFlash(); return false; }
            player.UseStamina(stamina);
            player.UseEitr(eitr);
        }
        if (health > 0f)
        {
            if (character.GetHealth() <= health) return false;
            character.SetHealth(character.GetHealth() - health);
        }
        // A chain goes on when the same attack follows within a second of the last.
        m_currentAttackCainLevel = m_attackChainLevels > 1 && previousAttack != null && previousAttack.m_weapon == weapon
            && previousAttack.m_attackAnimation == m_attackAnimation && timeSinceLastAttack < m_attackLength + 1f
            ? (previousAttack.m_currentAttackCainLevel + 1) % m_attackChainLevels : 0;
        if (zanim != null && !string.IsNullOrEmpty(m_attackAnimation))
        {
            s_setTrigger ??= typeof(ZSyncAnimation).GetMethod("SetTrigger", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(string) }, null);
            s_setTrigger?.Invoke(zanim, new object[] { m_attackAnimation });
        }
        m_startEffect?.Create(character.transform.position, character.transform.rotation, character.transform);
        m_time = 0f;
        m_started = true;
        return true;
    }

    /// <summary>
    /// Returns the set cost unchanged. In the game the stamina cost is lowered by the wielder's
    /// skill.
    /// </summary>
    public float GetAttackStamina() => m_attackStamina;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public float GetAttackEitr(Character character, ItemDrop.ItemData weapon) => m_attackEitr;

    public bool IsDone() => !m_started || m_done;

    public void Update(float dt)
    {
        if (IsDone()) return;
        // A charge pose takes over an attack that has not triggered yet: it ends without going off.
        if (!m_triggered && m_character is Player player && player.m_animator != null && player.m_animator.GetBool(s_chargeHold))
        {
            m_done = true;
            return;
        }
        // The trigger here comes from elapsed time against m_triggerTime. In the game, the attack
        // animation's event triggers the attack.
        m_time += dt;
        if (!m_triggered && m_time >= m_triggerTime)
        {
            m_triggered = true;
            OnAttackTrigger();
        }
        if (m_time >= Mathf.Max(m_attackLength, m_triggerTime)) m_done = true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnAttackTrigger()
    {
        if (m_character == null) return;
        var origin = GetAttackOrigin();
        m_triggerEffect?.Create(origin.position, m_character.transform.rotation, null);
        switch (m_attackType)
        {
            case AttackType.None: DoNonAttack(); break;
            case AttackType.Projectile: ProjectileAttackTriggered(); break;
            default: DoMeleeAttack(); break;
        }
    }

    // An attack that hits nothing: the weapon's use is all there is.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DoNonAttack()
    {
        m_burstEffect?.Create(GetAttackOrigin().position, m_character.transform.rotation, null);
    }

    public Transform GetAttackOrigin()
    {
        var visuals = m_character != null ? m_character.GetComponent<VisEquipment>() : null;
        return visuals != null && visuals.m_rightHand != null ? visuals.m_rightHand : m_character.transform;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void GetProjectileSpawnPoint(out Vector3 spawnPoint, out Vector3 aimDir)
    {
        var from = m_character.transform;
        spawnPoint = GetAttackOrigin().position + from.forward * 0.5f;
        aimDir = m_character is Player player ? player.GetLookDir() : from.forward;
    }

    private HitData Hit()
    {
        var hit = new HitData();
        if (m_weapon != null)
        {
            hit.m_damage = m_weapon.GetDamage(m_weapon.m_quality);
            hit.m_damage.Modify(m_damageMultiplier);
            hit.m_pushForce = m_weapon.m_shared.m_attackForce;
            hit.m_skill = m_weapon.m_shared.m_skillType;
        }
        hit.m_attacker = m_character.GetZDOID();
        return hit;
    }

    private void ProjectileAttackTriggered()
    {
        if (m_attackProjectile == null) return;
        GetProjectileSpawnPoint(out Vector3 spawnPoint, out Vector3 aimDir);
        if (aimDir.sqrMagnitude < 0.0001f) aimDir = m_character.transform.forward;
        for (int i = 0; i < Mathf.Max(1, m_projectiles); i++)
        {
            var spread = UnityEngine.Random.Range(-1f, 1f) * Mathf.Max(m_projectileAccuracyMin, m_projectileAccuracy * (1f - m_character.GetSkillFactor(m_weapon.m_shared.m_skillType)));
            var dir = Quaternion.AngleAxis(spread, Vector3.up) * Quaternion.AngleAxis(-m_launchAngle, Vector3.Cross(Vector3.up, aimDir).normalized) * aimDir;
            if (m_projectileAccuracy <= 0f && m_projectileAccuracyMin <= 0f) dir = aimDir;
            var shot = Object.Instantiate(m_attackProjectile, spawnPoint, Quaternion.LookRotation(dir));
            var projectile = shot.GetComponent<Projectile>();
            if (projectile == null) continue;
            s_setup ??= typeof(Projectile).GetMethod("Setup", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            s_setup.Invoke(projectile, new object[] { m_character, dir.normalized * m_projectileVel, -1f, Hit(), m_weapon, null });
        }
    }

    // Hits every other character in reach within the attack's angle ahead.
    private void DoMeleeAttack()
    {
        // Finds only characters, by distance and angle. The game's melee attack casts through the
        // physics scene and can also hit objects such as trees, rocks and buildings.
        var from = m_character.transform;
        var near = new System.Collections.Generic.List<Character>();
        Character.GetCharactersInRange(from.position, m_attackRange + 1f, near);
        foreach (var target in near)
        {
            if (target == m_character || target.IsDead()) continue;
            var to = target.transform.position - from.position;
            to.y = 0f;
            if (to.magnitude - target.GetRadius() > m_attackRange || Vector3.Angle(from.forward, to) > m_attackAngle * 0.5f) continue;
            var hit = Hit();
            hit.m_point = target.GetCenterPoint();
            hit.m_dir = to.normalized;
            target.Damage(hit);
            m_hitEffect?.Create(hit.m_point, Quaternion.identity, null);
        }
    }
}
