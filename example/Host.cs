// The start's host: the server stand-ins on loopback, the settings that point the client at them,
// the engine's folders and the scenes. Tests use it the same way as Program does.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.SceneManagement;

public sealed class Host : IDisposable
{
    public const string ReturningPlayerId = "example-returning-player";
    public const string ReturningPlayerName = "EXAMPLE";

    public LocalGameServer.GameServer GameServer { get; private set; }
    public LocalChatServer.ChatServer ChatServer { get; private set; }
    public LocalNewsServer.NewsServer NewsServer { get; private set; }

    // The content hosts of the news, social and world of the week pages, served by the news server.
    static readonly string[] contentHosts = { "news.example", "s3.amazonaws.com", "img.youtube.com", "i.ytimg.com" };

    // worldName: join that world as a player the server already knows; null: start as a new player,
    // or with returning the player the server knows, who goes to the main menu.
    public void Start(string worldName = null, string dataFolder = null, bool returning = false)
    {
        EngineHost.Reset();
        EngineHost.ResourcesRoot = Path.Combine(AppContext.BaseDirectory, "Resources");
        EngineHost.PersistentDataPath = dataFolder ?? Path.Combine(Path.GetTempPath(), "game-client-" + Guid.NewGuid().ToString("N"));

        Environment.SetEnvironmentVariable("GAME_SERVER_HOST", IPAddress.Loopback.ToString());
        Environment.SetEnvironmentVariable("GAME_SERVER_PORT", FreePort().ToString());
        Environment.SetEnvironmentVariable("CHAT_SERVER_HOST", IPAddress.Loopback.ToString());
        Environment.SetEnvironmentVariable("CHAT_SERVER_PORT", FreePort().ToString());
        GameServer = LocalGameServer.GameServer.FromSettings();
        GameServer.Start();
        ChatServer = LocalChatServer.ChatServer.FromSettings();
        ChatServer.Start();
        Environment.SetEnvironmentVariable("NEWS_SERVER_PORT", FreePort().ToString());
        NewsServer = LocalNewsServer.NewsServer.FromSettings();
        NewsServer.Start();
        foreach (var host in contentHosts) EngineHost.RedirectWebHost(host, NewsServer.BaseUrl);

        if (worldName != null || returning)
        {
            GameServer.AddReturningPlayer(ReturningPlayerId, ReturningPlayerName);
            PlayerPrefs.SetString("CognitoID", ReturningPlayerId); // UserIdent's saved identity
            NetworkClient.joinWorldOnConnect = worldName;
        }

        Scenes.Register();
        EngineHost.LoadScene(SceneLoader.titleSceneName);
    }

    public bool HasArrived(string worldName)
    {
        if (worldName != null)
        {
            var controller = ControllerHelper.worldController;
            return SceneManager.GetActiveScene().name == SceneLoader.worldSceneName
                && controller != null && controller.player != null
                && controller.world != null && controller.world.worldName == worldName
                && ControllerHelper.networkClient.playerConnectionStatus == PlayerConnectionStatus.InRoom
                && controller.player.gameObject.activeInHierarchy
                && controller.player.GetComponent<Prime31.CharacterController2D>().isGrounded;
        }
        return GameObject.Find("MainMenuLogic") != null || GameObject.Find("CharacterCreationLogic") != null;
    }

    public string Describe()
    {
        var world = ControllerHelper.worldController != null ? ControllerHelper.worldController.world : null;
        var player = ControllerHelper.worldController != null ? ControllerHelper.worldController.player : null;
        return "scene " + SceneManager.GetActiveScene().name
            + ", player " + (StaticPlayer.playerData != null ? StaticPlayer.playerName : "(no player data)")
            + (world != null ? ", world " + world.worldName + " " + world.worldSizeX + "x" + world.worldSizeY : string.Empty)
            + (player != null ? ", " + GameObject.FindGameObjectWithTag("BlockLayer").transform.childCount + " blocks laid out, player at map point "
                + player.GetPlayerMapPoint() + (player.GetComponent<Prime31.CharacterController2D>().isGrounded ? " standing" : " in the air") : string.Empty);
    }

    public void Dispose()
    {
        NewsServer?.Stop();
        ChatServer?.Stop();
        GameServer?.Stop();
    }

    static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}
