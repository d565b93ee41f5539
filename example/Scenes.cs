// The scenes of the build, by the names SceneLoader and the title screen load them.
using UnityEngine;

public static class Scenes
{
    public static void Register()
    {
        Prefabs.Clear();
        EngineHost.RegisterScene(SceneLoader.titleSceneName, TitleScene.Build);
        EngineHost.RegisterScene(SceneLoader.loginSceneName, LoginScene.Build);
        EngineHost.RegisterScene("CharacterCreation", CharacterCreationScene.Build);
        EngineHost.RegisterScene(SceneLoader.mainMenuSceneName, MainMenuScene.Build);
        EngineHost.RegisterScene(SceneLoader.worldSceneName, WorldScene.Build);
        ToolScenes.Register();
    }
}
