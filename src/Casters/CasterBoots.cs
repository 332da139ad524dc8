/*
 * Turns each robe set's trousers into a pair of items. Register adds one boots item per set, built
 * from the trousers' prefab and bundle art. While the boots setting is on, the trousers' eitr is
 * split between legs and boots.
 */
using EliteEquipment.Boots;

namespace EliteEquipment.Casters
{
    public static class CasterBoots
    {
        private const float BootsShare = 0.2f;

        private static bool registered;

        public static void Register()
        {
            // Repeat calls return at once, so each set's boots are added only once.
            if (registered) return;
            registered = true;

            foreach (RobeSet set in RobeSets.All)
                Register(set);
        }

        private static void Register(RobeSet set)
        {
            string bundle = set.Trousers.Bundle;
            string stem = "ee_seer_" + set.Tier;
            BootSets.AddOwn(set.BootsKey, set.Trousers.Prefab,
                CasterBundles.Sprite(bundle, stem + "_boots_icon"),
                CasterBundles.Sprite(bundle, stem + "_trousers_split_icon"),
                CasterBundles.Texture(bundle, stem + "_trousers_legs_split"),
                CasterBundles.Texture(bundle, stem + "_trousers_legs_split_bump"));
        }

        public static bool SplitOn => BootsSettings.On;

        /// <summary>
        /// With the split on, the legs keep 80% and BootsEitr adds the other 20%: trousers with 10
        /// eitr give 8 while worn plus 2 from equipped boots.
        /// </summary>
        public static float EitrShare => SplitOn ? 0.8f : 1f;

        public static float BootsEitr(Humanoid humanoid)
        {
            if (!SplitOn || humanoid == null) return 0f;

            foreach (ItemDrop.ItemData item in humanoid.GetInventory().GetAllItems())
            {
                RobeSet set = item.m_equipped ? SetOfBoots(item.m_shared.m_name) : null;
                // The first equipped boots found decide the bonus.
                if (set != null) return set.Trousers.Eitr * BootsShare;
            }
            return 0f;
        }

        private static RobeSet SetOfBoots(string token)
        {
            foreach (RobeSet set in RobeSets.All)
                if (token == "$ee_boots_" + set.BootsKey.ToLowerInvariant()) return set;
            return null;
        }
    }
}
