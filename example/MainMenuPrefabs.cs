// The main menu's prefabs as their prefab files hold them (templates outside the scene; the ones
// several fields share are made once a scene build): the popups MainMenuLogic instantiates, the
// pooled planet and shop buttons and popups, the item pack slots, the help topic button and the
// shop's windows. Names of children are the ones the scripts look up.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class MainMenuPrefabs
{
    static readonly Dictionary<string, GameObject> made = new Dictionary<string, GameObject>();

    public static void Clear() => made.Clear();

    static GameObject Once(string name, Func<GameObject> build)
    {
        GameObject go;
        if (!made.TryGetValue(name, out go) || go == null) made[name] = go = build();
        return go;
    }

    // A UI object at a path under root: every object on the way has a RectTransform, as in a canvas.
    public static GameObject At(Transform root, string path)
    {
        Transform at = root;
        foreach (string name in path.Split('/'))
        {
            Transform next = at.Find(name);
            at = next != null ? next : SceneKit.Object(name, at).AddComponent<RectTransform>();
        }
        return at.gameObject;
    }

    public static T At<T>(Transform root, string path) where T : Component
    {
        GameObject go = At(root, path);
        return go.GetComponent<T>() ?? SceneKit.Wire(go.AddComponent<T>());
    }

    static T Ui<T>(string name) where T : Component
    {
        var go = EngineHost.CreatePrefab(name);
        go.AddComponent<RectTransform>();
        return SceneKit.Wire(go.AddComponent<T>());
    }

    public static GameObject BlackVeil() => Ui<Image>("BlackVeil").gameObject;

    // A button with the label path the popups read ("Image/Group/Label").
    static Button PopupButton(Transform root, string path, string labelPath = "Image/Group/Label")
    {
        var button = At<Button>(root, path);
        At<TextMeshProUGUI>(button.transform, labelPath);
        return button;
    }

    // General popup: header, body and the positive/negative/action buttons with their texts.
    public static BluePopupUI BluePopup()
    {
        var go = EngineHost.CreatePrefab("BluePopupUI");
        go.AddComponent<RectTransform>();
        BlueTexts(go.transform, "HeaderText", "BodyText", "PositiveText", "NegativeText", "ActionButtonText");
        var popup = SceneKit.Wire(go.AddComponent<BluePopupUI>());
        BlueButtons(go.transform, popup.PositiveButtonClicked, popup.NegativeButtonClicked, popup.PositiveButtonClicked);
        return popup;
    }

    public static BluePopupUIForWarnings BluePopupForWarnings()
    {
        var go = EngineHost.CreatePrefab("BluePopupUIForWarnings");
        go.AddComponent<RectTransform>();
        BlueTexts(go.transform, "HeaderText", "BodyText", "BodyTextTop", "BodyTextBot", "PositiveText", "NegativeText", "ActionButtonText");
        var popup = SceneKit.Wire(go.AddComponent<BluePopupUIForWarnings>());
        BlueButtons(go.transform, popup.PositiveButtonClicked, popup.NegativeButtonClicked, popup.PositiveButtonClicked);
        return popup;
    }

    static void BlueTexts(Transform root, params string[] names)
    {
        foreach (var name in names) At<TextMeshProUGUI>(root, name);
    }

    static void BlueButtons(Transform root, UnityEngine.Events.UnityAction positive, UnityEngine.Events.UnityAction negative, UnityEngine.Events.UnityAction action)
    {
        At<Button>(root, "PositiveButton").onClick.AddListener(positive);
        At<Button>(root, "NegativeButton").onClick.AddListener(negative);
        At<Button>(root, "ActionButton").onClick.AddListener(action);
        foreach (var name in new[] { "PositiveButton", "NegativeButton", "ActionButton" })
        {
            var button = root.Find(name).GetComponent<Button>();
            button.image = button.gameObject.AddComponent<Image>();
        }
    }

    public static SimpleBluePopupUI SimpleBluePopup()
    {
        var go = EngineHost.CreatePrefab("SimpleBluePopupUI");
        go.AddComponent<RectTransform>();
        var root = go.transform;
        At<RectTransform>(root, "MessageBG");
        foreach (var name in new[] { "HeaderText", "PopupImage/BodyText", "BottomText1", "BottomText2", "RibbonText" })
            At<TextMeshProUGUI>(root, "MessageBG/" + name);
        At<Image>(root, "MessageBG/RibbonBG");
        At<Image>(root, "MessageBG/PopupImage");
        var popup = go.AddComponent<SimpleBluePopupUI>();
        popup.singleButtonGroup = At(root, "MessageBG/SingleButtonGroup");
        At<TextMeshProUGUI>(root, "MessageBG/SingleButtonGroup/PositiveButton/Text");
        At<Button>(root, "MessageBG/SingleButtonGroup/PositiveButton").onClick.AddListener(popup.PositiveButtonClicked);
        popup.positiveNegativeButtonGroup = At(root, "MessageBG/PositiveNegativeButtonGroup");
        At<TextMeshProUGUI>(root, "MessageBG/PositiveNegativeButtonGroup/PositiveButton/Text");
        At<TextMeshProUGUI>(root, "MessageBG/PositiveNegativeButtonGroup/NegativeButton/Text");
        At<Button>(root, "MessageBG/PositiveNegativeButtonGroup/PositiveButton").onClick.AddListener(popup.PositiveButtonClicked);
        At<Button>(root, "MessageBG/PositiveNegativeButtonGroup/NegativeButton").onClick.AddListener(popup.NegativeButtonClicked);
        return SceneKit.Wire(popup);
    }

    // The help and instruction popups share their message window's layout.
    static void MessageWindow(Transform root)
    {
        At<RectTransform>(root, "MessageBG");
        At<TextMeshProUGUI>(root, "MessageBG/HeaderText");
        At<Image>(root, "MessageBG/InstructionImage");
        At<RectTransform>(root, "MessageBG/ArrowPosition");
        At<Image>(root, "MessageBG/ArrowPosition/BasicArrow");
        At<Image>(root, "MessageBG/ArrowPosition/ArcArrow");
    }

    public static HelpPopupUI HelpPopup()
    {
        var go = EngineHost.CreatePrefab("HelpPopupUI");
        go.AddComponent<RectTransform>();
        MessageWindow(go.transform);
        At<TextMeshProUGUI>(go.transform, "MessageBG/Scroll View/Viewport/Content/BodyText");
        return SceneKit.Wire(go.AddComponent<HelpPopupUI>());
    }

    public static InstructionPopupUI InstructionPopup()
    {
        var go = EngineHost.CreatePrefab("InstructionPopupUI");
        go.AddComponent<RectTransform>();
        MessageWindow(go.transform);
        At<TextMeshProUGUI>(go.transform, "MessageBG/BodyText");
        At<TextMeshProUGUI>(go.transform, "MessageBG/TapText");
        return SceneKit.Wire(go.AddComponent<InstructionPopupUI>());
    }

    public static OpenItemPackUI OpenItemPack()
    {
        var go = EngineHost.CreatePrefab("OpenItemPackUI");
        go.AddComponent<RectTransform>();
        var ui = go.AddComponent<OpenItemPackUI>();
        ui.content = At<RectTransform>(go.transform, "Content");
        ui.upperList = At<HorizontalLayoutGroup>(ui.content, "UpperList");
        ui.lowerList = At<HorizontalLayoutGroup>(ui.content, "LowerList");
        ui.buttonGroup = At<RectTransform>(ui.content, "ButtonGroup").gameObject;
        ui.closeButton = At<Button>(ui.buttonGroup.transform, "CloseButton");
        ui.rebuyButton = At<Button>(ui.buttonGroup.transform, "RebuyButton");
        ui.rebuyButtonLabel = At<TextMeshProUGUI>(ui.rebuyButton.transform, "Label");
        ui.rebuyButton.onClick.AddListener(ui.ReBuy);
        ui.adButton = At<Button>(ui.buttonGroup.transform, "AdButton");
        ui.clouds = At<MainMenuBackgroundClouds>(go.transform, "Clouds"); // its three images are its children
        foreach (var name in new[] { "backgroundImage1", "backgroundImage2", "backgroundImage3" }) At<Image>(ui.clouds.transform, name);
        return SceneKit.Wire(ui);
    }

    public static PopupChangePasswordUI ChangePasswordPopup()
    {
        var go = EngineHost.CreatePrefab("PopupChangePasswordUI");
        go.AddComponent<RectTransform>();
        var ui = go.AddComponent<PopupChangePasswordUI>();
        ui.newPasswordIndicator = At<MainMenuIndicator>(go.transform, "New Password Indicator");
        ui.reEnterPasswordIndicator = At<MainMenuIndicator>(go.transform, "Re-enter Password Indicator");
        SceneKit.Wire(ui);
        Indicator(ui.newPasswordIndicator.transform);
        Indicator(ui.reEnterPasswordIndicator.transform);
        return ui;
    }

    static void Indicator(Transform indicator)
    {
        At<Image>(indicator, "Positive");
        At<Image>(indicator, "Negative");
    }

    // The rename / recovery email / login popup of the account page.
    public static GameObject AccountPopup()
    {
        var go = EngineHost.CreatePrefab("PopupAccount");
        go.AddComponent<RectTransform>();
        var root = go.transform;
        At<Image>(root, "Background");
        At<RectTransform>(root, "Popup");
        var popup = go.AddComponent<MainMenuAccountPopup>();
        popup.labelTitle = At<TextMeshProUGUI>(root, "Popup/Title");
        popup.groupLogin = At(root, "Popup/Group Login");
        Fields(popup.groupLogin.transform, "Input TextField Name", "Input TextField Password");
        popup.groupSendRecovery = At(root, "Popup/Group Send Recovery");
        Fields(popup.groupSendRecovery.transform, "Input TextField Email");
        popup.groupSetName = At(root, "Popup/Group Set Name");
        Fields(popup.groupSetName.transform, "Input TextField Name", "Input TextField Password", "Input TextField Password 2");
        Indicator(At<MainMenuIndicator>(popup.groupSetName.transform, "Password Indicator").transform);
        Indicator(At<MainMenuIndicator>(popup.groupSetName.transform, "Password 2 Indicator").transform);
        popup.groupSetRecoveryEmail = At(root, "Popup/Group Set Recovery Email");
        Fields(popup.groupSetRecoveryEmail.transform, "Input TextField Email", "Input TextField Email 2");
        Indicator(At<MainMenuIndicator>(popup.groupSetRecoveryEmail.transform, "Email Indicator").transform);
        Indicator(At<MainMenuIndicator>(popup.groupSetRecoveryEmail.transform, "Email 2 Indicator").transform);
        popup.buttonPositive = PopupButton(root, "Popup/Button Positive", "Image/Label").gameObject;
        popup.buttonNegative = At<Button>(root, "Popup/Button Negative").gameObject;
        SceneKit.Wire(popup);
        return go;
    }

    static void Fields(Transform group, params string[] names)
    {
        foreach (var name in names) At<TMP_InputField>(group, name);
    }

    // The pooled main menu popups (buy pack, not enough gems/space, random items, message, accept).
    public static GameObject Popup(string name) => MenuPopup(EngineHost.CreatePrefab(name)).gameObject;

    // The shop's own windows live in the scene under the shop. The shop sets them up while they are
    // hidden, so their description is a plain label, with no scroll to fit to it.
    public static MainMenuPopup ShopWindow(Transform shop, string name)
    {
        var popup = MenuPopup(SceneKit.Object(name, shop));
        UnityEngine.Object.DestroyImmediate(popup.scrollRectDescription);
        popup.scrollRectDescription = null;
        return popup;
    }

    static MainMenuPopup MenuPopup(GameObject go)
    {
        go.AddComponent<RectTransform>();
        var root = go.transform;
        At<Image>(root, "Background");
        var popup = go.AddComponent<MainMenuPopup>();
        popup.popup = At<RectTransform>(root, "Popup").gameObject;
        popup.labelTitle = At<TextMeshProUGUI>(root, "Popup/Title");
        popup.labelSubtitle1 = At<TextMeshProUGUI>(root, "Popup/Subtitle1");
        popup.labelSubtitle2 = At<TextMeshProUGUI>(root, "Popup/Subtitle2");
        popup.scrollRectDescription = At<ScrollRect>(root, "Popup/Description");
        popup.scrollRectDescription.content = At<RectTransform>(root, "Popup/Description/Content");
        popup.labelDescription = At<TextMeshProUGUI>(root, "Popup/Description/Content/Label");
        popup.buttonPositive = PopupButton(root, "Popup/Button Positive").gameObject;
        At(popup.buttonPositive.transform, "Image/Group/Diamond Icon");
        popup.buttonNegative = PopupButton(root, "Popup/Button Negative").gameObject;
        PopupButton(root, "Popup/Button1", "Label");
        PopupButton(root, "Popup/Button2", "Label");
        popup.closeButton = At<Button>(root, "Popup/Close Button").gameObject;
        popup.closeButton.GetComponent<Button>().onClick.AddListener(popup.CloseButtonClicked);
        popup.popupIcon = At<Image>(root, "Popup/Icon");
        popup.scrollRect = At<ScrollRect>(root, "Popup/Items").gameObject;
        popup.horizontalObject = At<HorizontalLayoutGroup>(root, "Popup/Items/Content");
        popup.horizontalObject.gameObject.AddComponent<ContentSizeFitter>();
        popup.scrollRect.GetComponent<ScrollRect>().content = (RectTransform)popup.horizontalObject.transform;
        popup.gridObject = At<GridLayoutGroup>(root, "Popup/Grid").gameObject;
        popup.gridGroup = popup.gridObject;
        popup.coverImageObj = At<Image>(root, "Popup/Cover").gameObject;
        popup.toolTip = At<ShowOverUI>(root, "Popup/ToolTip").gameObject;
        popup.prefabItemPackPlaceholder = ItemPackPlaceholder();
        return SceneKit.Wire(popup);
    }

    public static GameObject PlanetButton(string name)
    {
        var button = Ui<Button>(name);
        At<Image>(button.transform, "Group/Planet");
        At<TextMeshProUGUI>(button.transform, "Group/Text Title");
        At<TextMeshProUGUI>(button.transform, "Group/Text Count");
        button.gameObject.AddComponent<MainMenuPlanetButtonScript>();
        return button.gameObject;
    }

    public static GameObject ShopButton(string name) => Once(name, () =>
    {
        var button = Ui<Button>(name);
        var root = button.transform;
        At<Image>(root, "Group/Item Background/Mask Area/Image Local");
        At<RawImage>(root, "Group/Item Background/Mask Area/Image Web");
        foreach (var part in new[] { "Diamonds", "Items", "VIP" }) At<Image>(root, "Main Background/" + part);
        At<TextMeshProUGUI>(root, "Bottom/Amount");
        var script = SceneKit.Wire(button.gameObject.AddComponent<MainMenuShopButtonScript>());
        script.adImageOpen.AddComponent<Image>();
        return button.gameObject;
    });

    public static GameObject ItemPackPlaceholder() => Once("ItemPackPlaceholder", () =>
    {
        var button = Ui<Button>("ItemPackPlaceholder");
        var slot = button.gameObject.AddComponent<MainMenuItemPackPlaceholder>();
        slot.icon = At<Image>(button.transform, "Icon").gameObject;
        slot.iconShadow = At<Image>(button.transform, "IconShadow").gameObject;
        SceneKit.Wire(slot);
        return button.gameObject;
    });

    // The random item card of an opened pack: icon, its shadow and the amount label.
    public static GameObject RandomItemButton()
    {
        var button = Ui<Button>("ButtonShopRandomItem");
        button.image = button.gameObject.AddComponent<Image>();
        At<Image>(button.transform, "Icon");
        At<Image>(button.transform, "IconShadow");
        At<TextMeshProUGUI>(button.transform, "Label");
        var script = SceneKit.Wire(button.gameObject.AddComponent<MainMenuRandomItemScript>());
        script.flare_flashwhenRare.AddComponent<Image>();
        return button.gameObject;
    }

    // A news item of the size's layout (1: picture, title and short text; 2: picture with title and
    // footer; 3: a card that flips to its long text).
    public static GameObject NewsItem(int size)
    {
        var button = Ui<Button>("ButtonNewsItem" + size + "x3");
        var root = button.transform;
        ((RectTransform)root).sizeDelta = new Vector2(800f, 300f * size);
        if (size == 3)
        {
            At<TextMeshProUGUI>(root, "Group/Content Front/Title");
            At<Image>(root, "Group/Content Front/Group/Image Local");
            At<RawImage>(root, "Group/Content Front/Group/Image Web");
            At<TextMeshProUGUI>(root, "Group/Content Front/Corner Front/Label");
            At<TextMeshProUGUI>(root, "Group/Content Back/Long Text");
            At<Image>(root, "Group/Corner Back");
        }
        else
        {
            At<TextMeshProUGUI>(root, "Title");
            At<TextMeshProUGUI>(root, size == 1 ? "Footer Text" : "Group/Text Group/Footer Text");
            if (size == 1) At<TextMeshProUGUI>(root, "Short Text");
            At<Image>(root, "Item Background/Mask Area/Image Local");
            At<RawImage>(root, "Item Background/Mask Area/Image Web");
        }
        var item = button.gameObject.AddComponent<MainMenuNewsButtonScript>();
        item.size = size;
        SceneKit.Wire(item);
        return button.gameObject;
    }

    // The bubble that points at a field with its error.
    public static GameObject HelperBubble() => Once("HelperBubble", () =>
    {
        var bubble = Ui<MainMenuTextBubbleScript>("HelperBubble");
        At<TextMeshProUGUI>(bubble.transform, "Label");
        return bubble.gameObject;
    });

    // A shop image animation (art: one blank frame).
    public static MainMenuShopLogic.StoreImageAnimation.StoreImageAnimationConf ShopAnimation(string id)
    {
        return new MainMenuShopLogic.StoreImageAnimation.StoreImageAnimationConf { ID = id, frames = new[] { new Sprite() } };
    }

    public static MainMenuHelpTopicButtonScript HelpTopicButton()
    {
        var button = Ui<Button>("HelpTopicButton");
        At<Image>(button.transform, "Image");
        At<TextMeshProUGUI>(button.transform, "Title");
        At<TextMeshProUGUI>(button.transform, "Description");
        At<RectTransform>(button.transform, "Background");
        return SceneKit.Wire(button.gameObject.AddComponent<MainMenuHelpTopicButtonScript>());
    }
}
