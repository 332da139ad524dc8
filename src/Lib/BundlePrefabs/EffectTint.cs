using System.Linq;
using UnityEngine;

namespace BundlePrefabs;

public static class EffectTint
{
    // Turns every colour of the effect round the hue wheel by hueShift (a fraction of a turn)
    // and scales its saturation, keeping brightness and alpha
    public static void Shift(GameObject effect, float hueShift, float saturation)
    {
        foreach (var particles in effect.GetComponentsInChildren<ParticleSystem>(true))
        {
            var main = particles.main;
            var start = main.startColor;
            start.color = Turn(start.color, hueShift, saturation);
            main.startColor = start;
        }

        // The materials are the bundle's, shared with the untinted effect, so the tint goes on copies
        foreach (var renderer in effect.GetComponentsInChildren<Renderer>(true))
        {
            renderer.sharedMaterials = [.. renderer.sharedMaterials.Select(m =>
            {
                if (m == null || !m.HasProperty(GameMaterials.ColorSlot)) return m;
                var tinted = new Material(m);
                tinted.SetColor(GameMaterials.ColorSlot, Turn(m.GetColor(GameMaterials.ColorSlot), hueShift, saturation));
                return tinted;
            })];
        }
    }

    private static Color Turn(Color colour, float hueShift, float saturation)
    {
        Color.RGBToHSV(colour, out var h, out var s, out var v);
        var turned = Color.HSVToRGB(Mathf.Repeat(h + hueShift, 1f), Mathf.Clamp01(s * saturation), v);
        turned.a = colour.a;
        return turned;
    }
}
