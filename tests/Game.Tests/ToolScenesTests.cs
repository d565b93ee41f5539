// The tool scenes the start opens by name instead of the title: the level editor
// (the world offline in level editor mode, saved to files and to Redis), the block viewer and the
// test scenes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Kernys.Bson;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ToolScenesTests
{
    // The start opening a tool scene; the log is kept, its exceptions apart.
    sealed class ToolStart : IDisposable
    {
        public readonly Start Start;
        public readonly List<string> Exceptions = new List<string>(), Log = new List<string>();
        readonly Action<string, LogType> record;

        public ToolStart(string scene)
        {
            record = (text, type) => { Log.Add(text); if (type == LogType.Exception || type == LogType.Error) Exceptions.Add(text); };
            EngineHost.LogReceived += record;
            ToolScenes.StartScene = scene;
            Start = new Start();
        }

        public void Dispose()
        {
            ToolScenes.StartScene = null;
            EngineHost.LogReceived -= record;
            Start.Dispose();
        }
    }

    static void PressEditorButton(string name) => UnityEngine.Object.FindObjectOfType<LevelEditorButtonsUI>().transform.Find(name).GetComponent<Button>().Press();

    static BSONObject Decompress(byte[] data) => SimpleBSON.Load(LZMAtools.DecompressLZMAByteArrayToByteArray(data));

    static GameObject EditorButton(string name) => UnityEngine.Object.FindObjectOfType<LevelEditorButtonsUI>().transform.Find(name).gameObject;

    static GameObject Slot(World.BlockType blockType) => ControllerHelper.gameplayUI.GetInventoryControl().GetTransformWithInventoryKey(new PlayerData.InventoryKey(blockType, ConfigData.GetBlockTypeInventoryItemType(blockType))).Find("Button").gameObject;

    static bool EditorOpen() => UnityEngine.Object.FindObjectOfType<LevelEditorButtonsUI>() != null && ControllerHelper.worldController.player != null;

    static bool WorldOpen() => SceneManager.GetActiveScene().name == SceneLoader.worldSceneName && ControllerHelper.worldController != null && ControllerHelper.worldController.player != null;

    [Fact]
    public void LevelEditorEditsTheWorldOfflineSavesItToFilesAndRedisAndLoadsItBack()
    {
        string redisAddress = Environment.GetEnvironmentVariable("REDIS_ADDRESS") ?? "127.0.0.1:6379";
        using (var tool = new ToolStart(LevelEditorScene.Name))
        {
            var start = tool.Start;
            Assert.True(start.RunUntil(EditorOpen, 10f), "no level editor");
            start.RunUntil(() => false, 0.2f);
            Assert.Equal(LevelEditorScene.Name, SceneManager.GetActiveScene().name);
            var controller = ControllerHelper.worldController;
            Assert.True(LevelEditor.useLevelEditor);
            Assert.True(controller.isNetworkClientDisabled);
            Assert.Equal("LevelEditorCameraTarget", ControllerHelper.jalvovikCamera.targetTransform.name);
            var world = controller.world;
            int bedrock = Count(world, World.BlockType.Bedrock);
            Assert.True(bedrock > 0);

            // Nothing saved yet: Load stays in the editor.
            PressEditorButton("LoadButton");
            start.RunUntil(() => false, 0.1f);
            Assert.Same(controller, ControllerHelper.worldController);

            // A gem dropped in front of the player; the backgrounds hidden by their toggle.
            PressEditorButton("DropGemButton");
            Assert.Single(world.collectables);
            Assert.True(world.collectables[0].isGem);
            EditorButton("BlockBackgroundToggle").GetComponent<Toggle>().isOn = false;
            var backgrounds = GameObject.FindGameObjectWithTag("BlockBackgroundLayer").transform;
            Assert.True(backgrounds.childCount > 0);
            Assert.All(Enumerable.Range(0, backgrounds.childCount), i => Assert.False(backgrounds.GetChild(i).GetComponent<Renderer>().enabled));

            // Two blocks placed from the drawer on empty points near the player; the fist (LeftControl) breaks the second, which drops itself.
            var at = controller.player.GetPlayerMapPoint();
            var empty = Enumerable.Range(-3, 7).Where(dx => Math.Abs(dx) > 1).Select(dx => new BasicTypes.Vector2i(at.x + dx, at.y + 1)).Where(p => world.GetBlockType(p) == World.BlockType.None).ToList();
            WorldTests.Press(start, Slot(World.BlockType.Sand));
            WorldTests.Tap(start, empty[0]);
            WorldTests.Press(start, Slot(World.BlockType.OrangeBlock));
            WorldTests.Tap(start, empty[1]);
            Assert.Equal(World.BlockType.Sand, world.GetBlockType(empty[0]));
            Assert.Equal(World.BlockType.OrangeBlock, world.GetBlockType(empty[1]));
            InputHost.PressKey(KeyCode.LeftControl);
            InputHost.ReleaseKey(KeyCode.LeftControl);
            start.RunUntil(() => false, 0.1f);
            Assert.Equal(WorldController.SelectedTool.Fist, controller.selectedTool);
            for (int hits = 0; hits < 10 && world.GetBlockType(empty[1]) != World.BlockType.None; hits++) WorldTests.Tap(start, empty[1]);
            Assert.Equal(World.BlockType.None, world.GetBlockType(empty[1]));
            Assert.Contains(world.collectables, c => c.blockType == World.BlockType.OrangeBlock);
            // A cave wall and water placed from the drawer too.
            WorldTests.Press(start, Slot(World.BlockType.CaveWall));
            WorldTests.Tap(start, empty[2]);
            WorldTests.Press(start, Slot(World.BlockType.Water));
            WorldTests.Tap(start, empty[3]);

            // Saved: the world as XML and as compressed BSON in the data folder.
            PressEditorButton("SaveButton");
            string xml = Path.Combine(Application.persistentDataPath, "save.xml");
            BSONObject fromXml = Decompress(XMLToBSON.ConvertUncompressedAndCompressFile(xml));
            BSONObject saved = Decompress(File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "SAVEFILEBSON")));
            Assert.Equal(world.worldName, fromXml["WorldName"].stringValue);
            Assert.Equal(saved["BlockLayer"].binaryValue, fromXml["BlockLayer"].binaryValue);

            // A world the worlds service doesn't know can't be downloaded.
            LevelEditorScene.ServeWorldsApi(start.Host);
            PressEditorButton("DownloadButton");
            Assert.True(start.RunUntil(() => tool.Log.Contains("Cannot find world name: " + world.worldName), 5f), "not refused");

            // Uploaded: the worlds service names the world's id, the world goes to Redis under it.
            LevelEditorScene.ServeWorldsApi(start.Host, LevelEditorScene.EditorWorldName);
            Environment.SetEnvironmentVariable("REDIS_ADDRESS", redisAddress);
            using (var redis = StackExchange.Redis.ConnectionMultiplexer.Connect(redisAddress))
            {
                var db = redis.GetDatabase();
                db.KeyDelete("W1000_worldData");
                PressEditorButton("UploadButton");
                Assert.True(start.RunUntil(() => db.KeyExists("W1000_worldData"), 10f), "nothing in Redis");
                BSONObject uploaded = Decompress((byte[])db.StringGet("W1000_worldData"));
                Assert.Equal(saved["BlockLayer"].binaryValue, uploaded["BlockLayer"].binaryValue);
            }

            // Downloaded, then (the editor opened again) loaded: the world scene, offline, with the same world.
            foreach (string button in new[] { "DownloadButton", "LoadButton" })
            {
                if (button == "LoadButton")
                {
                    SceneManager.LoadScene(LevelEditorScene.Name);
                    Assert.True(start.RunUntil(EditorOpen, 10f), "editor not open again");
                }
                PressEditorButton(button);
                Assert.True(start.RunUntil(WorldOpen, 10f), button + " did not load");
                var loaded = ControllerHelper.worldController.world;
                Assert.False(LevelEditor.useLevelEditor);
                Assert.Equal(bedrock, Count(loaded, World.BlockType.Bedrock));
                Assert.Equal(World.BlockType.Sand, loaded.GetBlockType(empty[0]));
                Assert.Equal(World.BlockType.None, loaded.GetBlockType(empty[1]));
                Assert.Equal(World.BlockType.CaveWall, loaded.GetBlockBackgroundType(empty[2]));
                Assert.Equal(World.BlockType.Water, loaded.GetBlockWaterType(empty[3]));
                Assert.Equal(2, loaded.collectables.Count);
            }
            Assert.Empty(tool.Exceptions);
        }
    }

    static int Count(World world, World.BlockType type)
    {
        int count = 0;
        for (int x = 0; x < world.worldSizeX; x++)
            for (int y = 0; y < world.worldSizeY; y++)
                if (world.GetBlockType(x, y) == type) count++;
        return count;
    }

    [Fact]
    public void BlockViewerStepsThroughTheBlocksAndTreesWithTheirArt()
    {
        using (var tool = new ToolStart("BlockViewer"))
        {
            var start = tool.Start;
            start.RunUntil(() => false, 0.2f);
            var viewer = UnityEngine.Object.FindObjectOfType<BlockViewerShadow>();
            var block = viewer.block.GetComponent<SpriteRenderer>();
            var list = viewer.blockTypeDropDownList;
            Assert.True(list.options.Count > 1);

            // A block picked by its number: its art, and its place in the list.
            viewer.blockTypeInputField.text = ((int)World.BlockType.SoilBlock).ToString();
            viewer.blockTypeInputField.onEndEdit.Invoke(viewer.blockTypeInputField.text);
            Assert.Equal(World.BlockType.SoilBlock.ToString(), list.options[list.value].text);
            Assert.NotNull(block.sprite);
            Assert.Same(ControllerHelper.genericStorage.GetBlockSprite(World.BlockType.SoilBlock, BlockDirection.None, 0), block.sprite);

            // The next one by finger, and back.
            int at = list.value;
            WorldTests.Press(start, GameObject.Find("BlockViewer/NextButton"));
            Assert.Equal(at + 1, list.value);
            var next = (World.BlockType)int.Parse(viewer.blockTypeInputField.text);
            Assert.Equal(next.ToString(), list.options[list.value].text);
            Assert.Same(ControllerHelper.genericStorage.GetBlockSprite(next, BlockDirection.None, 0), block.sprite);
            WorldTests.Press(start, GameObject.Find("BlockViewer/PreviousButton"));
            Assert.Equal(at, list.value);
            Assert.Equal(((int)World.BlockType.SoilBlock).ToString(), viewer.blockTypeInputField.text);

            // A block, a tree and its growth step picked from their lists by finger.
            WorldTests.Press(start, list.gameObject);
            WorldTests.Press(start, list.transform.Find("Dropdown List").GetChild(at + 2).gameObject);
            Assert.Equal(at + 2, list.value);
            var picked = (World.BlockType)int.Parse(viewer.blockTypeInputField.text);
            Assert.Equal(picked.ToString(), list.options[at + 2].text);
            Assert.Same(ControllerHelper.genericStorage.GetBlockSprite(picked, BlockDirection.None, 0), block.sprite);
            WorldTests.Press(start, viewer.treeIndexDropDownList.gameObject);
            WorldTests.Press(start, viewer.treeIndexDropDownList.transform.Find("Dropdown List/Item 3: 3").gameObject);
            WorldTests.Press(start, viewer.treeStepDropDownList.gameObject);
            WorldTests.Press(start, viewer.treeStepDropDownList.transform.Find("Dropdown List/Item 2: 2").gameObject);
            Assert.Same(ControllerHelper.genericStorage.GetTreeTop(3, 2), viewer.tree.Find(ConfigData.treeChildSpriteTopName).GetComponent<SpriteRenderer>().sprite);
            Assert.Empty(tool.Exceptions);
        }
    }

    // Each test scene opens by its name and does what it is for.
    [Theory]
    [InlineData("AIEnemyAnimationTestScene")]
    [InlineData("JalvovikAnimationTestScene")]
    [InlineData("JalvovikColorTestScene")]
    [InlineData("PlayerStutteringTest")]
    [InlineData("AnimationFPSTest")]
    [InlineData("InstantiateMoreTest")]
    [InlineData("MemoryTesting")]
    [InlineData("HSVTesting")]
    [InlineData("FPS")]
    [InlineData("FPSUGUI")]
    [InlineData("Benchmark03")]
    public void TestSceneOpensAndDoesItsWork(string scene)
    {
        using (var tool = new ToolStart(scene))
        {
            var start = tool.Start;
            start.RunUntil(() => false, 0.2f);
            Assert.Equal(scene, SceneManager.GetActiveScene().name);
            switch (scene)
            {
                case "AIEnemyAnimationTestScene":
                    var enemyTest = UnityEngine.Object.FindObjectOfType<AIEnemyAnimationTestScene>();
                    enemyTest.InstantiateNewAiEnemy();
                    enemyTest.PlayAnimation(AIEnemyAnimationAnimationNames.Walk, 2);
                    Assert.NotNull(enemyTest.aiEnemyGameObject);
                    Assert.Equal(4, enemyTest.GetCurrentAnimationFrameCount());
                    enemyTest.DestroyALlAIEnemies();
                    Assert.Empty(GameObject.FindGameObjectsWithTag("AIEnemy"));
                    break;
                case "JalvovikAnimationTestScene":
                    var animationTest = UnityEngine.Object.FindObjectOfType<JalvovikAnimationTestScene>();
                    animationTest.PlayAnimation(AnimationNames.Idle, 0);
                    animationTest.PlayAnimationHead(AnimationNames.FaceHappy, 0);
                    Assert.True(animationTest.GetCurrentBodyAnimationFrameCount() > 0);
                    Assert.True(animationTest.GetCurrentHeadAnimationFrameCount() > 0);
                    animationTest.PlayAnimation(AnimationNames.Invisible, 0);
                    Assert.False(animationTest.wrapper.activeSelf);
                    break;
                case "PlayerStutteringTest":
                    var box = GameObject.Find("Player").transform;
                    float farthest = 0f;
                    start.RunUntil(() => { farthest = Math.Max(farthest, box.position.x); return false; }, 6f);
                    Assert.True(farthest > 10f, "did not walk to the turning point");
                    Assert.True(box.position.x < farthest, "did not turn back");
                    Assert.True(box.GetComponent<Prime31.CharacterController2D>().isGrounded);
                    // The Up arrow, pressed through the host, jumps.
                    Assert.True(start.RunUntil(() => { InputHost.PressKey(KeyCode.UpArrow); InputHost.ReleaseKey(KeyCode.UpArrow); return box.position.y > 1f; }, 1f), "no jump");
                    break;
                case "AnimationFPSTest":
                    Assert.Equal(51, GameObject.FindGameObjectsWithTag("Player").Length);
                    break;
                case "InstantiateMoreTest":
                    Assert.Equal(5000, UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Length);
                    break;
                case "HSVTesting":
                    var hsv = UnityEngine.Object.FindObjectOfType<HSVTesting>();
                    hsv.hue = 120;
                    hsv.saturation = 50;
                    start.RunUntil(() => false, 0.05f);
                    Assert.Equal(Functions.HSLToColor(120, 50, 0), hsv.sprite.color);
                    break;
                case "FPS":
                    start.RunUntil(() => false, 0.6f);
                    Assert.Equal(60f, float.Parse(UnityEngine.Object.FindObjectOfType<GUIText>().text, System.Globalization.CultureInfo.InvariantCulture), 0);
                    break;
                case "FPSUGUI":
                    start.RunUntil(() => false, 0.6f);
                    Assert.Equal(60f, float.Parse(UnityEngine.Object.FindObjectOfType<FPSUGUI>().GetComponent<TextMeshProUGUI>().text, System.Globalization.CultureInfo.InvariantCulture), 0);
                    break;
                case "Benchmark03":
                    var texts = UnityEngine.Object.FindObjectsOfType<TextMeshPro>();
                    Assert.Equal(12, texts.Length);
                    Assert.All(texts, text => Assert.Equal("@", text.text));
                    break;
            }
            Assert.Empty(tool.Exceptions);
        }
    }
}
