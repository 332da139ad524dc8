using System.Collections.Generic;
using UnityEngine;

namespace EliteEquipment.Casters;

/// <summary>
/// Casts the picked spell from a wand: a mend on the caster or on a watched friend, or a chant
/// that gives its status effect to friends nearby.
/// </summary>
public static class SpellCast
{
    private const float MessageEvery = 2f;

    /// <summary>The spell picked when the attack started.</summary>
    public static Spell Casting { get; private set; }

    /// <summary>
    /// Time.time of the last refusal message, used to hold back repeats.
    /// </summary>
    private static float lastMessage;
    /// <summary>
    /// Set when a heal starts, and read when the spell lands.
    /// </summary>
    private static Character locked;

    [HarmonyLib.HarmonyPatch(typeof(Humanoid), nameof(Humanoid.StartAttack))]
    private static class StartPatch
    {
        [HarmonyLib.HarmonyPrefix]
        private static bool Prefix(Humanoid __instance, bool secondaryAttack, ref bool __result)
        {
            if (__instance != Player.m_localPlayer || CasterGearWorn.Wand(__instance) == null)
            {
                return true;
            }

            if (!CastersSettings.On)
            {
                __result = false;
                return false;
            }

            if (!secondaryAttack)
            {
                return true;
            }

            // Fixed when the attack starts, so the spell that gets cast and paid for is the one
            // that was picked, even if the slot changes during the swing.
            Casting = Loadout.In(Player.m_localPlayer, CasterGearWorn.Wand(__instance), CasterControls.Slot);

            if (Casting == null)
            {
                return Refuse(Translations.Lang.Get("ee_spell_none_ready"), ref __result);
            }

            // Heals lock on to the watched target.
            locked = Casting.Kind == SpellKind.Heal ? HealTarget.Current : null;

            return true;
        }

        [HarmonyLib.HarmonyPostfix]
        private static void Postfix(Humanoid __instance, bool secondaryAttack, bool __result)
        {
            if (__result && !secondaryAttack && __instance == Player.m_localPlayer
                         && CasterGearWorn.Wand(__instance) != null)
            {
                // The windup tracks primary wand attacks; SpellCost reads WindUp.Prepaid from it
                // to make the bolt free.
                WindUp.Started(Player.m_localPlayer);
            }

            // Turn toward the target only when the attack went ahead.
            if (__result && secondaryAttack && locked != null && __instance == Player.m_localPlayer
                && CasterGearWorn.Wand(__instance) != null)
            {
                CastTurn.Begin(locked);
            }
        }
    }

    [HarmonyLib.HarmonyPatch(typeof(Attack), nameof(Attack.DoNonAttack))]
    private static class TriggerPatch
    {
        [HarmonyLib.HarmonyPostfix]
        private static void Postfix(Attack __instance)
        {
            if (__instance.m_character is not Player player || player != Player.m_localPlayer
                || !CasterGearWorn.IsWand(__instance.m_weapon))
            {
                return;
            }

            // Takes a copy of the static Casting once, before the deferred run, so the whole cast
            // uses one spell.
            var spell = Casting;

            if (spell == null || !CastersSettings.On)
            {
                return;
            }

            // Goes through CasterSafe.Run, so a failure in a cast does not throw out of the game's
            // attack code.
            CasterSafe.Run("EliteEquipment cast", () =>
            {
                Cast(player, __instance.m_weapon, spell, Origin(__instance));
            });
        }
    }

    private static void Cast(Player caster, ItemDrop.ItemData wand, Spell spell, Vector3 tip)
    {
        CasterFx.Send(CasterFx.Cast, tip, ZDOID.None, spell, true);

        if (spell.Kind == SpellKind.Heal)
        {
            Mend(caster, wand, spell, tip);
        }
        else
        {
            Chant(caster, spell);
        }

        // Each cast raises Blood Magic by 1, whatever kind the spell is.
        caster.RaiseSkill(Skills.SkillType.BloodMagic, 1f);
    }

    private static void Mend(Player caster, ItemDrop.ItemData wand, Spell spell, Vector3 tip)
    {
        var amount = HealPower.Of(caster, wand);
        // Looked up once, when the cast goes off, and passed to the bolt, so the stamina effect is
        // decided at that time and not when the bolt lands.
        var stamina = caster.GetSEMan().HaveStatusEffect(RobeSets.Plains.BonusHash);

        // Mend the watched friend while it is still valid, otherwise the caster.
        var friend = FriendTarget.StillValid(locked, caster) && locked != caster ? locked : null;

        if (friend == null)
        {
            Heal(caster, amount, stamina);
            CasterFx.Send(CasterFx.Mend, caster.transform.position, caster.GetZDOID(), spell, true);

            return;
        }

        CasterFx.Send(CasterFx.MendBolt, tip, friend.GetZDOID(), spell, false);
        // Amount and stamina are decided now; the heal is applied when the bolt lands.
        HealFlight.Launch(tip, friend, landed => Land(landed, amount, stamina));
    }

    /// <summary>Heals the friend the bolt reached, as long as it still exists.</summary>
    private static void Land(Character friend, float amount, bool stamina)
    {
        if (friend == null)
        {
            return;
        }

        Heal(friend, amount, stamina);
        CasterFx.MendOn(friend);
    }

    /// <summary>
    /// Through the game's own Heal, with the stamina effect on top when the Plains robe set is worn.
    /// </summary>
    private static void Heal(Character healed, float amount, bool stamina)
    {
        healed.Heal(amount, showText: true);

        if (stamina)
        {
            healed.GetSEMan().AddStatusEffect(CasterStatus.HealStaminaHash, true);
        }
    }

    /// <summary>
    /// Gives the spell's status effect, the long one with the Black Forest robe set, to friends nearby.
    /// </summary>
    private static void Chant(Player caster, Spell spell)
    {
        // The Black Forest set picks a status effect named with a "_Long" suffix, such as
        // "EE_SE_Hearthsong_Long".
        var hash = (caster.GetSEMan().HaveStatusEffect(RobeSets.BlackForest.BonusHash)
            ? spell.Effect + CasterStatus.LongSuffix
            : spell.Effect).GetStableHashCode();

        near.Clear();
        // The radius is 10, taken from the caster. The caster gets the effect too if
        // FriendTarget.Friendly counts the caster.
        Character.GetCharactersInRange(caster.transform.position, Spell.ChantRange, near);

        foreach (var character in near)
        {
            if (FriendTarget.Friendly(character, caster))
            {
                character.GetSEMan().AddStatusEffect(hash, true);
            }
        }

        // Emptied again so the shared list does not keep characters alive until the next chant.
        near.Clear();
        CasterFx.Send(CasterFx.Chant, caster.transform.position, ZDOID.None, spell, true);
    }

    /// <summary>Where the bolt starts, which is the model's tip when the wand has one.</summary>
    private static Vector3 Origin(Attack attack)
    {
        var visuals = attack.m_character.GetComponent<VisEquipment>();
        var tip = (visuals != null && visuals.m_rightItemInstance != null)
            ? HeldModel.Tip(visuals.m_rightItemInstance.transform)
            : null;

        return tip != null ? tip.position : attack.GetAttackOrigin().position;
    }

    private static readonly List<Character> near = new();

    /// <summary>
    /// Refuses the attack and says why, at most once every two seconds.
    /// </summary>
    private static bool Refuse(string word, ref bool result)
    {
        // Returns false so the Harmony prefix skips StartAttack, and __result also reports
        // failure.
        result = false;

        if (Time.time - lastMessage >= MessageEvery)
        {
            lastMessage = Time.time;
            Player.m_localPlayer?.Message(MessageHud.MessageType.Center, word);
        }

        return false;
    }
}
