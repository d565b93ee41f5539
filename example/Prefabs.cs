// The prefabs that several scenes hand out, built once per run as templates outside the scenes.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public static class Prefabs
{
    static readonly Dictionary<string, GameObject> made = new Dictionary<string, GameObject>();

    public static void Clear() => made.Clear();

    static GameObject Once(string name, Func<GameObject> build)
    {
        GameObject go;
        if (!made.TryGetValue(name, out go) || go == null) made[name] = go = build();
        return go;
    }

    static GameObject Tagged<T>(string name) where T : Component
    {
        var component = SceneKit.Prefab<T>(name);
        component.gameObject.tag = name;
        return component.gameObject;
    }

    public static GameObject AudioManager() => Once("AudioManager", () => Tagged<AudioManager>("AudioManager"));

    public static GameObject UserIdent() => Once("UserIdent", () => Tagged<UserIdent>("UserIdent"));

    public static GameObject NetworkClient() => Once("NetworkClient", () =>
    {
        var go = Tagged<NetworkClient>("NetworkClient");
        go.GetComponent<NetworkClient>().playerPrefab = Player();
        return go;
    });

    public static GameObject LoadingScreen() => Once("LoadingScreenCanvas", () =>
    {
        var screen = SceneKit.Prefab<LoadingScreen>("LoadingScreenCanvas");
        var root = screen.transform;
        SceneKit.Path<RectTransform>(root, "Loading Screen");
        SceneKit.Path<TextMeshProUGUI>(root, "Loading Screen/Label");
        foreach (var name in new[] { "Background", "BlackVeil", "LoadingAnimation", "LoadingRing" })
            SceneKit.Path(root, "Loading Screen/" + name);
        return screen.gameObject;
    });

    public static GameObject Player() => Once("Player", WorldPrefabs.Player);
}
