// Stand-in for the game server: the host's view of the worlds and players it keeps, and the world
// layouts and belongings the host lays out before a client comes (the start and tests use them).
using System;
using Kernys.Bson;

namespace LocalGameServer
{
    public partial class GameServer
    {
        public const int WorldWidth = ServerWorld.Width;
        public const int WorldHeight = ServerWorld.Height;

        // Where a world's players enter it (its entrance portal).
        public (int x, int y) GetSpawnPoint(string worldName)
        {
            lock (stateLock)
            {
                ServerWorld world = GetOrCreateWorld(worldName.ToUpperInvariant());
                return (world.spawnX, world.spawnY);
            }
        }

        // A block on a world's main layer (0: none), made as a player's placing would make it.
        public void PutBlock(string worldName, int x, int y, int blockType)
        {
            lock (stateLock)
            {
                ServerWorld world = GetOrCreateWorld(worldName.ToUpperInvariant());
                world.SetBlock(x, y, blockType);
                world.blockHitsLeft[x, y] = csvFiles.GetHitsRequired(blockType);
            }
        }

        public void PutWater(string worldName, int x, int y, int blockType)
        {
            lock (stateLock)
            {
                ServerWorld world = GetOrCreateWorld(worldName.ToUpperInvariant());
                world.water[x, y] = blockType;
                world.waterHitsLeft[x, y] = csvFiles.GetHitsRequired(blockType);
            }
        }

        public int GetBlock(string worldName, int x, int y)
        {
            lock (stateLock)
            {
                ServerWorld world;
                return worlds.TryGetValue(worldName.ToUpperInvariant(), out world) ? world.blocks[x, y] : ServerWorld.None;
            }
        }

        public int GetBackground(string worldName, int x, int y)
        {
            lock (stateLock)
            {
                ServerWorld world;
                return worlds.TryGetValue(worldName.ToUpperInvariant(), out world) ? world.backgrounds[x, y] : ServerWorld.None;
            }
        }

        public int GetWater(string worldName, int x, int y)
        {
            lock (stateLock)
            {
                ServerWorld world;
                return worlds.TryGetValue(worldName.ToUpperInvariant(), out world) ? world.water[x, y] : ServerWorld.None;
            }
        }

        // A seed planted in a world that is fully grown in this many seconds (negative: grown).
        public void PutSeed(string worldName, int x, int y, int seedType, int secondsUntilGrown)
        {
            lock (stateLock)
            {
                int growth = csvFiles.GetGrowthSeconds(seedType);
                GetOrCreateWorld(worldName.ToUpperInvariant()).PlantSeed(x, y, seedType, growth, DateTime.UtcNow.AddSeconds(secondsUntilGrown - growth));
            }
        }

        // Gems lying in a world at a map point, as a broken block or tree would drop them.
        public void PutGems(string worldName, double x, double y, int gemType, int amount)
        {
            lock (stateLock)
            {
                BSONObject gem = GetOrCreateWorld(worldName.ToUpperInvariant()).AddCollectable(0, amount, 0, x, y);
                gem["IsGemKey"] = true;
                gem["GemType"] = gemType;
            }
        }

        // The collectables lying in a world.
        public int GetCollectableCount(string worldName)
        {
            lock (stateLock)
            {
                ServerWorld world;
                return worlds.TryGetValue(worldName.ToUpperInvariant(), out world) ? world.collectables.Count : 0;
            }
        }

        // Items the player with this identity owns, as the inventory keys the client uses (block
        // type in the low 24 bits, inventory item type above).
        public void GiveItem(string cognitoId, int blockType, int inventoryItemType, int amount)
        {
            lock (stateLock)
            {
                GetOrCreatePlayer(cognitoId).AddItem(blockType | (inventoryItemType << 24), amount);
            }
        }

        public int GetItemCount(string cognitoId, int blockType, int inventoryItemType)
        {
            lock (stateLock)
            {
                ServerPlayer player;
                short count = 0;
                if (playersByCognitoId.TryGetValue(cognitoId, out player))
                {
                    player.inventory.TryGetValue(blockType | (inventoryItemType << 24), out count);
                }
                return count;
            }
        }

        // What the player wears or holds at a hot spot (AnimationHotSpots number), 0 for nothing.
        public int GetHotSpot(string cognitoId, int hotSpot)
        {
            lock (stateLock)
            {
                ServerPlayer player;
                int blockType = 0;
                if (playersByCognitoId.TryGetValue(cognitoId, out player))
                {
                    player.hotSpots.TryGetValue(hotSpot, out blockType);
                }
                return blockType;
            }
        }

        // The item on the player's belt, as its inventory key.
        public int GetBeltItem(string cognitoId)
        {
            lock (stateLock)
            {
                ServerPlayer player;
                return playersByCognitoId.TryGetValue(cognitoId, out player) ? player.beltItem : 0;
            }
        }

        public int GetGems(string cognitoId)
        {
            lock (stateLock)
            {
                ServerPlayer player;
                return playersByCognitoId.TryGetValue(cognitoId, out player) ? player.gems : 0;
            }
        }
    }
}
