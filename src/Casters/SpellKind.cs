namespace EliteEquipment.Casters
{
    /// <summary>
    /// Heal spells lock onto a target to mend; chants work around the caster without one.
    /// </summary>
    public enum SpellKind
    {
        Heal,
        Chant,
    }
}
