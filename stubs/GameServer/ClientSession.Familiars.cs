// Stand-in for the game server's familiars and their machines. The FAM food machine makes a food from
// its required items in the food's craft time (or at once for gems); the Evolverator turns a familiar
// of the highest level into one of its next forms in that form's evolve time, for its price in gems;
// gems skip the waiting. A familiar eats its food a level at a time and is named once. The machines'
// state lives in their world items (FAMFoodMachineData's and FAMEvolveratorData's keys), which go
// to the others in the world as WorldItemUpdate.
using System;
using Kernys.Bson;

namespace LocalGameServer
{
    internal partial class ClientSession
    {
        // ConfigData.familiarMaxLevel; the machines' World.BlockType numbers when the blocks file has no row for them.
        private const int FamiliarMaxLevel = 10;
        private const int FAMEvolveratorNumber = 309;
        private const int FAMFoodMachineNumber = 310;

        // The machine at the message's map point, if it is of that block type.
        private BSONObject MachineAt(BSONObject m, string blockName, int fallback)
        {
            ServerWorld world = player.world;
            BSONObject item;
            if (world == null || !world.worldItems.TryGetValue(m["x"].int32Value * ServerWorld.Height + m["y"].int32Value, out item)
                || item["blockType"].int32Value != server.csvFiles.GetBlockNumber(blockName, fallback))
            {
                return null;
            }
            return item;
        }

        // Replies with the machine's new state and tells the others in the world.
        private void SendMachine(string id, BSONObject m, BSONObject item, int inventoryKey, BSONObject extra = null)
        {
            BSONObject reply = new BSONObject { ["ID"] = id, ["Success"] = true, ["x"] = m["x"].int32Value, ["y"] = m["y"].int32Value, ["WorldItemBase"] = item, ["InventoryKey"] = inventoryKey };
            if (extra != null)
            {
                foreach (var field in extra)
                {
                    reply[field.Key] = field.Value;
                }
            }
            Send(reply);
            server.SendToWorld(player.world, new BSONObject { ["ID"] = "WorldItemUpdate", ["x"] = m["x"].int32Value, ["y"] = m["y"].int32Value, ["WorldItemBase"] = item }, player);
        }

        private void Fail(string id)
        {
            Send(new BSONObject { ["ID"] = id, ["Success"] = false });
        }

        // ConfigData.CalculateTimeToGems: a gem a minute begun.
        private static int TimeToGems(long ticks)
        {
            return (int)Math.Ceiling(Math.Max(0L, ticks) / (double)TimeSpan.TicksPerMinute);
        }

        private void TakeGems(int amount)
        {
            player.gems -= amount;
            Send(new BSONObject { ["ID"] = "RemoveGems", ["Amount"] = amount });
        }

        private static long Ticks(BSONObject item, string key)
        {
            return item.ContainsKey(key) ? item[key].int64Value : long.MaxValue;
        }

        private static int Int(BSONObject item, string key)
        {
            return item.ContainsKey(key) ? item[key].int32Value : 0;
        }

        #region FAM food machine

        private void HandleCraftFAMFood(BSONObject m)
        {
            BSONObject item = MachineAt(m, "FAMFoodMachine", FAMFoodMachineNumber);
            int food = m["InventoryKey"].int32Value & 0xFFFFFF;
            CraftingData.Food data;
            if (item == null || Int(item, "itemBeingCraftedAsBlockType") != 0 || !server.Crafting.foods.TryGetValue(food, out data)
                || !data.requirements.TrueForAll(r => Count(r.key) >= r.amount))
            {
                Fail("CraftFAMFood");
                return;
            }
            foreach (var (key, amount) in data.requirements)
            {
                player.AddItem(key, -amount);
            }
            item["itemBeingCraftedAsBlockType"] = food;
            item["craftingStartTimeInTicks"] = DateTime.UtcNow.Ticks;
            SendMachine("CraftFAMFood", m, item, server.Crafting.ItemKey(food));
        }

        private long FoodTimeLeft(BSONObject item)
        {
            CraftingData.Food data;
            if (!server.Crafting.foods.TryGetValue(Int(item, "itemBeingCraftedAsBlockType"), out data))
            {
                return long.MaxValue;
            }
            return Math.Max(0L, Ticks(item, "craftingStartTimeInTicks") + TimeSpan.FromHours(data.craftHours).Ticks - DateTime.UtcNow.Ticks);
        }

        private void HandleCollectFAMFood(BSONObject m)
        {
            BSONObject item = MachineAt(m, "FAMFoodMachine", FAMFoodMachineNumber);
            if (item == null || Int(item, "itemBeingCraftedAsBlockType") == 0 || FoodTimeLeft(item) > 0)
            {
                Fail("CollectFAMFood");
                return;
            }
            int foodKey = server.Crafting.ItemKey(Int(item, "itemBeingCraftedAsBlockType"));
            player.AddItem(foodKey, 1);
            item["itemBeingCraftedAsBlockType"] = 0;
            item["craftingStartTimeInTicks"] = long.MaxValue;
            SendMachine("CollectFAMFood", m, item, foodKey);
        }

        // The food's price with its craft time bought off too (FamiliarFoodData.GetInstantBuyPriceWithTimeAdded).
        private void HandleInstantBuyFAMFood(BSONObject m)
        {
            int food = m["InventoryKey"].int32Value & 0xFFFFFF;
            CraftingData.Food data;
            if (!server.Crafting.foods.TryGetValue(food, out data))
            {
                Fail("InstantBuyFAMFood");
                return;
            }
            int price = data.instantBuyPrice + TimeToGems(TimeSpan.FromHours(data.craftHours).Ticks);
            if (player.gems < price)
            {
                Fail("InstantBuyFAMFood");
                return;
            }
            player.gems -= price;
            player.AddItem(server.Crafting.ItemKey(food), 1);
            Send(new BSONObject { ["ID"] = "InstantBuyFAMFood", ["Success"] = true, ["InventoryKey"] = server.Crafting.ItemKey(food), ["Price"] = price });
        }

        // Gems finish the food being made or the familiar being evolved.
        private void HandleSkipWaitingTime(BSONObject m)
        {
            BSONObject item = MachineAt(m, "FAMFoodMachine", FAMFoodMachineNumber);
            string startKey = "craftingStartTimeInTicks";
            long timeLeft = item != null && Int(item, "itemBeingCraftedAsBlockType") != 0 ? FoodTimeLeft(item) : long.MaxValue;
            if (item == null)
            {
                item = MachineAt(m, "FAMEvolverator", FAMEvolveratorNumber);
                startKey = "evolveStartTimeInTicks";
                timeLeft = item != null ? EvolveTimeLeft(item) : long.MaxValue;
            }
            if (timeLeft == long.MaxValue || player.gems < TimeToGems(timeLeft))
            {
                Fail("SkipWaitingTime");
                return;
            }
            TakeGems(TimeToGems(timeLeft));
            item[startKey] = item[startKey].int64Value - timeLeft;
            SendMachine("SkipWaitingTime", m, item, m["InventoryKey"].int32Value);
        }

        #endregion

        #region Evolverator

        private long EvolveTimeLeft(BSONObject item)
        {
            CraftingData.Familiar data;
            if (!server.Crafting.familiars.TryGetValue(Int(item, "familiarBeingEvolvedAsBlockType"), out data))
            {
                return long.MaxValue;
            }
            return Math.Max(0L, Ticks(item, "evolveStartTimeInTicks") + TimeSpan.FromHours(data.evolveHours).Ticks - DateTime.UtcNow.Ticks);
        }

        // The old familiar leaves the inventory for the machine, as its new form at level 1 with its
        // name and age.
        private void HandleStartFamiliarEvolve(BSONObject m)
        {
            BSONObject item = MachineAt(m, "FAMEvolverator", FAMEvolveratorNumber);
            int oldType = m["InventoryKey"].int32Value & 0xFFFFFF;
            int newType = m["NewFamiliar"].int32Value & 0xFFFFFF;
            int oldKey = oldType | (CraftingData.FamiliarItemType << 24);
            CraftingData.Familiar oldData, newData;
            BSONObject familiar;
            if (item == null || Int(item, "familiarBeingEvolvedAsBlockType") != 0 || Count(oldKey) == 0 || !player.inventoryData.TryGetValue(oldKey, out familiar)
                || familiar["level"].int32Value < FamiliarMaxLevel || !server.Crafting.familiars.TryGetValue(oldType, out oldData)
                || !oldData.evolvesInto.Contains(newType) || !server.Crafting.familiars.TryGetValue(newType, out newData) || player.gems < newData.evolvePrice)
            {
                Fail("StartFamiliarEvolve");
                return;
            }
            TakeGems(newData.evolvePrice);
            player.AddItem(oldKey, -1);
            player.inventoryData.Remove(oldKey);
            BSONObject evolved = server.Crafting.NewFamiliarData(newType, 1, 0, familiar["name"].stringValue, familiar["dateOfBirthTicks"].int64Value);
            evolved["isNameChanged"] = familiar["isNameChanged"].boolValue;
            item["familiarBeingEvolvedAsBlockType"] = newType;
            item["evolveStartTimeInTicks"] = DateTime.UtcNow.Ticks;
            item["inventoryData"] = evolved;
            SendMachine("StartFamiliarEvolve", m, item, oldKey);
        }

        private void HandleCollectFamiliarFromEvolverator(BSONObject m)
        {
            BSONObject item = MachineAt(m, "FAMEvolverator", FAMEvolveratorNumber);
            if (item == null || Int(item, "familiarBeingEvolvedAsBlockType") == 0 || EvolveTimeLeft(item) > 0)
            {
                Fail("CollectFamiliarFromEvolverator");
                return;
            }
            int key = Int(item, "familiarBeingEvolvedAsBlockType") | (CraftingData.FamiliarItemType << 24);
            BSONObject familiar = (BSONObject)item["inventoryData"];
            player.AddItem(key, 1);
            player.inventoryData[key] = familiar;
            item["familiarBeingEvolvedAsBlockType"] = 0;
            item["evolveStartTimeInTicks"] = long.MaxValue;
            item.Remove("inventoryData");
            SendMachine("CollectFamiliarFromEvolverator", m, item, key, new BSONObject { ["InventoryData"] = familiar });
        }

        #endregion

        #region The familiar itself

        private BSONObject FamiliarOf(int key)
        {
            BSONObject familiar;
            return Count(key) > 0 && player.inventoryData.TryGetValue(key, out familiar) ? familiar : null;
        }

        // One food eaten; the food a level asks for brings the next level.
        private void HandleFamiliarFeed(BSONObject m)
        {
            int key = m["InventoryKey"].int32Value;
            int food = m["Food"].int32Value;
            BSONObject familiar = FamiliarOf(key);
            CraftingData.Familiar data;
            if (familiar == null || Count(food) == 0 || familiar["level"].int32Value >= FamiliarMaxLevel
                || !server.Crafting.familiars.TryGetValue(key & 0xFFFFFF, out data) || (food & 0xFFFFFF) != data.eats)
            {
                Fail("FamiliarFeed");
                return;
            }
            player.AddItem(food, -1);
            int level = familiar["level"].int32Value;
            int eaten = familiar["foodEaten"].int32Value + 1;
            if (level - 1 < data.eatsPerLevel.Length && eaten >= data.eatsPerLevel[level - 1])
            {
                level++;
                eaten = 0;
            }
            familiar["level"] = level;
            familiar["foodEaten"] = eaten;
            Send(new BSONObject { ["ID"] = "FamiliarFeed", ["Success"] = true, ["InventoryKey"] = key, ["InventoryData"] = familiar, ["Food"] = food });
        }

        private void HandleFamiliarRename(BSONObject m)
        {
            int key = m["InventoryKey"].int32Value;
            BSONObject familiar = FamiliarOf(key);
            if (familiar == null || familiar["isNameChanged"].boolValue)
            {
                Fail("FamiliarRename");
                return;
            }
            familiar["name"] = m["Name"].stringValue;
            familiar["isNameChanged"] = true;
            Send(new BSONObject { ["ID"] = "FamiliarRename", ["Success"] = true, ["InventoryKey"] = key, ["InventoryData"] = familiar });
        }

        #endregion
    }
}
