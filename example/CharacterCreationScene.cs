// The character creation scene as its scene file holds it: an Updater (it lets ControllerHelper find
// this scene's UISpriteStorage with the flags, then removes itself beside the title's), the camera and
// event system that TitleScreenLogic.AllowSceneChange switches on after the merge, the canvas with the
// CharacterCreationUI (gender, skin tone, accept), the country menu and the legal text popup, and the
// CharacterCreationLogic object. Buttons carry the listeners the scene file gives them.
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class CharacterCreationScene
{
    public static void Build()
    {
        var updater = SceneKit.Object("Updater", tag: "Updater").AddComponent<Updater>();
        updater.audioManagerPrefab = Prefabs.AudioManager();
        updater.networkClientPrefab = Prefabs.NetworkClient();
        updater.userIdentPrefab = Prefabs.UserIdent();

        var storage = SceneKit.Add<UISpriteStorage>("UISpriteStorage", tag: "UISpriteStorage");
        storage.fullFlags = CharacterCreationPrefabs.FullFlags();

        var camera = SceneKit.Add<Camera>("CharacterCreaterMainCamera", tag: "MainCamera");
        camera.gameObject.AddComponent<AudioListener>().enabled = false;
        SceneKit.Add<EventSystem>("EventSystem").enabled = false;

        var canvas = SceneKit.Add<Canvas>("Canvas").transform;
        var menu = Menu(canvas);
        menu.flagSelectionMenu = CountryMenu(SceneKit.Object("CountrySelection", canvas));
        menu.legalTextPopup = LegalTextPopup(canvas);
        menu.blackVeil = SceneKit.Path<Image>(canvas, "BlackVeil");

        var logic = SceneKit.Object("CharacterCreationLogic").AddComponent<CharacterCreationLogic>();
        logic.loadingScreenPrefab = Prefabs.LoadingScreen();
        logic.playerRenderingForUIPrefab = CharacterCreationPrefabs.PlayerRenderingForUI();
        logic.characterCreationMenu = menu;
    }

    static CharacterCreationUI Menu(Transform canvas)
    {
        var menu = SceneKit.Object("CharacterCreationMenu", canvas).AddComponent<CharacterCreationUI>();
        var root = menu.transform;
        var male = Gender(root, "SelectMale", -200f);
        var female = Gender(root, "SelectFemale", 200f);
        male.onClick.AddListener(() => menu.SelectGenderClicked(male.gameObject));
        female.onClick.AddListener(() => menu.SelectGenderClicked(female.gameObject));
        menu.malePlayerImage = male.transform.Find("CharacterImage").GetComponent<Image>();
        menu.femalePlayerImage = female.transform.Find("CharacterImage").GetComponent<Image>();
        SceneKit.Path<Image>(root, "SelectionArrow");

        var scroll = SceneKit.Path(root, "SkintoneScroll").AddComponent<ScrollRect>();
        scroll.viewport = SceneKit.Path<RectTransform>(scroll.transform, "Viewport");
        scroll.viewport.sizeDelta = new Vector2(800f, 100f);
        scroll.content = (RectTransform)SceneKit.Path<GridLayoutGroup>(scroll.transform, "Viewport/Content").transform;
        SceneKit.Path<Image>(scroll.content, "SkinSelectionFrame");
        menu.skintoneGraphic = new Sprite();
        menu.skintoneMaterial = new Material(Shader.Find("UI/HueSaturationBrightnessTint"));

        SceneKit.Path<Button>(root, "AcceptButton").onClick.AddListener(menu.SkinColorSelected);
        return menu;
    }

    static Button Gender(Transform root, string name, float x)
    {
        var button = SceneKit.Path<Button>(root, name);
        button.transform.localPosition = new Vector3(x, 0f, 0f);
        SceneKit.Path(button.transform, "Glow");
        SceneKit.Path<Image>(button.transform, "CharacterStand");
        SceneKit.Path<Image>(button.transform, "CharacterImage");
        return button;
    }

    // The flags' grid and its highlight; the world's player info opens it as a menu too.
    internal static CountrySelectionUI CountryMenu(GameObject go)
    {
        var menu = go.AddComponent<CountrySelectionUI>();
        SceneKit.Path<Button>(menu.transform, "BackButton");
        SceneKit.Path<TextMeshProUGUI>(menu.transform, "BackButtonText");
        menu.grid = SceneKit.Path<GridLayoutGroup>(menu.transform, "Flags/Grid");
        ((RectTransform)menu.grid.transform).sizeDelta = new Vector2(1000f, 0f);
        menu.grid.cellSize = new Vector2(100f, 70f);
        menu.grid.spacing = new Vector2(10f, 10f);
        menu.selectionHighlight = SceneKit.Path<Image>(menu.transform, "SelectionHighlight");
        return menu;
    }

    // A button popup: the accept button and the two link buttons (terms of service, privacy policy).
    static MainMenuPopup LegalTextPopup(Transform canvas)
    {
        var popup = SceneKit.Object("LegalTextPopup", canvas).AddComponent<MainMenuPopup>();
        popup.popup = SceneKit.Path(popup.transform, "Popup");
        popup.labelDescription = SceneKit.Path<TextMeshProUGUI>(popup.popup.transform, "Description");
        popup.buttonPositive = SceneKit.Path<Button>(popup.popup.transform, "AcceptButton").gameObject;
        SceneKit.Path<TextMeshProUGUI>(popup.buttonPositive.transform, "Image/Group/Label");
        SceneKit.Path<TextMeshProUGUI>(popup.popup.transform, "Button1/Label");
        SceneKit.Path<TextMeshProUGUI>(popup.popup.transform, "Button2/Label");
        SceneKit.Path<Button>(popup.popup.transform, "Button1");
        SceneKit.Path<Button>(popup.popup.transform, "Button2");
        return popup;
    }
}
