using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;

namespace SyncedConfig;

// Settings a server hands to its clients through the game's routed calls. The payload is one string:
// the sender's version on the first line, then one `section|key|value` line per entry.
public sealed class SyncedConfiguration
{
    private static readonly List<SyncedConfiguration> finished = [];
    private static bool patched;

    private readonly BaseUnityPlugin plugin;
    private readonly ManualLogSource log;
    private readonly string name, version, rpc;
    private readonly List<ConfigEntryBase> entries = [];
    private ConfigEntry<bool> locking;
    private ZRoutedRpc registeredOn;
    // While a server's values are in force: the client's own values, to put back on disconnect
    private Dictionary<ConfigEntryBase, object> local;
    private readonly Dictionary<ConfigEntryBase, object> server = new();
    private bool savedOnSet, applying;

    public SyncedConfiguration(BaseUnityPlugin plugin, ManualLogSource log, string name, string version)
    {
        this.plugin = plugin; this.log = log; this.name = name; this.version = version;
        rpc = name + "_SyncedConfig";
    }

    public ConfigEntry<T> Bind<T>(string section, string key, T value, string description)
    {
        var entry = plugin.Config.Bind(section, key, value, description);
        entries.Add(entry);
        // Subscribed before the modules subscribe, so a locked edit is put back before their switches run
        entry.SettingChanged += (_, _) => Changed(entry);
        return entry;
    }

    public ConfigEntry<bool> BindLocking(string section, string key, bool value, string description) =>
        locking = Bind(section, key, value, description);

    public void Finish(Harmony harmony)
    {
        if (!finished.Contains(this)) finished.Add(this);
        if (!patched)
        {
            patched = true;
            Postfix(harmony, typeof(ZNet), "Awake", nameof(AwakePostfix));
            // A new peer's uid is known only once the game adds it to its routed calls
            Postfix(harmony, typeof(ZRoutedRpc), "AddPeer", nameof(ConnectPostfix));
            Postfix(harmony, typeof(ZNet), "Disconnect", nameof(DisconnectPostfix));
        }
        // Loaded after the network woke: register now rather than at the next ZNet.Awake
        if (ZNet.instance != null) Register();
    }

    private void Postfix(Harmony harmony, Type type, string method, string patch)
    {
        var original = AccessTools.Method(type, method);
        if (original == null) { log.LogError($"{name}: {type.Name}.{method} not found, settings will not sync"); return; }
        harmony.Patch(original, postfix: new HarmonyMethod(typeof(SyncedConfiguration), patch));
    }

    private static void AwakePostfix() { foreach (var synced in finished) { synced.Restore(); synced.Register(); } }

    private static void ConnectPostfix(ZNetPeer peer)
    {
        if (ZNet.instance == null || !ZNet.instance.IsServer() || peer == null) return;
        foreach (var synced in finished) synced.Send(peer.m_uid, synced.entries);
    }

    private static void DisconnectPostfix(ZNet __instance, ZNetPeer peer)
    {
        if (__instance.IsServer() || peer == null || !peer.m_server) return;
        foreach (var synced in finished) synced.Restore();
    }

    private void Register()
    {
        var routed = ZRoutedRpc.instance;
        if (routed == null || routed == registeredOn) return;
        routed.Register<string>(rpc, Receive);
        registeredOn = routed;
    }

    private void Send(long target, IEnumerable<ConfigEntryBase> which)
    {
        if (ZRoutedRpc.instance == null) return;
        var lines = which.Select(e => $"{e.Definition.Section}|{e.Definition.Key}|{e.GetSerializedValue()}");
        ZRoutedRpc.instance.InvokeRoutedRPC(target, rpc, string.Join("\n", lines.Prepend(version)));
    }

    private void Changed(ConfigEntryBase entry)
    {
        if (applying || !finished.Contains(this) || ZNet.instance == null) return;
        if (ZNet.instance.IsServer()) { Send(ZRoutedRpc.Everybody, [entry]); return; }
        if (local == null) return;
        // Any edit is the client's own, taken again on disconnect; a locked server's value comes back over it
        local[entry] = entry.BoxedValue;
        if (locking != null && server.GetValueOrDefault(locking) is true && server.TryGetValue(entry, out var value) && !Equals(entry.BoxedValue, value))
        {
            log.LogWarning($"{name}: {entry.Definition} is locked by the server");
            Apply(() => entry.BoxedValue = value);
        }
    }

    private void Receive(long sender, string payload)
    {
        // A server keeps its own values (it also hears its own calls to everybody)
        if (ZNet.instance == null || ZNet.instance.IsServer()) return;
        var lines = payload.Split('\n');
        if (lines[0] != version)
        {
            log.LogWarning($"{name}: the server runs version {lines[0]} and this client {version}; its synced settings are not taken");
            return;
        }
        if (local == null)
        {
            local = entries.ToDictionary(e => e, e => e.BoxedValue);
            // The server's values stay out of the client's file
            savedOnSet = plugin.Config.SaveOnConfigSet;
            plugin.Config.SaveOnConfigSet = false;
        }
        int taken = 0;
        foreach (var parts in lines.Skip(1).Select(l => l.Split('|', 3)).Where(p => p.Length == 3))
        {
            var entry = entries.FirstOrDefault(e => e.Definition.Section == parts[0] && e.Definition.Key == parts[1]);
            if (entry == null) continue;
            try { Apply(() => entry.SetSerializedValue(parts[2])); }
            catch (Exception e) when (e is FormatException or InvalidCastException or ArgumentException or OverflowException)
            {
                log.LogWarning($"{name}: the server's {entry.Definition} = {parts[2]} cannot be read");
                continue;
            }
            server[entry] = entry.BoxedValue;
            taken++;
        }
        log.LogInfo($"{name}: took {taken} synced settings from the server");
    }

    private void Restore()
    {
        if (local == null) return;
        var own = local;
        local = null;
        server.Clear();
        foreach (var (entry, value) in own) Apply(() => entry.BoxedValue = value);
        plugin.Config.SaveOnConfigSet = savedOnSet;
        plugin.Config.Save();
        log.LogInfo($"{name}: back to the local settings");
    }

    // Setting the value raises SettingChanged, so the modules' switches run on it
    private void Apply(Action set)
    {
        applying = true;
        try { set(); }
        finally { applying = false; }
    }
}
