using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace EliteEquipment.Casters
{
    /// <summary>
    /// Copies of the game's own interface pieces, so the spellbook wears the game's look without
    /// any styling of its own.
    /// </summary>
    public static class CasterUiCopies
    {
        /// <summary>
        /// A copy of source that runs onClick alone: the copied listeners would do the game
        /// element's job (craft, use an item).
        /// </summary>
        public static Button Button(Component source, Transform parent, string name, string label,
            Action onClick)
        {
            GameObject copy = Copy(source.transform, parent, name);
            TMP_Text text = copy.GetComponentInChildren<TMP_Text>(true);
            if (label != null && text != null) text.text = label;

            // A hotbar cell has no Button of its own, so one is added.
            Button button = copy.GetComponent<Button>();
            if (button == null) button = copy.AddComponent<Button>();
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => onClick());
            return button;
        }

        public static RectTransform Rect(string name, Transform parent)
        {
            GameObject made = new GameObject(name, typeof(RectTransform));
            made.layer = parent.gameObject.layer;
            RectTransform rect = made.GetComponent<RectTransform>();
            rect.SetParent(parent, false);
            return rect;
        }

        /// <summary>A copy of a game text, emptied, at a fixed size so it keeps the game's font.</summary>
        public static TMP_Text Text(TMP_Text source, Transform parent, string name, float size,
            TextAlignmentOptions alignment)
        {
            TMP_Text text = Copy(source.transform, parent, name).GetComponent<TMP_Text>();
            text.text = "";
            text.enableAutoSizing = false;
            text.fontSize = size;
            text.alignment = alignment;
            return text;
        }

        /// <summary>
        /// Shown even when the source is hidden: the game hides some of its elements until
        /// needed, and the spellbook shows or hides its own copies itself.
        /// </summary>
        public static GameObject Copy(Transform source, Transform parent, string name)
        {
            GameObject copy = Object.Instantiate(source.gameObject, parent, false);
            copy.name = name;
            copy.SetActive(true);
            return copy;
        }

        /// <summary>
        /// Measured from the parent's top-left corner; y is the anchored height as the callers
        /// give it, negative going down.
        /// </summary>
        public static void Place(RectTransform rect, float x, float y, float width, float height)
        {
            rect.anchorMin = rect.anchorMax = rect.pivot = new Vector2(0f, 1f);
            rect.anchoredPosition = new Vector2(x, y);
            rect.sizeDelta = new Vector2(width, height);
        }

        /// <summary>A negative margin reaches past the parent's edges.</summary>
        public static void Fill(RectTransform rect, float margin)
        {
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = new Vector2(1f, 1f);
            rect.offsetMin = new Vector2(margin, margin);
            rect.offsetMax = new Vector2(-margin, -margin);
        }
    }
}
