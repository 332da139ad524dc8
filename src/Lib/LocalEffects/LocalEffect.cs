using UnityEngine;
using Object = UnityEngine.Object;

namespace LocalEffects;

// Effects drawn for this client alone: any network view is taken off before the instance
// wakes, so nothing is sent, synced or saved
public static class LocalEffect
{
    // A sound prefab is dropped after this, in case it brings no timer of its own
    private const float SoundSeconds = 10f;

    // An instance under the parent at the position (world space), or null for a null prefab.
    // play: every particle system is started at once (false leaves them for the caller to
    // start); strength: each particle system's start alpha is multiplied by it, 1 as authored
    public static GameObject Attach(GameObject prefab, Transform parent, Vector3 at, bool play = true,
        float strength = 1f) => Make(prefab, parent, at, play, 1f, strength);

    // As Attach, with the prefab's own scale multiplied by scale
    public static GameObject AttachScaled(GameObject prefab, Transform parent, Vector3 at, bool play,
        float scale, float strength) => Make(prefab, parent, at, play, scale, strength);

    // Played in the world at the position and gone after the seconds; strength as in Attach
    public static void Flash(GameObject prefab, Vector3 at, float seconds, float strength) =>
        Expire(Make(prefab, null, at, true, 1f, strength), seconds);

    public static void Sound(GameObject prefab, Vector3 at) =>
        Expire(Make(prefab, null, at, true, 1f, 1f), SoundSeconds);

    private static GameObject Make(GameObject prefab, Transform parent, Vector3 at, bool play, float scale,
        float strength)
    {
        if (prefab == null) return null;

        // Made under the inactive bench, so nothing on it wakes before its network views are gone
        var effect = Object.Instantiate(prefab, BundlePrefabs.PrefabBench.Holder, false);
        effect.name = prefab.name;
        foreach (var view in effect.GetComponentsInChildren<ZNetView>(true)) Object.DestroyImmediate(view);

        effect.transform.SetParent(parent, false);
        effect.transform.position = at;
        effect.transform.localScale = prefab.transform.localScale * scale;
        if (strength != 1f)
            foreach (var particles in effect.GetComponentsInChildren<ParticleSystem>(true))
            {
                var main = particles.main;
                var start = main.startColor;
                var colour = start.color;
                colour.a *= strength;
                start.color = colour;
                main.startColor = start;
            }

        // Prepared effects are kept switched off, so the instance is switched on here
        effect.SetActive(true);
        if (play)
            foreach (var particles in effect.GetComponentsInChildren<ParticleSystem>(true)) particles.Play();
        return effect;
    }

    private static void Expire(GameObject effect, float seconds)
    {
        if (effect != null) effect.AddComponent<Expiry>().At = Time.time + seconds;
    }

    // Destroys its object once the time comes
    private sealed class Expiry : MonoBehaviour
    {
        public float At;

        private void Update()
        {
            if (Time.time >= At) Destroy(gameObject);
        }
    }
}
