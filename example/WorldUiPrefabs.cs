// The world scene's UI prefabs, built once per run as templates: the menus RootUI spawns by type
// (GameplayUI with its inventory and chat drawers and on-screen buttons, ShowOverUI), the belt and
// slot prefabs the inventory copies, the black veil, the tap-and-hold ring, the world item texts
// and the world buttons. UI objects are RectTransforms along their whole path, as in the prefabs.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Marks a static, parameterless method of the start: [WorldMenu] builds a menu prefab that RootUI
// spawns in the world scene; [WorldScenePart] adds objects to the world scene as it is built.
[AttributeUsage(AttributeTargets.Method)]
public sealed class WorldMenuAttribute : Attribute
{
    public static IEnumerable<System.Reflection.MethodInfo> Builders() => Marked(typeof(WorldMenuAttribute));

    internal static IEnumerable<System.Reflection.MethodInfo> Marked(Type attribute)
    {
        foreach (var type in typeof(WorldMenuAttribute).Assembly.GetTypes())
            foreach (var method in type.GetMethods(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
                if (method.IsDefined(attribute, false)) yield return method;
    }
}

[AttributeUsage(AttributeTargets.Method)]
public sealed class WorldScenePartAttribute : Attribute
{
    public static IEnumerable<System.Reflection.MethodInfo> Builders() => WorldMenuAttribute.Marked(typeof(WorldScenePartAttribute));
}

public static class WorldUiPrefabs
{
    static readonly Dictionary<string, GameObject> made = new Dictionary<string, GameObject>();

    public static void Clear() => made.Clear();

    static GameObject Once(string name, Func<GameObject> build)
    {
        GameObject go;
        if (!made.TryGetValue(name, out go) || go == null) made[name] = go = build();
        return go;
    }

    // The UI object at a path under root, every object on the way a RectTransform.
    public static RectTransform Rect(Transform root, string path, float width = 0f, float height = 0f)
    {
        Transform at = root;
        foreach (string name in path.Split('/'))
        {
            Transform next = at.Find(name);
            if (next == null) next = SceneKit.Object(name, at).transform;
            if (!(next is RectTransform)) next = next.gameObject.AddComponent<RectTransform>();
            at = next;
        }
        var rect = (RectTransform)at;
        if (width > 0f || height > 0f) rect.sizeDelta = new Vector2(width, height);
        return rect;
    }

    // The component at a UI path, added where it is missing (engine UI components only: they have
    // nothing to fill in).
    public static T Ui<T>(Transform root, string path, float width = 0f, float height = 0f) where T : Component
    {
        var rect = Rect(root, path, width, height);
        return rect.GetComponent<T>() ?? rect.gameObject.AddComponent<T>();
    }

    // One of the game's UI scripts at a path, its fields left to the caller.
    public static T Script<T>(Transform root, string path) where T : Component
    {
        var rect = Rect(root, path);
        return rect.GetComponent<T>() ?? rect.gameObject.AddComponent<T>();
    }

    internal static GameObject Template(string name, float width = 0f, float height = 0f)
    {
        var go = EngineHost.CreatePrefab(name);
        var rect = go.AddComponent<RectTransform>();
        rect.sizeDelta = new Vector2(width, height);
        return go;
    }

    // A button drawn by the image on its own object (its target graphic).
    public static Button ImageButton(Transform root, string path, float width, float height)
    {
        var image = Ui<Image>(root, path, width, height);
        var button = Ui<Button>(root, path);
        button.image = image;
        return button;
    }

    // An image button with an icon and a notification badge.
    static Button IconButton(Transform root, string path, float size = 96f)
    {
        var button = ImageButton(root, path, size, size);
        Ui<Image>(root, path + "/Icon", size * 0.6f, size * 0.6f);
        Ui<Image>(root, path + "/Notification", size * 0.3f, size * 0.3f).gameObject.SetActive(false);
        return button;
    }

    // A drawer's pull button: its two arrows and the hitbox that grows when the drawer is closed.
    static Button DrawButton(Transform parent)
    {
        var button = IconButton(parent, "UIDrawerButtonX", 96f);
        Ui<Image>(button.transform, "ArrowOne", 32f, 32f);
        Ui<Image>(button.transform, "ArrowBoth", 32f, 32f);
        Rect(button.transform, "ButtonHitbox", 96f, 96f);
        return button;
    }

    #region Menus

    // The menus RootUI spawns by type; a prefab's name is its type's name. Menus built elsewhere
    // in the start are the static builders marked [WorldMenu].
    public static GameObject[] Menus()
    {
        var menus = new List<GameObject> { GameplayUI(), ShowOverUI(), InstructionPopupUI(), ActionPopupUI(), SliderUI(), PopupUI(), ItemInfoUI(),
            OptionsPrefabs.OptionsMenu(), OptionsPrefabs.Settings(), MainMenuPrefabs.BluePopup().gameObject };
        // The shop in the world: the shop, inventory space for gems, the not-enough-gems popup.
        menus.AddRange(new[] { WorldShopPrefabs.Shop(), WorldShopPrefabs.InventoryShop(), WorldShopPrefabs.BuyMoreGems() });
        foreach (var builder in WorldMenuAttribute.Builders()) menus.Add((GameObject)builder.Invoke(null, null));
        return menus.ToArray();
    }

    // The HUD: inventory drawer, chat drawer, the buttons left and right, the move and action
    // buttons (each pressed through an EventTrigger that calls GameplayUI.OnButtonDownNew and
    // OnButtonUpNew with its UIActionButtonName) and the veil over the full inventory.
    public static GameObject GameplayUI() => Once("GameplayUI", () =>
    {
        var go = Template("GameplayUI", 1280f, 720f);
        var root = go.transform;
        var ui = go.AddComponent<GameplayUI>();
        ui.freeGemsAdImage = Ui<Image>(root, "-- Left Buttons --/FreeGemsAdX", 96f, 96f);

        var inventory = InventoryDrawer(root);
        var chat = ChatDrawer(root);
        // The buttons' click listeners, as the prefab's persistent calls hold them.
        inventory.transform.Find("UIDrawerButtonX").GetComponent<Button>().onClick.AddListener(inventory.DrawerButtonClicked);
        chat.expressionUI.transform.Find("UIDrawerButtonX").GetComponent<Button>().onClick.AddListener(chat.DrawerButtonClicked);

        IconButton(root, "-- Left Buttons --/SettingsButtonContainer/SettingsButtonX").onClick.AddListener(ui.SettingsButtonClicked);
        var achievement = Script<AchievementUnlockedNotification>(root, "-- Left Buttons --/SettingsButtonContainer/AchievementUnlockedNotification");
        Rect(root, "-- Left Buttons --/SettingsButtonContainer/AchievementUnlockedNotification", 300f, 96f);
        Ui<Image>(achievement.transform, "AchievementIcon", 64f, 64f);
        IconButton(root, "-- Left Buttons --/PlayerListsButtonX").onClick.AddListener(ui.PlayerListsButtonClicked);
        IconButton(root, "-- Left Buttons --/ShopAndGemsButtonX").onClick.AddListener(ui.ShopAndGemsButtonClicked);
        Ui<TextMeshProUGUI>(root, "-- Left Buttons --/GemsAmount", 200f, 40f);

        IconButton(root, "-- Right Buttons --/ChatButtonX");
        IconButton(root, "-- Right Buttons --/ExpressionsButtonX").onClick.AddListener(ui.ExpressionsButtonClicked);
        IconButton(root, "-- Right Buttons --/ZoomButtonX").onClick.AddListener(ui.ZoomButtonClicked);

        ControlButton(ui, root, "MoveAndActionButtonsParent/-- Movement Buttons --/LeftMoveButtonX", UIActionButtonName.MoveLeftButton);
        ControlButton(ui, root, "MoveAndActionButtonsParent/-- Movement Buttons --/RightMoveButtonX", UIActionButtonName.MoveRightButton);
        ControlButton(ui, root, "MoveAndActionButtonsParent/-- Action Buttons --/JumpButtonX", UIActionButtonName.JumpButton);
        ControlButton(ui, root, "MoveAndActionButtonsParent/-- Action Buttons --/ActionButtonX", UIActionButtonName.UseButton);

        Ui<Image>(root, "FullInventoryVeil", 1280f, 720f).color = new Color(0f, 0f, 0f, 0.5f);
        WorldHudPrefabs.Layout(root);
        return go;
    });

    static void ControlButton(GameplayUI ui, Transform root, string path, UIActionButtonName name)
    {
        var button = Ui<Image>(root, path, 160f, 160f);
        Ui<Button>(root, path).image = button;
        Ui<Image>(root, path + "/Icon", 96f, 96f);
        Ui<Text>(root, path + "/Label");
        var trigger = button.gameObject.AddComponent<EventTrigger>();
        var down = new EventTrigger.Entry { eventID = EventTriggerType.PointerDown };
        down.callback.AddListener(PersistentCall.On(button.gameObject, ui, nameof(global::GameplayUI.OnButtonDownNew), (int)name).Invoke);
        var up = new EventTrigger.Entry { eventID = EventTriggerType.PointerUp };
        up.callback.AddListener(PersistentCall.On(button.gameObject, ui, nameof(global::GameplayUI.OnButtonUpNew), (int)name).Invoke);
        trigger.triggers.Add(down);
        trigger.triggers.Add(up);
    }

    // The inventory drawer: the full inventory's scroll grid and the trade overlay above it.
    static InventoryControl InventoryDrawer(Transform root)
    {
        var drawer = Rect(root, "-- Inventory Drawer --/InventoryDrawer", 1000f, 100f);
        var control = drawer.gameObject.AddComponent<InventoryControl>();
        DrawButton(drawer);
        Ui<Image>(drawer, "FullInventory/FullInventoryBG", 1000f, 400f);
        Ui<ScrollRect>(drawer, "FullInventory/Scroll View", 1000f, 400f);
        Rect(drawer, "FullInventory/Scroll View/Viewport", 1000f, 400f);
        Ui<GridLayoutGroup>(drawer, "FullInventory/Scroll View/Viewport/Content", 1000f, 400f);
        // The slot the others were cloned from stays first in the grid, switched off.
        Rect(drawer, "FullInventory/Scroll View/Viewport/Content/Item Cloneable", 96f, 96f).gameObject.SetActive(false);
        Rect(drawer, "TradeOverlay", 1000f, 300f);
        foreach (var side in new[] { "OwnTradeItems", "PartnerTradeItems" })
        {
            Script<TradeOverlayUI>(drawer, "TradeOverlay/" + side);
            Ui<Image>(drawer, "TradeOverlay/" + side + "/OverlayBG", 480f, 200f);
            Ui<TextMeshProUGUI>(drawer, "TradeOverlay/" + side + "/OverlayBG/InfoGraphics/StatusText", 300f, 40f);
            for (int i = 1; i <= TradeOverlayUI.numberOfButtons; i++)
            {
                Ui<Image>(drawer, "TradeOverlay/" + side + "/OverlayBG/InfoGraphics/Confirmed" + i + "Pos", 32f, 32f);
                Rect(drawer, "TradeOverlay/" + side + "/OverlayBG/Slot" + i + "Pos", 96f, 96f).localPosition = new Vector3((i - 2.5f) * 100f, 0f, 0f);
            }
            Ui<Image>(drawer, "TradeOverlay/" + side + "/OverlayBG/SelectionBorder", 96f, 96f);
        }
        ImageButton(drawer, "TradeOverlay/AcceptButton", 160f, 64f).onClick.AddListener(control.OnTradeAcceptClicked);
        ImageButton(drawer, "TradeOverlay/CancelButton", 160f, 64f).onClick.AddListener(control.OnTradeCancelClicked);
        return control;
    }

    // The chat drawer: input field and channel button, the expressions menu below them with the
    // drawer's pull button, and the chat text window behind.
    static ChatControl ChatDrawer(Transform root)
    {
        var drawer = Rect(root, "-- Chat Drawer --/ChatDrawer", 1000f, 100f);
        var control = drawer.gameObject.AddComponent<ChatControl>();
        Ui<RectMask2D>(drawer, "InputAnimationMask", 1000f, 300f);
        var talk = Ui<Image>(drawer, "InputAnimationMask/TalkBGX", 1000f, 80f).transform;
        ImageButton(talk, "ChannelButton", 120f, 80f);
        Ui<Image>(talk, "ChatInputField", 800f, 80f);
        Ui<TextMeshProUGUI>(talk, "ChatInputField/Placeholder", 780f, 80f);
        Ui<TextMeshProUGUI>(talk, "ChatInputField/Placeholder/Text", 780f, 80f);
        WorldChatPrefabs.InputField(talk);
        Ui<RectMask2D>(talk, "ExpressionsAnimationMask", 1000f, 200f);
        var expressions = Script<ExpressionsUI>(talk, "ExpressionsAnimationMask/ExpressionsBGX");
        Ui<Image>(talk, "ExpressionsAnimationMask/ExpressionsBGX", 1000f, 160f);
        DrawButton(expressions.transform);
        Ui<ScrollRect>(expressions.transform, "ScrollView", 1000f, 160f);
        expressions.viewPort = Rect(expressions.transform, "ScrollView/Viewport", 1000f, 160f);
        Ui<GridLayoutGroup>(expressions.transform, "ScrollView/Viewport/ScrollContent", 1000f, 160f);
        expressions.buttonPrefab = ExpressionButton();
        expressions.selectionRectangle = Ui<Image>(expressions.transform, "SelectionRectangle", 100f, 100f).gameObject;
        expressions.lockedNotification = Ui<CanvasGroup>(expressions.transform, "LockedNotification", 300f, 60f).gameObject;
        Ui<TextMeshProUGUI>(expressions.transform, "LockedNotification/Text", 300f, 60f);
        expressions.supportedAnimations = new ExpressionsUI.AnimationConfig[0];
        control.expressionUI = expressions;
        Rect(drawer, "ChannelSettingsGroup", 400f, 80f);

        var background = Rect(root, "-- Chat Drawer --/ChatBackgroundContainerX", 1000f, 300f);
        Ui<Image>(background, "ChatBGX", 1000f, 300f);
        Rect(background, "ChatBGX/ViewportX", 1000f, 300f);
        Rect(background, "ChatBGX/ViewportX/ContentX", 800f, 300f);
        Ui<Image>(background, "ChatBGX/ViewportX/SpeechBGX", 800f, 40f);
        WorldChatPrefabs.Window(background.Find("ChatBGX"));
        return control;
    }

    static GameObject ExpressionButton() => Once("ExpressionButton", () =>
    {
        var go = Template("ExpressionButton", 96f, 96f);
        var button = go.AddComponent<FacialExpressionButton>();
        var tap = ImageButton(go.transform, "Button", 96f, 96f);
        tap.onClick.AddListener(button.ShowFaceExpression);
        button.buttonImage = tap.image;
        button.selectedImage = Ui<Image>(go.transform, "Selected", 96f, 96f);
        button.expressionImage = Ui<Image>(go.transform, "Expression", 80f, 80f);
        button.lockedImage = Ui<Image>(go.transform, "Locked", 32f, 32f);
        button.favoriteImage = Ui<Image>(go.transform, "Favorite", 32f, 32f);
        button.bgGlow = new[] { Ui<Image>(go.transform, "Glow", 96f, 96f) };
        return go;
    });

    // The item tooltip over the inventory.
    public static GameObject ShowOverUI() => Once("ShowOverUI", () =>
    {
        var go = Template("ShowOverUI", 300f, 100f);
        go.AddComponent<ShowOverUI>();
        Ui<Image>(go.transform, "BgX", 300f, 100f);
        Ui<TextMeshProUGUI>(go.transform, "BigText", 280f, 50f);
        Ui<TextMeshProUGUI>(go.transform, "SmallText", 280f, 40f);
        return go;
    });

    // A tip over the game (the first item picked up, ...): a header, the text, an image and an
    // arrow, closed by a tap once "tap to continue" shows.
    public static GameObject InstructionPopupUI() => Once("InstructionPopupUI", () =>
    {
        var go = Template("InstructionPopupUI", 600f, 400f);
        var popup = go.AddComponent<InstructionPopupUI>();
        popup.arrowData = new InstructionPopupUI.ArrowInfo[0];
        Ui<Image>(go.transform, "MessageBG", 600f, 400f);
        Ui<TextMeshProUGUI>(go.transform, "MessageBG/HeaderText", 560f, 60f);
        Ui<TextMeshProUGUI>(go.transform, "MessageBG/BodyText", 560f, 200f);
        Ui<Image>(go.transform, "MessageBG/InstructionImage", 300f, 100f);
        Ui<TextMeshProUGUI>(go.transform, "MessageBG/TapText", 560f, 40f);
        Rect(go.transform, "MessageBG/ArrowPosition", 64f, 64f);
        Ui<Image>(go.transform, "MessageBG/ArrowPosition/BasicArrow", 64f, 64f);
        Ui<Image>(go.transform, "MessageBG/ArrowPosition/ArcArrow", 64f, 64f);
        return go;
    });

    // The buttons that pop up over what was held (an inventory slot, a player): the backgrounds
    // for two to eight buttons and four peaks behind a topic and up to eight buttons with their
    // texts.
    public static GameObject ActionPopupUI() => Once("ActionPopupUI", () =>
    {
        var go = Template("ActionPopupUI", 300f, 400f);
        var popup = go.AddComponent<ActionPopupUI>();
        // Behind the buttons: the backgrounds for two to eight buttons and the peaks.
        for (int i = 2; i <= 8; i++)
        {
            Ui<Image>(go.transform, "BGfor" + i, 300f, 60f * i).rectTransform.localPosition = new Vector3(0f, 30f * i, 0f);
        }
        for (int i = 1; i <= 4; i++)
        {
            Ui<Image>(go.transform, "Peak" + i, 24f, 24f);
        }
        Ui<TextMeshProUGUI>(go.transform, "Topic", 280f, 40f);
        for (int i = 1; i <= 8; i++)
        {
            var button = ImageButton(go.transform, "Button" + i, 260f, 50f);
            button.onClick.AddListener(PersistentCall.On(button.gameObject, popup, nameof(global::ActionPopupUI.ActionPopupButtonClicked), i).Invoke);
            Ui<TextMeshProUGUI>(go.transform, "Text" + i, 260f, 50f);
        }
        return go;
    });

    // How many of an item to drop, trash or give: the item's slot, a slider and accept / cancel.
    public static GameObject SliderUI() => Once("SliderUI", () =>
    {
        var go = Template("SliderUI", 600f, 500f);
        var slider = go.AddComponent<SliderUI>();
        Rect(go.transform, "ItemSlotPosition", 96f, 96f);
        ImageButton(go.transform, "BottomItems/PositiveButton", 200f, 60f).onClick.AddListener(slider.PositiveButtonClicked);
        ImageButton(go.transform, "BottomItems/NegativeButton", 200f, 60f).onClick.AddListener(slider.NegativeButtonClicked);
        Ui<TextMeshProUGUI>(go.transform, "BottomItems/PositiveText", 200f, 60f);
        Ui<TextMeshProUGUI>(go.transform, "BottomItems/NegativeText", 200f, 60f);
        Ui<TextMeshProUGUI>(go.transform, "TopItems/HeaderText", 560f, 50f);
        Ui<Image>(go.transform, "TopItems/HeaderBG", 600f, 60f);
        Ui<TextMeshProUGUI>(go.transform, "ItemNameText", 560f, 40f);
        Ui<TextMeshProUGUI>(go.transform, "BodyText", 560f, 80f);
        Ui<Slider>(go.transform, "SliderItems/Slider", 400f, 40f);
        Ui<TextMeshProUGUI>(go.transform, "SliderItems/Slider/Handle Slide Area/Handle/FloatingAmountText", 60f, 30f);
        foreach (var text in new[] { "TargetAmountText", "YourAmountText", "DestinationText", "SourceText" })
        {
            Ui<TextMeshProUGUI>(go.transform, "SliderItems/" + text, 200f, 30f);
        }
        return go;
    });

    // An item's name, text, complexity and tier, and the seeds it is crossbred from.
    public static GameObject ItemInfoUI() => Once("ItemInfoUI", () =>
    {
        var go = Template("ItemInfoUI", 600f, 500f);
        var info = go.AddComponent<ItemInfoUI>();
        Ui<Image>(go.transform, "CrossbreedInfoBG", 560f, 120f);
        foreach (var text in new[] { "CrossbredTitle", "SeedsText", "ComplexityAndTier", "HeaderText", "InfoText" })
        {
            Ui<TextMeshProUGUI>(go.transform, text, 560f, 60f);
        }
        Ui<Image>(go.transform, "ItemSlot", 96f, 96f);
        Ui<Image>(go.transform, "SpriteShadow", 64f, 64f);
        Ui<Image>(go.transform, "SpriteIcon", 64f, 64f);
        ImageButton(go.transform, "CloseButton", 60f, 60f).onClick.AddListener(info.NegativeButtonClicked);
        ImageButton(go.transform, "NextButton", 60f, 60f).onClick.AddListener(info.NextItemButtonClicked);
        ImageButton(go.transform, "PreviousButton", 60f, 60f).onClick.AddListener(info.PreviousItemButtonClicked);
        return go;
    });

    // A message with up to three buttons (yes, no, and an action) and a close button.
    public static GameObject PopupUI() => Once("PopupUI", () =>
    {
        var go = Template("PopupUI", 600f, 400f);
        var popup = go.AddComponent<PopupUI>();
        ImageButton(go.transform, "PositiveButton", 200f, 60f).onClick.AddListener(popup.PositiveButtonClicked);
        ImageButton(go.transform, "NegativeButton", 200f, 60f).onClick.AddListener(popup.NegativeButtonClicked);
        ImageButton(go.transform, "CloseButton", 60f, 60f).onClick.AddListener(popup.NegativeButtonClicked);
        ImageButton(go.transform, "ActionButton", 200f, 60f);
        foreach (var text in new[] { "HeaderText", "BodyText", "PositiveText", "NegativeText", "ActionText" })
        {
            Ui<TextMeshProUGUI>(go.transform, text, 560f, 60f);
        }
        return go;
    });

    #endregion

    #region Inventory slots

    // The belt under the inventory drawer: where its two tool slots and the item slot go.
    public static GameObject Belt() => Once("Belt", () =>
    {
        var go = Template("Belt", 300f, 100f);
        go.AddComponent<BeltControl>();
        for (int i = 1; i <= 3; i++)
        {
            Rect(go.transform, "BeltPos" + i, 96f, 96f).localPosition = new Vector3((i - 2) * 100f, 0f, 0f);
        }
        return go;
    });

    // A tool slot on the belt (fist, wrench).
    public static GameObject MainSlot() => Once("MainSlot", () =>
    {
        var go = Template("BeltMain", 96f, 96f);
        Slot(go.transform);
        return go;
    });

    // An inventory slot: button, selection frame, the item's sprite and shadow, its usage symbol,
    // amount and new-item badge; storages use the tap-to-add text, the replicator the refresh mark.
    public static GameObject ItemSlot() => Once("ItemSlot", () =>
    {
        var go = Template("ItemSlot", 96f, 96f);
        Slot(go.transform);
        Ui<Image>(go.transform, "UsageSymbol", 24f, 24f);
        Ui<Image>(go.transform, "NewItem", 24f, 24f);
        Ui<TextMeshProUGUI>(go.transform, "TapToAddText", 90f, 30f);
        Ui<Image>(go.transform, "Refresh", 24f, 24f);
        return go;
    });

    static void Slot(Transform root)
    {
        ImageButton(root, "Button", 96f, 96f);
        Ui<Image>(root, "Selected", 96f, 96f).gameObject.SetActive(false);
        Ui<Image>(root, "SpriteShadow", 64f, 64f).rectTransform.localPosition = new Vector3(2f, -2f, 0f);
        Ui<Image>(root, "Sprite", 64f, 64f);
        Ui<TextMeshProUGUI>(root, "AmountText", 90f, 30f);
    }

    #endregion

    #region RootUI parts

    public static GameObject BlackVeil() => Once("BlackVeil", () =>
    {
        var go = Template("BlackVeil", 1280f, 720f);
        go.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0.6f);
        return go;
    });

    public static GameObject TapAndHold() => Once("TapAndHold", () =>
    {
        var go = Template("TapAndHold", 128f, 128f);
        go.AddComponent<Image>();
        go.AddComponent<TapAndHoldGesture>();
        Ui<Image>(go.transform, "Circle", 128f, 128f);
        return go;
    });

    // The parent of the texts shown over world items (tree growth times), with the text box it
    // copies.
    public static GameObject WorldItemTextParent() => Once("WorldItemTextParent", () =>
    {
        var go = Template("WorldItemTextParent");
        var texts = go.AddComponent<ShowWorldItemTextUI>();
        var box = Rect(go.transform, "WorldItemText", 200f, 60f);
        box.gameObject.AddComponent<WorldItemText>();
        Ui<Image>(box, "Bg", 200f, 60f);
        Ui<TextMeshProUGUI>(box, "Bg/TreeText", 190f, 30f);
        Ui<TextMeshProUGUI>(box, "Bg/TimeText", 190f, 30f);
        texts.textBoxToClone = box.gameObject;
        return go;
    });

    // A button floating over a block the player can use (exit, wrench, trade, lock): the bubble, the
    // button in it (the tutorial highlights it) and its icon.
    public static GameObject WorldButton() => Once("WorldButton", () =>
    {
        var go = Template("WorldButton", 96f, 96f);
        Ui<Image>(go.transform, "Bubble", 96f, 96f);
        ImageButton(go.transform, "Bubble/Button", 96f, 96f);
        Ui<Image>(go.transform, "Bubble/Icon", 64f, 64f);
        Ui<Image>(go.transform, "Arrow", 24f, 24f);
        Ui<Image>(go.transform, "MessageBG", 200f, 40f);
        Ui<TextMeshProUGUI>(go.transform, "MessageBG/MessageText", 190f, 40f);
        return go;
    });

    // A text bubble over a sign or a speaking player: the bubble that fits its text, and its arrow.
    public static GameObject TextBubble(string name) => Once(name, () =>
    {
        var go = Template(name, 200f, 80f);
        Ui<Image>(go.transform, "Bubble", 200f, 80f);
        Ui<ContentSizeFitter>(go.transform, "Bubble");
        Ui<TextMeshProUGUI>(go.transform, "Bubble/Text", 180f, 60f);
        Ui<Image>(go.transform, "Arrow", 24f, 24f);
        return go;
    });

    #endregion

    #region Selection menus

    // The skin colours and the countries to pick from, opened from the player info; each closes
    // by its back button.
    [WorldMenu]
    static GameObject CharacterColorSelection()
    {
        var go = Template("CharacterColorSelectionUI", 1000f, 600f);
        var menu = go.AddComponent<CharacterColorSelectionUI>();
        menu.grid = Ui<GridLayoutGroup>(go.transform, "Colors/Grid", 1000f, 500f);
        menu.skintoneGraphic = new Sprite();
        menu.skintoneMaterial = new Material(Shader.Find("UI/HueSaturationBrightnessTint"));
        menu.selectionImage = Ui<Image>(go.transform, "SelectionImage", 100f, 100f);
        ImageButton(go.transform, "BackButton", 200f, 60f).onClick.AddListener(menu.Close);
        Ui<TextMeshProUGUI>(go.transform, "BackButtonText", 200f, 60f);
        return go;
    }

    [WorldMenu]
    static GameObject CountrySelection()
    {
        var menu = CharacterCreationScene.CountryMenu(Template("CountrySelectionUI", 1000f, 700f));
        menu.transform.Find("BackButton").GetComponent<Button>().onClick.AddListener(menu.Close);
        return menu.gameObject;
    }

    #endregion
}

// A persistent call as a prefab's UI event holds it: the script it calls, the method and the
// number it passes (an on-screen move button's GameplayUI.OnButtonDownNew(2), an action popup's
// ActionPopupButtonClicked(1)).
public class PersistentCall : MonoBehaviour
{
    public MonoBehaviour target;
    public string method;
    public int argument;

    public static PersistentCall On(GameObject go, MonoBehaviour target, string method, int argument)
    {
        var call = go.AddComponent<PersistentCall>();
        call.target = target;
        call.method = method;
        call.argument = argument;
        return call;
    }

    public void Invoke() => target.GetType().GetMethod(method, new[] { typeof(int) }).Invoke(target, new object[] { argument });

    public void Invoke(BaseEventData eventData) => Invoke();
}
