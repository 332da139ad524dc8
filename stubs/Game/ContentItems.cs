// Stand-in for the game: its item prefabs (weapons, shields, armour, foods, materials), made plainly from tables.
using System;
using System.Collections.Generic;
using UnityEngine;
using ItemType = ItemDrop.ItemData.ItemType;

public static partial class GameContent
{
    // Rows: name|kind|tier[|model part][|cost items]. Names are the ones the plug-in copies, borrows from,
    // crafts beside, costs or lists icons of. Tier 0 meadows ... 6 ashlands, 7 gold.
    private static readonly string[] ItemRows =
    [
        "SwordWood|Sword|0", "SwordBronze|Sword|1|Viking_Sword (1)", "SwordIron|Sword|2|Viking_Sword (1)",
        "SwordSilver|Sword|3|Viking_Sword (1)", "SwordBlackmetal|Sword|4|default", "SwordMistwalker|Sword|5",
        "SwordNiedhogg|Sword|5", "SwordDyrnwyn|Sword|6", "SwordGold|Sword|7",
        "Bow|Bow|0", "BowFineWood|Bow|1", "BowHuntsman|Bow|2", "BowDraugrFang|Bow|3", "BowSpineSnap|Bow|5",
        "BowAshlands|Bow|6", "BowAshlandsRoot|Bow|6", "BowAshlandsStorm|Bow|6", "BowGold|Bow|7",
        "Club|Mace|0", "MaceBronze|Mace|1", "MaceIron|Mace|2", "MaceSilver|Mace|3", "MaceNeedle|Mace|4",
        "MaceEldner|Mace|6", "MaceGold|Mace|7",
        "KnifeFlint|Knife|0|knife", "KnifeCopper|Knife|1", "KnifeButcher|Knife|1", "KnifeChitin|Knife|1",
        "KnifeSilver|Knife|3|default", "KnifeBlackMetal|Knife|4", "KnifeSkollAndHati|Knife|6", "KnifeGold|Knife|7",
        "THSwordKrom|Greatsword|5", "THSwordSlayer|Greatsword|6|default", "THSwordGold|Greatsword|7",
        "SpearFlint|Spear|0", "SpearBronze|Spear|1", "SpearElderbark|Spear|2", "SpearWolfFang|Spear|3",
        "SpearCarapace|Spear|5|carapacespear", "SpearSplitner|Spear|6|default", "SpearGold|Spear|7",
        "AtgeirBronze|Atgeir|1", "AtgeirIron|Atgeir|2", "AtgeirBlackmetal|Atgeir|4|default",
        "AtgeirHimminAfl|Atgeir|5", "AtgeirGold|Atgeir|7",
        "AxeStone|Axe|0", "AxeFlint|Axe|0", "AxeEarly|Axe|0", "AxeBronze|Axe|1|Viking_Axe", "AxeIron|Axe|2|Viking_Axe",
        "AxeBlackMetal|Axe|4|Model", "AxeJotunBane|Axe|5", "AxeGold|Axe|7|Model",
        "Battleaxe|Battleaxe|2", "BattleaxeCrystal|Battleaxe|3", "BattleaxeBlackmetal|Battleaxe|4",
        "BattleaxeSkullSplittur|Battleaxe|6", "BattleaxeGold|Battleaxe|7",
        "AxeBerzerkr|Dual|6|default",
        "FistBjornClaw|Fist|3", "FistFenrirClaw|Fist|3", "FistBjornUndeadClaw|Fist|6", "FistGold|Fist|7",
        "StaffFireball|Staff|5",
        "ShieldWood|Shield|0", "ShieldBronzeBuckler|Buckler|1", "ShieldIronBuckler|Buckler|2",
        "ShieldCarapaceBuckler|Buckler|5", "ShieldGoldBuckler|Buckler|7", "ShieldBanded|Shield|2",
        "ShieldRoots|Shield|2", "ShieldSerpentscale|Shield|3", "ShieldSilver|Shield|3|model",
        "ShieldBlackmetal|Shield|4", "ShieldCarapace|Shield|5", "ShieldFlametal|Shield|6|default", "ShieldGold|Shield|7",
        "ShieldWoodTower|Tower|0", "ShieldBoneTower|Tower|1", "ShieldIronTower|Tower|2",
        "ShieldBlackmetalTower|Tower|4", "ShieldFlametalTower|Tower|6", "ShieldGoldTower|Tower|7",
        "HelmetLeather|Helmet|0", "ArmorLeatherChest|Chest|0", "ArmorLeatherLegs|Legs|0",
        "HelmetTrollLeather|Helmet|1", "ArmorTrollLeatherChest|Chest|1", "ArmorTrollLeatherLegs|Legs|1",
        "HelmetRoot|Helmet|2", "ArmorRootChest|Chest|2", "ArmorRootLegs|Legs|2",
        "HelmetDrake|Helmet|3", "ArmorWolfChest|Chest|3", "ArmorWolfLegs|Legs|3",
        "HelmetPadded|Helmet|4", "ArmorPaddedCuirass|Chest|4", "ArmorPaddedGreaves|Legs|4",
        "HelmetMage|Helmet|5", "ArmorMageChest|Chest|5", "ArmorMageLegs|Legs|5",
        "HelmetMage_Ashlands|Helmet|6", "ArmorMageChest_Ashlands|Chest|6", "ArmorMageLegs_Ashlands|Legs|6",
        "CarrotSoup|Dish|1||Carrot,Mushroom", "DeerStew|Dish|1||Blueberries,Carrot",
        "TurnipStew|Dish|2||Turnip,Mushroom", "OnionSoup|Dish|3||Onion,Mushroom",
        "QueensJam|Food|1||Raspberry,Blueberries", "BoarJerky|Food|0||Honey",
        "BloodPudding|Food|4||Thistle,Bloodbag,BarleyFlour",
        "Raspberry|Raw|0", "Blueberries|Raw|1", "Cloudberry|Raw|4", "Honey|Raw|0", "Mushroom|Raw|0",
        "MushroomYellow|Raw|1", "MushroomJotunPuffs|Raw|5",
        "Wood|Material|0", "Flint|Material|0", "LeatherScraps|Material|0", "Resin|Material|0",
        "DeerHide|Material|0", "Feathers|Material|0", "Dandelion|Material|0", "Bronze|Material|1",
        "FineWood|Material|1", "GreydwarfEye|Material|1", "TrollHide|Material|1", "Thistle|Material|1",
        "Carrot|Material|1", "Iron|Material|2", "Root|Material|2", "ElderBark|Material|2",
        "Bloodbag|Material|2", "Turnip|Material|2", "Chain|Material|2", "Silver|Material|3",
        "WolfPelt|Material|3", "WolfFang|Material|3", "FreezeGland|Material|3", "WolfMeat|Material|3",
        "Onion|Material|3", "BlackMetal|Material|4", "LinenThread|Material|4", "LoxPelt|Material|4",
        "LoxMeat|Material|4", "BarleyFlour|Material|4", "Carapace|Material|5", "YggdrasilWood|Material|5",
        "Mandible|Material|5", "ScaleHide|Material|5", "Eitr|Material|5", "FlametalNew|Material|6",
        "Blackwood|Material|6", "AskHide|Material|6", "MorgenSinew|Material|6", "CelestialFeather|Material|6",
        "Gold|Material|7", "Frostwood|Material|7", "MoldAxe|Material|7",
    ];

    // Each tier's cost items: the weapons' and shields' (main, second, third, upgrader) and the armour's.
    private static readonly string[][] WeaponMaterials =
    [
        ["Wood", "Flint", "LeatherScraps"], ["Bronze", "Wood", "LeatherScraps"], ["Iron", "Wood", "LeatherScraps"],
        ["Silver", "Wood", "WolfFang"], ["BlackMetal", "FineWood", "LinenThread"],
        ["Carapace", "YggdrasilWood", "Mandible", "Eitr"], ["FlametalNew", "Blackwood", "AskHide", "MorgenSinew"],
        ["Gold", "Frostwood", "MoldAxe", "Frostwood"],
    ];
    private static readonly string[][] ArmourMaterials =
    [
        ["DeerHide", "LeatherScraps"], ["TrollHide", "LeatherScraps"], ["Root", "ElderBark", "Iron"],
        ["WolfPelt", "Silver", "WolfFang"], ["LinenThread", "BlackMetal", "LoxPelt"],
        ["LinenThread", "Eitr", "Carapace"], ["AskHide", "FlametalNew", "CelestialFeather"], ["Gold"],
    ];

    // What every item of a kind shares. Damage, block and armour grow with the tier.
    private sealed record Kind(ItemType Type, string Anim, float Slash = 0, float Pierce = 0, float Blunt = 0,
        float Chop = 0, float Block = 0, float Armour = 0, float Weight = 1, bool Skin = false, int Sort = 0,
        Skills.SkillType Skill = Skills.SkillType.None);

    /// <summary>
    /// These base numbers are scaled in MakeItem by 1 + 0.6 × tier, so stats here come from a
    /// formula, not from the game, which sets each item's numbers one by one: SwordIron gets 20 ×
    /// 2.2 = 44 slash, and durability, food and weight follow the same kind of tier formulas.
    /// </summary>
    private static readonly Dictionary<string, Kind> Kinds = new()
    {
        ["Sword"] = new(ItemType.OneHandedWeapon, "swing_longsword", Slash: 20, Weight: 1.5f, Sort: 100, Skill: Skills.SkillType.Swords),
        ["Bow"] = new(ItemType.Bow, "bow_fire", Pierce: 15, Weight: 1, Sort: 200, Skill: Skills.SkillType.Bows),
        ["Mace"] = new(ItemType.OneHandedWeapon, "mace_secondary", Blunt: 18, Weight: 2, Sort: 300, Skill: Skills.SkillType.Clubs),
        ["Knife"] = new(ItemType.OneHandedWeapon, "knife_stab", Slash: 8, Pierce: 8, Weight: 0.3f, Sort: 400, Skill: Skills.SkillType.Knives),
        ["Greatsword"] = new(ItemType.TwoHandedWeapon, "greatsword", Slash: 32, Weight: 4, Sort: 500, Skill: Skills.SkillType.Swords),
        ["Spear"] = new(ItemType.OneHandedWeapon, "spear_poke", Pierce: 20, Weight: 1.5f, Sort: 600, Skill: Skills.SkillType.Spears),
        ["Atgeir"] = new(ItemType.TwoHandedWeapon, "atgeir", Pierce: 24, Weight: 3, Sort: 700, Skill: Skills.SkillType.Polearms),
        ["Axe"] = new(ItemType.OneHandedWeapon, "swing_axe", Slash: 15, Chop: 15, Weight: 2, Sort: 800, Skill: Skills.SkillType.Axes),
        ["Battleaxe"] = new(ItemType.TwoHandedWeapon, "battleaxe", Slash: 26, Chop: 26, Weight: 4, Sort: 900, Skill: Skills.SkillType.Axes),
        ["Dual"] = new(ItemType.TwoHandedWeapon, "dual_axes", Slash: 20, Chop: 15, Weight: 3, Skin: true, Sort: 950, Skill: Skills.SkillType.Axes),
        ["Fist"] = new(ItemType.TwoHandedWeapon, "fist", Slash: 10, Blunt: 8, Weight: 1, Skin: true, Sort: 1000, Skill: Skills.SkillType.Unarmed),
        ["Staff"] = new(ItemType.TwoHandedWeapon, "staff_fireball", Blunt: 10, Weight: 2, Sort: 1100, Skill: Skills.SkillType.ElementalMagic),
        ["Shield"] = new(ItemType.Shield, "", Block: 12, Weight: 4, Sort: 1200, Skill: Skills.SkillType.Blocking),
        ["Buckler"] = new(ItemType.Shield, "", Block: 8, Weight: 3, Sort: 1200, Skill: Skills.SkillType.Blocking),
        ["Tower"] = new(ItemType.Shield, "", Block: 18, Weight: 8, Sort: 1200, Skill: Skills.SkillType.Blocking),
        ["Helmet"] = new(ItemType.Helmet, "", Armour: 2, Weight: 1, Skin: true, Sort: 1300),
        ["Chest"] = new(ItemType.Chest, "", Armour: 3, Weight: 5, Skin: true, Sort: 1400),
        ["Legs"] = new(ItemType.Legs, "", Armour: 3, Weight: 5, Skin: true, Sort: 1500),
        ["Dish"] = new(ItemType.Consumable, "", Weight: 1, Sort: 1600),
        ["Food"] = new(ItemType.Consumable, "", Weight: 0.5f, Sort: 1600),
        ["Raw"] = new(ItemType.Consumable, "", Weight: 0.1f),
        ["Material"] = new(ItemType.Material, "", Weight: 1),
    };

    private static void BuildItems()
    {
        foreach (var row in ItemRows)
        {
            var f = row.Split('|');
            var kind = Kinds[f[1]];
            int tier = int.Parse(f[2]);
            var item = MakeItem(f[0], f[1], kind, tier, f.Length > 3 && f[3] != "" ? f[3] : null);
            Items.Add(item);
            Register(item);
            if (f[1] is not ("Raw" or "Material"))
                pendingRecipes.Add((item, f[1], kind, tier, f.Length > 4 ? f[4].Split(',') : null));
        }
    }

    private static GameObject MakeItem(string name, string kindName, Kind kind, int tier, string part)
    {
        var go = Prefab(name, LayerMask.NameToLayer("item"));
        go.AddComponent<ZNetView>();
        var drop = go.AddComponent<ItemDrop>();
        go.AddComponent<Rigidbody>();
        var box = go.AddComponent<BoxCollider>();
        box.size = new Vector3(0.3f, 0.3f, 0.8f);

        drop.m_itemData ??= new ItemDrop.ItemData();
        var data = drop.m_itemData;
        data.m_quality = 1;
        data.m_customData ??= new Dictionary<string, string>();
        var s = data.m_shared ??= new ItemDrop.ItemData.SharedData();
        s.m_name = "$item_" + name.ToLowerInvariant();
        s.m_description = s.m_name + "_description";
        s.m_icons = [Sprite.Create(name.ToLowerInvariant() + "_icon")];
        s.m_itemType = kind.Type;
        s.m_skillType = kind.Skill;
        s.m_weight = kind.Weight;
        // Here a material cannot be teleported only from tier 4 up, so Bronze, Iron and Silver can
        // travel while LinenThread and LoxPelt cannot. In the game it is the metals and ores that
        // stay behind, whatever their tier.
        s.m_teleportable = kindName != "Material" || tier < 4;
        bool stacks = kind.Type is ItemType.Material or ItemType.Consumable;
        // Every material stacks to 50 and every food to 10 here, while the game sets a stack size
        // per item, with smaller stacks for metal bars.
        s.m_maxStackSize = kindName == "Material" ? 50 : stacks ? 10 : 1;
        s.m_useDurability = !stacks;
        s.m_maxDurability = stacks ? 0 : kind.Armour > 0 ? 400 + 200 * tier : 100 + 50 * tier;
        s.m_durabilityPerLevel = stacks ? 0 : 50;
        s.m_useDurabilityDrain = 1;
        s.m_damageModifiers = [];
        float grow = 1 + 0.6f * tier;
        s.m_damages = new HitData.DamageTypes
            { m_slash = kind.Slash * grow, m_pierce = kind.Pierce * grow, m_blunt = kind.Blunt * grow, m_chop = kind.Chop * grow };
        s.m_damagesPerLevel = new HitData.DamageTypes
            { m_slash = kind.Slash / 5, m_pierce = kind.Pierce / 5, m_blunt = kind.Blunt / 5, m_chop = kind.Chop / 5 };
        s.m_attackForce = kind.Anim != "" ? 20 + 10 * tier : 0;
        s.m_blockPower = kind.Block > 0 ? kind.Block * grow : kind.Anim != "" ? 5 + 5 * tier : 0;
        s.m_blockPowerPerLevel = kind.Block > 0 ? 5 : 0;
        s.m_deflectionForce = kind.Block > 0 ? 20 + 10 * tier : 0;
        s.m_deflectionForcePerLevel = kind.Block > 0 ? 5 : 0;
        s.m_timedBlockBonus = kindName == "Buckler" ? 2.5f : kindName == "Tower" ? 1 : 1.5f;
        s.m_movementModifier = kindName == "Tower" ? -0.1f : kind.Block > 0 || kind.Type == ItemType.Chest ? -0.05f : 0;
        s.m_armor = kind.Armour * grow;
        s.m_armorPerLevel = kind.Armour > 0 ? 2 : 0;
        if (kind.Type is ItemType.Chest or ItemType.Legs)
        {
            string slot = kind.Type == ItemType.Chest ? "_Chest" : "_Legs";
            s.m_armorMaterial = new Material(name + "_armor");
            s.m_armorMaterial.SetTexture(slot + "Tex", new Texture2D(name.ToLowerInvariant() + slot.ToLowerInvariant()));
            s.m_armorMaterial.SetTexture(slot + "BumpMap", new Texture2D(name.ToLowerInvariant() + slot.ToLowerInvariant() + "_bump"));
        }
        if (kindName is "Dish" or "Food" or "Raw")
        {
            float share = kindName == "Raw" ? 0.4f : 1;
            s.m_food = (10 + 8 * tier) * share;
            s.m_foodStamina = (10 + 6 * tier) * share;
            s.m_foodEitr = tier >= 5 ? (10 + 5 * tier) * share : 0;
            s.m_foodBurnTime = kindName == "Raw" ? 600 + 100 * tier : 1200 + 300 * tier;
            s.m_foodRegen = 1 + tier;
        }
        if (name.Contains("Mage")) s.m_eitrRegenModifier = 0.1f + 0.05f * (tier - 5);
        Attacks(s, name, kindName, kind, tier);
        Parts(go, name, kindName, kind, tier, part);
        return go;
    }

    private static Attack NewAttack(string anim, Attack.AttackType? type = null) => new()
    {
        m_attackType = type ?? default, m_attackAnimation = anim, m_attackStamina = 10,
        m_attackChainLevels = 3, m_speedFactor = 0.2f, m_speedFactorRotation = 0.4f, m_damageMultiplier = 1,
        m_projectiles = 1, m_hitEffect = new(), m_startEffect = new(), m_triggerEffect = new(),
        m_trailStartEffect = new(), m_burstEffect = new(),
    };

    private static void Attacks(ItemDrop.ItemData.SharedData s, string name, string kindName, Kind kind, int tier)
    {
        if (kind.Anim == "") return;
        s.m_attack = NewAttack(kind.Anim);
        s.m_attack.m_attackStamina = 6 + kind.Weight * 3;
        s.m_secondaryAttack = NewAttack(kind.Anim + "_secondary");
        s.m_secondaryAttack.m_attackStamina = 12 + kind.Weight * 4;
        s.m_secondaryAttack.m_damageMultiplier = 1.5f;
        if (kindName == "Spear")
        {
            s.m_secondaryAttack = NewAttack("spear_throw", Attack.AttackType.Projectile);
            // Only SpearWolfFang's throw gets a projectile here, so the other spears throw
            // nothing, while every spear in the game throws a projectile.
            s.m_secondaryAttack.m_attackProjectile = name == "SpearWolfFang" ? SpearProjectile(name) : null;
        }
        if (kindName == "Staff")
        {
            s.m_attack = NewAttack(kind.Anim, Attack.AttackType.Projectile);
            s.m_attack.m_attackStamina = 0;
            s.m_attack.m_attackEitr = 25;
            s.m_attack.m_attackChainLevels = 0;
            s.m_attack.m_attackProjectile = IceShard();
            s.m_attack.m_launchAngle = 2;
            s.m_attack.m_projectileAccuracy = 2;
            s.m_attack.m_projectileAccuracyMin = 0.5f;
            s.m_secondaryAttack = null;
        }
    }

    // The parts the plug-in looks for: attach_skin (first, so the skinned kinds show it in the hand),
    // attach with the model (and trail, glow), the dish's steam.
    private static void Parts(GameObject go, string name, string kindName, Kind kind, int tier, string part)
    {
        if (kind.Skin) Skin(go, name, kindName);
        var attach = Child(go.transform, "attach").transform;
        if (kindName == "Fist")
        {
            Mesh(attach.gameObject, name.ToLowerInvariant());
            attach.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.4f);
        }
        else
        {
            var model = Child(attach, part ?? "model");
            Mesh(model, name.ToLowerInvariant());
            model.transform.localPosition = new Vector3(0, 0, 0.3f);
        }
        if (kind.Anim != "" && kindName is not ("Bow" or "Staff"))
        {
            var trail = Child(attach, "trail").transform;
            Child(trail, "base").transform.localPosition = new Vector3(0, 0, 0.2f);
            Child(trail, "tip").transform.localPosition = new Vector3(0, 0, 0.9f);
        }
        if (name is "Club" or "ShieldWood")
        {
            var glow = Child(attach, "UpgraderGlow");
            var sparks = Child(glow.transform, "sparks").AddComponent<ParticleSystem>();
            var shape = sparks.shape;
            shape.shapeType = ParticleSystemShapeType.MeshRenderer;
            glow.SetActive(false);
            Child(attach, "equiped").SetActive(false);
        }
        if (kindName == "Dish") Child(go.transform, "fx_FoodSteam_Small").AddComponent<ParticleSystem>();
    }

    // A skinned mesh bound to the player's skeleton: 30 bind poses, so the hand bones 10 and 29 exist.
    private static void Skin(GameObject go, string name, string kindName)
    {
        var holder = Child(go.transform, "attach_skin");
        var part = Child(holder.transform, name.ToLowerInvariant() + "_skin");
        var mesh = Cube(name + "_skin");
        mesh.bindposes = (Matrix4x4[])Bindposes.Clone();
        // Every vertex hangs on one bone with full weight here (5 for helmets, 2 for chests, 0 for
        // legs, 29 for the rest), while the game's chest and leg armour meshes are weighted across
        // the player's skeleton.
        int bone = kindName switch { "Helmet" => 5, "Chest" => 2, "Legs" => 0, _ => 29 };
        var weights = new BoneWeight[mesh.vertices.Length];
        for (int i = 0; i < weights.Length; i++) weights[i] = new BoneWeight { boneIndex0 = bone, weight0 = 1 };
        mesh.boneWeights = weights;
        var skin = part.AddComponent<SkinnedMeshRenderer>();
        skin.sharedMesh = mesh;
        skin.bones = PlayerBones;
        skin.rootBone = PlayerBones[0];
        skin.sharedMaterial = new Material(name.ToLowerInvariant() + "_skin_mat");
    }
}
