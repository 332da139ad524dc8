// Stand-in for the Unity engine: UI (Graphic, Image, Button, Canvas), UnityEvent and TextMeshPro as plain data holders.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        // Listeners added at run time are not serialised, so a copied object starts without them.
        [NonSerialized] private List<UnityAction> calls;
        public void AddListener(UnityAction call) => (calls ??= new()).Add(call);
        public void RemoveAllListeners() => calls?.Clear();
        public void Invoke() { if (calls != null) foreach (UnityAction c in calls.ToArray()) c(); }
    }
}

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform => transform as RectTransform ?? (RectTransform)gameObject.AddComponent(typeof(RectTransform));
    }
    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
        public bool IsInteractable() => interactable && isActiveAndEnabled;
    }
    public class Button : Selectable
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new();
        // What a click does: nothing unless the button can be used.
        public void Press() { if (IsInteractable()) onClick.Invoke(); }
    }
}

namespace TMPro
{
    public enum TextWrappingModes { NoWrap, Normal }
    public enum TextAlignmentOptions { TopLeft, Center, MidlineLeft }

    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text { get; set; } = "";
        public float fontSize { get; set; } = 36f;
        public bool enableAutoSizing { get; set; }
        public float fontSizeMin { get; set; } = 18f;
        public TextWrappingModes textWrappingMode { get; set; } = TextWrappingModes.Normal;
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
    }
    public class TextMeshProUGUI : TMP_Text { }
}
