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
        private readonly Dictionary<int, string> blockNames = new Dictionary<int, string>();
        // A gem's worth by World.GemType, columns 46, 47, 48, 65 and 66 of the common values file.
        private readonly int[] gemValues = { 1, 5, 10, 50, 100 };
        // Column 42: a seed's growth time; columns 20 and 21: the two seeds a crossbred seed comes from.
        private int defaultGrowthSeconds = 60;
        // Columns 9 and 10: the chance (%) a grown tree gives a seed back and how many blocks it gives ("min max").
        private string defaultTreeDropSeedPercentage = "50", defaultTreeDropBlockRange = "1 2";
        private readonly Dictionary<int, string> treeDropSeedPercentages = new Dictionary<int, string>();
        private readonly Dictionary<int, string> treeDropBlockRanges = new Dictionary<int, string>();
        private readonly Dictionary<int, int> growthSeconds = new Dictionary<int, int>();
        // Columns 12, 13 and 14: the chance (%) a broken block gives a seed, the chance it gives itself,
        // and its gems ("min max": that many; one number: the chance (%) of one); column 39: the block
        // has a seed (1).
        private string defaultBlockDropSeedPercentage = "0", defaultBlockDropBlockPercentage = "0", defaultBlockDropGems = "0";
        private readonly Dictionary<int, string> blockDropSeedPercentages = new Dictionary<int, string>();
        private readonly Dictionary<int, string> blockDropBlockPercentages = new Dictionary<int, string>();
        private readonly Dictionary<int, string> blockDropGems = new Dictionary<int, string>();
        private bool defaultIsSeed;
        private readonly Dictionary<int, bool> isSeed = new Dictionary<int, bool>();
        private readonly List<(string first, string second, int result)> crossBreedings = new List<(string, string, int)>();
        // Column 60: a new block of the type starts with its animation on.
        private readonly HashSet<int> newBlockAnimationOn = new HashSet<int>();
        // Column 5: the block's class (World.BlockClass name: LockWorld, LockSmall, ...).
        private readonly Dictionary<int, string> blockClasses = new Dictionary<int, string>();
        // Column 6: the block has a collider (1) or not (0).
        private bool defaultHasCollider = true;
        private readonly Dictionary<int, bool> hasCollider = new Dictionary<int, bool>();
        // Column 76: a broken block of the type goes back into the breaker's inventory (1).
        private bool defaultGivesBlockBack;
        private readonly Dictionary<int, bool> givesBlockBack = new Dictionary<int, bool>();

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
                    defaultHasCollider = items[6].Trim() != "0";
                }
                if (items.Length > 42)
                {
                    int.TryParse(items[42], out defaultGrowthSeconds);
                    defaultTreeDropSeedPercentage = items[9];
                    defaultTreeDropBlockRange = items[10];
                    defaultBlockDropSeedPercentage = items[12];
                    defaultBlockDropBlockPercentage = items[13];
                    defaultBlockDropGems = items[14];
                    defaultIsSeed = items[39].Trim() == "1";
                }
                if (items.Length > 76)
                {
                    defaultGivesBlockBack = items[76].Trim() == "1";
                }
            }
            if (blocksPath != null)
            {
                ReadBlocks(File.ReadAllLines(blocksPath));
            }
            string commonValuesPath = paths.Find(p => Path.GetFileNameWithoutExtension(p) == "ocsvcache_commonvalues");
            if (commonValuesPath != null)
            {
                string[] items = File.ReadAllText(commonValuesPath).Split('\n')[0].Split(',');
                int[] columns = { 46, 47, 48, 65, 66 };
                for (int i = 0; i < columns.Length; i++)
                {
                    if (items.Length > columns[i])
                    {
                        int.TryParse(items[columns[i]], out gemValues[i]);
                    }
                }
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
                blockNames[blockType] = items[0].Trim();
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
                ReadCell(items, 9, blockType, treeDropSeedPercentages);
                ReadCell(items, 10, blockType, treeDropBlockRanges);
                ReadCell(items, 12, blockType, blockDropSeedPercentages);
                ReadCell(items, 13, blockType, blockDropBlockPercentages);
                ReadCell(items, 14, blockType, blockDropGems);
                if (items.Length > 39 && items[39].Trim().Length > 0)
                {
                    isSeed[blockType] = items[39].Trim() == "1";
                }
                int growth;
                if (items.Length > 42 && int.TryParse(items[42], out growth))
                {
                    growthSeconds[blockType] = growth;
                }
                if (items.Length > 21 && items[20].Trim().Length > 0 && items[21].Trim().Length > 0)
                {
                    crossBreedings.Add((items[20].Trim(), items[21].Trim(), blockType));
                }
                if (items.Length > 60 && items[60].Trim() == "1")
                {
                    newBlockAnimationOn.Add(blockType);
                }
                if (items[5].Trim().Length > 0)
                {
                    blockClasses[blockType] = items[5].Trim();
                }
                if (items[6].Trim().Length > 0)
                {
                    hasCollider[blockType] = items[6].Trim() != "0";
                }
                if (items.Length > 76 && items[76].Trim().Length > 0)
                {
                    givesBlockBack[blockType] = items[76].Trim() == "1";
                }
            }
        }

        private static void ReadCell(string[] items, int column, int blockType, Dictionary<int, string> cells)
        {
            if (items.Length > column && items[column].Trim().Length > 0)
            {
                cells[blockType] = items[column];
            }
        }

        // The number the data files give the block's name, else the one given.
        public int GetBlockNumber(string blockName, int fallback)
        {
            int blockType;
            return blockNumbers.TryGetValue(blockName, out blockType) ? blockType : fallback;
        }

        // The block's name in the data files (World.BlockType name), else null.
        public string GetBlockName(int blockType)
        {
            string blockName;
            return blockNames.TryGetValue(blockType, out blockName) ? blockName : null;
        }

        // Negative for a block that cannot be broken.
        public int GetHitsRequired(int blockType)
        {
            int hits;
            return hitsRequired.TryGetValue(blockType, out hits) ? hits : defaultHitsRequired;
        }

        public int GetGrowthSeconds(int blockType)
        {
            int seconds;
            return growthSeconds.TryGetValue(blockType, out seconds) ? seconds : defaultGrowthSeconds;
        }

        public int GetTreeDropSeedPercentage(int blockType)
        {
            string value;
            int percentage;
            return int.TryParse(treeDropSeedPercentages.TryGetValue(blockType, out value) ? value : defaultTreeDropSeedPercentage, out percentage) ? percentage : 0;
        }

        public (int min, int max) GetTreeDropBlockRange(int blockType)
        {
            int[] range = Numbers(treeDropBlockRanges, blockType, defaultTreeDropBlockRange);
            int min = range[0];
            return (min, Math.Max(min, range[range.Length - 1]));
        }

        // A broken block's drops: the chance (%) of its seed (none for a block without a seed), the
        // chance of itself, and its gems ("min max" or a chance, see above).
        public int GetBlockDropSeedPercentage(int blockType)
        {
            bool seed;
            return (isSeed.TryGetValue(blockType, out seed) ? seed : defaultIsSeed) ? Numbers(blockDropSeedPercentages, blockType, defaultBlockDropSeedPercentage)[0] : 0;
        }

        public int GetBlockDropBlockPercentage(int blockType)
        {
            return Numbers(blockDropBlockPercentages, blockType, defaultBlockDropBlockPercentage)[0];
        }

        public int[] GetBlockDropGemRangeOrPercentage(int blockType)
        {
            return Numbers(blockDropGems, blockType, defaultBlockDropGems);
        }

        // A cell's numbers, space separated, or the default's.
        private static int[] Numbers(Dictionary<int, string> cells, int blockType, string fallback)
        {
            string value;
            string[] parts = (cells.TryGetValue(blockType, out value) ? value : fallback).Trim().Split(' ');
            int[] numbers = new int[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                int.TryParse(parts[i], out numbers[i]);
            }
            return numbers;
        }

        // The seed two seeds planted on one spot give (in either order), or 0.
        public int GetCrossBreedingResult(int seed1, int seed2)
        {
            foreach (var (first, second, result) in crossBreedings)
            {
                int a = BlockNumber(first), b = BlockNumber(second);
                if ((a == seed1 && b == seed2) || (a == seed2 && b == seed1))
                {
                    return result;
                }
            }
            return 0;
        }

        // A block named by its number or its name.
        private int BlockNumber(string nameOrNumber)
        {
            int number;
            return int.TryParse(nameOrNumber, out number) ? number : GetBlockNumber(nameOrNumber, -1);
        }

        public int GetGemValue(int gemType)
        {
            return gemType >= 0 && gemType < gemValues.Length ? gemValues[gemType] : 0;
        }

        public bool HasCollider(int blockType)
        {
            bool collider;
            return blockType != 0 && (hasCollider.TryGetValue(blockType, out collider) ? collider : defaultHasCollider);
        }

        public bool ShouldGiveBlockBackIntoInventory(int blockType)
        {
            bool back;
            return givesBlockBack.TryGetValue(blockType, out back) ? back : defaultGivesBlockBack;
        }

        public string GetBlockClass(int blockType)
        {
            string blockClass;
            return blockClasses.TryGetValue(blockType, out blockClass) ? blockClass : string.Empty;
        }

        public bool IsNewBlockAnimationOn(int blockType)
        {
            return newBlockAnimationOn.Contains(blockType);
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
