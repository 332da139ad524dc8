// Stand-in for the game: its scene prefabs (player, creatures, projectiles, stations, sounds) and recipes.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class GameContent
{
    public static readonly List<GameObject> Items = new();
    public static readonly List<GameObject> ScenePrefabs = new();
    public static readonly List<Recipe> Recipes = new();
    public static Transform Holder { get; private set; }
    public static Matrix4x4[] Bindposes { get; private set; }
    public static Transform[] PlayerBones { get; private set; }

    private static readonly Dictionary<string, GameObject> byName = new();
    private static readonly List<(GameObject item, string kindName, Kind kind, int tier, string[] cost)> pendingRecipes = new();
    private static GameObject iceShard, spearProjectile;

    // The player's skeleton: index 10 is the left hand and 29 the right one (the weapons skin to them).
    private static readonly string[] BoneNames =
    [
        "Hips", "Spine", "Spine1", "Spine2", "Neck", "Head", "LeftShoulder", "LeftArm", "LeftForeArm",
        "LeftForeArmTwist", "LeftHand", "LeftHandThumb", "LeftHandIndex", "LeftUpLeg", "LeftLeg", "LeftFoot",
        "LeftToeBase", "RightUpLeg", "RightLeg", "RightFoot", "RightToeBase", "HeadEnd", "Jaw", "LeftEye",
        "RightEye", "RightShoulder", "RightArm", "RightForeArm", "RightForeArmTwist", "RightHand",
    ];

    public static readonly string[] Stations =
        ["piece_workbench", "forge", "blackforge", "piece_cauldron", "piece_magetable", "piece_artisanstation"];

    public static readonly string[] Sounds =
    [
        "sfx_staffspiritcaller_cast", "sfx_Potion_health_Start", "sfx_Potion_stamina_Start",
        "sfx_stafffrostorbs_cast", "sfx_stafffrostorbs_shield_spawn",
    ];

    // Builds the content once per process; the world's lists are made fresh from it on every start.
    public static void Build()
    {
        if (Holder != null) return;
        var holder = new GameObject("GamePrefabs");
        holder.SetActive(false);
        Object.DontDestroyOnLoad(holder);
        Holder = holder.transform;

        BuildPlayer();
        BuildUiPrefabs();
        BuildItems();
        foreach (var station in Stations) Register(Piece(station));
        BuildRecipes();
        Register(Creature("Eikthyr", 120, 2.5f, "DeerHide", "LeatherScraps"));
        Register(Creature("Wolf", 60, 0.8f, "WolfPelt", "WolfFang"));
        foreach (var sound in Sounds) Register(Effect(sound, 1.5f));
    }

    public static GameObject Get(string name) => byName.TryGetValue(name, out var go) ? go : null;

    private static void Register(GameObject go)
    {
        byName[go.name] = go;
        ScenePrefabs.Add(go);
    }

    // A prefab: active itself, kept under the inactive holder so it never wakes or shows.
    private static GameObject Prefab(string name, int layer = 0)
    {
        var go = new GameObject(name);
        go.transform.SetParent(Holder, false);
        go.layer = layer;
        return go;
    }

    private static GameObject Child(Transform parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.layer = parent.gameObject.layer;
        return go;
    }

    private static void Mesh(GameObject go, string name)
    {
        go.AddComponent<MeshFilter>().sharedMesh = Cube(name);
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material(name + "_mat");
    }

    // A blank unit cube.
    public static Mesh Cube(string name)
    {
        var v = new List<Vector3>();
        for (int i = 0; i < 8; i++) v.Add(new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f));
        var mesh = new Mesh { name = name };
        mesh.SetVertices(v);
        mesh.SetNormals(v.Select(p => p.normalized).ToList());
        mesh.SetUVs(0, v.Select(p => new Vector2(p.x + 0.5f, p.y + 0.5f)).ToList());
        mesh.SetTriangles([0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5], 0);
        mesh.RecalculateBounds();
        return mesh;
    }

    private static GameObject Piece(string name)
    {
        var go = Prefab(name, LayerMask.NameToLayer("piece"));
        go.AddComponent<ZNetView>();
        Mesh(Child(go.transform, "model"), name);
        go.AddComponent<BoxCollider>().size = new Vector3(2, 1, 1);
        return go;
    }

    // Recipes: each craftable item at its station, the level by tier, the cost from its tier's items.
    private static void BuildRecipes()
    {
        foreach (var (item, kindName, kind, tier, cost) in pendingRecipes)
        {
            string station; int level;
            if (kindName is "Dish" or "Food") (station, level) = ("piece_cauldron", 1 + tier / 2);
            else if (kindName == "Staff" || item.name.Contains("Mage")) (station, level) = ("piece_magetable", 1 + tier - 5);
            else if (tier == 7) (station, level) = ("piece_artisanstation", 1);
            else if (tier == 0 || (kind.Armour > 0 && tier == 1)) (station, level) = ("piece_workbench", 1 + tier);
            else if (tier <= 4) (station, level) = ("forge", tier);
            else (station, level) = ("blackforge", tier - 4);

            var r = ScriptableObject.CreateInstance<Recipe>();
            r.name = "Recipe_" + item.name;
            r.m_item = item.GetComponent<ItemDrop>();
            r.m_amount = kindName == "Food" ? 2 : 1;
            r.m_enabled = true;
            r.m_craftingStation = byName[station];
            r.m_repairStation = byName[station];
            r.m_minStationLevel = level;
            r.m_listSortWeight = kind.Sort + tier * 10 + Recipes.Count % 10;
            var needs = new List<Piece.Requirement>();
            var mats = cost ?? (kind.Armour > 0 ? ArmourMaterials : WeaponMaterials)[tier];
            for (int i = 0; i < mats.Length && i < 3; i++)
                needs.Add(Need(mats[i], cost != null ? 2 : (3 - i) * (2 + tier), cost != null ? 0 : 3 - i));
            var metals = WeaponMaterials[tier];
            if (cost == null && kind.Armour == 0 && metals.Length > 3)
            {
                var upgrade = Need(metals[3], 0, 2);
                upgrade.m_upgraderResource = true;
                needs.Add(upgrade);
            }
            r.m_resources = needs.ToArray();
            Recipes.Add(r);
        }
        pendingRecipes.Clear();
    }

    private static Piece.Requirement Need(string item, int amount, int perLevel) => new()
        { m_resItem = byName[item].GetComponent<ItemDrop>(), m_amount = amount, m_amountPerLevel = perLevel, m_recover = true };

    // The frost staff's shard: a projectile with a visual, timed to go.
    private static GameObject IceShard()
    {
        if (iceShard != null) return iceShard;
        iceShard = Projectile("staff_iceshard_projectile", 0.2f, 0);
        Register(iceShard);
        return iceShard;
    }

    // The wolf-fang spear's thrown self (src never names it).
    private static GameObject SpearProjectile(string spear)
    {
        if (spearProjectile != null) return spearProjectile;
        spearProjectile = Projectile(spear + "_projectile", 0.1f, 5);
        Register(spearProjectile);
        return spearProjectile;
    }

    private static GameObject Projectile(string name, float radius, float gravity)
    {
        var go = Prefab(name, LayerMask.NameToLayer("Default"));
        var view = go.AddComponent<ZNetView>();
        var p = go.AddComponent<Projectile>();
        p.m_nview = view;
        p.m_rayRadius = radius;
        p.m_gravity = gravity;
        p.m_ttl = 4;
        p.m_hitEffects = new EffectList();
        p.m_hitWaterEffects = new EffectList();
        // A fail-safe well past the projectile's own time to live.
        go.AddComponent<TimedDestruction>().m_timeout = 10;
        Mesh(Child(go.transform, "visual"), name);
        return go;
    }

    private static GameObject Effect(string name, float seconds)
    {
        var go = Prefab(name);
        go.AddComponent<TimedDestruction>().m_timeout = seconds;
        Child(go.transform, "particles").AddComponent<ParticleSystem>();
        return go;
    }

    // A creature: body, collider on the character layer, drops.
    private static GameObject Creature(string name, float health, float size, params string[] drops)
    {
        var go = Prefab(name, LayerMask.NameToLayer("character"));
        var view = go.AddComponent<ZNetView>();
        go.AddComponent<Rigidbody>();
        var capsule = go.AddComponent<CapsuleCollider>();
        capsule.radius = 0.4f * size;
        capsule.height = 1.8f * size;
        capsule.center = new Vector3(0, 0.9f * size, 0);
        var visual = Child(go.transform, "Visual");
        visual.AddComponent<Animator>();
        Mesh(Child(visual.transform, "body"), name.ToLowerInvariant());
        go.AddComponent<ZSyncAnimation>();
        var character = go.AddComponent<Character>();
        character.m_nview = view;
        character.m_name = "$enemy_" + name.ToLowerInvariant();
        character.m_health = character.m_maxHealth = health;
        var drop = go.AddComponent<CharacterDrop>();
        drop.m_drops ??= new List<CharacterDrop.Drop>();
        foreach (var d in drops)
            drop.m_drops.Add(new CharacterDrop.Drop { m_prefab = byName[d], m_amountMin = 1, m_amountMax = 3, m_chance = 1 });
        return go;
    }
}
