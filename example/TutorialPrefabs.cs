// The tutorial's part of the world scene: the tutorial bot prefab the world controller loads
// (Resources "Prefabs/TutorialBot") for each tutorial bot block, and the tutorial bot menu on the
// UIScript object, where the wrench on a tutorial bot opens it (its text, animations, direction,
// analytics key and custom data).
using UnityEngine;
using UnityEngine.UI;

public static class TutorialPrefabs
{
    // Frames of each body animation, and of each face animation.
    const int bodyFrames = 4;
    const int faceFrames = 2;

    [WorldScenePart]
    static void TutorialPart()
    {
        EngineHost.RegisterResource("Prefabs/TutorialBot", TutorialBot());
        TutorialBotMenu(GameObject.FindGameObjectWithTag("UIScript"));
    }

    // The bot: direction (flipped to face the player) > wrapper (bobs) > body and face sprites.
    // Idle loops and looks at the player; the other body animations play twice and go back to idle,
    // talking three times and back to happy.
    public static GameObject TutorialBot()
    {
        var bot = WorldPrefabs.Bare<TutorialBot>("TutorialBot");
        bot.directionTransform = SceneKit.Path(bot.transform, "Direction").transform;
        bot.wrapperTransform = SceneKit.Path(bot.transform, "Direction/Wrapper").transform;
        bot.bodySpriteRenderer = WorldPrefabs.Child<SpriteRenderer>(bot.transform, "Direction/Wrapper/Body");
        bot.bodyTransform = bot.bodySpriteRenderer.transform;
        bot.faceSpriteRenderer = WorldPrefabs.Child<SpriteRenderer>(bot.transform, "Direction/Wrapper/Body/Face");
        bot.faceTransform = bot.faceSpriteRenderer.transform;
        bot.faceTransform.localPosition = new Vector3(0f, 0.06f, 0f);
        bot.wrapperAnimationOffset = new Vector2[bodyFrames];
        for (int i = 0; i < bodyFrames; i++) bot.wrapperAnimationOffset[i] = new Vector2(0f, i % 2 * 0.01f);

        int bodies = (int)global::TutorialBot.TutorialBotBodyAnimationType.END_OF_ENUM;
        int faces = (int)global::TutorialBot.TutorialBotFaceAnimationType.END_OF_ENUM;
        var parts = new global::TutorialBot.TutorialBotPartsArray { tutorialBotBody = new global::TutorialBot.TutorialBotBodyArray[bodies], tutorialBotFace = new global::TutorialBot.TutorialBotFaceArray[faces] };
        bot.tutorialBotBodyAnimations = new global::TutorialBot.TutorialBotBodyAnimationsArray[bodies];
        for (int i = 0; i < bodies; i++)
        {
            var type = (global::TutorialBot.TutorialBotBodyAnimationType)i;
            parts.tutorialBotBody[i] = new global::TutorialBot.TutorialBotBodyArray { tutorialBotBodyAnimationType = type, sprites = WorldPrefabs.Arts(bodyFrames, 32, 40), offsets = new Vector2[bodyFrames], helper = type.ToString() };
            var frames = new global::TutorialBot.BodyFramesArray[bodyFrames];
            for (int f = 0; f < bodyFrames; f++) frames[f] = new global::TutorialBot.BodyFramesArray { frameCount = 1 };
            bool idle = type == global::TutorialBot.TutorialBotBodyAnimationType.Idle;
            bot.tutorialBotBodyAnimations[i] = new global::TutorialBot.TutorialBotBodyAnimationsArray
            {
                tutorialBotBodyAnimation = type, loop = true, maxLoopCount = idle ? 0 : 2, shouldLookAtPlayer = idle,
                bodyFramesArray = frames, helper = type.ToString()
            };
        }
        bot.tutorialBotFaceAnimations = new global::TutorialBot.TutorialBotFaceAnimationsArray[faces];
        for (int i = 0; i < faces; i++)
        {
            var type = (global::TutorialBot.TutorialBotFaceAnimationType)i;
            parts.tutorialBotFace[i] = new global::TutorialBot.TutorialBotFaceArray { tutorialBotFaceAnimationType = type, sprites = WorldPrefabs.Arts(faceFrames, 16, 12), offsets = new Vector2[faceFrames], helper = type.ToString() };
            bool talk = type == global::TutorialBot.TutorialBotFaceAnimationType.Talk;
            bot.tutorialBotFaceAnimations[i] = new global::TutorialBot.TutorialBotFaceAnimationsArray
            {
                tutorialBotFaceAnimation = type, loop = true, maxLoopCount = talk ? 3 : 0,
                faceFramesArray = new[] { new global::TutorialBot.FaceFramesArray { frameCount = 1 }, new global::TutorialBot.FaceFramesArray { frameCount = 1 } },
                helper = type.ToString()
            };
        }
        bot.tutorialBotParts = new[] { parts };
        return bot.gameObject;
    }

    // The menu's panel under the UIScript object, its fields and buttons wired as the scene holds
    // them (the buttons' persistent calls to the menu's handlers).
    static void TutorialBotMenu(GameObject uiScript)
    {
        var menu = uiScript.AddComponent<TutorialBotMenuUI>();
        var panel = SceneKit.Path(uiScript.transform, "TutorialBotMenu").transform;
        menu.menuParent = panel.gameObject;
        menu.signTextInputField = WorldPrefabs.Child<InputField>(panel, "SignTextInputField");
        menu.deltaKeyInputField = WorldPrefabs.Child<InputField>(panel, "DeltaKeyInputField");
        menu.bodyAnimationText = WorldPrefabs.Child<Text>(panel, "BodyAnimationText");
        menu.playFaceAnimationToggle = WorldPrefabs.Child<Toggle>(panel, "TogglePlayFaceAnimation");
        menu.faceAnimationText = WorldPrefabs.Child<Text>(panel, "FaceAnimationText");
        menu.directionText = WorldPrefabs.Child<Text>(panel, "DirectionText");
        menu.customDataInputField = WorldPrefabs.Child<InputField>(panel, "CustomDataInputField");
        WorldPrefabs.Child<Button>(panel, "ButtonOk").onClick.AddListener(menu.OkButtonClicked);
        WorldPrefabs.Child<Button>(panel, "ButtonCancel").onClick.AddListener(menu.CancelButtonClicked);
        WorldPrefabs.Child<Button>(panel, "ButtonBodyAnimation").onClick.AddListener(menu.BodyAnimationChanged);
        WorldPrefabs.Child<Button>(panel, "ButtonFaceAnimation").onClick.AddListener(menu.FaceAnimationChanged);
        WorldPrefabs.Child<Button>(panel, "ButtonDirection").onClick.AddListener(menu.DirectionChanged);
        menu.signTextInputField.onEndEdit.AddListener(menu.SignTextChanged);
        menu.deltaKeyInputField.onEndEdit.AddListener(menu.DeltaKeyChanged);
        menu.playFaceAnimationToggle.onValueChanged.AddListener(menu.PlayFaceAnimationChanged);
        menu.customDataInputField.onEndEdit.AddListener(value => { int parsed; if (int.TryParse(value, out parsed)) menu.CustomDataChanged(parsed); });
    }
}
