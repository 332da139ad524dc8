// Stand-in for the game: its screen (messages, HUD and hotbar, inventory screen) and camera.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class MessageHud
{
    public enum MessageType { Center = 2 }

    public partial struct Message
    {
        public MessageType m_type;
        public string m_text;
        public float m_time;
    }

    private static MessageHud s_instance;
    /// <summary>
    /// This stub creates a plain instance on first use, so the instance is never null; in the game
    /// the instance is set when the HUD object wakes.
    /// </summary>
    public static MessageHud instance => s_instance ??= new MessageHud();

    // The messages shown, newest last; the oldest go past Keep.
    public const int Keep = 50;
    public readonly List<Message> m_messages = new List<Message>();

    public void ShowMessage(MessageType type, string text)
    {
        m_messages.Add(new Message { m_type = type, m_text = Localization.instance.Localize(text), m_time = Time.time });
        if (m_messages.Count > Keep) m_messages.RemoveAt(0);
    }

    public string GetLastMessage(MessageType type)
    {
        for (int i = m_messages.Count - 1; i >= 0; i--) if (m_messages[i].m_type == type) return m_messages[i].m_text;
        return null;
    }
}

public partial class Hud : MonoBehaviour
{
    public static Hud instance { get; private set; }

    public GameObject m_rootObject;
    public int m_eitrFlashes;

    private void Awake() => instance = this;

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    // An empty gauge flashes for a moment; each eitr flash is counted.
    public void StaminaBarEmptyFlash()
    {
    }

    public void EitrBarEmptyFlash()
    {
        m_eitrFlashes++;
    }

    // The HUD shows while there is a local player to show.
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Update()
    {
        bool show = Player.m_localPlayer != null;
        if (m_rootObject != null && m_rootObject.activeSelf != show) m_rootObject.SetActive(show);
    }
}

public partial class HotkeyBar : MonoBehaviour
{
    public GameObject m_elementPrefab;
    public float m_elementSpace = 70f;
}

public partial class InventoryGui : MonoBehaviour
{
    public static InventoryGui instance { get; private set; }

    public RectTransform m_inventoryRoot;
    public RectTransform m_player;
    public Transform m_crafting;
    public Button m_craftButton;
    public GameObject m_recipeElementPrefab;
    public TMP_Text m_recipeName;
    public TMP_Text m_recipeDecription;
    private bool m_visible;

    private void Awake()
    {
        instance = this;
        if (m_inventoryRoot != null) m_inventoryRoot.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    public static bool IsVisible() => instance != null && instance.m_visible;

    public void Show()
    {
        m_visible = true;
        if (m_inventoryRoot != null) m_inventoryRoot.gameObject.SetActive(true);
    }

    public void Hide()
    {
        m_visible = false;
        if (m_inventoryRoot != null) m_inventoryRoot.gameObject.SetActive(false);
    }
}

public partial class GameCamera : MonoBehaviour
{
    public static GameCamera instance { get; private set; }

    // Follows the local player from behind and above, looking where the player looks.
    public bool m_follow = true;
    public float m_distance = 4f;
    public float m_height = 1.8f;

    private void Awake() => instance = this;

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    private void LateUpdate()
    {
        Player player = Player.m_localPlayer;
        if (!m_follow || player == null) return;
        Vector3 look = player.GetLookDir();
        if (look.sqrMagnitude < 0.0001f) look = player.transform.forward;
        look.Normalize();
        transform.position = player.transform.position + Vector3.up * m_height - look * m_distance;
        transform.rotation = Quaternion.LookRotation(look);
    }
}
