// Stand-in for the game server's CSV store: the data files of a folder, listed with ids, names
// (file name without extension) and MD5 checksums in lower-case hex, as the client's
// FileVersionHelper computes them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Kernys.Bson;

namespace LocalGameServer
{
    internal class CsvFiles
    {
        // PlayerData.InventoryItemType numbers by name.
        private static readonly string[] inventoryItemTypeNames = { "Block", "BlockBackground", "Seed", "BlockWater", "WearableItem", "Weapon", "Throwable", "Consumable",
            "Blueprint", "Familiar", "FamiliarInProgress", "FAMFood", "Shard", "Currency" };

        private readonly List<string> paths = new List<string>();
        // The blocks file and its defaults line share the columns: 0 name, 1 block number, 2 inventory
        // item type, 8 hits required (-1: cannot be broken). An empty cell takes the default.
        private int defaultHitsRequired = 3;
        private int defaultInventoryItemType = 0;
        private readonly Dictionary<int, int> hitsRequired = new Dictionary<int, int>();
        private readonly Dictionary<int, int> inventoryItemTypes = new Dictionary<int, int>();
        private readonly Dictionary<string, int> blockNumbers = new Dictionary<string, int>();

        public CsvFiles(string folder)
        {
            if (Directory.Exists(folder))
            {
                paths.AddRange(Directory.GetFiles(folder, "ocsvcache_*"));
                paths.RemoveAll(p => p.EndsWith(".meta"));
                paths.Sort(StringComparer.Ordinal);
            }
            string blocksPath = paths.Find(p => Path.GetFileNameWithoutExtension(p) == "ocsvcache_blocks"
                                             || Path.GetFileNameWithoutExtension(p) == "ocsvcache_worldblocks");
            string defaultsPath = paths.Find(p => Path.GetFileNameWithoutExtension(p).StartsWith("ocsvcache_defaults"));
            if (defaultsPath != null)
            {
                string[] items = File.ReadAllText(defaultsPath).Split('\n')[0].Split(',');
                if (items.Length > 8)
                {
                    int.TryParse(items[8], out defaultHitsRequired);
                    defaultInventoryItemType = Math.Max(0, Array.IndexOf(inventoryItemTypeNames, items[2].Trim()));
                }
            }
            if (blocksPath != null)
            {
                ReadBlocks(File.ReadAllLines(blocksPath));
            }
        }

        private void ReadBlocks(string[] lines)
        {
            foreach (string line in lines)
            {
                string[] items = line.Split(',');
                int blockType;
                if (items.Length < 9 || !int.TryParse(items[1], out blockType))
                {
                    continue;
                }
                blockNumbers[items[0].Trim()] = blockType;
                int hits;
                if (int.TryParse(items[8], out hits))
                {
                    hitsRequired[blockType] = hits;
                }
                int itemType = Array.IndexOf(inventoryItemTypeNames, items[2].Trim());
                if (itemType >= 0)
                {
                    inventoryItemTypes[blockType] = itemType;
                }
            }
        }

        // The number the data files give the block's name, else the one given.
        public int GetBlockNumber(string blockName, int fallback)
        {
            int blockType;
            return blockNumbers.TryGetValue(blockName, out blockType) ? blockType : fallback;
        }

        // Negative for a block that cannot be broken.
        public int GetHitsRequired(int blockType)
        {
            int hits;
            return hitsRequired.TryGetValue(blockType, out hits) ? hits : defaultHitsRequired;
        }

        public int GetInventoryItemType(int blockType)
        {
            int itemType;
            return inventoryItemTypes.TryGetValue(blockType, out itemType) ? itemType : defaultInventoryItemType;
        }

        // {"<id>": {FileName, CheckSum}} for every file.
        public BSONObject GetCheckList()
        {
            BSONObject list = new BSONObject();
            for (int i = 0; i < paths.Count; i++)
            {
                byte[] content = File.ReadAllBytes(paths[i]);
                list[i.ToString()] = new BSONObject
                {
                    ["FileName"] = Path.GetFileNameWithoutExtension(paths[i]),
                    ["CheckSum"] = Md5Hex(content)
                };
            }
            return list;
        }

        // {"<id>": {FileName, File}} for the asked ids.
        public BSONObject GetFiles(byte[] ids)
        {
            BSONObject files = new BSONObject();
            foreach (byte id in ids)
            {
                if (id < paths.Count)
                {
                    files[id.ToString()] = new BSONObject
                    {
                        ["FileName"] = Path.GetFileNameWithoutExtension(paths[id]),
                        ["File"] = File.ReadAllBytes(paths[id])
                    };
                }
            }
            return files;
        }

        private static string Md5Hex(byte[] content)
        {
            using (MD5 md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(content)).Replace("-", string.Empty).ToLowerInvariant();
            }
        }
    }
}
