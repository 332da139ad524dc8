/*
 * Shows the casters' effects on nearby clients. Send hands an effect name, position, optional
 * target and spell key to NearbyCast with a 60-unit range under one routed RPC, which is
 * registered when ZNet wakes. Each receiver's Play either attaches the mend effect to a found
 * target, flies a healing bolt to it, or flashes the effect at the position, tinted for the spell
 * and with its sound. Effect copies come from the effects bundle on first use and are cached per
 * name, with failures cached as null. With no graphics device nothing is loaded or shown.
 */
using BundlePrefabs;
using HarmonyLib;
using LocalEffects;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace EliteEquipment.Casters
{
    public static class CasterFx
    {
        public const string Cast = "ee_fx_cast";
        public const string Mend = "ee_fx_mend";
        public const string Chant = "ee_fx_chant";
        public const string Bolt = "ee_fx_bolt";
        public const string BoltHit = "ee_fx_bolt_hit";
        public const string HealMarker = "ee_fx_heal_target";
        public const string MendBolt = "ee_fx_mendbolt";
        public const string Charge = "ee_fx_charge";
        public const string ChargeFull = "ee_fx_charge_full";
        public const string ChargeStream = "ee_fx_charge_stream";
        public const string ChargeReady = "ee_fx_charge_ready";

        private const string Rpc = "EliteEquipment_CasterFx";
        private const float Range = 60f;

        private const float AsAuthored = 4f;

        // One prepared copy of each effect, made once and kept for the client's life.
        private static readonly Dictionary<string, GameObject> prepared = new Dictionary<string, GameObject>();

        /// <summary>
        /// A Null graphics device means nothing renders, as on a dedicated server, so effects are
        /// skipped.
        /// </summary>
        private static bool Headless => SystemInfo.graphicsDeviceType == GraphicsDeviceType.Null;

        private static GameObject Tinted(string name, Spell spell)
        {
            // No spell, or a gold spell, uses the untinted copy.
            if (spell == null || spell.Gold) return Prepared(name);

            // Each pairing of effect and spell gets its own cached copy, keyed as the effect name,
            // an underscore and the spell key.
            string tinted = name + "_" + spell.Key;
            if (prepared.TryGetValue(tinted, out GameObject hit)) return hit;

            AssetBundle bundle = Headless ? null : CasterBundles.Get(CasterBundles.Effects);
            hit = bundle != null
                ? CasterSafe.Run<GameObject>("caster effect " + tinted,
                    () => BundleEffects.Prepare(bundle, name, tinted))
                : null;

            // The tint is applied once here, so the cached copy keeps it for every later flash.
            if (hit != null) EffectTint.Shift(hit, spell.HueShift, spell.Saturation);

            prepared[tinted] = hit;
            return hit;
        }

        public static void Send(string effect, Vector3 at, ZDOID target, Spell spell, bool self = true)
            => NearbyCast.Send(at, Range, self, Rpc, effect, at, target, spell != null ? spell.Key : "");

        public static void MendOn(Character healed)
        {
            if (healed == null || Headless) return;
            LocalEffect.Attach(Prepared(Mend), healed.transform, healed.transform.position);
            LocalEffect.Sound(ZNetScene.instance?.GetPrefab(CasterSounds.For(Mend)), healed.transform.position);
        }

        public static void Here(string effect, Vector3 at)
        {
            if (Headless) return;
            LocalEffect.Flash(Prepared(effect), at, AsAuthored, 1f);
            LocalEffect.Sound(ZNetScene.instance?.GetPrefab(CasterSounds.For(effect)), at);
        }

        public static GameObject Prepared(string name)
        {
            if (prepared.TryGetValue(name, out GameObject hit)) return hit;

            AssetBundle bundle = Headless ? null : CasterBundles.Get(CasterBundles.Effects);
            hit = bundle != null
                ? CasterSafe.Run<GameObject>("caster effect " + name, () => BundlePrefabs.BundleEffects.Prepare(bundle, name))
                : null;

            prepared[name] = hit;
            return hit;
        }

        [HarmonyPatch(typeof(ZNet), "Awake")]
        private static class NetAwake
        {
            [HarmonyPostfix]
            private static void Postfix()
            {
                // Registered on each ZNet wake; with no routed-RPC instance nothing is registered.
                ZRoutedRpc.instance?.Register<string, Vector3, ZDOID, string>(Rpc, Receive);
            }
        }

        private static void Receive(long sender, string effect, Vector3 at, ZDOID target,
                                    string spell)
            => CasterSafe.Run("caster effect", () => Play(effect, at, target, Spells.Find(spell)));

        private static void Play(string effect, Vector3 at, ZDOID target, Spell spell)
        {
            if (Headless || Player.m_localPlayer == null) return;

            Character other = Find(target);

            // A Mend whose target isn't found on this client falls through and flashes at the
            // position instead.
            if (effect == Mend && other != null)
            {
                MendOn(other);
                return;
            }

            if (effect == MendBolt)
            {
                // A MendBolt with no found target shows nothing.
                if (other != null) HealFlight.Launch(at, other, MendOn);
                return;
            }

            LocalEffect.Flash(Tinted(effect, spell), at, AsAuthored, 1f);

            LocalEffect.Sound(ZNetScene.instance?.GetPrefab(CasterSounds.For(effect)), at);
        }

        private static Character Find(ZDOID id)
        {
            // A None id or a missing scene gives null, as does an object with no Character.
            GameObject go = id.IsNone() || ZNetScene.instance == null ? null : ZNetScene.instance.FindInstance(id);
            return go != null ? go.GetComponent<Character>() : null;
        }
    }
}
