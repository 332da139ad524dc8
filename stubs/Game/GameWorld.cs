// Stand-in for the game: starting a plain world (network, item database, scene, language, HUD, player) and running its frames.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public static class GameWorld
{
    private static readonly List<GameObject> made = new();

    public static bool Running { get; private set; }

    // Starts a world: a server (or client) network, the ground, the item database and scene woken with
    // the game's content, the language, HUD, inventory screen and camera, and the local player.
    public static Player Start(bool server = true)
    {
        if (Running) Stop();
        Running = true;
        GameContent.Build();
        Wake<ZNet>("ZNet", net => net.m_isServer = server);
        var ground = new GameObject("Ground");
        ground.layer = LayerMask.NameToLayer("static_solid");
        var box = ground.AddComponent<BoxCollider>();
        box.size = new Vector3(2000, 1, 2000);
        box.center = new Vector3(0, -0.5f, 0);
        made.Add(ground);
        Wake<ObjectDB>("ObjectDB", db =>
        {
            db.m_items = new List<GameObject>(GameContent.Items);
            db.m_recipes = new List<Recipe>(GameContent.Recipes);
        });
        Wake<ZNetScene>("ZNetScene", scene => scene.m_prefabs = new List<GameObject>(GameContent.ScenePrefabs));
        Localization.instance.SetLanguage("English");
        Show(GameContent.MakeHud().gameObject);
        Show(GameContent.MakeInventoryGui().gameObject);
        Wake<GameCamera>("GameCamera", camera =>
        {
            camera.transform.position = new Vector3(0, 2.5f, -4);
            camera.transform.rotation = Quaternion.LookRotation(new Vector3(0, -0.3f, 1));
        });
        return SpawnPlayer(Vector3.zero, true);
    }

    // A player from the Player prefab; the local one becomes Player.m_localPlayer.
    public static Player SpawnPlayer(Vector3 at, bool local)
    {
        var go = Object.Instantiate(GameContent.PlayerPrefab, at, Quaternion.identity);
        made.Add(go);
        var player = go.GetComponent<Player>();
        if (local) Player.m_localPlayer = player;
        return player;
    }

    // Another peer joins with its own player there: the player's ZDO is owned by the peer.
    public static Player SpawnPeer(long uid, Vector3 at, string playerName = "Peer")
    {
        var player = SpawnPlayer(at, false);
        player.m_nview.GetZDO()?.SetOwner(uid);
        ZNet.instance.AddPeer(new ZNetPeer { m_uid = uid, m_playerName = playerName, m_characterID = player.GetZDOID() });
        return player;
    }

    // An instance of a scene prefab (item, creature, projectile, effect...).
    public static GameObject Spawn(string prefab, Vector3 at)
    {
        var source = ZNetScene.instance != null ? ZNetScene.instance.GetPrefab(prefab) : null;
        if (source == null) source = GameContent.Get(prefab);
        if (source == null) throw new ArgumentException("the game has no prefab " + prefab);
        var go = Object.Instantiate(source, at, Quaternion.identity);
        made.Add(go);
        return go;
    }

    // A creature that follows the players (friend tests), e.g. a tamed Wolf.
    public static Character SpawnTamed(string prefab, Vector3 at)
    {
        var character = Spawn(prefab, at).GetComponent<Character>();
        character.m_tamed = true;
        return character;
    }

    // A second item database made the way the game makes one: copying another's lists.
    public static ObjectDB CopyDatabase(ObjectDB from = null)
    {
        var go = new GameObject("ObjectDB (copy)");
        go.SetActive(false);
        made.Add(go);
        var db = go.AddComponent<ObjectDB>();
        db.CopyOtherDB(from != null ? from : ObjectDB.instance);
        return db;
    }

    public static void Frames(int count, float dt = 0.02f)
    {
        for (int i = 0; i < count; i++) EngineLoop.Step(dt);
    }

    // Destroys the world's objects (the content prefabs stay for the next start).
    public static void Stop()
    {
        foreach (var view in Object.FindObjectsOfType<ZNetView>()) made.Add(view.gameObject);
        for (int i = made.Count - 1; i >= 0; i--)
            if (made[i] != null) Object.DestroyImmediate(made[i]);
        made.Clear();
        Player.m_localPlayer = null;
        Running = false;
    }

    private static T Wake<T>(string name, Action<T> fill) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(false);
        var component = go.AddComponent<T>();
        fill(component);
        Show(go);
        return component;
    }

    private static void Show(GameObject go)
    {
        made.Add(go);
        go.SetActive(true);
    }
}
