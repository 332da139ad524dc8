// Stand-in for the Unity engine: the animator as a plain state machine, controllers, override controllers, clips.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public int shortNameHash { get; internal set; }
        public int fullPathHash { get; internal set; }
        public int tagHash { get; internal set; }
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public float speed { get; internal set; }
        public bool loop { get; internal set; }
    }

    public class Animator : Behaviour
    {
        internal sealed class State { public string name; public int hash, fullHash, tagHash; public float length; }
        internal sealed class Layer
        {
            public string name; public float weight = 1f;
            public List<State> states = new();
            public State current, next;
            public float time, nextTime, fade, fadeElapsed;
        }
        private List<Layer> layers = new();
        private Dictionary<int, float> floats = new();
        // Bools and triggers share one table; a trigger stays set until reset (no transitions consume it).
        private Dictionary<int, bool> bools = new();

        // FNV-1a over UTF-8: stable across runs and processes.
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? "")) { h ^= b; h *= 16777619; }
            return unchecked((int)h);
        }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public int layerCount => layers.Count;

        public int AddLayer(string name)
        {
            layers.Add(new Layer { name = name, weight = layers.Count == 0 ? 1f : 0f });
            return layers.Count - 1;
        }
        // The first state of a layer is its default state.
        public int AddState(int layer, string name, string tag = "", float length = 1f)
        {
            Layer l = layers[layer];
            var s = new State { name = name, hash = StringToHash(name), fullHash = StringToHash(l.name + "." + name), tagHash = StringToHash(tag ?? ""), length = length > 0 ? length : 1f };
            l.states.Add(s);
            l.current ??= s;
            return s.hash;
        }
        public int GetLayerIndex(string layerName) => layers.FindIndex(l => l.name == layerName);
        private static State Find(Layer l, int hash) => l.states.Find(s => s.hash == hash || s.fullHash == hash);
        private Layer LayerOf(int layer, int hash, out State state)
        {
            state = null;
            if (layer >= 0) { if (layer >= layers.Count) return null; state = Find(layers[layer], hash); return state != null ? layers[layer] : null; }
            foreach (Layer l in layers) if ((state = Find(l, hash)) != null) return l;
            return null;
        }

        // A fade with a duration leaves the layer in transition until the duration has passed.
        public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f)
        {
            // When the state is not found, this stub returns silently; Unity logs a warning that
            // the state could not be found.
            Layer l = LayerOf(layer, stateHashName, out State s);
            if (l == null) return;
            if (fixedTransitionDuration <= 0f || l.current == null) { l.current = s; l.time = fixedTimeOffset; l.next = null; return; }
            l.next = s; l.nextTime = fixedTimeOffset; l.fade = fixedTransitionDuration; l.fadeElapsed = 0f;
        }

        public void Update(float deltaTime)
        {
            float dt = deltaTime * speed;
            foreach (Layer l in layers)
            {
                l.time += dt;
                if (l.next == null) continue;
                l.nextTime += dt; l.fadeElapsed += dt;
                if (l.fadeElapsed >= l.fade) { l.current = l.next; l.time = l.nextTime; l.next = null; }
            }
        }

        /// <summary>
        /// The loop flag is always true here, whatever the clip; Unity reports whether the state's
        /// motion actually loops.
        /// </summary>
        private static AnimatorStateInfo Info(State s, float time, float speed) => s == null ? default : new AnimatorStateInfo
        {
            shortNameHash = s.hash, fullPathHash = s.fullHash, tagHash = s.tagHash, length = s.length, normalizedTime = time / s.length, speed = speed, loop = true
        };
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            layerIndex >= 0 && layerIndex < layers.Count ? Info(layers[layerIndex].current, layers[layerIndex].time, speed) : default;
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) =>
            layerIndex >= 0 && layerIndex < layers.Count ? Info(layers[layerIndex].next, layers[layerIndex].nextTime, speed) : default;
        public bool IsInTransition(int layerIndex) => layerIndex >= 0 && layerIndex < layers.Count && layers[layerIndex].next != null;

        public void SetBool(int id, bool value) => bools[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => bools.TryGetValue(id, out bool v) && v;
        public void SetTrigger(string name) => bools[StringToHash(name)] = true;
        public void ResetTrigger(string name) => bools[StringToHash(name)] = false;
        public void SetFloat(int id, float value) => floats[id] = value;
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => floats.TryGetValue(id, out float v) ? v : 0f;
    }

    public class RuntimeAnimatorController : Object
    {
        private List<AnimationClip> clips = new();
        /// <summary>
        /// Unity's animationClips property is read-only and lists the controller's clips; this stub
        /// lets callers set the list.
        /// </summary>
        public virtual AnimationClip[] animationClips { get => clips.ToArray(); set => clips = (value ?? Array.Empty<AnimationClip>()).ToList(); }
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        private RuntimeAnimatorController source;
        private Dictionary<AnimationClip, AnimationClip> overrides = new();
        public AnimatorOverrideController() { }
        public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; }
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => source;
            set { source = value; overrides.Clear(); }
        }
        private AnimationClip[] Originals => source?.animationClips ?? Array.Empty<AnimationClip>();
        public int overridesCount => Originals.Length;
        public override AnimationClip[] animationClips
        {
            get => Originals.Select(c => overrides.TryGetValue(c, out var o) && o != null ? o : c).ToArray();
            set { }
        }
        public AnimationClip this[AnimationClip original]
        {
            get => overrides.TryGetValue(original, out var o) ? o : null;
            set { if (value == null) overrides.Remove(original); else overrides[original] = value; }
        }
        public AnimationClip this[string name]
        {
            get { var c = Originals.FirstOrDefault(o => o.name == name); return c == null ? null : this[c]; }
            set { var c = Originals.FirstOrDefault(o => o.name == name); if (c != null) this[c] = value; }
        }
        public void GetOverrides(List<KeyValuePair<AnimationClip, AnimationClip>> overrides)
        {
            overrides.Clear();
            foreach (AnimationClip c in Originals) overrides.Add(new KeyValuePair<AnimationClip, AnimationClip>(c, this[c]));
        }
        public void ApplyOverrides(IList<KeyValuePair<AnimationClip, AnimationClip>> overrides)
        {
            foreach (var pair in overrides) if (pair.Key != null && Originals.Contains(pair.Key)) this[pair.Key] = pair.Value;
        }
    }

    public sealed class AnimationClip : Object
    {
        private List<AnimationEvent> eventList = new();
        public AnimationClip() { }
        public AnimationClip(string name, float length = 1f) { objName = name; this.length = length; }
        /// <summary>
        /// In Unity, a clip's length is read-only and comes from its curves; this stub lets it be
        /// set freely.
        /// </summary>
        public float length { get; set; } = 1f;
        public AnimationEvent[] events { get => eventList.ToArray(); set => eventList = (value ?? Array.Empty<AnimationEvent>()).ToList(); }
        public void AddEvent(AnimationEvent e) { eventList.Add(e); eventList.Sort((a, b) => a.time.CompareTo(b.time)); }
    }

    public sealed class AnimationEvent
    {
        public string functionName { get; set; } = "";
        public float time { get; set; }
    }
}
