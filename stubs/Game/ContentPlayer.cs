// Stand-in for the game: the player prefab (body, skeleton with hand bones, equipment rig, animator and its clips).
using System.Collections.Generic;
using UnityEngine;

public static partial class GameContent
{
    public static GameObject HotbarElement { get; private set; }
    public static GameObject RecipeElement { get; private set; }

    // Clip name, state it plays in, layer (0 base, 1 upperbody), tag and seconds.
    private static readonly (string clip, string state, int layer, string tag, float length)[] PlayerClips =
    [
        ("Idle", "Idle", 0, "", 1f),
        ("Staff Fireball", "staff_fireball", 0, "attack", 1.2f),
        ("Swing Longsword", "swing_longsword", 0, "attack", 1f),
        ("Swing Axe", "swing_axe", 0, "attack", 1f),
        ("Greatsword", "greatsword", 0, "attack", 1.4f),
        ("Atgeir", "atgeir", 0, "attack", 1.3f),
        ("Battleaxe", "battleaxe", 0, "attack", 1.5f),
        ("Knife Stab", "knife_stab", 0, "attack", 0.6f),
        ("Mace Secondary", "mace_secondary", 0, "attack", 1.2f),
        ("Spear Poke", "spear_poke", 0, "attack", 0.8f),
        ("Spear Throw", "spear_throw", 0, "attack", 1f),
        ("Dual Axes", "dual_axes", 0, "attack", 1f),
        ("Fist", "fist", 0, "attack", 0.7f),
        ("Bow Fire", "bow_fire", 0, "attack", 1f),
        ("Dodge", "dodge", 0, "dodge", 0.8f),
        ("None", "None", 1, "", 1f),
        ("Charge Staff Start Charge", "staff_charge_start", 1, "attack", 0.6f),
        ("Charge Staff Loop", "staff_charge_loop", 1, "attack", 1f),
        ("Charge Staff Attack 2", "staff_charge_attack", 1, "attack", 5.2f),
    ];

    public static GameObject PlayerPrefab => Get("Player");

    private static void BuildPlayer()
    {
        var go = Prefab("Player", LayerMask.NameToLayer("character"));
        var view = go.AddComponent<ZNetView>();
        var body = go.AddComponent<Rigidbody>();
        var capsule = go.AddComponent<CapsuleCollider>();
        capsule.radius = 0.4f;
        capsule.height = 1.85f;
        capsule.center = new Vector3(0, 0.925f, 0);

        var visual = Child(go.transform, "Visual");
        var animator = visual.AddComponent<Animator>();
        Animate(animator);
        // The skeleton: a spine with arms and legs, each bone placed plainly on a standing body.
        var bones = new Transform[BoneNames.Length];
        var armature = Child(visual.transform, "Armature").transform;
        for (int i = 0; i < bones.Length; i++)
        {
            string n = BoneNames[i];
            Transform parent = i == 0 ? armature : bones[BoneParent(i)];
            bones[i] = Child(parent, n).transform;
            bones[i].position = BonePlace(n);
        }
        PlayerBones = bones;
        Bindposes = new Matrix4x4[bones.Length];
        for (int i = 0; i < bones.Length; i++) Bindposes[i] = bones[i].worldToLocalMatrix * go.transform.localToWorldMatrix;

        // Two bodies on one rig: male (model 0) and female (model 1).
        var bodies = new SkinnedMeshRenderer[2];
        for (int i = 0; i < 2; i++)
        {
            string model = i == 0 ? "body_male" : "body_female";
            var skin = bodies[i] = Child(visual.transform, model).AddComponent<SkinnedMeshRenderer>();
            var mesh = Cube(model);
            mesh.bindposes = (Matrix4x4[])Bindposes.Clone();
            skin.sharedMesh = mesh;
            skin.bones = bones;
            skin.rootBone = bones[0];
            skin.sharedMaterial = new Material(model + "_mat");
        }
        bodies[1].gameObject.SetActive(false);

        var vis = go.AddComponent<VisEquipment>();
        vis.m_leftHand = bones[VisEquipment.LeftHandBone];
        vis.m_rightHand = bones[VisEquipment.RightHandBone];
        vis.m_models = bodies;
        vis.m_bodyModel = bodies[0];
        go.AddComponent<ZSyncAnimation>();
        var player = go.AddComponent<Player>();
        player.m_nview = view;
        player.m_body = body;
        player.m_collider = capsule;
        player.m_animator = animator;
        player.m_visEquipment = vis;
        Register(go);
    }

    private static int BoneParent(int i) => BoneNames[i] switch
    {
        "Spine" or "LeftUpLeg" or "RightUpLeg" => 0,
        "Neck" or "LeftShoulder" or "RightShoulder" => 3,
        "HeadEnd" or "Jaw" or "LeftEye" or "RightEye" => 5,
        "LeftHandThumb" or "LeftHandIndex" => 10,
        _ => i - 1,
    };

    private static Vector3 BonePlace(string n)
    {
        float side = n.StartsWith("Left") ? -1 : n.StartsWith("Right") ? 1 : 0;
        string part = n.Replace("Left", "").Replace("Right", "");
        return part switch
        {
            "Hips" => new Vector3(0, 1f, 0), "Spine" => new Vector3(0, 1.1f, 0), "Spine1" => new Vector3(0, 1.25f, 0),
            "Spine2" => new Vector3(0, 1.4f, 0), "Neck" => new Vector3(0, 1.55f, 0), "Head" => new Vector3(0, 1.65f, 0),
            "HeadEnd" => new Vector3(0, 1.85f, 0), "Jaw" => new Vector3(0, 1.62f, 0.08f),
            "Eye" => new Vector3(0.04f * side, 1.72f, 0.09f),
            "Shoulder" => new Vector3(0.1f * side, 1.5f, 0), "Arm" => new Vector3(0.2f * side, 1.48f, 0),
            "ForeArm" => new Vector3(0.45f * side, 1.48f, 0), "ForeArmTwist" => new Vector3(0.58f * side, 1.48f, 0),
            "Hand" => new Vector3(0.7f * side, 1.48f, 0), "HandThumb" => new Vector3(0.74f * side, 1.46f, 0.04f),
            "HandIndex" => new Vector3(0.8f * side, 1.48f, 0.02f),
            "UpLeg" => new Vector3(0.1f * side, 0.95f, 0), "Leg" => new Vector3(0.1f * side, 0.5f, 0),
            "Foot" => new Vector3(0.1f * side, 0.08f, 0), "ToeBase" => new Vector3(0.1f * side, 0.02f, 0.12f),
            _ => Vector3.zero,
        };
    }

    // A base layer and an upper-body layer with the states the game's moves play, and a controller holding their clips.
    private static void Animate(Animator animator)
    {
        // Layers and states are added straight to the Animator in this stub; Unity's Animator has
        // no AddLayer or AddState and gets its layers and states only from its controller.
        if (animator.layerCount == 0) animator.AddLayer("Base Layer");
        animator.AddLayer("upperbody");
        var clips = new List<AnimationClip>();
        foreach (var (clip, state, layer, tag, length) in PlayerClips)
        {
            animator.AddState(layer, state, tag, length);
            // This stub's AnimationClip is given its name and length when it is built; in Unity a
            // clip's length is read-only and comes from its curves.
            clips.Add(new AnimationClip(clip, length));
        }
        // This stub's controller is built in code and its clip list is set here; in Unity,
        // RuntimeAnimatorController.animationClips is read-only and the controller holds the clips
        // of its states.
        var controller = new RuntimeAnimatorController { name = "PlayerAnimations" };
        controller.animationClips = clips.ToArray();
        animator.runtimeAnimatorController = controller;
    }
}
