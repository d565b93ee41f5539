// In the world: the HUD's drawers and buttons, a menu over the HUD, the keyboard
// that types a private line, the world's notifications, the maintenance break banner, the world
// button over the entrance and the shop the shop button opens.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class HudTests
{
    const string WorldName = "HUDWORLD";

    static GameplayUI Hud => ControllerHelper.rootUI.GetUIElementOfType<GameplayUI>();

    static bool Visible(BaseMenuUI menu) => menu != null && menu.GetTweenState() == MenuTweenState.Visible;

    static Start World(Action<LocalGameServer.GameServer> before = null)
    {
        var start = new Start(WorldName);
        before?.Invoke(start.Host.GameServer);
        Assert.True(start.RunUntil(() => start.Host.HasArrived(WorldName) && Visible(ControllerHelper.rootUI.GetUIElementOfType<GameplayUI>())));
        return start;
    }

    static void Press(Transform root, string path) => root.Find(path).GetComponent<Button>().Press();

    static float Y(UIDrawer drawer) => drawer.GetDrawerParent().GetLocalPos().y;

    // The drawer has come to rest at the local y of the state.
    static bool Rests(Start start, UIDrawer drawer, Func<float> y) =>
        start.RunUntil(() => drawer.GetDrawerParent().GetTweenState() != MenuTweenState.Tweening && Mathf.Abs(Y(drawer) - y()) < 1f, 3f);

    [Fact]
    public void DrawersAndHudButtonsOpenAndCloseTheirParts()
    {
        using (var start = World())
        {
            var inventory = Hud.GetInventoryControl();
            var chat = Hud.GetChatControl();
            const int quick = (int)UIDrawerVisibilityState.Quick;

            // The inventory drawer starts open to its belt; its pull button closes and opens it.
            float open = inventory.GetUIDrawerStateLocalPosition(quick).y;
            Assert.True(Rests(start, inventory, () => open));
            Press(inventory.transform, "UIDrawerButtonX");
            Assert.True(Rests(start, inventory, () => inventory.GetUIDrawerStateLocalPosition((int)UIDrawerVisibilityState.Hidden).y));
            Press(inventory.transform, "UIDrawerButtonX");
            Assert.True(Rests(start, inventory, () => open));

            // The chat drawer starts closed at the top; its pull button brings the chat window
            // down and takes it back up.
            float closed = Y(chat);
            var pull = "InputAnimationMask/TalkBGX/ExpressionsAnimationMask/ExpressionsBGX/UIDrawerButtonX";
            Press(chat.transform, pull);
            Assert.True(Rests(start, chat, () => chat.GetUIDrawerStateLocalPosition(quick).y));
            Assert.True(chat.GetUIDrawerStateLocalPosition(quick).y < closed);
            Press(chat.transform, pull);
            Assert.True(Rests(start, chat, () => closed));

            // The chat button opens the message field, the expressions button the expressions
            // under it; each closes its part again.
            var talk = chat.transform.Find("InputAnimationMask/TalkBGX");
            var expressions = talk.Find("ExpressionsAnimationMask/ExpressionsBGX");
            Assert.False(talk.Find("ChatInputField").gameObject.activeSelf);
            Press(Hud.transform, "-- Right Buttons --/ChatButtonX");
            Assert.True(talk.Find("ChatInputField").gameObject.activeSelf);
            Assert.True(talk.Find("ChatInputField").GetComponent<TMP_InputField>().isFocused);
            Assert.False(Hud.transform.Find("-- Right Buttons --/ChatButtonX/Icon").gameObject.activeSelf);
            Assert.False(expressions.Find("ScrollView").gameObject.activeSelf);
            Press(Hud.transform, "-- Right Buttons --/ExpressionsButtonX");
            Assert.True(expressions.Find("ScrollView").gameObject.activeSelf);
            start.RunUntil(() => false, 0.5f);
            Press(Hud.transform, "-- Right Buttons --/ExpressionsButtonX");
            Press(Hud.transform, "-- Right Buttons --/ChatButtonX");
            start.RunUntil(() => false, 0.5f);
            Assert.False(expressions.Find("ScrollView").gameObject.activeSelf);
            Assert.False(talk.Find("ChatInputField").gameObject.activeSelf);
            Assert.True(Hud.transform.Find("-- Right Buttons --/ChatButtonX/Icon").gameObject.activeSelf);
        }
    }

    [Fact]
    public void MenuOpenedOverTheHudPutsItsButtonsAndDrawersAwayUntilItCloses()
    {
        using (var start = World())
        {
            var inventory = Hud.GetInventoryControl();
            var settings = Hud.transform.Find("-- Left Buttons --/SettingsButtonContainer/SettingsButtonX").GetComponent<Button>();
            float open = Y(inventory);

            settings.Press();
            OptionsMenuUI options = null;
            Assert.True(start.RunUntil(() => Visible(options = ControllerHelper.rootUI.GetUIElementOfType<OptionsMenuUI>()), 5f));
            Assert.Equal(typeof(OptionsMenuUI), ControllerHelper.rootUI.GetTopMostMenuItem());
            Assert.True(Rests(start, inventory, () => inventory.GetUIDrawerStateLocalPosition((int)UIDrawerVisibilityState.Invisible).y));
            Assert.False(settings.interactable);

            Press(options.transform, "BottomGroup/ButtonBack");
            Assert.True(start.RunUntil(() => !Visible(ControllerHelper.rootUI.GetUIElementOfType<OptionsMenuUI>()), 5f));
            Assert.True(Rests(start, inventory, () => open));
            Assert.True(start.RunUntil(() => settings.interactable, 2f));
            Assert.Equal(typeof(GameplayUI), ControllerHelper.rootUI.GetTopMostMenuItem());
        }
    }

    [Fact]
    public void MaintenanceBreakAnnouncedInTheWorldShowsItsCountdown()
    {
        using (var start = World())
        {
            start.Host.GameServer.AnnounceMaintenanceBreak(DateTime.UtcNow.AddMinutes(10));
            MaintenanceBreakUI banner = null;
            Assert.True(start.RunUntil(() => (banner = ControllerHelper.rootUI.GetUIElementOfType<MaintenanceBreakUI>()) != null && banner.gameObject.activeInHierarchy, 5f));
            start.RunUntil(() => false, 0.5f);
            Assert.Equal("Starting in: 9" + LocalizationHelper.GetMinute(), banner.maintenanceCounter.text.Substring(0, 14 + LocalizationHelper.GetMinute().Length));
            Assert.Equal(Vector2.zero, banner.itemRoot.anchoredPosition);
            // The game goes on under the banner: the HUD stays the top menu.
            Assert.Equal(typeof(GameplayUI), ControllerHelper.rootUI.GetTopMostMenuItem());
        }
    }

    [Fact]
    public void BlockThatWouldNotFitInTheInventoryShowsInventoryFullOverIt()
    {
        using (var start = World(server =>
        {
            var (x, y) = server.GetSpawnPoint(WorldName);
            server.PutBlock(WorldName, x + 1, y, (int)global::World.BlockType.Sign);
            server.GiveItem(Host.ReturningPlayerId, (int)global::World.BlockType.Sign, (int)PlayerData.InventoryItemType.Block, 999);
        }))
        {
            var (x, y) = start.Host.GameServer.GetSpawnPoint(WorldName);
            var mapPoint = new BasicTypes.Vector2i(x + 1, y);
            var controller = ControllerHelper.worldController;
            Vector3 screen = ControllerHelper.mainCamera.WorldToScreenPoint(controller.ConvertMapPointToWorldPoint(mapPoint));
            TextMeshPro notice = null;
            for (int hit = 0; hit < 10 && notice == null; hit++)
            {
                InputHost.Press(0, new Vector2(screen.x, screen.y));
                start.RunUntil(() => false, 0.1f);
                InputHost.Release(0);
                start.RunUntil(() => (notice = UnityEngine.Object.FindObjectsOfType<TextMeshPro>().FirstOrDefault(t => t.gameObject.activeInHierarchy && t.text == "Inventory Full!")) != null, 0.4f);
            }
            Assert.NotNull(notice);
            Assert.Equal(controller.ConvertMapPointToWorldPoint(mapPoint).x, notice.transform.position.x, 2);
            Assert.Equal(global::World.BlockType.Sign, controller.world.GetBlockType(mapPoint));
        }
    }

    [Fact]
    public void ExitButtonOverTheEntranceTakesThePlayerToTheMainMenu()
    {
        using (var start = World())
        {
            var buttons = ControllerHelper.worldButtonsUI;
            GameObject exit = null;
            Assert.True(start.RunUntil(() => (exit = buttons.buttons.Cast<GameObject>().FirstOrDefault(b => b.activeSelf)) != null, 5f));
            Assert.Equal("Exit World", exit.transform.Find("MessageBG/MessageText").GetComponent<TextMeshProUGUI>().text);

            exit.GetComponentInChildren<Button>().Press();
            Assert.True(start.RunUntil(() => SceneManager.GetActiveScene().name == SceneLoader.mainMenuSceneName, 10f));
            Assert.NotEqual(PlayerConnectionStatus.InRoom, ControllerHelper.networkClient.playerConnectionStatus);
        }
    }

    [Fact]
    public void PrivateLineOnTheKeyboardIsCancelledByEscapeAndKeptAsADraft()
    {
        const string Buddy = "hud-BUDDY";
        using (var start = World())
        {
            var server = start.Host.GameServer;
            string ourId = server.GetUserId(Host.ReturningPlayerId);
            string buddyId = server.AddOnlinePlayer(Buddy, "BUDDY", "BUDDYWORLD");
            server.SendFriendRequest(Buddy, ourId);
            server.AcceptFriendRequest(Host.ReturningPlayerId, buddyId);
            var buddyChat = new GameObject("BuddyChatClient").AddComponent<ChatClient>();
            buddyChat.StartConnectThread("BUDDY", buddyId);
            buddyChat.SendJoinChannelsRequest(new List<Channel> { new ClanChannel(new Channel.ChannelFormatting()) });
            Assert.True(start.RunUntil(() => start.Host.ChatServer.IsInChannel(ourId, "#" + WorldName) && start.Host.ChatServer.IsInChannel(buddyId, "#CLAN"), 5f));

            // The private channel's friend list, the friend picked: the keyboard opens.
            void PickBuddy()
            {
                Press(Hud.transform, "-- Right Buttons --/ChatButtonX");
                Press(Hud.transform, "-- Chat Drawer --/ChatDrawer/InputAnimationMask/TalkBGX/ChannelButton");
                ActionPopupUI channels = null;
                Assert.True(start.RunUntil(() => Visible(channels = ControllerHelper.rootUI.GetUIElementOfType<ActionPopupUI>()), 5f));
                Press(channels.transform, "Button3");
                PrivateMessageFriendListUI friends = null;
                Assert.True(start.RunUntil(() => Visible(friends = ControllerHelper.rootUI.GetUIElementOfType<PrivateMessageFriendListUI>()), 5f));
                Transform element = null;
                Assert.True(start.RunUntil(() => (element = friends.transform.Find("BodyBG/Viewport/Content/Element " + buddyId + ";BUDDY")) != null && element.gameObject.activeSelf, 5f));
                Press(element, "Button");
                Assert.True(JalvovikInputField.IsOpen());
            }

            // Escape cancels: nothing is sent.
            PickBuddy();
            CustomKeyboard.Type("never mind\u001b");
            Assert.True(start.RunUntil(() => !JalvovikInputField.IsOpen(), 2f));
            start.RunUntil(() => false, 0.5f);
            Assert.Equal(0, buddyChat.incomingChatMessages.Count);
            ControllerHelper.rootUI.OnOrOffMenu(typeof(PrivateMessageFriendListUI));
            Assert.True(start.RunUntil(() => !Visible(ControllerHelper.rootUI.GetUIElementOfType<PrivateMessageFriendListUI>()), 5f));
            Press(Hud.transform, "-- Right Buttons --/ChatButtonX");

            // The cancelled draft comes back with the keyboard; backspace takes letters back, and
            // the line is cut at the chat's character limit.
            PickBuddy();
            Assert.Equal("never mind", JalvovikInputField.GetText());
            CustomKeyboard.Type(new string('\b', 10) + "hellp\bo " + new string('x', ConfigData.chatCharacterLimit) + "\n");
            Assert.True(start.RunUntil(() => buddyChat.incomingChatMessages.Count > 0, 5f));
            string received = buddyChat.incomingChatMessages.Dequeue().message;
            Assert.Equal(ConfigData.chatCharacterLimit, received.Length);
            Assert.StartsWith("hello x", received);
        }
    }

    [Fact]
    public void ShopButtonOpensTheShopInTheWorldAndItsCloseGivesTheHudBack()
    {
        using (var start = World())
        {
            Press(Hud.transform, "-- Left Buttons --/ShopAndGemsButtonX");
            var shop = ControllerHelper.rootUI.GetUIElementOfType<MainMenuShop>();
            Assert.True(start.RunUntil(() => Visible(shop), 5f), "no shop");
            var grid = MainMenuShopLogic.GetInstance().transformShopGrid;
            Assert.True(start.RunUntil(() => grid.childCount == 3 && grid.GetChild(2).localScale == Vector3.one, 5f), "no categories");

            // Closed, the shop gives the HUD back.
            Press(shop.transform, "CloseButton");
            Assert.True(start.RunUntil(() => ControllerHelper.rootUI.GetTopMostMenuItem() == typeof(GameplayUI) && !Visible(shop), 5f), "the shop stays");
        }
    }
}
