using Translations;

namespace EliteEquipment.Casters
{
    /// <summary>The name of the key that casts a spell slot.</summary>
    public static class CasterWords
    {
        public static string KeyOf(int slot)
        {
            // Slot 0 names the first key; any other slot, negative ones too, names the second.
            return Lang.Get(slot == 0 ? "ee_spell_key_first" : "ee_spell_key_second");
        }
    }
}
