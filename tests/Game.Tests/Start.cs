// Starts the program as the example does (server stand-ins, title scene, frame loop) for a
// test, and runs frames in real time until what the test waits for holds. Each start begins like a
// new process: the game's static fields get back the values they had before the first start.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public sealed class Start : IDisposable
{
    static List<KeyValuePair<FieldInfo, object>> firstStatics;

    public readonly Host Host = new Host();

    // worldName: join that world as a player the server knows; null: a new player, or with
    // returning the player the server knows, who goes to the main menu.
    public Start(string worldName = null, bool returning = false)
    {
        RestoreStatics();
        EngineHost.Paced = true;
        Host.Start(worldName, returning: returning);
    }

    public bool RunUntil(Func<bool> condition, float seconds = 20f)
    {
        return EngineHost.RunUntil(condition, (int)(seconds / EngineHost.FrameTime));
    }

    public void Dispose()
    {
        Host.Dispose();
        EngineHost.Reset();
    }

    static void RestoreStatics()
    {
        if (firstStatics == null)
        {
            firstStatics = new List<KeyValuePair<FieldInfo, object>>();
            foreach (var type in typeof(WorldController).Assembly.GetTypes())
            {
                if (type.IsGenericTypeDefinition) continue;
                foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!field.IsLiteral && !field.IsInitOnly) firstStatics.Add(new KeyValuePair<FieldInfo, object>(field, field.GetValue(null)));
            }
            return;
        }
        foreach (var pair in firstStatics) pair.Key.SetValue(null, pair.Value);
    }
}
