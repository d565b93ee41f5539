// Ads and analytics through their stand-ins: no ad is ever ready, so asking for one ends in
// the game's own out-of-ads popup and nothing is given; the analytics events go to the log.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AdsTests
{
    // The log's lines while the test runs.
    sealed class Log : IDisposable
    {
        public readonly List<string> Lines = new List<string>();
        readonly Action<string, LogType> record;

        public Log()
        {
            record = (text, type) => { lock (Lines) Lines.Add(text); };
            EngineHost.LogReceived += record;
        }

        public bool Has(string part) { lock (Lines) return Lines.Any(l => l.Contains(part)); }

        public void Dispose() => EngineHost.LogReceived -= record;
    }

    static bool Visible(BaseMenuUI menu) => menu != null && menu.GetTweenState() == MenuTweenState.Visible;

    static string Text(Transform root, string path) => root.Find(path).GetComponent<TextMeshProUGUI>().text;

    // The player the server knows, in the main menu's shop.
    static Start Shop()
    {
        var start = new Start("UNUSED");
        NetworkClient.joinWorldOnConnect = null;
        Assert.True(start.RunUntil(() => Logic != null && Visible(Logic.mainMenuWorlds) && !Logic.MenuIsAnimating(), 20f), "not in the main menu");
        Logic.mainMenuBottomBar.transform.Find("ButtonShop").GetComponent<Button>().Press();
        var grid = Logic.mainMenuShopLogic.transformShopGrid;
        Assert.True(start.RunUntil(() => Visible(Logic.mainMenuShop) && !Logic.MenuIsAnimating() && grid.childCount == 3 && grid.GetChild(2).localScale == Vector3.one, 5f), "no shop");
        return start;
    }

    static MainMenuLogic Logic => MainMenuLogic.GetInstance();

    [Fact]
    public void FreeItemPackForAnAdIsRefusedWithTheOutOfAdsPopup()
    {
        using (var log = new Log())
        using (var start = Shop())
        {
            // The player's data came: the analytics recorded the gems logged in with.
            Assert.True(log.Has("DDNA: event loginGems"));

            // The pack window as its opener sets it up, for a pack given free for an ad.
            // (The parser leaves every pack's ad support at none: the pack is marked here.)
            var packs = ItemPacks.GetItemPacksList(ItemPacks.GetCategoryIDs()[0]);
            var pack = packs[0];
            pack.adSupportType = ItemPacks.AdSupportType.FREE_WITH_AD;
            packs[0] = pack;
            try
            {
                var window = UnityEngine.Object.Instantiate(AdsPrefabs.BuyItempackUI()).GetComponent<BuyItempackUI>();
                window.Init(Logic.canvas, Screen.width, Screen.height);
                window.SetupForMainMenu();
                var node = new ShopNode(301, TextManager.GetItemPackTitle(pack.id), TextManager.GetItemPackDesc(pack.id), pack.id, string.Empty, string.Empty, null, false, pack.priceInGems, 0, 0, true);
                node.AddPackItems(pack.sureDrops);
                window.SetupItemPackContent(new List<PlayerData.InventoryKey>(pack.sureDrops), new List<byte>(pack.sureDropAmounts), node);
                window.ShowMenu();
                Assert.True(start.RunUntil(() => Visible(window), 2f), "no item pack window");
                Assert.True(window.adButton.gameObject.activeSelf);
                Assert.Equal(TextManager.GetText("Free with ad!"), window.adButtonText.text);

                // No ad is ready: the window goes, the out-of-ads popup comes, and no pack.
                window.adButton.Press();
                var popup = Logic.GetUIElementOfType<BluePopupUI>();
                Assert.True(start.RunUntil(() => Visible(popup), 2f), "no out-of-ads popup");
                Assert.Equal(MainMenuShopLogic.outOfAdsTitle, Text(popup.transform, "HeaderText"));
                Assert.NotEqual(MenuTweenState.Visible, window.GetTweenState());
                Assert.True(log.Has("UnityAdsManager: no ad ready for FREE_ITEMPACK"));
                Assert.False(DeltaDNAHelper.Instance.IsWatchingAd());
                Assert.Equal(0, StaticPlayer.playerData.GetCount(pack.sureDrops[0]));
                Assert.Equal(0, start.Host.GameServer.GetItemCount(Host.ReturningPlayerId, (int)pack.sureDrops[0].blockType, (int)pack.sureDrops[0].itemType));

                // Shown again, the window's close button reports its use.
                Assert.True(start.RunUntil(() => window.GetTweenState() == MenuTweenState.Hidden, 2f));
                window.ShowMenu();
                Assert.True(start.RunUntil(() => Visible(window), 2f), "no item pack window");
                window.closeButton.Press();
                Assert.True(log.Has("DDNA: event uiInteraction {UILocation=BuyItempackUI, UIAction=Close, UIName=CloseButton, UIType=Button}"));
            }
            finally
            {
                pack.adSupportType = ItemPacks.AdSupportType.NONE;
                packs[0] = pack;
            }
        }
    }

    [Fact]
    public void FreeGemsForAnAdInTheShopAreRefusedWithTheOutOfAdsPopup()
    {
        using (var log = new Log())
        using (var start = Shop())
        {
            var grid = Logic.mainMenuShopLogic.transformShopGrid;
            // Gems: the first button is the free gems for an ad.
            Transform before = grid.GetChild(0);
            grid.GetChild(0).GetComponent<Button>().Press();
            Assert.True(start.RunUntil(() => grid.childCount == IapItems.GetIAPCategoryList("Gems").Count && grid.GetChild(0) != before && grid.GetChild(0).localScale == Vector3.one, 5f), "no gems page");
            grid.GetChild(0).GetComponent<Button>().Press();

            // The ad service has no ad to give: the out-of-ads popup, and no gems.
            var popup = Logic.GetUIElementOfType<BluePopupUI>();
            Assert.True(start.RunUntil(() => Visible(popup), 5f), "no out-of-ads popup");
            Assert.Equal(MainMenuShopLogic.outOfAdsTitle, Text(popup.transform, "HeaderText"));
            Assert.True(log.Has("DDNA: engagement InGameShop answered with no parameters"));
            Assert.Equal(0, StaticPlayer.playerData.GetGemAmount());
            Assert.Equal(0, start.Host.GameServer.GetGems(Host.ReturningPlayerId));
        }
    }
}
