namespace EliteEquipment.Casters
{
    /// <summary>The game's own sounds for the caster effects.</summary>
    public static class CasterSounds
    {
        /// <summary>The game clip an effect plays, or empty when it plays none.</summary>
        public static string For(string effect)
        {
            // Keys are the caster effect names. Any other name, such as ee_fx_charge, gets the
            // empty string and plays no clip.
            switch (effect)
            {
                case CasterFx.Cast: return "sfx_staffspiritcaller_cast";
                case CasterFx.Mend: return "sfx_Potion_health_Start";
                case CasterFx.Chant: return "sfx_Potion_stamina_Start";
                case CasterFx.BoltHit: return "sfx_stafffrostorbs_cast";
                case CasterFx.ChargeReady: return "sfx_stafffrostorbs_shield_spawn";
                default: return "";
            }
        }
    }
}
