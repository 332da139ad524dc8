using System;
using System.Linq;
using UnityEngine;

namespace BundlePrefabs;

// Materials borrowed from game prefabs and fitted to the bundle's models. Property names, after
// the game's standard-like shader: _Color, _MainTex, _BumpMap, _Glossiness (gloss),
// _Metallic, _MetallicGlossMap (metal parts, with _GlossMapScale their gloss) and _UseStyles
// (the per-variant style switch)
public static class GameMaterials
{
    internal const string ColorSlot = "_Color";
    private const string Gloss = "_Glossiness";
    private const string Metallic = "_Metallic";
    private const string MetalMap = "_MetallicGlossMap";
    private const string MetalGloss = "_GlossMapScale";
    private const string MetalKeyword = "_METALLICGLOSSMAP";
    private const string Styles = "_UseStyles";
    private static readonly string[] Textures = ["_MainTex", "_BumpMap"];

    // onPart: the renderer sits on the named part itself; false takes the first renderer at or
    // under it. A null part is the object itself. The game's own material, not a copy
    public static Material Borrow(GameObject source, string part, bool onPart = true)
    {
        var at = source == null ? null : part == null ? source.transform : Find(source.transform, part);
        if (at == null) return null;
        var renderer = onPart ? at.GetComponent<Renderer>() : at.GetComponentInChildren<Renderer>(true);
        return renderer != null ? renderer.sharedMaterial : null;
    }

    // A copy that no longer picks a look per item variant, so a single-variant copy shows the base look
    public static Material Unstyled(Material material)
    {
        var copy = new Material(material);
        copy.SetFloat(Styles, 0f);
        return copy;
    }

    // A copy of the game material (its shader and settings) wearing the model's textures and
    // colour; a texture the model lacks stays the game's
    public static Material Dress(Material game, Material model)
    {
        var dressed = new Material(game) { name = model.name };
        foreach (var slot in Textures)
        {
            var texture = model.HasProperty(slot) ? model.GetTexture(slot) : null;
            if (texture != null) dressed.SetTexture(slot, texture);
        }
        if (model.HasProperty(ColorSlot)) dressed.SetColor(ColorSlot, model.GetColor(ColorSlot));
        return dressed;
    }

    // The material itself, at that gloss and with no metal anywhere
    public static Material Plain(Material material, float gloss)
    {
        material.SetFloat(Gloss, gloss);
        material.SetFloat(Metallic, 0f);
        material.SetTexture(MetalMap, null);
        material.DisableKeyword(MetalKeyword);
        return material;
    }

    // The material itself, metal where the tint's metallic map says so, at that gloss; a tint
    // without a map but with a metallic value is metal all over
    public static Material Metal(Material material, Material tint, float gloss)
    {
        var map = tint.HasProperty(MetalMap) ? tint.GetTexture(MetalMap) : null;
        if (map != null)
        {
            material.SetTexture(MetalMap, map);
            material.SetFloat(MetalGloss, gloss);
            material.EnableKeyword(MetalKeyword);
        }
        else if (tint.HasProperty(Metallic) && tint.GetFloat(Metallic) > 0f)
        {
            material.SetFloat(Metallic, tint.GetFloat(Metallic));
            material.SetFloat(Gloss, gloss);
        }
        return material;
    }

    // Every slot of every renderer, inactive ones too
    public static void Apply(GameObject model, Func<Material, Material> choose)
    {
        foreach (var renderer in model.GetComponentsInChildren<Renderer>(true))
            renderer.sharedMaterials = [.. renderer.sharedMaterials.Select(choose)];
    }

    // A descendant at any depth, nearer ones first
    public static Transform Find(Transform root, string name)
    {
        foreach (Transform child in root)
            if (child.name == name) return child;
        foreach (Transform child in root)
        {
            var found = Find(child, name);
            if (found != null) return found;
        }
        return null;
    }
}
