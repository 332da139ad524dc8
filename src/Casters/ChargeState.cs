/*
 * Keeps a player's spell charge on their network object as two tick stamps, start and end, so any
 * client can work out how far that charge has got. Show writes both stamps, Release fills in the
 * end once, and Hide zeroes both. Read turns the elapsed seconds into a 0–1 fraction of
 * CasterControls.FullCharge, ending at now while no end is stored. Holding reports a charge only
 * while the end stamp is still zero.
 */
using UnityEngine;

namespace EliteEquipment.Casters
{
  public static class ChargeState
  {
    private static readonly int StartKey = StringExtensionMethods.GetStableHashCode("EliteEquipment.charge");
    private static readonly int EndKey = StringExtensionMethods.GetStableHashCode("EliteEquipment.chargeEnd");
    /// <summary>
    /// One static value for all players; Release writes only while it is zero, and Show resets it.
    /// </summary>
    private static long writtenEnd;

    public static void Show(Player player, float pressedAt, float releasedAt)
    {
      ZDO zdo = Zdo(player);
      if (zdo == null)
        return;
      // A negative releasedAt means the button is still down, so the end stays zero and the charge
      // keeps growing.
      writtenEnd = releasedAt < 0.0f ? 0L : Ticks(releasedAt);
      zdo.Set(StartKey, Ticks(pressedAt));
      zdo.Set(EndKey, writtenEnd);
    }

    public static void Release(Player player, float releasedAt)
    {
      ZDO zdo = Zdo(player);
      if (zdo == null || writtenEnd != 0L)
        return;
      writtenEnd = Ticks(releasedAt);
      zdo.Set(EndKey, writtenEnd);
    }

    public static void Hide(Player player)
    {
      ZDO zdo = Zdo(player);
      if (zdo == null)
        return;
      zdo.Set(StartKey, 0L);
      zdo.Set(EndKey, 0L);
    }

    public static bool Read(Player player, out float charge)
    {
      charge = 0.0f;
      ZDO zdo = Zdo(player);
      // A zero start stamp, or no network object, means no charge is showing.
      long start = zdo != null ? zdo.GetLong(StartKey, 0L) : 0L;
      if (start == 0L || ZNet.instance == null)
        return false;
      long end = zdo.GetLong(EndKey, 0L);
      long ticks = end != 0L ? end : ZNet.instance.GetTime().Ticks;
      // Ticks are 100 ns each, so 1e7 make a second; if FullCharge were 2, one second held gives
      // 0.5, and anything past two seconds clamps to 1.
      charge = Mathf.Clamp01((float) ((ticks - start) / 10000000.0) / CasterControls.FullCharge);
      return true;
    }

    public static bool Holding(Player player, out float charge)
    {
      charge = 0.0f;
      ZDO zdo = Zdo(player);
      return zdo != null && zdo.GetLong(EndKey, 0L) == 0L && Read(player, out charge);
    }

    private static ZDO Zdo(Player player)
    {
      return player == null || player.m_nview == null || !player.m_nview.IsValid() ? null : player.m_nview.GetZDO();
    }

    private static long Ticks(float at)
    {
      // Turns a local Time.time moment into network time by stepping back by how long ago it was;
      // a moment 0.5 s ago gives now minus 5,000,000 ticks.
      return ZNet.instance.GetTime().Ticks - (long) ((Time.time - at) * 1e7f);
    }
  }
}
