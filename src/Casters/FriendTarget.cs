/*
 * Picks the friendly character the camera aims at for heal targeting. Find gathers characters
 * within 30 m of the caster and keeps the living ones that are players or tamed, never the caster.
 * It scores each by its angle off the camera's forward, divided by a cone that narrows with
 * distance, and returns the lowest score of at most 1 that has clear line of sight. The current
 * target's score is divided by Keep so it holds on against near ties. StillValid allows 35 m, a
 * little more than Range.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EliteEquipment.Casters
{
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
      return character != null && !character.IsDead() && (character == caster || character.IsPlayer() || character.IsTamed());
    }

    public static Character Find(Player caster, Character current)
    {
      Transform transform = GameCamera.instance != null ? GameCamera.instance.transform : null;
      if (transform == null)
        return null;
      Character allyNear = null;
      // Starting at 1 means a character is chosen only if it lies inside its own cone.
      float best = 1f;
      near.Clear();
      Character.GetCharactersInRange(caster.transform.position, Range, near);
      foreach (Character character in near)
      {
        if (character != caster && Friendly(character, caster))
        {
          // A current target scoring 1.2 becomes about 0.92, so it still qualifies, and it beats a
          // newcomer scoring 1.0.
          float score = Score(transform, character) / (character == current ? Keep : 1f);
          if (score <= best && InSight(transform.position, character.GetCenterPoint()))
          {
            allyNear = character;
            best = score;
          }
        }
      }
      near.Clear();
      return allyNear;
    }

    public static bool StillValid(Character target, Player caster)
    {
      return target != null && Friendly(target, caster) && Vector3.Distance(target.transform.position, caster.transform.position) <= 35f;
    }

    private static float Score(Transform eye, Character character)
    {
      Vector3 to = character.GetCenterPoint() - eye.position;
      float distance = Mathf.Max(to.magnitude, 0.1f);
      // The cone is the angle 1.5 m takes up at that distance, clamped to 4–30°. At 10 m that is
      // about 8.5°, so a target 4.25° off centre scores 0.5. At 1 m the raw 56° is clamped to 30°,
      // and at 30 m the 2.9° is raised to 4°.
      return Vector3.Angle(eye.forward, to) / Mathf.Clamp(Mathf.Atan(Bubble / distance) * Mathf.Rad2Deg, MinCone, MaxCone);
    }

    private static bool InSight(Vector3 from, Vector3 to)
    {
      // The layer mask is built on first use and then cached.
      if (blockMask == 0)
        blockMask = LayerMask.GetMask("Default", "static_solid", "terrain", "piece");
      // The line runs from the camera to the character's centre, ignoring triggers, so any wall,
      // terrain or building piece in between rules the target out.
      return !Physics.Linecast(from, to, blockMask, QueryTriggerInteraction.Ignore);
    }
  }
}
