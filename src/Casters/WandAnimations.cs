/*
 * Gives each player's animator an override controller in which the charge-staff clips are replaced
 * by wand clips from an asset bundle. The override is built once per game controller and cached,
 * and the upper-body layer is then driven by hand each tick. Advance moves the finished raise pose
 * into the hold, and it fades the hold out once the synced charging bool has stayed off for a
 * short grace. Two patches keep the hold from counting as an attack for the local player and drop
 * the cast trigger on players, since WandMoves reaches the casts state by cross-fade.
 */
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

namespace EliteEquipment.Casters
{
    // The hold ends into None when the wind-up says to let go.
    [HarmonyPatch(typeof(Player), "Awake")]
    public static class WandAnimations
    {
        private const string Bundle = "ee_casteranim";
        /// <summary>
        /// Fade length, in fixed seconds rather than normalized time, from the hold back to None.
        /// </summary>
        private const float LeaveHold = 0.25f;
        /// <summary>
        /// Prefix of the trigger that NoReplay drops on players; WandMoves hashes the same name as
        /// its casts state.
        /// </summary>
        private const string CastTrigger = "staff_charge_attack";
        /// <summary>
        /// The only bundle clip that gets Chain events added, matched by asset name in Swapped.
        /// </summary>
        private const string Casts = "ee_anim_wand_casts";
        private const string ChainEvent = "Chain";

        // Let go counts from here on.
        private const float LetGoGrace = 0.2f;

        private static readonly int Charging = Animator.StringToHash("staff_charging");
        private static readonly int Raise = Animator.StringToHash("staff_charge_start");
        private static readonly int Hold = Animator.StringToHash("staff_charge_loop");
        private static readonly int None = Animator.StringToHash("None");
        private static readonly int AttackTag = Animator.StringToHash("attack");

        // When the charge bool was first seen off during the hold.
        private static readonly Dictionary<Animator, float> offSince = new Dictionary<Animator, float>();

        /// <summary>
        /// Keys are the names of the game's own clips as they appear in the override list, and
        /// values are clip asset names in the bundle. A key whose clip is absent, or whose asset
        /// fails to load, keeps the game clip.
        /// </summary>
        private static readonly Dictionary<string, string> Swaps = new Dictionary<string, string>
        {
            ["Charge Staff Start Charge"] = "ee_anim_wand_raise",
            ["Charge Staff Loop"] = "ee_anim_wand_hold",
            ["Charge Staff Attack 2"] = "ee_anim_wand_casts",
        };

        // Each game controller with the wand override built from it.
        private static readonly Dictionary<RuntimeAnimatorController, AnimatorOverrideController> made
            = new Dictionary<RuntimeAnimatorController, AnimatorOverrideController>();

        [HarmonyPostfix]
        private static void Postfix(Player __instance)
        {
            CasterSafe.Run("wand animations", () => Apply(__instance));
        }

        // A held charge is no attack.
        [HarmonyPatch(typeof(Player), "InAttack")]
        private static class CastStillGoesOff
        {
            [HarmonyPostfix]
            private static void Postfix(Player __instance, ref bool __result)
            {
                // Only the local player's result is changed, and only while InHold sees the raise
                // or hold pose; a base-layer attack still counts.
                if (__result && __instance == Player.m_localPlayer && InHold(__instance.m_animator))
                {
                    __result = false;
                }
            }
        }

        [HarmonyPatch(typeof(ZSyncAnimation), "SetTrigger")]
        private static class NoReplay
        {
            [HarmonyPrefix]
            private static bool Prefix(ZSyncAnimation __instance, string name)
            {
                // Returning false skips the original, and that happens only for triggers starting
                // with the cast prefix on an object that also has a Player. A null name or any
                // other object goes through, so this trigger is dropped on a player but still
                // plays on a creature.
                return name == null || !name.StartsWith(CastTrigger)
                    || __instance.GetComponent<Player>() == null;
            }
        }

        private static bool InHold(Animator animator)
        {
            // Layer 1 is read as the upper body, so an animator with fewer layers has no hold. A
            // base-layer state tagged attack means a real attack is under way.
            if (animator == null || animator.layerCount < 2) { return false; }
            if (animator.GetCurrentAnimatorStateInfo(0).tagHash == AttackTag) { return false; }
            // During a fade the destination state is checked, so a blend into raise or hold
            // already counts as held.
            AnimatorStateInfo now = animator.IsInTransition(1)
                ? animator.GetNextAnimatorStateInfo(1)
                : animator.GetCurrentAnimatorStateInfo(1);
            return now.shortNameHash == Hold || now.shortNameHash == Raise;
        }

        private static void Apply(Player player)
        {
            Animator animator = player.m_animator;
            if (animator == null) { return; }
            // A Null graphics device means nothing is rendered, so no override is built.
            if (SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.Null) { return; }
            // Null when the controller is already a wand override or the bundle is missing; the
            // animator then keeps its controller.
            AnimatorOverrideController wand = For(animator.runtimeAnimatorController);
            if (wand != null) { animator.runtimeAnimatorController = wand; }
        }

        public static void Tick()
        {
            foreach (Player player in Player.GetAllPlayers())
            {
                Step(player);
            }
        }

        private static void Step(Player player)
        {
            Animator animator = player.m_animator;
            if (animator == null) { return; }
            // Only animators running an override this class made are driven, so other controllers
            // are left alone.
            if (!(animator.runtimeAnimatorController is AnimatorOverrideController controller)
                || !made.ContainsValue(controller)) { return; }
            // GetLayerIndex gives -1 when there is no upperbody layer, which Advance treats as
            // nothing to do.
            Advance(animator, animator.GetLayerIndex("upperbody"));
        }

        private static void Advance(Animator animator, int layer)
        {
            // Waiting out transitions keeps the snap and the let-go from cutting into a blend that
            // is already running.
            if (layer < 0 || animator.IsInTransition(layer)) { return; }
            AnimatorStateInfo now = animator.GetCurrentAnimatorStateInfo(layer);
            bool charging = animator.GetBool(Charging);
            // normalizedTime reaches 1 at the end of the raise clip's first pass; if charging is
            // still on, the pose snaps to the hold with zero fade.
            if (charging && now.shortNameHash == Raise && now.normalizedTime >= 1f)
            {
                animator.CrossFadeInFixedTime(Hold, 0f, layer);
            }
            // Any frame with charging on, or outside the hold, clears the off timer, so the grace
            // starts over next time.
            if (charging || now.shortNameHash != Hold) { offSince.Remove(animator); return; }
            if (!offSince.TryGetValue(animator, out float first)) { offSince[animator] = Time.time; return; }
            // If charging is first seen off at 10.00 s, that time is stored. At 10.15 nothing
            // happens, and at 10.20 the hold fades to None; a bool back on before then keeps the
            // hold.
            if (Time.time - first >= LetGoGrace) { LetGo(animator, layer); }
        }

        private static void LetGo(Animator animator, int layer)
        {
            offSince.Remove(animator);
            animator.CrossFadeInFixedTime(None, LeaveHold, layer);
        }

        private static AnimatorOverrideController For(RuntimeAnimatorController game)
        {
            // Wand overrides are refused, so a second Awake cannot wrap an override in another.
            if (game == null || game is AnimatorOverrideController own && made.ContainsValue(own)) { return null; }
            if (made.TryGetValue(game, out AnimatorOverrideController built)) { return built; }
            AssetBundle bundle = CasterBundles.Get(Bundle);
            built = bundle != null ? Swapped(game, bundle) : null;
            // A null result is cached too, so a missing bundle is not looked up again for this
            // controller.
            made[game] = built;
            return built;
        }

        private static AnimatorOverrideController Swapped(RuntimeAnimatorController game, AssetBundle bundle)
        {
            var target = new AnimatorOverrideController(game) { name = game.name + "_ee_wand" };
            // GetOverrides fills the list with every original clip and its current override;
            // entries left untouched are written back unchanged.
            var overrides = new List<KeyValuePair<AnimationClip, AnimationClip>>(target.overridesCount);
            target.GetOverrides(overrides);
            int swapped = 0;
            for (int i = 0; i < overrides.Count; i++)
            {
                AnimationClip clip = Swaps.TryGetValue(overrides[i].Key.name, out string asset)
                    ? bundle.LoadAsset<AnimationClip>(asset) : null;
                if (clip == null) { continue; }
                if (asset == Casts) { AddChainPoints(clip); }
                overrides[i] = new KeyValuePair<AnimationClip, AnimationClip>(overrides[i].Key, clip);
                swapped++;
            }
            target.ApplyOverrides(overrides);
            Plugin.Log.LogInfo($"EliteEquipment: wand animations, {swapped} of {Swaps.Count} clips swapped");
            return target;
        }

        private static void AddChainPoints(AnimationClip casts)
        {
            foreach (AnimationEvent chain in casts.events)
            {
                // A clip asset can be shared by several controllers, so an existing Chain event
                // means the points are already in place and adding them again would double them.
                if (chain.functionName == ChainEvent) { return; }
            }
            // Times are in seconds along the casts clip: 0.47 s and 1.44 s fall inside the first
            // two segments in WandMoves, 0–0.72 s and 0.97–1.69 s.
            foreach (float at in WandMoves.ChainPoints)
            {
                casts.AddEvent(new AnimationEvent { functionName = ChainEvent, time = at });
            }
        }
    }
}
