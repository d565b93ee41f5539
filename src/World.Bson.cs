/*
 * The world as one BSON document, the form the game server sends with the GetWorld reply, the
 * level editor saves and XMLToBSON converts to; and the world as XML, the save file's form.
 *
 * The document (key names are the constants below):
 *   WorldName (string), WorldSizeX, WorldSizeY, WorldLayoutType (int32),
 *   BlockLayer, BackgroundLayer, WaterLayer (binary: one little-endian int16 block type number per
 *     map point, row by row from the bottom: index = y * WorldSizeX + x),
 *   WorldItems (array of the items' own documents, WorldItemBase.GetAsBSON, each with x and y),
 *   Collectables (array of CollectableData documents), PlantedSeeds (array of SeedData documents),
 *   StartPoint, SpawnPoint (documents with x and y),
 *   musicIndex (int32), AmbientIndex (string), BackgroundType (int32, LayerBackgroundType),
 *   WorldRatings (array of {userId, rating}), RaceScores (array of {userId,
 *     raceTimeInMilliseconds (double), deaths}), PlayerMaxDeathsCount, AIEnemyActionState,
 *   MaxAmountCollectablesInWorld, MaxAmountCollectablesInMapPoint, LastWorldItemId (int32).
 * Only the layers and the sizes are needed; a missing key keeps the value InitWorld gave.
 */
using System;
using System.Collections.Generic;
using Kernys.Bson;
using BasicTypes;

public partial class World
{
    public static readonly string worldNameKey = NetStrings.WorldNameKey;
    public static readonly string worldSizeXKey = "WorldSizeX";
    public static readonly string worldSizeYKey = "WorldSizeY";
    public static readonly string worldLayoutTypeKey = NetStrings.WorldLayoutType;
    public static readonly string blockLayerKey = "BlockLayer";
    public static readonly string backgroundLayerKey = "BackgroundLayer";
    public static readonly string waterLayerKey = "WaterLayer";
    public static readonly string worldItemsKey = "WorldItems";
    public static readonly string collectablesKey = "Collectables";
    public static readonly string plantedSeedsKey = "PlantedSeeds";
    public static readonly string startPointKey = "StartPoint";
    public static readonly string spawnPointKey = "SpawnPoint";
    public static readonly string musicIndexKey = NetStrings.musicIndex;
    public static readonly string ambientIndexKey = "AmbientIndex";
    public static readonly string backgroundTypeKey = "BackgroundType";
    public static readonly string worldRatingsKey = "WorldRatings";
    public static readonly string ratingUserIdKey = "userId";
    public static readonly string ratingKey = "rating";
    public static readonly string raceScoresKey = "RaceScores";
    public static readonly string raceTimeKey = "raceTimeInMilliseconds";
    public static readonly string deathsKey = "deaths";
    public static readonly string playerMaxDeathsCountKey = "PlayerMaxDeathsCount";
    public static readonly string aiEnemyActionStateKey = "AIEnemyActionState";
    public static readonly string maxCollectablesInWorldKey = NetStrings.MaxAmountCollectablesInWorld;
    public static readonly string maxCollectablesInMapPointKey = NetStrings.MaxAmountCollectablesInMapPoint;
    public static readonly string lastWorldItemIdKey = "LastWorldItemId";

    public BSONObject GetEverythingAsBSON()
    {
        BSONObject bson = new BSONObject();
        bson[worldNameKey] = worldName;
        bson[worldSizeXKey] = worldSizeX;
        bson[worldSizeYKey] = worldSizeY;
        bson[worldLayoutTypeKey] = (int)worldLayoutType;
        bson[blockLayerKey] = LayerToBytes(worldBlockLayer);
        bson[backgroundLayerKey] = LayerToBytes(worldBlockBackgroundLayer);
        bson[waterLayerKey] = LayerToBytes(worldBlockWaterLayer);

        BSONArray items = new BSONArray();
        for (int x = 0; x < worldSizeX; x++)
        {
            for (int y = 0; y < worldSizeY; y++)
            {
                if (worldItemsData[x][y] != null)
                {
                    BSONObject itemBson = worldItemsData[x][y].GetAsBSON();
                    new Vector2i(x, y).StoreToBSON(itemBson);
                    items.Add(itemBson);
                }
            }
        }
        bson[worldItemsKey] = items;

        BSONArray collectablesBson = new BSONArray();
        for (int i = 0; i < collectables.Count; i++)
        {
            collectablesBson.Add(collectables[i].GetAsBSON());
        }
        bson[collectablesKey] = collectablesBson;

        BSONArray seedsBson = new BSONArray();
        for (int i = 0; i < plantedSeeds.Count; i++)
        {
            seedsBson.Add(plantedSeeds[i].GetAsBSON());
        }
        bson[plantedSeedsKey] = seedsBson;

        bson[startPointKey] = MapPointToBSON(playerStartPosition);
        bson[spawnPointKey] = MapPointToBSON(playerSpawnPoint);
        bson[musicIndexKey] = musicIndex;
        bson[ambientIndexKey] = ambientIndex;
        bson[backgroundTypeKey] = (int)backgroundType;

        BSONArray ratingsBson = new BSONArray();
        for (int i = 0; i < worldRatings.Count; i++)
        {
            BSONObject ratingBson = new BSONObject();
            ratingBson[ratingUserIdKey] = worldRatings[i].userId;
            ratingBson[ratingKey] = worldRatings[i].rating;
            ratingsBson.Add(ratingBson);
        }
        bson[worldRatingsKey] = ratingsBson;

        BSONArray scoresBson = new BSONArray();
        for (int i = 0; i < raceScores.Count; i++)
        {
            BSONObject scoreBson = new BSONObject();
            scoreBson[ratingUserIdKey] = raceScores[i].userId;
            scoreBson[raceTimeKey] = raceScores[i].raceTimeInMilliseconds;
            scoreBson[deathsKey] = raceScores[i].deaths;
            scoresBson.Add(scoreBson);
        }
        bson[raceScoresKey] = scoresBson;

        bson[playerMaxDeathsCountKey] = playerMaxDeathsCount;
        bson[aiEnemyActionStateKey] = (int)aiEnemyActionState;
        bson[maxCollectablesInWorldKey] = maxAmountCollectablesInWorld;
        bson[maxCollectablesInMapPointKey] = maxAmountCollectablesInMapPoint;
        bson[lastWorldItemIdKey] = lastWorldItemId;
        return bson;
    }

    /// <summary>
    /// Replaces this world with the one in the document (see the format above). Blocks start with
    /// full hits; the lock helpers are found again.
    /// </summary>
    public void SetWorldFromBSON(BSONObject bson)
    {
        if (bson.ContainsKey(worldNameKey))
        {
            worldName = bson[worldNameKey].stringValue;
        }
        if (bson.ContainsKey(worldLayoutTypeKey))
        {
            worldLayoutType = (WorldLayoutType)bson[worldLayoutTypeKey].int32Value;
        }
        CreateEmptyLayers(bson[worldSizeXKey].int32Value, bson[worldSizeYKey].int32Value);
        reviveDatas = new List<ReviveData>();
        BytesToLayer(bson[blockLayerKey].binaryValue, worldBlockLayer);
        BytesToLayer(bson[backgroundLayerKey].binaryValue, worldBlockBackgroundLayer);
        BytesToLayer(bson[waterLayerKey].binaryValue, worldBlockWaterLayer);

        lastWorldItemId = 0;
        if (bson.ContainsKey(worldItemsKey))
        {
            foreach (BSONValue value in (BSONArray)bson[worldItemsKey])
            {
                BSONObject itemBson = (BSONObject)value;
                Vector2i mapPoint = Vector2i.GetFromBSON(itemBson);
                WorldItemBase item = WorldItemBase.CreateFromBSON(itemBson);
                if (item != null && IsMapPointInWorld(mapPoint))
                {
                    worldItemsData[mapPoint.x][mapPoint.y] = item;
                    lastWorldItemId = Math.Max(lastWorldItemId, item.itemId);
                }
            }
        }

        collectables = new List<CollectableData>();
        if (bson.ContainsKey(collectablesKey))
        {
            foreach (BSONValue value in (BSONArray)bson[collectablesKey])
            {
                CollectableData collectableData = new CollectableData((BSONObject)value);
                collectables.Add(collectableData);
                lastWorldItemId = Math.Max(lastWorldItemId, collectableData.id);
            }
        }

        plantedSeeds = new List<SeedData>();
        if (bson.ContainsKey(plantedSeedsKey))
        {
            foreach (BSONValue value in (BSONArray)bson[plantedSeedsKey])
            {
                plantedSeeds.Add(new SeedData((BSONObject)value));
            }
        }

        if (bson.ContainsKey(startPointKey))
        {
            playerStartPosition = Vector2i.GetFromBSON((BSONObject)bson[startPointKey]);
            playerSpawnPoint = playerStartPosition;
        }
        if (bson.ContainsKey(spawnPointKey))
        {
            playerSpawnPoint = Vector2i.GetFromBSON((BSONObject)bson[spawnPointKey]);
        }
        if (bson.ContainsKey(musicIndexKey))
        {
            musicIndex = bson[musicIndexKey].int32Value;
        }
        if (bson.ContainsKey(ambientIndexKey))
        {
            ambientIndex = bson[ambientIndexKey].stringValue;
        }
        if (bson.ContainsKey(backgroundTypeKey))
        {
            backgroundType = (LayerBackgroundType)bson[backgroundTypeKey].int32Value;
        }

        worldRatings = new List<WorldRating>();
        if (bson.ContainsKey(worldRatingsKey))
        {
            foreach (BSONValue value in (BSONArray)bson[worldRatingsKey])
            {
                worldRatings.Add(new WorldRating(value[ratingUserIdKey].stringValue, value[ratingKey].int32Value));
            }
        }

        SetRaceScoresFromBSON(bson);

        if (bson.ContainsKey(playerMaxDeathsCountKey))
        {
            playerMaxDeathsCount = bson[playerMaxDeathsCountKey].int32Value;
        }
        if (bson.ContainsKey(aiEnemyActionStateKey))
        {
            aiEnemyActionState = (AIEnemyActionState)bson[aiEnemyActionStateKey].int32Value;
        }
        if (bson.ContainsKey(maxCollectablesInWorldKey))
        {
            maxAmountCollectablesInWorld = bson[maxCollectablesInWorldKey].int32Value;
        }
        if (bson.ContainsKey(maxCollectablesInMapPointKey))
        {
            maxAmountCollectablesInMapPoint = bson[maxCollectablesInMapPointKey].int32Value;
        }
        if (bson.ContainsKey(lastWorldItemIdKey))
        {
            lastWorldItemId = Math.Max(lastWorldItemId, bson[lastWorldItemIdKey].int32Value);
        }

        SetLockWorldHelper();
        SetLockSmallHelper();
    }

    // The score board's race results (none when the BSON holds none), best first as they come.
    public void SetRaceScoresFromBSON(BSONObject bson)
    {
        raceScores = new List<ScorePair>();
        if (bson.ContainsKey(raceScoresKey))
        {
            foreach (BSONValue value in (BSONArray)bson[raceScoresKey])
            {
                raceScores.Add(new ScorePair(value[ratingUserIdKey].stringValue, value[raceTimeKey].doubleValue, value[deathsKey].int32Value));
            }
        }
    }

    public string GetAsXML()
    {
        return XmlSerializeHelpers.Serialize(this);
    }

    private byte[] LayerToBytes(LayerBlock[][] layer)
    {
        byte[] bytes = new byte[worldSizeX * worldSizeY * 2];
        for (int y = 0; y < worldSizeY; y++)
        {
            for (int x = 0; x < worldSizeX; x++)
            {
                int value = (int)layer[x][y].blockType;
                int index = (y * worldSizeX + x) * 2;
                bytes[index] = (byte)(value & 0xFF);
                bytes[index + 1] = (byte)((value >> 8) & 0xFF);
            }
        }
        return bytes;
    }

    private void BytesToLayer(byte[] bytes, LayerBlock[][] layer)
    {
        for (int y = 0; y < worldSizeY; y++)
        {
            for (int x = 0; x < worldSizeX; x++)
            {
                int index = (y * worldSizeX + x) * 2;
                BlockType blockType = (BlockType)(short)(bytes[index] | (bytes[index + 1] << 8));
                layer[x][y].blockType = blockType;
                layer[x][y].hitsRequired = GetFullHits(blockType);
            }
        }
    }

    private static BSONObject MapPointToBSON(Vector2i mapPoint)
    {
        BSONObject bson = new BSONObject();
        mapPoint.StoreToBSON(bson);
        return bson;
    }
}
