using System.Collections.Generic;
using UnityEngine;

namespace EliteEquipment.Casters
{
  /// <summary>
  /// Picks the friendly character nearest the camera's aim, scaled by how large the character looks
  /// on screen.
  /// </summary>
  public static class FriendTarget
  {
    public const float Range = 30f;
    private const float Bubble = 1.5f;
    private const float MinCone = 4f;
    private const float MaxCone = 30f;
    private const float Keep = 1.3f;
    private static readonly List<Character> near = new List<Character>();
    private static int blockMask;

    public static bool Friendly(Character character, Player caster)
    {
      // The caster counts as friendly here, but Find skips the caster itself.
      return (Object) character != (Object) null && !character.IsDead() && ((Object) character == (Object) caster || character.IsPlayer() || character.IsTamed());
    }

    public static Character Find(Player caster, Character current)
    {
      Transform transform = (Object) GameCamera.instance != (Object) null ? GameCamera.instance.transform : (Transform) null;
      if ((Object) transform == (Object) null)
        return (Character) null;
      Character allyNear = (Character) null;
      // Only scores up to 1, meaning within one cone width of the aim, can win.
      float num1 = 1f;
      FriendTarget.near.Clear();
      Character.GetCharactersInRange(caster.transform.position, 30f, FriendTarget.near);
      foreach (Character character in FriendTarget.near)
      {
        if (!((Object) character == (Object) caster) && FriendTarget.Friendly(character, caster))
        {
          // The current target's score is divided by 1.3, so it keeps the pick against a close
          // rival and the mark does not flicker.
          float num2 = FriendTarget.Score(transform, character) / ((Object) character == (Object) current ? 1.3f : 1f);
          if ((double) num2 <= (double) num1 && FriendTarget.InSight(transform.position, character.GetCenterPoint()))
          {
            allyNear = character;
            num1 = num2;
          }
        }
      }
      FriendTarget.near.Clear();
      return allyNear;
    }

    public static bool StillValid(Character target, Player caster)
    {
      // The 35 m check allows 5 m beyond the 30 m search range before a target drops.
      return (Object) target != (Object) null && FriendTarget.Friendly(target, caster) && (double) Vector3.Distance(target.transform.position, caster.transform.position) <= 35.0;
    }

    private static float Score(Transform eye, Character character)
    {
      Vector3 to = character.GetCenterPoint() - eye.position;
      float num = Mathf.Max(to.magnitude, 0.1f);
      // Angle off aim is divided by the angle a 1.5 m bubble spans at that distance, clamped to
      // 4–30°. At 10 m, atan(0.15) is about 8.5°.
      return Vector3.Angle(eye.forward, to) / Mathf.Clamp(Mathf.Atan(1.5f / num) * 57.29578f, 4f, 30f);
    }

    private static bool InSight(Vector3 from, Vector3 to)
    {
      // The mask is looked up once. It is never zero after the lookup.
      if (FriendTarget.blockMask == 0)
        FriendTarget.blockMask = LayerMask.GetMask("Default", "static_solid", "terrain", "piece");
      return !Physics.Linecast(from, to, FriendTarget.blockMask, QueryTriggerInteraction.Ignore);
    }
  }
}
