// The tutorial world, from the start: the tutorial bots tell the new player what to do and
// the HUD points at it, until the door at the end completes the tutorial.
using System;
using System.Collections.Generic;
using System.Linq;
using Prime31;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class TutorialTests
{
    static WorldController Controller => ControllerHelper.worldController;

    static bool InTutorialWorld()
    {
        return ControllerHelper.networkClient != null && ControllerHelper.networkClient.playerConnectionStatus == PlayerConnectionStatus.InRoom
            && Controller != null && Controller.world != null && Controller.world.worldName == ConfigData.tutorialWorldName
            && Controller.player != null && Controller.player.gameObject.activeInHierarchy
            && Controller.player.GetComponent<CharacterController2D>().isGrounded;
    }

    // The player the server knows, still in the tutorial (it left the tutorial world before its
    // end): the title screen sends it back there. What else the tutorial world holds is laid out
    // before the player enters it.
    static Start TutorialStart(Action<LocalGameServer.GameServer> layOut = null)
    {
        var start = new Start(returning: true);
        layOut?.Invoke(start.Host.GameServer);
        start.Host.GameServer.SetTutorialState(Host.ReturningPlayerId, (int)PlayerData.TutorialState.TutorialWorld);
        Assert.True(start.RunUntil(InTutorialWorld, 20f), "not in the tutorial world");
        return start;
    }

    const string MoveButtons = "MoveAndActionButtonsParent/-- Movement Buttons --/";
    const string JumpButton = "MoveAndActionButtonsParent/-- Action Buttons --/JumpButtonX";

    static GameObject Hud(string path) => ControllerHelper.gameplayUI.transform.Find(path).gameObject;

    // Holds the right button until the player stands at map point x (or the time runs out).
    static bool WalkRightTo(Start start, int x, float seconds = 5f)
    {
        InputHost.Press(0, new Vector2(200f, 100f), Hud(MoveButtons + "RightMoveButtonX"));
        bool there = start.RunUntil(() => Controller.player.GetPlayerMapPoint().x >= x, seconds);
        InputHost.Release(0);
        start.RunUntil(() => false, 0.3f);
        return there;
    }

    // The texts of the tutorial bots' bubbles shown now.
    static string[] BotBubbles()
    {
        var parent = GameObject.Find("TutorialBotSignWorldMessagesParent").transform;
        var texts = new List<string>();
        for (int i = 0; i < parent.childCount; i++)
            if (parent.GetChild(i).gameObject.activeSelf) texts.Add(parent.GetChild(i).GetComponentInChildren<TextMeshProUGUI>().text);
        return texts.ToArray();
    }

    // A finger tapping the world at a map point.
    static void Tap(Start start, BasicTypes.Vector2i mapPoint)
    {
        Vector3 screen = ControllerHelper.mainCamera.WorldToScreenPoint(Controller.ConvertMapPointToWorldPoint(mapPoint));
        InputHost.Press(0, new Vector2(screen.x, screen.y));
        start.RunUntil(() => false, 0.1f);
        InputHost.Release(0);
        start.RunUntil(() => false, 0.3f);
    }

    [Fact]
    public void TheBotsLeadThroughTheTutorialWorldToTheDoorThatCompletesIt()
    {
        var log = new List<string>();
        Action<string, LogType> record = (text, type) => log.Add(text);
        EngineHost.LogReceived += record;
        try
        {
        using (var start = TutorialStart())
        {
            var world = Controller.world;
            var bots = LocalGameServer.GameServer.TutorialBots;
            int surface = LocalGameServer.GameServer.TutorialSurface;
            Assert.Equal(new BasicTypes.Vector2i(LocalGameServer.GameServer.TutorialEntranceX, surface), Controller.player.GetPlayerMapPoint());
            Assert.Equal(bots.Length, GameObject.FindGameObjectWithTag("BlockLayer").GetComponentsInChildren<TutorialBot>().Length);
            // The HUD shows only what the tutorial needs.
            Assert.False(Hud("-- Left Buttons --/ShopAndGemsButtonX").activeSelf);
            Assert.True(Hud(JumpButton).activeSelf);

            // The first bot says how to walk and jump, and the jump button lights up.
            Assert.True(WalkRightTo(start, bots[0].x - 1), "did not walk to the first bot");
            Assert.True(start.RunUntil(() => BotBubbles().Contains(bots[0].text), 2f), "the first bot said nothing");
            var jumpFrame = GameObject.Find("JumpButtonFrame");
            Assert.True(jumpFrame != null && jumpFrame.activeSelf, "the jump button is not lit");
            Assert.True(start.RunUntil(() => log.Any(l => l.Contains("tutorialStep") && l.Contains(bots[0].deltaKey)), 2f), "the step was not recorded");

            // Over the block in the way: walking and jumping (the jump button's press puts its light out).
            InputHost.Press(1, new Vector2(1200f, 100f), Hud(JumpButton));
            Assert.True(WalkRightTo(start, bots[2].x - 1, 8f), "did not get over the block to the third bot");
            InputHost.Release(1);
            Hud(JumpButton).GetComponent<Button>().Press();
            Assert.False(jumpFrame.activeSelf);

            // The third bot: a finger points at the orange blocks, one after the other as they break.
            Assert.True(start.RunUntil(() => BotBubbles().Contains(bots[2].text), 2f), "the third bot said nothing");
            var finger = GameObject.Find("TutorialFingerParent");
            Assert.True(start.RunUntil(() => finger.activeSelf, 2f), "no finger");
            WalkRightTo(start, 64, 2f);
            foreach (var (x, y) in LocalGameServer.GameServer.TutorialOrangeBlocks)
            {
                var block = new BasicTypes.Vector2i(x, y);
                int taps = 0;
                while (world.GetBlockType(block) == World.BlockType.OrangeBlock && taps++ < 10) Tap(start, block);
                Assert.Equal(World.BlockType.None, world.GetBlockType(block));
                if (x == 65 && y == 38) WalkRightTo(start, 65, 2f);
            }

            // Through to the door at the end, whose button takes the player through it.
            Assert.True(WalkRightTo(start, bots[3].x - 1, 6f), "did not get to the last bot");
            Assert.True(start.RunUntil(() => BotBubbles().Contains(bots[3].text), 2f), "the last bot said nothing");
            Assert.True(WalkRightTo(start, LocalGameServer.GameServer.TutorialDoorX - 1, 3f), "did not get to the door");
            Transform doorButton = null;
            Assert.True(start.RunUntil(() => (doorButton = VisibleWorldButton()) != null, 2f), "no door button");
            Assert.Equal("Start playing", doorButton.GetComponentInChildren<TextMeshProUGUI>().text);
            // The door's button is highlighted, the tutorial's last pointer.
            Assert.True(start.RunUntil(() => doorButton.Find("Bubble/Button/TutorialHighlight0") != null, 2f), "the door's button is not highlighted");
            doorButton.Find("Bubble/Button").GetComponent<Button>().Press();

            // The tutorial is complete, here and on the server, and the player goes to the main menu.
            Assert.Equal(PlayerData.TutorialState.TutorialCompleted, StaticPlayer.playerData.GetTutorialState());
            Assert.True(start.RunUntil(() => SceneManager.GetActiveScene().name == SceneLoader.mainMenuSceneName, 10f), "not in the main menu");
            Assert.Equal((int)PlayerData.TutorialState.TutorialCompleted, start.Host.GameServer.GetPlayer(Host.ReturningPlayerId).tutorialState);
            Assert.Contains(log, l => l.Contains("DDNA: event tutorial"));
        }
        }
        finally
        {
            EngineHost.LogReceived -= record;
        }
    }

    [Fact]
    public void ABotWithNothingToSayDoesNotSilenceTheBotBesideIt()
    {
        var bots = LocalGameServer.GameServer.TutorialBots;
        int x = bots[0].x - 1, y = LocalGameServer.GameServer.TutorialSurface;
        using (var start = TutorialStart(server =>
        {
            server.PutWorldItem(LocalGameServer.GameServer.TutorialWorldName, x, y, (int)World.BlockType.TutorialBot);
            server.SetWorldItemValue(LocalGameServer.GameServer.TutorialWorldName, x, y, "text", string.Empty);
        }))
        {
            Assert.True(WalkRightTo(start, x), "did not walk to the silent bot");
            Assert.True(start.RunUntil(() => BotBubbles().Contains(bots[0].text), 2f), "the first bot said nothing");
        }
    }

    // The world button shown now (over the block next to the player that has one).
    static Transform VisibleWorldButton()
    {
        var buttons = UnityEngine.Object.FindObjectOfType<WorldButtonsUI>();
        if (buttons == null) return null;
        for (int i = 0; i < buttons.transform.childCount; i++)
            if (buttons.transform.GetChild(i).gameObject.activeSelf) return buttons.transform.GetChild(i);
        return null;
    }
}
