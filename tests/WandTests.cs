/*
 * Tests the wand for the local player. A held attack pays on the press, winds up into a charge
 * tracked by WindUp and ChargeState, and on release fires a larger, stronger bolt. Stagger,
 * swimming or death cancel the charge. A queued dodge with a wand blinks and pays eitr, and the
 * wand and seer gear add eitr and show it on their tooltips. Ready equips a wand with Casters on;
 * Restore empties the inventory, resets inputs, health and position, and turns Casters off. Each
 * test runs its body between the two.
 */
using System;
using System.Linq;
using EliteEquipment.Casters;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace EliteEquipment.Tests;

public class WandTests
{
    [Fact]
    public void HeldAttackWindsUpAndLetGoFiresAFreeFullyChargedBolt()
    {
        var p = Ready();
        try
        {
            // With 10 eitr, the press costs 4, leaving 6.
            p.m_eitr = 10f;
            p.m_inputAttack = true;
            GameWorld.Frames(1);
            float pressed = Time.time;
            Assert.Equal(6f, p.m_eitr, 3); // the press paid its bolt
            GameWorld.Frames(5);
            // Five frames after the press (0.1 s) there is no charge yet. Fifteen frames (0.3 s)
            // later the charge has begun.
            Assert.False(WindUp.Charging);
            GameWorld.Frames(10);
            Assert.True(WindUp.Charging);
            Assert.True(ChargeState.Read(p, out float charge));
            // Charge is the held time over 3 s: 0.3 s held gives 0.1.
            Assert.Equal((Time.time - pressed) / 3f, charge, 3);
            // The charge effect sits at the wand's tip, and its stream sits at the left hand.
            var tip = TipSpawn.Tip(p);
            Assert.Single(Named(tip, "ee_fx_charge"));
            Assert.Single(Named(p.m_visEquipment.m_leftHand, "ee_fx_charge_stream"));

            // Jump held back; the walk slowed to the wand's attack speed factor
            p.m_inputJump = true;
            p.m_inputMove = Vector3.forward;
            GameWorld.Frames(1);
            float z = p.transform.position.z;
            GameWorld.Frames(1);
            float factor = p.m_rightItem.m_shared.m_attack.m_speedFactor;
            // Frames run at 0.02 s, so one frame of walking covers speed × factor × 0.02. The held
            // jump never lifts the player off the ground.
            Assert.Equal(p.m_speed * factor * 0.02f, p.transform.position.z - z, 4);
            Assert.True(p.IsOnGround());
            p.m_inputJump = false;
            p.m_inputMove = Vector3.zero;

            // Turning on the spot while charging steps the feet sideways
            p.SetLookDir(Vector3.right);
            GameWorld.Frames(3);
            Assert.True(p.m_animator.GetFloat("sideway_speed") > 0.5f);

            // Full after 3 s: the stream goes, the glow and its sound come once
            GameWorld.Frames(150);
            Assert.Single(Named(tip, "ee_fx_charge_full"));
            Assert.Empty(Named(p.m_visEquipment.m_leftHand, "ee_fx_charge_stream"));
            // A null parent searches the whole scene, so the full-charge sound must exist exactly
            // once.
            Assert.Single(Named(null, "sfx_stafffrostorbs_shield_spawn"));

            float eitr = p.m_eitr;
            p.m_inputAttack = false;
            GameWorld.Frames(30);
            var bolt = Object.FindObjectsOfType<Projectile>().Single(b => b.name.StartsWith(WandBolt.Prefab));
            var prefab = ZNetScene.instance.GetPrefab(WandBolt.Prefab).GetComponent<Projectile>();
            // A full charge doubles the bolt's scale and its ray radius over the prefab, and
            // multiplies the wand's GetDamage(1) total by 1.3.
            Assert.Equal(prefab.transform.localScale.x * 2f, bolt.transform.localScale.x, 4);
            Assert.Equal(prefab.m_rayRadius * 2f, bolt.m_rayRadius, 4);
            float damage = p.m_rightItem.GetDamage(1).GetTotalDamage();
            Assert.Equal(damage * 1.3f, bolt.m_damage.GetTotalDamage(), 3);
            // The check is >= rather than equal, because eitr may have regenerated during the 30
            // frames.
            Assert.True(p.m_eitr >= eitr); // the press paid: the release costs nothing
        }
        finally { Restore(p); }
    }

    [Fact]
    public void StaggerSwimmingOrDeathCancelsTheHoldAndNoBoltFlies()
    {
        var p = Ready();
        // A trigger volume on the Water layer, 10 × 2 × 10 m and centred 1 m up, kept inactive
        // until the swimming case turns it on.
        var water = new GameObject("water") { layer = LayerMask.NameToLayer("Water") };
        var box = water.AddComponent<BoxCollider>();
        (box.isTrigger, box.size, box.center) = (true, new Vector3(10f, 2f, 10f), Vector3.up);
        water.SetActive(false);
        try
        {
            // Each case upsets the player when passed true and undoes that when passed false, so
            // the next case starts from a normal state.
            var cases = new Action<bool>[]
            {
                on => { if (on) p.Stagger(Vector3.back); },
                on => water.SetActive(on),
                on => p.m_health = on ? 0f : p.GetMaxHealth(),
            };
            foreach (var upset in cases)
            {
                p.m_eitr = 10f;
                p.m_inputAttack = true;
                // Twenty frames (0.4 s) is past the 0.3 s it takes to begin charging.
                GameWorld.Frames(20);
                Assert.True(WindUp.Charging);
                upset(true);
                GameWorld.Frames(2);
                // The case's index is included in the message, to show which upset failed to
                // cancel the charge.
                Assert.False(WindUp.Charging, "case " + Array.IndexOf(cases, upset));
                Assert.False(ChargeState.Read(p, out _));
                upset(false);
                p.m_inputAttack = false;
                GameWorld.Frames(40);
                // Even after the attack is released, no wand bolt may exist.
                Assert.DoesNotContain(Object.FindObjectsOfType<Projectile>(), b => b.name.StartsWith(WandBolt.Prefab));
            }
        }
        finally
        {
            Object.DestroyImmediate(water);
            Restore(p);
        }
    }

    [Fact]
    public void QueuedDodgeWithAWandBlinksPaysEitrAndStopsShortOfWalls()
    {
        var p = Ready();
        // The ledge's top is at 1 m over the origin. The step's top is at 0.2 m and spans z from 2
        // to 8. The wall's face is at z 8.
        var ledge = Box("ledge", new Vector3(0f, 0.5f, 0f), new Vector3(2f, 1f, 2f));
        var step = Box("step", new Vector3(0f, 0.1f, 5f), new Vector3(4f, 0.2f, 6f));
        var wall = Box("wall", new Vector3(0f, 2f, 8.5f), new Vector3(4f, 4f, 1f));
        try
        {
            p.MoveTo(Vector3.up);
            GameWorld.Frames(1);
            (p.m_stamina, p.m_eitr) = (50f, 10f);
            p.Dodge(Vector3.forward);
            GameWorld.Frames(1);
            // 5 m on from the ledge, set down at once on the step below
            Assert.True((p.transform.position - new Vector3(0f, 0.2f, 5f)).magnitude < 1e-3f);
            Assert.Equal((40f, 5f), (p.m_stamina, p.m_eitr));
            Assert.False(p.InDodge());
            var zdo = p.m_nview.GetZDO();
            // The blink sets the dodge invincibility flag on the player's ZDO.
            Assert.True(zdo.GetBool(ZDOVars.s_dodgeinv));

            p.Dodge(Vector3.forward); // cooling down: the queue is spent, nothing happens
            // Thirty frames (0.6 s) is longer than the 0.5 s of invincibility.
            GameWorld.Frames(30);
            Assert.Equal(5f, p.transform.position.z, 3);
            Assert.False(zdo.GetBool(ZDOVars.s_dodgeinv)); // 0.5 s of invincibility is over

            // Another 15 frames, 45 in all since the blink, are enough for the next dodge to work.
            GameWorld.Frames(15);
            p.Dodge(Vector3.forward); // the wall's face is at 8 m: stop 0.1 m short of the body touching it
            GameWorld.Frames(1);
            // The stop point is 8 − radius × 0.9 − 0.1. With a radius of 0.5 that gives 8 − 0.45 −
            // 0.1 = 7.45.
            Assert.Equal(8f - p.m_collider.radius * 0.9f - 0.1f, p.transform.position.z, 3);
            Assert.Equal(0.2f, p.transform.position.y, 3);

            GameWorld.Frames(45);
            float z = p.transform.position.z, stamina = p.m_stamina;
            int flashes = Hud.instance.m_eitrFlashes;
            p.m_eitr = 4f;
            // Four eitr is below the 5 a blink costs.
            p.Dodge(Vector3.back); // short of eitr: the gauge flashes and nothing happens
            GameWorld.Frames(1);
            Assert.Equal(flashes + 1, Hud.instance.m_eitrFlashes);
            Assert.Equal(z, p.transform.position.z);
            // Stamina may only have risen through regeneration, so the refused dodge charged
            // nothing.
            Assert.True(p.m_stamina >= stamina);
        }
        finally
        {
            Object.DestroyImmediate(ledge);
            Object.DestroyImmediate(step);
            Object.DestroyImmediate(wall);
            Restore(p);
        }
    }

    [Fact]
    public void WornWandAndRobesAddEitrAndShowItOnTheirTooltips()
    {
        var p = Ready();
        try
        {
            var food = p.GetInventory().AddItem(ObjectDB.instance.GetItemPrefab("MushroomJotunPuffs"), 1);
            p.ConsumeItem(p.GetInventory(), food);
            // The eitr from the eaten food is the baseline that the gear adds to.
            float eaten = p.m_foods.Sum(f => f.m_eitr);
            foreach (var part in new[] { "Hood", "Robe", "Trousers" }) Wear(p, "EE_Seer_Meadows_" + part);
            var boots = Wear(p, "EE_Boots_SeerMeadows");
            // Wand 10 and three 5-eitr pieces, the trousers' 5 split 4 + 1 with their boots
            Assert.Equal(eaten + 25f, p.GetMaxEitr(), 3);
            p.UnequipItem(boots);
            // Without the boots, the trousers give only their 4, so the total is +24.
            Assert.Equal(eaten + 24f, p.GetMaxEitr(), 3);

            string Tip(string prefab) => ItemDrop.ItemData.GetTooltip(
                ObjectDB.instance.GetItemPrefab(prefab).GetComponent<ItemDrop>().m_itemData, 3, true, 0f, -1, false);
            Assert.Contains("Heal power: <color=orange>18</color>\nEitr: <color=orange>+10</color>", Tip("EE_Wand_Meadows"));
            Assert.Contains("Heal power: <color=orange>+3</color>", Tip("EE_Focus_Meadows"));
            Assert.Contains("Eitr: <color=orange>+5</color>", Tip("EE_Seer_Meadows_Robe"));

            CastersSettings.Enabled.Value = false;
            // With Casters off, the gear adds no eitr, and the tooltips lose their orange eitr and
            // heal-power lines.
            Assert.Equal(eaten, p.GetMaxEitr(), 3);
            Assert.DoesNotContain("<color=orange>", Tip("EE_Wand_Meadows") + Tip("EE_Focus_Meadows") + Tip("EE_Seer_Meadows_Robe"));
        }
        finally
        {
            // The mushroom's food entry is cleared, since Restore only empties the inventory.
            p.m_foods.Clear();
            Restore(p);
        }
    }

    private static Player Ready()
    {
        World.Ensure();
        CastersSettings.Enabled.Value = true;
        var p = Player.m_localPlayer;
        Wear(p, "EE_Wand_Meadows");
        // Two frames let the equip take effect before a test starts pressing.
        GameWorld.Frames(2);
        return p;
    }

    private static ItemDrop.ItemData Wear(Player p, string prefab)
    {
        var item = p.GetInventory().AddItem(ObjectDB.instance.GetItemPrefab(prefab), 1);
        p.EquipItem(item);
        return item;
    }

    private static void Restore(Player p)
    {
        p.m_inputAttack = p.m_inputBlock = p.m_inputJump = false;
        p.m_inputMove = Vector3.zero;
        // ToList takes a copy, because items are removed from the inventory while it is being
        // walked.
        foreach (var item in p.GetInventory().GetAllItems().ToList())
        {
            p.UnequipItem(item);
            p.GetInventory().RemoveItem(item);
        }
        (p.m_health, p.m_staggerTimer) = (p.GetMaxHealth(), 0f);
        CastersSettings.Enabled.Value = false;
        // Casters is turned off and given five frames to take effect before the player is moved
        // back to the origin, facing forward.
        GameWorld.Frames(5);
        p.MoveTo(Vector3.zero);
        p.transform.rotation = Quaternion.identity;
        p.SetLookDir(Vector3.forward);
    }

    private static GameObject Box(string name, Vector3 at, Vector3 size)
    {
        // Placed on the game's static_solid layer, so the blink test meets these boxes as ground
        // and wall.
        var go = new GameObject(name) { layer = LayerMask.NameToLayer("static_solid") };
        go.transform.position = at;
        go.AddComponent<BoxCollider>().size = size;
        return go;
    }

    // Live objects of that name, under the parent or anywhere.
    private static GameObject[] Named(Transform parent, string name)
        => (parent != null ? parent.GetComponentsInChildren<Transform>(true) : Object.FindObjectsOfType<Transform>())
            .Select(t => t.gameObject).Where(g => g.name == name && g.activeInHierarchy).ToArray();
}
