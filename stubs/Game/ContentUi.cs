// Stand-in for the game: the HUD (hotbar) and the inventory screen (player box, crafting panel) trees.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameContent
{
    private static RectTransform Ui(string name, Transform parent, float w, float h, float x = 0, float y = 0)
    {
        var rect = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
        rect.SetParent(parent, false);
        rect.gameObject.layer = LayerMask.NameToLayer("UI");
        rect.anchorMin = rect.anchorMax = rect.pivot = new Vector2(0.5f, 0.5f);
        rect.sizeDelta = new Vector2(w, h);
        rect.anchoredPosition = new Vector2(x, y);
        return rect;
    }

    private static Image Picture(string name, Transform parent, float w, float h, float x = 0, float y = 0)
    {
        var image = Ui(name, parent, w, h, x, y).gameObject.AddComponent<Image>();
        image.color = Color.white;
        return image;
    }

    private static TMP_Text Words(string name, Transform parent, float w, float h, float size, float x = 0, float y = 0)
    {
        var text = Ui(name, parent, w, h, x, y).gameObject.AddComponent<TextMeshProUGUI>();
        text.fontSize = size;
        text.text = "";
        return text;
    }

    // The UI prefabs the hotbar and the recipe list copy, kept under the inactive holder.
    private static void BuildUiPrefabs()
    {
        var element = Ui("HotkeyElement", Holder, 64, 64);
        element.gameObject.AddComponent<Image>();
        Picture("selected", element, 70, 70).gameObject.SetActive(false);
        Picture("icon", element, 48, 48);
        Words("amount", element, 60, 20, 14, 0, -22);
        Words("binding", element, 30, 20, 14, -22, 22);
        Picture("durability", element, 56, 4, 0, -28).gameObject.SetActive(false);
        Picture("equiped", element, 64, 64).gameObject.SetActive(false);
        Picture("queued", element, 64, 64).gameObject.SetActive(false);
        HotbarElement = element.gameObject;

        var recipe = Ui("RecipeElement", Holder, 280, 32);
        recipe.gameObject.AddComponent<Image>();
        recipe.gameObject.AddComponent<Button>();
        Picture("icon", recipe, 28, 28, -120, 0);
        Words("name", recipe, 200, 28, 16, 10, 0);
        Picture("Durability", recipe, 40, 6, 110, -10);
        Words("QualityLevel", recipe, 20, 20, 12, 125, 8);
        Picture("selected", recipe, 284, 36).gameObject.SetActive(false);
        RecipeElement = recipe.gameObject;
    }

    // The HUD: a canvas with the hotbar at the top left. Built inactive; the caller wakes it.
    public static Hud MakeHud()
    {
        var root = Ui("Hud", null, 1920, 1080);
        root.gameObject.SetActive(false);
        root.gameObject.AddComponent<Canvas>();
        var hud = root.gameObject.AddComponent<Hud>();
        var shown = Ui("root", root, 1920, 1080);
        hud.m_rootObject = shown.gameObject;
        var bar = Ui("HotKeyBar", shown, 560, 70, -620, 480);
        var hotbar = bar.gameObject.AddComponent<HotkeyBar>();
        hotbar.m_elementPrefab = HotbarElement;
        hotbar.m_elementSpace = 70;
        return hud;
    }

    // The inventory screen: the player box, and the crafting panel with its craft button and texts.
    public static InventoryGui MakeInventoryGui()
    {
        var root = Ui("InventoryGui", null, 1920, 1080);
        root.gameObject.SetActive(false);
        root.gameObject.AddComponent<Canvas>();
        var gui = root.gameObject.AddComponent<InventoryGui>();
        var screen = Ui("root", root, 1920, 1080);
        gui.m_inventoryRoot = screen;
        gui.m_player = Ui("Player", screen, 600, 300, -300, 200);
        Picture("Bkg", gui.m_player, 600, 300);
        var crafting = Ui("Crafting", screen, 560, 600, 300, 0);
        gui.m_crafting = crafting;
        Picture("Darken", crafting, 660, 700).color = new Color(0, 0, 0);
        Picture("Bkg", crafting, 560, 600);
        Words("topic", crafting, 400, 40, 30, 0, 270).text = "$inventory_craftingtopic";
        gui.m_recipeName = Words("RecipeName", crafting, 300, 30, 20, 100, 180);
        gui.m_recipeDecription = Words("RecipeDescription", crafting, 300, 200, 16, 100, 40);
        var button = Picture("CraftButton", crafting, 170, 40, 100, -260).gameObject.AddComponent<Button>();
        Words("Text", button.transform, 160, 36, 18).text = "$inventory_craftbutton";
        gui.m_craftButton = button;
        gui.m_recipeElementPrefab = RecipeElement;
        return gui;
    }
}
