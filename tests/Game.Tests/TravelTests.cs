// Portals and travel from the start: a door leading to another world's entry point, a door leading
// to an entry point in the same world, a world that refuses the traveller, and an admin summoning
// the player, each run through the game's own classes as the program joins them.
using System.Linq;
using LocalGameServer;
using Prime31;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class TravelTests
{
    const string WorldName = "HOMEWORLD";
    const string OtherWorld = "FARAWAY";
    const string DoorName = "To the other side";

    static WorldController Controller => ControllerHelper.worldController;

    // In the world: its blocks came, every player there came, and the local player stands in it.
    static bool InWorld(string worldName)
    {
        return ControllerHelper.networkClient != null && ControllerHelper.networkClient.playerConnectionStatus == PlayerConnectionStatus.InRoom
            && Controller != null && Controller.world != null && Controller.world.worldName == worldName
            && Controller.player != null && Controller.player.gameObject.activeInHierarchy
            && Controller.player.GetComponent<CharacterController2D>().isGrounded;
    }

    // A step to the right, and once standing still next to the door, the world button over it
    // (named after the door) is pressed.
    static void UseDoor(Start start)
    {
        var button = ControllerHelper.gameplayUI.transform.Find("MoveAndActionButtonsParent/-- Movement Buttons --/RightMoveButtonX").gameObject;
        InputHost.Press(0, new Vector2(200f, 100f), button);
        start.RunUntil(() => false, 0.15f);
        InputHost.Release(0);
        start.RunUntil(() => false, 0.5f);
        GameObject bubble = null;
        Assert.True(start.RunUntil(() => (bubble = DoorButton()) != null, 2f), "no door button");
        InputHost.Press(0, new Vector2(640f, 360f), bubble);
        start.RunUntil(() => false, 0.1f);
        InputHost.Release(0);
    }

    static GameObject DoorButton()
    {
        var shown = ControllerHelper.worldButtonsUI.GetComponentsInChildren<TextMeshProUGUI>().FirstOrDefault(text => text.text == DoorName);
        return shown != null ? shown.transform.parent.parent.Find("Bubble/Button").gameObject : null;
    }

    [Fact]
    public void ADoorTakesThePlayerToAnEntryPointOfAnotherWorld()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            var (x, y) = server.GetSpawnPoint(WorldName);
            server.PutPortal(WorldName, x + 1, y, (int)World.BlockType.Portal, OtherWorld, "ARRIVAL", name: DoorName);
            server.PutPortal(OtherWorld, x - 5, y, (int)World.BlockType.Portal, WorldName, string.Empty, "ARRIVAL");
            Assert.True(start.RunUntil(() => InWorld(WorldName), 20f), "not in the first world");

            // Through the door: the server lets us join, the world scene loads the other world and
            // we come out of the door there that the first one names.
            UseDoor(start);
            Assert.True(start.RunUntil(() => InWorld(OtherWorld), 20f), "not in the other world");
            Assert.Equal(SceneLoader.worldSceneName, SceneManager.GetActiveScene().name);
            Assert.Equal(new BasicTypes.Vector2i(x - 5, y), Controller.player.GetPlayerMapPoint());
            Assert.Equal(OtherWorld, server.GetPlayerPlace(Host.ReturningPlayerId).world);
            Assert.Equal(OtherWorld, NetworkClient.currentWorld);
        }
    }

    [Fact]
    public void ADoorToAnEntryPointOfTheSameWorldTeleportsThePlayerThere()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            var (x, y) = server.GetSpawnPoint(WorldName);
            server.PutPortal(WorldName, x + 1, y, (int)World.BlockType.Portal, string.Empty, "BACKDOOR", name: DoorName);
            server.PutPortal(WorldName, x - 6, y, (int)World.BlockType.Portal, string.Empty, string.Empty, "BACKDOOR");
            Assert.True(start.RunUntil(() => InWorld(WorldName), 20f), "not in the world");

            UseDoor(start);
            Assert.True(start.RunUntil(() => Controller.player.GetPlayerMapPoint() == new BasicTypes.Vector2i(x - 6, y) && Controller.player.gameObject.activeInHierarchy, 5f), "not at the other door");
            Assert.Equal(WorldName, Controller.world.worldName);
            Assert.Equal(WorldName, server.GetPlayerPlace(Host.ReturningPlayerId).world);
        }
    }

    [Fact]
    public void AWorldThatRefusesTheTravellerKeepsThemHere()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            var (x, y) = server.GetSpawnPoint(WorldName);
            server.PutPortal(WorldName, x + 1, y, (int)World.BlockType.Portal, OtherWorld, string.Empty, name: DoorName);
            server.LockWorldByAdmin(OtherWorld);
            Assert.True(start.RunUntil(() => InWorld(WorldName), 20f), "not in the world");

            // Locked by an admin: the join is refused, and we come back out of the door.
            UseDoor(start);
            Assert.True(start.RunUntil(() => SceneLoader.potentialNewTargetFailAction == null && Controller.player.gameObject.activeInHierarchy
                && Controller.player.GetPlayerMapPoint() == new BasicTypes.Vector2i(x + 1, y), 5f), "not back at the door");
            start.RunUntil(() => false, 1f);
            Assert.Equal(WorldName, Controller.world.worldName);
            Assert.Equal(WorldName, server.GetPlayerPlace(Host.ReturningPlayerId).world);
        }
    }

    [Fact]
    public void AnAdminSummonsThePlayerToWhereTheyStand()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            var (x, y) = server.GetSpawnPoint(WorldName);
            server.SetAdminStatus("bot-ADMIN", GameServer.AdminStatusAdmin);
            server.AddBot(WorldName, "ADMIN", x + 6, y);
            Assert.True(start.RunUntil(() => InWorld(WorldName), 20f), "not in the world");

            // The server tells us to warp: we stand where the admin stands.
            server.BotSummons("ADMIN", Host.ReturningPlayerId);
            Assert.True(start.RunUntil(() => Controller.player.GetPlayerMapPoint() == new BasicTypes.Vector2i(x + 6, y), 3f), "not summoned");
            start.RunUntil(() => false, 0.5f);
            Assert.Equal(new BasicTypes.Vector2i(x + 6, y), Controller.player.GetPlayerMapPoint());
        }
    }
}
