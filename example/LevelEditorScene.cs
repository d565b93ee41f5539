// The level editor scene as its scene file holds it: the world scene offline (its Updater's network
// client prefab has the client switched off, so the world controller makes a local world), an
// object that puts the game in level editor mode (LevelEditor.useLevelEditor, which the Updater
// clears on waking, so it wakes after it), and the level editor's buttons that RootUI spawns over
// the UI, each wired to its handler as the prefab's persistent calls hold them.
using System;
using System.Collections.Generic;
using System.Text.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class LevelEditorScene
{
    public const string Name = "LevelEditor";

    // The worlds service the level editor asks a world's id from, before saving it to Redis.
    public const string WorldsApiHost = "worlds-api.example";
    public const string WorldsApiPath = "/prod/TinyWorlds_GetWorldId";

    public static void Build()
    {
        WorldScene.Build();
        GameObject.FindGameObjectWithTag("Updater").GetComponent<Updater>().networkClientPrefab = OfflineNetworkClient();
        SceneKit.Object("LevelEditorMode").AddComponent<LevelEditorMode>();
        GameObject.Find("CanvasUI").GetComponent<RootUI>().levelEditorButtonsPrefab = Buttons();
    }

    // The world the level editor makes, as the world controller names it.
    public const string EditorWorldName = "Local";

    // The worlds service knows the worlds named: asked for one ({"worldName": name}), it answers its
    // id (quoted, as its JSON string), one for each name, the same each time (W1000, W1001, ...);
    // a name it doesn't know gets null, which the editor reads as a world it can't find.
    public static void ServeWorldsApi(Host host, params string[] worldNames)
    {
        var ids = new Dictionary<string, string>();
        host.NewsServer.Serve(WorldsApiPath, request =>
        {
            string name = JsonDocument.Parse(request).RootElement.GetProperty("worldName").GetString();
            if (Array.IndexOf(worldNames, name) < 0) return "null";
            lock (ids)
            {
                if (!ids.TryGetValue(name, out string id)) ids[name] = id = "W" + (1000 + ids.Count);
                return "\"" + id + "\"";
            }
        });
        EngineHost.RedirectWebHost(WorldsApiHost, host.NewsServer.BaseUrl);
    }

    static GameObject OfflineNetworkClient()
    {
        var client = SceneKit.Prefab<NetworkClient>("NetworkClient");
        client.gameObject.tag = "NetworkClient";
        client.playerPrefab = Prefabs.Player();
        client.enabled = false;
        return client.gameObject;
    }

    public static GameObject Buttons()
    {
        var go = EngineHost.CreatePrefab("LevelEditorButtons");
        go.AddComponent<RectTransform>().sizeDelta = new Vector2(1280f, 720f);
        var ui = go.AddComponent<LevelEditorButtonsUI>();
        Button("SaveButton", go.transform, "Save").onClick.AddListener(ui.SaveWorldLevelEditorButton);
        Button("LoadButton", go.transform, "Load").onClick.AddListener(ui.LoadWorldLevelEditorButton);
        Button("UploadButton", go.transform, "Upload").onClick.AddListener(ui.UploadFile);
        Button("DownloadButton", go.transform, "Download").onClick.AddListener(ui.DownloadFile);
        Button("BackgroundButton", go.transform, "Background").onClick.AddListener(ui.ChangeBackgroundLevelEditorButton);
        Button("DestroyDefaultBlocksButton", go.transform, "Clear").onClick.AddListener(ui.DestroyDefaultBlocksButton);
        Button("ZoomInButton", go.transform, "+").onClick.AddListener(ui.ZoomInLevelEditorButton);
        Button("ZoomOutButton", go.transform, "-").onClick.AddListener(ui.ZoomOutLevelEditorButton);
        Toggle("BlockBackgroundToggle", go.transform, ui, nameof(LevelEditorButtonsUI.BlockBackgroundLevelEditorToggle));
        Toggle("BlockToggle", go.transform, ui, nameof(LevelEditorButtonsUI.BlockLevelEditorToggle));
        Toggle("BlockWaterToggle", go.transform, ui, nameof(LevelEditorButtonsUI.BlockWaterLevelEditorToggle));
        Toggle("PlayerToggle", go.transform, ui, nameof(LevelEditorButtonsUI.PlayerLevelEditorToggle), false);
        var gem = Button("DropGemButton", go.transform, "Gem");
        gem.onClick.AddListener(PersistentCall.On(gem.gameObject, ui, nameof(LevelEditorButtonsUI.DropGem), (int)World.GemType.Gem1).Invoke);
        return go;
    }

    static Button Button(string name, Transform parent, string label)
    {
        var button = WorldUiPrefabs.ImageButton(parent, name, 160f, 60f);
        WorldUiPrefabs.Ui<TextMeshProUGUI>(parent, name + "/Text", 150f, 50f).text = label;
        return button;
    }

    static void Toggle(string name, Transform parent, LevelEditorButtonsUI ui, string handler, bool on = true)
    {
        var toggle = WorldUiPrefabs.Ui<Toggle>(parent, name, 160f, 60f);
        toggle.isOn = on;
        var call = toggle.gameObject.AddComponent<ToggleCall>();
        call.target = ui;
        call.method = handler;
        toggle.onValueChanged.AddListener(call.Invoke);
    }
}

// A toggle's persistent call to a handler that takes no value (it reads the toggle itself).
public class ToggleCall : MonoBehaviour
{
    public MonoBehaviour target;
    public string method;

    public void Invoke(bool on) => target.GetType().GetMethod(method, System.Type.EmptyTypes).Invoke(target, null);
}

// Puts the game in level editor mode when the scene wakes.
public class LevelEditorMode : MonoBehaviour
{
    void Awake()
    {
        LevelEditor.useLevelEditor = true;
    }
}
