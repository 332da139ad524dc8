/*
 * Recognises caster gear in a humanoid's slots by matching each item's shared name to a piece's
 * token, and adds up the eitr that worn gear grants.
 */
using HarmonyLib;
using UnityEngine;

namespace EliteEquipment.Casters
{
    // What the worn wand and focus are, by item.
    public static class CasterGearWorn
    {
        public static bool IsWand(ItemDrop.ItemData item) => WandPiece(item) != null;

        // The wand that is this, or null.
        public static GearPiece WandPiece(ItemDrop.ItemData item)
        {
            foreach (GearPiece wand in CasterGear.Wands) if (Is(item, wand)) return wand;
            return null;
        }

        public static bool IsFocus(ItemDrop.ItemData item) => Is(item, CasterGear.Focus);

        /// <summary>
        /// Only the right hand is checked.
        /// </summary>
        public static ItemDrop.ItemData Wand(Humanoid humanoid)
        {
            ItemDrop.ItemData item = humanoid != null ? humanoid.m_rightItem : null;
            return IsWand(item) ? item : null;
        }

        public static bool HoldsFocus(Humanoid humanoid)
            => humanoid != null && IsFocus(humanoid.m_leftItem);

        /// <summary>
        /// Adds wand, helmet and chest eitr, legs scaled by the boots share, and the boots' bonus.
        /// With the split on, a 10-eitr wand and 10-eitr trousers give 10 + 8 + 2 = 20. The result
        /// is zero when casters are off.
        /// </summary>
        public static float Eitr(Humanoid humanoid)
        {
            if (humanoid == null || !CastersSettings.On) return 0f;

            GearPiece piece = WandPiece(Wand(humanoid));
            return (piece != null ? piece.Eitr : 0f) + RobeEitr(humanoid.m_helmetItem) + RobeEitr(humanoid.m_chestItem)
                 + RobeEitr(humanoid.m_legItem) * CasterBoots.EitrShare + CasterBoots.BootsEitr(humanoid);
        }

        private static float RobeEitr(ItemDrop.ItemData worn)
        {
            foreach (GearPiece piece in CasterGear.Robes)
                if (Is(worn, piece)) return piece.Eitr;
            return 0f;
        }

        private static bool Is(ItemDrop.ItemData item, GearPiece piece)
            => item != null && item.m_shared.m_name == piece.Token;
    }
}
