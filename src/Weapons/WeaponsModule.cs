/*
 * Binds the weapon settings, then reruns WeaponsSwitch.Changed through PatchGuard whenever Enabled
 * changes; Enabled is null before binding.
 */
namespace EliteEquipment.Weapons;

public static class WeaponsModule
{
    public static void Initialize(SyncedConfig.SyncedConfiguration synced)
    {
        WeaponsSettings.Initialize(synced);

        WeaponsSettings.Enabled.SettingChanged += (_, _) =>
            PatchGuard.Guard.Run("weapons switch", WeaponsSwitch.Changed);
    }
}
