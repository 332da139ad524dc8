/*
 * Each Tick draws a stream effect from a charging player's left palm to their wand tip, and
 * removes it when the charge ends, reaches full, or the palm or tip transform changes. Draw keeps
 * one Drawn record per player in a shared dictionary. Make attaches the effect, and Aim places,
 * turns and stretches it every frame. Remove destroys it, and Sweep drops records whose player or
 * palm has been destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EliteEquipment.Casters
{
  public static class ChargeStream
  {
    private const float Shortest = 0.01f;
    private static readonly Vector3 PalmOffset = new Vector3(-0.003f, 0.089f, 0.011f);
    private static readonly Dictionary<Player, Drawn> drawn = new Dictionary<Player, Drawn>();
    private static readonly List<Player> gone = new List<Player>();

    public static void Tick()
    {
      foreach (Player player in Player.GetAllPlayers())
        Draw(player);
      if (drawn.Count <= 0)
        return;
      Sweep();
    }

    private static void Draw(Player player)
    {
      // The stream shows only while the button is held and the charge is below 1, so it vanishes
      // once the charge is full.
      bool charging = ChargeState.Holding(player, out float charge) && charge < 1f;
      Transform tip = charging ? TipSpawn.Tip(player) : null;
      Transform palm = charging && player.m_visEquipment != null ? player.m_visEquipment.m_leftHand : null;
      ChargeStream.drawn.TryGetValue(player, out Drawn drawn);
      // A record built for other transforms, for example after a wand swap changes the tip, is
      // destroyed and rebuilt below.
      if (drawn != null && (palm == null || tip == null || drawn.Palm != palm || drawn.Tip != tip))
      {
        Remove(drawn);
        ChargeStream.drawn.Remove(player);
        drawn = null;
      }
      if (palm == null || tip == null)
        return;
      if (drawn == null)
        ChargeStream.drawn[player] = drawn = Make(palm, tip);
      Aim(drawn);
    }

    private static Drawn Make(Transform palm, Transform tip)
    {
      GameObject stream = LocalEffects.LocalEffect.Attach(CasterFx.Prepared(CasterFx.ChargeStream), palm, palm.position, true, 1f);
      if (stream != null)
        ChargeOrb.ScaleWithParent(stream);
      return new Drawn()
      {
        Palm = palm,
        Tip = tip,
        Stream = stream
      };
    }

    private static void Aim(Drawn now)
    {
      if (now.Stream == null)
        return;
      // The offset is turned by the palm's rotation, so the start point follows the hand as it
      // turns.
      Vector3 pointStart = now.Palm.position + now.Palm.rotation * PalmOffset;
      Vector3 direction = now.Tip.position - pointStart;
      float magnitude = direction.magnitude;
      // Below 1 cm the direction is too short to normalise, so the stream keeps its last pose.
      if (magnitude < Shortest)
        return;
      Transform transform = now.Stream.transform;
      transform.position = pointStart;
      transform.rotation = Quaternion.LookRotation(direction / magnitude);
      Vector3 lossyScale = now.Palm.lossyScale;
      // Dividing by the palm's world scale offsets the scale the stream picks up from the palm. z
      // then holds the palm-to-tip distance, so a 0.8 m gap with palm scale 1 gives a z of 0.8.
      // Each divisor has a floor of 0.01 so it never divides by zero.
      transform.localScale = new Vector3(1f / Mathf.Max(lossyScale.x, 0.01f), 1f / Mathf.Max(lossyScale.y, 0.01f), magnitude / Mathf.Max(lossyScale.z, 0.01f));
    }

    private static void Remove(Drawn now)
    {
      if (now.Stream == null)
        return;
      Object.Destroy(now.Stream);
    }

    private static void Sweep()
    {
      // Keys are gathered first because removing entries while looping over the dictionary would
      // throw.
      gone.Clear();
      foreach (KeyValuePair<Player, Drawn> pair in drawn)
      {
        // Unity's null check is also true for destroyed objects, so this catches players and hands
        // that no longer exist.
        if (pair.Key == null || pair.Value.Palm == null)
          gone.Add(pair.Key);
      }
      foreach (Player key in gone)
      {
        Remove(drawn[key]);
        drawn.Remove(key);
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
