using System.Collections.Generic;
using UnityEngine;

namespace EliteEquipment.Casters
{
  /// <summary>
  /// Draws a beam from each charging player's left palm to their wand tip, one per player.
  /// </summary>
  public static class ChargeStream
  {
    private const float Shortest = 0.01f;
    private static readonly Vector3 PalmOffset = new Vector3(-0.003f, 0.089f, 0.011f);
    private static readonly Dictionary<Player, ChargeStream.Drawn> drawn = new Dictionary<Player, ChargeStream.Drawn>();
    private static readonly List<Player> gone = new List<Player>();

    public static void Tick()
    {
      foreach (Player allPlayer in Player.GetAllPlayers())
        ChargeStream.Draw(allPlayer);
      if (ChargeStream.drawn.Count <= 0)
        return;
      ChargeStream.Sweep();
    }

    private static void Draw(Player player)
    {
      float charge;
      // The beam disappears once the charge is full.
      bool charging = ChargeState.Holding(player, out charge) && (double) charge < 1.0;
      Transform tip = charging ? TipSpawn.Tip(player) : (Transform) null;
      Transform palm = charging && (Object) player.m_visEquipment != (Object) null ? player.m_visEquipment.m_leftHand : (Transform) null;
      ChargeStream.Drawn drawn;
      ChargeStream.drawn.TryGetValue(player, out drawn);
      // If the palm or tip changed (re-equip or model swap), the beam is rebuilt rather than
      // re-aimed at a stale transform.
      if (drawn != null && ((Object) palm == (Object) null || (Object) tip == (Object) null || (Object) drawn.Palm != (Object) palm || (Object) drawn.Tip != (Object) tip))
      {
        ChargeStream.Remove(drawn);
        ChargeStream.drawn.Remove(player);
        drawn = (ChargeStream.Drawn) null;
      }
      if ((Object) palm == (Object) null || (Object) tip == (Object) null)
        return;
      if (drawn == null)
        ChargeStream.drawn[player] = drawn = ChargeStream.Make(palm, tip);
      ChargeStream.Aim(drawn);
    }

    private static ChargeStream.Drawn Make(Transform palm, Transform tip)
    {
      GameObject target = LocalEffects.LocalEffect.Attach(CasterFx.Prepared("ee_fx_charge_stream"), palm, palm.position, true, 1f);
      if ((Object) target != (Object) null)
        ChargeOrb.ScaleWithParent(target);
      return new ChargeStream.Drawn()
      {
        Palm = palm,
        Tip = tip,
        Stream = target
      };
    }

    private static void Aim(ChargeStream.Drawn now)
    {
      if ((Object) now.Stream == (Object) null)
        return;
      Vector3 pointStart = now.Palm.position + now.Palm.rotation * ChargeStream.PalmOffset;
      Vector3 vector3 = now.Tip.position - pointStart;
      float magnitude = vector3.magnitude;
      // Skips a near-zero length, where LookRotation would get a zero direction.
      if ((double) magnitude < 0.00999999977648258)
        return;
      Transform transform = now.Stream.transform;
      transform.position = pointStart;
      transform.rotation = Quaternion.LookRotation(vector3 / magnitude);
      Vector3 lossyScale = now.Palm.lossyScale;
      // Divides out the palm's world scale so the beam keeps unit width. Its z length equals the
      // palm-to-tip distance in world units.
      transform.localScale = new Vector3(1f / Mathf.Max(lossyScale.x, 0.01f), 1f / Mathf.Max(lossyScale.y, 0.01f), magnitude / Mathf.Max(lossyScale.z, 0.01f));
    }

    private static void Remove(ChargeStream.Drawn now)
    {
      if (!((Object) now.Stream != (Object) null))
        return;
      Object.Destroy((Object) now.Stream);
    }

    /// <summary>
    /// Removes beams whose player or palm was destroyed. Collecting keys first avoids changing the
    /// dictionary while iterating it.
    /// </summary>
    private static void Sweep()
    {
      ChargeStream.gone.Clear();
      foreach (KeyValuePair<Player, ChargeStream.Drawn> keyValuePair in ChargeStream.drawn)
      {
        if ((Object) keyValuePair.Key == (Object) null || (Object) keyValuePair.Value.Palm == (Object) null)
          ChargeStream.gone.Add(keyValuePair.Key);
      }
      foreach (Player key in ChargeStream.gone)
      {
        ChargeStream.Remove(ChargeStream.drawn[key]);
        ChargeStream.drawn.Remove(key);
      }
    }

    private sealed class Drawn
    {
      public Transform Palm;
      public Transform Tip;
      public GameObject Stream;
    }
  }
}
