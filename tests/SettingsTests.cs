/*
 * Tests the settings the server syncs to clients. A connecting client gets one sync call; a client
 * applies a locked server's values without writing them to its file and drops them on disconnect;
 * and a client of another version ignores them. Also checks the localization fallback and that a
 * throwing patch is logged once while the game's method still runs. ServerSends and AsClient set
 * up and undo the network role around each test, leaving Casters off and Weapons on.
 */
using System.IO;
using System.Linq;
using EliteEquipment.Casters;
using EliteEquipment.Weapons;
using UnityEngine;
using Xunit;

namespace EliteEquipment.Tests;

public class SettingsTests
{
    /// <summary>
    /// These are the uids of the fake server peer and of the client that the server sends to.
    /// </summary>
    private const long ServerUid = 77, OtherClient = 78;

    // What a server with Casters on and Weapons off sends a client that connects: the call kept for it
    private static ZRoutedRpc.Call ServerSends()
    {
        var peer = new ZNetPeer { m_uid = OtherClient };
        try
        {
            // Casters is set on and Weapons off so the synced values differ from the client
            // defaults that AsClient restores.
            CastersSettings.Enabled.Value = true;
            WeaponsSettings.Enabled.Value = false;
            ZNet.instance.AddPeer(peer);
            // Adding a peer while acting as server makes the plug-in send it the sync call.
            // TakeKept removes the calls kept for that uid, and Single requires exactly one sync
            // call among them.
            return ZRoutedRpc.instance.TakeKept(OtherClient).Single(c => c.m_method == "EliteEquipment_SyncedConfig");
        }
        finally
        {
            ZNet.instance.RemovePeer(peer);
            // A second TakeKept discards anything still kept for the peer, so it does not leak
            // into other tests.
            ZRoutedRpc.instance.TakeKept(OtherClient);
            CastersSettings.Enabled.Value = false;
            WeaponsSettings.Enabled.Value = true;
        }
    }

    // Runs the test as a client connected to a server peer, then back to the world's server
    private static void AsClient(System.Action<ZNetPeer> test)
    {
        var server = new ZNetPeer { m_uid = ServerUid, m_server = true };
        try
        {
            // m_isServer is cleared before the server peer is added, so the plug-in treats this
            // side as the client.
            ZNet.instance.m_isServer = false;
            ZNet.instance.AddPeer(server);
            test(server);
        }
        finally
        {
            // The peer is removed only if it is still there, because a test may already have
            // disconnected it.
            if (ZNet.instance.GetPeers().Contains(server)) ZNet.instance.RemovePeer(server);
            ZNet.instance.m_isServer = true;
            CastersSettings.Enabled.Value = false;
            WeaponsSettings.Enabled.Value = true;
        }
    }

    [Fact]
    public void ClientKeepsTheLockedServersValuesUntilItDisconnects()
    {
        World.Ensure();
        var call = ServerSends();
        AsClient(server =>
        {
            // Replays the server's call as if it came from ServerUid.
            ZRoutedRpc.instance.HandleRoutedRPC(ServerUid, call.m_method, call.m_parameters);
            Assert.True(CastersSettings.On);
            Assert.False(WeaponsSettings.On);
            // The server's values stay out of the client's file
            Assert.Contains("Wands and Spells = false", File.ReadAllText(World.ConfigFile));

            // A local change made while the server holds the lock is refused and logged, and the
            // server's value stays in effect.
            string log = World.Captured(() => WeaponsSettings.Enabled.Value = true);
            Assert.False(WeaponsSettings.On);
            Assert.Contains("locked by the server", log);

            // Disconnecting drops the server's values, and the client's own settings (Casters off,
            // Weapons on) apply again.
            ZNet.instance.RemovePeer(server);
            Assert.False(CastersSettings.On);
            Assert.True(WeaponsSettings.On);
        });
    }

    [Fact]
    public void ClientOfAnotherVersionTakesNoneOfTheServersValues()
    {
        World.Ensure();
        var call = ServerSends();
        var payload = (string)call.m_parameters[0];
        // The payload's first line carries the version. Replacing everything before the first
        // newline gives, for example, "0.4.1\n…" in place of the loaded 0.4.2, with the rest of
        // the payload unchanged.
        payload = "0.4.1" + payload[payload.IndexOf('\n')..];
        AsClient(_ =>
        {
            string log = World.Captured(() => ZRoutedRpc.instance.HandleRoutedRPC(ServerUid, call.m_method, payload));
            Assert.False(CastersSettings.On);
            Assert.True(WeaponsSettings.On);
            Assert.Contains("the server runs version 0.4.1", log);
        });
    }

    [Fact]
    public void MadeItemsNameShowsItsEnglishWords()
    {
        World.Ensure();
        string name = ObjectDB.instance.GetItemPrefab("EE_BucklerWood").GetComponent<ItemDrop>().m_itemData.m_shared.m_name;
        // Localize turns the shared item's name token into its English text.
        Assert.Equal("Wooden Buckler", Localization.instance.Localize(name));
        try
        {
            // A language the plug-in has no file for falls back to the English words
            Localization.instance.SetLanguage("Swedish");
            Assert.Equal("Wooden Buckler", Localization.instance.Localize(name));
        }
        finally { Localization.instance.SetLanguage("English"); }
    }

    [Fact]
    public void ThrowingPatchLeavesTheGameMethodRunningAndLogsOnce()
    {
        World.Ensure();
        var player = GameWorld.SpawnPlayer(new Vector3(50, 0, 50), false);
        var local = Player.m_localPlayer;
        // The local player's held item, stamina and eitr are saved, because the prefix test below
        // overwrites them.
        var (held, stamina0, eitr0) = (local.m_rightItem, local.m_stamina, local.m_eitr);
        try
        {
            CastersSettings.Enabled.Value = true;
            float stamina = 0f;
            // An equipped item with no shared data makes the plug-in's eitr postfix throw
            player.GetInventory().m_inventory.Add(new ItemDrop.ItemData { m_shared = null, m_equipped = true });
            // GetMaxStamina is called twice, so the patch throws twice. Both calls must return the
            // base stamina, giving 2 × base, yet only one log line may mention GearEitr.
            string log = World.Captured(() => stamina = player.GetMaxStamina() + player.GetMaxStamina());
            Assert.Equal(2 * player.m_baseStamina, stamina);
            Assert.Single(log.Split('\n'), l => l.Contains("GearEitr") && l.Contains("the game goes on"));

            // A throwing prefix too: a worn wand that lost its custom data makes the cast prefix
            // throw, and the game's attack still starts
            var wand = ObjectDB.instance.GetItemPrefab("EE_Wand_Meadows").GetComponent<ItemDrop>().m_itemData.Clone();
            wand.m_customData = null;
            // The wand is set straight into the right-hand slot without equipping it.
            local.m_rightItem = wand;
            (local.m_stamina, local.m_eitr) = (1000f, 1000f);
            bool started = false;
            // Only the first StartAttack's result is kept. The second call checks that a repeated
            // throw adds no further log line.
            log = World.Captured(() => { started = local.StartAttack(true); local.StartAttack(true); });
            Assert.True(started);
            Assert.Single(log.Split('\n'), l => l.Contains("SpellCast") && l.Contains("the game goes on"));
        }
        finally
        {
            (local.m_rightItem, local.m_currentAttack, local.m_stamina, local.m_eitr) = (held, null, stamina0, eitr0);
            Object.DestroyImmediate(player.gameObject);
            CastersSettings.Enabled.Value = false;
        }
    }
}
