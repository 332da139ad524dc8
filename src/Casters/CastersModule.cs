using SyncedConfig;

namespace EliteEquipment.Casters
{
    /// <summary>Binds the caster line's switch and refreshes recipes and drops when it changes.</summary>
    public static class CastersModule
    {
        public static void Initialize(SyncedConfiguration synced)
        {
            CastersSettings.Initialize(synced);
            // Recipes and Eikthyr's drop read the switch when they are set up, so a change re-runs
            // both. A failure there is reported once and the setting still changes.
            CastersSettings.Enabled.SettingChanged += delegate
            {
                CasterSafe.Run("casters switch", Switched);
            };
        }

        private static void Switched()
        {
            CasterRecipes.Refresh();
            EikthyrDrop.Refresh(ZNetScene.instance);
        }
    }
}
