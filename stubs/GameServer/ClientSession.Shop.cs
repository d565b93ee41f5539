// Stand-in for the game server's shop: item packs bought with gems (the packs of the item pack data
// file: sure drops and a weighted draw from the first random bucket) and inventory slots bought with
// gems (the tiers of the inventory space data file).
using System;
using System.Collections.Generic;
using System.IO;
using Kernys.Bson;

namespace LocalGameServer
{
    internal partial class ClientSession
    {
        private const int SeedItemType = 2;
        private static readonly Random packRandom = new Random();

        private void HandleBuyItemPack(string packId)
        {
            ItemPackFile.Pack pack = ItemPackFile.Load(server.csvFolder).Find(p => p.id == packId);
            if (pack == null)
            {
                Send(new BSONObject { ["ID"] = "BuyItemPack", ["ErrorReason"] = "InvalidAmount" });
                return;
            }
            if (player.gems < pack.price)
            {
                Send(new BSONObject { ["ID"] = "BuyItemPack", ["ErrorReason"] = "NotEnoughMoney" });
                return;
            }

            // The draw: distinct entries of the first bucket, each weighted.
            List<int> rolls = new List<int>();
            List<int> left = new List<int>();
            for (int i = 0; i < pack.bucket1.Count; i++)
            {
                left.Add(i);
            }
            for (int n = 0; n < pack.rollsBucket1 && left.Count > 0; n++)
            {
                int total = 0;
                foreach (int i in left)
                {
                    total += Math.Max(1, pack.bucket1[i].weight);
                }
                int pick = packRandom.Next(total);
                foreach (int i in left)
                {
                    pick -= Math.Max(1, pack.bucket1[i].weight);
                    if (pick < 0)
                    {
                        rolls.Add(i);
                        left.Remove(i);
                        break;
                    }
                }
            }

            List<ItemPackFile.Drop> drops = new List<ItemPackFile.Drop>(pack.sureDrops);
            foreach (int i in rolls)
            {
                drops.Add(pack.bucket1[i]);
            }
            int slotsNeeded = 0;
            List<int> newKeys = new List<int>();
            foreach (ItemPackFile.Drop drop in drops)
            {
                int key = InventoryKey(drop);
                if (!player.inventory.ContainsKey(key) && !newKeys.Contains(key))
                {
                    newKeys.Add(key);
                    slotsNeeded++;
                }
            }
            if (slotsNeeded > player.inventorySlots - player.inventory.Count)
            {
                Send(new BSONObject { ["ID"] = "BuyItemPack", ["ErrorReason"] = "InventoryFULL", ["Count"] = slotsNeeded });
                return;
            }

            player.gems -= pack.price;
            foreach (ItemPackFile.Drop drop in drops)
            {
                player.AddItem(InventoryKey(drop), drop.amount);
            }
            Send(new BSONObject { ["ID"] = "BuyItemPack", ["Success"] = true, ["ItemPackId"] = pack.id, ["ItemPackRolls"] = rolls, ["ItemPackRolls2"] = new List<int>() });
            Send(new BSONObject { ["ID"] = "RemoveGems", ["Amount"] = pack.price });
            GameServer.Log(player.name + " bought item pack " + pack.id + " for " + pack.price + " gems");
        }

        private int InventoryKey(ItemPackFile.Drop drop)
        {
            int itemType = drop.isSeed ? SeedItemType : server.csvFiles.GetInventoryItemType(drop.blockType);
            return (itemType << 24) | drop.blockType;
        }

        // The next tier of the inventory space file ("slots,price" a line) above the player's slots;
        // a success says "PaymentSuccessfull" (the world's InventoryShopUI reads it).
        private void HandleBuyInventorySlots()
        {
            string path = Path.Combine(server.csvFolder, "ocsvcache_inventoryspace.txt");
            foreach (string line in File.Exists(path) ? File.ReadAllLines(path) : new string[0])
            {
                string[] items = line.Split(',');
                int slots, price;
                if (items.Length < 2 || !int.TryParse(items[0], out slots) || !int.TryParse(items[1], out price) || slots <= player.inventorySlots)
                {
                    continue;
                }
                if (player.gems < price)
                {
                    Send(new BSONObject { ["ID"] = "BuyInventorySlots", ["ErrorReason"] = "NotEnoughMoney" });
                    return;
                }
                player.gems -= price;
                player.inventorySlots = slots;
                Send(new BSONObject { ["ID"] = "BuyInventorySlots", ["Success"] = "PaymentSuccessfull", ["Amount"] = slots, ["RemoveGems"] = price });
                return;
            }
            Send(new BSONObject { ["ID"] = "BuyInventorySlots", ["ErrorReason"] = "InvalidAmount" });
        }
    }

    // The item pack data file: a "PACK" line starts a pack (1 id, 4 random drops from bucket 1,
    // 6 price; 8-10 a sure drop: block, is seed, amount; 11-14 a bucket 1 entry: block, is seed,
    // amount, weight); the lines below it add sure drops and bucket 1 entries.
    internal static class ItemPackFile
    {
        internal sealed class Drop
        {
            public int blockType;
            public bool isSeed;
            public int amount;
            public int weight;
        }

        internal sealed class Pack
        {
            public string id;
            public int rollsBucket1;
            public int price;
            public readonly List<Drop> sureDrops = new List<Drop>();
            public readonly List<Drop> bucket1 = new List<Drop>();
        }

        public static List<Pack> Load(string folder)
        {
            List<Pack> packs = new List<Pack>();
            string path = Path.Combine(folder, "ocsvcache_itempacks.txt");
            if (!File.Exists(path))
            {
                return packs;
            }
            Pack pack = null;
            foreach (string line in File.ReadAllLines(path))
            {
                string[] items = line.Split(',');
                if (items.Length < 15)
                {
                    continue;
                }
                if (items[0].Length > 2)
                {
                    pack = new Pack { id = items[1], rollsBucket1 = Number(items[4]), price = Number(items[6]) };
                    packs.Add(pack);
                }
                if (pack == null)
                {
                    continue;
                }
                if (items[8].Length > 0 && items[10].Length > 0)
                {
                    pack.sureDrops.Add(new Drop { blockType = Number(items[8]), isSeed = items[9] == "1", amount = Number(items[10]) });
                }
                if (items[11].Length > 0 && items[13].Length > 0)
                {
                    pack.bucket1.Add(new Drop { blockType = Number(items[11]), isSeed = items[12] == "1", amount = Number(items[13]), weight = Number(items[14]) });
                }
            }
            return packs;
        }

        private static int Number(string text)
        {
            int value;
            return int.TryParse(text, out value) ? value : 0;
        }
    }
}
