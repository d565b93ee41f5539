// The start: plays Unity's part for the game client. It starts the game server and chat server
// stand-ins on loopback, points the client at them, registers the scenes and runs the frame loop
// from the title scene until the player stands in the main menu, the character creation or the
// world named on the command line; with --scene, it opens that tool scene (ToolScenes) instead of
// the title and runs it for the frames given (default 300).
//
//   dotnet run --project example -- [WORLDNAME] [--frames N] [--scene NAME]
using System;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        string worldName = null;
        int maxFrames = -1;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--frames" && i + 1 < args.Length) maxFrames = int.Parse(args[++i]);
            else if (args[i] == "--scene" && i + 1 < args.Length) ToolScenes.StartScene = args[++i];
            else worldName = args[i].ToUpperInvariant();
        }

        EngineHost.Paced = true;
        using (var host = new Host())
        {
            host.Start(worldName);
            if (ToolScenes.StartScene != null)
            {
                LevelEditorScene.ServeWorldsApi(host, LevelEditorScene.EditorWorldName);
                EngineHost.RunFrames(maxFrames < 0 ? 300 : maxFrames);
                Console.WriteLine("scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + ", "
                    + UnityEngine.Object.FindObjectsOfType<GameObject>().Length + " objects");
                return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == ToolScenes.StartScene ? 0 : 1;
            }
            if (maxFrames < 0) maxFrames = 60 * 120;
            bool arrived = EngineHost.RunUntil(() => host.HasArrived(worldName), maxFrames);
            Console.WriteLine(host.Describe());
            return arrived ? 0 : 1;
        }
    }
}
