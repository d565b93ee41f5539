// The world canvas's familiar menus as their prefab files hold them: the familiar's info (name input,
// level indicators, food progress and the feed button), the Evolverator (the familiars in a top list,
// the evolution paths and the progress of the one evolving) and the FAM food machine (the foods in a
// top list, the chosen food's requirements, production and buy-now); the rename confirmation. And
// what the world scene holds for them: the familiar rig the menus draw a familiar with
// (WorldController.familiarUIWrapper) and the familiars' art in the FamiliarStorage.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static WorldCraftingPrefabs;

public static class WorldFamiliarPrefabs
{
    [WorldScenePart]
    static void ScenePart()
    {
        GameObject.FindGameObjectWithTag("WorldController").GetComponent<WorldController>().familiarUIWrapper = FamiliarUIWrapper();
        GameObject.Find("FamiliarStorage").GetComponent<FamiliarStorage>().familiars = Storage();
    }

    // Each familiar type: two frames of art, and its idle, expression and dying animations showing them.
    public static FamiliarStorage.FamiliarArray[] Storage()
    {
        var familiars = new System.Collections.Generic.List<FamiliarStorage.FamiliarArray>();
        for (var type = FamiliarType.None + 1; type < FamiliarType.END_OF_THE_ENUM; type++)
        {
            var animations = new[] { FamiliarAnimationNames.Idle, FamiliarAnimationNames.Expression, FamiliarAnimationNames.Dying };
            familiars.Add(new FamiliarStorage.FamiliarArray
            {
                helper = type.ToString(),
                familiarType = type,
                uiSprite = WorldPrefabs.Art(32, 32),
                sprites = WorldPrefabs.Arts(2, 32, 32),
                pivots = new Vector2[2],
                eyeLidsSprite = WorldPrefabs.Art(32, 32),
                eyeLidsPivots = new Vector2[2],
                animations = Array.ConvertAll(animations, name => new FamiliarStorage.AnimationsArray
                {
                    helper = name.ToString(),
                    animation = name,
                    nextAnimation = FamiliarAnimationNames.Idle,
                    loop = name == FamiliarAnimationNames.Idle,
                    frameRate = 10,
                    spriteIndex = new[] { 0, 1 },
                    frameCount = new[] { 1, 1 }
                })
            });
        }
        return familiars.ToArray();
    }

    // The rig: a camera drawing the familiar (body and eye lids under its direction scale) into a
    // texture for a menu's image.
    static GameObject FamiliarUIWrapper()
    {
        var go = EngineHost.CreatePrefab("FamiliarUIWrapper");
        var rendering = SceneKit.Path(go.transform, "FamiliarRenderingForUI").AddComponent<FamiliarRenderingForUI>();
        rendering.renderingCamera = SceneKit.Path(go.transform, "FamiliarRenderingForUI/RenderingCamera").AddComponent<Camera>();
        rendering.renderTexture = new RenderTexture(64, 64, 0);
        rendering.renderingCamera.targetTexture = rendering.renderTexture;
        rendering.spriteRenderer = SceneKit.Path(go.transform, "FamiliarRenderingForUI/Sprite").AddComponent<SpriteRenderer>();
        rendering.followToPoint = SceneKit.Path(go.transform, "FollowToPoint/Point").transform;
        rendering.lookAtPoint = SceneKit.Path(go.transform, "LookAtPoint").transform;

        var familiar = WorldPrefabs.Bare<FamiliarAnimator>("Familiar");
        familiar.directionTransform = SceneKit.Path(familiar.transform, "WrapperDirectionScale").transform;
        familiar.bodyTransform = SceneKit.Path(familiar.transform, "WrapperDirectionScale/Body").AddComponent<SpriteRenderer>().transform;
        familiar.eyeLidsTransform = SceneKit.Path(familiar.transform, "WrapperDirectionScale/EyeLids").AddComponent<SpriteRenderer>().transform;
        rendering.familiarPrefab = familiar.gameObject;
        return go;
    }

    // A level indicator a level, filled up to the familiar's level.
    [WorldMenu]
    static GameObject FamiliarInfo()
    {
        var go = Template("FamiliarInfoUI", 700f, 600f);
        var root = go.transform;
        var ui = go.AddComponent<FamiliarInfoUI>();
        Texts(root, "HeaderLabel", "NameLabel", "RaceLabel", "AgeLabel", "EatsLabel", "FoodProgressLabel", "YouHaveLabel", "AdditionalInfoLabel");
        Ui<Image>(root, "FamiliarMainImageBG", 200f, 200f);
        Ui<Image>(root, "FamiliarMainImageBG/FamiliarMainImage", 128f, 128f);
        Ui<Image>(root, "FamiliarMainImageBG/PlusIcon", 32f, 32f);
        var nameInput = Ui<TMP_InputField>(root, "NameInput", 300f, 50f);
        nameInput.textComponent = Ui<TextMeshProUGUI>(root, "NameInput/Text", 300f, 50f);
        nameInput.onSelect.AddListener(GameObjectCall.On(nameInput.gameObject, ui, nameof(global::FamiliarInfoUI.OnNameInputSelect)).Invoke);
        nameInput.onEndEdit.AddListener(GameObjectCall.On(nameInput.gameObject, ui, nameof(global::FamiliarInfoUI.OnNameInputEnded)).Invoke);
        nameInput.onDeselect.AddListener(GameObjectCall.On(nameInput.gameObject, ui, nameof(global::FamiliarInfoUI.OnNameInputDeselect)).Invoke);
        for (int i = 1; i <= ConfigData.familiarMaxLevel; i++)
        {
            Ui<Image>(root, "LevelTextBG/LevelIndicatorContainer/Level" + i, 24f, 24f);
        }
        Ui<Image>(root, "FlyingLevelIndicator", 24f, 24f).gameObject.SetActive(false);
        Bar(root, "Progress", 300f);
        ui.feedButtonEnabledSprite = WorldPrefabs.Art(64, 64);
        ui.feedButtonDisabledSprite = WorldPrefabs.Art(64, 64);
        ui.filledLevelIndicatorSprite = WorldPrefabs.Art(16, 16);
        ui.emptyLevelIndicatorSprite = WorldPrefabs.Art(16, 16);
        Button(root, "FeedButton", ui.FeedButtonPressed, 96f, 96f);
        Ui<Image>(root, "FeedButton/FoodTypeImage", 32f, 32f);
        Button(root, "CloseButton", ui.NegativeButtonPressed, 60f, 60f);
        return go;
    }

    // The confirmation (or input) of a name: header, the texts above and below, the input or the
    // name confirmed, and accept / cancel.
    [WorldMenu]
    static GameObject SimpleInput()
    {
        var go = Template("SimpleInputUI", 600f, 400f);
        var root = go.transform;
        var ui = go.AddComponent<SimpleInputUI>();
        Texts(root, "HeaderLabel", "BodyLabelTop", "BodyLabelBottom", "ConfirmationField/ConfirmationText");
        var input = Ui<TMP_InputField>(root, "InputField", 400f, 50f);
        input.textComponent = Ui<TextMeshProUGUI>(root, "InputField/Text", 400f, 50f);
        Button(root, "PositiveButton", ui.PositiveButtonPressed);
        Button(root, "NegativeButton", ui.NegativeButtonPressed);
        Texts(root, "PositiveButton/PositiveLabel", "NegativeButton/NegativeLabel");
        return go;
    }

    // The two parts of a FAM machine's window: the top list of items (with the selection border)
    // and the body, with the close button below.
    static void MachineWindow(Transform root)
    {
        Ui<Image>(root, "PopupBG", 900f, 700f);
        Texts(root, "PopupBG/HeaderText");
        Ui<RectTransform>(root, "PopupBG/MainGroup", 860f, 620f);
        Ui<ScrollRect>(root, "PopupBG/MainGroup/ScrollBG", 860f, 140f);
        Ui<RectTransform>(root, "PopupBG/MainGroup/ScrollBG/Viewport", 860f, 140f);
        var content = Ui<HorizontalLayoutGroup>(root, "PopupBG/MainGroup/ScrollBG/Viewport/Content", 860f, 140f);
        root.Find("PopupBG/MainGroup/ScrollBG").GetComponent<ScrollRect>().content = content.GetComponent<RectTransform>();
        Ui<Image>(root, "PopupBG/MainGroup/ScrollBG/Viewport/SelectionBorder", 96f, 96f);
        Ui<Image>(root, "PopupBG/MainGroup/BodyBG", 860f, 460f);
    }

    // Progress of the machine's job: bar (with its animation), the labels and the main button
    // (gems to finish, or collect).
    static void ProgressParts(Transform root, string group)
    {
        Bar(root, group + "/Progress", 400f);
        Ui<Image>(root, group + "/Progress/ProgressBar/ProgressBarAnimation", 400f, 20f);
        Texts(root, group + "/ProductionInProgressLabel", group + "/TimeLeftTitleLabel", group + "/TimeLeftLabel", group + "/FinishNowLabel", group + "/ProductionCompleteLabel");
    }

    [WorldMenu]
    static GameObject FAMEvolverator()
    {
        var go = Template("FAMEvolveratorUI", 900f, 700f);
        var root = go.transform;
        var ui = go.AddComponent<FAMEvolveratorUI>();
        MachineWindow(root);
        const string body = "PopupBG/MainGroup/BodyBG/";
        const string crafting = body + "ProductionArea/CraftingGroup/";
        Texts(root, body + "EvolutionTitleBG/EvolutionTitleLabel", body + "ProductionArea/AdditionalInfoLabel");
        Ui<RectTransform>(root, body + "ProductionArea", 820f, 380f);
        Ui<RectTransform>(root, body + "ProductionArea/NotCraftingGroup", 820f, 380f);
        Button(root, body + "ProductionArea/NotCraftingGroup/ShopButton", ui.ShopButtonClicked);
        Ui<RectTransform>(root, crafting.TrimEnd('/'), 820f, 380f);
        Ui<Image>(root, crafting + "FamiliarMainImageBG", 200f, 200f);
        foreach (var image in new[] { "FamiliarMainImage", "PlusIcon", "SpotLightAnimated" })
        {
            Ui<Image>(root, crafting + "FamiliarMainImageBG/" + image, 128f, 128f);
        }
        foreach (var arrow in new[] { "TopArrow", "BottomArrow" })
        {
            Ui<Image>(root, crafting + "FamiliarMainImageBG/" + arrow, 64f, 32f);
            Texts(root, crafting + "FamiliarMainImageBG/" + arrow + "/ArrowLabel");
        }
        Texts(root, crafting + "FamiliarMainImageBG/LevelRequiredLabel");
        Ui<RectTransform>(root, crafting + "ProgressGroup", 500f, 200f);
        Button(root, crafting + "ProgressGroup/ProgressMainButton", ui.ProgressMainButtonClicked);
        Texts(root, crafting + "ProgressGroup/ProgressMainButton/ProgressMainButtonLabel");
        Ui<Image>(root, crafting + "ProgressGroup/ProgressMainButton/GemIcon", 24f, 24f);
        ProgressParts(root, crafting + "ProgressGroup");
        for (int i = 1; i <= 2; i++)
        {
            string container = crafting + "InfoGroup/InfoSlotContainer" + i + "/";
            Ui<Image>(root, container.TrimEnd('/'), 400f, 120f);
            Button(root, container + "Slot", null, 96f, 96f);
            Ui<Image>(root, container + "Slot/ItemShadow", 64f, 64f);
            Ui<Image>(root, container + "Slot/ItemSprite", 64f, 64f);
            Button(root, container + "PurchaseButton");
            Texts(root, container + "PurchaseButton/PurchaseButtonLabel", container + "EvolveCostLabel", container + "EvolutionNotAvailableLabel");
        }
        Button(root, "PopupBG/PositiveButton", ui.PositiveButtonPressed);
        ui.topLevelSlotPrefab = TopLevelSlot();
        return go;
    }

    [WorldMenu]
    static GameObject FFM()
    {
        var go = Template("FFMUI", 900f, 700f);
        var root = go.transform;
        var ui = go.AddComponent<FFMUI>();
        MachineWindow(root);
        const string body = "PopupBG/MainGroup/BodyBG/";
        const string icon = body + "CraftableIconArea/";
        const string production = body + "ProductionArea/";
        Ui<RectTransform>(root, icon.TrimEnd('/'), 300f, 300f);
        Ui<Image>(root, icon + "CraftableIconBG", 200f, 200f);
        Ui<Image>(root, icon + "CraftableIconBG/CraftableItemMainImage", 64f, 64f);
        Button(root, icon + "BuyNowButton", ui.BuyNowButtonPressed);
        Texts(root, icon + "BuyNowButton/BuyNowButtonLabel", icon + "BuyNowLabel");
        Ui<RectTransform>(root, icon + "BuyNowButton/Hitbox", 200f, 60f);
        Ui<HorizontalLayoutGroup>(root, icon + "MaterialAnimationGroup", 300f, 60f);
        for (int i = 1; i <= 3; i++)
        {
            string material = icon + "MaterialAnimationGroup/Material" + i;
            Ui<Image>(root, material, 48f, 48f);
            Ui<Image>(root, material + "/ItemShadow", 32f, 32f);
            Ui<Image>(root, material + "/ItemSprite", 32f, 32f);
            Ui<Image>(root, "FlyingBlock" + i, 32f, 32f);
        }
        Texts(root, body + "CraftableTitleBG/CraftableTitleLabel");
        Ui<RectTransform>(root, production.TrimEnd('/'), 500f, 300f);
        Button(root, production + "ProduceButton", ui.ProduceButtonPressed);
        Texts(root, production + "ProduceButton/ProduceButtonLabel");
        Ui<Image>(root, production + "ProduceButton/GemIcon", 24f, 24f);
        Ui<RectTransform>(root, production + "NotCraftingGroup", 500f, 200f);
        Texts(root, production + "NotCraftingGroup/TimeRequiredGroup/TimeRequiredLabel");
        Ui<RectTransform>(root, production + "CraftingGroup", 500f, 200f);
        ProgressParts(root, production + "CraftingGroup");
        Button(root, "PopupBG/PositiveButton", ui.PositiveButtonPressed);
        ui.topLevelSlotPrefab = TopLevelSlot();
        ui.materialRequirementPrefab = MaterialRequirementSlots();
        return go;
    }

    // The required items of a food in a row, copied from the cloneable element: its slot, item
    // sprite and shadow, and the progress towards the amount.
    static GameObject MaterialRequirementSlots()
    {
        var go = Template("MaterialRequirementSlots", 500f, 120f);
        go.AddComponent<HorizontalLayoutGroup>();
        var slots = go.AddComponent<MaterialRequirementSlotGridUI>();
        var element = Ui<Button>(go.transform, "Element", 100f, 120f);
        element.image = Ui<Image>(go.transform, "Element", 100f, 120f);
        Ui<Image>(element.transform, "SlotGroup", 96f, 96f);
        Ui<Image>(element.transform, "SlotGroup/ItemShadow", 64f, 64f);
        Ui<Image>(element.transform, "SlotGroup/ItemSprite", 64f, 64f);
        Bar(element.transform, "Progress", 90f);
        Texts(element.transform, "Progress/ProgressText");
        slots.clonableElement = element.gameObject;
        return go;
    }
}

// A persistent call of a UI event that passes a scene object (a name input's select and end-edit
// events call FamiliarInfoUI.OnNameInputSelect(the input's object)).
public class GameObjectCall : MonoBehaviour
{
    public MonoBehaviour target;
    public string method;
    public GameObject argument;

    public static GameObjectCall On(GameObject go, MonoBehaviour target, string method)
    {
        var call = go.AddComponent<GameObjectCall>();
        call.target = target;
        call.method = method;
        call.argument = go;
        return call;
    }

    public void Invoke(string text) => target.GetType().GetMethod(method, new[] { typeof(GameObject) }).Invoke(target, new object[] { argument });
}
