/*
 * Holds the one on/off entry for the trousers-and-boots split, read everywhere through On.
 */
using BepInEx.Configuration;

namespace EliteEquipment.Boots;

public static class BootsSettings
{
    public const string Section = "1. Boots";
    public const string Key     = "Boots";
    /// <summary>
    /// Null until Initialize binds it, so BootsModule must call Initialize before hooking
    /// SettingChanged.
    /// </summary>
    public static ConfigEntry<bool> Enabled { get; private set; } = null!;

    /// <summary>
    /// False until Initialize has bound the entry, so anything asking earlier reads the split as
    /// off
    /// </summary>
    public static bool On => Enabled is { Value: true };

    public static void Initialize(SyncedConfig.SyncedConfiguration synced)
    {
        // The default is true, so the split is on until a player turns it off; the section and key
        // name the entry in the configuration.
        Enabled = synced.Bind(
            Section, Key, true,
            "Splits the seer's trousers of every tier into trousers and boots: the boots are "
            + "crafted beside the trousers for the trousers' own parts, are worn in a place of "
            + "their own beside them and carry 20% of the trousers' eitr, the trousers keep 80% "
            + "and show the split look and icon. Off: the boots cannot be crafted (boots already "
            + "made stay but carry nothing), the trousers give all their eitr and get their own "
            + "look and icon back.");
    }
}
