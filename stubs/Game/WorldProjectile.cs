// Stand-in for the game: flying projectiles and objects that remove themselves after a while.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public partial class Projectile : MonoBehaviour
{
    public ZNetView m_nview;
    public float m_rayRadius;
    public float m_gravity;
    public float m_ttl = 4f;
    public EffectList m_hitEffects = new EffectList();
    public EffectList m_hitWaterEffects = new EffectList();
    public GameObject m_spawnOnHit;
    public HitData.DamageTypes m_damage;

    [System.NonSerialized] public Character m_owner;
    [System.NonSerialized] public ItemDrop.ItemData m_weapon;
    [System.NonSerialized] public Vector3 m_vel;
    [System.NonSerialized] public HitData m_originalHitData;
    [System.NonSerialized] public Character m_hitCharacter;
    [System.NonSerialized] public bool m_didHit;

    private static int s_solidMask;

    // Launched by an attack: from here on it flies on its own.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Setup(Character owner, Vector3 velocity, float hitNoise, HitData hitData, ItemDrop.ItemData item, ItemDrop.ItemData ammo)
    {
        m_owner = owner;
        m_vel = velocity;
        m_weapon = item;
        m_originalHitData = hitData;
        if (hitData != null) m_damage = hitData.m_damage;
        if (m_nview == null) m_nview = GetComponent<ZNetView>();
        if (velocity.sqrMagnitude > 0f) transform.rotation = Quaternion.LookRotation(velocity);
    }

    private void Update()
    {
        if (m_didHit) return;
        float dt = Time.deltaTime;
        m_ttl -= dt;
        if (m_ttl <= 0f)
        {
            Destroy(gameObject);
            return;
        }
        m_vel += Vector3.down * (m_gravity * dt);
        Vector3 from = transform.position;
        Vector3 step = m_vel * dt;
        float length = step.magnitude;
        if (length <= 0f) return;

        // The nearest of a character on the way and anything solid ends the flight.
        float best = FirstCharacter(from, step, out Character target);
        if (s_solidMask == 0) s_solidMask = LayerMask.GetMask("Default", "static_solid", "Default_small", "piece", "terrain", "vehicle");
        if (Physics.Raycast(from, step / length, out RaycastHit hit, length, s_solidMask, QueryTriggerInteraction.Ignore)
            && hit.distance / length < best)
        {
            best = hit.distance / length;
            target = null;
        }
        if (best <= 1f)
        {
            transform.position = from + step * best;
            m_hitCharacter = target;
            OnHit(transform.position);
            return;
        }
        transform.position = from + step;
        transform.rotation = Quaternion.LookRotation(m_vel);
    }

    // The share of this step at which it meets a living character other than its owner (more than 1: none).
    private float FirstCharacter(Vector3 from, Vector3 step, out Character found)
    {
        // Characters are found by a flat distance test against their radius and height rather than
        // by their colliders, unlike the game, which casts a sphere or ray along the flight.
        found = null;
        float best = 2f;
        var near = new List<Character>();
        Character.GetCharactersInRange(from + step * 0.5f, step.magnitude * 0.5f + m_rayRadius + 3f, near);
        foreach (Character c in near)
        {
            if (c == null || c == m_owner || c.IsDead()) continue;
            Vector3 foot = c.transform.position;
            Vector3 flat = new Vector3(step.x, 0f, step.z);
            Vector3 to = new Vector3(foot.x - from.x, 0f, foot.z - from.z);
            float t = flat.sqrMagnitude > 0f ? Mathf.Clamp01(Vector3.Dot(to, flat) / flat.sqrMagnitude) : 0f;
            Vector3 at = from + step * t;
            float side = new Vector3(at.x - foot.x, 0f, at.z - foot.z).magnitude;
            bool inHeight = at.y >= foot.y - m_rayRadius && at.y <= foot.y + c.GetHeight() + m_rayRadius;
            if (side <= c.GetRadius() + m_rayRadius && inHeight && t < best)
            {
                best = t;
                found = c;
            }
        }
        return best;
    }

    // The hit: damage to the character struck, the hit effects, what it spawns, and the projectile is gone.
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnHit(Vector3 hitPoint)
    {
        m_didHit = true;
        if (m_hitCharacter != null)
        {
            var hit = new HitData
            {
                m_damage = m_damage,
                m_point = hitPoint,
                m_dir = m_vel.sqrMagnitude > 0f ? m_vel.normalized : Vector3.forward,
                m_pushForce = m_originalHitData != null ? m_originalHitData.m_pushForce : 0f,
                m_skill = m_originalHitData != null ? m_originalHitData.m_skill : Skills.SkillType.None,
                m_attacker = m_owner != null ? m_owner.GetZDOID() : ZDOID.None
            };
            m_hitCharacter.Damage(hit);
        }
        m_hitEffects?.Create(hitPoint, Quaternion.identity);
        if (m_spawnOnHit != null) Instantiate(m_spawnOnHit, hitPoint, Quaternion.identity);
        Destroy(gameObject);
    }
}

public partial class TimedDestruction : MonoBehaviour
{
    public float m_timeout = 1f;
    public bool m_triggerOnAwake = true;
    [System.NonSerialized] private float m_age;

    private void Update()
    {
        if (!m_triggerOnAwake) return;
        m_age += Time.deltaTime;
        if (m_age >= m_timeout) Destroy(gameObject);
    }

    /// <summary>
    /// Trigger destroys at once in this stub, while the game waits m_timeout before it destroys the
    /// object.
    /// </summary>
    public void Trigger() => Destroy(gameObject);
}
