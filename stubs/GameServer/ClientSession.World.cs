// Stand-in for the game server's handling of a world's events: a block broken by its last hit goes
// from every client's world (DestroyBlock, IsLocal for the one who broke it); a seed planted grows
// into a tree in its growth time, or crossbreeds with the seed already there into a new seed; a
// player who died comes back at the last checkpoint they touched in that world, else at its entrance.
namespace LocalGameServer
{
    internal partial class ClientSession
    {
        private ServerWorld checkPointWorld;
        private int checkPointX, checkPointY;

        // PlayerData.InventoryItemType.Seed
        private const int SeedInventoryItemType = 2;

        // The message going to the world gets the seed's fields (SeedData's keys).
        private void PlantSeed(ServerWorld world, int x, int y, int seedType, Kernys.Bson.BSONObject m)
        {
            Kernys.Bson.BSONObject seed;
            int result;
            if (world.blocks[x, y] == world.tree && world.seeds.TryGetValue(x * ServerWorld.Height + y, out seed)
                && !seed["isAlreadyCrossBred"].boolValue && (result = server.csvFiles.GetCrossBreedingResult(seed["blockType"].int32Value, seedType)) != 0)
            {
                System.DateTime planted = seed["growthEndTime"].dateTimeValue.AddSeconds(-seed["growthDurationInSeconds"].int32Value);
                seed["blockType"] = result;
                seed["growthDurationInSeconds"] = server.csvFiles.GetGrowthSeconds(result);
                seed["growthEndTime"] = planted.AddSeconds(server.csvFiles.GetGrowthSeconds(result));
                seed["isAlreadyCrossBred"] = true;
            }
            else
            {
                seed = world.PlantSeed(x, y, seedType, server.csvFiles.GetGrowthSeconds(seedType), System.DateTime.UtcNow);
            }
            world.blockHitsLeft[x, y] = server.csvFiles.GetHitsRequired(world.tree);
            foreach (System.Collections.Generic.KeyValuePair<string, Kernys.Bson.BSONValue> field in seed)
            {
                m[field.Key] = field.Value;
            }
        }

        private readonly System.Random random = new System.Random();

        // What a broken block leaves: a grown tree some blocks of its seed and maybe a seed back, a
        // tree still growing nothing, any other block what its row of the blocks file rolls (maybe
        // its seed, maybe itself, gems); a block its row gives back (a lock, a sign) goes itself
        // into the breaker's inventory, as a drop picked up at once.
        private void DropBrokenBlock(ServerWorld world, bool mainLayer, int x, int y, int blockType)
        {
            int cell = x * ServerWorld.Height + y;
            Kernys.Bson.BSONObject seed = null;
            if (mainLayer)
            {
                world.worldItems.Remove(cell);
                if (world.seeds.TryGetValue(cell, out seed))
                {
                    world.seeds.Remove(cell);
                }
            }
            if (seed == null)
            {
                if (random.Next(100) < server.csvFiles.GetBlockDropSeedPercentage(blockType))
                {
                    Drop(world, blockType, 1, SeedInventoryItemType, x, y);
                }
                if (server.csvFiles.ShouldGiveBlockBackIntoInventory(blockType))
                {
                    HandleCollect(world.AddCollectable(blockType, 1, server.csvFiles.GetInventoryItemType(blockType), x + 0.5, y + 0.25)["CollectableIDKey"].int32Value);
                }
                else if (random.Next(100) < server.csvFiles.GetBlockDropBlockPercentage(blockType))
                {
                    Drop(world, blockType, 1, server.csvFiles.GetInventoryItemType(blockType), x, y);
                }
                int[] gems = server.csvFiles.GetBlockDropGemRangeOrPercentage(blockType);
                Drop(world, 0, gems.Length > 1 ? random.Next(gems[0], gems[gems.Length - 1] + 1) : random.Next(100) < gems[0] ? 1 : 0, 0, x, y, true);
                return;
            }
            if (seed["growthEndTime"].dateTimeValue > System.DateTime.UtcNow)
            {
                return;
            }
            int seedType = seed["blockType"].int32Value;
            var (min, max) = server.csvFiles.GetTreeDropBlockRange(seedType);
            Drop(world, seedType, random.Next(min, max + 1), server.csvFiles.GetInventoryItemType(seedType), x, y);
            if (random.Next(100) < server.csvFiles.GetTreeDropSeedPercentage(seedType))
            {
                Drop(world, seedType, 1, SeedInventoryItemType, x, y);
            }
        }

        // Gems: amount of the smallest gem.
        private void Drop(ServerWorld world, int blockType, int amount, int inventoryItemType, int x, int y, bool gems = false)
        {
            if (amount <= 0)
            {
                return;
            }
            Kernys.Bson.BSONObject drop = world.AddCollectable(blockType, amount, inventoryItemType, x + 0.5, y + 0.25);
            drop["IsGemKey"] = gems;
            Kernys.Bson.BSONObject newCollectable = new Kernys.Bson.BSONObject { ["ID"] = "NewCollectable" };
            foreach (System.Collections.Generic.KeyValuePair<string, Kernys.Bson.BSONValue> field in drop)
            {
                newCollectable[field.Key] = field.Value;
            }
            server.SendToWorld(world, newCollectable, null);
        }

        private void SendDestroyBlock(ServerWorld world, int x, int y, int blockType)
        {
            foreach (ServerPlayer other in world.players)
            {
                if (other.session != null)
                {
                    other.session.Send(new Kernys.Bson.BSONObject
                    {
                        ["ID"] = "DestroyBlock",
                        ["x"] = x,
                        ["y"] = y,
                        ["DestroyBlockBlockType"] = blockType,
                        ["DestroyBlockIsLocal"] = other == player,
                        ["UserID"] = player.userId
                    });
                }
            }
        }

        private void SetCheckPoint(int x, int y)
        {
            checkPointWorld = player.world;
            checkPointX = x;
            checkPointY = y;
        }

        // The player died: they may come back, at this map point.
        internal void AllowRespawn()
        {
            ServerWorld world = player.world;
            if (world == null)
            {
                return;
            }
            bool atCheckPoint = checkPointWorld == world;
            Send(new Kernys.Bson.BSONObject
            {
                ["ID"] = "RespawnPlayer",
                ["x"] = atCheckPoint ? checkPointX : world.spawnX,
                ["y"] = atCheckPoint ? checkPointY : world.spawnY
            });
        }
    }
}
