// The world scene from the start: entering a world, moving in it, breaking and placing blocks,
// the inventory and the belt, each run through the game's own classes as the program joins them.
using System;
using Prime31;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

public class WorldTests
{
    const string WorldName = "MYWORLD";

    static WorldController Controller => ControllerHelper.worldController;

    // In the world: the server's world arrived, every player already there came, and the local
    // player stands in it (after the teleport it enters by has played).
    static bool InWorld()
    {
        return ControllerHelper.networkClient != null && ControllerHelper.networkClient.playerConnectionStatus == PlayerConnectionStatus.InRoom
            && Controller != null && Controller.player != null && Controller.player.gameObject.activeInHierarchy
            && Controller.player.GetComponent<CharacterController2D>().isGrounded;
    }

    [Fact]
    public void EnterWorldAndStandOnItsBlocks()
    {
        using (var start = new Start(WorldName))
        {
            Assert.True(start.RunUntil(InWorld, 20f), "player not standing in the world");
            var world = Controller.world;
            var player = Controller.player;
            Assert.Equal(WorldName, world.worldName);
            Assert.Equal(SceneLoader.worldSceneName, SceneManager.GetActiveScene().name);

            // The blocks the server sent are laid out, one object each.
            int blocks = 0;
            for (int x = 0; x < world.worldSizeX; x++)
                for (int y = 0; y < world.worldSizeY; y++)
                    if (world.GetBlockType(x, y) != World.BlockType.None) blocks++;
            Assert.True(blocks > 0);
            Assert.Equal(blocks, GameObject.FindGameObjectWithTag("BlockLayer").transform.childCount);
            Assert.Equal(World.BlockType.EntrancePortal, world.GetBlockType(world.GetPlayerStartPosition()));

            // The player stands on the block below the entrance and the camera follows it.
            start.RunUntil(() => false, 1f);
            Assert.True(player.GetComponent<CharacterController2D>().isGrounded);
            Assert.Equal(world.GetPlayerStartPosition(), player.GetPlayerMapPoint());
            Assert.Same(player.transform, ControllerHelper.jalvovikCamera.targetTransform);
            Assert.Equal(0, ControllerHelper.darkController.transform.childCount);
        }
    }

    [Fact]
    public void TheWorldsEdgesStopThePlayer()
    {
        using (var start = new Start(WorldName))
        {
            // A column of water from the ground to the top of the world at its left edge.
            var server = start.Host.GameServer;
            var (x, y) = server.GetSpawnPoint(WorldName);
            for (int dy = y; dy < LocalGameServer.GameServer.WorldHeight; dy++)
                for (int dx = 0; dx < 2; dx++)
                    server.PutWater(WorldName, dx, dy, (int)World.BlockType.Water);
            Assert.True(start.RunUntil(InWorld, 20f));
            var player = Controller.player;
            var box = player.GetComponent<BoxCollider2D>();

            // Walked left into the edge: stopped at it, in the water.
            var left = ControllerHelper.gameplayUI.transform.Find("MoveAndActionButtonsParent/" + LeftButton).gameObject;
            InputHost.Press(0, new Vector2(100f, 100f), left);
            start.RunUntil(() => false, x * ConfigData.tileSizeX / ConfigData.runSpeed + 1f);
            InputHost.Release(0);
            Assert.InRange(box.bounds.min.x, -ConfigData.tileSizeX / 2f - 0.01f, -ConfigData.tileSizeX / 2f + 0.03f);

            // Held jump swims up the water to the top edge, and stops there.
            var jump = ControllerHelper.gameplayUI.transform.Find("MoveAndActionButtonsParent/" + JumpButton).gameObject;
            InputHost.Press(0, new Vector2(1200f, 100f), jump);
            float topEdge = World.defaultWorldSizeY * ConfigData.tileSizeY - ConfigData.tileSizeY / 2f;
            Assert.True(start.RunUntil(() => box.bounds.max.y > topEdge - 0.05f, 10f), "did not swim up to the top");
            start.RunUntil(() => false, 0.5f);
            InputHost.Release(0);
            Assert.InRange(box.bounds.max.y, topEdge - 0.05f, topEdge + 0.01f);
        }
    }

    [Fact]
    public void ADarkWorldIsDarkAroundThePlayer()
    {
        using (var start = new Start(WorldName))
        {
            // The world's lock is a dark one, the player's own.
            var (x, y) = start.Host.GameServer.GetSpawnPoint(WorldName);
            start.Host.GameServer.PutLock(WorldName, x - 2, y, (int)World.BlockType.LockWorldDark, Host.ReturningPlayerId);
            Assert.True(start.RunUntil(InWorld, 20f));

            // Dark tiles over the world around the player: its blocks lit where it stands, darker away
            // from it.
            var tiles = ControllerHelper.darkController.transform;
            Func<int, int, float> alpha = (dx, dy) =>
            {
                var at = Controller.player.GetPlayerMapPoint();
                for (int i = 0; i < tiles.childCount; i++)
                    if (Controller.ConvertWorldPointToMapPoint(tiles.GetChild(i).position) == new BasicTypes.Vector2i(at.x + dx, at.y + dy))
                        return tiles.GetChild(i).GetComponent<SpriteRenderer>().color.a;
                return -1f;
            };
            Assert.True(start.RunUntil(() => tiles.childCount > 0, 2f), "no darkness");
            Assert.InRange(alpha(0, 0), 0.15f, 0.25f);
            Assert.InRange(alpha(3, -1), 0.4f, 0.6f);
            Assert.InRange(alpha(10, -1), 0.75f, 0.8f);

            // The lock punched out and placed again: the world stays dark once, lit where the player stands.
            int darkTiles = tiles.childCount;
            var errors = PlayersTests.Errors();
            var lockAt = new BasicTypes.Vector2i(x - 2, y);
            Break(start, lockAt);
            Assert.True(start.RunUntil(() => StaticPlayer.playerData.GetCount(new PlayerData.InventoryKey(World.BlockType.LockWorldDark, PlayerData.InventoryItemType.Block)) == 1, 3f), "the lock not given back");
            SelectItem(start, World.BlockType.LockWorldDark, PlayerData.InventoryItemType.Block);
            Tap(start, lockAt);
            Assert.True(start.RunUntil(() => Controller.world.GetBlockType(lockAt) == World.BlockType.LockWorldDark, 3f), "the lock not placed again");
            Assert.Equal(darkTiles, tiles.childCount);
            Assert.InRange(alpha(0, 0), 0.15f, 0.25f);
            Assert.Empty(errors);

            // The darkness follows the player.
            Assert.True(HeldDistance(start, RightButton, 0.5f) > ConfigData.tileSizeX * 3f);
            Assert.InRange(alpha(0, -1), 0.25f, 0.35f);
        }
    }

    [Fact]
    public void LosingTheServerInTheWorldGoesBackToTheTitleScene()
    {
        using (var start = new Start(WorldName))
        {
            Assert.True(start.RunUntil(InWorld, 20f));
            start.Host.GameServer.Stop();
            Assert.True(start.RunUntil(() => AndroidDialog.Title == "No connection", 20f), "no retry window");
            Assert.Equal(SceneLoader.titleSceneName, SceneManager.GetActiveScene().name);
        }
    }

    // A finger on the on-screen button at a path under the HUD, held for a while and lifted.
    static void Hold(Start start, string button, float seconds)
    {
        var target = ControllerHelper.gameplayUI.transform.Find("MoveAndActionButtonsParent/" + button).gameObject;
        InputHost.Press(0, new Vector2(100f, 100f), target);
        start.RunUntil(() => false, seconds);
        InputHost.Release(0);
        start.RunUntil(() => false, 0.1f);
    }

    const string RightButton = "-- Movement Buttons --/RightMoveButtonX";
    const string LeftButton = "-- Movement Buttons --/LeftMoveButtonX";
    const string JumpButton = "-- Action Buttons --/JumpButtonX";

    static float HeldDistance(Start start, string button, float seconds)
    {
        float from = Controller.player.transform.position.x;
        Hold(start, button, seconds);
        return Controller.player.transform.position.x - from;
    }

    [Fact]
    public void WalkAndJumpWithTheOnScreenButtons()
    {
        using (var start = new Start(WorldName))
        {
            Assert.True(start.RunUntil(InWorld, 20f));
            var player = Controller.player;
            var controller = player.GetComponent<CharacterController2D>();

            // About the run speed (3 units a second) for the second held.
            Assert.InRange(HeldDistance(start, RightButton, 1f), 2.5f, 3.3f);
            Assert.True(HeldDistance(start, LeftButton, 0.5f) < 0f);

            // A held jump rises and lands while the button is still held.
            float ground = player.transform.position.y, top = ground;
            var jump = ControllerHelper.gameplayUI.transform.Find("MoveAndActionButtonsParent/" + JumpButton).gameObject;
            InputHost.Press(0, new Vector2(1200f, 100f), jump);
            Assert.True(start.RunUntil(() => { top = Math.Max(top, player.transform.position.y); return top > ground && controller.isGrounded; }, 3f), "a held jump did not land");
            InputHost.Release(0);
            Assert.True(top - ground > 0.32f, "jumped less than a block");
            Assert.Equal(ground, player.transform.position.y, 2);
        }
    }

    [Fact]
    public void InWaterThePlayerSwimsSlower()
    {
        using (var start = new Start(WorldName))
        {
            var (x, y) = start.Host.GameServer.GetSpawnPoint(WorldName);
            for (int dx = -6; dx <= 6; dx++)
                for (int dy = 0; dy < 3; dy++)
                    start.Host.GameServer.PutWater(WorldName, x + dx, y + dy, (int)World.BlockType.Water);
            Assert.True(start.RunUntil(InWorld, 20f));
            // The water's run speed (2 units a second) instead of the ground's.
            Assert.InRange(HeldDistance(start, RightButton, 1f), 1.5f, 2.2f);
        }
    }

    [Fact]
    public void SpikesKillThePlayerWhoComesBackAtTheEntranceOrTheLastCheckPoint()
    {
        using (var start = new Start(WorldName))
        {
            var (x, y) = start.Host.GameServer.GetSpawnPoint(WorldName);
            start.Host.GameServer.PutBlock(WorldName, x + 3, y, (int)World.BlockType.Spikes);
            start.Host.GameServer.PutBlock(WorldName, x - 2, y, (int)World.BlockType.CheckPoint);
            start.Host.GameServer.PutBlock(WorldName, x - 5, y, (int)World.BlockType.Spikes);
            Assert.True(start.RunUntil(InWorld, 20f));
            var player = Controller.player;

            // Into the spikes on the right: dead, and back at the entrance.
            var button = ControllerHelper.gameplayUI.transform.Find("MoveAndActionButtonsParent/" + RightButton).gameObject;
            InputHost.Press(0, new Vector2(200f, 100f), button);
            Assert.True(start.RunUntil(() => player.IsPlayerDead(), 3f), "not killed by the spikes");
            InputHost.Release(0);
            Assert.Equal(1, player.myPlayerData.GetDeathCounter());
            Assert.True(start.RunUntil(() => !player.IsPlayerDead(), 10f), "not back alive");
            Assert.Equal(new BasicTypes.Vector2i(x, y), player.GetPlayerMapPoint());

            // Over the checkpoint on the left into the spikes behind it: back at the checkpoint.
            button = ControllerHelper.gameplayUI.transform.Find("MoveAndActionButtonsParent/" + LeftButton).gameObject;
            InputHost.Press(0, new Vector2(100f, 100f), button);
            Assert.True(start.RunUntil(() => player.IsPlayerDead(), 5f), "not killed by the spikes");
            InputHost.Release(0);
            Assert.True(start.RunUntil(() => !player.IsPlayerDead(), 10f), "not back alive");
            Assert.Equal(new BasicTypes.Vector2i(x - 2, y), player.GetPlayerMapPoint());
        }
    }

    // A finger tapping the world at a map point (on the screen where the main camera shows it).
    internal static void Tap(Start start, BasicTypes.Vector2i mapPoint)
    {
        Vector3 screen = ControllerHelper.mainCamera.WorldToScreenPoint(Controller.ConvertMapPointToWorldPoint(mapPoint));
        InputHost.Press(0, new Vector2(screen.x, screen.y));
        start.RunUntil(() => false, 0.1f);
        InputHost.Release(0);
        start.RunUntil(() => false, 0.3f);
    }

    // A tip over the game closes on a tap on it once it says so (after two seconds).
    static void CloseTip(Start start)
    {
        start.RunUntil(() => false, 2.2f);
        InputHost.Press(0, new Vector2(640f, 360f), ControllerHelper.rootUI.GetMenufromCache(typeof(InstructionPopupUI)).gameObject);
        start.RunUntil(() => false, 0.1f);
        InputHost.Release(0);
        start.RunUntil(() => false, 0.1f);
        Assert.Equal(typeof(GameplayUI), ControllerHelper.rootUI.GetTopMostMenuItem());
    }

    // Punches the block at a map point until it breaks; the punches it took.
    internal static int Break(Start start, BasicTypes.Vector2i mapPoint)
    {
        int punches = 0;
        while (Controller.world.GetBlockType(mapPoint) != World.BlockType.None && punches < 10)
        {
            Tap(start, mapPoint);
            punches++;
        }
        return punches;
    }

    [Fact]
    public void PunchBlocksToPiecesAndCollectWhatTheyDrop()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            var (x, y) = server.GetSpawnPoint(WorldName);
            var tree = new BasicTypes.Vector2i(x + 1, y);
            server.PutSeed(WorldName, tree.x, tree.y, (int)World.BlockType.SoilBlock, -1);
            Assert.True(start.RunUntil(InWorld, 20f));
            var world = Controller.world;

            // Each punch takes a hit off the grown tree; the last breaks it, here and on the server.
            Assert.Equal(ConfigData.GetHitsRequired(World.BlockType.Tree), Break(start, tree));
            Assert.True(start.RunUntil(() => server.GetBlock(WorldName, tree.x, tree.y) == 0 && world.collectables.Count > 0, 3f), "no drop");

            // Walking over the drops picks them up: the server moves the tree's blocks into the inventory.
            var soilKey = new PlayerData.InventoryKey(World.BlockType.SoilBlock, PlayerData.InventoryItemType.Block);
            var button = ControllerHelper.gameplayUI.transform.Find("MoveAndActionButtonsParent/" + RightButton).gameObject;
            InputHost.Press(0, new Vector2(200f, 100f), button);
            Assert.True(start.RunUntil(() => StaticPlayer.playerData.GetCount(soilKey) > 0, 3f), "drop not collected");
            InputHost.Release(0);
            Assert.Equal(StaticPlayer.playerData.GetCount(soilKey), server.GetItemCount(Host.ReturningPlayerId, (int)World.BlockType.SoilBlock, (int)PlayerData.InventoryItemType.Block));

            // The first item picked up brings a tip, which a tap closes.
            Assert.True(start.RunUntil(() => ControllerHelper.rootUI.GetTopMostMenuItem() == typeof(InstructionPopupUI), 2f), "no tip");
            CloseTip(start);

            // Soil blocks drop what their row of the blocks file rolls (their seed, themselves, half of
            // them a gem): four at a time broken on the right and walked over, until gems are picked up,
            // here and on the server.
            int gems = StaticPlayer.playerData.GetGemAmount();
            for (int i = 0; i < 3 && StaticPlayer.playerData.GetGemAmount() == gems; i++)
            {
                int from = Controller.player.GetPlayerMapPoint().x;
                for (int dx = 1; dx <= 4; dx++) Break(start, new BasicTypes.Vector2i(from + dx, y - 1));
                start.RunUntil(() => false, 0.3f);
                Assert.All(world.collectables, c => Assert.True(c.isGem || c.blockType == World.BlockType.SoilBlock));
                InputHost.Press(0, new Vector2(200f, 100f), button);
                start.RunUntil(() => false, 1.5f);
                InputHost.Release(0);
            }
            Assert.True(start.RunUntil(() => StaticPlayer.playerData.GetGemAmount() > gems, 1f), "no gems picked up");
            Assert.Equal(StaticPlayer.playerData.GetGemAmount(), server.GetGems(Host.ReturningPlayerId));
        }
    }

    [Fact]
    public void OwnLockBrokenComesBackIntoTheInventory()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            var (x, y) = server.GetSpawnPoint(WorldName);
            server.PutLock(WorldName, x + 1, y, (int)World.BlockType.LockSmall, Host.ReturningPlayerId);
            Assert.True(start.RunUntil(InWorld, 20f));
            var errors = PlayersTests.Errors();
            var lockKey = new PlayerData.InventoryKey(World.BlockType.LockSmall, PlayerData.InventoryItemType.Block);

            Break(start, new BasicTypes.Vector2i(x + 1, y));
            Assert.True(start.RunUntil(() => StaticPlayer.playerData.GetCount(lockKey) == 1, 3f), "the lock not given back");
            Assert.Equal(1, server.GetItemCount(Host.ReturningPlayerId, (int)World.BlockType.LockSmall, (int)PlayerData.InventoryItemType.Block));
            Assert.Empty(errors);
        }
    }

    // A finger on a UI object (a button, a slot), lifted a moment later.
    internal static void Press(Start start, GameObject target)
    {
        InputHost.Press(0, new Vector2(640f, 100f), target);
        start.RunUntil(() => false, 0.1f);
        InputHost.Release(0);
        start.RunUntil(() => false, 0.2f);
    }

    // Selects the item in the inventory drawer: a press on its slot's button.
    internal static void SelectItem(Start start, World.BlockType blockType, PlayerData.InventoryItemType itemType)
    {
        var slot = ControllerHelper.gameplayUI.GetInventoryControl().GetTransformWithInventoryKey(new PlayerData.InventoryKey(blockType, itemType));
        Press(start, slot.Find("Button").gameObject);
        // The first item of a kind selected brings a tip about it.
        if (ControllerHelper.rootUI.GetTopMostMenuItem() == typeof(InstructionPopupUI))
        {
            CloseTip(start);
        }
    }

    [Fact]
    public void PlaceBlocksBackgroundsWaterAndSeedsThatGrowAndCrossbreed()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            var (x, y) = server.GetSpawnPoint(WorldName);
            string me = Host.ReturningPlayerId;
            server.GiveItem(me, (int)World.BlockType.SoilBlock, (int)PlayerData.InventoryItemType.Block, 3);
            server.GiveItem(me, (int)World.BlockType.CaveWall, (int)PlayerData.InventoryItemType.BlockBackground, 2);
            server.GiveItem(me, (int)World.BlockType.Water, (int)PlayerData.InventoryItemType.BlockWater, 2);
            server.GiveItem(me, (int)World.BlockType.SoilBlock, (int)PlayerData.InventoryItemType.Seed, 2);
            server.GiveItem(me, (int)World.BlockType.Sand, (int)PlayerData.InventoryItemType.Seed, 1);
            server.PutSeed(WorldName, x - 4, y, (int)World.BlockType.SoilBlock, 2);
            Assert.True(start.RunUntil(InWorld, 20f));
            var world = Controller.world;

            // A block: shown at once as a waiting block, set when the server says so.
            SelectItem(start, World.BlockType.SoilBlock, PlayerData.InventoryItemType.Block);
            Assert.Equal(WorldController.SelectedTool.SetBlockLayer, Controller.selectedTool);
            Tap(start, new BasicTypes.Vector2i(x + 2, y));
            Assert.True(start.RunUntil(() => world.GetBlockType(x + 2, y) == World.BlockType.SoilBlock, 2f), "block not set");
            Assert.Equal((int)World.BlockType.SoilBlock, server.GetBlock(WorldName, x + 2, y));
            Assert.Equal(2, StaticPlayer.playerData.GetCount(new PlayerData.InventoryKey(World.BlockType.SoilBlock, PlayerData.InventoryItemType.Block)));

            // A background and water, each on its own layer.
            SelectItem(start, World.BlockType.CaveWall, PlayerData.InventoryItemType.BlockBackground);
            Tap(start, new BasicTypes.Vector2i(x - 2, y + 1));
            SelectItem(start, World.BlockType.Water, PlayerData.InventoryItemType.BlockWater);
            Tap(start, new BasicTypes.Vector2i(x - 2, y));
            Assert.True(start.RunUntil(() => world.GetBlockWaterType(x - 2, y) == World.BlockType.Water, 2f), "water not set");
            Assert.Equal(World.BlockType.CaveWall, world.GetBlockBackgroundType(x - 2, y + 1));
            Assert.Equal((int)World.BlockType.CaveWall, server.GetBackground(WorldName, x - 2, y + 1));
            Assert.Equal((int)World.BlockType.Water, server.GetWater(WorldName, x - 2, y));

            // A seed becomes a growing tree; a sand seed on it crossbreeds the two into granite.
            var planted = new BasicTypes.Vector2i(x + 3, y);
            SelectItem(start, World.BlockType.SoilBlock, PlayerData.InventoryItemType.Seed);
            Assert.Equal(WorldController.SelectedTool.SetSeed, Controller.selectedTool);
            Tap(start, planted);
            Assert.True(start.RunUntil(() => world.GetSeedDataAt(planted) != null, 2f), "seed not planted");
            Assert.Equal(World.BlockType.Tree, world.GetBlockType(planted));
            Assert.Equal(World.BlockType.SoilBlock, Controller.GetTreeVisualization(planted).GetSeedData().blockType);
            SelectItem(start, World.BlockType.Sand, PlayerData.InventoryItemType.Seed);
            start.RunUntil(() => false, 0.3f);
            Tap(start, planted);
            Assert.True(start.RunUntil(() => world.GetSeedDataAt(planted).blockType == World.BlockType.Granite, 2f), "no crossbreeding");
            Assert.True(world.GetSeedDataAt(planted).isAlreadyCrossBred);

            // The tree planted before grows ready in its time: the harvest text and the full tree.
            var grown = new BasicTypes.Vector2i(x - 4, y);
            var tree = Controller.GetTreeVisualization(grown);
            Assert.True(start.RunUntil(() => tree.spriteRendererTop.sprite == ControllerHelper.genericStorage.GetTreeTop(World.BlockType.SoilBlock, (int)SeededTreeMono.TreeGrowthSteps.ReadyForHarvesting), 4f), "tree not grown");
        }
    }

    [Fact]
    public void WearAndHoldItemsFromTheInventoryAndPutThemOnTheBelt()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            string me = Host.ReturningPlayerId;
            server.GiveItem(me, (int)World.BlockType.CapeAchievementBlue, (int)PlayerData.InventoryItemType.WearableItem, 1);
            server.GiveItem(me, (int)World.BlockType.WeaponPickAxe, (int)PlayerData.InventoryItemType.Weapon, 1);
            server.GiveItem(me, (int)World.BlockType.Sand, (int)PlayerData.InventoryItemType.Block, 5);
            Assert.True(start.RunUntil(InWorld, 20f));
            var player = Controller.player;

            // A block selected goes on the belt, here and on the server.
            SelectItem(start, World.BlockType.Sand, PlayerData.InventoryItemType.Block);
            var sand = new PlayerData.InventoryKey(World.BlockType.Sand, PlayerData.InventoryItemType.Block);
            Assert.Equal(sand, StaticPlayer.playerData.GetBeltItem());
            Assert.True(start.RunUntil(() => server.GetBeltItem(me) == ((int)World.BlockType.Sand | ((int)PlayerData.InventoryItemType.Block << 24)), 2f), "belt not on the server");

            // A wearable selected twice is worn, a weapon selected twice is held.
            SelectItem(start, World.BlockType.CapeAchievementBlue, PlayerData.InventoryItemType.WearableItem);
            SelectItem(start, World.BlockType.CapeAchievementBlue, PlayerData.InventoryItemType.WearableItem);
            Assert.True(StaticPlayer.playerData.DoPlayerWearWearable(World.BlockType.CapeAchievementBlue));
            SelectItem(start, World.BlockType.WeaponPickAxe, PlayerData.InventoryItemType.Weapon);
            SelectItem(start, World.BlockType.WeaponPickAxe, PlayerData.InventoryItemType.Weapon);
            Assert.Equal(World.BlockType.WeaponPickAxe, player.GetTopArmBlockType());
            Assert.True(start.RunUntil(() => server.GetHotSpot(me, (int)AnimationHotSpots.TopArmItem) == (int)World.BlockType.WeaponPickAxe
                && server.GetHotSpot(me, (int)AnimationHotSpots.Back) == (int)World.BlockType.CapeAchievementBlue, 2f), "not worn on the server");

            // An effect that starts on the arm holding the melee pick axe swings it at once.
            var arm = player.transform.Find(ConfigData.playerTopArm).GetComponent<AnimatorJalvovik>();
            var swing = new GameObject("Swing", typeof(SpriteRenderer));
            swing.transform.SetParent(arm.transform);
            new GameObject("Glow", typeof(SpriteRenderer)).transform.SetParent(swing.transform);
            var effect = swing.AddComponent<EffectAnimatorJalvovik>();
            effect.masterAnimatorJalvovik = arm;
            effect.indexBlockTypeInMasterAnimatorJalvovik = arm.effectAnimator.indexBlockTypeInMasterAnimatorJalvovik;
            effect.animationsArray = new[] { new EffectAnimatorJalvovik.AnimationsArray { blockType = World.BlockType.WeaponPickAxe, loop = true, framesArray = new[] { new EffectAnimatorJalvovik.FramesArray() } } };
            start.RunUntil(() => false, 0.1f);
            Assert.True(effect.IsPlaying(), "the pick axe's effect not playing");

            // The fist slot on the belt takes the fist again.
            var belt = ControllerHelper.gameplayUI.GetInventoryControl().transform.parent.GetComponentInChildren<BeltControl>();
            Press(start, belt.transform.Find("BeltMain/Button").gameObject);
            Assert.Equal(WorldController.SelectedTool.Fist, Controller.selectedTool);

            // The cape is a parachute: held jump, the fall is slow.
            float fastest = 0f;
            var jump = ControllerHelper.gameplayUI.transform.Find("MoveAndActionButtonsParent/" + JumpButton).gameObject;
            InputHost.Press(0, new Vector2(1200f, 100f), jump);
            var controller = player.GetComponent<CharacterController2D>();
            start.RunUntil(() => { fastest = Math.Min(fastest, controller.velocity.y); return false; }, 2.5f);
            InputHost.Release(0);
            Assert.InRange(fastest, ConfigData.maxFallVelocityParachute - 0.5f, 0f);
        }
    }

    // Selects the item (it goes on the belt), holds a finger on its belt slot until its action
    // popup opens, and picks an action there.
    static void ItemAction(Start start, PlayerData.InventoryKey item, int button)
    {
        SelectItem(start, item.blockType, item.itemType);
        var belt = ControllerHelper.gameplayUI.GetInventoryControl().transform.parent.GetComponentInChildren<BeltControl>();
        InputHost.Press(0, new Vector2(640f, 100f), belt.transform.Find("Belt3/Button").gameObject);
        Assert.True(start.RunUntil(() => ControllerHelper.rootUI.GetTopMostMenuItem() == typeof(ActionPopupUI), 2f), "no action popup");
        InputHost.Release(0);
        start.RunUntil(() => false, 0.4f);
        Press(start, ControllerHelper.rootUI.GetMenufromCache(typeof(ActionPopupUI)).transform.Find("Button" + button).gameObject);
        Assert.True(start.RunUntil(() => ControllerHelper.rootUI.GetTopMostMenuItem() == typeof(SliderUI), 2f), "no amount slider");
        start.RunUntil(() => false, 0.3f);
    }

    // Slides the amount and accepts it.
    static void AcceptAmount(Start start, int amount)
    {
        var slider = ControllerHelper.rootUI.GetMenufromCache(typeof(SliderUI)).transform;
        slider.Find("SliderItems/Slider").GetComponent<UnityEngine.UI.Slider>().value = amount;
        Press(start, slider.Find("BottomItems/PositiveButton").gameObject);
    }

    [Fact]
    public void DropAndTrashItemsFromTheInventory()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            string me = Host.ReturningPlayerId;
            var sand = new PlayerData.InventoryKey(World.BlockType.Sand, PlayerData.InventoryItemType.Block);
            server.GiveItem(me, (int)World.BlockType.Sand, (int)PlayerData.InventoryItemType.Block, 5);
            Assert.True(start.RunUntil(InWorld, 20f));

            // Dropped items lie in front of the player.
            ItemAction(start, sand, 2);
            AcceptAmount(start, 2);
            Assert.True(start.RunUntil(() => Controller.world.collectables.Count == 1, 2f), "nothing dropped");
            Assert.Equal(2, Controller.world.collectables[0].amount);
            Assert.Equal(3, StaticPlayer.playerData.GetCount(sand));
            Assert.Equal(3, server.GetItemCount(me, (int)World.BlockType.Sand, (int)PlayerData.InventoryItemType.Block));

            // Trashed items are gone, once the trashing is confirmed.
            ItemAction(start, sand, 1);
            AcceptAmount(start, 1);
            Assert.True(start.RunUntil(() => ControllerHelper.rootUI.GetTopMostMenuItem() == typeof(PopupUI), 2f), "no confirmation");
            start.RunUntil(() => false, 0.3f);
            Press(start, ControllerHelper.rootUI.GetMenufromCache(typeof(PopupUI)).transform.Find("PositiveButton").gameObject);
            Assert.Equal(2, StaticPlayer.playerData.GetCount(sand));
            Assert.True(start.RunUntil(() => server.GetItemCount(me, (int)World.BlockType.Sand, (int)PlayerData.InventoryItemType.Block) == 2, 2f), "not trashed on the server");
            Assert.Single(Controller.world.collectables);

            // A finger held on the item's inventory slot opens its actions; the information on the item shows until closed.
            var slot = ControllerHelper.gameplayUI.GetInventoryControl().GetTransformWithInventoryKey(sand).Find("Button").gameObject;
            InputHost.Press(0, new Vector2(640f, 300f), slot);
            Assert.True(start.RunUntil(() => ControllerHelper.rootUI.GetTopMostMenuItem() == typeof(ActionPopupUI), 2f), "no action popup");
            InputHost.Release(0);
            start.RunUntil(() => false, 0.4f);
            Press(start, ControllerHelper.rootUI.GetMenufromCache(typeof(ActionPopupUI)).transform.Find("Button3").gameObject);
            Assert.True(start.RunUntil(() => ControllerHelper.rootUI.GetTopMostMenuItem() == typeof(ItemInfoUI), 2f), "no item information");
            Assert.Equal(TextManager.GetBlockTypeName(World.BlockType.Sand), ControllerHelper.rootUI.GetMenufromCache(typeof(ItemInfoUI)).transform.Find("HeaderText").GetComponent<TMPro.TextMeshProUGUI>().text);
            start.RunUntil(() => false, 0.3f);
            Press(start, ControllerHelper.rootUI.GetMenufromCache(typeof(ItemInfoUI)).transform.Find("CloseButton").gameObject);
            Assert.Equal(typeof(GameplayUI), ControllerHelper.rootUI.GetTopMostMenuItem());
        }
    }

    static T Menu<T>() where T : BaseMenuUI => ControllerHelper.rootUI.GetUIElementOfType<T>();

    static bool Shown<T>() where T : BaseMenuUI => ControllerHelper.rootUI.GetTopMostMenuItem() == typeof(T) && Menu<T>().GetTweenState() == MenuTweenState.Visible;

    [Fact]
    public void AnEmptyInventorySlotSellsMoreSlotsForGemsAndLeadsToTheGemShopWhenShort()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            string me = Host.ReturningPlayerId;
            server.SetGems(me, 150);
            Assert.True(start.RunUntil(InWorld, 20f));
            // (The player has had the tip about the gems it holds, which would come over the game.)
            StaticPlayer.playerData.instructionState.CompleteEvent(PlayerData.InstructionEventsCompleted.GotFiftyGems);
            var slots = ControllerHelper.gameplayUI.GetInventoryControl().transform.Find("FullInventory/Scroll View/Viewport/Content");
            int shown = slots.childCount;

            // The slot after the last (20) offers ten more for 100 gems: bought, here and on the server.
            Press(start, slots.GetChild(slots.childCount - 1).Find("Button").gameObject);
            Assert.True(start.RunUntil(Shown<InventoryShopUI>, 2f), "no inventory space offer");
            Assert.Equal("100", Menu<InventoryShopUI>().priceText.text);
            Press(start, Menu<InventoryShopUI>().transform.Find("PopupBG/BuyButton").gameObject);
            Assert.True(start.RunUntil(() => slots.childCount == shown + 10, 3f), "no new slots");
            Assert.Equal(30, StaticPlayer.playerData.GetCurrentSlotsCount());
            Assert.Equal(30, server.GetPlayer(me).inventorySlots);
            Assert.Equal(50, StaticPlayer.playerData.GetGemAmount());
            Assert.Equal(50, server.GetGems(me));
            Assert.True(start.RunUntil(Shown<BluePopupUI>, 2f), "no payment popup");
            Press(start, Menu<BluePopupUI>().transform.Find("ActionButton").gameObject);
            Assert.True(start.RunUntil(() => ControllerHelper.rootUI.GetTopMostMenuItem() == typeof(GameplayUI), 2f));

            // The next ten cost 200: too few gems, and the popup about it leads to the gem shop.
            Press(start, slots.GetChild(slots.childCount - 1).Find("Button").gameObject);
            Assert.True(start.RunUntil(Shown<InventoryShopUI>, 2f), "no inventory space offer");
            Assert.Equal("200", Menu<InventoryShopUI>().priceText.text);
            Press(start, Menu<InventoryShopUI>().transform.Find("PopupBG/BuyButton").gameObject);
            Assert.True(start.RunUntil(Shown<PopupUI>, 2f), "no not-enough-gems popup");
            Assert.Equal("Not enough gems!", Menu<PopupUI>().transform.Find("HeaderText").GetComponent<TMPro.TextMeshProUGUI>().text);
            Press(start, Menu<PopupUI>().transform.Find("PositiveButton").gameObject);
            Assert.True(start.RunUntil(Shown<MainMenuShop>, 2f), "no gem shop");
            var grid = MainMenuShopLogic.GetInstance().transformShopGrid;
            Assert.True(start.RunUntil(() => grid.childCount == IapItems.GetIAPCategoryList("Gems").Count, 2f), "not the gems");
            Assert.Equal(30, server.GetPlayer(me).inventorySlots);
            Assert.Equal(50, server.GetGems(me));
        }
    }
}
