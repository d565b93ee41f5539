// The world canvas's expression menus as their prefab files hold them (RootUI finds a menu's
// prefab by the menu's type name): the expression settings (the belt's face and body slots, each a
// select button, with the counts of expressions not seen yet), the list of expressions to put in a
// slot, and the purchase of a locked expression (price, XP level and the player's preview).
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class WorldExpressionsPrefabs
{
    static GameObject Template(string name)
    {
        var go = EngineHost.CreatePrefab(name);
        go.AddComponent<RectTransform>();
        return go;
    }

    // An expression in a slot or a list: its icon, lock, background and new-expression badge; a tap
    // calls HandleOnClick.
    static ExpressionSettingsSelectButton SelectButton()
    {
        var go = Template("ExpressionSettingsSelectButton");
        var button = go.AddComponent<ExpressionSettingsSelectButton>();
        var bg = WorldUiPrefabs.ImageButton(go.transform, "Background", 96f, 96f);
        bg.onClick.AddListener(button.HandleOnClick);
        button.backgroundObject = bg.image;
        button.expressionImage = WorldUiPrefabs.Ui<Image>(go.transform, "Expression", 80f, 80f);
        button.lockedImage = WorldUiPrefabs.Ui<Image>(go.transform, "Locked", 32f, 32f);
        button.notifyImage = WorldUiPrefabs.Ui<Image>(go.transform, "Notify", 24f, 24f).gameObject;
        button.notSelectedBackground = WorldPrefabs.Art();
        button.highLightBackground = WorldPrefabs.Art();
        button.normalBackground = WorldPrefabs.Art();
        return button;
    }

    [WorldMenu]
    static GameObject ExpressionSettings()
    {
        var go = Template("ExpressionSettingsUI");
        var root = go.transform;
        var menu = go.AddComponent<ExpressionSettingsUI>();
        menu.buttonPrefab = SelectButton();
        menu.faceExpressionGroup = WorldUiPrefabs.Ui<GridLayoutGroup>(root, "FaceExpressions", 800f, 120f);
        menu.bodyExpressionGroup = WorldUiPrefabs.Ui<GridLayoutGroup>(root, "BodyExpressions", 800f, 120f);
        menu.faceExpressionNotfyGroup = WorldUiPrefabs.Ui<Image>(root, "FaceNotify", 120f, 40f).gameObject;
        menu.faceCountText = WorldUiPrefabs.Ui<TextMeshProUGUI>(root, "FaceNotify/CountText", 120f, 40f);
        menu.bodyExpressionNotifyGroup = WorldUiPrefabs.Ui<Image>(root, "BodyNotify", 120f, 40f).gameObject;
        menu.bodyCountText = WorldUiPrefabs.Ui<TextMeshProUGUI>(root, "BodyNotify/CountText", 120f, 40f);
        menu.lockedNotification = WorldUiPrefabs.Ui<CanvasGroup>(root, "LockedNotification", 300f, 60f).gameObject;
        WorldAdminPrefabs.Button(root, "DoneButton", menu, "DoneButtonClicked");
        return go;
    }

    [WorldMenu]
    static GameObject SelectExpression()
    {
        var go = Template("SelectExpressionUI");
        var root = go.transform;
        var menu = go.AddComponent<SelectExpressionUI>();
        menu.buttonPrefab = SelectButton();
        menu.scrollRect = WorldUiPrefabs.Ui<ScrollRect>(root, "ScrollView", 800f, 400f);
        menu.content = WorldUiPrefabs.Ui<GridLayoutGroup>(root, "ScrollView/Viewport/Content", 800f, 400f).gameObject;
        WorldAdminPrefabs.Button(root, "BackButton", menu, "HardwareBackButtonPressed");
        return go;
    }

    [WorldMenu]
    static GameObject ExpressionBuy()
    {
        var go = Template("ExpressionBuyUI");
        var root = go.transform;
        var menu = go.AddComponent<ExpressionBuyUI>();
        menu.buyButton = WorldUiPrefabs.ImageButton(root, "BuyButton", 200f, 60f);
        menu.cancelButton = WorldUiPrefabs.ImageButton(root, "CancelButton", 200f, 60f);
        menu.characterSlotImage = WorldUiPrefabs.Ui<Image>(root, "CharacterSlot", 128f, 128f);
        menu.expressionPriceLabel = WorldUiPrefabs.Ui<TextMeshProUGUI>(root, "PriceText", 200f, 40f);
        menu.experienceLevelLabel = WorldUiPrefabs.Ui<TextMeshProUGUI>(root, "LevelText", 200f, 40f);
        return go;
    }
}
