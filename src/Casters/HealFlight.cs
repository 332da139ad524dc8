/*
 * A short-lived object that carries a mend bolt effect from a point to a character at 25 m/s, then
 * calls the landing callback. Launch creates it, stores the target, callback and start time, and
 * attaches the effect. Update moves it toward the target's centre each frame. It lands on the
 * target within 0.3 m, or after 3 s if the target still lives, and with null if the target is gone
 * or dead.
 */
using System;
using UnityEngine;

namespace EliteEquipment.Casters
{
  public sealed class HealFlight : MonoBehaviour
  {
    private const float Speed = 25f;
    private const float Arrive = 0.3f;
    private const float MaxSeconds = 3f;
    private Character target;
    private Action<Character> land;
    private float started;

    public static void Launch(Vector3 from, Character target, Action<Character> land)
    {
      GameObject gameObject = new GameObject("EE_HealFlight");
      gameObject.transform.position = from;
      HealFlight healFlight = gameObject.AddComponent<HealFlight>();
      healFlight.target = target;
      healFlight.land = land;
      healFlight.started = Time.time;
      LocalEffects.LocalEffect.Attach(CasterFx.Prepared(CasterFx.MendBolt), gameObject.transform, from, true, 1f);
    }

    private void Update()
    {
      if (target == null || target.IsDead() || Time.time - started > MaxSeconds)
      {
        Land(target == null || target.IsDead() ? null : target);
      }
      else
      {
        Vector3 centerPoint = target.GetCenterPoint();
        transform.position = Vector3.MoveTowards(transform.position, centerPoint, Speed * Time.deltaTime);
        // 0.09 is Arrive squared, so this compares squared distances against 0.3 m.
        if ((centerPoint - transform.position).sqrMagnitude > 0.09f)
          return;
        Land(target);
      }
    }

    private void Land(Character at)
    {
      Action<Character> callback = land;
      // Clearing the callback first makes it run at most once, because Destroy only takes effect
      // at the end of the frame.
      land = null;
      UnityEngine.Object.Destroy(gameObject);
      if (callback == null)
        return;
      // The callback runs through CasterSafe.Run, and it runs after the object is queued for
      // removal.
      CasterSafe.Run("heal landing", () => callback(at));
    }
  }
}
