using UnityEngine;

namespace EliteEquipment.Casters
{
    // What the casters' item records look like: their own name, description and icon.
    public static class CasterItemLook
    {
        public static void Describe(ItemDrop.ItemData.SharedData shared, GearPiece piece)
        {
            // Name and description become the piece's own tokens.
            shared.m_name = piece.Token;
            shared.m_description = piece.DescriptionToken;
            // A single icon, so no variants.
            shared.m_variants = 0;
            Icon(shared, CasterBundles.Sprite(piece.Bundle, piece.Asset + "_icon"));
        }

        public static void Icon(ItemDrop.ItemData.SharedData shared, Sprite icon)
        {
            // Without a sprite, the base item's icons stay.
            if (icon != null) shared.m_icons = new[] { icon };
        }
    }
}
