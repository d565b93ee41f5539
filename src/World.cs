/*
 * The model of one world: three block layers (blocks, backgrounds, water) of worldSizeX columns
 * and worldSizeY rows, each cell holding its block type and the hits it still takes; the records
 * of the world items (doors, signs, locks, ...) at their map points; the collectables lying
 * around; the planted seeds; the start and spawn points; music, ambient and sky; ratings, race
 * scores and the death counter. WorldController draws it and changes it through the Set*, Hit*
 * and waiting methods; the lock and rights rules are in World.Rights.cs, the BSON and XML forms in
 * World.Bson.cs. Public fields are what the XML save file keeps.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Kernys.Bson;
using BasicTypes;

public partial class World
{
    public static readonly int defaultWorldSizeX = 80;
    public static readonly int defaultWorldSizeY = 60;
    /// <summary>
    /// A hit block that is not hit again heals to full after this time.
    /// </summary>
    public static readonly float blockReviveTimeInSeconds = 6f;

    public string worldID = string.Empty;
    public string worldName = string.Empty;
    public int worldSizeX;
    public int worldSizeY;
    public WorldLayoutType worldLayoutType = WorldLayoutType.Basic;

    public LayerBlock[][] worldBlockLayer;
    public LayerBlock[][] worldBlockBackgroundLayer;
    public LayerBlock[][] worldBlockWaterLayer;
    public WorldItemBase[][] worldItemsData;

    public List<CollectableData> collectables = new List<CollectableData>();
    public List<SeedData> plantedSeeds = new List<SeedData>();

    public Vector2i playerStartPosition;
    public Vector2i playerSpawnPoint;

    public int musicIndex;
    public string ambientIndex = string.Empty;
    public LayerBackgroundType backgroundType = LayerBackgroundType.ForestBackground;

    public List<WorldRating> worldRatings = new List<WorldRating>();
    public List<ScorePair> raceScores = new List<ScorePair>();
    public int playerMaxDeathsCount;
    public AIEnemyActionState aiEnemyActionState = AIEnemyActionState.Active;

    public int maxAmountCollectablesInWorld = 200;
    public int maxAmountCollectablesInMapPoint = 20;
    public int lastWorldItemId;

    [XmlIgnore]
    public List<ReviveData> reviveDatas = new List<ReviveData>();

    public World()
    {
    }

    #region init

    /// <summary>
    /// Makes a new world of the default size laid out as the layout type says. EmptyWhenIniting
    /// leaves every cell empty until the server's world arrives.
    /// </summary>
    public void InitWorld(string worldID, WorldLayoutType layoutType, string worldName)
    {
        this.worldID = worldID;
        this.worldName = worldName;
        worldLayoutType = layoutType;
        CreateEmptyLayers(defaultWorldSizeX, defaultWorldSizeY);

        collectables = new List<CollectableData>();
        plantedSeeds = new List<SeedData>();
        worldRatings = new List<WorldRating>();
        raceScores = new List<ScorePair>();
        reviveDatas = new List<ReviveData>();
        lastWorldItemId = 0;
        musicIndex = 0;
        ambientIndex = string.Empty;
        backgroundType = LayerBackgroundType.ForestBackground;
        playerMaxDeathsCount = 0;

        switch (layoutType)
        {
            case WorldLayoutType.EmptyWhenIniting:
                break;
            case WorldLayoutType.PerformanceTestFull:
            case WorldLayoutType.PerformanceTestFullWithoutCollectables:
            case WorldLayoutType.PerformanceTestFullWithoutTrees:
                GenerateBasicLayout(worldSizeY * 3 / 4);
                GeneratePerformanceTestExtras(layoutType != WorldLayoutType.PerformanceTestFullWithoutCollectables, layoutType != WorldLayoutType.PerformanceTestFullWithoutTrees, 3);
                break;
            case WorldLayoutType.PerformanceTestMedium:
            case WorldLayoutType.PerformanceTestMediumWithoutCollectables:
            case WorldLayoutType.PerformanceTestMediumWithoutTrees:
                GenerateBasicLayout(worldSizeY / 2);
                GeneratePerformanceTestExtras(layoutType != WorldLayoutType.PerformanceTestMediumWithoutCollectables, layoutType != WorldLayoutType.PerformanceTestMediumWithoutTrees, 1);
                break;
            default:
                // Basic and BasicWithBots (the bots are made by WorldController).
                GenerateBasicLayout(worldSizeY / 3);
                break;
        }

        SetLockWorldHelper();
        SetLockSmallHelper();
    }

    /// <summary>
    /// Sizes the layers and fills them with empty cells.
    /// </summary>
    public void CreateEmptyLayers(int sizeX, int sizeY)
    {
        worldSizeX = sizeX;
        worldSizeY = sizeY;
        worldBlockLayer = CreateLayer(sizeX, sizeY);
        worldBlockBackgroundLayer = CreateLayer(sizeX, sizeY);
        worldBlockWaterLayer = CreateLayer(sizeX, sizeY);
        worldItemsData = new WorldItemBase[sizeX][];
        for (int x = 0; x < sizeX; x++)
        {
            worldItemsData[x] = new WorldItemBase[sizeY];
        }
        playerStartPosition = new Vector2i(sizeX / 2, 0);
        playerSpawnPoint = playerStartPosition;
    }

    private static LayerBlock[][] CreateLayer(int sizeX, int sizeY)
    {
        LayerBlock[][] layer = new LayerBlock[sizeX][];
        for (int x = 0; x < sizeX; x++)
        {
            layer[x] = new LayerBlock[sizeY];
            for (int y = 0; y < sizeY; y++)
            {
                layer[x][y] = new LayerBlock();
            }
        }
        return layer;
    }

    /// <summary>
    /// Bedrock at the bottom, soil with cave wall behind it up to the surface row, air above, and
    /// the entrance portal on the surface in the middle, standing on bedrock.
    /// </summary>
    private void GenerateBasicLayout(int surfaceY)
    {
        for (int x = 0; x < worldSizeX; x++)
        {
            for (int y = 0; y < surfaceY; y++)
            {
                Vector2i mapPoint = new Vector2i(x, y);
                SetBlock(y < 3 ? BlockType.Bedrock : BlockType.SoilBlock, mapPoint);
                SetBlockBackground(BlockType.CaveWall, mapPoint);
            }
        }

        Vector2i portalPoint = new Vector2i(worldSizeX / 2, surfaceY);
        SetBlock(BlockType.Bedrock, new Vector2i(portalPoint.x, surfaceY - 1));
        SetBlock(BlockType.EntrancePortal, portalPoint);
        playerStartPosition = portalPoint;
        playerSpawnPoint = portalPoint;
    }

    /// <summary>
    /// Gems on every column of the surface and trees on every other one, for the performance
    /// layouts.
    /// </summary>
    private void GeneratePerformanceTestExtras(bool withCollectables, bool withTrees, int gemsPerColumn)
    {
        int surfaceY = playerStartPosition.y;
        for (int x = 0; x < worldSizeX; x++)
        {
            if (x == playerStartPosition.x)
            {
                continue;
            }
            if (withTrees && x % 2 == 0)
            {
                Vector2i mapPoint = new Vector2i(x, surfaceY);
                SetBlock(BlockType.Tree, mapPoint);
                plantedSeeds.Add(new SeedData(BlockType.SoilBlock, mapPoint, DateTime.UtcNow, 0));
            }
            if (withCollectables)
            {
                for (int i = 0; i < gemsPerColumn; i++)
                {
                    collectables.Add(new CollectableData(GetNewWorldItemId(), 1, x, surfaceY + 1 + i, (GemType)(x % 5)));
                }
            }
        }
    }

    /// <summary>
    /// Called after the world is read from the XML save: fills in what the file does not keep.
    /// </summary>
    public void InitWorldAfterLoad()
    {
        if (collectables == null) { collectables = new List<CollectableData>(); }
        if (plantedSeeds == null) { plantedSeeds = new List<SeedData>(); }
        if (worldRatings == null) { worldRatings = new List<WorldRating>(); }
        if (raceScores == null) { raceScores = new List<ScorePair>(); }
        reviveDatas = new List<ReviveData>();

        for (int x = 0; x < worldSizeX; x++)
        {
            for (int y = 0; y < worldSizeY; y++)
            {
                WorldItemBase item = worldItemsData[x][y];
                if (item != null && item.itemId > lastWorldItemId)
                {
                    lastWorldItemId = item.itemId;
                }
            }
        }
        for (int i = 0; i < collectables.Count; i++)
        {
            if (collectables[i].id > lastWorldItemId)
            {
                lastWorldItemId = collectables[i].id;
            }
        }
    }

    public int GetNewWorldItemId()
    {
        lastWorldItemId++;
        return lastWorldItemId;
    }

    #endregion

    #region map points

    public bool IsMapPointInWorld(Vector2i mapPoint)
    {
        return IsMapPointInWorld(mapPoint.x, mapPoint.y);
    }

    public bool IsMapPointInWorld(int x, int y)
    {
        return x >= 0 && y >= 0 && x < worldSizeX && y < worldSizeY;
    }

    public bool IsMapPointNearEnough(Vector2i mapPoint, Vector2i playerMapPoint, int range)
    {
        return Math.Abs(mapPoint.x - playerMapPoint.x) <= range && Math.Abs(mapPoint.y - playerMapPoint.y) <= range;
    }

    #endregion

    #region layers

    public BlockType GetBlockType(Vector2i mapPoint)
    {
        return GetBlockType(mapPoint.x, mapPoint.y);
    }

    public BlockType GetBlockType(int x, int y)
    {
        return IsMapPointInWorld(x, y) ? worldBlockLayer[x][y].blockType : BlockType.None;
    }

    public BlockType GetBlockBackgroundType(Vector2i mapPoint)
    {
        return GetBlockBackgroundType(mapPoint.x, mapPoint.y);
    }

    public BlockType GetBlockBackgroundType(int x, int y)
    {
        return IsMapPointInWorld(x, y) ? worldBlockBackgroundLayer[x][y].blockType : BlockType.None;
    }

    public BlockType GetBlockWaterType(Vector2i mapPoint)
    {
        return GetBlockWaterType(mapPoint.x, mapPoint.y);
    }

    public BlockType GetBlockWaterType(int x, int y)
    {
        return IsMapPointInWorld(x, y) ? worldBlockWaterLayer[x][y].blockType : BlockType.None;
    }

    public int GetBlockHitsLeft(int x, int y)
    {
        return IsMapPointInWorld(x, y) ? worldBlockLayer[x][y].hitsRequired : 0;
    }

    public int GetBlockBackgroundHitsLeft(int x, int y)
    {
        return IsMapPointInWorld(x, y) ? worldBlockBackgroundLayer[x][y].hitsRequired : 0;
    }

    public int GetBlockWaterHitsLeft(int x, int y)
    {
        return IsMapPointInWorld(x, y) ? worldBlockWaterLayer[x][y].hitsRequired : 0;
    }

    /// <summary>
    /// Puts a block on the main layer with full hits, ends any wait for it there and replaces the
    /// item record of the cell: a block type that has a record gets a new one (a lock also its
    /// owner and creation time). Has the shape of BlockSetter.
    /// </summary>
    public bool SetBlock(BlockType blockType, Vector2i mapPoint, string ownerId = "", string ownerName = "", bool checkValidityInServer = false)
    {
        if (!IsMapPointInWorld(mapPoint))
        {
            return false;
        }

        LayerBlock cell = worldBlockLayer[mapPoint.x][mapPoint.y];
        BlockType oldBlockType = cell.blockType;
        EndWaiting(cell);
        cell.blockType = blockType;
        cell.hitsRequired = GetFullHits(blockType);
        RemoveReviveData(mapPoint, ReviveData.LayerType.Block);

        WorldItemBase item = null;
        if (blockType != BlockType.None && (int)blockType < 751 && DataFactory.DoesEnumNeedDataClass(blockType))
        {
            item = DataFactory.SpawnDataClassForEnum(blockType, GetNewWorldItemId());
        }
        else if (blockType != BlockType.None)
        {
            // A type DataFactory doesn't list: its record by the class name each record writes.
            item = WorldItemBase.CreateFromBSON(new BSONObject { [WorldItemBase.classKey] = blockType + "Data" });
            if (item != null)
            {
                item.itemId = GetNewWorldItemId();
            }
        }
        if (item != null)
        {
            item.blockDirection = ConfigData.GetBlockDirection(blockType);
            item.isAnimationOn = ConfigData.IsNewBlockAnimationOn(blockType);
            if (item is ILockWorld)
            {
                ILockWorld lockWorld = (ILockWorld)item;
                lockWorld.SetPlayerWhoOwnsLockId(ownerId);
                lockWorld.SetPlayerWhoOwnsLockName(ownerName);
                lockWorld.SetCreationTime(JalvovikTime.Get());
                lockWorld.SetLastActivatedTime(JalvovikTime.Get());
            }
            else if (item is ILockSmall)
            {
                ILockSmall lockSmall = (ILockSmall)item;
                lockSmall.SetPlayerWhoOwnsLockId(ownerId);
                lockSmall.SetPlayerWhoOwnsLockName(ownerName);
                lockSmall.SetCreationTime(JalvovikTime.Get());
                lockSmall.SetLastActivatedTime(JalvovikTime.Get());
                lockSmall.SetLockMapPoints(GetNewLockMapPoints(blockType, mapPoint, lockSmall.GetIgnoreEmptyArea()));
            }
        }
        worldItemsData[mapPoint.x][mapPoint.y] = item;

        if (IsLockType(oldBlockType) || IsLockType(blockType))
        {
            SetLockWorldHelper();
            SetLockSmallHelper();
        }
        return true;
    }

    public bool SetBlockBackground(BlockType blockType, Vector2i mapPoint, string ownerId = "", string ownerName = "", bool checkValidityInServer = false)
    {
        return SetLayerBlock(worldBlockBackgroundLayer, ReviveData.LayerType.BackgroundBlock, blockType, mapPoint);
    }

    public bool SetBlockWater(BlockType blockType, Vector2i mapPoint, string ownerId = "", string ownerName = "", bool checkValidityInServer = false)
    {
        return SetLayerBlock(worldBlockWaterLayer, ReviveData.LayerType.BlockWater, blockType, mapPoint);
    }

    private bool SetLayerBlock(LayerBlock[][] layer, ReviveData.LayerType layerType, BlockType blockType, Vector2i mapPoint)
    {
        if (!IsMapPointInWorld(mapPoint))
        {
            return false;
        }
        LayerBlock cell = layer[mapPoint.x][mapPoint.y];
        EndWaiting(cell);
        cell.blockType = blockType;
        cell.hitsRequired = GetFullHits(blockType);
        RemoveReviveData(mapPoint, layerType);
        return true;
    }

    private static int GetFullHits(BlockType blockType)
    {
        return blockType == BlockType.None ? 0 : ConfigData.GetHitsRequired(blockType);
    }

    /// <summary>
    /// One hit on the main layer block. Returns true when it breaks (its hits run out); the caller
    /// then clears the cell. A block that needs no hits (negative count) never breaks; without the
    /// rights to the map point, or on a lock that is neither the player's nor decayed, the hit does
    /// nothing. Has the shape of BlockHitter.
    /// </summary>
    public bool HitBlock(Vector2i mapPoint, BlockType topArmBlockType, string playerId, bool isTouchingBlock, PlayerData playerData)
    {
        if (!IsMapPointInWorld(mapPoint))
        {
            return false;
        }
        BlockType blockType = GetBlockType(mapPoint);
        if (IsLockType(blockType))
        {
            WorldItemBase lockItem = GetWorldItemData(mapPoint);
            bool isOwner = GetLockOwnerId(lockItem) == playerId || (playerData != null && playerData.IsPlayerCurrentlyAdmin());
            if (!isOwner && !IsLockDecayedWhenPlayerHitsIt(lockItem, playerId))
            {
                return false;
            }
        }
        else if (!DoesPlayerHaveRightToModifyMapPoint(mapPoint, playerId, true, BlockType.None, playerData))
        {
            return false;
        }
        return HitLayerBlock(worldBlockLayer, ReviveData.LayerType.Block, mapPoint, isTouchingBlock);
    }

    public bool HitBlockBackground(Vector2i mapPoint, BlockType topArmBlockType, string playerId, bool isTouchingBlock, PlayerData playerData)
    {
        if (!IsMapPointInWorld(mapPoint) || !DoesPlayerHaveRightToModifyMapPoint(mapPoint, playerId, false, BlockType.None, playerData))
        {
            return false;
        }
        return HitLayerBlock(worldBlockBackgroundLayer, ReviveData.LayerType.BackgroundBlock, mapPoint, isTouchingBlock);
    }

    public bool HitBlockWater(Vector2i mapPoint, BlockType topArmBlockType, string playerId, bool isTouchingBlock, PlayerData playerData)
    {
        if (!IsMapPointInWorld(mapPoint) || !DoesPlayerHaveRightToModifyMapPoint(mapPoint, playerId, false, BlockType.None, playerData))
        {
            return false;
        }
        return HitLayerBlock(worldBlockWaterLayer, ReviveData.LayerType.BlockWater, mapPoint, isTouchingBlock);
    }

    private bool HitLayerBlock(LayerBlock[][] layer, ReviveData.LayerType layerType, Vector2i mapPoint, bool isTouchingBlock)
    {
        LayerBlock cell = layer[mapPoint.x][mapPoint.y];
        if (cell.blockType == BlockType.None || ConfigData.GetHitsRequired(cell.blockType) < 0)
        {
            return false;
        }

        cell.hitsRequired--;
        RemoveReviveData(mapPoint, layerType);
        if (cell.hitsRequired <= 0)
        {
            return true;
        }

        reviveDatas.Add(new ReviveData(mapPoint, JalvovikTime.Get().AddSeconds(blockReviveTimeInSeconds), layerType));
        if (ControllerHelper.worldController != null)
        {
            ControllerHelper.worldController.MakeDamage(mapPoint, layerType, isTouchingBlock);
        }
        return false;
    }

    /// <summary>
    /// Heals the hit blocks whose time has come back to full hits and takes their cracks away.
    /// Called every frame by WorldController.
    /// </summary>
    public void ReviveObjects()
    {
        if (reviveDatas.Count == 0)
        {
            return;
        }

        DateTime now = JalvovikTime.Get();
        for (int i = reviveDatas.Count - 1; i >= 0; i--)
        {
            ReviveData reviveData = reviveDatas[i];
            if (reviveData.healTime > now)
            {
                continue;
            }
            reviveDatas.RemoveAt(i);

            LayerBlock cell = GetLayer(reviveData.type)[reviveData.position.x][reviveData.position.y];
            cell.hitsRequired = GetFullHits(cell.blockType);
            if (ControllerHelper.worldController != null)
            {
                ControllerHelper.worldController.MakeReviveDamage(reviveData.position, reviveData.type);
            }
        }
    }

    private LayerBlock[][] GetLayer(ReviveData.LayerType layerType)
    {
        switch (layerType)
        {
            case ReviveData.LayerType.BackgroundBlock:
                return worldBlockBackgroundLayer;
            case ReviveData.LayerType.BlockWater:
                return worldBlockWaterLayer;
            default:
                return worldBlockLayer;
        }
    }

    private void RemoveReviveData(Vector2i mapPoint, ReviveData.LayerType layerType)
    {
        reviveDatas.RemoveAll(r => r.position == mapPoint && r.type == layerType);
    }

    /// <summary>
    /// A block uses its other sprite when the block above it asks for that (e.g. soil under soil).
    /// </summary>
    public bool ShouldBLockUseAlternativeSprite(int x, int y)
    {
        return ShouldUseAlternativeSprite(worldBlockLayer, x, y);
    }

    public bool ShouldBLockBackgroundUseAlternativeSprite(int x, int y)
    {
        return ShouldUseAlternativeSprite(worldBlockBackgroundLayer, x, y);
    }

    public bool ShouldBLockWaterUseAlternativeSprite(int x, int y)
    {
        return ShouldUseAlternativeSprite(worldBlockWaterLayer, x, y);
    }

    private bool ShouldUseAlternativeSprite(LayerBlock[][] layer, int x, int y)
    {
        if (!IsMapPointInWorld(x, y + 1))
        {
            return false;
        }
        BlockType above = layer[x][y + 1].blockType;
        return above != BlockType.None && ConfigData.ShouldBelowSpriteUseAlternativeSprite(above);
    }

    #endregion

    #region waiting for the server

    public bool IsWaitingForBlock(Vector2i mapPoint)
    {
        return IsMapPointInWorld(mapPoint) && worldBlockLayer[mapPoint.x][mapPoint.y].isWaiting;
    }

    public bool IsWaitingForBackground(Vector2i mapPoint)
    {
        return IsMapPointInWorld(mapPoint) && worldBlockBackgroundLayer[mapPoint.x][mapPoint.y].isWaiting;
    }

    public bool IsWaitingForWater(Vector2i mapPoint)
    {
        return IsMapPointInWorld(mapPoint) && worldBlockWaterLayer[mapPoint.x][mapPoint.y].isWaiting;
    }

    /// <summary>
    /// Marks a cell as set by this player and not yet confirmed, with the key of the waiting block
    /// (or tree) WaitingBlockController shows. Setting false, or any Set* on the cell, hides it.
    /// </summary>
    public void SetIsWaitingForBlock(bool isWaiting, Vector2i mapPoint, int waitingKey, bool isTree)
    {
        SetWaiting(worldBlockLayer, isWaiting, mapPoint, waitingKey, isTree);
    }

    public void SetIsWaitingForBackground(bool isWaiting, Vector2i mapPoint, int waitingKey)
    {
        SetWaiting(worldBlockBackgroundLayer, isWaiting, mapPoint, waitingKey, false);
    }

    public void SetIsWaitingWater(bool isWaiting, Vector2i mapPoint, int waitingKey)
    {
        SetWaiting(worldBlockWaterLayer, isWaiting, mapPoint, waitingKey, false);
    }

    private void SetWaiting(LayerBlock[][] layer, bool isWaiting, Vector2i mapPoint, int waitingKey, bool isTree)
    {
        if (!IsMapPointInWorld(mapPoint))
        {
            return;
        }
        LayerBlock cell = layer[mapPoint.x][mapPoint.y];
        if (!isWaiting)
        {
            EndWaiting(cell);
            return;
        }
        cell.isWaiting = true;
        cell.waitingKey = waitingKey;
        cell.isWaitingTree = isTree;
    }

    private static void EndWaiting(LayerBlock cell)
    {
        if (!cell.isWaiting)
        {
            return;
        }
        if (cell.waitingKey >= 0 && ControllerHelper.waitingBLockController != null)
        {
            if (cell.isWaitingTree)
            {
                ControllerHelper.waitingBLockController.HideWaitingTree(cell.waitingKey);
            }
            else
            {
                ControllerHelper.waitingBLockController.HideWaitingBlock(cell.waitingKey);
            }
        }
        cell.isWaiting = false;
        cell.waitingKey = -1;
        cell.isWaitingTree = false;
    }

    #endregion

    #region world items

    public WorldItemBase GetWorldItemData(Vector2i mapPoint)
    {
        return IsMapPointInWorld(mapPoint) ? worldItemsData[mapPoint.x][mapPoint.y] : null;
    }

    /// <summary>
    /// Where the item with this id stands, or (-1, -1).
    /// </summary>
    public Vector2i GetWorldItemDataMapPoint(int itemId)
    {
        for (int x = 0; x < worldSizeX; x++)
        {
            for (int y = 0; y < worldSizeY; y++)
            {
                if (worldItemsData[x][y] != null && worldItemsData[x][y].itemId == itemId)
                {
                    return new Vector2i(x, y);
                }
            }
        }
        return new Vector2i(-1, -1);
    }

    /// <summary>
    /// The items of type T in the area from (x, y), width columns by height rows; points gets
    /// their map points.
    /// </summary>
    public T[] GetItemsOfTypeInArea<T>(int x, int y, int width, int height, out Vector2i[] points) where T : class
    {
        List<T> items = new List<T>();
        List<Vector2i> itemPoints = new List<Vector2i>();
        for (int i = Math.Max(0, x); i < Math.Min(worldSizeX, x + width); i++)
        {
            for (int j = Math.Max(0, y); j < Math.Min(worldSizeY, y + height); j++)
            {
                T item = worldItemsData[i][j] as T;
                if (item != null)
                {
                    items.Add(item);
                    itemPoints.Add(new Vector2i(i, j));
                }
            }
        }
        points = itemPoints.ToArray();
        return items.ToArray();
    }

    public bool DoesMapPointSupportTool(Vector2i mapPoint, PlayerTool playerTool)
    {
        BlockType blockType = GetBlockType(mapPoint);
        return blockType != BlockType.None && ConfigData.GetToolUsableForBlock(blockType) == playerTool;
    }

    /// <summary>
    /// True when the cell holds a seat or hiding place nobody is in.
    /// </summary>
    public bool IsReservedBlockFree(Vector2i mapPoint)
    {
        IReservedPosition reservedPosition = GetWorldItemData(mapPoint) as IReservedPosition;
        return reservedPosition != null && !reservedPosition.GetIsPlayerIn();
    }

    /// <summary>
    /// Whether a music player other than the one at mapPoint stands in the world.
    /// </summary>
    public bool DoesWorldContainsOtherMusicPlayers(Vector2i mapPoint)
    {
        for (int x = 0; x < worldSizeX; x++)
        {
            for (int y = 0; y < worldSizeY; y++)
            {
                if (worldItemsData[x][y] is IMusicPlayer && (x != mapPoint.x || y != mapPoint.y))
                {
                    return true;
                }
            }
        }
        return false;
    }

    #endregion

    #region seeds

    public SeedData GetSeedDataAt(Vector2i mapPoint)
    {
        return GetSeedDataAt(mapPoint.x, mapPoint.y);
    }

    public SeedData GetSeedDataAt(int x, int y)
    {
        for (int i = 0; i < plantedSeeds.Count; i++)
        {
            if (plantedSeeds[i].position.x == x && plantedSeeds[i].position.y == y)
            {
                return plantedSeeds[i];
            }
        }
        return null;
    }

    public Vector2i GetSeedMapPosition(SeedData seedData)
    {
        return seedData.position;
    }

    /// <summary>
    /// Plants a seed (the cell gets a Tree), or crossbreeds the one already there.
    /// </summary>
    public void PlantSeed(SeedData seedData)
    {
        RemovePlantedSeed(seedData.position);
        plantedSeeds.Add(seedData);
        if (GetBlockType(seedData.position) != BlockType.Tree)
        {
            SetBlock(BlockType.Tree, seedData.position);
        }
        else
        {
            EndWaiting(worldBlockLayer[seedData.position.x][seedData.position.y]);
        }
    }

    public void RemovePlantedSeed(Vector2i mapPoint)
    {
        plantedSeeds.RemoveAll(s => s.position == mapPoint);
    }

    #endregion

    #region collectables

    public CollectableData AddCollectable(BlockType blockType, short amount, PlayerData.InventoryItemType inventoryItemType, float posX, float posY)
    {
        CollectableData collectableData = new CollectableData(GetNewWorldItemId(), blockType, amount, inventoryItemType, posX, posY);
        collectables.Add(collectableData);
        return collectableData;
    }

    public CollectableData AddCollectable(BlockType blockType, short amount, PlayerData.InventoryItemType inventoryItemType, Vector2i mapPoint)
    {
        return AddCollectable(blockType, amount, inventoryItemType, mapPoint.x, mapPoint.y);
    }

    public bool RemoveCollectableIfPossible(int id)
    {
        return collectables.RemoveAll(c => c.id == id) > 0;
    }

    public bool IsCollectableAmountFull()
    {
        return collectables.Count >= maxAmountCollectablesInWorld;
    }

    public bool IsCollectableAmountFullInMapPoint(Vector2i mapPoint)
    {
        int count = 0;
        for (int i = 0; i < collectables.Count; i++)
        {
            if (PositionConversions.ConvertCollectablePosToMapPoint(collectables[i].posX, collectables[i].posY) == mapPoint)
            {
                count++;
            }
        }
        return count >= maxAmountCollectablesInMapPoint;
    }

    /// <summary>
    /// Items can be dropped into the world where no solid block stands.
    /// </summary>
    public bool IsValidItemDropPoint(Vector2i mapPoint)
    {
        if (!IsMapPointInWorld(mapPoint))
        {
            return false;
        }
        BlockType blockType = GetBlockType(mapPoint);
        return blockType == BlockType.None || !ConfigData.DoesBlockHaveCollider(blockType);
    }

    #endregion

    #region start, spawn, sky, music, scores

    public Vector2i GetPlayerStartPosition()
    {
        return playerStartPosition;
    }

    public Vector2i GetPlayerSpawnPosition()
    {
        return playerSpawnPoint;
    }

    public void SetPlayerSpawnPosition(Vector2i mapPoint)
    {
        playerSpawnPoint = mapPoint;
    }

    public void ResetSpawnPositionToStartPoint()
    {
        playerSpawnPoint = playerStartPosition;
    }

    public LayerBackgroundType GetBackgroundType()
    {
        return backgroundType;
    }

    public void SetBackgroundType(LayerBackgroundType newBackgroundType)
    {
        backgroundType = newBackgroundType;
    }

    public int GetWorldRatingsCount()
    {
        return worldRatings.Count;
    }

    public List<ScorePair> GetRaceScores()
    {
        return raceScores;
    }

    public void SetPlayerMaxDeathsCount(int count)
    {
        playerMaxDeathsCount = count;
    }

    public int GetPlayerMaxDeathsCount()
    {
        return playerMaxDeathsCount;
    }

    /// <summary>
    /// The death counter counts when a death counter block stands in the world and allows some
    /// deaths.
    /// </summary>
    public bool IsDeathCounterActive()
    {
        if (playerMaxDeathsCount <= 0)
        {
            return false;
        }
        for (int x = 0; x < worldSizeX; x++)
        {
            for (int y = 0; y < worldSizeY; y++)
            {
                BlockType blockType = worldBlockLayer[x][y].blockType;
                if (blockType == BlockType.DeathCounter || blockType == BlockType.NetherDeathCounter)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public AIEnemyActionState GetAIEnemyActionState()
    {
        return aiEnemyActionState;
    }

    #endregion
}
