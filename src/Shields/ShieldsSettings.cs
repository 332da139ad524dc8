/*
 * Holds the shields on/off setting. It is bound through the synced configuration, so a server's
 * value can stand in for a client's. Section and key name the entry both in the settings file and
 * in the sync payload's section|key|value lines.
 */
using BepInEx.Configuration;

namespace EliteEquipment.Shields;

public static class ShieldsSettings
{
    public const string Section = "2. Shields";
    public const string Key     = "Shields";
    public static ConfigEntry<bool> Enabled { get; private set; } = null!;

    /// <summary>
    /// False until Initialize has bound the entry, so anything asking earlier reads the shields as
    /// off
    /// </summary>
    public static bool On => Enabled is { Value: true };

    public static void Initialize(SyncedConfig.SyncedConfiguration synced)
    {
        // SyncedConfiguration.Bind adds its own SettingChanged handler here, before ShieldsModule
        // adds its handler. That order lets a locked edit be put back before the switch runs.
        Enabled = synced.Bind(
            Section, Key, true,
            "Adds seven shields: a Wood Buckler, a Bronze Shield, Silver and Black Metal "
            + "Bucklers, a Silver Tower Shield, a Carapace Tower Shield and a Flametal "
            + "Buckler - each crafted beside a game shield of its tier; and gives the game's "
            + "shields icons drawn the same way. Off: they cannot be crafted (shields already "
            + "made stay and still work) and the game's icons come back.");
    }
}
