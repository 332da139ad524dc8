using BepInEx.Configuration;
using SyncedConfig;

namespace EliteEquipment.Casters
{
    /// <summary>
    /// The caster line's switch. Server side, so one player's choice can't answer for the server,
    /// and the recipes read it: a host who said nothing stops new casters being crafted without
    /// taking away what its players already have.
    /// </summary>
    public static class CastersSettings
    {
        /// <summary>
        /// Section and Key name the saved entry in the config file. Changing either drops values
        /// saved under the old names.
        /// </summary>
        public const string Section = "4. Casters";
        public const string Key = "Wands and Spells";

        public static ConfigEntry<bool> Enabled { get; private set; }

        /// <summary>
        /// This reads false until Initialize binds the entry, so anything asking earlier sees the
        /// line off.
        /// </summary>
        public static bool On { get { return Enabled != null && Enabled.Value; } }

        public static void Initialize(SyncedConfiguration synced)
        {
            // Off by default: the line stays off until the synced value turns it on.
            Enabled = synced.Bind(Section, Key, false,
                "A healer and caster line from the Meadows on: wands that cast spells chosen from the ones the character has " +
                "learned (2 held ready per wand: right mouse casts the first, right mouse held + left mouse the second; the " +
                "Spellbook button in the inventory prepares them), an off-hand focus and seer's robes that give eitr before " +
                "the Mistlands. Meadows so far: the Gnarled Wand, the Raven Fetish, the Deerhide Vestments; Mend, Hearthsong " +
                "and Stag's Swiftness (Eikthyr). Off by default. Off: none of it can be crafted, Eikthyr drops no spell, " +
                "spell scrolls teach nothing, wands cast nothing, the gear gives no eitr and no spell bar or Spellbook shows " +
                "(items already made stay).");
        }
    }
}
