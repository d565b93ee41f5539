// The title scene as its scene file holds it: a TitleUpdater with Updater and its three prefabs
// (AudioManager, NetworkClient, UserIdent, each tagged so), the title canvas with its progress bar
// and tip text, the camera, the event system and the TitleScreenLogic object with its fields.
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class TitleScene
{
    public static void Build()
    {
        var camera = SceneKit.Add<Camera>("Title Main Camera", tag: "MainCamera");
        camera.gameObject.AddComponent<AudioListener>();
        SceneKit.Add<EventSystem>("TitleEventSystem");

        var canvas = SceneKit.Add<Canvas>("TitleCanvas");
        var progressBar = SceneKit.Path<Image>(canvas.transform, "ProgressBar");
        progressBar.rectTransform.sizeDelta = new Vector2(400f, 20f);
        var tips = SceneKit.Path<TextMeshProUGUI>(canvas.transform, "Tips");

        var updater = SceneKit.Object("TitleUpdater", tag: "Updater").AddComponent<Updater>();
        updater.audioManagerPrefab = Prefabs.AudioManager();
        updater.networkClientPrefab = Prefabs.NetworkClient();
        updater.userIdentPrefab = Prefabs.UserIdent();

        var logic = SceneKit.Object("TitleScreenLogic").AddComponent<TitleScreenLogic>();
        logic.canvas = canvas;
        logic.progressBar = progressBar;
        logic.tipsText = tips;
        logic.loadingScreenPrefab = Prefabs.LoadingScreen();
        logic.popupPrefab = EngineHost.CreatePrefab("Popup");
        logic.instructionEventListenerPrefab = SceneKit.Prefab<InstructionEventListener>("InstructionEventListener").gameObject;
    }
}
