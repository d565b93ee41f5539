// From the main menu: the bottom bar's pages, the worlds menu and joining a world, the shop's gems
// and item packs; and the world's options and settings saved for the next start.
using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MainMenuTests
{
    static MainMenuLogic Logic => MainMenuLogic.GetInstance();

    static bool Visible(BaseMenuUI menu) => menu != null && menu.GetTweenState() == MenuTweenState.Visible;

    static void Press(Transform root, string path) => root.Find(path).GetComponent<Button>().Press();

    static string Text(Transform root, string path) => root.Find(path).GetComponent<TextMeshProUGUI>().text;

    // The player the server already knows, with these gems, in the main menu (no world to join on
    // connect).
    static Start MainMenu(int gems = 0)
    {
        var start = new Start("UNUSED");
        NetworkClient.joinWorldOnConnect = null;
        start.Host.GameServer.SetGems(Host.ReturningPlayerId, gems);
        Assert.True(start.RunUntil(() => SceneManager.GetActiveScene().name == SceneLoader.mainMenuSceneName && Logic != null && Settled(() => Logic.mainMenuWorlds)));
        return start;
    }

    // The page is shown and no page is moving any more (the menu takes no clicks while one does).
    static bool Settled(Func<BaseMenuUI> page) => Visible(page()) && !Logic.MenuIsAnimating() && !Logic.CheckMenusTweeningState();

    static void Open(Start start, Transform button, Func<BaseMenuUI> page)
    {
        button.GetComponent<Button>().Press();
        Assert.True(start.RunUntil(() => Settled(page), 5f));
    }

    // The back button takes one click a second.
    static void Back(Start start)
    {
        EngineHost.RunFrames(60);
        Logic.backButton.GetComponent<Button>().Press();
        Assert.True(start.RunUntil(() => Settled(() => Logic.mainMenuWorlds), 5f));
    }

    static string[] Planets(BaseMenuUI page)
    {
        var content = page.transform.Find("Contents/Scroll Group/Content");
        var names = new string[content.childCount];
        for (int i = 0; i < names.Length; i++) names[i] = Text(content.GetChild(i), "Group/Text Title");
        return names;
    }

    [Fact]
    public void BottomBarSwitchesBetweenThePages()
    {
        using (var start = MainMenu())
        {
            var bar = Logic.mainMenuBottomBar.transform;
            Open(start, bar.Find("ButtonNews"), () => Logic.mainMenuNews);
            Open(start, bar.Find("ButtonAccount"), () => Logic.mainMenuPersonal);
            Open(start, bar.Find("ButtonSocial"), () => Logic.mainMenuSocial);
            Open(start, bar.Find("ButtonShop"), () => Logic.mainMenuShop);
            Open(start, bar.Find("ButtonWorlds"), () => Logic.mainMenuWorlds);
            Assert.Equal(typeof(MainMenuWorlds), Logic.GetCurrentMenu());
            Assert.Equal(MenuTweenState.Hidden, Logic.mainMenuShop.GetTweenState());
        }
    }

    [Fact]
    public void WorldsMenuListsTheServersWorldsAndJoinsOne()
    {
        using (var start = MainMenu())
        {
            start.Host.GameServer.AddVisitedWorld(Host.ReturningPlayerId, "OLDWORLD");
            start.Host.GameServer.AddVisitedWorld(Host.ReturningPlayerId, "LASTWORLD");
            start.Host.GameServer.AddVisitor("BUSYWORLD", "OTHER");
            var worlds = Logic.mainMenuWorlds.transform;

            Open(start, worlds.Find("buttonRecentlyVisited"), () => Logic.mainMenuWorldsSubMenuRecentlyVisited);
            Assert.True(start.RunUntil(() => Planets(Logic.mainMenuWorldsSubMenuRecentlyVisited).Length == 2, 5f));
            Assert.Equal(new[] { "LASTWORLD", "OLDWORLD" }, Planets(Logic.mainMenuWorldsSubMenuRecentlyVisited));
            Back(start);

            Open(start, worlds.Find("buttonMyWorlds"), () => Logic.mainMenuWorldsSubMenuMyWorlds);
            var bot = Logic.mainMenuWorldsSubMenuMyWorlds.transform.Find("Contents/BotPopupUI");
            Assert.True(start.RunUntil(() => bot.gameObject.activeSelf, 5f)); // no favourites yet: how to add one
            Back(start);

            Open(start, worlds.Find("buttonHelp"), () => Logic.mainMenuWorldsSubMenuHelp);
            var topic = Logic.mainMenuWorldsSubMenuHelp.transform.Find("Contents/Scroll Group/Content").GetChild(0);
            Assert.Equal("Controls", Text(topic, "Title"));
            topic.GetComponent<Button>().Press();
            Assert.True(start.RunUntil(() => Visible(Logic.GetUIElementOfType<HelpPopupUI>()), 5f));
            Assert.Equal("Controls", Text(Logic.GetUIElementOfType<HelpPopupUI>().transform, "MessageBG/HeaderText"));
            Back(start);

            Open(start, worlds.Find("buttonActiveWorlds"), () => Logic.mainMenuWorldsSubMenuActiveWorlds);
            Assert.True(start.RunUntil(() => Planets(Logic.mainMenuWorldsSubMenuActiveWorlds).Length == 1, 5f));
            Assert.Equal("BUSYWORLD", Planets(Logic.mainMenuWorldsSubMenuActiveWorlds)[0]);
            Logic.mainMenuWorldsSubMenuActiveWorlds.transform.Find("Contents/Scroll Group/Content").GetChild(0).GetComponent<Button>().Press();

            Assert.True(start.RunUntil(() => SceneManager.GetActiveScene().name == SceneLoader.worldSceneName, 5f));
            Assert.Equal("BUSYWORLD", NetworkClient.currentWorld);
        }
    }

    [Fact]
    public void WorldMarkedAsFavouriteShowsInMyWorldsAfterLeavingIt()
    {
        using (var start = new Start("FAVWORLD"))
        {
            Assert.True(start.RunUntil(() => start.Host.HasArrived("FAVWORLD") && Visible(ControllerHelper.rootUI.GetUIElementOfType<GameplayUI>())));
            ControllerHelper.rootUI.GetUIElementOfType<GameplayUI>().SettingsButtonClicked();
            OptionsMenuUI options = null;
            Assert.True(start.RunUntil(() => Visible(options = ControllerHelper.rootUI.GetUIElementOfType<OptionsMenuUI>()), 5f));
            Press(options.transform, "TopGroup/ScaleGroup/FavoriteButton");
            Press(options.transform, "MidGroup/ExitWorldButton");

            Assert.True(start.RunUntil(() => SceneManager.GetActiveScene().name == SceneLoader.mainMenuSceneName && Logic != null && Settled(() => Logic.mainMenuWorlds)));
            Open(start, Logic.mainMenuWorlds.transform.Find("buttonMyWorlds"), () => Logic.mainMenuWorldsSubMenuMyWorlds);
            Assert.True(start.RunUntil(() => Planets(Logic.mainMenuWorldsSubMenuMyWorlds).Length == 1, 5f));
            Assert.Equal("FAVWORLD", Planets(Logic.mainMenuWorldsSubMenuMyWorlds)[0]);
            Assert.False(Logic.mainMenuWorldsSubMenuMyWorlds.transform.Find("Contents/BotPopupUI").gameObject.activeSelf);
        }
    }

    [Fact]
    public void WorldNameIsCheckedBeforeItIsLookedUpOrJoined()
    {
        using (var start = MainMenu())
        {
            start.Host.GameServer.AddVisitor("BUSYWORLD", "OTHER");
            var worlds = Logic.mainMenuWorlds;
            var field = worlds.groupEnterWorld.transform.Find("Input TextField World Name").GetComponent<TMP_InputField>();
            string Looked(string name)
            {
                field.text = string.Empty;
                field.Select();
                field.SimulateTyping(name);
                field.OnDeselect(null);
                start.RunUntil(() => !worlds.textmeshLabelLoading.gameObject.activeSelf, 5f);
                return worlds.textmeshLabelWorldDetails.text;
            }

            Assert.Equal(TextManager.GetText("Invalid World name!"), Looked("NO SPACES!"));
            Assert.Equal("New world.", Looked("brandnew"));
            Assert.Equal("Current visitors: 1", Looked("busyworld"));

            Logic.ClickJoinWorldFromMainMenu("NO SPACES!");
            var popup = Logic.GetUIElementOfType<BluePopupUI>();
            Assert.True(start.RunUntil(() => Visible(popup), 5f));
            Assert.Equal(TextManager.GetText("The world name you entered is not valid."), Text(popup.transform, "BodyText"));
            Assert.Equal(SceneLoader.mainMenuSceneName, SceneManager.GetActiveScene().name);

            popup.PositiveButtonClicked();
            Press(worlds.transform, "buttonEnterWorld");
            Assert.True(start.RunUntil(() => SceneManager.GetActiveScene().name == SceneLoader.worldSceneName, 5f));
            Assert.Equal("BUSYWORLD", NetworkClient.currentWorld);
        }
    }

    [Fact]
    public void AnInvalidNameTypedAfterAFoundWorldIsNotJoined()
    {
        using (var start = MainMenu())
        {
            start.Host.GameServer.AddVisitor("BUSYWORLD", "OTHER");
            var worlds = Logic.mainMenuWorlds;
            var field = worlds.groupEnterWorld.transform.Find("Input TextField World Name").GetComponent<TMP_InputField>();
            foreach (string name in new[] { "busyworld", "NO SPACES!" })
            {
                field.text = string.Empty;
                field.Select();
                field.SimulateTyping(name);
                field.OnDeselect(null);
                start.RunUntil(() => !worlds.textmeshLabelLoading.gameObject.activeSelf, 5f);
            }

            Press(worlds.transform, "buttonEnterWorld");
            var popup = Logic.GetUIElementOfType<BluePopupUI>();
            Assert.True(start.RunUntil(() => Visible(popup), 5f));
            Assert.Equal(TextManager.GetText("The world name you entered is not valid."), Text(popup.transform, "BodyText"));
            Assert.Equal(SceneLoader.mainMenuSceneName, SceneManager.GetActiveScene().name);
        }
    }

    [Fact]
    public void WorldOfTheWeekPageOpensWhenItsDataCannotBeLoaded()
    {
        using (var start = MainMenu())
        {
            start.Host.NewsServer.Stop();
            Logic.mainMenuWorlds.buttonWorldOfTheWeek.GetComponent<Button>().Press();
            var week = Logic.mainMenuWorldsSubMenuWorldOfTheWeek;
            Assert.True(start.RunUntil(() => Visible(week) && week.transform.localScale == Vector3.one, 5f), "the page stayed hidden");
        }
    }

    // The shop's page: its category buttons in the grid, in the node order of the shop.
    static Transform ShopGrid => Logic.mainMenuShopLogic.transformShopGrid;

    // Presses the grid's button and waits for the buttons that replace the grid's ones to be shown.
    static void OpenShopItem(Start start, int index, int childrenAfter)
    {
        Transform before = ShopGrid.GetChild(0);
        ShopGrid.GetChild(index).GetComponent<Button>().Press();
        Assert.True(start.RunUntil(() => ShopGrid.childCount == childrenAfter && ShopGrid.GetChild(0) != before && ShopGrid.GetChild(childrenAfter - 1).localScale == Vector3.one, 5f));
    }

    static Start Shop(int gems = 0)
    {
        var start = MainMenu(gems);
        Open(start, Logic.mainMenuBottomBar.transform.Find("ButtonShop"), () => Logic.mainMenuShop);
        Assert.True(start.RunUntil(() => ShopGrid.childCount == 3 && ShopGrid.GetChild(2).localScale == Vector3.one, 5f));
        return start;
    }

    [Fact]
    public void GemPurchaseEndsInThePurchaseFailedPopup()
    {
        using (var start = Shop())
        {
            Assert.True(DeltaDNA.DDNA.Instance.HasStarted);
            OpenShopItem(start, 0, IapItems.GetIAPCategoryList("Gems").Count);
            ShopGrid.GetChild(1).GetComponent<Button>().Press(); // the first gem pack for money

            var popup = Logic.GetUIElementOfType<BluePopupUI>();
            Assert.True(start.RunUntil(() => Visible(popup), 5f));
            Assert.Equal(MainMenuShopLogic.paymentFailedGenericTitle, Text(popup.transform, "HeaderText"));
            Assert.Equal(MainMenuShopLogic.paymentFailedGenericBody, Text(popup.transform, "BodyText"));
            Assert.Equal(0, StaticPlayer.playerData.GetGemAmount());
        }
    }

    // Shop → item packs → the first category → its first pack (the small lock, 50 gems).
    static MainMenuPopup OpenFirstPack(Start start)
    {
        OpenShopItem(start, 2, ItemPacks.GetCategoryIDs().Count);
        OpenShopItem(start, 0, ItemPacks.GetItemPacksList(ItemPacks.GetCategoryIDs()[0]).Count);
        ShopGrid.GetChild(0).GetComponent<Button>().Press();
        var window = Logic.mainMenuShopLogic.itempackBuyWindow;
        Assert.True(start.RunUntil(() => Visible(window), 5f));
        return window;
    }

    [Fact]
    public void ItemPackBoughtWithGemsGivesItsItems()
    {
        using (var start = Shop(1000))
        {
            var pack = ItemPacks.GetItemPacksList(ItemPacks.GetCategoryIDs()[0])[0];
            var errors = PlayersTests.Errors();
            var window = OpenFirstPack(start);
            Assert.Equal("Buy Small Lock", window.labelTitle.text);
            window.buttonPositive.GetComponent<Button>().Press();

            var opened = Logic.mainMenuShopLogic.itemPackContentWindow;
            Assert.True(start.RunUntil(() => Visible(opened), 5f));
            Assert.Equal(1000 - pack.priceInGems, start.Host.GameServer.GetGems(Host.ReturningPlayerId));
            Assert.True(start.RunUntil(() => StaticPlayer.playerData.GetGemAmount() == 1000 - pack.priceInGems, 5f));
            var item = pack.sureDrops[0];
            Assert.Equal(pack.sureDropAmounts[0], start.Host.GameServer.GetItemCount(Host.ReturningPlayerId, (int)item.blockType, (int)item.itemType));
            Assert.Equal(pack.sureDropAmounts[0], StaticPlayer.playerData.GetCount(item));
            Assert.Equal((1000 - pack.priceInGems).ToString(), Text(Logic.accountInfoBar.transform, "Background/Text Diamond Count"));
            Assert.Empty(errors);
        }
    }

    [Fact]
    public void ItemPackWithoutEnoughGemsOffersMoreGems()
    {
        using (var start = Shop())
        {
            OpenFirstPack(start).buttonPositive.GetComponent<Button>().Press();

            var notEnough = Logic.mainMenuShopLogic.notEnoughGemsWindow;
            Assert.True(start.RunUntil(() => Visible(notEnough), 5f));
            Assert.Equal("Not Enough Gems", notEnough.labelTitle.text);
            Assert.Equal(0, start.Host.GameServer.GetGems(Host.ReturningPlayerId));

            Transform before = ShopGrid.GetChild(0);
            notEnough.buttonPositive.GetComponent<Button>().Press(); // "Get more": the gem packs
            Assert.True(start.RunUntil(() => ShopGrid.childCount == IapItems.GetIAPCategoryList("Gems").Count && ShopGrid.GetChild(0) != before, 5f));
        }
    }

    // A start of the program that keeps its PlayerPrefs in this folder, as runs on one device do.
    // (The start made first has read its own empty settings already: they are read once a process.)
    static Start StartWithData(string worldName, string dataFolder)
    {
        var start = new Start(worldName);
        start.Host.Dispose();
        ConfigData.isOptimizationValuesLoadedFromSave = false;
        start.Host.Start(worldName, dataFolder);
        return start;
    }

    [Fact]
    public void SettingChangedInTheWorldIsSavedForTheNextStart()
    {
        string data = Path.Combine(Path.GetTempPath(), "settings-" + Guid.NewGuid().ToString("N"));
        using (var start = StartWithData("SETTINGS", data))
        {
            Assert.True(start.RunUntil(() => start.Host.HasArrived("SETTINGS") && Visible(ControllerHelper.rootUI.GetUIElementOfType<GameplayUI>())));
            Assert.False(ConfigData.muteAudio);
            Assert.True(ConfigData.useShadows);

            ControllerHelper.rootUI.GetUIElementOfType<GameplayUI>().SettingsButtonClicked();
            OptionsMenuUI options = null;
            Assert.True(start.RunUntil(() => Visible(options = ControllerHelper.rootUI.GetUIElementOfType<OptionsMenuUI>()), 5f));
            Press(options.transform, "MidGroup/SettingsButton");
            SettingsUI settings = null;
            Assert.True(start.RunUntil(() => Visible(settings = ControllerHelper.rootUI.GetUIElementOfType<SettingsUI>()), 5f));

            const string items = "GameSettingsTab/ScrollView/ItemContainer/";
            Press(settings.transform, items + "ItemGroupAudio/ItemButton"); // at once
            Assert.True(ConfigData.muteAudio);
            Assert.Equal("Off", Text(settings.transform, items + "ItemGroupAudio/ItemCurrentState"));

            Press(settings.transform, items + "ItemGroupShadows/ItemButton"); // only with the world reloaded
            Assert.True(ConfigData.useShadows);
            Press(settings.transform, "BackButton");
            var confirm = ControllerHelper.rootUI.GetUIElementOfType<BluePopupUI>();
            Assert.True(start.RunUntil(() => Visible(confirm), 5f));
            confirm.PositiveButtonClicked();
            Assert.False(ConfigData.useShadows);
            Assert.True(start.RunUntil(() => start.Host.HasArrived("SETTINGS") && ControllerHelper.rootUI != null));
        }
        using (var start = StartWithData("SETTINGS", data))
        {
            Assert.True(start.RunUntil(() => start.Host.HasArrived("SETTINGS")));
            Assert.True(ConfigData.muteAudio);
            Assert.False(ConfigData.useShadows);
        }
    }
}
