// Facial and body expressions from the start: shown from the chat drawer's expressions menu (to the
// server and the others in the world, and the others' to us), put on the expression belt, and
// bought with gems when locked, each run through the game's own classes as the program joins them.
using System.Linq;
using Prime31;
using UnityEngine;
using Xunit;

public class ExpressionsTests
{
    const string WorldName = "FACEWORLD";
    const string BotName = "BOT";

    static WorldController Controller => ControllerHelper.worldController;

    static bool InWorld()
    {
        return ControllerHelper.networkClient != null && ControllerHelper.networkClient.playerConnectionStatus == PlayerConnectionStatus.InRoom
            && Controller != null && Controller.player != null && Controller.player.gameObject.activeInHierarchy
            && Controller.player.GetComponent<CharacterController2D>().isGrounded;
    }

    // A finger on a UI object (a button), lifted a moment later.
    static void Press(Start start, GameObject target)
    {
        InputHost.Press(0, new Vector2(640f, 100f), target);
        start.RunUntil(() => false, 0.1f);
        InputHost.Release(0);
        start.RunUntil(() => false, 0.3f);
    }

    static BaseMenuUI Menu(System.Type type) => ControllerHelper.rootUI.GetMenufromCache(type);

    // The button of an expression in the expressions menu under the chat input.
    static GameObject ExpressionButton(AnimationNames expression)
    {
        var menu = ControllerHelper.gameplayUI.GetComponentInChildren<ExpressionsUI>(true);
        return menu.GetComponentsInChildren<FacialExpressionButton>(true).First(b => b.name == "Expression_" + expression).transform.Find("Button").gameObject;
    }

    [Fact]
    public void ShowFaceAndBodyExpressionsToTheOthersAndSeeTheirs()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            var (x, y) = server.GetSpawnPoint(WorldName);
            string botId = server.AddBot(WorldName, BotName, x + 3, y);
            Assert.True(start.RunUntil(InWorld, 20f));
            var player = Controller.player;

            // The HUD's expressions button opens the menu under the chat input; a face shows on our
            // player and goes to the others through the server.
            Press(start, ControllerHelper.gameplayUI.transform.Find("-- Right Buttons --/ExpressionsButtonX").gameObject);
            Press(start, ExpressionButton(AnimationNames.FaceHappy));
            Assert.Equal(AnimationNames.FaceHappy, player.GetHeadAnimation());
            Assert.True(start.RunUntil(() => server.GetShownExpressions(Host.ReturningPlayerId).face == (int)AnimationNames.FaceHappy, 2f), "face not on the server");

            // A body expression plays on the body once; the others see it in our position's
            // animation.
            var wave = ExpressionButton(AnimationNames.Wave);
            InputHost.Press(0, new Vector2(640f, 100f), wave);
            start.RunUntil(() => false, 0.1f);
            InputHost.Release(0);
            Assert.True(start.RunUntil(() => player.GetCurrentAnimation() == AnimationNames.Wave, 1f), "body expression not played");
            Assert.True(start.RunUntil(() => server.GetShownExpressions(Host.ReturningPlayerId).animation == (int)AnimationNames.Wave, 2f), "body expression not on the server");
            Assert.True(start.RunUntil(() => player.GetCurrentAnimation() == AnimationNames.Idle, 2f), "body expression not over");

            // Another player's face expression shows on them here.
            server.BotShowsExpression(BotName, (int)AnimationNames.FaceSad);
            var bot = NetworkPlayers.GetOtherPlayerGameObject(botId).GetComponent<Player>();
            Assert.True(start.RunUntil(() => bot.GetHeadAnimation() == AnimationNames.FaceSad, 2f), "the other's face not shown");
        }
    }

    // The menu is on top and done showing.
    static void WaitFor<T>(Start start) where T : BaseMenuUI
    {
        Assert.True(start.RunUntil(() => ControllerHelper.rootUI.GetTopMostMenuItem() == typeof(T) && Menu(typeof(T)).GetTweenState() == MenuTweenState.Visible, 3f), typeof(T).Name + " not shown");
    }

    // The select button of an expression in a menu's list.
    static GameObject SelectButton<T>(AnimationNames expression) where T : BaseMenuUI
    {
        return Menu(typeof(T)).GetComponentsInChildren<ExpressionSettingsSelectButton>().First(b => b.GetSelectedAnimation() == expression).transform.Find("Background").gameObject;
    }

    [Fact]
    public void BuyALockedExpressionWithGemsAndPutItOnTheBelt()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            string me = Host.ReturningPlayerId;
            server.SetGems(me, 60);
            Assert.True(start.RunUntil(InWorld, 20f));

            // Nothing in the game opens the expression settings: opened as RootUI would. A tap on
            // the belt's first face lists the faces to put there instead.
            ControllerHelper.rootUI.OnOrOffMenu(typeof(ExpressionSettingsUI));
            WaitFor<ExpressionSettingsUI>(start);
            Press(start, SelectButton<ExpressionSettingsUI>(AnimationNames.FaceContent));
            WaitFor<SelectExpressionUI>(start);
            var suspicious = Menu(typeof(SelectExpressionUI)).GetComponentsInChildren<ExpressionSettingsSelectButton>().First(b => b.GetSelectedAnimation() == AnimationNames.FaceSuspicious);
            Assert.True(suspicious.IsLocked());

            // A locked face opens its purchase: price and level, bought after the confirmation.
            Press(start, SelectButton<SelectExpressionUI>(AnimationNames.FaceSuspicious));
            WaitFor<ExpressionBuyUI>(start);
            var buy = (ExpressionBuyUI)Menu(typeof(ExpressionBuyUI));
            Assert.Equal("50", buy.expressionPriceLabel.text);
            Assert.Equal("3", buy.experienceLevelLabel.text);
            Press(start, buy.buyButton.gameObject);
            WaitFor<BluePopupUI>(start);
            Press(start, Menu(typeof(BluePopupUI)).transform.Find("PositiveButton").gameObject);
            WaitFor<SelectExpressionUI>(start);
            Assert.True(StaticPlayer.playerData.IsExpressionBought(AnimationNames.FaceSuspicious));
            Assert.Equal(10, StaticPlayer.playerData.GetGemAmount());
            Assert.Equal(10, server.GetGems(me));
            Assert.Contains((int)AnimationNames.FaceSuspicious, server.GetBoughtExpressions(me));

            // Now unlocked, it goes on the belt in the first face's place; done saves the belt.
            Assert.False(Menu(typeof(SelectExpressionUI)).GetComponentsInChildren<ExpressionSettingsSelectButton>().First(b => b.GetSelectedAnimation() == AnimationNames.FaceSuspicious).IsLocked());
            Press(start, SelectButton<SelectExpressionUI>(AnimationNames.FaceSuspicious));
            WaitFor<ExpressionSettingsUI>(start);
            Assert.Equal((int)AnimationNames.FaceSuspicious, StaticPlayer.playerData.GetFacialExpressionList()[0]);
            Press(start, Menu(typeof(ExpressionSettingsUI)).transform.Find("DoneButton").gameObject);
            Assert.True(start.RunUntil(() => server.GetExpressionBelt(me) != null, 2f), "belt not saved");
            Assert.Equal(StaticPlayer.playerData.GetExpressionList(), server.GetExpressionBelt(me));
        }
    }

    [Fact]
    public void WithoutEnoughGemsTheExpressionIsNotBoughtAndTheShopIsOffered()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            string me = Host.ReturningPlayerId;
            server.SetGems(me, 60);
            Assert.True(start.RunUntil(InWorld, 20f));

            ExpressionBuyUI.wantedExpression = AnimationNames.FaceLaugh;
            ControllerHelper.rootUI.OnOrOffMenu(typeof(ExpressionBuyUI));
            WaitFor<ExpressionBuyUI>(start);
            Assert.Equal("150", ((ExpressionBuyUI)Menu(typeof(ExpressionBuyUI))).expressionPriceLabel.text);
            Press(start, ((ExpressionBuyUI)Menu(typeof(ExpressionBuyUI))).buyButton.gameObject);
            WaitFor<BluePopupUI>(start);
            Press(start, Menu(typeof(BluePopupUI)).transform.Find("PositiveButton").gameObject);

            // The server refuses: the popup offers the shop, and nothing was paid or unlocked.
            Assert.True(start.RunUntil(() => Menu(typeof(BluePopupUI)).transform.Find("HeaderText").GetComponent<TMPro.TextMeshProUGUI>().text == "Not enough gems!", 3f), "no popup");
            Assert.False(StaticPlayer.playerData.IsExpressionBought(AnimationNames.FaceLaugh));
            Assert.Equal(60, StaticPlayer.playerData.GetGemAmount());
            Assert.Equal(60, server.GetGems(me));
            Assert.Empty(server.GetBoughtExpressions(me));
        }
    }
}
