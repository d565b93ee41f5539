// The start: plays Unity's part for the game client. It starts the game server and chat server
// stand-ins on loopback, points the client at them, registers the scenes and runs the frame loop
// from the title scene until the player stands in the main menu, the character creation or the
// world named on the command line.
//
//   dotnet run --project example -- [WORLDNAME] [--frames N]
using System;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        string worldName = null;
        int maxFrames = 60 * 120;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--frames" && i + 1 < args.Length) maxFrames = int.Parse(args[++i]);
            else worldName = args[i].ToUpperInvariant();
        }

        EngineHost.Paced = true;
        using (var host = new Host())
        {
            host.Start(worldName);
            bool arrived = EngineHost.RunUntil(() => host.HasArrived(worldName), maxFrames);
            Console.WriteLine(host.Describe());
            return arrived ? 0 : 1;
        }
    }
}
