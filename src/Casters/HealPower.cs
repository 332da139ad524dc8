/*
 * Works out a heal's strength: the wand's base value plus a bonus per quality above 1, plus the
 * focus bonus if one is held. The total is then raised by up to half by the Blood Magic skill
 * factor. For example, power 10 at a skill factor of 0.5 gives 10 × 1.25 = 12.5.
 */
namespace EliteEquipment.Casters
{
  public static class HealPower
  {
    public const float SkillBonus = 0.5f;

    public static float Of(Humanoid caster, ItemDrop.ItemData wand)
    {
      if (wand == null)
        return 0.0f;
      float power = Base(wand) + (CasterGearWorn.HoldsFocus(caster) ? CasterGear.FocusHealPower : 0.0f);
      float skill = caster != null ? caster.GetSkillFactor(Skills.SkillType.BloodMagic) : 0.0f;
      return power * (1f + SkillBonus * skill);
    }

    public static float Base(ItemDrop.ItemData wand)
    {
      return Base(wand, wand.m_quality);
    }

    public static float Base(ItemDrop.ItemData wand, int quality)
    {
      // An item that is not a caster wand gives a base of 0; quality 1 adds nothing, and quality 3
      // adds twice HealPowerPerQuality.
      return (CasterGearWorn.WandPiece(wand) != null ? CasterGearWorn.WandPiece(wand).HealPower : 0.0f) + CasterGear.HealPowerPerQuality * (quality - 1);
    }
  }
}
