/*
 * Every 0.1 s, re-picks Current, the local player's heal target, and keeps one marker effect on
 * it. A target is sought only while casters are on, the player is alive with a wand, the inventory
 * is closed, and the wand's loadout holds a known heal spell. Mark replaces the marker only when
 * the target changes or the marker is gone. Size is the height over 1.8 m or the radius over 0.4
 * m, whichever is larger, clamped to 0.6–2.5.
 */
using UnityEngine;

namespace EliteEquipment.Casters
{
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
      if (Time.time < next)
        return;
      next = Time.time + Every;
      Player localPlayer = Player.m_localPlayer;
      // Passing the old Current lets FriendTarget favour the target already chosen.
      Current = Healing(localPlayer) ? FriendTarget.Find(localPlayer, Current) : null;
      Mark(Current);
    }

    private static bool Healing(Player player)
    {
      ItemDrop.ItemData wand = CastersSettings.On && player != null && !player.IsDead() ? CasterGearWorn.Wand(player) : null;
      return wand != null && !InventoryGui.IsVisible() && Loadout.Holds(player, wand, SpellKind.Heal);
    }

    private static void Mark(Character target)
    {
      // Nothing to do when the target is unchanged and either there is none or its marker still
      // exists.
      if (target == marked && (target == null || marker != null))
        return;
      if (marker != null)
        Object.Destroy(marker);
      marker = null;
      marked = target;
      if (target == null)
        return;
      marker = LocalEffects.LocalEffect.AttachScaled(CasterFx.Prepared(CasterFx.HealMarker), target.transform, target.transform.position, true, Size(target), 1f);
    }

    private static float Size(Character target)
    {
      // A creature 3.6 m tall with radius 0.5 gives max(2, 1.25) = 2.
      return Mathf.Clamp(Mathf.Max(Mathf.Clamp(target.GetHeight() / PlayerHeight, Smallest, Largest), target.GetRadius() / RingRadius), Smallest, Largest);
    }
  }
}
