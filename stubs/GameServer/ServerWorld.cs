// Stand-in for the game server's world store: a world's block, background and water layers, its
// world items, planted seeds, collectables and players, and the hits each block still takes. A new world is a
// plain generated one: bedrock at the bottom, soil with cave wall behind it, air above, and the
// entrance portal on the surface, its blocks named by the game's data files.
using System;
using System.Collections.Generic;
using Kernys.Bson;

namespace LocalGameServer
{
    internal class ServerWorld
    {
        public const int None = 0;

        public const float BlockReviveTimeInSeconds = 6f;
        public const int Width = 80;
        public const int Height = 60;

        public readonly string name;
        public readonly int[,] blocks = new int[Width, Height];
        public readonly int[,] backgrounds = new int[Width, Height];
        public readonly int[,] water = new int[Width, Height];
        public readonly int[,] blockHitsLeft = new int[Width, Height];
        public readonly int[,] backgroundHitsLeft = new int[Width, Height];
        public readonly int[,] waterHitsLeft = new int[Width, Height];
        public readonly Dictionary<int, DateTime> lastHitTimes = new Dictionary<int, DateTime>();
        // World item BSON by map point (x * Height + y).
        public readonly Dictionary<int, BSONObject> worldItems = new Dictionary<int, BSONObject>();
        public readonly List<BSONObject> collectables = new List<BSONObject>();
        // Planted seeds by map point (x * Height + y), as SeedData's documents.
        public readonly Dictionary<int, BSONObject> seeds = new Dictionary<int, BSONObject>();
        public readonly List<ServerPlayer> players = new List<ServerPlayer>();
        // The race's results, as World.ScorePair's documents (userId, raceTimeInMilliseconds, deaths).
        public readonly BSONArray raceScores = new BSONArray();
        public int spawnX;
        public int spawnY;
        public int backgroundType;
        public int musicIndex;
        private int nextCollectableId = 1;
        private int nextItemId = 1;

        public readonly int tree;
        private readonly CsvFiles csvFiles;

        public ServerWorld(string name, CsvFiles csvFiles)
        {
            this.name = name;
            this.csvFiles = csvFiles;
            // World.BlockType numbers, as the blocks file gives them.
            int soilBlock = csvFiles.GetBlockNumber("SoilBlock", 1);
            int bedrock = csvFiles.GetBlockNumber("Bedrock", 2);
            int caveWall = csvFiles.GetBlockNumber("CaveWall", 10);
            int entrancePortal = csvFiles.GetBlockNumber("EntrancePortal", 308);
            tree = csvFiles.GetBlockNumber("Tree", 13);

            int surface = Height / 3;
            for (int x = 0; x < Width; x++)
            {
                for (int y = 0; y < surface; y++)
                {
                    blocks[x, y] = y < 2 ? bedrock : soilBlock;
                    backgrounds[x, y] = caveWall;
                }
            }
            spawnX = Width / 2;
            spawnY = surface;
            blocks[spawnX, spawnY - 1] = bedrock;
            SetBlock(spawnX, spawnY, entrancePortal);
        }

        // A block on the main layer, with the item record a block of that type may need (the client
        // makes the record from the block type or its class name and keeps what WorldItemUpdate tells).
        public void SetBlock(int x, int y, int blockType)
        {
            blocks[x, y] = blockType;
            worldItems.Remove(x * Height + y);
            if (blockType != tree)
            {
                seeds.Remove(x * Height + y);
            }
            if (blockType != None)
            {
                worldItems[x * Height + y] = new BSONObject { ["itemId"] = nextItemId++, ["blockType"] = blockType, ["animOn"] = csvFiles.IsNewBlockAnimationOn(blockType), ["class"] = csvFiles.GetBlockName(blockType) + "Data" };
            }
        }

        // A tree on the main layer grown from the seed, fully grown growthSeconds after planted.
        public BSONObject PlantSeed(int x, int y, int seedType, int growthSeconds, DateTime planted)
        {
            SetBlock(x, y, tree);
            BSONObject seed = new BSONObject
            {
                ["blockType"] = seedType,
                ["x"] = x,
                ["y"] = y,
                ["growthEndTime"] = planted.AddSeconds(growthSeconds),
                ["growthDurationInSeconds"] = growthSeconds,
                ["isAlreadyCrossBred"] = false
            };
            seeds[x * Height + y] = seed;
            return seed;
        }

        public bool IsInWorld(int x, int y)
        {
            return x >= 0 && y >= 0 && x < Width && y < Height;
        }

        public BSONObject AddCollectable(int blockType, int amount, int inventoryItemType, double x, double y)
        {
            BSONObject collectable = new BSONObject
            {
                ["CollectableIDKey"] = nextCollectableId++,
                ["BlockTypeKey"] = blockType,
                ["AmountKey"] = amount,
                ["InventoryTypeKey"] = inventoryItemType,
                ["PosXKey"] = x,
                ["PosYKey"] = y,
                ["IsGemKey"] = false,
                ["GemType"] = 0
            };
            collectables.Add(collectable);
            return collectable;
        }

        public BSONObject TakeCollectable(int id)
        {
            BSONObject found = collectables.Find(c => c["CollectableIDKey"].int32Value == id);
            if (found != null)
            {
                collectables.Remove(found);
            }
            return found;
        }
    }
}
