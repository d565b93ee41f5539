// The main menu scene as its scene file holds it: the camera and event system (disabled until the
// title scene merges into this one), the canvas with its content area, bottom bar, pages, popups,
// back button and account bar, the MainMenuLogic object with its fields and the pool manager with
// its prefabs. One method a page.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class MainMenuScene
{
    public static void Build()
    {
        MainMenuPrefabs.Clear();
        var camera = SceneKit.Add<Camera>("Main Camera", tag: "MainCamera");
        camera.gameObject.AddComponent<AudioListener>().enabled = false;
        SceneKit.Add<EventSystem>("EventSystem").enabled = false;

        var canvas = Canvas();
        var content = MainMenuPrefabs.At<MainMenuContent>(canvas, "ContentArea");

        var logic = SceneKit.Object("MainMenuLogic").AddComponent<MainMenuLogic>();
        logic.canvas = canvas;
        logic.mainMenuContent = content;
        logic.mainMenuBottomBar = BottomBar(content.transform);
        logic.transformPopups = MainMenuPrefabs.At<RectTransform>(canvas, "Popups");
        logic.transformHelperBubbles = MainMenuPrefabs.At<RectTransform>(canvas, "HelperBubbles");
        logic.accountInfoBar = AccountInfoBar(MainMenuPrefabs.At(canvas, "AccountInfoBar"));
        logic.backButton = MainMenuPrefabs.At<Button>(canvas, "BackButton").gameObject;
        logic.backButton.GetComponent<Button>().onClick.AddListener(logic.BackButtonClicked);
        logic.blackVeilPrefab = MainMenuPrefabs.BlackVeil();
        logic.loadingScreenPrefab = Prefabs.LoadingScreen();
        logic.prefabHelperBubble = MainMenuPrefabs.HelperBubble();

        logic.mainMenuNews = News(content.transform);
        logic.mainMenuPersonal = Personal(content.transform);
        logic.mainMenuWorlds = Worlds(content.transform);
        logic.mainMenuWorldsSubMenuActiveWorlds = Page<MainMenuWorldsSubMenuActiveWorlds>(content.transform, "ActiveWorlds", true);
        logic.mainMenuWorldsSubMenuRecentlyVisited = Page<MainMenuWorldsSubMenuRecentlyVisited>(content.transform, "RecentlyVisited", true);
        logic.mainMenuWorldsSubMenuMyWorlds = MyWorlds(content.transform);
        logic.mainMenuWorldsSubMenuWorldOfTheWeek = WorldOfTheWeek(content.transform);
        logic.mainMenuWorldsSubMenuHelp = Help(content.transform);
        logic.mainMenuSocial = Social(content.transform);
        logic.mainMenuShop = Shop(MainMenuPrefabs.At(canvas, "Shop"));
        logic.mainMenuShop.accountInfo = logic.accountInfoBar;
        logic.mainMenuShopLogic = logic.mainMenuShop.GetComponent<MainMenuShopLogic>();

        Popups(logic);
        SceneKit.Wire(logic);

        PoolManager();
        ItemArt();
    }

    static Transform Canvas()
    {
        var canvas = SceneKit.Add<Canvas>("Canvas");
        canvas.gameObject.AddComponent<CanvasScaler>().referenceResolution = new Vector2(Screen.width, Screen.height);
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        return canvas.transform;
    }

    // Canvas/ContentArea/BottomBar: a button a page.
    static MainMenuBottomBar BottomBar(Transform content)
    {
        var bar = MainMenuPrefabs.At<MainMenuBottomBar>(content, "BottomBar");
        foreach (var name in new[] { "ButtonNews", "ButtonAccount", "ButtonWorlds", "ButtonSocial", "ButtonShop" })
        {
            var button = MainMenuPrefabs.At<Button>(bar.transform, name);
            button.image = button.gameObject.AddComponent<Image>();
        }
        return bar;
    }

    // The account bar over the pages (name, gems, inventory), shown by the shop too (the world's
    // canvas holds one for its shop).
    internal static GameObject AccountInfoBar(GameObject go)
    {
        var bar = SceneKit.Wire(go.AddComponent<AccountInfoLabel>());
        bar.accountInfoText = MainMenuPrefabs.At<TextMeshProUGUI>(bar.transform, "Background/Text Account Details");
        bar.diamondsCountText = MainMenuPrefabs.At<TextMeshProUGUI>(bar.transform, "Background/Text Diamond Count");
        bar.inventoryCountInfoText = MainMenuPrefabs.At<TextMeshProUGUI>(bar.transform, "Background/Text Inventory");
        return bar.gameObject;
    }

    // A page with its Contents and the scroll list the page fills.
    static T Page<T>(Transform content, string name, bool scrollList = false) where T : BaseMenuUI
    {
        var go = MainMenuPrefabs.At(content, name);
        MainMenuPrefabs.At<RectTransform>(go.transform, "Contents");
        if (scrollList)
        {
            var scroll = MainMenuPrefabs.At<ScrollRect>(go.transform, "Contents/Scroll Group");
            scroll.content = MainMenuPrefabs.At<RectTransform>(go.transform, "Contents/Scroll Group/Content");
        }
        return SceneKit.Wire(go.AddComponent<T>());
    }

    // The news page: the feed's items are laid out in its scroll content.
    static MainMenuNews News(Transform content)
    {
        return Page<MainMenuNews>(content, "News", true);
    }

    static MainMenuPersonal Personal(Transform content)
    {
        var personal = Page<MainMenuPersonal>(content, "Personal");
        personal.buttonSelectName.AddComponent<Button>().onClick.AddListener(personal.SelectNameButtonClicked);
        personal.buttonSetEmail.AddComponent<Button>().onClick.AddListener(personal.SetEmailButtonClicked);
        MainMenuPrefabs.At<Button>(personal.transform, "Contents/ButtonLogout").onClick.AddListener(personal.LogoutButtonClicked);
        return personal;
    }

    static MainMenuWorlds Worlds(Transform content)
    {
        var worlds = Page<MainMenuWorlds>(content, "Worlds");
        // The daily bonus planet tells whether the bonus can be claimed now (glow) or when (timer).
        var dailyBonus = worlds.buttonDailyBonus.AddComponent<MainMenuDailyBonusButton>();
        dailyBonus.bgImage = MainMenuPrefabs.At<Image>(worlds.buttonDailyBonus.transform, "Planet");
        dailyBonus.iconImage = MainMenuPrefabs.At<Image>(worlds.buttonDailyBonus.transform, "Icon");
        SceneKit.Wire(dailyBonus);
        Click(worlds.buttonDailyBonus, worlds.DailyBonusButtonClicked);
        // The special event's button, shown while an event runs.
        Click(worlds.buttonSpecialEvent.gameObject, worlds.SpecialEventButtonClicked);
        worlds.buttonSpecialEvent.gameObject.SetActive(false);
        Click(worlds.buttonActiveWorlds, worlds.ActiveWorldsButtonClicked);
        Click(worlds.buttonRecentlyVisited, worlds.RecentlyVisitedButtonClicked);
        Click(worlds.buttonWorldOfTheWeek, worlds.WorldOfTheWeekButtonClicked);
        Click(worlds.buttonMyWorlds, worlds.MyWorldsButtonClicked);
        Click(worlds.buttonHelp, worlds.HelpButtonClicked);
        Click(worlds.buttonRules, worlds.RulesButtonClicked);
        Click(worlds.buttonEnterWorld, worlds.EnterWorldButtonClicked);

        // The world name field: leaving it looks the world up.
        var field = MainMenuPrefabs.At<TMP_InputField_Custom>(worlds.groupEnterWorld.transform, "Input TextField World Name");
        field.onDeselect.AddListener(text => worlds.UpdateEnterWorldInputFieldOnDeselect(field.gameObject));
        field.onEndEdit.AddListener(text => worlds.OnEnterWorldInputEnded(field.gameObject));
        return worlds;
    }

    static MainMenuWorldsSubMenuMyWorlds MyWorlds(Transform content)
    {
        var go = MainMenuPrefabs.At(content, "MyWorlds");
        MainMenuPrefabs.At<BotPopupUI>(go.transform, "Contents/BotPopupUI");
        MainMenuPrefabs.At<TextMeshProUGUI>(go.transform, "Contents/BotPopupUI/MessageBG/InfoMessage");
        return Page<MainMenuWorldsSubMenuMyWorlds>(content, "MyWorlds", true);
    }

    static MainMenuWorldsSubMenuWorldOfTheWeek WorldOfTheWeek(Transform content)
    {
        var week = Page<MainMenuWorldsSubMenuWorldOfTheWeek>(content, "WorldOfTheWeek");
        Click(week.buttonEnterWorld, week.EnterWorldButtonClicked);
        return week;
    }

    static MainMenuWorldsSubMenuHelp Help(Transform content)
    {
        var go = MainMenuPrefabs.At(content, "Help");
        MainMenuPrefabs.At<GridLayoutGroup>(go.transform, "Contents/Scroll Group/Content");
        var help = Page<MainMenuWorldsSubMenuHelp>(content, "Help", true);
        help.topicButtonPrefab = MainMenuPrefabs.HelpTopicButton();
        help.helpTitles = new[] { "Controls", "Worlds", "Locks", "Trading" }.Select(topic => new MainMenuWorldsSubMenuHelp.MainMenuHelpTopic { topic = topic, topicImage = new Sprite(), fullImage = new Sprite() }).ToArray();
        return help;
    }

    // The social page: the video (its thumbnail is the play button) and the links, in pairs that
    // appear together.
    static MainMenuSocial Social(Transform content)
    {
        var social = Page<MainMenuSocial>(content, "Social");
        Click(social.imageVideoThumbnail.gameObject, social.VideoPlayButtonClicked);
        var links = new (string, UnityEngine.Events.UnityAction)[]
        {
            ("ButtonYoutube", social.YoutubeButtonClicked), ("ButtonTwitch", social.TwitchButtonClicked),
            ("ButtonMobcrush", social.MobcrushButtonClicked), ("ButtonInstagram", social.InstagramButtonClicked),
            ("ButtonFacebook", social.FacebookButtonClicked), ("ButtonTwitter", social.TwitterButtonClicked),
            ("ButtonForums", social.ForumsButtonClicked), ("ButtonWiki", social.WikiButtonClicked)
        };
        foreach (var (name, action) in links)
        {
            var button = MainMenuPrefabs.At<Button>(social.transform, "Contents/" + name);
            button.onClick.AddListener(action);
            social.buttons.Add(button.gameObject);
        }
        return social;
    }

    // The shop page carries the shop's logic too (the world's shop menu is the same).
    internal static MainMenuShop Shop(GameObject go)
    {
        MainMenuPrefabs.At<RectTransform>(go.transform, "Contents/Foreground");
        var shop = go.AddComponent<MainMenuShop>();
        shop.title = MainMenuPrefabs.At(go.transform, "Title");
        MainMenuPrefabs.At<TextMeshProUGUI>(shop.title.transform, "Label");
        shop.closeButton = MainMenuPrefabs.At<Button>(go.transform, "CloseButton");
        shop.backButton = MainMenuPrefabs.At<Button>(go.transform, "BackButton");
        SceneKit.Wire(shop);
        shop.closeButton.onClick.AddListener(shop.CloseButtonClick);
        shop.backButton.onClick.AddListener(shop.BackButtonClick);

        var logic = go.AddComponent<MainMenuShopLogic>();
        var scroll = MainMenuPrefabs.At<ScrollRect>(go.transform, "Contents/Foreground/Scroll Group");
        logic.scrollrectShop = scroll;
        logic.transformShopGrid = scroll.content = MainMenuPrefabs.At<RectTransform>(scroll.transform, "Content");
        logic.transformShopGrid.gameObject.AddComponent<GridLayoutGroup>();
        logic.transformShopGrid.gameObject.AddComponent<ContentSizeFitter>();
        logic.spriteAnimations = ShopAnimations();
        logic.transformScrollHitArea = MainMenuPrefabs.At<RectTransform>(go.transform, "Contents/Foreground/Scroll Hit Area");
        logic.itempackBuyWindow = MainMenuPrefabs.ShopWindow(go.transform, "ItemPackBuyWindow");
        logic.itemPackContentWindow = MainMenuPrefabs.ShopWindow(go.transform, "ItemPackContentWindow");
        logic.notEnoughGemsWindow = MainMenuPrefabs.ShopWindow(go.transform, "NotEnoughGemsWindow");
        logic.notEnoughInventorySpaceWindow = MainMenuPrefabs.ShopWindow(go.transform, "NotEnoughInventorySpaceWindow");
        logic.buyVIPPackWindow = MainMenuPrefabs.ShopWindow(go.transform, "BuyVIPPackWindow");
        logic.prefabButtonShopMainCategory = MainMenuPrefabs.ShopButton("ButtonShopMainCategory");
        logic.prefabButtonShopItem = MainMenuPrefabs.ShopButton("ButtonShopItem");
        logic.prefabButtonShopItemHighlighted = MainMenuPrefabs.ShopButton("ButtonShopItemHighlighted");
        logic.prefabButtonShopSubItem = MainMenuPrefabs.ShopButton("ButtonShopSubItem");
        logic.prefabItemPackPlaceholder = MainMenuPrefabs.ItemPackPlaceholder();
        SceneKit.Wire(logic);
        return shop;
    }

    // The shop's image animations: the ad button, each VIP pack's picture and each item pack's cover.
    static MainMenuShopLogic.StoreImageAnimation.StoreImageAnimationConf[] ShopAnimations()
    {
        var list = new List<MainMenuShopLogic.StoreImageAnimation.StoreImageAnimationConf> { MainMenuPrefabs.ShopAnimation("ADShow") };
        foreach (var category in IapItems.GetFullIAPList())
            if (category.Key != "Gems")
                foreach (var item in category.Value) list.Add(MainMenuPrefabs.ShopAnimation(item.storeID + ".animated"));
        foreach (var category in ItemPacks.GetCategoryIDs())
            foreach (var pack in ItemPacks.GetItemPacksList(category)) list.Add(MainMenuPrefabs.ShopAnimation(pack.pictureURL));
        return list.ToArray();
    }

    // The popups MainMenuLogic instantiates under the canvas.
    static void Popups(MainMenuLogic logic)
    {
        logic.bluePopupUI = MainMenuPrefabs.BluePopup();
        logic.bluePopupUIForWarnings = MainMenuPrefabs.BluePopupForWarnings();
        logic.simplePopups = MainMenuPrefabs.SimpleBluePopup();
        logic.helpPopups = MainMenuPrefabs.HelpPopup();
        logic.instructionPopups = MainMenuPrefabs.InstructionPopup();
        logic.openItemPackUI = MainMenuPrefabs.OpenItemPack();
        logic.popupChangePasswordUI = MainMenuPrefabs.ChangePasswordPopup();
    }

    static void PoolManager()
    {
        var pool = ShopPool();
        pool.prefabButtonSmallPlanet = MainMenuPrefabs.PlanetButton("ButtonPlanetSmall");
        pool.prefabButtonMediumPlanet = MainMenuPrefabs.PlanetButton("ButtonPlanetMedium");
        pool.prefabButtonLargePlanet = MainMenuPrefabs.PlanetButton("ButtonPlanetLarge");
        pool.prefabPopupWithTwoButtonsAndAccept = MainMenuPrefabs.Popup("PopupWithTwoButtonsAndAccept");
        pool.prefabPopupAccount = MainMenuPrefabs.AccountPopup();
        pool.prefabHelperBubble = MainMenuPrefabs.HelperBubble();
        pool.prefabButtonNewsItem1x3 = MainMenuPrefabs.NewsItem(1);
        pool.prefabButtonNewsItem2x3 = MainMenuPrefabs.NewsItem(2);
        pool.prefabButtonNewsItem3x3 = MainMenuPrefabs.NewsItem(3);
    }

    // The pool manager with the shop's buttons, pack slots, opened items and the popups its windows
    // go back to (the world's shop uses it too).
    internal static MainMenuPoolManager ShopPool()
    {
        var pool = SceneKit.Object("MainMenuPoolManager").AddComponent<MainMenuPoolManager>();
        pool.prefabButtonShopMainCategory = MainMenuPrefabs.ShopButton("ButtonShopMainCategory");
        pool.prefabButtonShopItem = MainMenuPrefabs.ShopButton("ButtonShopItem");
        pool.prefabButtonShopItemHighlighted = MainMenuPrefabs.ShopButton("ButtonShopItemHighlighted");
        pool.prefabButtonShopSubItem = MainMenuPrefabs.ShopButton("ButtonShopSubItem");
        pool.prefabItemPackPlaceholder = MainMenuPrefabs.ItemPackPlaceholder();
        pool.prefabButtonShopRandomItem = MainMenuPrefabs.RandomItemButton();
        pool.prefabPopupWithOneButtonAndClose = MainMenuPrefabs.Popup("PopupWithOneButtonAndClose");
        pool.prefabPopupWithScrollGroup = MainMenuPrefabs.Popup("PopupWithScrollGroup");
        pool.prefabPopupWithRandomBoxes = MainMenuPrefabs.Popup("PopupWithRandomBoxes");
        pool.prefabPopupWithDescriptionAndClose = MainMenuPrefabs.Popup("PopupWithDescriptionAndClose");
        return pool;
    }

    // The art of the items the shop sells and its packs give (placeholders): a sprite for each
    // block type, each wearable and each seed, in the storages ControllerHelper finds by tag.
    static void ItemArt()
    {
        var blocks = new List<SpriteStorage.BlockSpriteArray>();
        var wearables = new List<AnimationStorage.WearableArray>();
        foreach (World.BlockType type in System.Enum.GetValues(typeof(World.BlockType)))
        {
            if (type == World.BlockType.None || (int)type >= 750 || blocks.Exists(b => b.blockType == type)) continue;
            blocks.Add(new SpriteStorage.BlockSpriteArray { blockType = type, uiSprite = new Sprite(), sprites = new[] { new Sprite() } });
            wearables.Add(new AnimationStorage.WearableArray { blockType = type, uiSprite = new Sprite(), sprites = new[] { new Sprite() }, animationHotSpots = new AnimationStorage.AnimationHotSpotArray[0] });
        }
        SceneKit.Object("Blocks_01", tag: "BlockSpriteStorage").AddComponent<SpriteStorage>().blockSprites = blocks.ToArray();
        SceneKit.Object("Animations_01", tag: "AnimationStorage").AddComponent<AnimationStorage>().wearables = wearables.ToArray();
        WorldScene.UiSprites(SceneKit.Object("UISpriteStorage", tag: "UISpriteStorage").AddComponent<UISpriteStorage>());
        var generic = SceneKit.Object("GenericSpriteStorage", tag: "GenericSpriteStorage").AddComponent<GenericStorage>();
        generic.spriteSeeds = new Sprite[64];
        for (int i = 0; i < generic.spriteSeeds.Length; i++) generic.spriteSeeds[i] = new Sprite();
    }

    static void Click(GameObject go, UnityEngine.Events.UnityAction action)
    {
        var button = go.GetComponent<Button>() ?? go.AddComponent<Button>();
        button.onClick.AddListener(action);
    }
}
