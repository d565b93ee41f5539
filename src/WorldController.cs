/*
 * Builds and drives the visual side of a block world scene. On start it decides from the network
 * client's state whether the game runs locally or against a server, creates the World model and
 * allocates per-tile arrays of objects, renderers and sort orders sized to the world. It then
 * calls InitWorld to create the visuals for every tile, tree, collectable and lock area, and pools
 * particle and effect objects. One physics step later WaitForPlayer selects the fist tool and
 * starts the camera, free-space and UI controllers. ReInitWorld rebuilds all of this for a new
 * world over several frames, then moves the player and asks the server for the other players.
 */
using BasicTypes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using UnityRandom = UnityEngine.Random;

public partial class WorldController : MonoBehaviour
{
    /// <summary>
    /// Assigning a Vector3 to a Vector2 drops z, so the offset is half a tile in x and y; with the
    /// size below, the box covers exactly one tile measured from the object's origin.
    /// </summary>
    private Vector2 boxColliderOffset = new Vector3(ConfigData.tileSizeX * 0.5f, ConfigData.tileSizeY * 0.5f);
    private Vector2 boxColliderSize = new Vector3(ConfigData.tileSizeX, ConfigData.tileSizeY);
    /// <summary>
    /// The hatch collider is a full tile wide but only 0.04 high, centred 0.16 above the origin, so
    /// it blocks along a thin strip rather than the whole tile.
    /// </summary>
    private Vector2 hatchBoxColliderOffset = new Vector3(ConfigData.tileSizeX * 0.5f, 0.16f);
    private Vector2 hatchBoxColliderSize = new Vector3(ConfigData.tileSizeX, 0.04f);
    private float circleColliderSize = 0.15f;

    private Transform myTransform;

    /// <summary>
    /// Counts physics steps since this controller started; a ulong means it will not wrap in any
    /// real session.
    /// </summary>
    private ulong worldFixedUpdateCounterForTraps = 0;

    public World world;
    public Player player;

    public GameObject touchIndicatorPrefab;

    public GameObject playerPrefab;

    public GameObject collectableBlockPrefab;
    public GameObject collectableSeedPrefab;
    public GameObject collectableGemPrefab;

    public GameObject spritePrefab;
    public GameObject quadPrefab;
    public GameObject quadAlternativePrefab;
    public GameObject lightPrefab;
    public GameObject effectPrefab;
    public GameObject shadowPrefab;
    public GameObject lockBordersParentPrefab;
    /// <summary>
    /// Eight border pieces, each of which has a matching green sprite in the fields below.
    /// </summary>
    public GameObject lockBorders22Prefab;
    public GameObject lockBorders25Prefab;
    public GameObject lockBorders27Prefab;
    public GameObject lockBorders28Prefab;
    public GameObject lockBorders30Prefab;
    public GameObject lockBorders32Prefab;
    public GameObject lockBordersCornerInPrefab;
    public GameObject lockBordersCornerOutPrefab;
    public Sprite lockBorders22GreenSprite;
    public Sprite lockBorders25GreenSprite;
    public Sprite lockBorders27GreenSprite;
    public Sprite lockBorders28GreenSprite;
    public Sprite lockBorders30GreenSprite;
    public Sprite lockBorders32GreenSprite;
    public Sprite lockBordersCornerInGreenSprite;
    public Sprite lockBordersCornerOutGreenSprite;

    public GameObject treePrefab;
    // A world random event's spirit: a parent that flies and the Spirit with its sprite in it.
    public GameObject spiritPrefab;

    public GameObject characterUIWrapper;
    public GameObject familiarUIWrapper;
    public GameObject questNPCUIWrapper;

    // The AI enemies in the world by their id
    public Dictionary<int, AIEnemyMonoBehaviourBase> aiEnemyMonoBehaviours = new Dictionary<int, AIEnemyMonoBehaviourBase>();

    /// <summary>
    /// Same values as shakeOriginalLocalScaleQuad, so a quad that has been shaken returns to the
    /// default quad scale.
    /// </summary>
    public readonly Vector3 quadDefaultLocalScale = new Vector3(0.32f, 0.32f, 0.32f);
    private readonly Vector3 damageTransformLocalScale = new Vector3(0.1f, 0.126f, -0.126f);
    private readonly Vector3 damageTransformQuadLocalScale = new Vector3(0.32f, 0.394f, 0.394f);

    /// <summary>
    /// Each array holds the two end points of a 0.32-wide segment centred on x = 0, one along the
    /// top of a tile (y = 0.32) and one along the bottom (y = 0); Start fills them.
    /// </summary>
    private Vector2[] edgeColliderVerticiesTop;
    private Vector2[] edgeColliderVerticiesBottom;

    /// <summary>
    /// Shared state for the shake effect. The sprite scale resets to one and the quad scale resets
    /// to the quad default.
    /// </summary>
    private Vector3 shakeMoveToOffset = new Vector3(-0.04f, -0.04f, 0f);
    private Vector3 shakeOriginalLocalScaleSprite = Vector3.one;
    private Vector3 shakeOriginalLocalScaleQuad = new Vector3(0.32f, 0.32f, 0.32f);

    public GameObject particle2DHitBlock;
    /// <summary>
    /// Pool of hit particle systems created in Start, ConfigData.hitParticlesCount long; the index
    /// field next to it belongs with the pool.
    /// </summary>
    private JalvovikParticleSystem2D[] hitJalvovikParticleSystem2D;
    private int hitParticleIndex;

    public GameObject particle2DDestroyBlock;
    private JalvovikParticleSystem2D[] destroyJalvovikParticleSystem2D;
    private int destroyParticleIndex;

    private GameObject blockBackgroundLayer;
    /// <summary>
    /// Per-tile arrays for the background layer, indexed [x, y] and sized worldSizeX by worldSizeY.
    /// InitWorld allocates them and ReInitWorld resizes them.
    /// </summary>
    private GameObject[,] blockBackgroundGameObjects;
    private Transform[,] blockBackgroundSpriteTransforms;
    private SpriteRenderer[,] blockBackgroundSpriteRenderers;

    private GameObject blockLayer;
    /// <summary>
    /// Per-tile arrays for the block layer, all indexed [x, y] like the background arrays. The four
    /// shadow renderer arrays keep a centre, right, bottom and corner piece for each tile.
    /// </summary>
    private GameObject[,] blockGameObjects;
    private Transform[,] blockSpriteTransforms;
    private SpriteRenderer[,] blockSpriteRenderers;
    private SpriteAnimation[,] blockSpriteAnimations;
    private AnimalAnimation[,] blockAnimalAnimations;
    private SpriteRenderer[,] blockShadowCenterRenderers;
    private SpriteRenderer[,] blockShadowRightRenderers;
    private SpriteRenderer[,] blockShadowBottomRenderers;
    private SpriteRenderer[,] blockShadowCornerRenderers;

    private GameObject blockWaterLayer;
    /// <summary>
    /// Per-tile arrays for the water layer. Each tile keeps a sprite transform and two quad
    /// transforms, plain and alternative, each with its own SetSortingOrder component.
    /// </summary>
    private GameObject[,] blockWaterGameObjects;
    private Transform[,] blockWaterSpriteTransforms;
    private Transform[,] blockWaterQuadTransforms;
    private Transform[,] blockWaterQuadAlternativeTransforms;
    private SpriteRenderer[,] blockWaterSpriteRenderers;
    private SetSortingOrder[,] blockWaterQuadSetSortingOrder;
    private SetSortingOrder[,] blockWaterQuadAlternativeSetSortingOrder;

    private GameObject treeLayer;
    /// <summary>
    /// Tree visuals keyed by map position, plus each tree object's sprite renderers keyed by the
    /// tree object; InitWorld creates both dictionaries empty.
    /// </summary>
    private Dictionary<Vector2i, GameObject> trees;
    private Dictionary<GameObject, SpriteRenderer[]> treeSpriteRenderers;

    private GameObject collectableLayer;
    /// <summary>
    /// Child transforms of the collectable layer, cached in child order by InitWorld.
    /// </summary>
    private Transform[] collectableLayerWrappers;
    private List<Collectable> currentCollectables = new List<Collectable>();
    /// <summary>
    /// Sprites per collectable kind: gems use one and every other kind uses two.
    /// </summary>
    private int spritesCountInCollectables = 2;
    private int spritesCountInCollectablesWithAlpha = 2;
    private int spritesCountInCollectableClothes = 2;
    private int spritesCountInCollectableSeeds = 2;
    private int spritesCountInCollectableGems = 1;

    /// <summary>
    /// Starts as Undefined until an inventory item is chosen; the selected block type starts as
    /// Sand.
    /// </summary>
    public PlayerData.InventoryItemType currentInventoryItemType = PlayerData.InventoryItemType.Undefined;
    public World.BlockType currentSelectedBlockType = World.BlockType.Sand;
    public bool isNetworkClientDisabled = false;
    private GameObject activeUIBlockSelector;
    private Text currentBlockCountText;

    /// <summary>
    /// Per-tile sort order for each collectable kind, indexed [x, y] like the block arrays.
    /// </summary>
    private int[,] collectableOrderInLayer;
    private int[,] collectableWithAlphaOrderInLayer;
    private int[,] collectableClothesOrderInLayer;
    private int[,] collectableSeedsOrderInLayer;
    private int[,] collectableGemsOrderInLayer;

    public GameObject hitEffectPrefab;
    public Transform hitEffectsParent;

    /// <summary>
    /// Pool of 20 hit effect animations created, parented and deactivated in Start; the index
    /// starts at -1.
    /// </summary>
    private int hitEffectsAmount = 20;
    private HitEffectAnimation[] hitEffectAnimations;
    private int hitEffectAnimationsIndex = -1;

    public GameObject destroyEffectPrefab;
    public Transform destroyEffectsParent;

    /// <summary>
    /// Pool of 8 destroy effect animations, set up in Start like the hit effects.
    /// </summary>
    private int destroyEffectsAmount = 8;
    private HitEffectAnimation[] destroyEffectAnimations;
    private int destroyEffectAnimationsIndex = -1;

    private GameObject locksEffectiveAreaLayer;
    /// <summary>
    /// Per-tile lock area objects, children of the layer tagged LocksEffectiveAreaLayer;
    /// ReInitWorld destroys and rebuilds them.
    /// </summary>
    private GameObject[,] locksEffectiveAreaGameObjects;

    /// <summary>
    /// The tool that the player's input currently applies. It starts as Fist, and WaitForPlayer
    /// selects Fist again through SelectTool.
    /// </summary>
    public enum SelectedTool
    {
        Fist,
        Hammer,
        World,
        SetBlockBackgroundLayer,
        SetBlockLayer,
        SetBlockWaterLayer,
        SetSeed,
        ToolWrench,
        ToolHands,
        ToolSelectBlock
    }
    public SelectedTool selectedTool = SelectedTool.Fist;

    public GameObject entrancePortalBackgroundPrefab;

    public GameObject tempLockBorderPrefab;

    /// <summary>
    /// Unity runs Awake before Start, so the cached transform is ready when Start places the pooled
    /// effects at its position.
    /// </summary>
    private void Awake()
    {
        myTransform = transform;

        tempInventoryKey = new PlayerData.InventoryKey();
    }

    // Use this for initialization
    private void Start()
    {
        // The game is local when there is no network client or the client is not active and
        // enabled. The network branch further on depends on this, because there the client is
        // known to be non-null.
        if (ControllerHelper.networkClient != null)
        {
            isNetworkClientDisabled = !ControllerHelper.networkClient.isActiveAndEnabled;
        }
        else
        {
            isNetworkClientDisabled = true;
        }

        // init configs
        ConfigData.Init();
        AnimationHelper.Init();

        // Top and bottom edge segments for tiles; the shared arrays are built once here.
        edgeColliderVerticiesTop = new Vector2[2];
        edgeColliderVerticiesTop[0] = new Vector2(-0.16f, 0.32f);
        edgeColliderVerticiesTop[1] = new Vector2(0.16f, 0.32f);

        edgeColliderVerticiesBottom = new Vector2[2];
        edgeColliderVerticiesBottom[0] = new Vector2(-0.16f, 0f);
        edgeColliderVerticiesBottom[1] = new Vector2(0.16f, 0f);

        // A fresh World on every Start. Each branch below calls world.InitWorld (or LoadWorld)
        // before the controller's own InitWorld reads worldSizeX and worldSizeY.
        world = new World();

        if (isNetworkClientDisabled)
        {
            // generate and spawn locally

            if (ConfigData.loadSceneFromSaveNotNetworkGame == true) // as in loading from SAVE file
            {
                // Loading from a save marks the player as in a room before LoadWorld; the loading
                // screen is not hidden on this path.
                if (ControllerHelper.networkClient != null)
                    ControllerHelper.networkClient.playerConnectionStatus = PlayerConnectionStatus.InRoom;
                LoadWorld();
            }
            else // not as in loading from SAVE file
            {
                // A new local world uses the layout from ConfigData. The player counts as in a
                // room at once and the loading screen is hidden.
                world.InitWorld("LOCAL", ConfigData.worldLayoutType, "Local");
                if (ControllerHelper.networkClient != null)
                    ControllerHelper.networkClient.playerConnectionStatus = PlayerConnectionStatus.InRoom;
                LoadingScreenController.HideLoading();
            }
        }
        else
        {
            // only generate empty square that fits all blocks and spawn players after receiving block data from the server
            world.InitWorld("LOCAL", World.WorldLayoutType.EmptyWhenIniting, NetworkClient.currentWorld);

            // Only a client still in menus asks for the world right away, with the current entry
            // point. Otherwise WaitForConnection polls until the client is back in menus and then
            // asks without an entry point.
            if (ControllerHelper.networkClient.playerConnectionStatus == PlayerConnectionStatus.InMenus)
            {
                ControllerHelper.networkClient.playerConnectionStatus = PlayerConnectionStatus.JoiningRoom;

                OutgoingMessages.SendGetWorldMessage(NetworkClient.currentWorld, NetworkClient.currentWorldEntryPointID,
                    World.WorldLayoutType.Basic);
            }
            else
            {
                StartCoroutine(WaitForConnection());
            }
        }

        // after world is generated spawn world
        InitWorld();

        // Pools of particle systems, placed at the origin with the prefab's rotation and no
        // parent. Their sizes come from ConfigData, which was initialised above.
        hitJalvovikParticleSystem2D = new JalvovikParticleSystem2D[ConfigData.hitParticlesCount];

        for (int i = 0; i < ConfigData.hitParticlesCount; i++)
        {
            GameObject go = Object.Instantiate(particle2DHitBlock, Vector3.zero, particle2DHitBlock.transform.rotation);

            hitJalvovikParticleSystem2D[i] = go.GetComponent<JalvovikParticleSystem2D>();
        }

        destroyJalvovikParticleSystem2D = new JalvovikParticleSystem2D[ConfigData.destroyParticlesCount];

        for (int i = 0; i < ConfigData.destroyParticlesCount; i++)
        {
            GameObject go = Object.Instantiate(particle2DDestroyBlock, Vector3.zero, particle2DDestroyBlock.transform.rotation);

            destroyJalvovikParticleSystem2D[i] = go.GetComponent<JalvovikParticleSystem2D>();
        }

        // The effect pools are created only when their prefab is set; otherwise the array stays
        // full of nulls.
        hitEffectAnimations = new HitEffectAnimation[hitEffectsAmount];

        if (hitEffectPrefab != null)
        {
            for (int i = 0; i < hitEffectAnimations.Length; i++)
            {
                hitEffectAnimations[i] = Object.Instantiate(hitEffectPrefab, myTransform.position,
                    hitEffectPrefab.transform.rotation).GetComponent<HitEffectAnimation>();

                hitEffectAnimations[i].transform.SetParent(hitEffectsParent);

                hitEffectAnimations[i].gameObject.SetActive(false);
            }
        }

        destroyEffectAnimations = new HitEffectAnimation[destroyEffectsAmount];

        if (destroyEffectPrefab != null)
        {
            for (int i = 0; i < destroyEffectAnimations.Length; i++)
            {
                destroyEffectAnimations[i] = Object.Instantiate(destroyEffectPrefab, myTransform.position,
                    destroyEffectPrefab.transform.rotation).GetComponent<HitEffectAnimation>();

                destroyEffectAnimations[i].transform.SetParent(destroyEffectsParent);

                destroyEffectAnimations[i].gameObject.SetActive(false);
            }
        }

        // The player, camera and UI setup is deferred to a coroutine so that it runs after the
        // next physics step.
        StartCoroutine(WaitForPlayer());
    }

    /// <summary>
    /// Runs once, one fixed update after Start. The player must be set by then, because its
    /// position seeds the free-space controller's start point.
    /// </summary>
    IEnumerator WaitForPlayer()
    {
        yield return new WaitForFixedUpdate();

        // Fills the inventory; this returns at once in a network game.
        TODO_REMOVE_THIS_add_block_to_inventory_stuff();

        if (StaticPlayer.playerData != null)
        {
            ControllerHelper.jalvovikCamera.SetZoomLevelTo(StaticPlayer.playerData.cameraZoomLevel);
        }

        SelectTool(SelectedTool.Fist);

        ControllerHelper.freeSpaceController.Init();
        // The player's world position is turned into a tile to mark where the player began.
        ControllerHelper.freeSpaceController.SetPlayerInitMapPoint(ConvertWorldPointToMapPoint(player.transform.position), FreeSpaceController.cooldownToStopIsPlayerMovedOutFromInitMapPointCheckNormal);

        if (ControllerHelper.rootUI != null)
        {
            ControllerHelper.rootUI.Init();
        }

        if (isNetworkClientDisabled)
        {
            // NOTE: this is the only place where tutorial is completed for non-network game
            // that means tutorial is not done if player leaves this scene without completing it and loads other saved scene

            StaticPlayer.playerData.ChangeTutorialState(PlayerData.TutorialState.TutorialCompleted);
        }
    }

    /// <summary>
    /// Polls twice a second the NetworkClient found by its tag until it reports InMenus. It then
    /// marks ControllerHelper's client as joining and requests the world with an empty entry point.
    /// </summary>
    IEnumerator WaitForConnection()
    {
        NetworkClient networkClient = GameObject.FindGameObjectWithTag("NetworkClient").GetComponent<NetworkClient>();

        while (networkClient.playerConnectionStatus != PlayerConnectionStatus.InMenus)
        {
            yield return new WaitForSeconds(0.5f);
        }

        ControllerHelper.networkClient.playerConnectionStatus = PlayerConnectionStatus.JoiningRoom;

        OutgoingMessages.SendGetWorldMessage(NetworkClient.currentWorld, string.Empty,
            World.WorldLayoutType.Basic);

        yield return null;
    }

    // NOTE: needs to be in the scene so blockIcons are loaded to atlas
    private void TODO_REMOVE_THIS_add_block_to_inventory_stuff()
    {
        // Only a local game gets these items.
        if (!isNetworkClientDisabled)
        {
            return;
        }

        // Walks block type values 1 to 749. At DirtWithRedFlowers it adds 10 of each type from 1
        // to 749 that ConfigData marks as a seed, instead of adding that block. It skips
        // TorchWater, and every other value adds 20 as whatever inventory item type ConfigData
        // gives it.
        for (int i = 1; i < 750; i++)
        {
            if (i == (int)World.BlockType.DirtWithRedFlowers)
            {
                for (int j = 1; j < 750; j++)
                {
                    if (ConfigData.GetIsSeed((World.BlockType)j))
                    {
                        StaticPlayer.playerData.AddItemToInventory((World.BlockType)j, PlayerData.InventoryItemType.Seed, 10);
                    }
                }
            }
            else if (i != (int)World.BlockType.TorchWater)
            {
                StaticPlayer.playerData.AddItemToInventory((World.BlockType)i, ConfigData.GetBlockTypeInventoryItemType((World.BlockType)i), 20);
            }
        }
    }

    // Update is called once per frame
    private void Update()
    {
        // The world model's ReviveObjects runs once every rendered frame.
        world.ReviveObjects();
    }

    private void FixedUpdate()
    {
        // Counts physics steps rather than frames, so anything reading the counter advances at the
        // fixed time step.
        worldFixedUpdateCounterForTraps++;
    }

    /// <summary>
    /// Returns the number of FixedUpdate calls since this controller started.
    /// </summary>
    public ulong GetWorldFixedUpdateCounterForTraps()
    {
        return worldFixedUpdateCounterForTraps;
    }

    /// <summary>
    /// Wraps the public field directly, so writing either one changes the same value.
    /// </summary>
    public World.BlockType CurrentSelectedBlockType
    {
        get { return currentSelectedBlockType; }
        set { currentSelectedBlockType = value; }
    }

    /// <summary>
    /// Rebuilds every per-tile array at the current world size, so world.InitWorld or LoadWorld
    /// must come first. Each tile gets a background; blocks and water are created only where the
    /// type is not Undefined, and trees only where seed data exists. Collectables follow, then lock
    /// areas in a local game, then the player. Music and test bots are also local only.
    /// </summary>
    public void InitWorld()
    {
        blockBackgroundGameObjects = new GameObject[world.worldSizeX, world.worldSizeY];
        blockBackgroundSpriteTransforms = new Transform[world.worldSizeX, world.worldSizeY];
        blockBackgroundSpriteRenderers = new SpriteRenderer[world.worldSizeX, world.worldSizeY];

        blockGameObjects = new GameObject[world.worldSizeX, world.worldSizeY];
        blockSpriteTransforms = new Transform[world.worldSizeX, world.worldSizeY];
        blockSpriteRenderers = new SpriteRenderer[world.worldSizeX, world.worldSizeY];
        blockSpriteAnimations = new SpriteAnimation[world.worldSizeX, world.worldSizeY];
        blockAnimalAnimations = new AnimalAnimation[world.worldSizeX, world.worldSizeY];

        blockShadowCenterRenderers = new SpriteRenderer[world.worldSizeX, world.worldSizeY];
        blockShadowRightRenderers = new SpriteRenderer[world.worldSizeX, world.worldSizeY];
        blockShadowBottomRenderers = new SpriteRenderer[world.worldSizeX, world.worldSizeY];
        blockShadowCornerRenderers = new SpriteRenderer[world.worldSizeX, world.worldSizeY];

        blockWaterGameObjects = new GameObject[world.worldSizeX, world.worldSizeY];
        blockWaterSpriteTransforms = new Transform[world.worldSizeX, world.worldSizeY];
        blockWaterQuadTransforms = new Transform[world.worldSizeX, world.worldSizeY];
        blockWaterQuadAlternativeTransforms = new Transform[world.worldSizeX, world.worldSizeY];
        blockWaterSpriteRenderers = new SpriteRenderer[world.worldSizeX, world.worldSizeY];
        blockWaterQuadSetSortingOrder = new SetSortingOrder[world.worldSizeX, world.worldSizeY];
        blockWaterQuadAlternativeSetSortingOrder = new SetSortingOrder[world.worldSizeX, world.worldSizeY];

        collectableOrderInLayer = new int[world.worldSizeX, world.worldSizeY];
        collectableWithAlphaOrderInLayer = new int[world.worldSizeX, world.worldSizeY];
        collectableClothesOrderInLayer = new int[world.worldSizeX, world.worldSizeY];
        collectableSeedsOrderInLayer = new int[world.worldSizeX, world.worldSizeY];
        collectableGemsOrderInLayer = new int[world.worldSizeX, world.worldSizeY];

        trees = new Dictionary<Vector2i, GameObject>();
        treeSpriteRenderers = new Dictionary<GameObject, SpriteRenderer[]>();

        // Layers are looked up by tag; each tag must exist in the scene, or the lookup returns
        // null and later use of the layer fails.
        blockBackgroundLayer = GameObject.FindGameObjectWithTag("BlockBackgroundLayer");
        blockLayer = GameObject.FindGameObjectWithTag("BlockLayer");
        blockWaterLayer = GameObject.FindGameObjectWithTag("BlockWaterLayer");
        treeLayer = GameObject.FindGameObjectWithTag("TreeLayer");

        collectableLayer = GameObject.FindGameObjectWithTag("CollectableLayer");

        // One entry per direct child of the collectable layer, in the same order as the children.
        collectableLayerWrappers = new Transform[collectableLayer.transform.childCount];

        for (int i = 0; i < collectableLayerWrappers.Length; i++)
        {
            collectableLayerWrappers[i] = collectableLayer.transform.GetChild(i);
        }

        locksEffectiveAreaGameObjects = new GameObject[world.worldSizeX, world.worldSizeY];
        locksEffectiveAreaLayer = GameObject.FindGameObjectWithTag("LocksEffectiveAreaLayer");

        // In a network game the background is not set here; ReInitWorld sets it.
        if (isNetworkClientDisabled)
        {
            SetBackground(world.GetBackgroundType());
        }

        SeedData seedData = null;

        for (int worldIndexX = 0; worldIndexX < world.worldSizeX; worldIndexX++)
        {
            for (int worldIndexY = 0; worldIndexY < world.worldSizeY; worldIndexY++)
            {
                // Every tile gets a background call, including ones whose type is Undefined.
                SetBlockBackground(world.GetBlockBackgroundType(worldIndexX, worldIndexY), worldIndexX, worldIndexY);

                if (world.GetBlockType(worldIndexX, worldIndexY) != World.BlockType.Undefined)
                {
                    SetBlock(world.GetBlockType(worldIndexX, worldIndexY), worldIndexX, worldIndexY);
                }

                if (world.GetBlockWaterType(worldIndexX, worldIndexY) != World.BlockWaterType.Undefined)
                {
                    SetBlockWater(world.GetBlockWaterType(worldIndexX, worldIndexY), worldIndexX, worldIndexY);
                }

                // A tree tile also needs its seed data to build the tree visual. Without it the
                // tile keeps only its block, and a message is logged.
                if (world.GetBlockType(worldIndexX, worldIndexY) == World.BlockType.Tree)
                {
                    seedData = world.GetSeedDataAt(worldIndexX, worldIndexY);

                    if (seedData != null)
                    {
                        SetupOrResetupVisualTree(new Vector2i(worldIndexX, worldIndexY), seedData.blockType,
                            seedData, false);
                    }
                    else
                    {
                        Debug.Log("Fatal error: couldn't find seed data for already planted seed!");
                    }
                }
            }
        }

        for (int i = 0; i < world.collectables.Count; i++)
        {
            // Goes through the global worldController reference rather than this instance, which
            // is only the same object while that reference points here.
            ControllerHelper.worldController.DoCollectableBlock(world.collectables[i]);
        }

        // Lock areas are activated here only in a local game; in a network game ReInitWorld
        // activates them after the server's blocks arrive.
        if (isNetworkClientDisabled)
        {
            // NOTE: this is found out by iterating all blocks. collectables can take locks into account when initing but this is faster
            for (int worldIndexX = 0; worldIndexX < world.worldSizeX; worldIndexX++)
            {
                for (int worldIndexY = 0; worldIndexY < world.worldSizeY; worldIndexY++)
                {
                    if (ConfigData.IsBlockLockSmall(world.GetBlockType(worldIndexX, worldIndexY)))
                    {
                        ActivateLockEffectiveArea(new Vector2i(worldIndexX, worldIndexY));
                    }
                }
            }
        }

        // NOTE: needs to happen after locks are activated
        SetPlayer();

        // Music and performance bots are local-only here; ReInitWorld starts both for a network
        // world.
        if (isNetworkClientDisabled)
        {
            PlayMusic(ControllerHelper.worldController.world.musicIndex);
        }

        if (isNetworkClientDisabled)
        {
            InstantiatePerformanceTestBots();
        }
    }

    /// <summary>
    /// Set after the first call, so only one batch of bots is ever spawned per controller.
    /// </summary>
    bool isPerformanceTestBotsInstantiated = false;

    /// <summary>
    /// Spawns playerMaxAmount - 1 copies of the network client's player prefab near the start tile.
    /// For performance layouts the tile is random in a square around the start; for BasicWithBots x
    /// is random on the start row, with a small horizontal jitter and a drop of 0.16. With integer
    /// bounds the upper end of Range is exclusive: with start x 50 and an offset of 5, x falls in
    /// 45 to 54.
    /// </summary>
    private void InstantiatePerformanceTestBots()
    {
        if (!isPerformanceTestBotsInstantiated)
        {
            BasicTypes.Vector2i placement = new BasicTypes.Vector2i(0, 0);

            // Any of the six performance-test layouts uses the square placement.
            if (world.worldLayoutType == World.WorldLayoutType.PerformanceTestFull ||
                world.worldLayoutType == World.WorldLayoutType.PerformanceTestMedium ||
                world.worldLayoutType == World.WorldLayoutType.PerformanceTestFullWithoutCollectables ||
                world.worldLayoutType == World.WorldLayoutType.PerformanceTestFullWithoutTrees ||
                world.worldLayoutType == World.WorldLayoutType.PerformanceTestMediumWithoutCollectables ||
                world.worldLayoutType == World.WorldLayoutType.PerformanceTestMediumWithoutTrees)
            {
                for (int i = 0; i < ConfigData.playerMaxAmount - 1; i++)
                {
                    placement.x = UnityRandom.Range(world.playerStartPosition.x - ConfigData.performanceBotsOffsetFromPlayer,
                        world.playerStartPosition.x + ConfigData.performanceBotsOffsetFromPlayer);
                    placement.y = UnityRandom.Range(world.playerStartPosition.y - ConfigData.performanceBotsOffsetFromPlayer,
                        world.playerStartPosition.y + ConfigData.performanceBotsOffsetFromPlayer);

                    Instantiate(ControllerHelper.networkClient.playerPrefab,
                        ConvertMapPointToWorldPoint(placement), Quaternion.identity);
                }
            }
            else if (world.worldLayoutType == World.WorldLayoutType.BasicWithBots)
            {
                for (int i = 0; i < ConfigData.playerMaxAmount - 1; i++)
                {
                    placement.x = UnityRandom.Range(world.playerStartPosition.x - ConfigData.performanceBotsOffsetFromPlayer,
                        world.playerStartPosition.x + ConfigData.performanceBotsOffsetFromPlayer);
                    placement.y = world.playerStartPosition.y;

                    Instantiate(ControllerHelper.networkClient.playerPrefab,
                        ConvertMapPointToWorldPoint(placement) + new Vector3(UnityRandom.Range(-0.16f, 0.16f), -0.16f, 0f), Quaternion.identity);
                }
            }

            // The flag is set whether or not a layout matched, so a later call after the layout
            // changes spawns nothing.
            isPerformanceTestBotsInstantiated = true;
        }
    }

    /// <summary>
    /// Starts the rebuild as a coroutine so it can spread its work over frames.
    /// </summary>
    public void ReInit()
    {
        StartCoroutine(ReInitWorld());
    }

    /// <summary>
    /// Resizes the per-tile arrays, then redraws every tile through the Change methods and rebuilds
    /// trees, lock areas and collectables. After that it sets the background, music and darkness,
    /// moves the player to the world's start position, then marks the client as joining and asks
    /// for the other players. Loading screen text reports each stage.
    /// </summary>
    public IEnumerator ReInitWorld()
    {
        // resize arrays
        ModifyGameObjectArrayLength(ref blockBackgroundGameObjects);
        ModifyTransformArrayLength(ref blockBackgroundSpriteTransforms);
        ModifySpriteRendererArrayLength(ref blockBackgroundSpriteRenderers);

        ModifyGameObjectArrayLength(ref blockGameObjects);
        ModifyTransformArrayLength(ref blockSpriteTransforms);
        ModifySpriteRendererArrayLength(ref blockSpriteRenderers);
        ModifySpriteAnimationArrayLength(ref blockSpriteAnimations);
        ModifyAnimalAnimationArrayLength(ref blockAnimalAnimations);
        ModifySpriteRendererArrayLength(ref blockShadowCenterRenderers);
        ModifySpriteRendererArrayLength(ref blockShadowRightRenderers);
        ModifySpriteRendererArrayLength(ref blockShadowBottomRenderers);
        ModifySpriteRendererArrayLength(ref blockShadowCornerRenderers);

        ModifyGameObjectArrayLength(ref blockWaterGameObjects);
        ModifyTransformArrayLength(ref blockWaterSpriteTransforms);
        ModifyTransformArrayLength(ref blockWaterQuadTransforms);
        ModifyTransformArrayLength(ref blockWaterQuadAlternativeTransforms);
        ModifySpriteRendererArrayLength(ref blockWaterSpriteRenderers);
        ModifySetSortingOrderArrayLength(ref blockWaterQuadSetSortingOrder);
        ModifySetSortingOrderArrayLength(ref blockWaterQuadAlternativeSetSortingOrder);

        ModifyIntArrayLength(ref collectableOrderInLayer);
        ModifyIntArrayLength(ref collectableWithAlphaOrderInLayer);
        ModifyIntArrayLength(ref collectableClothesOrderInLayer);
        ModifyIntArrayLength(ref collectableSeedsOrderInLayer);
        ModifyIntArrayLength(ref collectableGemsOrderInLayer);

        ModifyGameObjectArrayLength(ref locksEffectiveAreaGameObjects);

        // Each tile's background, block and water are set unconditionally here, Undefined
        // included, so visuals from a previous world are replaced.
        for (int worldIndexX = 0; worldIndexX < world.worldSizeX; worldIndexX++)
        {
            for (int worldIndexY = 0; worldIndexY < world.worldSizeY; worldIndexY++)
            {
                BasicTypes.Vector2i blockPosition = new BasicTypes.Vector2i(worldIndexX, worldIndexY);

                ChangeBlockBackground(world.GetBlockBackgroundType(worldIndexX, worldIndexY), blockPosition, false,
                    false, 0f);
                ChangeBlock(world.GetBlockType(worldIndexX, worldIndexY), blockPosition, false, false, 0f);
                ChangeBlockWater(world.GetBlockWaterType(worldIndexX, worldIndexY), blockPosition, false, false, 0f);

                if (world.GetBlockType(worldIndexX, worldIndexY) == World.BlockType.Tree)
                {
                    SeedData seedData = world.GetSeedDataAt(blockPosition);

                    if (seedData != null)
                    {
                        SetupOrResetupVisualTree(blockPosition, seedData.blockType, seedData, false);
                    }
                    else
                    {
                        Debug.Log("Fatal error: couldn't find seed data for already planted seed!");
                    }
                }
            }

            // Yields every 20 columns, starting at column 0. With worldSizeX 100, column 40 shows
            // "Loaded 40% of blocks" before the next frame.
            if (worldIndexX % 20 == 0)
            {
                LoadingScreenController.SetText("Loaded " + (int)((float)worldIndexX / (float)world.worldSizeX * 100f) +
                                                "% of blocks");

                yield return null;
            }
        }

        LoadingScreenController.SetText("Blocks loaded");

        yield return null;
        
        // Unity's Destroy takes effect at the end of the frame, so the children stay in place
        // while this index walks them. The areas are then rebuilt for every small lock in the new
        // blocks.
        for (int i = 0; i < locksEffectiveAreaLayer.transform.childCount; i++)
        {
            Destroy(locksEffectiveAreaLayer.transform.GetChild(i).gameObject);
        }
        
        for (int worldIndexX = 0; worldIndexX < world.worldSizeX; worldIndexX++)
        {
            for (int worldIndexY = 0; worldIndexY < world.worldSizeY; worldIndexY++)
            {
                if (ConfigData.IsBlockLockSmall(world.GetBlockType(worldIndexX, worldIndexY)))
                {
                    ActivateLockEffectiveArea(new Vector2i(worldIndexX, worldIndexY));
                }
            }
        }
        
        LoadingScreenController.SetText("Loading items");

        yield return new WaitForEndOfFrame();

        DoCollectableBlocks(world.collectables);

        LoadingScreenController.SetText("Loading backgrounds and music");

        yield return new WaitForEndOfFrame();

        // Unlike InitWorld, these run in network mode too.
        SetBackground(world.GetBackgroundType());
        PlayMusic(ControllerHelper.worldController.world.musicIndex);

        // A dark world (its world lock a dark one) is dark around the player.
        if (world.GetLockWorldHelper() is LockWorldDarkData)
        {
            ControllerHelper.darkController.Init();
        }

        InstantiatePerformanceTestBots();

        // The old position is kept so the background can be shifted by the distance the player
        // jumped.
        Vector3 oldPlayerPosition = player.transform.position;

        player.transform.position = ConvertPlayerMapPointToWorldPoint(world.GetPlayerStartPosition());

        ControllerHelper.jalvovikCamera.ForceUpdatePosition();
        ControllerHelper.backgroundController.ReInitPosition(oldPlayerPosition - player.transform.position);
        ControllerHelper.freeSpaceController.SetPlayerInitMapPoint(ConvertWorldPointToMapPoint(player.transform.position),
            FreeSpaceController.cooldownToStopIsPlayerMovedOutFromInitMapPointCheckNormal);

        InventoryControl inventory = ControllerHelper.gameplayUI.GetInventoryControl();

        if (inventory != null)
        {
            inventory.UpdateCameraOffsetAfterZoom();
        }

        // The client is marked as joining before the other players are requested and the network
        // player list is reset.
        ControllerHelper.networkClient.playerConnectionStatus = PlayerConnectionStatus.JoiningRoom;

        LoadingScreenController.SetText("Looking for other players");

        yield return new WaitForEndOfFrame();

        OutgoingMessages.RequestOtherPlayersFromWorld();

        NetworkPlayers.ResetOtherPlayers();

        // In a local game the player stays at the start position set above.
        if (!isNetworkClientDisabled)
        {
            SetPlayerPosition();
        }

        ControllerHelper.worldController.player.SetFacialExpression(
            ConfigData.GetFaceAnimation(ControllerHelper.worldController.player.myPlayerData.defaultFaceAnimationIndex),
            0f);
        ControllerHelper.worldController.player.PlayMainAnimation(AnimationNames.Idle, 0f, 0f, 0f);

        // The daily bonus world is recognised by name; it sets the bonus flag and sends no
        // location update or quest tracking. Any other world clears the flag and sends both.
        if (world.worldName.CompareTo("DAILYBONUS") == 0)
        {
            StaticPlayer.playerData.isInBonusWorld = true;
        }
        else
        {
            StaticPlayer.playerData.isInBonusWorld = false;
            OutgoingMessages.SendLocationStatusUpdate(ControllerHelper.worldController.world.worldName);
            StaticPlayer.playerData.UpdateQuestTracking(DailyQuest.ExtraArgsType.None, world.worldName);
        }
    }

    /// <summary>
    /// Hides the loading screen and plays the teleport-in effect for the block under the player. If
    /// that block is an entrance portal, the portal animation also plays.
    /// </summary>
    public void LocalPlayerReadyToPlay()
    {
        LoadingScreenController.HideLoading();

        // The player's position is offset by a ConfigData helper before it is turned into a tile.
        Vector2i currentPlayerMapPoint =
            ControllerHelper.worldController.ConvertWorldPointToMapPoint(ControllerHelper.worldController.player.transform.position +
                                                                         ConfigData.convertWorldPointToMapPointPlayerPositionHelper);

        ControllerHelper.teleportController.ActivateIn(ControllerHelper.worldController.player.gameObject,
            ControllerHelper.worldController.world.GetBlockType(currentPlayerMapPoint));

        if (ControllerHelper.worldController.world.GetBlockType(currentPlayerMapPoint) == World.BlockType.EntrancePortal)
        {
            ControllerHelper.worldController.ActivateEntrancePortalAnimation(currentPlayerMapPoint);
        }
    }

    /////////////////////// TEMP STUFF:
    private BasicTypes.Vector2i checkDoorCollidersVector2iHelper;
    /// <summary>
    /// Reusable values kept as fields; tempInventoryKey is created in Awake.
    /// </summary>
    private BasicTypes.Vector2i checkShadowsWithBackgroundTreePositionHelper = new BasicTypes.Vector2i(0, 0);
    private float tempLocalScaleHelperForCollectableZoomHelper;
    private Vector3 newLocalScaleForCollectableZoomHelper = Vector3.zero;
    private PlayerData.InventoryKey tempInventoryKey;
    /// <summary>
    /// A one-element array holding an empty string.
    /// </summary>
    private string[] ownerString = new string[] { string.Empty };

    private Vector3 playerObjectPositionInWind;
    private Vector3 windPosition;
    private float windForce;

    private BasicTypes.Vector2i tempMapPoint;

    // used in shake w/ wo damage
    private GameObject goShakeWithoutDamage;
    private Transform renderingTransformShakeWithoutDamage;
    private Transform shakeTransformShakeWithoutDamage;
    private Transform tempTransformShakeWithoutDamage;
    private Transform tempDamageTransformInShakeWithoutDamage;
    private BlockDamage tempBlockDamageInShakeWithoutDamage;
    /// <summary>
    /// Starts at END_OF_THE_ENUM rather than at any placed block type.
    /// </summary>
    private World.BlockType blockTypeShakeWithoutDamage = World.BlockType.END_OF_THE_ENUM;
    private Vector3 tempScaleShakeWithoutDamage;
    private bool isSpriteShakeWithoutDamage = true;
}
