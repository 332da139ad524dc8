// Stand-in for the Unity engine: UI (Graphic, Image, Button, CanvasGroup, Canvas), UnityEvent and TextMeshPro as plain data holders.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        // Listeners added at run time are not serialised, so a copied object starts without them.
        [NonSerialized] private List<UnityAction> calls;
        public void AddListener(UnityAction call) => (calls ??= new()).Add(call);
        public void RemoveListener(UnityAction call) => calls?.Remove(call);
        public void RemoveAllListeners() => calls?.Clear();
        public int listenerCount => calls?.Count ?? 0;
        public void Invoke() { if (calls != null) foreach (UnityAction c in calls.ToArray()) c(); }
    }
    public class UnityEvent<T0>
    {
        [NonSerialized] private List<UnityAction<T0>> calls;
        public void AddListener(UnityAction<T0> call) => (calls ??= new()).Add(call);
        public void RemoveListener(UnityAction<T0> call) => calls?.Remove(call);
        public void RemoveAllListeners() => calls?.Clear();
        public void Invoke(T0 arg) { if (calls != null) foreach (var c in calls.ToArray()) c(arg); }
    }
}

namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public int sortingOrder { get; set; }
        public float scaleFactor { get; set; } = 1f;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public Material material { get; set; }
        public RectTransform rectTransform => transform as RectTransform ?? (RectTransform)gameObject.AddComponent(typeof(RectTransform));
    }
    public class Image : Graphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite { get; set; }
        public Sprite overrideSprite { get => sprite; set => sprite = value; }
        public Type type { get; set; }
        public float fillAmount { get; set; } = 1f;
        public bool preserveAspect { get; set; }
    }
    public class RawImage : Graphic { public Texture texture { get; set; } }
    public class Text : Graphic { public string text { get; set; } = ""; public int fontSize { get; set; } = 14; }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
        public Graphic targetGraphic { get; set; }
        public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
        public bool IsInteractable() => interactable && isActiveAndEnabled;
        public virtual void Select() { }
    }
    public class Button : Selectable
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new();
        // What a click does: nothing unless the button can be used.
        public void Press() { if (IsInteractable()) onClick.Invoke(); }
    }
    public class Toggle : Selectable
    {
        public class ToggleEvent : Events.UnityEvent<bool> { }
        private bool on;
        public ToggleEvent onValueChanged { get; set; } = new();
        public bool isOn { get => on; set { if (on == value) return; on = value; onValueChanged.Invoke(value); } }
    }
    public class LayoutElement : MonoBehaviour
    {
        public float minWidth { get; set; } = -1;
        public float minHeight { get; set; } = -1;
        public float preferredWidth { get; set; } = -1;
        public float preferredHeight { get; set; } = -1;
        public bool ignoreLayout { get; set; }
    }
}

namespace TMPro
{
    public enum TextWrappingModes { NoWrap, Normal, PreserveWhitespace, PreserveWhitespaceNoWrap }
    public enum TextAlignmentOptions { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight, MidlineLeft, Midline, MidlineRight, CaplineLeft, Capline, CaplineRight }
    public enum TextOverflowModes { Overflow, Ellipsis, Masking, Truncate }
    [Flags] public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16 }
    public class TMP_FontAsset : UnityEngine.Object { }

    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text { get; set; } = "";
        public float fontSize { get; set; } = 36f;
        public bool enableAutoSizing { get; set; }
        public float fontSizeMin { get; set; } = 18f;
        public float fontSizeMax { get; set; } = 72f;
        public TextWrappingModes textWrappingMode { get; set; } = TextWrappingModes.Normal;
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public TextOverflowModes overflowMode { get; set; }
        public FontStyles fontStyle { get; set; }
        public TMP_FontAsset font { get; set; }
        public bool richText { get; set; } = true;
        public void SetText(string value) => text = value;
    }
    public class TextMeshProUGUI : TMP_Text { }
}
