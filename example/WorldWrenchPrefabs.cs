// The world canvas's wrench menus as their prefab files hold them (RootUI finds a menu's prefab by
// the menu's type name): the settings of each world item the wrench opens (signs, doors, portals,
// locks with their rights and kick/ban lists, storages and gift boxes, music, torches, traps, fans,
// rules, quest NPCs, spawners, boards, radios, altars), the lock conversion, and the world scene's
// object pool with the helper bubble that the portal menu's field checks point with. Each button
// calls its menu's handler, as the prefab's persistent call holds it.
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class WorldWrenchPrefabs
{
    static GameObject Template(string name, float width = 600f, float height = 400f)
    {
        var go = EngineHost.CreatePrefab(name);
        go.AddComponent<RectTransform>().sizeDelta = new Vector2(width, height);
        return go;
    }

    static T At<T>(Transform root, string path) where T : Component => WorldUiPrefabs.Ui<T>(root, path, 200f, 60f);

    static Button Button(Transform root, string path, UnityAction action = null)
    {
        var button = WorldUiPrefabs.ImageButton(root, path, 200f, 60f);
        if (action != null) button.onClick.AddListener(action);
        return button;
    }

    // A button whose handler takes the button's own object (a list row's check box, a direction).
    static Button ButtonWithItself(Transform root, string path, MonoBehaviour target, string method)
    {
        var button = Button(root, path);
        button.onClick.AddListener(WrenchCall.On(button.gameObject, target, method, button.gameObject).Invoke);
        return button;
    }

    static void Texts(Transform root, params string[] paths)
    {
        foreach (var path in paths) At<TextMeshProUGUI>(root, path);
    }

    // An input field with the text it shows as its child "Text".
    static T Field<T>(Transform root, string path) where T : TMP_InputField
    {
        var field = At<T>(root, path);
        At<Image>(root, path);
        field.textComponent = At<TextMeshProUGUI>(root, path + "/Text");
        return field;
    }

    static TMP_InputField Field(Transform root, string path) => Field<TMP_InputField>(root, path);

    // The accept and cancel buttons with their texts.
    static void AcceptCancel(Transform root, string positive, UnityAction accept, string negative, UnityAction cancel)
    {
        Button(root, positive, accept);
        Button(root, negative, cancel);
        Texts(root, "PositiveText", "NegativeText");
    }

    #region Signs, doors and portals

    [WorldMenu]
    static GameObject ItemSign()
    {
        var go = Template("ItemSignUI");
        var ui = go.AddComponent<ItemSignUI>();
        var root = go.transform;
        AcceptCancel(root, "PositiveButton", ui.PositiveButtonClicked, "NegativeButton", ui.NegativeButtonClicked);
        Texts(root, "HeaderText", "BodyText", "LimitText");
        var field = Field(root, "MessageInputField");
        field.onEndEdit.AddListener(WrenchCall.On(field.gameObject, ui, nameof(ItemSignUI.ParseEmojisAndSetText), null).InvokeWith);
        field.onSelect.AddListener(WrenchCall.On(field.gameObject, ui, nameof(ItemSignUI.ConvertSpriteTagsToNativeEmojis), null).InvokeWith);
        return go;
    }

    // Four arrows to point the sign with, and the frame around the chosen one.
    [WorldMenu]
    static GameObject ItemArrowSign()
    {
        var go = Template("ItemArrowSignUI");
        var ui = go.AddComponent<ItemArrowSignUI>();
        var root = go.transform;
        AcceptCancel(root, "PositiveButton", ui.PositiveButtonClicked, "NegativeButton", ui.NegativeButtonClicked);
        Texts(root, "HeaderText", "BodyText");
        for (int i = 1; i <= 4; i++)
        {
            ButtonWithItself(root, "ArrowScaleGroup/ArrowSignButton" + i, ui, nameof(ItemArrowSignUI.ArrowSignButtonClicked)).transform.localPosition = new Vector3(i * 80f, 0f, 0f);
            At<Image>(root, "ArrowScaleGroup/ArrowSignShadowImage" + i);
            At<Image>(root, "ArrowScaleGroup/ArrowSignImage" + i);
        }
        At<Image>(root, "ArrowScaleGroup/Selection");
        return go;
    }

    [WorldMenu]
    static GameObject ItemDoor()
    {
        var go = Template("ItemDoorUI");
        var ui = go.AddComponent<ItemDoorUI>();
        var root = go.transform;
        AcceptCancel(root, "PositiveButton", ui.PositiveButtonClicked, "NegativeButton", ui.NegativeButtonClicked);
        Button(root, "OpenToggleButton", ui.ToggleButtonClicked);
        Texts(root, "HeaderText", "OpenText");
        return go;
    }

    // The portal's name, the world and entry point it leads to, its own entry point and the lock
    // toggle; each field is checked when its edit ends.
    [WorldMenu]
    static GameObject PortalMenu()
    {
        var go = Template("PortalMenuUI");
        var ui = go.AddComponent<PortalMenuUI>();
        var root = go.transform;
        AcceptCancel(root, "PositiveButton", ui.OkButtonClicked, "NegativeButton", ui.CancelButtonClicked);
        Button(root, "OpenToggleButton", ui.LockedButtonClicked);
        Texts(root, "HeaderText", "OpenText");
        var name = Field(root, "PortalNameInputfield");
        name.onEndEdit.AddListener(WrenchCall.On(name.gameObject, ui, nameof(PortalMenuUI.ParseEmojisAndSetText), null).InvokeWith);
        name.onSelect.AddListener(WrenchCall.On(name.gameObject, ui, nameof(PortalMenuUI.ConvertSpriteTagsToNativeEmojis), null).InvokeWith);
        var world = Field(root, "TargetWorldInputfield");
        world.onEndEdit.AddListener(WrenchCall.On(world.gameObject, ui, nameof(PortalMenuUI.ValidateTargetWorld), world).InvokeWith);
        foreach (var id in new[] { "ThisIDInputField", "TargetIDInputField" })
        {
            var field = Field(root, id);
            field.onEndEdit.AddListener(WrenchCall.On(field.gameObject, ui, nameof(PortalMenuUI.ValidatePortalID), field).InvokeWith);
        }
        return go;
    }

    [WorldMenu]
    static GameObject PortalIDPopup()
    {
        var go = Template("PortalIDPopupUI");
        var ui = go.AddComponent<PortalIDPopupUI>();
        var root = go.transform;
        AcceptCancel(root, "PositiveButton", ui.OkButtonClicked, "NegativeButton", ui.CancelButtonClicked);
        Texts(root, "HeaderText");
        Field<TMP_InputField_Custom>(root, "PortalNameInputfield");
        return go;
    }

    // The helper bubble the world's menus point at a field with, kept by the scene's object pool.
    [WorldScenePart]
    static void ObjectPool()
    {
        if (GameObject.Find("ObjectPool") != null) return;
        var pool = SceneKit.Object("ObjectPool").AddComponent<MainMenuPoolManager>();
        var bubble = Template("HelperBubble", 300f, 80f);
        bubble.AddComponent<Image>();
        bubble.AddComponent<WorldHelperBubble>();
        At<TextMeshProUGUI>(bubble.transform, "Label");
        pool.prefabHelperBubble = bubble;
    }

    #endregion

    #region Locks

    [WorldMenu]
    static GameObject ItemLockWorld()
    {
        var go = Template("ItemLockWorldUI");
        var ui = go.AddComponent<ItemLockWorldUI>();
        var root = go.transform;
        AcceptCancel(root, "PositiveButton", ui.PositiveButtonClicked, "NegativeButton", ui.NegativeButtonClicked);
        Button(root, "OpenToggleButton", ui.OpenToggleButtonClicked);
        Button(root, "PunchingToggleButton", ui.PunchingButtonClicked);
        Button(root, "EditRightsButton", ui.EditRightsButtonClicked);
        Button(root, "BanKickButton", ui.BanKickVisitorsButtonClicked);
        Button(root, "TakeWorldKeyButton", ui.TakeWorldKeyButtonClicked);
        Texts(root, "HeaderText", "RightsHeaderText", "RightsText", "EditRightsText", "OpenText", "PunchingText");
        return go;
    }

    [WorldMenu]
    static GameObject ItemLockSmall()
    {
        var go = Template("ItemLockSmallUI");
        var ui = go.AddComponent<ItemLockSmallUI>();
        var root = go.transform;
        AcceptCancel(root, "PositiveButtonX", ui.PositiveButtonClicked, "NegativeButtonX", ui.NegativeButtonClicked);
        Button(root, "OpenToggleButton", ui.OpenToggleButtonClicked);
        Button(root, "IgnoreEmptyToggleButton", ui.IgnoreEmptyToggleButtonClicked);
        Button(root, "EditRightsButton", ui.EditRightsButtonClicked);
        Texts(root, "HeaderText", "RightsHeaderText", "RightsText", "EditRightsText", "OpenText", "IgnoreEmptyText");
        return go;
    }

    // The players who may build: a row a player, copied from the cloneable one; the row's check box
    // button gives or takes the rights.
    [WorldMenu]
    static GameObject LockRights()
    {
        var go = Template("LockRightsUI");
        var ui = go.AddComponent<LockRightsUI>();
        var root = go.transform;
        AcceptCancel(root, "PositiveButton", ui.PositiveButtonClicked, "NegativeButton", ui.NegativeButtonClicked);
        Texts(root, "HeaderText");
        At<Image>(root, "PopupBG");
        At<Image>(root, "HeaderBG");
        At<Image>(root, "WrenchIcon");
        At<Image>(root, "BodyBG");
        const string element = "BodyBG/Viewport/Content/CloneableElement";
        At<VerticalLayoutGroup>(root, "BodyBG/Viewport/Content");
        At<Image>(root, element + "/BG");
        At<Image>(root, element + "/PlayerFace");
        Texts(root, element + "/Name", element + "/Location", element + "/Owner", element + "/TextRights");
        At<Image>(root, element + "/CheckBoxBG");
        At<Image>(root, element + "/CheckBox");
        ButtonWithItself(root, element + "/ButtonRights", ui, nameof(LockRightsUI.RightsButtonClicked));
        return go;
    }

    // The visitors to kick or ban, a tab each: a row a visitor, copied from the cloneable one, and
    // the check box that takes them all.
    [WorldMenu]
    static GameObject LockBanKick()
    {
        var go = Template("LockBanKickUI");
        var ui = go.AddComponent<LockBanKickUI>();
        var root = go.transform;
        ui.tabBgLight = WorldPrefabs.Art();
        ui.tabBgDark = WorldPrefabs.Art();
        AcceptCancel(root, "PositiveButton", ui.PositiveButtonClicked, "NegativeButton", ui.NegativeButtonClicked);
        Texts(root, "HeaderText", "TextKickBanAll");
        ButtonWithItself(root, "ButtonKickBanAll", ui, nameof(LockBanKickUI.KickBanAllButtonClicked));
        At<Image>(root, "CheckBoxBGKickBanAll");
        At<Image>(root, "CheckBoxKickBanAll");
        At<Image>(root, "HeaderBG");
        At<Image>(root, "WrenchIcon");
        At<Image>(root, "PopupBG");
        Button(root, "PopupBG/KickHeaderBG", ui.KickTabClicked);
        Button(root, "PopupBG/BanHeaderBG", ui.BanTabClicked);
        Texts(root, "PopupBG/KickHeaderBG/KickTitle", "PopupBG/BanHeaderBG/BanTitle");
        At<Image>(root, "PopupBG/BodyBG");
        const string element = "PopupBG/BodyBG/Viewport/Content/CloneableElement";
        At<VerticalLayoutGroup>(root, "PopupBG/BodyBG/Viewport/Content");
        At<Image>(root, element + "/BG");
        At<Image>(root, element + "/PlayerFace");
        Texts(root, element + "/Name", element + "/Owner", element + "/TextKickBan");
        At<Image>(root, element + "/CheckBoxBGKickBan");
        At<Image>(root, element + "/CheckBoxKickBan");
        ButtonWithItself(root, element + "/ButtonKickBan", ui, nameof(LockBanKickUI.KickBanButtonClicked));
        return go;
    }

    // Locks turned into others: the pictures of each conversion, the lock that flies out when the
    // server has made it, and the convert button.
    [WorldMenu]
    static GameObject CompressWorldLock()
    {
        var go = Template("CompressWorldLockUI");
        go.AddComponent<CanvasGroup>();
        var ui = SceneKit.Wire(go.AddComponent<CompressWorldLockUI>());
        var root = go.transform;
        Button(root, "ConvertButton", ui.DoCompressDecompress);
        Button(root, "CloseButton", ui.DoCancel);
        return go;
    }

    #endregion

    #region Storages and gift boxes

    // The storage's slots (copies of the item slot) in the blue box, and the close button.
    [WorldMenu]
    static GameObject ItemStorage()
    {
        var go = Template("ItemStorageUI");
        var ui = go.AddComponent<ItemStorageUI>();
        var root = go.transform;
        At<Image>(root, "PopupBG");
        At<Image>(root, "PopupBG/BodyBG");
        At<Image>(root, "PopupBG/BodyBG/StorageBlueBG");
        At<Image>(root, "PopupBG/BodyBG/StorageBlueBG/StorageScaleGroup/SelectionBorder");
        Button(root, "PopupBG/PositiveButton", ui.PositiveButtonClicked);
        Texts(root, "PopupBG/HeaderText", "PopupBG/PositiveText");
        return go;
    }

    // The prize box's one slot, the amount a visitor takes at once and the close button.
    [WorldMenu]
    static GameObject ItemGiftBox()
    {
        var go = Template("ItemGiftBoxUI");
        var ui = go.AddComponent<ItemGiftBoxUI>();
        var root = go.transform;
        At<Image>(root, "PopupBG");
        Texts(root, "PopupBG/HeaderText", "PopupBG/BodyText", "PopupBG/SetAmountLabel");
        Button(root, "PopupBG/SetAmountButton", ui.SetAmountButtonPressed);
        At<Image>(root, "PopupBG/SelectionBorder");
        Button(root, "PopupBG/GenericUIItemSlot", ui.OnItemSlotPressed);
        SceneKit.Path<GenericUIItemSlot>(root, "PopupBG/GenericUIItemSlot");
        Texts(root, "PopupBG/GenericUIItemSlot/TapToAddText");
        Button(root, "PopupBG/PositiveButton", ui.PositiveButtonPressed);
        return go;
    }

    #endregion

    #region Item settings

    [WorldMenu]
    static GameObject ItemMusic()
    {
        var go = Template("ItemMusicUI");
        var ui = go.AddComponent<ItemMusicUI>();
        var root = go.transform;
        AcceptCancel(root, "PositiveButtonX", ui.PositiveButtonClicked, "NegativeButtonX", ui.NegativeButtonClicked);
        Button(root, "NextSongButton", ui.NextSongButtonClicked);
        Button(root, "PreviousSongButton", ui.PreviousSongButtonClicked);
        Texts(root, "HeaderText", "BodyText", "SongText");
        return go;
    }

    [WorldMenu]
    static GameObject ItemTorch()
    {
        var go = Template("ItemTorchUI");
        var ui = go.AddComponent<ItemTorchUI>();
        var root = go.transform;
        AcceptCancel(root, "PositiveButton", ui.PositiveButtonClicked, "NegativeButton", ui.NegativeButtonClicked);
        Texts(root, "HeaderText", "BodyText");
        var sides = new (string name, UnityAction action)[] { ("Left", ui.LeftTorchButtonClicked), ("Middle", ui.MiddleTorchButtonClicked), ("Right", ui.RightTorchButtonClicked) };
        for (int i = 0; i < sides.Length; i++)
        {
            Button(root, "TorchScaleGroup/Torch" + sides[i].name + "Button", sides[i].action).transform.localPosition = new Vector3(i * 80f, 0f, 0f);
            At<Image>(root, "TorchScaleGroup/Torch" + sides[i].name + "ShadowImage");
            At<Image>(root, "TorchScaleGroup/Torch" + sides[i].name + "Image");
        }
        At<Image>(root, "TorchScaleGroup/Selection");
        return go;
    }

    // The trap's four directions with their arrows, and the five launch time steps (the highlight
    // sits on the chosen one).
    [WorldMenu]
    static GameObject ItemTrap()
    {
        var go = Template("ItemTrapUI");
        var ui = go.AddComponent<ItemTrapUI>();
        var root = go.transform;
        AcceptCancel(root, "PositiveButton", ui.PositiveButtonClicked, "NegativeButton", ui.NegativeButtonClicked);
        Button(root, "CloseButton", ui.NegativeButtonClicked);
        Texts(root, "HeaderText", "BodyText", "TrapSyncText");
        for (int i = 1; i <= 4; i++)
        {
            ButtonWithItself(root, "TrapScaleGroup/TrapButton" + i, ui, nameof(ItemTrapUI.TrapButtonClicked)).transform.localPosition = new Vector3(i * 80f, 0f, 0f);
            At<Image>(root, "TrapScaleGroup/TrapShadowImage" + i);
            At<Image>(root, "TrapScaleGroup/TrapImage" + i);
        }
        foreach (var arrow in new[] { "RightArrow", "UpArrow", "DownArrow", "LeftArrow" }) At<Image>(root, "TrapScaleGroup/" + arrow);
        At<Image>(root, "TrapScaleGroup/Selection");
        var steps = new Transform[5];
        for (int i = 0; i < steps.Length; i++)
        {
            steps[i] = ButtonWithItself(root, "SyncButtons/SyncButton" + i, ui, nameof(ItemTrapUI.TrapSyncButtonClicked)).transform;
        }
        ui.syncIndexButton0Transform = steps[0];
        ui.syncIndexButton1Transform = steps[1];
        ui.syncIndexButton2Transform = steps[2];
        ui.syncIndexButton3Transform = steps[3];
        ui.syncIndexButton4Transform = steps[4];
        ui.syncIndexHighlightTransform = At<Image>(root, "SyncButtons/SyncButton0/SyncHighlight").transform;
        return go;
    }

    [WorldMenu]
    static GameObject ItemMetalFan()
    {
        var go = Template("ItemMetalFanUI");
        var ui = go.AddComponent<ItemMetalFanUI>();
        var root = go.transform;
        AcceptCancel(root, "PositiveButtonX", ui.PositiveButtonClicked, "NegativeButtonX", ui.NegativeButtonClicked);
        Button(root, "CloseButtonX", ui.NegativeButtonClicked);
        Texts(root, "HeaderText", "BodyText");
        Button(root, "MetalFanScaleGroup/MetalFanLeftButton", ui.LeftMetalFanButtonClicked);
        Button(root, "MetalFanScaleGroup/MetalFanRightButton", ui.RightMetalFanButtonClicked).transform.localPosition = new Vector3(80f, 0f, 0f);
        foreach (var image in new[] { "MetalFanLeftShadowImage", "MetalFanRightShadowImage", "MetalFanLeftImage", "MetalFanRightImage", "SelectionX" })
        {
            At<Image>(root, "MetalFanScaleGroup/" + image);
        }
        return go;
    }

    [WorldMenu]
    static GameObject ItemBattleBarrier()
    {
        var go = Template("ItemBattleBarrierUI");
        var ui = go.AddComponent<ItemBattleBarrierUI>();
        var root = go.transform;
        AcceptCancel(root, "PositiveButton", ui.PositiveButtonClicked, "NegativeButton", ui.NegativeButtonClicked);
        Button(root, "OpenToggleButton", ui.ToggleButtonClicked);
        Texts(root, "HeaderText", "BodyText", "OpenText");
        return go;
    }

    // The rule bot's three toggles: double jump, parachute and rocket allowed.
    [WorldMenu]
    static GameObject ItemRule()
    {
        var go = Template("ItemRuleUI");
        var ui = go.AddComponent<ItemRuleUI>();
        var root = go.transform;
        AcceptCancel(root, "PositiveButton", ui.PositiveButtonClicked, "NegativeButton", ui.NegativeButtonClicked);
        Button(root, "DoubleJumpToggleButton", ui.IsDoubleJumpAllowedToggleButtonClicked);
        Button(root, "ParachuteToggleButton", ui.IsParachuteAllowedToggleButtonClicked);
        Button(root, "RocketToggleButton", ui.IsRocketAllowedToggleButtonClicked);
        Texts(root, "HeaderText", "BodyText", "DoubleJumpText", "ParachuteText", "RocketText");
        return go;
    }

    // The quest NPC's facing, its quest line and its look.
    [WorldMenu]
    static GameObject ItemQuestNPC()
    {
        var go = Template("ItemQuestNPCUI");
        var ui = go.AddComponent<ItemQuestNPCUI>();
        var root = go.transform;
        AcceptCancel(root, "PositiveButton", ui.PositiveButtonClicked, "NegativeButton", ui.NegativeButtonClicked);
        Texts(root, "HeaderText", "BodyText");
        Button(root, "QuestNPCScaleGroup/QuestNPCLeftButton", ui.LeftQuestNPCButtonClicked);
        Button(root, "QuestNPCScaleGroup/QuestNPCRightButton", ui.RightQuestNPCButtonClicked).transform.localPosition = new Vector3(80f, 0f, 0f);
        foreach (var image in new[] { "QuestNPCLeftShadowImage", "QuestNPCRightShadowImage", "QuestNPCLeftImage", "QuestNPCRightImage", "SelectionX" })
        {
            At<Image>(root, "QuestNPCScaleGroup/" + image);
        }
        At<Dropdown>(root, "QuestLineDropdown");
        At<Dropdown>(root, "QuestVisualTypeDropdown");
        return go;
    }

    [WorldMenu]
    static GameObject ItemDeathCounter()
    {
        var go = Template("ItemDeathCounterUI");
        var ui = go.AddComponent<ItemDeathCounterUI>();
        var root = go.transform;
        Texts(root, "HeaderText", "BodyText");
        At<Text>(root, "DeathAmountLabel");
        Button(root, "AdjustButton", ui.AdjustButtonClicked);
        Button(root, "PositiveButton", ui.PositiveButtonClicked);
        return go;
    }

    // Five stars: the one pressed is the rating given.
    [WorldMenu]
    static GameObject ItemRatingBoard()
    {
        var go = Template("ItemRatingBoardUI");
        var ui = go.AddComponent<ItemRatingBoardUI>();
        var root = go.transform;
        Texts(root, "HeaderText", "BodyText");
        At<HorizontalLayoutGroup>(root, "RatingGroup");
        for (int i = 1; i <= 5; i++)
        {
            var star = Button(root, "RatingGroup/Star" + i);
            star.onClick.AddListener(PersistentCall.On(star.gameObject, ui, nameof(ItemRatingBoardUI.StarPressed), i).Invoke);
        }
        Button(root, "PositiveButton", ui.PositiveButtonClicked);
        return go;
    }

    [WorldMenu]
    static GameObject ItemScoreBoard()
    {
        var go = Template("ItemScoreBoardUI");
        var ui = go.AddComponent<ItemScoreBoardUI>();
        var root = go.transform;
        Texts(root, "HeaderText", "BodyLabel");
        Button(root, "ResetButton", ui.ResetButtonPressed);
        Button(root, "PositiveButton", ui.PositiveButtonPressed);
        return go;
    }

    // The radio's frequency, tuned with the slider, and a message sent at it.
    [WorldMenu]
    static GameObject ItemAmateurRadio()
    {
        var go = Template("ItemAmateurRadioUI");
        var ui = go.AddComponent<ItemAmateurRadioUI>();
        var root = go.transform;
        Texts(root, "HeaderLabel", "FrequencyLabel");
        var field = Field(root, "MessageInputField");
        field.onValueChanged.AddListener(WrenchCall.On(field.gameObject, ui, nameof(ItemAmateurRadioUI.ParseEmojisAndSetText), null).InvokeWith);
        Button(root, "TuneButton", ui.TuneButtonPressed);
        Button(root, "SendButton", ui.SendButtonPressed);
        Button(root, "NegativeButton", ui.NegativeButtonPressed);
        return go;
    }

    [WorldMenu]
    static GameObject ItemDemonAltar()
    {
        var go = Template("ItemDemonAltarUI");
        var ui = go.AddComponent<ItemDemonAltarUI>();
        Texts(go.transform, "HeaderText", "BodyText", "CloseText");
        Button(go.transform, "CloseButton", ui.CloseButtonClicked);
        return go;
    }

    #endregion

    #region Spawners

    // What a spawner may spawn: a slot a type (copied from the slot prefab) in the scroll list, and
    // the spawn point's offset.
    static void SpawnerBody(Transform root)
    {
        At<Image>(root, "HeaderBG");
        At<Image>(root, "PopupBG");
        At<Image>(root, "PopupBG/BodyBG");
        At<RectTransform>(root, "PopupBG/BodyBG/Group");
        At<RectTransform>(root, "PopupBG/BodyBG/Group/Viewport");
        At<VerticalLayoutGroup>(root, "PopupBG/BodyBG/Group/Viewport/Content");
        foreach (var offset in new[] { "OffsetX", "OffsetY" })
        {
            At<RectTransform>(root, offset);
            Field(root, offset + "/InputField");
        }
    }

    static GameObject SpawnerSlot<T>(string name, string label) where T : MonoBehaviour
    {
        var go = Template(name, 500f, 80f);
        go.AddComponent<Image>();
        var slot = go.AddComponent<T>();
        var root = go.transform;
        Texts(root, label);
        Button(root, "Wrapper/ToggleButton", (UnityAction)System.Delegate.CreateDelegate(typeof(UnityAction), slot, "ChangeToggleState"));
        var field = Field(root, "Wrapper/InputField");
        field.onEndEdit.AddListener(WrenchCall.On(field.gameObject, slot, "ParseShuffleBagValueAndSetText", null).InvokeWith);
        return go;
    }

    [WorldMenu]
    static GameObject AIEnemySpawner()
    {
        var go = Template("AIEnemySpawnerUI");
        var ui = go.AddComponent<AIEnemySpawnerUI>();
        var root = go.transform;
        SpawnerBody(root);
        AcceptCancel(root, "PositiveButton", ui.PositiveButtonClicked, "NegativeButton", ui.NegativeButtonClicked);
        root.Find("OffsetX/InputField").GetComponent<TMP_InputField>().onEndEdit.AddListener(WrenchCall.On(root.Find("OffsetX").gameObject, ui, nameof(AIEnemySpawnerUI.ParseOffsetXValueValueAndSetText), null).InvokeWith);
        root.Find("OffsetY/InputField").GetComponent<TMP_InputField>().onEndEdit.AddListener(WrenchCall.On(root.Find("OffsetY").gameObject, ui, nameof(AIEnemySpawnerUI.ParseOffsetYValueValueAndSetText), null).InvokeWith);
        ui.slotBG = WorldPrefabs.Art();
        var slot = SpawnerSlot<AIEnemySpawnerSlot>("AIEnemySpawnerSlot", "AIEnemyTypeText");
        var dropdown = At<TMP_Dropdown>(slot.transform, "Wrapper/Dropdown");
        dropdown.onValueChanged.AddListener(WrenchCall.On(dropdown.gameObject, slot.GetComponent<AIEnemySpawnerSlot>(), nameof(AIEnemySpawnerSlot.AIEnemyDirectionChanged), null).InvokeWith);
        ui.aiEnemySpawnerSlotPrefab = slot;
        return go;
    }

    [WorldMenu]
    static GameObject BlockSpawner()
    {
        var go = Template("BlockSpawnerUI");
        var ui = go.AddComponent<BlockSpawnerUI>();
        var root = go.transform;
        SpawnerBody(root);
        Texts(root, "HeaderBG/HeaderText");
        AcceptCancel(root, "PositiveButton", ui.PositiveButtonClicked, "NegativeButton", ui.NegativeButtonClicked);
        root.Find("OffsetX/InputField").GetComponent<TMP_InputField>().onEndEdit.AddListener(WrenchCall.On(root.Find("OffsetX").gameObject, ui, nameof(BlockSpawnerUI.ParseOffsetXValueValueAndSetText), null).InvokeWith);
        root.Find("OffsetY/InputField").GetComponent<TMP_InputField>().onEndEdit.AddListener(WrenchCall.On(root.Find("OffsetY").gameObject, ui, nameof(BlockSpawnerUI.ParseOffsetYValueValueAndSetText), null).InvokeWith);
        ui.slotBG = WorldPrefabs.Art();
        ui.blockSpawnerSlotPrefab = SpawnerSlot<BlockSpawnerSlot>("BlockSpawnerSlot", "BlockTypeText");
        return go;
    }

    #endregion
}

// A persistent call as a prefab's UI event holds it when the handler takes an object (the button
// pressed, the field edited) or nothing: the script it calls, the method and the object it passes.
public class WrenchCall : MonoBehaviour
{
    public MonoBehaviour target;
    public string method;
    public Object argument;

    public static WrenchCall On(GameObject go, MonoBehaviour target, string method, Object argument)
    {
        var call = go.AddComponent<WrenchCall>();
        call.target = target;
        call.method = method;
        call.argument = argument;
        return call;
    }

    public void Invoke()
    {
        var handler = target.GetType().GetMethod(method);
        handler.Invoke(target, handler.GetParameters().Length == 0 ? new object[0] : new object[] { argument });
    }

    // For the events that pass a value (a field's text, a dropdown's index): the call ignores it.
    public void InvokeWith(string value) => Invoke();

    public void InvokeWith(int value) => Invoke();
}
