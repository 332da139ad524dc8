// Stand-in for the game: VisEquipment, what a character or armour stand shows: body, hand bones, held and worn items.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public partial class VisEquipment : MonoBehaviour
{
    // Skin bone indices of the body rig (the same indices the items' attach_skin bind poses use).
    public const int LeftHandBone = 10;
    public const int RightHandBone = 29;
    public const int BoneCount = 30;

    public bool m_isArmorStand;
    public int m_modelIndex;
    public Transform m_leftHand;
    public Transform m_rightHand;
    public SkinnedMeshRenderer[] m_models;
    public SkinnedMeshRenderer m_bodyModel;
    // Prefab names of what is shown; a humanoid's equipped items set them each frame, an armour stand's are set directly.
    public string m_rightItem = "", m_leftItem = "", m_helmetItem = "", m_chestItem = "", m_legItem = "";
    [System.NonSerialized] public GameObject m_rightItemInstance;
    [System.NonSerialized] public GameObject m_leftItemInstance;
    [System.NonSerialized] public List<GameObject> m_helmetItemInstances, m_chestItemInstances, m_legItemInstances;
    [System.NonSerialized] private int m_currentRight, m_currentLeft, m_currentHelmet, m_currentChest, m_currentLegs, m_currentModel = -1;

    private void Awake() => SetUpBody();

    // Builds a plain rig when the prefab has none: two body models sharing 30 bones, hands at 10 (left) and 29 (right).
    public void SetUpBody()
    {
        if (m_bodyModel != null && m_leftHand != null && m_rightHand != null) return;
        if ((m_models == null || m_models.Length == 0) && (m_bodyModel != null || (m_bodyModel = Body()) != null)) m_models = new[] { m_bodyModel };
        if (m_models == null || m_models.Length == 0)
        {
            var armature = new GameObject("Armature").transform;
            armature.SetParent(transform, false);
            var bones = new Transform[BoneCount];
            for (int i = 0; i < BoneCount; i++)
            {
                string bone = i == LeftHandBone ? "LeftHand" : i == RightHandBone ? "RightHand" : "Bone" + i;
                bones[i] = new GameObject(bone).transform;
                bones[i].SetParent(armature, false);
                bones[i].localPosition = new Vector3((i - 15) * 0.03f, 1f, 0f);
            }
            bones[LeftHandBone].localPosition = new Vector3(-0.45f, 1.1f, 0.2f);
            bones[RightHandBone].localPosition = new Vector3(0.45f, 1.1f, 0.2f);
            m_models = new SkinnedMeshRenderer[2];
            for (int i = 0; i < 2; i++)
            {
                var body = new GameObject(i == 0 ? "body_male" : "body_female");
                body.transform.SetParent(transform, false);
                var skin = body.AddComponent<SkinnedMeshRenderer>();
                skin.bones = bones;
                skin.rootBone = armature;
                m_models[i] = skin;
            }
        }
        var bonesOf = m_models[0].bones;
        if (m_leftHand == null && bonesOf != null && bonesOf.Length > LeftHandBone) m_leftHand = bonesOf[LeftHandBone];
        if (m_rightHand == null && bonesOf != null && bonesOf.Length > RightHandBone) m_rightHand = bonesOf[RightHandBone];
        UpdateBody();
    }

    // A skinned body the prefab already has: one with the whole rig.
    private SkinnedMeshRenderer Body()
    {
        foreach (var skin in GetComponentsInChildren<SkinnedMeshRenderer>(true))
            if (skin.bones != null && skin.bones.Length >= BoneCount) return skin;
        return null;
    }

    private void UpdateBody()
    {
        if (m_models == null || m_models.Length == 0 || m_currentModel == m_modelIndex) return;
        m_currentModel = m_modelIndex;
        for (int i = 0; i < m_models.Length; i++) m_models[i].gameObject.SetActive(i == Mathf.Clamp(m_modelIndex, 0, m_models.Length - 1));
        m_bodyModel = m_models[Mathf.Clamp(m_modelIndex, 0, m_models.Length - 1)];
    }

    public void SetModel(int index) => m_modelIndex = index;
    public void SetRightItem(string name) => m_rightItem = name ?? "";
    public void SetLeftItem(string name) => m_leftItem = name ?? "";
    public void SetHelmetItem(string name) => m_helmetItem = name ?? "";
    public void SetChestItem(string name) => m_chestItem = name ?? "";
    public void SetLegItem(string name) => m_legItem = name ?? "";

    private void LateUpdate() => UpdateEquipmentVisuals();

    private static string PrefabName(ItemDrop.ItemData item) => item?.m_dropPrefab != null ? item.m_dropPrefab.name : "";

    private static int Hash(string name) => string.IsNullOrEmpty(name) ? 0 : name.GetStableHashCode();

    // Brings what is shown in line with the humanoid's worn items (or the names set directly).
    public void UpdateEquipmentVisuals()
    {
        SetUpBody();
        UpdateBody();
        var humanoid = GetComponent<Humanoid>();
        if (humanoid != null && !m_isArmorStand)
        {
            SetRightItem(PrefabName(humanoid.m_rightItem));
            SetLeftItem(PrefabName(humanoid.m_leftItem));
            SetHelmetItem(PrefabName(humanoid.m_helmetItem));
            SetChestItem(PrefabName(humanoid.m_chestItem));
            SetLegItem(PrefabName(humanoid.m_legItem));
        }
        int hash = Hash(m_rightItem);
        if (hash != m_currentRight || (hash != 0 && m_rightItemInstance == null))
        {
            Drop(m_rightItemInstance);
            m_rightItemInstance = AttachItem(hash, m_rightHand);
            m_currentRight = hash;
        }
        hash = Hash(m_leftItem);
        if (hash != m_currentLeft || (hash != 0 && m_leftItemInstance == null))
        {
            Drop(m_leftItemInstance);
            m_leftItemInstance = AttachItem(hash, m_leftHand);
            m_currentLeft = hash;
        }
        Worn(Hash(m_helmetItem), ref m_currentHelmet, ref m_helmetItemInstances);
        Worn(Hash(m_chestItem), ref m_currentChest, ref m_chestItemInstances);
        Worn(Hash(m_legItem), ref m_currentLegs, ref m_legItemInstances);
    }

    private void Worn(int hash, ref int current, ref List<GameObject> instances)
    {
        if (hash == current) return;
        if (instances != null) foreach (var worn in instances) Drop(worn);
        instances = hash != 0 ? AttachArmor(hash) : null;
        current = hash;
    }

    private static void Drop(GameObject shown)
    {
        if (shown != null) Object.Destroy(shown);
    }

    // The item's first child named `attach` (held in the hand) or `attach_skin` (bound to the body's bones).
    private GameObject AttachItem(int itemHash, Transform joint)
    {
        var prefab = itemHash != 0 && ObjectDB.instance != null ? ObjectDB.instance.GetItemPrefab(itemHash) : null;
        if (prefab == null || joint == null) return null;
        foreach (Transform part in prefab.transform)
        {
            if (part.name == "attach") return Shown(Object.Instantiate(part.gameObject, joint, false));
            if (part.name == "attach_skin") return Bind(Shown(Object.Instantiate(part.gameObject, transform, false)));
        }
        return null;
    }

    // A shown copy is only looks: no colliders, on and placed at its parent.
    private static GameObject Shown(GameObject copy)
    {
        foreach (var collider in copy.GetComponentsInChildren<Collider>(true)) Object.DestroyImmediate(collider);
        copy.transform.localPosition = Vector3.zero;
        copy.transform.localRotation = Quaternion.identity;
        copy.SetActive(true);
        return copy;
    }

    private GameObject Bind(GameObject worn)
    {
        if (m_bodyModel == null) return worn;
        foreach (var skin in worn.GetComponentsInChildren<SkinnedMeshRenderer>(true))
        {
            skin.bones = m_bodyModel.bones;
            skin.rootBone = m_bodyModel.rootBone;
        }
        return worn;
    }

    // The worn objects of an armour item: one holder on the body with copies of the item's parts (all but its `attach`).
    [MethodImpl(MethodImplOptions.NoInlining)]
    private List<GameObject> AttachArmor(int itemHash)
    {
        var prefab = ObjectDB.instance != null ? ObjectDB.instance.GetItemPrefab(itemHash) : null;
        if (prefab == null) return null;
        var holder = new GameObject(prefab.name + "_worn");
        holder.transform.SetParent(transform, false);
        foreach (Transform part in prefab.transform)
        {
            if (part.name == "attach") continue;
            var copy = Object.Instantiate(part.gameObject, holder.transform, false);
            copy.name = part.name;
            foreach (var collider in copy.GetComponentsInChildren<Collider>(true)) Object.DestroyImmediate(collider);
        }
        Bind(holder);
        return new List<GameObject> { holder };
    }
}
