// The tool scenes of the project, each a scene of its own as its scene file holds it: the level
// editor, the block viewer and the test scenes of animations, colours, movement and speed. None is
// loaded by the game; the start opens one by name instead of the title (StartScene, set by the
// --scene option): the title's name then loads that scene straight away.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class ToolScenes
{
    // The scene the start opens instead of the title (null: the title).
    public static string StartScene;

    static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>
    {
        { LevelEditorScene.Name, LevelEditorScene.Build },
        { "BlockViewer", BlockViewer },
        { "AIEnemyAnimationTestScene", AIEnemyAnimationTest },
        { "JalvovikAnimationTestScene", JalvovikAnimationTest },
        { "JalvovikColorTestScene", JalvovikColorTest },
        { "PlayerStutteringTest", PlayerStutteringTest },
        { "AnimationFPSTest", AnimationFPSTest },
        { "InstantiateMoreTest", InstantiateMoreTest },
        { "MemoryTesting", MemoryTesting },
        { "HSVTesting", HSVTesting },
        { "FPS", Fps },
        { "FPSUGUI", FpsUgui },
        { "Benchmark03", Benchmark03 },
    };

    public static IEnumerable<string> Names => scenes.Keys;

    public static void Register()
    {
        foreach (var scene in scenes) EngineHost.RegisterScene(scene.Key, scene.Value);
        if (StartScene != null) EngineHost.RegisterScene(SceneLoader.titleSceneName, () => SceneManager.LoadScene(StartScene));
    }

    static Camera Camera()
    {
        var camera = SceneKit.Add<Camera>("Main Camera", tag: "MainCamera");
        camera.orthographic = true;
        camera.transform.position = new Vector3(0f, 0f, -10f);
        return camera;
    }

    // The art storages of the world scene (blocks, trees, UI, animations) and the AI enemies.
    static void Storages()
    {
        WorldPrefabs.Clear();
        WorldScene.Storages();
        GameObject.Find("AIEnemyStorage").GetComponent<AIEnemyStorage>().aiEnemies = WorldEnemyPrefabs.Storage();
    }

    // A block and a tree with their shadows, light and effect, and the inputs that pick the block
    // (list, number, previous / next, frame, direction, other state) and show each part's offset.
    static void BlockViewer()
    {
        Camera();
        // The viewer wakes first: it finds the storages for the generic storage it asks.
        var viewer = SceneKit.Add<BlockViewerShadow>("BlockViewer");
        Storages();
        viewer.block = SceneKit.Path<SpriteRenderer>(viewer.transform, "Block").transform;
        viewer.tree = SceneKit.Path(viewer.transform, "Tree").transform;
        viewer.tree.localPosition = new Vector3(1f, 0f, 0f);
        SceneKit.Path<SpriteRenderer>(viewer.tree, ConfigData.treeChildSpriteTopName);
        SceneKit.Path<SpriteRenderer>(viewer.tree, ConfigData.treeChildSpriteBotName);
        foreach (var shadow in new[] { ConfigData.blockChildShadowCenterName, ConfigData.blockChildShadowRightName, ConfigData.blockChildShadowBottomName, ConfigData.blockChildShadowCornerName })
            SceneKit.Path<SpriteRenderer>(viewer.tree, ConfigData.treeChildShadowName + "/" + shadow);
        viewer.lightPrefab = WorldPrefabs.AnimatedSprite("Light");
        viewer.effectPrefab = WorldPrefabs.AnimatedSprite("Effect");
        viewer.shadowPrefab = WorldPrefabs.Shadow();
        viewer.frameIndexInputField.text = "0";
        viewer.blockTypeInputField.text = "0";
        // The trees of the art storage, five growth steps each, picked by number.
        int trees = UnityEngine.Object.FindObjectOfType<GenericStorage>().treeTops.Length / 5;
        viewer.treeIndexDropDownList.AddOptions(Enumerable.Range(0, trees).Select(i => i.ToString()).ToList());
        viewer.treeStepDropDownList.AddOptions(Enumerable.Range(0, 5).Select(i => i.ToString()).ToList());
        SceneKit.Add<EventSystem>("EventSystem");

        viewer.blockTypeDropDownList.onValueChanged.AddListener(value => viewer.BlockDropDownSelected());
        viewer.blockDirectionTypeDropDownList.onValueChanged.AddListener(value => viewer.BlockDirectionDropDownSelected());
        viewer.treeIndexDropDownList.onValueChanged.AddListener(value => viewer.TreeIndexDropDownSelected());
        viewer.treeStepDropDownList.onValueChanged.AddListener(value => viewer.TreeStepDropDownSelected());
        viewer.blockTypeInputField.onEndEdit.AddListener(text => viewer.UpdateBlockTypeByInputField());
        viewer.frameIndexInputField.onEndEdit.AddListener(text => viewer.UpdateFrameIndex());
        viewer.useAnotherStateToggle.onValueChanged.AddListener(on => viewer.BlockUseAnotherStateToggleChanged());
        SceneKit.Path<Button>(viewer.transform, "PreviousButton").onClick.AddListener(viewer.BlockPreviousClicked);
        SceneKit.Path<Button>(viewer.transform, "NextButton").onClick.AddListener(viewer.BlockNextClicked);
    }

    // An AI enemy posed on a frame of an animation (the scene's inspector calls its methods).
    static void AIEnemyAnimationTest()
    {
        Camera();
        Storages();
        EngineHost.RegisterResource("Prefabs/AIEnemies/" + AIEnemyType.TestBlob, WorldEnemyPrefabs.Enemy(AIEnemyType.TestBlob));
        SceneKit.Object("AIEnemyAnimationTestScene").AddComponent<AIEnemyAnimationTestScene>().aiEnemyType = AIEnemyType.TestBlob;
    }

    // The player's body part animators, posed on a frame of an animation (by the scene's inspector).
    static void JalvovikAnimationTest()
    {
        Camera();
        Storages();
        var wrapper = UnityEngine.Object.Instantiate(Prefabs.Player().transform.Find("Wrapper").gameObject);
        wrapper.name = "Wrapper";
        var test = SceneKit.Object("JalvovikAnimationTestScene").AddComponent<JalvovikAnimationTestScene>();
        test.wrapper = wrapper;
        Transform parts = wrapper.transform.Find("DirectionScale");
        test.playerTorsoAnimator = parts.Find("Torso").GetComponent<AnimatorJalvovik>();
        test.playerTopArmAnimator = parts.Find("TopArm").GetComponent<AnimatorJalvovik>();
        test.playerBottomArmAnimator = parts.Find("BottomArm").GetComponent<AnimatorJalvovik>();
        test.playerLegsAnimator = parts.Find("Legs").GetComponent<AnimatorJalvovik>();
        test.playerBackAnimator = parts.Find("Back").GetComponent<AnimatorJalvovik>();
        test.playerHeadAnimator = parts.Find("Head").GetComponent<AnimatorJalvovik>();
    }

    // The colour test's skin and eyebrow values for two characters.
    static void JalvovikColorTest()
    {
        Camera();
        var test = SceneKit.Object("JalvovikColorTestScene").AddComponent<JalvovikColorTestScene>();
        test.player = new Player[2];
        test.skinColor = new[] { Color.white, Color.white };
        test.skinColorHue = new int[2];
        test.skinColorSat = new int[2];
        test.skinColorBright = new int[2];
        test.eyebrowsColor = new[] { Color.black, Color.black };
        test.eyebrowsColorHue = new int[2];
        test.eyebrowsColorSat = new int[2];
        test.eyebrowsColorBright = new int[2];
    }

    // A box walking back and forth on a floor with the character controller.
    static void PlayerStutteringTest()
    {
        Camera();
        var floor = SceneKit.Object("Floor");
        floor.layer = LayerMask.NameToLayer("Block");
        floor.transform.position = new Vector3(5f, -0.5f, 0f);
        floor.AddComponent<BoxCollider2D>().size = new Vector2(30f, 1f);
        var box = SceneKit.Object("Player");
        box.transform.position = new Vector3(0f, 0.1f, 0f);
        box.AddComponent<SpriteRenderer>().sprite = WorldPrefabs.Art(32, 32);
        box.AddComponent<BoxCollider2D>().size = new Vector2(0.3f, 0.3f);
        box.AddComponent<Rigidbody2D>().isKinematic = true;
        box.AddComponent<Prime31.CharacterController2D>().platformMask = LayerMask.GetMask("Block");
        box.AddComponent<PlayerStutteringTest>();
    }

    // The player character, copied fifty times around it.
    static void AnimationFPSTest()
    {
        Camera();
        Storages();
        var player = UnityEngine.Object.Instantiate(Prefabs.Player().transform.Find("Wrapper").gameObject);
        player.name = "Player";
        player.tag = "Player";
        SceneKit.Object("AnimationFPSTest").AddComponent<AnimationFPSTest>();
    }

    // A block sprite, copied five thousand times.
    static void InstantiateMoreTest()
    {
        Camera();
        WorldPrefabs.Clear();
        SceneKit.Object("InstantiateMoreTest").AddComponent<InstantiateMoreTest>().prefab = WorldPrefabs.BlockSprite();
    }

    // A list of block art.
    static void MemoryTesting()
    {
        Camera();
        var test = SceneKit.Object("MemoryTesting").AddComponent<MemoryTesting>();
        var blocks = new[] { World.BlockType.SoilBlock, World.BlockType.Granite, World.BlockType.Sand };
        test.spriteWrappers = new MemoryTesting.SpriteWrapperArray[blocks.Length];
        for (int i = 0; i < blocks.Length; i++)
            test.spriteWrappers[i] = new MemoryTesting.SpriteWrapperArray { blockType = blocks[i], uiSprite = WorldPrefabs.Art(), sprites = WorldPrefabs.Arts(2), helper = blocks[i].ToString() };
    }

    // A sprite tinted by hue, saturation and lightness.
    static void HSVTesting()
    {
        Camera();
        var sprite = SceneKit.Path<SpriteRenderer>(SceneKit.Object("HSVTesting").transform, "Sprite");
        sprite.sprite = WorldPrefabs.Art();
        var test = sprite.transform.parent.gameObject.AddComponent<HSVTesting>();
        test.sprite = sprite;
    }

    // The frame rate on a GUI text.
    static void Fps()
    {
        Camera();
        var fps = SceneKit.Object("FPS");
        fps.AddComponent<GUIText>();
        fps.AddComponent<FPS>();
    }

    // The frame rate on a UI text.
    static void FpsUgui()
    {
        Camera();
        var canvas = SceneKit.Add<Canvas>("Canvas");
        var text = WorldUiPrefabs.Ui<TextMeshProUGUI>(canvas.transform, "FPSText", 200f, 40f);
        text.gameObject.AddComponent<FPSUGUI>();
    }

    // Twelve TextMeshPro texts.
    static void Benchmark03()
    {
        Camera();
        SceneKit.Object("Benchmark03").AddComponent<TMPro.Examples.Benchmark03>();
    }
}
