using UnityEngine;

namespace EliteEquipment.Casters
{
  /// <summary>
  /// Every 0.1 s, picks and marks a heal target for the local player while a heal spell is in a
  /// wand slot.
  /// </summary>
  public static class HealTarget
  {
    private const float Every = 0.1f;
    private const float PlayerHeight = 1.8f;
    private const float RingRadius = 0.4f;
    private const float Smallest = 0.6f;
    private const float Largest = 2.5f;
    private static float next;
    private static GameObject marker;
    private static Character marked;

    public static Character Current { get; private set; }

    public static void Tick()
    {
      if ((double) Time.time < (double) HealTarget.next)
        return;
      HealTarget.next = Time.time + 0.1f;
      Player localPlayer = Player.m_localPlayer;
      HealTarget.Current = HealTarget.Healing(localPlayer) ? FriendTarget.Find(localPlayer, HealTarget.Current) : (Character) null;
      HealTarget.Mark(HealTarget.Current);
    }

    private static bool Healing(Player player)
    {
      ItemDrop.ItemData wand = CastersSettings.On && (Object) player != (Object) null && !player.IsDead() ? CasterGearWorn.Wand(player) : (ItemDrop.ItemData) null;
      return wand != null && !InventoryGui.IsVisible() && Loadout.Holds(player, wand, SpellKind.Heal);
    }

    private static void Mark(Character target)
    {
      // Nothing changes when the target is the same and its marker still exists. A destroyed
      // marker is recreated.
      if ((Object) target == (Object) HealTarget.marked && ((Object) target == (Object) null || (Object) HealTarget.marker != (Object) null))
        return;
      if ((Object) HealTarget.marker != (Object) null)
        Object.Destroy((Object) HealTarget.marker);
      HealTarget.marker = (GameObject) null;
      HealTarget.marked = target;
      if (!((Object) target != (Object) null))
        return;
      HealTarget.marker = LocalEffects.LocalEffect.AttachScaled(CasterFx.Prepared("ee_fx_heal_target"), target.transform, target.transform.position, true, HealTarget.Size(target), 1f);
    }

    private static float Size(Character target)
    {
      // The ring scales to the larger of height / 1.8 and radius / 0.4, always within 0.6–2.5.
      return Mathf.Clamp(Mathf.Max(Mathf.Clamp(target.GetHeight() / 1.8f, 0.6f, 2.5f), target.GetRadius() / 0.4f), 0.6f, 2.5f);
    }
  }
}
