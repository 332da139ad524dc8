// Stand-in for the game: Player, the humanoid a person drives: controls, stamina and eitr, foods, dodging, skills.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public partial class Player : Humanoid
{
    public class Food
    {
        public string m_name;
        public ItemDrop.ItemData m_item;
        public float m_time;
        public float m_health;
        public float m_stamina;
        public float m_eitr;
    }

    public static Player m_localPlayer;
    private static readonly List<Player> s_players = new();
    private static readonly int s_attackTag = Animator.StringToHash("attack");
    private static readonly int s_dodgeState = Animator.StringToHash("dodge");

    public Rigidbody m_body;
    public CapsuleCollider m_collider;
    public Animator m_animator;
    public VisEquipment m_visEquipment;
    public float m_baseHP = 25f;
    public float m_baseStamina = 50f;
    public float m_staminaRegen = 6f;
    public float m_eitrRegen = 2f;
    public float m_dodgeStaminaUsage = 10f;
    public float m_jumpStaminaUsage = 10f;
    public float m_maxCarryWeight = 300f;
    public float m_dodgeSpeed = 6f;
    public float m_dodgeTime = 0.6f;
    [NonSerialized] public Dictionary<string, string> m_customData = new();
    [NonSerialized] public List<Food> m_foods = new();
    [NonSerialized] public Skills m_skills;
    [NonSerialized] public Vector3 m_lookDir = Vector3.forward;
    [NonSerialized] public float m_stamina;
    [NonSerialized] public float m_eitr;
    [NonSerialized] public float m_staminaRegenTimer;
    [NonSerialized] public float m_eitrRegenTimer;
    [NonSerialized] public float m_queuedAttackTimer;
    [NonSerialized] public float m_queuedSecondAttackTimer;
    [NonSerialized] public float m_queuedDodgeTimer;
    [NonSerialized] public Vector3 m_queuedDodgeDir;
    [NonSerialized] public float m_dodgeTimer;
    [NonSerialized] public Vector3 m_dodgeDir;
    [NonSerialized] public bool m_dodgeInvincible;
    [NonSerialized] public bool m_dodgeInvincibleCached;
    [NonSerialized] public float m_minorActionTimer;
    [NonSerialized] public bool m_attached;

    // The person's input, read each frame for the local player (m_takeInput): hold a button by leaving it true.
    public bool m_takeInput = true;
    [NonSerialized] public Vector3 m_inputMove;
    [NonSerialized] public bool m_inputAttack;
    [NonSerialized] public bool m_inputSecondary;
    [NonSerialized] public bool m_inputBlock;
    [NonSerialized] public bool m_inputJump;
    [NonSerialized] public bool m_inputRun;
    [NonSerialized] private bool m_heldAttack, m_heldSecondary, m_heldBlock, m_heldJump;

    public static List<Player> GetAllPlayers() => s_players;

    internal static void Forget(Player player)
    {
        s_players.Remove(player);
        if (m_localPlayer == player) m_localPlayer = null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake()
    {
        SetUpHumanoid();
        if (!s_players.Contains(this)) s_players.Add(this);
        m_customData ??= new();
        m_foods ??= new();
        m_skills ??= new Skills(this);
        if (m_body == null) m_body = GetComponent<Rigidbody>();
        if (m_collider == null) m_collider = GetComponent<CapsuleCollider>();
        if (m_visEquipment == null) m_visEquipment = GetComponent<VisEquipment>();
        if (m_visEquipment != null) m_visEquipment.SetUpBody();
        if (m_animator == null) m_animator = GetComponentInChildren<Animator>() ?? gameObject.AddComponent<Animator>();
        SetUpAnimator(m_animator);
        m_lookDir = transform.forward;
        m_maxHealth = m_baseHP;
        m_health = m_baseHP;
        m_stamina = m_baseStamina;
    }

    // The layers and states of the game's player controller, for an animator that has none.
    private static void SetUpAnimator(Animator animator)
    {
        if (animator.layerCount > 0) return;
        animator.AddLayer("Base Layer");
        animator.AddState(0, "Idle");
        animator.AddState(0, "dodge", "dodge", 0.8f);
        animator.AddLayer("upperbody");
        animator.AddState(1, "None");
        animator.AddState(1, "staff_charge_start", "attack", 0.6f);
        animator.AddState(1, "staff_charge_loop", "attack", 1f);
        animator.AddState(1, "staff_charge_attack", "attack", 5.2f);
    }

    public override bool IsPlayer() => true;
    public override Skills GetSkills() => m_skills;
    public Vector3 GetLookDir() => m_lookDir;
    public void SetLookDir(Vector3 direction) => m_lookDir = direction.normalized;

    protected override void Tick(float dt)
    {
        // The controls reach a dead player too; its own methods refuse what the dead cannot do.
        if (this == m_localPlayer && m_takeInput) ReadInput();
        UpdateFood(dt);
        UpdateStats(dt);
        if (m_minorActionTimer > 0f) m_minorActionTimer -= dt;
        if (m_queuedAttackTimer > 0f) m_queuedAttackTimer -= dt;
        if (m_queuedSecondAttackTimer > 0f) m_queuedSecondAttackTimer -= dt;
        if (m_queuedAttackTimer > 0f && StartAttack(false)) m_queuedAttackTimer = 0f;
        if (m_queuedSecondAttackTimer > 0f && StartAttack(true)) m_queuedSecondAttackTimer = 0f;
        UpdateAttack(dt);
        UpdateDodge();
        base.Tick(dt);
    }

    // Buttons become presses on the frame they go down, and holds while they stay down.
    private void ReadInput()
    {
        bool attack = m_inputAttack && !m_heldAttack, secondary = m_inputSecondary && !m_heldSecondary;
        bool block = m_inputBlock && !m_heldBlock, jump = m_inputJump && !m_heldJump;
        m_heldAttack = m_inputAttack; m_heldSecondary = m_inputSecondary; m_heldBlock = m_inputBlock; m_heldJump = m_inputJump;
        SetControls(m_inputMove, attack, m_inputAttack, secondary, block, m_inputBlock, jump, m_inputRun);
    }

    // The game's reading of one frame of input: move, queue attacks, block, jump, or dodge with block held.
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SetControls(Vector3 movedir, bool attack, bool attackHold, bool secondaryAttack, bool block, bool blockHold, bool jump, bool run)
    {
        movedir.y = 0f;
        m_moveDir = movedir;
        m_run = run;
        if (attack) m_queuedAttackTimer = 0.5f;
        if (secondaryAttack) m_queuedSecondAttackTimer = 0.5f;
        m_blocking = blockHold && !InAttack() && !InDodge();
        if (!jump) return;
        if (blockHold)
        {
            var dir = movedir.sqrMagnitude > 0.01f ? movedir : -m_lookDir;
            dir.y = 0f;
            Dodge(dir.normalized);
        }
        else if (!InAttack() && !InDodge() && HaveStamina(m_jumpStaminaUsage) && Jump()) UseStamina(m_jumpStaminaUsage);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool AlwaysRotateCamera() => InAttack() || m_blocking;

    protected override void UpdateRotation(float dt)
    {
        float factor = m_currentAttack != null && !m_currentAttack.IsDone() ? m_currentAttack.m_speedFactorRotation : 1f;
        var face = AlwaysRotateCamera() ? m_lookDir : m_moveDir;
        TurnTowards(face, m_turnSpeed * factor * dt);
    }

    protected override bool CanWalk() => base.CanWalk() && !InDodge() && !IsAttached() && !InMinorAction();

    protected override void MovedBody()
    {
        if (m_body == null) return;
        m_body.position = transform.position;
        m_body.rotation = transform.rotation;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override bool InAttack()
    {
        if (base.InAttack()) return true;
        if (m_animator == null) return false;
        for (int layer = 0; layer < m_animator.layerCount; layer++)
        {
            var state = m_animator.IsInTransition(layer) ? m_animator.GetNextAnimatorStateInfo(layer) : m_animator.GetCurrentAnimatorStateInfo(layer);
            if (state.tagHash == s_attackTag) return true;
        }
        return false;
    }

    protected override bool InDodgeNow() => InDodge();
    public bool InDodge() => m_dodgeTimer > 0f;
    public bool InMinorAction() => m_minorActionTimer > 0f;
    public bool IsAttached() => m_attached;
    protected override bool IsDodgeInvincible() => m_dodgeInvincible;

    public bool IsSwimming()
    {
        var water = Physics.OverlapSphere(GetCenterPoint(), 0.1f, LayerMask.GetMask("Water", "WaterVolume"), QueryTriggerInteraction.Collide);
        return water != null && water.Length > 0;
    }

    public float GetTotalWeight()
    {
        float weight = 0f;
        foreach (var item in GetInventory().GetAllItems()) weight += item.m_shared.m_weight * Mathf.Max(1, item.m_stack);
        return weight;
    }

    /// <summary>
    /// Only the m_maxCarryWeight field is the limit here; the game's limit can also be raised by
    /// status effects.
    /// </summary>
    public bool IsEncumbered() => GetTotalWeight() > m_maxCarryWeight;

    /// <summary>
    /// Gives the field unchanged; in the game, worn gear and status effects can change the dodge
    /// cost.
    /// </summary>
    public float GetDodgeStaminaUse() => m_dodgeStaminaUsage;

    public void Dodge(Vector3 direction)
    {
        m_queuedDodgeTimer = 0.5f;
        m_queuedDodgeDir = direction;
    }

    // Starts a queued dodge when it can and pays its stamina; moves a running one; keeps the ZDO's invincibility.
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateDodge()
    {
        float dt = Time.deltaTime;
        if (m_queuedDodgeTimer > 0f) m_queuedDodgeTimer -= dt;
        if (m_dodgeTimer > 0f)
        {
            m_dodgeTimer -= dt;
            MoveTo(transform.position + m_dodgeDir * m_dodgeSpeed * dt);
        }
        if (m_queuedDodgeTimer > 0f && IsOnGround() && !IsDead() && !InAttack() && !IsEncumbered() && !InDodge() && !IsStaggering())
        {
            float cost = GetDodgeStaminaUse();
            if (HaveStamina(cost))
            {
                m_queuedDodgeTimer = 0f;
                UseStamina(cost);
                m_dodgeDir = new Vector3(m_queuedDodgeDir.x, 0f, m_queuedDodgeDir.z).normalized;
                m_dodgeTimer = m_dodgeTime;
                if (m_animator != null && m_animator.layerCount > 0) m_animator.CrossFadeInFixedTime(s_dodgeState, 0.1f, 0);
            }
            else Hud.instance?.StaminaBarEmptyFlash();
        }
        // Invincible for the first part of the dodge.
        m_dodgeInvincible = InDodge() && m_dodgeTimer > m_dodgeTime * 0.25f;
        if (m_dodgeInvincible == m_dodgeInvincibleCached) return;
        m_dodgeInvincibleCached = m_dodgeInvincible;
        if (m_nview != null && m_nview.IsValid()) m_nview.GetZDO()?.Set(ZDOVars.s_dodgeinv, m_dodgeInvincible);
    }

    public float GetMaxStamina()
    {
        GetTotalFoodValue(out _, out float stamina, out _);
        return stamina;
    }

    public float GetMaxEitr()
    {
        GetTotalFoodValue(out _, out _, out float eitr);
        return eitr;
    }

    public override float GetMaxHealth()
    {
        GetTotalFoodValue(out float hp, out _, out _);
        return hp;
    }

    public bool HaveStamina(float amount) => m_stamina >= amount;
    public bool HaveEitr(float amount) => m_eitr >= amount;

    public void UseStamina(float amount)
    {
        if (amount <= 0f) return;
        m_stamina = Mathf.Max(0f, m_stamina - amount);
        m_staminaRegenTimer = 1f;
    }

    public void UseEitr(float amount)
    {
        if (amount <= 0f) return;
        m_eitr = Mathf.Max(0f, m_eitr - amount);
        m_eitrRegenTimer = 2f;
    }

    public override void AddStamina(float amount) => m_stamina = Mathf.Min(GetMaxStamina(), m_stamina + amount);

    // Regeneration after a short pause from the last use, capped by what the foods (and gear) allow.
    private void UpdateStats(float dt)
    {
        GetTotalFoodValue(out float hp, out float stamina, out float eitr);
        m_maxHealth = hp;
        if (m_staminaRegenTimer > 0f) m_staminaRegenTimer -= dt;
        else m_stamina += m_staminaRegen * dt;
        if (m_eitrRegenTimer > 0f) m_eitrRegenTimer -= dt;
        else m_eitr += m_eitrRegen * dt;
        m_stamina = Mathf.Min(m_stamina, stamina);
        m_eitr = Mathf.Min(m_eitr, eitr);
        if (!IsDead()) m_health = Mathf.Min(m_health, hp);
    }

    private void UpdateFood(float dt)
    {
        for (int i = m_foods.Count - 1; i >= 0; i--)
        {
            m_foods[i].m_time -= dt;
            if (m_foods[i].m_time <= 0f) m_foods.RemoveAt(i);
        }
    }

    // The base values plus what every food eaten gives while it lasts.
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void GetTotalFoodValue(out float hp, out float stamina, out float eitr)
    {
        hp = m_baseHP;
        stamina = m_baseStamina;
        eitr = 0f;
        foreach (var food in m_foods)
        {
            hp += food.m_health;
            stamina += food.m_stamina;
            eitr += food.m_eitr;
        }
    }

    public bool CanEat(ItemDrop.ItemData item)
    {
        var key = FoodName(item);
        foreach (var food in m_foods)
            if (food.m_name == key && food.m_time > item.m_shared.m_foodBurnTime * 0.5f) return false;
        return m_foods.Count < 3 || m_foods.Exists(f => f.m_name == key);
    }

    private static string FoodName(ItemDrop.ItemData item) => item.m_dropPrefab != null ? item.m_dropPrefab.name : item.m_shared.m_name;

    // Eats a food (it joins the foods) and gives the item's consume effect; uses up one of the item.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool ConsumeItem(Inventory inventory, ItemDrop.ItemData item)
    {
        if (item == null) return false;
        var shared = item.m_shared;
        bool food = shared.m_food > 0f || shared.m_foodStamina > 0f || shared.m_foodEitr > 0f;
        if (!food && shared.m_consumeStatusEffect == null) return false;
        if (food && !CanEat(item))
        {
            Message(MessageHud.MessageType.Center, "$msg_nomore");
            return false;
        }
        if (shared.m_consumeStatusEffect != null) GetSEMan().AddStatusEffect(shared.m_consumeStatusEffect, true);
        if (food)
        {
            var key = FoodName(item);
            m_foods.RemoveAll(f => f.m_name == key);
            m_foods.Add(new Food { m_name = key, m_item = item, m_time = shared.m_foodBurnTime, m_health = shared.m_food,
                m_stamina = shared.m_foodStamina, m_eitr = shared.m_foodEitr });
            m_health += shared.m_food;
            m_stamina += shared.m_foodStamina;
            m_eitr += shared.m_foodEitr;
        }
        inventory?.RemoveOneItem(item);
        return true;
    }

    public void Message(MessageHud.MessageType type, string text)
    {
        if (this == m_localPlayer) MessageHud.instance?.ShowMessage(type, text);
    }
}
