// The login scene as its scene file holds it (SceneLoader.GoToLoginMenu loads it when the player has
// logged out): the camera, the event system and the canvas with the MainMenuLogin screen: its
// contents with the name and password fields and the log in, start new game and forgot buttons, and
// the two helper bubbles that show what is wrong.
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class LoginScene
{
    public static void Build()
    {
        var camera = SceneKit.Add<Camera>("Main Camera", tag: "MainCamera");
        camera.gameObject.AddComponent<AudioListener>();
        SceneKit.Add<EventSystem>("EventSystem");
        var canvas = SceneKit.Add<Canvas>("Canvas").transform;

        var login = SceneKit.Object("MainMenuLogin", canvas).AddComponent<MainMenuLogin>();
        var group = SceneKit.Path(login.transform, "Contents/Group Login").transform;
        login.groupLogin = group.gameObject;
        Field(group, "Input TextField Name");
        Field(group, "Input TextField Password");
        login.buttonLogIn = SceneKit.Path<Button>(group, "Button Log In");
        login.buttonStartNewGame = SceneKit.Path<Button>(group, "Button Start New Game");
        login.buttonForgotInfo = SceneKit.Path<Button>(group, "Button Forgot Info");

        Bubble(canvas, "Helper Bubble Username");
        Bubble(canvas, "Helper Bubble Password");
    }

    static TMP_InputField Field(Transform group, string name)
    {
        SceneKit.Path<RectTransform>(group, name);
        return SceneKit.Path<TMP_InputField>(group, name);
    }

    static void Bubble(Transform canvas, string name)
    {
        SceneKit.Path<TextMeshProUGUI>(canvas, name + "/Label");
        SceneKit.Path<MainMenuTextBubbleScript>(canvas, name);
    }
}
