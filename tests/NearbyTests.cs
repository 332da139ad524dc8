/*
 * Tests the caster module across the network: casts, mends, chants and bolt hits, and the wand's
 * animation segments, are sent as routed calls to peers within reach and played where they
 * happened by the receiver. It also checks the wand's animator override and which robe body the
 * seer robe shows. Caster gives the local player a wand, eitr food and two fake peers, runs the
 * test body, and then undoes all of it. Press is a one-frame button press, Deliver hands a call to
 * the local handler as if the near peer had sent it, Kept reads the calls kept since a mark, and
 * Shown diffs the scene's objects around an action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EliteEquipment.Casters;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace EliteEquipment.Tests;

public class NearbyTests
{
    /// <summary>
    /// These are the peer ids. Caster places Near at 75 m and Far at 85 m, on either side of the 80
    /// m reach that the tests expect.
    /// </summary>
    private const long Near = 7101, Far = 7102;
    /// <summary>
    /// These are the routed method names, matched against m_method of the kept calls.
    /// </summary>
    private const string Fx = "EliteEquipment_CasterFx", Move = "EliteEquipment_WandMove";
    /// <summary>
    /// Hashes of layer-1 state names, compared with shortNameHash of the animator's current or next
    /// state.
    /// </summary>
    private static readonly int Raise = Animator.StringToHash("staff_charge_start"), Hold = Animator.StringToHash("staff_charge_loop"),
        Casts = Animator.StringToHash("staff_charge_attack"), None = Animator.StringToHash("None");

    [Fact]
    public void CastMendChantAndBoltHitReachPeersWithin80mAndPlayWhereTheyHappened() => Caster((me, near, far) =>
    {
        // A copy of the player's custom data, restored in finally so that changes this test makes
        // to it do not carry into other tests.
        var data = new Dictionary<string, string>(me.m_customData);
        // A 20 by 20 m slab placed 6 m ahead along the look direction, so the bolt fired later
        // strikes it.
        var wall = new GameObject("wall").AddComponent<BoxCollider>();
        wall.size = new Vector3(20, 20, 1);
        wall.transform.position = me.transform.position + me.GetLookDir() * 6f;
        // A mark in the kept-call list, so Kept sees only the calls made by this test.
        int kept = ZRoutedRpc.instance.m_kept.Count;
        try
        {
            // Mend (slot 0: right pressed and let go) with no friend in sight mends the caster: gold, as authored
            var mend = Shown(() => { Press(me, block: true); GameWorld.Frames(40); });
            Assert.Contains(mend, g => g.name == "ee_fx_cast");
            Assert.Contains(mend, g => g.name == "sfx_staffspiritcaller_cast");
            Assert.Contains(mend, g => g.name == "ee_fx_mend" && g.transform.parent == me.transform);

            // Swiftness learned and in slot 1 (right held, left pressed): its cast and chant are tinted by its hue
            me.ConsumeItem(me.GetInventory(), me.GetInventory().AddItem(ObjectDB.instance.GetItemPrefab("EE_Spell_Swiftness"), 1));
            Loadout.Set(me.m_rightItem, 1, Spells.Swiftness);
            // Block is held for a frame before the attack press and stays held through it, because
            // Press adds to the buttons held rather than replacing them. This makes the cast the
            // right-held, left-pressed one that uses slot 1.
            var chant = Shown(() => { me.m_inputBlock = true; GameWorld.Frames(1); Press(me, attack: true); GameWorld.Frames(40); });
            Assert.Contains(chant, g => g.name == "ee_fx_cast_swiftness");
            Assert.Contains(chant, g => g.name == "ee_fx_chant_swiftness" && g.transform.position == me.transform.position);
            Assert.Contains(chant, g => g.name == "sfx_Potion_stamina_Start");

            // A bolt strikes the wall
            var hit = Shown(() => { Press(me, attack: true); GameWorld.Frames(60); });
            Assert.Contains(hit, g => g.name == "ee_fx_bolt_hit" && Mathf.Abs(g.transform.position.z - wall.transform.position.z) < 0.6f);
            Assert.Contains(hit, g => g.name == "sfx_stafffrostorbs_cast");

            // The near peer receives the untinted names in order. The hue travels as a separate
            // parameter, as the Deliver calls below pass it last: "swiftness" turns ee_fx_bolt_hit
            // into ee_fx_bolt_hit_swiftness on arrival. The far peer, at 85 m, receives nothing.
            var calls = Kept(kept, Fx);
            Assert.Equal(["ee_fx_cast", "ee_fx_mend", "ee_fx_cast", "ee_fx_chant", "ee_fx_bolt_hit"],
                calls.Where(c => c.m_target == Near).Select(c => (string)c.m_parameters[0]));
            Assert.DoesNotContain(calls, c => c.m_target == Far);

            // Received from the near peer: a mend bolt flies to its target and mends it there
            var bolt = Shown(() => Deliver(Fx, "ee_fx_mendbolt", far.transform.position + Vector3.forward * 4f, far.GetZDOID(), "mend"));
            Assert.Contains(bolt, g => g.name == "ee_fx_mendbolt" && g.transform.parent.name == "EE_HealFlight");
            Assert.DoesNotContain(bolt, g => g.name == "ee_fx_mend");
            Assert.Contains(Shown(() => GameWorld.Frames(20)), g => g.name == "ee_fx_mend" && g.transform.parent == far.transform);
            // Each Mend ends by its own timer
            GameWorld.Frames(60);
            // After 60 more frames, neither player has a child named ee_fx_mend left, so each mend
            // has ended.
            Assert.DoesNotContain(me.transform.Cast<Transform>().Concat(far.transform.Cast<Transform>()), t => t.name == "ee_fx_mend");

            // A dedicated server (no graphics device) loads and shows nothing; with one, the same effect shows
            Vector3 at = far.transform.position;
            var headless = Shown(() =>
            {
                // Batch mode is set only around this one delivery and cleared in finally, so the
                // delivery that follows shows its effects again.
                Application.isBatchMode = true;
                try { Deliver(Fx, "ee_fx_bolt_hit", at, ZDOID.None, "swiftness"); }
                finally { Application.isBatchMode = false; }
            });
            Assert.Empty(headless);
            var shown = Shown(() => Deliver(Fx, "ee_fx_bolt_hit", at, ZDOID.None, "swiftness"));
            // Both the tinted hit and its sound are placed exactly at the position that was
            // delivered.
            Assert.Contains(shown, g => g.name == "ee_fx_bolt_hit_swiftness" && g.transform.position == at);
            Assert.Contains(shown, g => g.name == "sfx_stafffrostorbs_cast" && g.transform.position == at);
        }
        finally
        {
            Object.DestroyImmediate(wall.gameObject);
            me.m_customData = data;
            // Removes the Swiftness status effect that the chant applied, looked up by the stable
            // hash of its name.
            me.GetSEMan().RemoveStatusEffect("EE_SE_Swiftness".GetStableHashCode(), true);
        }
    });

    [Fact]
    public void EachCastSendsItsMoveAndAReceiverPlaysThatSegmentOnTheUpperBody() => Caster((me, near, far) =>
    {
        // Marks the kept-call list so that only this test's moves are read.
        int kept = ZRoutedRpc.instance.m_kept.Count;
        // Two bolts chain (0, 1); a held press chains on (2), enters the charge (4) and its release casts charged (3)
        Press(me, attack: true);
        GameWorld.Frames(60);
        Press(me, attack: true);
        GameWorld.Frames(60);
        me.m_inputAttack = true;
        GameWorld.Frames(30);
        me.m_inputAttack = false;
        GameWorld.Frames(30);
        var calls = Kept(kept, Move);
        // The second parameter is the segment number. The first parameter is checked next: it must
        // be the caster's own id on every call.
        Assert.Equal([0, 1, 2, 4, 3], calls.Where(c => c.m_target == Near).Select(c => (int)c.m_parameters[1]));
        Assert.All(calls, c => Assert.Equal(me.GetZDOID(), c.m_parameters[0]));
        Assert.DoesNotContain(calls, c => c.m_target == Far);

        // Segment 1 runs from 0.97 s to 1.69 s of the casts clip on the near player; bad segments are dropped
        GameWorld.Frames(100);
        Deliver(Move, near.GetZDOID(), 1);
        Deliver(Move, far.GetZDOID(), 5);
        // Segment 5 for the far player and -1 for the caster are the bad segments that must be
        // dropped.
        Deliver(Move, me.GetZDOID(), -1);
        GameWorld.Frames(10);
        var now = near.m_animator.GetCurrentAnimatorStateInfo(1);
        Assert.Equal(Casts, now.shortNameHash);
        // The clip is treated as 5.2 s long. Segment 1 starts at 0.97 s, so 10 frames (0.2 s)
        // later it should be at about 1.17 s, which lies inside 1.1 to 1.2.
        Assert.InRange(now.normalizedTime * 5.2f, 1.1f, 1.2f);
        Assert.Equal(None, far.m_animator.GetCurrentAnimatorStateInfo(1).shortNameHash);
        Assert.False(far.m_animator.IsInTransition(1));
        GameWorld.Frames(20);
        // At 30 frames (0.6 s) the clip is at about 1.57 s, before the segment's end at 1.69 s, so
        // the layer is not yet blending out. At 40 frames (0.8 s, about 1.77 s) it is blending
        // towards None.
        Assert.False(near.m_animator.IsInTransition(1));
        GameWorld.Frames(10);
        Assert.Equal(None, near.m_animator.GetNextAnimatorStateInfo(1).shortNameHash);
    });

    [Fact]
    public void WandAnimatorRaisesIntoTheHoldWhileChargingAndLetsGoAfterIt() => Caster((me, near, far) =>
    {
        // One override for the game controller, with the bundle's three charge clips and the Chain events
        var wand = Assert.IsType<AnimatorOverrideController>(me.m_animator.runtimeAnimatorController);
        // The local player and the peer share the same override instance.
        Assert.Same(wand, near.m_animator.runtimeAnimatorController);
        Assert.Equal(["ee_anim_wand_raise", "ee_anim_wand_hold", "ee_anim_wand_casts"],
            new[] { "Charge Staff Start Charge", "Charge Staff Loop", "Charge Staff Attack 2" }.Select(c => wand[c]?.name));
        // The casts clip carries Chain events at 0.47 s and 1.44 s, the two points where a
        // following bolt can chain on.
        Assert.Equal([0.47f, 1.44f], wand["Charge Staff Attack 2"].events.Where(e => e.functionName == "Chain").Select(e => e.time));

        // Held: the raise runs into the hold, which is no attack; the release's cast trigger is not replayed
        me.m_animator.ResetTrigger("staff_charge_attack");
        me.m_inputAttack = true;
        GameWorld.Frames(60);
        // After 60 frames (1.2 s) of holding, layer 1 sits in the hold state, which does not count
        // as an attack.
        Assert.Equal(Hold, me.m_animator.GetCurrentAnimatorStateInfo(1).shortNameHash);
        Assert.False(me.InAttack());
        me.m_inputAttack = false;
        GameWorld.Frames(2);
        Assert.True(me.InAttack());
        Assert.False(me.m_animator.GetBool("staff_charge_attack"));

        // Another player's charge ends: its hold lets go 0.2 s later
        near.m_zanim.SetBool("staff_charging", true);
        // The peer's charge is shown by setting staff_charging through its ZSyncAnimation and then
        // delivering the ToCharge move.
        Deliver(Move, near.GetZDOID(), WandMoves.ToCharge);
        GameWorld.Frames(6);
        Assert.Equal(Raise, near.m_animator.GetCurrentAnimatorStateInfo(1).shortNameHash);
        GameWorld.Frames(40);
        Assert.Equal(Hold, near.m_animator.GetCurrentAnimatorStateInfo(1).shortNameHash);
        near.m_zanim.SetBool("staff_charging", false);
        // Release comes 0.2 s after the bool clears. At 8 frames (0.16 s) no blend has begun, and
        // at 12 frames (0.24 s) the layer is blending to None.
        GameWorld.Frames(8);
        Assert.False(near.m_animator.IsInTransition(1));
        GameWorld.Frames(4);
        Assert.Equal(None, near.m_animator.GetNextAnimatorStateInfo(1).shortNameHash);
    });

    [Fact]
    public void SeerRobeShowsTheWearersBodyAndTheMaleOneOnAnArmourStand()
    {
        World.Ensure();
        GameObject robe = ObjectDB.instance.GetItemPrefab("EE_Seer_Meadows_Robe");
        Player wearer = GameWorld.SpawnPlayer(Player.m_localPlayer.transform.position + Vector3.right * 3f, false);
        VisEquipment stand = new GameObject("ArmorStand").AddComponent<VisEquipment>();
        try
        {
            // The wearer and the stand both get model 1. The wearer's robe must show robe_female
            // while the stand, flagged as an armour stand, shows robe_male whatever its model
            // index.
            wearer.m_visEquipment.SetModel(1);
            wearer.EquipItem(wearer.GetInventory().AddItem(robe, 1));
            stand.m_isArmorStand = true;
            stand.SetModel(1);
            stand.SetChestItem(robe.name);
            // One frame lets VisEquipment build the chest item instances before they are
            // inspected.
            GameWorld.Frames(1);
            Assert.Equal((false, true), Bodies(wearer.m_visEquipment));
            Assert.Equal((true, false), Bodies(stand));
        }
        finally
        {
            Object.DestroyImmediate(wearer.gameObject);
            Object.DestroyImmediate(stand.gameObject);
        }
    }

    private static (bool male, bool female) Bodies(VisEquipment vis)
    {
        // Requires exactly one chest instance, and exactly one robe_male and one robe_female under
        // it. Inactive parts are included, since their active flag is the very thing being read.
        Transform[] parts = vis.m_chestItemInstances.Single().GetComponentsInChildren<Transform>(true);
        return (parts.Single(t => t.name == "robe_male").gameObject.activeSelf, parts.Single(t => t.name == "robe_female").gameObject.activeSelf);
    }

    // Casters on, a wand in the local player's hand with eitr to spend, a peer 75 m away and one 85 m away; all put back after
    private static void Caster(Action<Player, Player, Player> body)
    {
        World.Ensure();
        Player me = Player.m_localPlayer;
        // Everything Caster changes is saved first, so finally can put it back.
        bool was = CastersSettings.Enabled.Value;
        ItemDrop.ItemData right = me.m_rightItem;
        // The skill levels are copied so that any change made during the test can be undone.
        var skills = new Dictionary<Skills.SkillType, float>(me.GetSkills().m_levels);
        // A food worth 300 eitr with a very long time, so the player's eitr can cover every cast
        // in a test.
        var food = new Player.Food { m_name = "test eitr", m_eitr = 300f, m_time = 1e6f };
        ItemDrop.ItemData wand = me.GetInventory().AddItem(ObjectDB.instance.GetItemPrefab("EE_Wand_Meadows"), 1);
        Player near = GameWorld.SpawnPeer(Near, me.transform.position + Vector3.right * 75f);
        Player far = GameWorld.SpawnPeer(Far, me.transform.position + Vector3.right * 85f);
        try
        {
            CastersSettings.Enabled.Value = true;
            me.EquipItem(wand);
            me.m_foods.Add(food);
            me.m_eitr = 300f;
            // One frame lets the wand's equip take effect before the body runs.
            GameWorld.Frames(1);
            body(me, near, far);
        }
        finally
        {
            // Inputs are released first, so nothing more is cast while the rest is torn down.
            me.m_inputAttack = me.m_inputBlock = false;
            me.UnequipItem(wand);
            me.GetInventory().RemoveItem(wand);
            if (right != null) me.EquipItem(right);
            me.m_foods.Remove(food);
            // The fake peers are removed from ZNet before their objects are destroyed.
            foreach (ZNetPeer peer in ZNet.instance.GetPeers().FindAll(p => p.m_uid is Near or Far)) ZNet.instance.RemovePeer(peer);
            Object.DestroyImmediate(near.gameObject);
            Object.DestroyImmediate(far.gameObject);
            GameWorld.Frames(50);
            // The levels are cleared before the copy is written back, so a skill first gained in
            // the test is removed as well.
            me.GetSkills().m_levels.Clear();
            foreach (var (skill, level) in skills) me.GetSkills().m_levels[skill] = level;
            CastersSettings.Enabled.Value = was;
        }
    }

    // A button pressed for one frame and let go
    private static void Press(Player me, bool attack = false, bool block = false)
    {
        // Adding with |= keeps a button the caller already holds pressed during this frame. Both
        // buttons are released afterwards, including one held beforehand.
        me.m_inputAttack |= attack;
        me.m_inputBlock |= block;
        GameWorld.Frames(1);
        me.m_inputAttack = me.m_inputBlock = false;
        GameWorld.Frames(1);
    }

    /// <summary>
    /// Runs the routed call's handler as though the Near peer had sent it.
    /// </summary>
    private static void Deliver(string method, params object[] parameters) => ZRoutedRpc.instance.HandleRoutedRPC(Near, method, parameters);

    /// <summary>
    /// Returns the kept calls after index from that use the given method, in the order they were
    /// sent.
    /// </summary>
    private static List<ZRoutedRpc.Call> Kept(int from, string method) => ZRoutedRpc.instance.m_kept.Skip(from).Where(c => c.m_method == method).ToList();

    // The objects that came into the world while the action ran
    private static List<GameObject> Shown(Action action)
    {
        // Instance ids are taken before the action. FindObjectsOfType returns only active objects,
        // so an object created and destroyed within the action, or left inactive, is not listed.
        var before = new HashSet<int>(Object.FindObjectsOfType<GameObject>().Select(g => g.GetInstanceID()));
        action();
        return Object.FindObjectsOfType<GameObject>().Where(g => !before.Contains(g.GetInstanceID())).ToList();
    }
}
