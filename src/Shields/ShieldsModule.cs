/*
 * Binds the shields setting, then reruns the shields switch under Guard on each change, so a
 * failure is logged instead of thrown.
 */
namespace EliteEquipment.Shields;

public static class ShieldsModule
{
    public static void Initialize(SyncedConfig.SyncedConfiguration synced)
    {
        ShieldsSettings.Initialize(synced);

        ShieldsSettings.Enabled.SettingChanged += (_, _) =>
            PatchGuard.Guard.Run("shields switch", ShieldsSwitch.Changed);
    }
}
