// Stand-in for the game server's handling of world item settings and locks: a lock set in a world
// belongs to the player who set it (everyone in the world gets the owner as the lock's item update);
// the owner of a world's world lock kicks visitors out of it or bans them from it (into the bans the
// admin tools keep, ClientSession.Admin.cs); locks are converted (a hundred lock parts or world
// locks into one of the next lock, or back); storages and gift boxes move items between the world
// item and the inventory; the world's music (passed on to the others), death count and ratings are
// kept, and its race and battle results reset.
using System.Collections.Generic;
using Kernys.Bson;

namespace LocalGameServer
{
    internal partial class ClientSession
    {
        // ConfigData.worldLockConversionRate and worldLockPartConversionRate.
        private const int LockConversionRate = 100;

        private bool IsLock(int blockType)
        {
            string blockClass = server.csvFiles.GetBlockClass(blockType);
            return blockClass == "LockWorld" || blockClass == "LockSmall";
        }

        // A lock just set is the setter's: the lock's owner goes to everyone in the world.
        private void SetLockOwner(ServerWorld world, int x, int y, int blockType)
        {
            BSONObject item;
            if (!IsLock(blockType) || !world.worldItems.TryGetValue(x * ServerWorld.Height + y, out item))
            {
                return;
            }
            item["playerWhoOwnsLockId"] = player.userId;
            item["playerWhoOwnsLockName"] = player.name;
            server.SendToWorld(world, new BSONObject
            {
                ["ID"] = "WorldItemUpdate",
                ["x"] = x,
                ["y"] = y,
                ["WorldItemBase"] = new BSONObject { ["playerWhoOwnsLockId"] = player.userId, ["playerWhoOwnsLockName"] = player.name },
                ["UserID"] = player.userId
            }, null);
        }

        // The id of the owner of the world's world lock, or null when it has none.
        private string GetWorldLockOwner(ServerWorld world)
        {
            foreach (BSONObject item in world.worldItems.Values)
            {
                if (server.csvFiles.GetBlockClass(item["blockType"].int32Value) == "LockWorld" && item.ContainsKey("playerWhoOwnsLockId"))
                {
                    return item["playerWhoOwnsLockId"].stringValue;
                }
            }
            return null;
        }

        // The owner of the world's world lock kicks (or bans and kicks) a player in the world with
        // them, never an admin or a moderator; false when the sender does not own it (an admin's
        // tools take it then).
        private bool HandleKickFromWorld(string id, BSONObject m)
        {
            ServerWorld world = player.world;
            if (world == null || GetWorldLockOwner(world) != player.userId)
            {
                return false;
            }
            ServerPlayer target = world.players.Find(p => p.userId == m["UserID"].stringValue);
            if (target == null || target == player || GameServer.IsAdminOrModerator(target))
            {
                return true;
            }
            if (id == "BanPlayer")
            {
                HashSet<string> banned;
                if (!server.worldBans.TryGetValue(world.name, out banned))
                {
                    server.worldBans[world.name] = banned = new HashSet<string>();
                }
                banned.Add(target.userId);
            }
            server.RemoveFromWorld(target);
            GameServer.Log(player.name + ": " + id + " " + target.name + " from " + world.name);
            return true;
        }

        // The lock asked for is made of a hundred of the one below it (compress), or a hundred of the
        // one below are made of it (decompress): lock parts, world locks, platinum locks. The answer
        // says what left the inventory and what came in, as give and remove messages carry items.
        private void HandleCompressWorldLock(string id, BSONObject m)
        {
            int resultKey = m["InventoryKey"].int32Value;
            int resultType = resultKey & 0xFFFFFF;
            int lockPart = server.csvFiles.GetBlockNumber("LockPart", 363);
            int lockWorld = server.csvFiles.GetBlockNumber("LockWorld", 105);
            int lockPlatinum = server.csvFiles.GetBlockNumber("LockPlatinum", 108);
            bool compress = id == "CompressWorldLock";
            int sourceType = compress ? (resultType == lockWorld ? lockPart : resultType == lockPlatinum ? lockWorld : 0)
                                      : (resultType == lockPart ? lockWorld : resultType == lockWorld ? lockPlatinum : 0);
            int sourceKey = sourceType | (server.csvFiles.GetInventoryItemType(sourceType) << 24);
            int sourceAmount = compress ? LockConversionRate : 1;
            int resultAmount = compress ? 1 : LockConversionRate;
            short owned;
            player.inventory.TryGetValue(sourceKey, out owned);
            if (sourceType == 0 || owned < sourceAmount)
            {
                Send(new BSONObject { ["ID"] = id, ["Success"] = false });
                return;
            }
            player.AddItem(sourceKey, -sourceAmount);
            player.AddItem(resultKey, resultAmount);
            Send(new BSONObject
            {
                ["ID"] = id,
                ["Success"] = true,
                ["InventoryKey"] = resultKey,
                ["adminRemoveItem"] = SimpleBSON.Dump(new BSONObject { ["ik"] = sourceKey, ["amount"] = sourceAmount }),
                ["adminAddItem"] = SimpleBSON.Dump(new BSONObject { ["ik"] = resultKey, ["amount"] = resultAmount })
            });
        }

        // A storage's or gift box's new contents: what it holds more came from the inventory, what
        // it holds less went into it. The others in the world see the new contents.
        private void HandleAdjustStorageAndInventory(BSONObject m)
        {
            ServerWorld world = player.world;
            int x = m["x"].int32Value;
            int y = m["y"].int32Value;
            if (world == null || !world.IsInWorld(x, y))
            {
                return;
            }
            BSONObject stored = (BSONObject)m["WorldItemBase"];
            BSONObject before;
            Dictionary<int, int> moved = CountStoredItems(stored);
            if (world.worldItems.TryGetValue(x * ServerWorld.Height + y, out before))
            {
                foreach (KeyValuePair<int, int> item in CountStoredItems(before))
                {
                    int count;
                    moved.TryGetValue(item.Key, out count);
                    moved[item.Key] = count - item.Value;
                }
            }
            foreach (KeyValuePair<int, int> item in moved)
            {
                player.AddItem(item.Key, -item.Value);
            }
            world.worldItems[x * ServerWorld.Height + y] = stored;
            m["ID"] = "WorldItemUpdate";
            PassOn(m);
        }

        // Items held by a storage (its key and amount lists) or a gift box (its one item), by key.
        private static Dictionary<int, int> CountStoredItems(BSONObject item)
        {
            Dictionary<int, int> counts = new Dictionary<int, int>();
            if (item.ContainsKey("storageItemsAsInventoryKeys") && item.ContainsKey("storageItemsAmounts"))
            {
                List<int> keys = item["storageItemsAsInventoryKeys"].int32ListValue;
                List<int> amounts = item["storageItemsAmounts"].int32ListValue;
                for (int i = 0; i < keys.Count && i < amounts.Count; i++)
                {
                    int count;
                    counts.TryGetValue(keys[i], out count);
                    counts[keys[i]] = count + amounts[i];
                }
            }
            if (item.ContainsKey("itemInventoryKeyAsInt") && item.ContainsKey("itemAmount") && item["itemAmount"].int32Value > 0)
            {
                counts[item["itemInventoryKeyAsInt"].int32Value] = item["itemAmount"].int32Value;
            }
            return counts;
        }

        // The world's music (the others hear it at once), the deaths allowed before a player goes
        // back to the entrance, the player's rating of the world, and the race or battle results
        // reset.
        private void HandleWorldSetting(string id, BSONObject m)
        {
            ServerWorld world = player.world;
            if (world == null)
            {
                return;
            }
            switch (id)
            {
                case "ChangeWorldMusic":
                    world.musicIndex = m["musicIndex"].int32Value;
                    PassOn(m);
                    break;
                case "UpdateDeathCounter":
                    server.SetWorldValue(world.name, "PlayerMaxDeathsCount", m["DeathCount"].int32Value);
                    break;
                case "WorldRating":
                    server.SetWorldValue(world.name, "Rating " + player.userId, m["Rating"].int32Value);
                    break;
                case "ResetScores":
                    world.raceScores.Clear();
                    break;
                case "ResetBattleScores":
                    server.battleScores.Remove(world);
                    break;
            }
        }

        // The player data of those with rights to a lock who are not in the world.
        private void HandleLockRightsPlayerDatas(BSONObject m)
        {
            List<string> ids = m["GetLockRightsListPlayerDatasUsers"].stringListValue;
            Send(new BSONObject { ["ID"] = "GetLockRightsListPlayerDatas", ["friendIDs"] = ids, ["PlayerDatas"] = GetPlayerDatas(ids) });
        }
    }
}
