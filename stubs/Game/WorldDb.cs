// Stand-in for the game: its item database, its scene of prefabs, recipes and creature drops.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using Object = UnityEngine.Object;

public static partial class StringExtensionMethods
{
    // FNV-1a over the UTF-16 code units: the same string gives the same hash in every run.
    public static int GetStableHashCode(this string str)
    {
        unchecked
        {
            // Not the game's own GetStableHashCode, whose values differ, so a hash made here will
            // not match one the game made; a null string also hashes like an empty one here, where
            // the game's throws.
            uint hash = 2166136261;
            foreach (char c in str ?? "") hash = (hash ^ c) * 16777619;
            return (int)hash;
        }
    }
}

public partial class ObjectDB : MonoBehaviour
{
    public static ObjectDB instance { get; private set; }

    public List<GameObject> m_items = new List<GameObject>();
    public List<Recipe> m_recipes = new List<Recipe>();
    public List<StatusEffect> m_StatusEffects = new List<StatusEffect>();

    [NonSerialized] private Dictionary<int, GameObject> m_itemByHash = new Dictionary<int, GameObject>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake()
    {
        instance = this;
        UpdateRegisters();
    }

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CopyOtherDB(ObjectDB other)
    {
        m_items = new List<GameObject>(other.m_items);
        m_recipes = new List<Recipe>(other.m_recipes);
        m_StatusEffects = new List<StatusEffect>(other.m_StatusEffects);
        UpdateRegisters();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateRegisters()
    {
        m_itemByHash = new Dictionary<int, GameObject>();
        foreach (GameObject item in m_items)
            if (item != null) m_itemByHash[item.name.GetStableHashCode()] = item;
    }

    public GameObject GetItemPrefab(string name) => GetItemPrefab(name.GetStableHashCode());

    // Items added after the last UpdateRegisters are found by a walk of the list and registered.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public GameObject GetItemPrefab(int hash)
    {
        m_itemByHash ??= new Dictionary<int, GameObject>();
        // The game's GetItemPrefab reads only this table and gives null on a miss.
        if (m_itemByHash.TryGetValue(hash, out GameObject found) && found != null) return found;
        found = m_items.Find(i => i != null && i.name.GetStableHashCode() == hash);
        if (found != null) m_itemByHash[hash] = found;
        return found;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public StatusEffect GetStatusEffect(int nameHash) =>
        m_StatusEffects.Find(se => se != null && se.NameHash() == nameHash);
}

public partial class ZNetScene : MonoBehaviour
{
    public static ZNetScene instance { get; private set; }

    public List<GameObject> m_prefabs = new List<GameObject>();

    [NonSerialized] private Dictionary<int, GameObject> m_namedPrefabs = new Dictionary<int, GameObject>();
    [NonSerialized] private readonly Dictionary<ZDOID, ZNetView> m_instances = new Dictionary<ZDOID, ZNetView>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake()
    {
        instance = this;
        m_namedPrefabs = new Dictionary<int, GameObject>();
        foreach (GameObject prefab in m_prefabs)
            if (prefab != null) m_namedPrefabs[prefab.name.GetStableHashCode()] = prefab;
        // Objects that woke before the scene are tracked as well.
        foreach (ZNetView view in FindObjectsOfType<ZNetView>()) AddInstance(view);
    }

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    public GameObject GetPrefab(string name) => GetPrefab(name.GetStableHashCode());

    public GameObject GetPrefab(int hash)
    {
        // The game's GetPrefab reads only its table and gives null on a miss; this one also walks
        // m_prefabs and stores what it finds.
        if (m_namedPrefabs.TryGetValue(hash, out GameObject found) && found != null) return found;
        found = m_prefabs.Find(p => p != null && p.name.GetStableHashCode() == hash);
        if (found != null) m_namedPrefabs[hash] = found;
        return found;
    }

    public void AddInstance(ZNetView view)
    {
        if (view != null && view.GetZDO() != null) m_instances[view.GetZDO().m_uid] = view;
    }

    public void RemoveInstance(ZNetView view)
    {
        if (view.GetZDO() != null && m_instances.TryGetValue(view.GetZDO().m_uid, out ZNetView had) && ReferenceEquals(had, view))
            m_instances.Remove(view.GetZDO().m_uid);
    }

    public GameObject FindInstance(ZDOID id)
    {
        return m_instances.TryGetValue(id, out ZNetView view) && view != null ? view.gameObject : null;
    }
}

public partial class Recipe : ScriptableObject
{
    public ItemDrop m_item;
    public int m_amount = 1;
    public bool m_enabled = true;
    public Object m_craftingStation;
    public Object m_repairStation;
    public int m_minStationLevel = 1;
    public int m_listSortWeight = 100;
    public Piece.Requirement[] m_resources = new Piece.Requirement[0];
}

public partial class Piece
{
    [Serializable]
    public partial class Requirement
    {
        public ItemDrop m_resItem;
        public int m_amount = 1;
        public int m_amountPerLevel = 1;
        public bool m_recover = true;
        public bool m_upgraderResource;
    }
}

public partial class CharacterDrop : MonoBehaviour
{
    [Serializable]
    public partial class Drop
    {
        public GameObject m_prefab;
        public int m_amountMin = 1;
        public int m_amountMax = 1;
        public float m_chance = 1f;
        public bool m_onePerPlayer;
        public bool m_levelMultiplier = true;
        public bool m_dontScale;
    }

    public List<Drop> m_drops = new List<Drop>();

    // One-per-player drops give one to each player in the world; others roll their chance.
    public List<KeyValuePair<GameObject, int>> GenerateDropList()
    {
        var list = new List<KeyValuePair<GameObject, int>>();
        // m_levelMultiplier and m_dontScale are read nowhere here, so amounts and chances do not
        // grow with the creature's level as they do in the game.
        foreach (Drop drop in m_drops)
        {
            if (drop.m_prefab == null) continue;
            if (drop.m_onePerPlayer)
            {
                list.Add(new KeyValuePair<GameObject, int>(drop.m_prefab, Mathf.Max(1, Player.GetAllPlayers().Count)));
                continue;
            }
            if (UnityEngine.Random.value > drop.m_chance) continue;
            int amount = UnityEngine.Random.Range(drop.m_amountMin, drop.m_amountMax + 1);
            if (amount > 0) list.Add(new KeyValuePair<GameObject, int>(drop.m_prefab, amount));
        }
        return list;
    }
}
