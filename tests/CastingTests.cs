/*
 * Tests learning spells from scrolls and casting them with a worn wand. Each test sets the local
 * player's input flags and steps the game a set number of frames, then checks health, stamina,
 * eitr, skill practice, status effects, HUD messages and the target mark. Every test body runs
 * inside Caster, which sets up the player before the body and puts it back in a finally block.
 * Press, Release and Chord turn button gestures into fixed frame sequences, so their frame counts
 * decide how long each cast has to play out. All tests act on the one local player, so each relies
 * on Caster's restore to start from the same state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EliteEquipment.Casters;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace EliteEquipment.Tests;

// Learning and casting spells with a wand (issue 8), driven through the player's controls each frame.
public class CastingTests
{
    private const Skills.SkillType Blood = Skills.SkillType.BloodMagic;
    /// <summary>
    /// Every test acts on the same local player, so anything left on it carries into the next test
    /// unless Caster puts it back.
    /// </summary>
    private static Player P => Player.m_localPlayer;

    [Fact]
    public void ScrollTeachesItsSpellOnceOnlyWhileCastersAreOnAndOtherItemsAreEaten()
    {
        Caster(() =>
        {
            var scroll = Item("EE_Spell_Hearthsong", 2);
            // With casters off the scroll is refused: ConsumeItem returns false, the stack of 2 is
            // kept and nothing is learned.
            CastersSettings.Enabled.Value = false;
            Assert.False(P.ConsumeItem(P.GetInventory(), scroll));
            Assert.Equal(2, scroll.m_stack);
            Assert.False(KnownSpells.Knows(P, Spells.Hearthsong));

            CastersSettings.Enabled.Value = true;
            P.ConsumeItem(P.GetInventory(), scroll);
            Assert.Equal(1, scroll.m_stack);
            Assert.True(KnownSpells.Knows(P, Spells.Hearthsong));
            Assert.Equal("You learned Hearthsong", MessageHud.instance.GetLastMessage(MessageHud.MessageType.Center));
            // Reading a spell already known uses nothing up, so the stack stays at 1 and only the
            // message changes.
            P.ConsumeItem(P.GetInventory(), scroll);
            Assert.Equal(1, scroll.m_stack);
            Assert.Equal("You already know Hearthsong", MessageHud.instance.GetLastMessage(MessageHud.MessageType.Center));

            // Items other than scrolls still go the normal way: the berry leaves the inventory and
            // becomes one of the player's foods.
            var berry = Item("Raspberry", 1);
            Assert.True(P.ConsumeItem(P.GetInventory(), berry));
            Assert.DoesNotContain(berry, P.GetInventory().GetAllItems());
            Assert.Contains(P.m_foods, f => f.m_item == berry);
        });
    }

    [Fact]
    public void WandRemapsTheRightButtonLeftAndJumpAndNeverBlocks()
    {
        Caster(() =>
        {
            var wand = Wear("EE_Wand_Meadows");
            Learn("EE_Spell_Hearthsong");
            Loadout.Set(wand, 1, Spells.Hearthsong);
            // Health is lowered to 5 so a Mend from slot 0 shows as a rise.
            P.m_health = 5f;

            // Right held: no block; let go: slot 0 (Mend)
            P.m_inputBlock = true;
            GameWorld.Frames(5);
            // Five frames with right held must neither start a block nor an attack while the wand
            // is worn.
            Assert.False(P.IsBlocking());
            Assert.False(P.InAttack());
            Release();
            Assert.True(P.m_health > 5f);
            // Only slot 0 ran: the Hearthsong set in slot 1 was not applied.
            Assert.False(Has(P, "EE_SE_Hearthsong"));

            // Right held + left: slot 1 (Hearthsong), and letting go of right casts nothing more
            P.m_health = 5f;
            Chord(() => P.m_inputAttack = true, () => P.m_inputAttack = false);
            Assert.True(Has(P, "EE_SE_Hearthsong"));

            // Right held + jump: a dodge (a blink back, with a wand), no cast
            Vector3 at = P.transform.position;
            Chord(() => P.m_inputJump = true, () => P.m_inputJump = false);
            // The dodge has to move the player more than 1 m towards negative z.
            Assert.True(P.transform.position.z < at.z - 1f);

            // The wand taken away mid-gesture (the right button blocks again), then worn with right up
            P.m_inputBlock = true;
            GameWorld.Frames(3);
            P.UnequipItem(wand);
            GameWorld.Frames(3);
            // With the wand gone the right button, still held, blocks again as with any other
            // item.
            Assert.True(P.IsBlocking());
            P.m_inputBlock = false;
            GameWorld.Frames(3);
            // Eitr for a Mend at its base cost of 8 is there, so health still at 5 after 40 frames
            // shows that equipping the wand with right up casts nothing.
            Assert.True(P.HaveEitr(8f));
            P.EquipItem(wand);
            GameWorld.Frames(40);
            Assert.Equal(5f, P.m_health);
        });
    }

    [Fact]
    public void MendHealsTheCasterOrBoltsToTheFriendWithPlainsStaminaAndRaisesBloodMagic()
    {
        Caster(() =>
        {
            var wand = Wear("EE_Wand_Meadows");
            Wear("EE_Focus_Meadows");
            P.GetSkills().m_levels[Blood] = 20f;
            P.m_health = 5f;
            Release();
            // (15 from the wand + 3 from the focus) x (1 + 0.5 x Blood Magic 0.2)
            Assert.Equal(5f + 18f * 1.1f, P.m_health, 3);
            // Each cast adds 1 to the Blood Magic practice accumulator, which Caster cleared to 0;
            // the bolt below brings it to 2.
            Assert.Equal(1f, P.GetSkills().m_accumulator[Blood]);

            // A targeted friend: the bolt heals it on arrival, with the Plains set's stamina
            foreach (var piece in new[] { "Hood", "Robe", "Trousers" }) Wear("EE_Seer_Plains_" + piece);
            var friend = GameWorld.SpawnPlayer(new Vector3(0, 0, 8), false);
            // Stamina regeneration is stopped so the 10 stamina checked below comes only from the
            // bolt.
            friend.m_staminaRegen = 0f;
            Aim(friend.GetCenterPoint());
            // Ten frames let the aim settle on the friend as heal target before it is wounded and
            // the cast starts.
            GameWorld.Frames(10);
            friend.m_health = 1f;
            friend.m_stamina = 0f;
            P.m_health = 20f;
            // Press rather than Release, so the 16 frames after it can catch the bolt still in
            // flight.
            Press(() => P.m_inputBlock = true, () => P.m_inputBlock = false);
            GameWorld.Frames(16);
            Assert.Equal(1f, friend.m_health); // triggered, still flying
            GameWorld.Frames(40);
            // The friend gets the same 18 x 1.1 = 19.8 as a self-Mend, and the caster's own health
            // stays at 20.
            Assert.Equal(1f + 18f * 1.1f, friend.m_health, 3);
            Assert.Equal(10f, friend.m_stamina, 3);
            Assert.Equal(20f, P.m_health);
            Assert.Equal(2f, P.GetSkills().m_accumulator[Blood]);

            // Nothing ready in slot 0: refused, said at most every two seconds
            Loadout.Set(wand, 0, null);
            // Eitr regeneration is off, so an unchanged eitr at the end proves the refused casts
            // spent none.
            P.m_eitrRegen = 0f;
            float eitr = P.m_eitr, from = Time.time;
            GameWorld.Frames(1, 2.5f);
            Release();
            // The counts 1, 1, 2 show the refusal message is held back while within two seconds of
            // the last one and shown again once past them.
            Assert.Equal(1, Refusals(from));
            Release();
            Assert.Equal(1, Refusals(from));
            Release();
            Assert.Equal(2, Refusals(from));
            Assert.Equal(eitr, P.m_eitr, 3);
        });
    }

    [Fact]
    public void ChantsReachFriendsWithinTenMetresLongWithTheBlackForestSet()
    {
        Caster(() =>
        {
            var wand = Wear("EE_Wand_Meadows");
            Learn("EE_Spell_Hearthsong");
            Learn("EE_Spell_Swiftness");
            Loadout.Set(wand, 0, Spells.Hearthsong);
            Loadout.Set(wand, 1, Spells.Swiftness);
            // Distances from the caster: near 5 m, tamed wolf 9.5 m, far 10.5 m, wild wolf 3 m;
            // the chant must reach the first two and the caster, skip far for range and the wild
            // wolf as no friend.
            Character near = GameWorld.SpawnPlayer(new Vector3(0, 0, 5), false);
            var wolf = GameWorld.SpawnTamed("Wolf", new Vector3(9.5f, 0, 0));
            Character far = GameWorld.SpawnPlayer(new Vector3(0, 0, 10.5f), false);
            var wild = GameWorld.Spawn("Wolf", new Vector3(-3, 0, 0)).GetComponent<Character>();
            GameWorld.Frames(2);

            Release();
            Assert.All(new[] { P, near, wolf }, c => Assert.True(Has(c, "EE_SE_Hearthsong")));
            Assert.All(new[] { far, wild }, c => Assert.False(Has(c, "EE_SE_Hearthsong")));

            foreach (var piece in new[] { "Hood", "Robe", "Trousers" }) Wear("EE_Seer_BlackForest_" + piece);
            Chord(() => P.m_inputAttack = true, () => P.m_inputAttack = false);
            // With the Black Forest set worn, Swiftness gives its long variant in place of the
            // plain one.
            Assert.All(new[] { P, near, wolf }, c => Assert.True(Has(c, "EE_SE_Swiftness_Long") && !Has(c, "EE_SE_Swiftness")));
            Assert.False(Has(far, "EE_SE_Swiftness_Long"));
        });
    }

    [Fact]
    public void EitrCostsABoltByElementalMagicASpellByBloodMagicAndOthersNothing()
    {
        Caster(() =>
        {
            Wear("EE_Wand_Meadows");
            foreach (var piece in new[] { "Hood", "Robe", "Trousers" }) Wear("EE_Seer_Meadows_" + piece);
            Learn("EE_Spell_Hearthsong");
            Loadout.Set(P.m_rightItem, 1, Spells.Hearthsong);
            // Both skills at 50 give a level of 0.5, so each cost below is cut by 0.33 x 0.5 =
            // 16.5%, a factor of 0.835.
            P.GetSkills().m_levels[Skills.SkillType.ElementalMagic] = 50f;
            P.GetSkills().m_levels[Blood] = 50f;
            P.m_eitrRegen = 0f;

            float eitr = P.m_eitr;
            Press(() => P.m_inputAttack = true, () => P.m_inputAttack = false);
            GameWorld.Frames(50);
            // The attack bolt costs 4 x 0.835 = 3.34; the 50 frames let it finish before eitr is
            // read.
            Assert.Equal(eitr - 4f * (1 - 0.33f * 0.5f), P.m_eitr, 3);

            eitr = P.m_eitr;
            Release();
            // Mend from slot 0 costs 8 x 0.75 x 0.835 = 5.01.
            Assert.Equal(eitr - 8f * 0.75f * (1 - 0.33f * 0.5f), P.m_eitr, 3);

            eitr = P.m_eitr;
            Chord(() => P.m_inputAttack = true, () => P.m_inputAttack = false);
            // Hearthsong from slot 1 costs 15 x 0.835 = 12.525, with no 0.75 factor.
            Assert.Equal(eitr - 15f * (1 - 0.33f * 0.5f), P.m_eitr, 3);

            // Another player's wand bolt, with no eitr at all
            var other = GameWorld.SpawnPlayer(new Vector3(3, 0, 0), false);
            other.EquipItem(other.GetInventory().AddItem(ObjectDB.instance.GetItemPrefab("EE_Wand_Meadows"), 1));
            other.m_eitrRegen = other.m_eitr = 0f;
            // StartAttack succeeding at zero eitr shows the bolt's cost is not demanded of this
            // second player.
            Assert.True(other.StartAttack(false));
        });
    }

    [Fact]
    public void HealTargetIsTheFriendNearestTheAimKeptAgainstACloseRivalAndTheCasterTurnsToIt()
    {
        Caster(() =>
        {
            Wear("EE_Wand_Meadows");
            // Two friends 3 m apart, 10 m ahead; Between(t) runs from the left one's centre at 0
            // to the right one's at 1.
            var left = GameWorld.SpawnPlayer(new Vector3(-1.5f, 0, 10), false);
            var right = GameWorld.SpawnTamed("Wolf", new Vector3(1.5f, 0, 10));
            Vector3 Between(float t) => Vector3.Lerp(left.GetCenterPoint(), right.GetCenterPoint(), t);

            // Aiming straight at the left one marks it with the heal-target child.
            Aim(Between(0f));
            GameWorld.Frames(10);
            Assert.True(Marked(left) && !Marked(right));

            // The right one is a little nearer the aim: the current one is kept
            Aim(Between(0.53f));
            // At 0.53 the aim point is only slightly nearer the right one, and the mark must stay
            // where it was.
            GameWorld.Frames(10);
            Assert.True(Marked(left) && !Marked(right));

            // At 0.83 the right one is clearly nearer, so the mark moves to it.
            Aim(Between(0.83f));
            GameWorld.Frames(10);
            Assert.True(Marked(right) && !Marked(left));

            Release();
            Vector3 to = right.transform.position - P.transform.position;
            // After casting, the caster's forward must lie within 1 degree of the target's
            // direction on the ground plane.
            Assert.True(Vector3.Angle(P.transform.forward, new Vector3(to.x, 0, to.z)) < 1f);
        });
    }

    // Casters on, no foods but two seer's foods for eitr; the player's gear, items, foods, spells, skills,
    // effects, stats and place put back and the characters spawned removed afterwards.
    private static void Caster(Action body)
    {
        World.Ensure();
        var p = P;
        bool was = CastersSettings.Enabled.Value;
        var custom = new Dictionary<string, string>(p.m_customData);
        var skills = p.GetSkills().m_levels.ToDictionary(s => s.Key, s => s.Value);
        var practice = p.GetSkills().m_accumulator.ToDictionary(s => s.Key, s => s.Value);
        var items = p.GetInventory().GetAllItems().ToList();
        var worn = p.GetWornItems();
        var effects = p.GetSEMan().GetStatusEffects().ToList();
        var foods = p.m_foods.ToList();
        var characters = Character.GetAllCharacters().ToList();
        // Position, turn, look direction and the four stats are taken before the body so the
        // finally block can restore them even when an assertion throws.
        var (at, turn, look) = (p.transform.position, p.transform.rotation, p.GetLookDir());
        var (health, stamina, eitr, regen) = (p.m_health, p.m_stamina, p.m_eitr, p.m_eitrRegen);
        try
        {
            CastersSettings.Enabled.Value = true;
            // Removing the known-spells entry starts each test with no spell learned.
            p.m_customData.Remove(KnownSpells.Key);
            p.GetSkills().m_levels.Clear();
            p.GetSkills().m_accumulator.Clear();
            p.m_foods.Clear();
            p.ConsumeItem(p.GetInventory(), Item("EE_Food_DandelionMash", 1));
            p.ConsumeItem(p.GetInventory(), Item("EE_Food_GlowcapBroth", 1));
            body();
        }
        finally
        {
            // Inputs are released and 50 frames run first, so casts still playing out end before
            // the restore and cannot change the values set after.
            p.m_inputAttack = p.m_inputBlock = p.m_inputJump = false;
            GameWorld.Frames(50);
            // Characters missing from the list taken before the body are the ones the test
            // spawned.
            foreach (var c in Character.GetAllCharacters().Except(characters).ToList()) Object.Destroy(c.gameObject);
            // Gear is taken off before the inventory list is swapped back, then the items worn
            // before are equipped again.
            p.UnequipAllItems();
            p.GetInventory().GetAllItems().Clear();
            p.GetInventory().GetAllItems().AddRange(items);
            foreach (var item in worn) p.EquipItem(item, false);
            p.m_customData.Clear();
            foreach (var c in custom) p.m_customData[c.Key] = c.Value;
            p.GetSkills().m_levels.Clear();
            foreach (var s in skills) p.GetSkills().m_levels[s.Key] = s.Value;
            p.GetSkills().m_accumulator.Clear();
            foreach (var s in practice) p.GetSkills().m_accumulator[s.Key] = s.Value;
            // Only effects gained during the test are removed; those present before stay.
            p.GetSEMan().GetStatusEffects().RemoveAll(e => !effects.Contains(e));
            p.m_foods.Clear();
            p.m_foods.AddRange(foods);
            p.MoveTo(at);
            p.transform.rotation = turn;
            p.SetLookDir(look);
            (p.m_health, p.m_stamina, p.m_eitr, p.m_eitrRegen) = (health, stamina, eitr, regen);
            CastersSettings.Enabled.Value = was;
            GameWorld.Frames(1);
        }
    }

    /// <summary>
    /// Adds the prefab to the player's inventory and returns the new item.
    /// </summary>
    private static ItemDrop.ItemData Item(string prefab, int amount) =>
        P.GetInventory().AddItem(ObjectDB.instance.GetItemPrefab(prefab), amount);

    private static ItemDrop.ItemData Wear(string prefab)
    {
        var item = Item(prefab, 1);
        // Equipping must succeed, or the test fails here rather than later.
        Assert.True(P.EquipItem(item));
        return item;
    }

    /// <summary>
    /// A spell is learned by adding its scroll and reading it, as in the scroll test.
    /// </summary>
    private static void Learn(string scroll) => P.ConsumeItem(P.GetInventory(), Item(scroll, 1));

    // A button goes down for two frames and comes up again.
    private static void Press(Action down, Action up)
    {
        down();
        GameWorld.Frames(2);
        up();
        GameWorld.Frames(1);
    }

    // The right button let go: slot 0 is cast, and the cast plays out.
    private static void Release()
    {
        Press(() => P.m_inputBlock = true, () => P.m_inputBlock = false);
        GameWorld.Frames(50);
    }

    // The right button held while another is pressed, then let go; the cast plays out.
    private static void Chord(Action down, Action then)
    {
        P.m_inputBlock = true;
        GameWorld.Frames(2);
        Press(down, then);
        P.m_inputBlock = false;
        GameWorld.Frames(50);
    }

    // The player looks (and the camera aims) from the head at the point.
    private static void Aim(Vector3 point) => P.SetLookDir(point - (P.transform.position + Vector3.up * 1.8f));

    /// <summary>
    /// Effects are looked up by the stable hash of their name.
    /// </summary>
    private static bool Has(Character c, string effect) => c.GetSEMan().HaveStatusEffect(effect.GetStableHashCode());

    /// <summary>
    /// A character is the heal target while it has a direct child named ee_fx_heal_target.
    /// </summary>
    private static bool Marked(Character c) => c.transform.Find("ee_fx_heal_target") != null;

    /// <summary>
    /// Counts refusal messages shown at or after the given time.
    /// </summary>
    private static int Refusals(float since) => MessageHud.instance.m_messages
        .Count(m => m.m_time >= since && m.m_text == "No spell prepared in this slot");
}
