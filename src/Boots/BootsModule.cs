/*
 * Binds the boots setting, then reruns the boots switch through the guard whenever that setting
 * changes.
 */
namespace EliteEquipment.Boots;

public static class BootsModule
{
    public static void Initialize(SyncedConfig.SyncedConfiguration synced)
    {
        BootsSettings.Initialize(synced);

        BootsSettings.Enabled.SettingChanged += (_, _) =>
            PatchGuard.Guard.Run("boots switch", BootsSwitch.Changed);
    }
}
