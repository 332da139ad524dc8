/*
 * Binds the one synced boolean that switches the added weapons, defaulting to on, and exposes it
 * through On.
 */
using BepInEx.Configuration;

namespace EliteEquipment.Weapons;

public static class WeaponsSettings
{
    public const string Section = "3. Weapons";
    public const string Key     = "Weapons";
    public static ConfigEntry<bool> Enabled { get; private set; } = null!;

    /// <summary>
    /// False both when the entry is off and before Initialize has bound it, since the property
    /// pattern does not match null.
    /// </summary>
    public static bool On => Enabled is { Value: true };

    public static void Initialize(SyncedConfig.SyncedConfiguration synced)
    {
        Enabled = synced.Bind(
            Section, Key, true,
            "Adds the weapons the game has none of for a biome: Bronze, Iron, Silver and "
            + "Black Metal Greatswords; Bronze, Iron, Silver, Black Metal, Carapace and "
            + "Bloodgold Dual Axes; Flint Knuckles, Iron and Flametal Claws; Iron and "
            + "Flametal Daggers; Silver and Flametal Atgeirs; Silver and Flametal Axes; a "
            + "Flametal Greataxe; a Black Metal Bow and Spear - each crafted beside a game "
            + "weapon of its tier; and gives the game's weapons of those kinds icons drawn "
            + "the same way. Off: they cannot be crafted (weapons already made stay and "
            + "still work) and the game's icons come back.");
    }
}
