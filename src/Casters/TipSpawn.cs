using UnityEngine;

namespace EliteEquipment.Casters;

/// <summary>
/// Wand bolts start at the wand's tip and fly toward what the crosshair points at.
/// </summary>
[HarmonyLib.HarmonyPatch(typeof(Attack), nameof(Attack.GetProjectileSpawnPoint))]
public static class TipSpawn
{
    /// <summary>
    /// The reach of the aim ray, and the distance of the point aimed at when the ray hits nothing.
    /// </summary>
    private const float Reach = 80f;

    /// <summary>
    /// How far past the caster, along the view, the aim ray starts.
    /// </summary>
    private const float PastCaster = 0.6f;

    /// <summary>
    /// Worked out on first use, since the layer names are looked up at run time.
    /// </summary>
    private static int aimMask;

    [HarmonyLib.HarmonyPostfix]
    private static void Postfix(Attack __instance, ref Vector3 spawnPoint, ref Vector3 aimDir)
    {
        if (!CastersSettings.On || __instance.m_character is not Player player || !CasterGearWorn.IsWand(__instance.m_weapon))
        {
            return;
        }

        var tip = Tip(player);

        // Without a held model tip, the game's spawn point and aim are kept.
        if (tip == null)
        {
            return;
        }

        spawnPoint = tip.position;
        aimDir = (AimPoint(player) - spawnPoint).normalized;
    }

    /// <summary>
    /// Where the bolt is aimed: the first thing along the camera's view past the caster, or a
    /// point at full reach. Without a camera, straight ahead along the caster's look direction.
    /// </summary>
    public static Vector3 AimPoint(Player player)
    {
        var camera = GameCamera.instance != null ? GameCamera.instance.transform : null;

        if (camera == null)
        {
            return player.transform.position + player.GetLookDir() * Reach;
        }

        // Solid things and characters.
        if (aimMask == 0)
        {
            aimMask = LayerMask.GetMask(
                "Default", "static_solid", "Default_small", "piece", "terrain", "vehicle",
                "character", "character_net", "character_ghost", "hitbox", "character_noenv");
        }

        // The ray starts just past the caster, so nothing between the camera and the caster is hit.
        var ahead = Mathf.Max(0f, Vector3.Dot(player.transform.position - camera.position, camera.forward)) + PastCaster;
        var from = camera.position + camera.forward * ahead;

        return Physics.Raycast(from, camera.forward, out var hit, Reach, aimMask, QueryTriggerInteraction.Ignore)
            ? hit.point
            : from + camera.forward * Reach;
    }

    /// <summary>The tip of the held wand model, if there is one.</summary>
    public static Transform Tip(Player player)
    {
        var visuals = player != null ? player.m_visEquipment : null;
        var held = (visuals != null) ? visuals.m_rightItemInstance : null;

        return held != null ? HeldModel.Tip(held.transform) : null;
    }
}
