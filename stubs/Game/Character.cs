// Stand-in for the game: Character, every creature and player: health, status effects, skills, walking, ground.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public partial class Character : MonoBehaviour
{
    private static readonly List<Character> s_characters = new();
    private static int s_groundMask;

    public ZNetView m_nview;
    public ZSyncAnimation m_zanim;
    public Vector3 m_moveDir;
    public string m_name = "";
    public bool m_tamed;
    public float m_health = 25f;
    public float m_maxHealth = 25f;
    public float m_speed = 4f;
    public float m_runSpeed = 7f;
    public float m_turnSpeed = 300f;
    public float m_jumpForce = 8f;
    public float m_staggerTimer;
    [System.NonSerialized] public bool m_run;
    [System.NonSerialized] public Vector3 m_velocity;
    [System.NonSerialized] public float m_groundHeight;
    [System.NonSerialized] protected SEMan m_seman;

    public static List<Character> GetAllCharacters() => s_characters;

    public static void GetCharactersInRange(Vector3 point, float range, List<Character> characters)
    {
        foreach (var character in s_characters)
        {
            if (character != null && Vector3.Distance(character.transform.position, point) < range) characters.Add(character);
        }
    }

    private void Awake() => SetUpCharacter();

    // The game's wake-up for every character; Humanoid and Player call it from their own Awake.
    protected void SetUpCharacter()
    {
        if (!s_characters.Contains(this)) s_characters.Add(this);
        if (m_nview == null) m_nview = GetComponent<ZNetView>();
        if (m_zanim == null) m_zanim = GetComponent<ZSyncAnimation>();
        m_seman ??= new SEMan(this, m_nview);
        m_groundHeight = transform.position.y;
    }

    private void OnDestroy()
    {
        s_characters.Remove(this);
        if (this is Player player) Player.Forget(player);
    }

    /// <summary>
    /// Here walking and falling write the transform each frame, with a fixed gravity of 20 and a
    /// downward ray for the ground, while the game moves its rigidbody in its physics step.
    /// </summary>
    private void Update() => Tick(Time.deltaTime);

    protected virtual void Tick(float dt)
    {
        if (m_staggerTimer > 0f) m_staggerTimer -= dt;
        m_seman?.Update(dt);
        UpdateGround(dt);
        if (!IsDead()) UpdateWalking(dt);
    }

    // Moves along m_moveDir; a humanoid's attack slows the walk by its speed factor.
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateWalking(float dt)
    {
        UpdateRotation(dt);
        if (!CanWalk()) return;
        var move = m_moveDir;
        move.y = 0f;
        if (move.sqrMagnitude > 1f) move.Normalize();
        float speed = (m_run ? m_runSpeed : m_speed) * (1f + GetSpeedModifier());
        if (this is Humanoid humanoid) speed *= humanoid.AttackMoveFactor();
        if (move.sqrMagnitude > 0f) MoveTo(transform.position + move * speed * dt);
    }

    protected virtual bool CanWalk() => !IsStaggering();

    protected virtual float GetSpeedModifier() => m_seman != null ? m_seman.GetSpeedModifier() : 0f;

    protected virtual void UpdateRotation(float dt)
    {
        var face = m_moveDir;
        face.y = 0f;
        if (face.sqrMagnitude > 0.0001f) TurnTowards(face, m_turnSpeed * dt);
    }

    protected void TurnTowards(Vector3 direction, float maxDegrees)
    {
        direction.y = 0f;
        if (direction.sqrMagnitude < 0.0001f || maxDegrees <= 0f) return;
        transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(direction), maxDegrees);
        MovedBody();
    }

    public void MoveTo(Vector3 position)
    {
        transform.position = position;
        MovedBody();
    }

    protected virtual void MovedBody() { }

    // Gravity down to the highest solid thing below; where nothing is below, the last ground height holds.
    private void UpdateGround(float dt)
    {
        if (s_groundMask == 0) s_groundMask = LayerMask.GetMask("Default", "static_solid", "Default_small", "piece", "terrain", "vehicle");
        var at = transform.position;
        if (Physics.Raycast(at + Vector3.up * 0.5f, Vector3.down, out RaycastHit hit, 1000f, s_groundMask, QueryTriggerInteraction.Ignore))
            m_groundHeight = hit.point.y;
        if (at.y > m_groundHeight + 0.05f || m_velocity.y > 0f)
        {
            m_velocity.y -= 20f * dt;
            at.y = Mathf.Max(m_groundHeight, at.y + m_velocity.y * dt);
            if (at.y <= m_groundHeight) m_velocity.y = 0f;
        }
        else
        {
            at.y = m_groundHeight;
            m_velocity.y = 0f;
        }
        if (at != transform.position) MoveTo(at);
    }

    public bool IsOnGround() => m_velocity.y <= 0f && transform.position.y <= m_groundHeight + 0.05f;

    public virtual bool Jump()
    {
        if (!IsOnGround() || IsDead() || IsStaggering()) return false;
        m_velocity.y = m_jumpForce;
        return true;
    }

    public bool IsDead() => m_health <= 0f;
    public virtual bool IsPlayer() => false;
    public bool IsTamed() => m_tamed;
    public bool IsStaggering() => m_staggerTimer > 0f;
    /// <summary>
    /// The force direction is ignored and a stagger is only a fixed 0.8 s timer here, while the
    /// game sends the stagger over the network and plays a stagger animation.
    /// </summary>
    public void Stagger(Vector3 forceDirection) => m_staggerTimer = 0.8f;

    public float GetHeight()
    {
        var capsule = GetComponent<CapsuleCollider>();
        return (capsule != null ? capsule.height : 1.8f) * transform.lossyScale.y;
    }

    public float GetRadius()
    {
        var capsule = GetComponent<CapsuleCollider>();
        return (capsule != null ? capsule.radius : 0.4f) * transform.lossyScale.x;
    }

    public Vector3 GetCenterPoint() => transform.position + Vector3.up * (GetHeight() * 0.5f);

    public ZDOID GetZDOID()
    {
        var zdo = m_nview != null && m_nview.IsValid() ? m_nview.GetZDO() : null;
        return zdo != null ? zdo.m_uid : ZDOID.None;
    }

    public SEMan GetSEMan() => m_seman ??= new SEMan(this, m_nview);

    public virtual Skills GetSkills() => null;

    // The skill's level, raised or lowered by status effects, as a share of 100.
    public float GetSkillFactor(Skills.SkillType skill)
    {
        var skills = GetSkills();
        if (skills == null) return 0f;
        float level = skills.GetSkillLevel(skill);
        GetSEMan().ModifySkillLevel(skill, ref level);
        return Mathf.Clamp01(level / 100f);
    }

    public virtual void RaiseSkill(Skills.SkillType skill, float amount = 1f) => GetSkills()?.RaiseSkill(skill, amount);

    public float GetHealth() => m_health;
    public virtual float GetMaxHealth() => m_maxHealth;
    public void SetHealth(float health) => m_health = Mathf.Clamp(health, 0f, GetMaxHealth());

    /// <summary>
    /// showText is ignored and health is set on the spot here, while the game sends the heal over
    /// the network and can show the amount as floating text.
    /// </summary>
    public void Heal(float amount, bool showText)
    {
        if (IsDead() || amount <= 0f) return;
        m_health = Mathf.Min(m_health + amount, GetMaxHealth());
    }

    public virtual void AddStamina(float amount) { }

    protected virtual bool IsDodgeInvincible() => false;

    // Takes the hit's total damage, lessened by status-effect resistances; a big hit staggers.
    public void Damage(HitData hit)
    {
        // The hit lands at once on the local health with only status-effect changes, while the
        // game sends it to the owner over the network, where armour and blocking are also weighed.
        if (IsDead() || hit == null || IsDodgeInvincible()) return;
        float damage = GetSEMan().ModifyDamage(hit.m_damage).GetTotalDamage();
        m_health = Mathf.Max(0f, m_health - damage);
        if (damage >= GetMaxHealth() * 0.3f) Stagger(hit.m_dir);
    }
}
