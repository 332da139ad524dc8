using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

namespace EliteEquipment.Casters
{
    // One move per caster, kept per player.
    public static class WandMoves
    {
        /// <summary>
        /// Segments 0 to 2 are chain casts, 3 is the charged cast and 4 enters the charge. Receive
        /// accepts only 0 to 4.
        /// </summary>
        public const int Charged = 3;
        public const int ToCharge = 4;

        private const string Rpc = "EliteEquipment_WandMove";

        // Players within this range get the move.
        private const float Range = 60f;

        // A move that starts and then never shows is taken down here.
        private const float Wait = 1f;

        private const float FadeIn = 0.05f;
        private const float FadeFromCharge = 0.08f;
        private const float ToChargeFade = 0.1f;
        private const float FadeOut = 0.15f;

        /// <summary>
        /// Applied only to the local player's animator.
        /// </summary>
        private const float CastSpeed = 0.8f;

        // Length of the casts clip in seconds.
        private const float ClipLength = 5.2f;

        private static readonly int Raise = Animator.StringToHash("staff_charge_start");
        private static readonly int Casts = Animator.StringToHash("staff_charge_attack");
        private static readonly int None = Animator.StringToHash("None");

        // Start and end of each segment in the casts clip, in seconds.
        private static readonly float[] Starts = { 0f, 0.97f, 1.94f, 3.05f };
        /// <summary>
        /// Segment i plays from Starts[i] to Ends[i]. Segment 3, for example, runs from 3.05 s to
        /// 3.57 s.
        /// </summary>
        private static readonly float[] Ends = { 0.72f, 1.69f, 2.68f, 3.57f };

        public static readonly float[] ChainPoints = { 0.47f, 1.44f };

        private sealed class Move
        {
            public Player Player;
            public int Segment;
            public float Since;
            public bool Jumped;
            public bool Seen;
        }

        private static readonly List<Move> moves = new List<Move>();

        public static void Send(Player caster, int segment)
        {
            NearbyCast.Send(caster.transform.position, Range, true, Rpc, caster.GetZDOID(), segment);
        }

        // Another player's move comes to this screen too.
        private static void Receive(long sender, ZDOID id, int segment)
        {
            GameObject found = id.IsNone() || ZNetScene.instance == null ? null : ZNetScene.instance.FindInstance(id);
            var player = found != null ? found.GetComponent<Player>() : null;
            // Out-of-range segments are dropped before they can index Starts or Ends.
            if (player == null || segment < 0 || segment > ToCharge) { return; }

            // A new move replaces the player's previous one.
            moves.RemoveAll(m => m.Player == player);
            moves.Add(new Move { Player = player, Segment = segment, Since = Time.time });
        }

        public static void Tick()
        {
            // The walk runs backwards so RemoveAt never skips an entry.
            for (int i = moves.Count - 1; i >= 0; i--)
            {
                if (!Step(moves[i])) { moves.RemoveAt(i); }
            }
        }

        private static bool Step(Move move)
        {
            Animator animator = move.Player != null ? move.Player.m_animator : null;
            int layer = animator != null ? animator.GetLayerIndex("upperbody") : -1;
            // A gone player or an animator with no upperbody layer drops the move.
            if (layer < 0) { return false; }

            if (move.Segment == ToCharge)
            {
                // A one-shot move that fades into the raise and is dropped at once.
                animator.CrossFadeInFixedTime(Raise, ToChargeFade, layer);
                return false;
            }

            return move.Jumped ? Leave(move, animator, layer) : Enter(move, animator, layer);
        }

        // Jump to the start of the segment.
        private static bool Enter(Move move, Animator animator, int layer)
        {
            bool own = move.Player == Player.m_localPlayer;
            float fade = move.Segment == Charged ? FadeFromCharge : FadeIn;
            // The offset is in seconds, so the clip jumps straight to the segment's start.
            animator.CrossFadeInFixedTime(Casts, fade, layer, Starts[move.Segment]);
            if (own) { animator.speed = CastSpeed; }
            move.Jumped = true;
            return true;
        }

        // Fade out once the segment's end is passed.
        private static bool Leave(Move move, Animator animator, int layer)
        {
            if (animator.IsInTransition(layer))
            {
                // A fade still running counts as waiting, for up to Wait seconds after the move
                // arrived.
                return Time.time - move.Since < Wait;
            }

            AnimatorStateInfo now = animator.GetCurrentAnimatorStateInfo(layer);
            if (now.shortNameHash != Casts)
            {
                // The fade takes a frame or two to show; until the state has been
                // seen, wait for it up to Wait.
                return !move.Seen && Time.time - move.Since < Wait;
            }

            move.Seen = true;
            // Normalized time times 5.2 gives seconds into the clip. At 0.5 that is 2.6 s, which
            // is past segment 0's end of 0.72, so segment 0 fades out.
            if (now.normalizedTime * ClipLength < Ends[move.Segment]) { return true; }

            animator.CrossFadeInFixedTime(None, FadeOut, layer);
            return false;
        }

        [HarmonyPatch(typeof(ZNet), "Awake")]
        private static class NetAwake
        {
            [HarmonyPostfix]
            private static void Postfix()
            {
                // Registration needs the routed RPC instance to exist, and without it no moves are
                // received.
                ZRoutedRpc.instance?.Register<ZDOID, int>(Rpc, Receive);
            }
        }
    }
}
