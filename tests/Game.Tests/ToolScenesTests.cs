// Jobs 34 and 35: the tool scenes the start opens by name instead of the title: the level editor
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
    // The start opening a tool scene; the log's exceptions are kept.
    sealed class ToolStart : IDisposable
    {
        public readonly Start Start;
        public readonly List<string> Exceptions = new List<string>();
        readonly Action<string, LogType> record;

        public ToolStart(string scene)
        {
            record = (text, type) => { if (type == LogType.Exception || type == LogType.Error) Exceptions.Add(text); };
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

    static void Press(string path) => GameObject.Find(path).GetComponent<Button>().Press();

    static void PressEditorButton(string name) => UnityEngine.Object.FindObjectOfType<LevelEditorButtonsUI>().transform.Find(name).GetComponent<Button>().Press();

    static BSONObject Decompress(byte[] data) => SimpleBSON.Load(LZMAtools.DecompressLZMAByteArrayToByteArray(data));

    [Fact]
    public void LevelEditorEditsTheWorldOfflineSavesItToFilesAndRedisAndLoadsItBack()
    {
        string redisAddress = Environment.GetEnvironmentVariable("REDIS_ADDRESS") ?? "127.0.0.1:6379";
        using (var tool = new ToolStart(LevelEditorScene.Name))
        {
            var start = tool.Start;
            Assert.True(start.RunUntil(() => UnityEngine.Object.FindObjectOfType<LevelEditorButtonsUI>() != null && ControllerHelper.worldController.player != null, 10f), "no level editor");
            start.RunUntil(() => false, 0.2f);
            Assert.Equal(LevelEditorScene.Name, SceneManager.GetActiveScene().name);
            var controller = ControllerHelper.worldController;
            Assert.True(LevelEditor.useLevelEditor);
            Assert.True(controller.isNetworkClientDisabled);
            Assert.Equal("LevelEditorCameraTarget", ControllerHelper.jalvovikCamera.targetTransform.name);
            var world = controller.world;
            int bedrock = Count(world, World.BlockType.Bedrock);
            Assert.True(bedrock > 0);

            // A gem dropped in front of the player; the backgrounds hidden by their toggle.
            PressEditorButton("DropGemButton");
            Assert.Single(world.collectables);
            Assert.True(world.collectables[0].isGem);
            UnityEngine.Object.FindObjectOfType<LevelEditorButtonsUI>().transform.Find("BlockBackgroundToggle").GetComponent<Toggle>().isOn = false;
            var backgrounds = GameObject.FindGameObjectWithTag("BlockBackgroundLayer").transform;
            Assert.True(backgrounds.childCount > 0);
            Assert.All(Enumerable.Range(0, backgrounds.childCount), i => Assert.False(backgrounds.GetChild(i).GetComponent<Renderer>().enabled));

            // Saved: the world as XML and as compressed BSON in the data folder.
            PressEditorButton("SaveButton");
            string xml = Path.Combine(Application.persistentDataPath, "save.xml");
            BSONObject fromXml = Decompress(XMLToBSON.ConvertUncompressedAndCompressFile(xml));
            BSONObject saved = Decompress(File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "SAVEFILEBSON")));
            Assert.Equal(world.worldName, fromXml["WorldName"].stringValue);
            Assert.Equal(saved["BlockLayer"].binaryValue, fromXml["BlockLayer"].binaryValue);

            // Uploaded: the worlds service names the world's id, the world goes to Redis under it.
            LevelEditorScene.ServeWorldsApi(start.Host, "LVL42");
            Environment.SetEnvironmentVariable("REDIS_ADDRESS", redisAddress);
            using (var redis = StackExchange.Redis.ConnectionMultiplexer.Connect(redisAddress))
            {
                var db = redis.GetDatabase();
                db.KeyDelete("LVL42_worldData");
                PressEditorButton("UploadButton");
                Assert.True(start.RunUntil(() => db.KeyExists("LVL42_worldData"), 10f), "nothing in Redis");
                BSONObject uploaded = Decompress((byte[])db.StringGet("LVL42_worldData"));
                Assert.Equal(saved["BlockLayer"].binaryValue, uploaded["BlockLayer"].binaryValue);
            }

            // Loaded: the world scene, offline, with the saved world.
            PressEditorButton("LoadButton");
            Assert.True(start.RunUntil(() => SceneManager.GetActiveScene().name == SceneLoader.worldSceneName
                && ControllerHelper.worldController != null && ControllerHelper.worldController.player != null, 10f), "not loaded");
            var loaded = ControllerHelper.worldController.world;
            Assert.False(LevelEditor.useLevelEditor);
            Assert.Equal(bedrock, Count(loaded, World.BlockType.Bedrock));
            Assert.Single(loaded.collectables);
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
    public void BlockViewerStepsThroughTheBlocksWithTheirArt()
    {
        using (var tool = new ToolStart("BlockViewer"))
        {
            tool.Start.RunUntil(() => false, 0.2f);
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

            // The next one, and back.
            int at = list.value;
            Press("BlockViewer/NextButton");
            Assert.Equal(at + 1, list.value);
            var next = (World.BlockType)int.Parse(viewer.blockTypeInputField.text);
            Assert.Equal(next.ToString(), list.options[list.value].text);
            Assert.Same(ControllerHelper.genericStorage.GetBlockSprite(next, BlockDirection.None, 0), block.sprite);
            Press("BlockViewer/PreviousButton");
            Assert.Equal(at, list.value);
            Assert.Equal(((int)World.BlockType.SoilBlock).ToString(), viewer.blockTypeInputField.text);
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
