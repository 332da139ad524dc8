// Stand-in for the game: its network in one process (peers, routed calls, ZDOs, net views, synced animation).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.CompilerServices;
using UnityEngine;

public partial class ZNetPeer
{
    public long m_uid;
    public bool m_server;
    public string m_playerName = "";
    public ZDOID m_characterID = ZDOID.None;
}

public partial class ZNet : MonoBehaviour
{
    public partial struct PlayerInfo
    {
        public string m_name;
        public ZDOID m_characterID;
    }

    public static ZNet instance { get; private set; }

    // This peer's id; a host may set another before the world starts (0 means everybody).
    public static long s_uid = 1;
    private static readonly DateTime Epoch = new DateTime(2025, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public bool m_isServer = true;
    [NonSerialized] public List<ZNetPeer> m_peers = new List<ZNetPeer>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake()
    {
        instance = this;
        m_peers ??= new List<ZNetPeer>();
        ZDOMan.instance ??= new ZDOMan();
        ZRoutedRpc.instance = new ZRoutedRpc();
    }

    private void OnDestroy()
    {
        if (instance != this) return;
        instance = null;
        ZRoutedRpc.instance = null;
        ZDOMan.instance = null;
    }

    public static long GetUID() => s_uid;
    public bool IsServer() => m_isServer;
    /// <summary>
    /// Time here is a fixed start plus Unity's Time.time, not the game's network time shared with
    /// the server.
    /// </summary>
    public DateTime GetTime() => Epoch + TimeSpan.FromSeconds(Time.time);
    public List<ZNetPeer> GetPeers() => m_peers;

    // A peer joins in the game's order: the connection, its uid not yet known; then the peer-info
    // exchange tells the uid and the peer joins the routed calls.
    public void AddPeer(ZNetPeer peer)
    {
        long uid = peer.m_uid;
        peer.m_uid = 0;
        OnNewConnection(peer);
        peer.m_uid = uid;
        ZRoutedRpc.instance?.AddPeer(peer);
    }

    public void RemovePeer(ZNetPeer peer)
    {
        Disconnect(peer);
        m_peers.Remove(peer);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnNewConnection(ZNetPeer peer)
    {
        if (!m_peers.Contains(peer)) m_peers.Add(peer);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Disconnect(ZNetPeer peer)
    {
        m_peers.Remove(peer);
        ZRoutedRpc.instance?.RemovePeer(peer);
    }

    // The local player (if any) and every peer's character.
    public List<PlayerInfo> GetPlayerList()
    {
        var list = new List<PlayerInfo>();
        Player local = Player.m_localPlayer;
        if (local != null)
            list.Add(new PlayerInfo { m_name = local.name, m_characterID = local.GetZDOID() });
        foreach (ZNetPeer peer in m_peers)
            if (!peer.m_characterID.IsNone())
                list.Add(new PlayerInfo { m_name = peer.m_playerName, m_characterID = peer.m_characterID });
        return list;
    }
}

public partial class ZRoutedRpc
{
    public partial class Call
    {
        public long m_target;
        public string m_method;
        public object[] m_parameters;
    }

    public const long Everybody = 0L;
    public static ZRoutedRpc instance { get; set; }

    public readonly List<Call> m_kept = new List<Call>();
    private readonly Dictionary<string, Delegate> m_handlers = new Dictionary<string, Delegate>();
    private readonly List<ZNetPeer> m_peers = new List<ZNetPeer>();

    // The peers that routed calls reach: each joins once its uid is known.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddPeer(ZNetPeer peer)
    {
        if (!m_peers.Contains(peer)) m_peers.Add(peer);
    }

    public void RemovePeer(ZNetPeer peer) => m_peers.Remove(peer);

    public void Register<T1>(string name, Action<long, T1> handler) => m_handlers[name] = handler;
    public void Register<T1, T2>(string name, Action<long, T1, T2> handler) => m_handlers[name] = handler;
    public void Register<T1, T2, T3, T4>(string name, Action<long, T1, T2, T3, T4> handler) => m_handlers[name] = handler;

    // A call for this peer runs at once; a call for another peer (or each peer, for everybody) is kept.
    public void InvokeRoutedRPC(long targetPeerID, string method, params object[] parameters)
    {
        // Nothing crosses a network in this stub: calls for other peers wait in m_kept until
        // TakeKept hands them out, whereas the game packs them and sends them on through the
        // server.
        long self = ZNet.GetUID();
        parameters ??= new object[0];
        if (targetPeerID == self || targetPeerID == Everybody) HandleRoutedRPC(self, method, parameters);
        if (targetPeerID == self) return;
        IEnumerable<long> targets = targetPeerID != Everybody ? new[] { targetPeerID } : m_peers.Select(p => p.m_uid);
        foreach (long target in targets)
            m_kept.Add(new Call { m_target = target, m_method = method, m_parameters = parameters });
    }

    // Runs this peer's handler for a call from sender; an unknown method is ignored, as the game does.
    public void HandleRoutedRPC(long sender, string method, params object[] parameters)
    {
        if (!m_handlers.TryGetValue(method, out Delegate handler)) return;
        var types = handler.GetType().GetMethod("Invoke").GetParameters().Select(p => p.ParameterType).ToArray();
        var args = new object[types.Length];
        args[0] = sender;
        for (int i = 1; i < types.Length; i++)
        {
            object value = i - 1 < parameters.Length ? parameters[i - 1] : null;
            args[i] = value != null && !types[i].IsInstanceOfType(value) && value is IConvertible
                ? Convert.ChangeType(value, types[i]) : value;
        }
        try { handler.DynamicInvoke(args); }
        catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
    }

    // Hands every kept call for target to it, as if it had travelled; returns the calls taken.
    public List<Call> TakeKept(long target)
    {
        List<Call> taken = m_kept.FindAll(c => c.m_target == target);
        m_kept.RemoveAll(c => c.m_target == target);
        return taken;
    }
}

public partial struct ZDOID : IEquatable<ZDOID>
{
    public static readonly ZDOID None = new ZDOID(0L, 0U);

    public long UserID { get; }
    public uint ID { get; }

    public ZDOID(long userID, uint id)
    {
        UserID = userID;
        ID = id;
    }

    public bool IsNone() => UserID == 0L && ID == 0U;
    public bool Equals(ZDOID other) => UserID == other.UserID && ID == other.ID;
    public override bool Equals(object obj) => obj is ZDOID other && Equals(other);
    public override int GetHashCode() => HashCode.Combine(UserID, ID);
    public static bool operator ==(ZDOID a, ZDOID b) => a.Equals(b);
    public static bool operator !=(ZDOID a, ZDOID b) => !a.Equals(b);
    public override string ToString() => UserID + ":" + ID;
}

public static partial class ZDOVars
{
    public static int s_dodgeinv = "dodgeinv".GetStableHashCode();
    public static int s_scaleHash = "scale".GetStableHashCode();
}

public partial class ZDO
{
    public ZDOID m_uid;
    private long m_owner;
    private Vector3 m_position;
    private readonly Dictionary<int, object> m_values = new Dictionary<int, object>();

    public ZDO(ZDOID uid, Vector3 position)
    {
        m_uid = uid;
        m_owner = uid.UserID;
        m_position = position;
    }

    public long GetOwner() => m_owner;
    public void SetOwner(long owner) => m_owner = owner;
    public bool IsOwner() => m_owner == ZNet.GetUID();
    public Vector3 GetPosition() => m_position;
    public void SetPosition(Vector3 position) => m_position = position;

    public void Set(int key, bool value) => m_values[key] = value;
    public void Set(int key, float value) => m_values[key] = value;
    public void Set(int key, long value) => m_values[key] = value;
    public void Set(int key, Vector3 value) => m_values[key] = value;

    private T Get<T>(int key, T fallback) => m_values.TryGetValue(key, out object v) && v is T t ? t : fallback;
    public bool GetBool(int key, bool fallback = false) => Get(key, fallback);
    public long GetLong(int key, long fallback = 0L) => Get(key, fallback);
}

public partial class ZDOMan
{
    public static ZDOMan instance { get; set; }

    private readonly Dictionary<ZDOID, ZDO> m_objects = new Dictionary<ZDOID, ZDO>();
    private uint m_nextId = 1;

    // A new ZDO is made and owned by this peer.
    public ZDO CreateNewZDO(Vector3 position)
    {
        var zdo = new ZDO(new ZDOID(ZNet.GetUID(), m_nextId++), position);
        m_objects[zdo.m_uid] = zdo;
        return zdo;
    }

    public ZDO GetZDO(ZDOID id) => id.IsNone() ? null : m_objects.TryGetValue(id, out ZDO zdo) ? zdo : null;
    public void DestroyZDO(ZDO zdo) => m_objects.Remove(zdo.m_uid);
}

public partial class ZNetView : MonoBehaviour
{
    // Set while building prefabs, so a waking prefab makes no ZDO.
    public static bool m_forceDisableInit;

    public bool m_syncInitialScale;
    [NonSerialized] public ZDO m_zdo;

    private void Awake()
    {
        if (m_forceDisableInit) return;
        ZDOMan.instance ??= new ZDOMan();
        m_zdo = ZDOMan.instance.CreateNewZDO(transform.position);
        if (m_syncInitialScale) m_zdo.Set(ZDOVars.s_scaleHash, transform.localScale);
        ZNetScene.instance?.AddInstance(this);
    }

    // Every object lives in this process, so its ZDO follows where it is.
    private void LateUpdate() => m_zdo?.SetPosition(transform.position);

    private void OnDestroy()
    {
        if (m_zdo == null) return;
        ZNetScene.instance?.RemoveInstance(this);
        ZDOMan.instance?.DestroyZDO(m_zdo);
    }

    public bool IsValid() => m_zdo != null;
    public bool IsOwner() => m_zdo != null && m_zdo.IsOwner();
    public ZDO GetZDO() => m_zdo;

    public void SetLocalScale(Vector3 scale)
    {
        transform.localScale = scale;
        if (m_zdo != null && m_syncInitialScale) m_zdo.Set(ZDOVars.s_scaleHash, scale);
    }
}

public partial class ZSyncAnimation : MonoBehaviour
{
    [NonSerialized] private Animator m_animator;
    [NonSerialized] private ZNetView m_nview;

    private Animator Anim => m_animator != null ? m_animator : m_animator = GetComponentInChildren<Animator>(true);
    private ZDO Zdo => (m_nview != null ? m_nview : m_nview = GetComponent<ZNetView>())?.GetZDO();

    public static int GetHash(string name) => Animator.StringToHash(name);

    // Values also go to the ZDO, where other peers read them.
    public void SetFloat(int hash, float value)
    {
        Anim?.SetFloat(hash, value);
        Zdo?.Set(hash, value);
    }

    public void SetBool(int hash, bool value)
    {
        Anim?.SetBool(hash, value);
        Zdo?.Set(hash, value);
    }

    public void SetBool(string name, bool value) => SetBool(GetHash(name), value);

    /// <summary>
    /// Only the local animator gets the trigger in this stub, while the game also sends it to every
    /// peer through the object's net view.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetTrigger(string name) => Anim?.SetTrigger(name);
}
