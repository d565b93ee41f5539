// The scenes of the build, by the names SceneLoader and the title screen load them.
using UnityEngine;

public static class Scenes
{
    public static void Register()
    {
        Prefabs.Clear();
        EngineHost.RegisterScene(SceneLoader.titleSceneName, TitleScene.Build);
    }
}
