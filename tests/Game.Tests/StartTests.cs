// Start and connect, from the title scene, with the error paths the title screen shows.
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
    [Fact]
    public void NewPlayerConnectsAndGoesToCharacterCreation()
    {
        using (var start = new Start())
        {
            Assert.True(start.RunUntil(() => SceneManager.GetSceneByName("CharacterCreation").isLoaded));
            Assert.Equal(PlayerData.TutorialState.CharacterCreation, StaticPlayer.playerData.GetTutorialState());
            Assert.True(ConfigData.GetHitsRequired(World.BlockType.SoilBlock) > 0);

            // The server gone mid-run: the connection-lost path starts the game again from the title.
            start.Host.GameServer.Stop();
            Assert.True(start.RunUntil(() => !SceneManager.GetSceneByName("CharacterCreation").isLoaded));
            Assert.True(SceneManager.GetSceneByName(SceneLoader.titleSceneName).isLoaded);
        }
    }

    [Fact]
    public void MaintenanceBreakAndAlreadyConnectedShowTheirWindows()
    {
        using (var start = new Start("ANYWORLD"))
        {
            start.Host.GameServer.maintenanceBreak = true;
            Assert.True(start.RunUntil(() => AndroidDialog.Title != null));
            Assert.Equal(TextManager.GetText("Maintenance break"), AndroidDialog.Title);
        }
        using (var start = new Start("ANYWORLD"))
        {
            start.Host.GameServer.ConnectElsewhere(Host.ReturningPlayerId);
            Assert.True(start.RunUntil(() => AndroidDialog.Title != null));
            Assert.Equal(TextManager.GetText("Already Connected"), AndroidDialog.Title);
        }
    }

    [Fact]
    public void ClientOlderOrNewerThanServerIsTold()
    {
        using (var start = new Start())
        {
            start.Host.GameServer.gameVersion += 1;
            Assert.True(start.RunUntil(() => AndroidDialog.Title != null));
            Assert.Equal(TextManager.GetText("New update available!"), AndroidDialog.Title);
        }
        using (var start = new Start())
        {
            start.Host.GameServer.gameVersion -= 1;
            Assert.True(start.RunUntil(() => AndroidDialog.Title != null));
            Assert.Equal(TextManager.GetText("Too new client"), AndroidDialog.Title);
        }
    }

    [Fact]
    public void NoServerTimesOutAndRetryConnects()
    {
        using (var start = new Start())
        {
            start.Host.GameServer.Stop();
            Assert.True(start.RunUntil(() => AndroidDialog.Title != null));
            Assert.Equal(TextManager.GetText("No connection"), AndroidDialog.Title);
            Assert.Null(StaticPlayer.playerData);

            start.Host.GameServer.Start();
            AndroidDialog.PressNeutralButton();
            Assert.True(start.RunUntil(() => SceneManager.GetSceneByName("CharacterCreation").isLoaded));
        }
    }

    // The start's objects run frame by frame: in the first frame Updater's Awake makes the network
    // client that TitleScreenLogic's Start then finds, and the loading screen that its Awake made
    // has named itself; the loading text steps on only after each quarter-second WaitForSeconds.
    [Fact]
    public void TheStartsObjectsAwakeStartAndWaitFrameByFrame()
    {
        using (var start = new Start())
        {
            EngineHost.RunFrames(1);
            Assert.NotNull(ControllerHelper.networkClient);
            var screen = LoadingScreenController.GetInstance();
            Assert.NotNull(screen);

            LoadingScreenController.ShowLoading("Loading");
            var label = screen.transform.Find("Loading Screen/Label").GetComponent<TMPro.TextMeshProUGUI>();
            Assert.Equal("Loading.  <size=-44>.", label.text);
            EngineHost.RunFrames((int)(0.2f / EngineHost.FrameTime));
            Assert.Equal("Loading.  <size=-44>.", label.text);
            EngineHost.RunFrames((int)(0.1f / EngineHost.FrameTime));
            Assert.Equal("Loading.. <size=-44>.", label.text);
        }
    }
}
