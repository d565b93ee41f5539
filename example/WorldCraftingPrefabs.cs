// The world canvas's crafting menus as their prefab files hold them (RootUI finds a menu's prefab by
// the menu's type name): the replicator with a slot a blueprint and the blueprint's shard
// requirements, the claim of the crafted item; the item and shard conversions and their claims.
// Buttons call the menus' handlers as the prefabs' persistent calls do. Also the small UI pieces the
// familiar and quest menus share (templates, buttons, progress bars, item slots).
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class WorldCraftingPrefabs
{
    internal static GameObject Template(string name, float width = 600f, float height = 500f)
    {
        var go = EngineHost.CreatePrefab(name);
        go.AddComponent<RectTransform>().sizeDelta = new Vector2(width, height);
        return go;
    }

    internal static T Ui<T>(Transform root, string path, float width = 100f, float height = 40f) where T : Component
    {
        return WorldUiPrefabs.Ui<T>(root, path, width, height);
    }

    internal static void Texts(Transform root, params string[] paths)
    {
        foreach (var path in paths) Ui<TextMeshProUGUI>(root, path, 300f, 40f);
    }

    internal static Button Button(Transform root, string path, UnityAction action = null, float width = 200f, float height = 60f)
    {
        var button = WorldUiPrefabs.ImageButton(root, path, width, height);
        if (action != null) button.onClick.AddListener(action);
        return button;
    }

    // A progress bar: the bar image it stretches is its child "ProgressBar".
    internal static Progressbar Bar(Transform root, string path, float width = 200f)
    {
        var bar = Ui<Progressbar>(root, path, width, 20f);
        bar.barImage = Ui<Image>(root, path + "/ProgressBar", width, 20f);
        return bar;
    }

    // The slot of an item list with its progress (the FAM machines' top lists).
    internal static GameObject TopLevelSlot() => TopLevelSlot("TopLevelSlot");

    static GameObject TopLevelSlot(string name)
    {
        var go = Template(name, 96f, 96f);
        var slot = go.AddComponent<TopLevelSlotWithProgress>();
        slot.slot = Ui<Image>(go.transform, "Slot", 96f, 96f);
        Ui<Button>(go.transform, "Slot").image = slot.slot;
        slot.shadow = Ui<Image>(go.transform, "Slot/Shadow", 64f, 64f);
        slot.item = Ui<Image>(go.transform, "Slot/Item", 64f, 64f);
        slot.plusIcon = Ui<Image>(go.transform, "Slot/PlusIcon", 24f, 24f);
        slot.progress = Bar(go.transform, "Progress", 90f);
        return go;
    }

    #region Replicator

    // The blueprints, a slot each in the scroll list, and the back button.
    [WorldMenu]
    static GameObject ItemReplicator()
    {
        var go = Template("ItemReplicatorUI", 900f, 700f);
        var root = go.transform;
        var ui = go.AddComponent<ItemReplicatorUI>();
        Ui<Image>(root, "PopupBG", 900f, 700f);
        Ui<Image>(root, "HeaderBG", 900f, 80f).rectTransform.localPosition = new Vector3(0f, 320f, 0f);
        Texts(root, "HeaderText");
        Ui<RectTransform>(root, "BodyBG", 860f, 560f);
        var scroll = Ui<ScrollRect>(root, "BodyBG/Scroll View", 860f, 560f);
        Ui<RectTransform>(root, "BodyBG/Scroll View/Viewport", 860f, 560f);
        scroll.content = Ui<VerticalLayoutGroup>(root, "BodyBG/Scroll View/Viewport/Content", 860f, 560f).GetComponent<RectTransform>();
        Button(root, "BackButton", ui.NegativeButtonClicked, 60f, 60f);
        ui.slotPrefab = ReplicatorSlot();
        return go;
    }

    // A blueprint: its item (or the result, once it can be made), name, shard requirements, the hint
    // and the create button.
    static GameObject ReplicatorSlot()
    {
        var go = Template("ItemReplicatorSlot", 860f, 140f);
        var root = go.transform;
        go.AddComponent<Image>();
        var slot = go.AddComponent<ItemReplicatorUISlot>();
        Button(root, "ItemSlot", slot.SlotPressed, 96f, 96f);
        Ui<Image>(root, "ItemSlot/Item", 64f, 64f);
        Ui<Image>(root, "ItemSlot/AvailableIcon", 24f, 24f);
        Texts(root, "ItemNameLabel", "StatusLabel");
        Ui<HorizontalLayoutGroup>(root, "RequirementGroup", 400f, 100f);
        Button(root, "CreateButton", slot.CreateButtonPressed);
        Texts(root, "CreateButton/CreateButtonLabel");
        slot.materialRequirementPrefab = MaterialRequirement();
        slot.enabledItemNameColor = Color.white;
        slot.disabledItemNameColor = Color.gray;
        return go;
    }

    // A required material: its sprite and shadow, and the progress towards the amount.
    static GameObject MaterialRequirement()
    {
        var go = Template("MaterialRequirement", 96f, 120f);
        var root = go.transform;
        var requirement = go.AddComponent<MaterialRequirementUI>();
        go.AddComponent<Button>().onClick.AddListener(requirement.OnPressed);
        Ui<Image>(root, "ItemShadow", 64f, 64f);
        Ui<Image>(root, "ItemSprite", 64f, 64f);
        Bar(root, "Progress", 90f);
        Texts(root, "Progress/ProgressText");
        return go;
    }

    // The crafted item: the blueprint's slot the shards fly into, then the result, and the claim button.
    [WorldMenu]
    static GameObject ClaimReplicatorItem()
    {
        var go = Template("ClaimReplicatorItemUI", 600f, 500f);
        var root = go.transform;
        var ui = go.AddComponent<ClaimReplicatorItemUI>();
        ui.background = Ui<Image>(root, "Background", 600f, 500f).rectTransform;
        ui.headerLabel = Ui<TextMeshProUGUI>(root, "HeaderLabel", 560f, 60f);
        ui.bpSlot = Ui<Image>(root, "BPSlot", 96f, 96f);
        ui.bpSlotIcon = Ui<Image>(root, "BPSlot/BPSlotIcon", 64f, 64f);
        ui.resultItemShadow = Ui<Image>(root, "ResultItemShadow", 64f, 64f);
        ui.resultItemImage = Ui<Image>(root, "ResultItemImage", 64f, 64f);
        Button(root, "ResultItemImage", ui.SlotPressed, 64f, 64f);
        ui.claimButton = Button(root, "ClaimButton", ui.OnClaimClick);
        Texts(root, "ClaimButton/ClaimButtonText");
        return go;
    }

    #endregion

    #region Conversions

    // From items (left, with the amount) to one item (right): the texts, the two slots, the convert
    // and close buttons; the sprites of the unknown shard of each rarity.
    [WorldMenu]
    static GameObject ConvertItems()
    {
        var go = Template("ConvertItemsUI");
        var ui = go.AddComponent<ConvertItemsUI>();
        ui.genericConvertAnimationBG = Ui<Image>(go.transform, "GenericConvertAnimationBG", 560f, 200f).gameObject;
        ui.unknownConvertAnimationBG = Ui<Image>(go.transform, "UnknownConvertAnimationBG", 560f, 200f).gameObject;
        ConversionWindow(go.transform, ui, ui.DoConvert, ui.DoCancel, ui.LeftSlotPressed, ui.RightSlotPressed);
        return go;
    }

    [WorldMenu]
    static GameObject ConvertShards()
    {
        var go = Template("ConvertShardsUI");
        var ui = go.AddComponent<ConvertShardsUI>();
        ConversionWindow(go.transform, ui, ui.DoConvert, ui.DoCancel, ui.LeftSlotPressed, ui.RightSlotPressed);
        return go;
    }

    // The conversion menus' fields by name (titleTextMesh, fromItemImage, ...), the buttons calling
    // their handlers.
    static void ConversionWindow(Transform root, BaseMenuUI ui, UnityAction convert, UnityAction cancel, UnityAction left, UnityAction right)
    {
        var type = ui.GetType();
        void Set(string field, Object value) => type.GetField(field).SetValue(ui, value);
        Set("titleTextMesh", Ui<TextMeshProUGUI>(root, "TitleText", 560f, 60f));
        Set("descriptionTextMesh", Ui<TextMeshProUGUI>(root, "DescriptionText", 560f, 80f));
        Set("fromItemShadow", Ui<Image>(root, "FromSlot/FromItemShadow", 64f, 64f));
        Set("fromItemImage", Ui<Image>(root, "FromSlot/FromItemImage", 64f, 64f));
        Set("fromAmountText", Ui<TextMeshProUGUI>(root, "FromSlot/FromAmountText", 90f, 30f));
        Set("toItemShadow", Ui<Image>(root, "ToSlot/ToItemShadow", 64f, 64f));
        Set("toItemImage", Ui<Image>(root, "ToSlot/ToItemImage", 64f, 64f));
        Set("toAmountText", Ui<TextMeshProUGUI>(root, "ToSlot/ToAmountText", 90f, 30f));
        foreach (var sprite in new[] { "uncommonUnknownShard", "rareUnknownShard", "ultraRareUnknownShard" })
        {
            Set(sprite, WorldPrefabs.Art(32, 32));
        }
        Button(root, "FromSlot", left, 96f, 96f);
        Button(root, "ToSlot", right, 96f, 96f);
        Button(root, "ConvertButton", convert);
        Set("buttonTextMesh", Ui<TextMeshProUGUI>(root, "ConvertButton/ButtonText", 200f, 60f));
        Button(root, "CloseButton", cancel, 60f, 60f);
    }

    [WorldMenu]
    static GameObject ConvertItemsClaim()
    {
        var go = Template("ConvertItemsClaimUI");
        var ui = go.AddComponent<ConvertItemsClaimUI>();
        ClaimWindow(go.transform, ui, ui.OnClaimClick, ui.SlotPressed);
        return go;
    }

    [WorldMenu]
    static GameObject ConvertShardsClaim()
    {
        var go = Template("ConvertShardsClaimUI");
        var ui = go.AddComponent<ConvertShardsClaimUI>();
        ClaimWindow(go.transform, ui, ui.OnClaimClick, ui.SlotPressed);
        return go;
    }

    // The claim of a conversion: the background the items fly in, the header, the result and the
    // claim button.
    static void ClaimWindow(Transform root, BaseMenuUI ui, UnityAction claim, UnityAction slot)
    {
        var type = ui.GetType();
        void Set(string field, Object value) => type.GetField(field).SetValue(ui, value);
        Set("background", Ui<Image>(root, "Background", 600f, 500f).rectTransform);
        Set("headerLabel", Ui<TextMeshProUGUI>(root, "HeaderLabel", 560f, 60f));
        Set("resultItemShadow", Ui<Image>(root, "ResultItemShadow", 64f, 64f));
        Set("resultItemImage", Ui<Image>(root, "ResultItemImage", 64f, 64f));
        Button(root, "ResultItemImage", slot, 64f, 64f);
        var claimButton = Button(root, "ClaimButton", claim);
        Texts(root, "ClaimButton/ClaimButtonText");
        if (type.GetField("claimButton") != null) Set("claimButton", claimButton);
    }

    #endregion
}
