// Stand-in for the game server's crafting and conversion: the replicator turns a blueprint and its
// shards into the blueprint's result; items convert, shardConversionRate at a time, into the shard
// of their rarity, and shards fuse into a random shard of the next rarity; an item's data is sent when asked.
using System;
using Kernys.Bson;

namespace LocalGameServer
{
    internal partial class ClientSession
    {
        // ConfigData.shardConversionRate: the items a conversion or a fuse takes.
        private const int ConversionRate = 5;

        private short Count(int inventoryKey)
        {
            short count;
            player.inventory.TryGetValue(inventoryKey, out count);
            return count;
        }

        private void HandleCraftBlueprint(BSONObject m)
        {
            int blueprintKey = m["InventoryKey"].int32Value;
            CraftingData.Blueprint blueprint;
            bool ok = server.Crafting.blueprints.TryGetValue(blueprintKey & 0xFFFFFF, out blueprint) && Count(blueprintKey) > 0
                && blueprint.shards.TrueForAll(s => Count(server.Crafting.ItemKey(s.shard)) >= s.amount);
            if (ok)
            {
                player.AddItem(blueprintKey, -1);
                foreach (var (shard, amount) in blueprint.shards)
                {
                    player.AddItem(server.Crafting.ItemKey(shard), -amount);
                }
                player.AddItem(server.Crafting.ItemKey(blueprint.result), 1);
            }
            Send(new BSONObject { ["ID"] = "CraftBlueprint", ["Success"] = ok, ["Blueprint"] = blueprintKey });
        }

        // ConvertItems and ConvertShards: the result's key, or no key when the items are not there.
        private void HandleConvert(string id, BSONObject m)
        {
            int key = m["InventoryKey"].int32Value;
            BSONObject reply = new BSONObject { ["ID"] = id };
            int result = Count(key) >= ConversionRate ? ConversionResult(key) : 0;
            if (result != 0)
            {
                player.AddItem(key, -ConversionRate);
                player.AddItem(result, 1);
                reply["InventoryKey"] = result;
            }
            Send(reply);
        }

        private int ConversionResult(int key)
        {
            if ((key >> 24) != CraftingData.ShardItemType)
            {
                int shard = server.Crafting.ConversionShard(key & 0xFFFFFF);
                return shard == 0 ? 0 : server.Crafting.ItemKey(shard);
            }
            foreach (var rarity in server.Crafting.shardsByRarity)
            {
                System.Collections.Generic.List<int> next;
                if (rarity.Value.Contains(key & 0xFFFFFF) && server.Crafting.shardsByRarity.TryGetValue(rarity.Key + 1, out next))
                {
                    return server.Crafting.ItemKey(next[random.Next(next.Count)]);
                }
            }
            return 0;
        }

        private void HandleGetInventoryData(BSONObject m)
        {
            int key = m["InventoryKey"].int32Value;
            BSONObject data;
            BSONObject reply = new BSONObject { ["ID"] = "GetInventoryData", ["InventoryKey"] = key };
            if (player.inventoryData.TryGetValue(key, out data))
            {
                reply["InventoryData"] = data;
            }
            Send(reply);
        }
    }
}
