// Stand-in for the game server's crafting, familiar and quest data (the data files it serves: the
// blueprints, familiars, familiar foods, quest givers, daily quests and the shards of the blocks
// file), and the host's view of the items, machines and quests they touch (the start and tests use it).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Kernys.Bson;

namespace LocalGameServer
{
    public partial class GameServer
    {
        private CraftingData craftingData;

        internal CraftingData Crafting
        {
            get { return craftingData ?? (craftingData = new CraftingData(csvFolder, csvFiles)); }
        }

        // A familiar (its inventory key and data, as InventoryItemBase's document) the player owns.
        public void GiveFamiliar(string cognitoId, int familiarType, int level, int foodEaten, string name = "")
        {
            lock (stateLock)
            {
                ServerPlayer player = GetOrCreatePlayer(cognitoId);
                int key = familiarType | (CraftingData.FamiliarItemType << 24);
                player.AddItem(key, 1);
                player.inventoryData[key] = Crafting.NewFamiliarData(familiarType, level, foodEaten, name, DateTime.UtcNow.Ticks);
            }
        }

        // The player's data of an item (null if none).
        public BSONObject GetInventoryData(string cognitoId, int blockType, int inventoryItemType)
        {
            lock (stateLock)
            {
                ServerPlayer player;
                BSONObject data = null;
                if (playersByCognitoId.TryGetValue(cognitoId, out player))
                {
                    player.inventoryData.TryGetValue(blockType | (inventoryItemType << 24), out data);
                }
                return data;
            }
        }

        // A world item (FAM food machine, Evolverator, quest NPC) with its fields, as placed.
        public void PutItemBlock(string worldName, int x, int y, int blockType, BSONObject fields = null)
        {
            lock (stateLock)
            {
                PutBlock(worldName, x, y, blockType);
                BSONObject item = GetOrCreateWorld(worldName.ToUpperInvariant()).worldItems[x * ServerWorld.Height + y];
                if (fields != null)
                {
                    foreach (KeyValuePair<string, BSONValue> field in fields)
                    {
                        item[field.Key] = field.Value;
                    }
                }
            }
        }

        // Where the player is in a quest line: its phase and PlayerData.Quest.PhaseState (-1 and 0
        // before it is started).
        public (int phase, int state) GetQuest(string cognitoId, string questId)
        {
            lock (stateLock)
            {
                ServerPlayer player;
                if (playersByCognitoId.TryGetValue(cognitoId, out player) && player.quests.ContainsKey(questId))
                {
                    BSONObject quest = (BSONObject)player.quests[questId];
                    return (quest["phase"].int32Value, quest["phaseState"].int32Value);
                }
                return (-1, 0);
            }
        }

        // A daily quest slot (one more after the last: a new slot): the quest in it (empty when free)
        // and its progress, as the player data holds it.
        public void PutDailyQuest(string cognitoId, int slot, string questId, BSONObject progress = null)
        {
            lock (stateLock)
            {
                BSONObject holder = new BSONObject { ["questId"] = questId, ["nextTimeSlot"] = 0L };
                if (progress != null)
                {
                    foreach (KeyValuePair<string, BSONValue> field in progress)
                    {
                        holder[field.Key] = field.Value;
                    }
                }
                ServerPlayer player = GetOrCreatePlayer(cognitoId);
                if (slot == player.dailyQuests.Count)
                {
                    player.dailyQuests.Add(holder);
                }
                player.dailyQuests[slot] = holder;
            }
        }

        public string GetDailyQuest(string cognitoId, int slot)
        {
            lock (stateLock)
            {
                ServerPlayer player;
                return playersByCognitoId.TryGetValue(cognitoId, out player) ? player.dailyQuests[slot]["questId"].stringValue : string.Empty;
            }
        }
    }

    // The data files the crafting, familiar and quest handlers read. Blocks are named as the client's
    // World.BlockType names them; an inventory key is the block type with the item type in the top byte.
    internal class CraftingData
    {
        // PlayerData.InventoryItemType numbers.
        public const int FamiliarItemType = 9;
        public const int ShardItemType = 12;

        public class Blueprint
        {
            public int result;
            public readonly List<(int shard, int amount)> shards = new List<(int, int)>();
        }

        public class Familiar
        {
            public readonly List<int> evolvesInto = new List<int>();
            public int evolveHours;
            public int evolvePrice;
            public int eats;
            public int[] eatsPerLevel;
        }

        public class Food
        {
            public int craftHours;
            public int instantBuyPrice;
            public readonly List<(int key, int amount)> requirements = new List<(int, int)>();
        }

        // A quest item: its inventory key (0 for gems, XP, VIP or nothing), its QuestItemType name and amount.
        public class QuestItem
        {
            public int key;
            public string type;
            public int amount;
        }

        public class QuestPhase
        {
            public readonly List<QuestItem> requirements = new List<QuestItem>();
            public bool alternative;
            public QuestItem prize;
        }

        public readonly Dictionary<int, Blueprint> blueprints = new Dictionary<int, Blueprint>();
        public readonly Dictionary<int, Familiar> familiars = new Dictionary<int, Familiar>();
        public readonly Dictionary<int, Food> foods = new Dictionary<int, Food>();
        public readonly Dictionary<string, List<QuestPhase>> quests = new Dictionary<string, List<QuestPhase>>();
        // Daily quests that are not tutorial quests, with their weights; the tutorial quests in order; every
        // daily quest's row of the file by its id.
        public readonly List<(string id, int weight)> dailyQuests = new List<(string, int)>();
        public readonly List<string> tutorialQuests = new List<string>();
        public readonly Dictionary<string, string[]> dailyQuestRows = new Dictionary<string, string[]>();
        // Shard block types by ShardRarity (by complexity: up to 20 common, 40 uncommon, 60 rare, 80 ultra rare).
        public readonly Dictionary<int, List<int>> shardsByRarity = new Dictionary<int, List<int>>();
        // Every block's ShardRarity by its complexity; a block the blocks file gives none takes the defaults line's.
        private readonly Dictionary<int, int> rarities = new Dictionary<int, int>();
        private int defaultRarity;
        private readonly Dictionary<int, string> blockNames = new Dictionary<int, string>();
        private readonly CsvFiles csvFiles;

        // QuestItemType names and the inventory item types they stand for.
        private static readonly Dictionary<string, int> questItemTypes = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
        {
            ["BLOCK"] = 0, ["BLOCKBACKGROUND"] = 1, ["SEED"] = 2, ["BLOCKWATER"] = 3, ["WEARABLEITEM"] = 4, ["WEAPON"] = 5,
            ["THROWABLE"] = 6, ["CONSUMABLE"] = 7, ["FAMILIAR"] = 9, ["FAMFOOD"] = 11
        };
        private static readonly string[] inventoryItemTypeNames = { "Block", "BlockBackground", "Seed", "BlockWater", "WearableItem", "Weapon", "Throwable", "Consumable",
            "Blueprint", "Familiar", "FamiliarInProgress", "FAMFood", "Shard", "Currency" };

        public CraftingData(string folder, CsvFiles csvFiles)
        {
            this.csvFiles = csvFiles;
            int complexity;
            foreach (string[] items in Read(folder, "defaultsforblocks"))
            {
                if (items.Length > 72 && int.TryParse(items[72], out complexity))
                {
                    defaultRarity = Rarity(complexity);
                }
            }
            foreach (string[] items in Read(folder, "blocks"))
            {
                int number;
                if (items.Length > 72 && int.TryParse(items[1], out number))
                {
                    blockNames[number] = items[0];
                    if (int.TryParse(items[72], out complexity))
                    {
                        rarities[number] = Rarity(complexity);
                    }
                    if (items[2] == "Shard")
                    {
                        int rarity = RarityOf(number);
                        if (!shardsByRarity.ContainsKey(rarity))
                        {
                            shardsByRarity[rarity] = new List<int>();
                        }
                        shardsByRarity[rarity].Add(number);
                    }
                }
            }
            foreach (string[] items in Read(folder, "blueprints"))
            {
                Blueprint blueprint = new Blueprint { result = Block(items[1]) };
                for (int i = 2; i + 1 < items.Length; i += 2)
                {
                    blueprint.shards.Add((Block(items[i]), int.Parse(items[i + 1])));
                }
                blueprints[Block(items[0])] = blueprint;
            }
            foreach (string[] items in Read(folder, "familiars"))
            {
                Familiar familiar = new Familiar
                {
                    evolveHours = int.Parse(items[2]),
                    evolvePrice = int.Parse(items[3]),
                    eats = Block(items[4]),
                    eatsPerLevel = Array.ConvertAll(items[5].Split(' '), int.Parse)
                };
                foreach (string form in items[1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    familiar.evolvesInto.Add(Block(form));
                }
                familiars[Block(items[0])] = familiar;
            }
            foreach (string[] items in Read(folder, "familiarfoods"))
            {
                Food food = new Food { craftHours = int.Parse(items[1]), instantBuyPrice = int.Parse(items[2]) };
                for (int i = 4; i + 2 < items.Length; i += 3)
                {
                    food.requirements.Add((Block(items[i]) | (Array.IndexOf(inventoryItemTypeNames, items[i + 1]) << 24), int.Parse(items[i + 2])));
                }
                foods[Block(items[0])] = food;
            }
            foreach (string[] items in Read(folder, "questgivers"))
            {
                if (!quests.ContainsKey(items[0]))
                {
                    quests[items[0]] = new List<QuestPhase>();
                }
                QuestPhase phase = new QuestPhase { alternative = items[11] == "1", prize = QuestItemOf(items[12]) };
                for (int i = 8; i <= 10; i++)
                {
                    QuestItem requirement = QuestItemOf(items[i]);
                    if (requirement != null)
                    {
                        phase.requirements.Add(requirement);
                    }
                }
                quests[items[0]].Add(phase);
            }
            foreach (string[] items in Read(folder, "dailyquests"))
            {
                dailyQuestRows[items[1]] = items;
                if (items[19] != "1")
                {
                    dailyQuests.Add((items[1], int.Parse(items[18])));
                }
                else
                {
                    tutorialQuests.Add(items[1]);
                }
            }
        }

        private static int Rarity(int complexity)
        {
            return complexity <= 20 ? 0 : complexity <= 40 ? 1 : complexity <= 60 ? 2 : complexity <= 80 ? 3 : 4;
        }

        private int RarityOf(int blockType)
        {
            int rarity;
            return rarities.TryGetValue(blockType, out rarity) ? rarity : defaultRarity;
        }

        // The shard a block converts into: the lowest-numbered of its rarity (0 when there is none).
        public int ConversionShard(int blockType)
        {
            List<int> shards;
            return shardsByRarity.TryGetValue(RarityOf(blockType), out shards) ? shards.Min() : 0;
        }

        private static IEnumerable<string[]> Read(string folder, string type)
        {
            string[] paths = Directory.Exists(folder) ? Directory.GetFiles(folder, "ocsvcache_" + type + ".*") : new string[0];
            if (paths.Length == 0)
            {
                yield break;
            }
            foreach (string line in File.ReadAllLines(paths[0]))
            {
                if (line.Length > 2)
                {
                    yield return line.Split(',');
                }
            }
        }

        private int Block(string name)
        {
            return name.Length == 0 || name.Equals("NONE", StringComparison.OrdinalIgnoreCase) ? 0 : csvFiles.GetBlockNumber(name, 0);
        }

        private QuestItem QuestItemOf(string value)
        {
            string[] parts = value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 3)
            {
                return null;
            }
            int itemType;
            int block = Block(parts[0]);
            return new QuestItem
            {
                key = block != 0 && questItemTypes.TryGetValue(parts[1], out itemType) ? block | (itemType << 24) : 0,
                type = parts[1].ToUpperInvariant(),
                amount = int.Parse(parts[2])
            };
        }

        public int ItemKey(int blockType)
        {
            return blockType | (csvFiles.GetInventoryItemType(blockType) << 24);
        }

        // A daily quest's requirement or prize item (0 for none): its block as a seed ("1") or as its own item.
        public int DailyQuestItemKey(string name, string isSeed)
        {
            int block = Block(name);
            return block == 0 ? 0 : isSeed == "1" ? block | (2 << 24) : ItemKey(block);
        }

        // A familiar's document as the client's Familiar<Name>InventoryData reads it.
        public BSONObject NewFamiliarData(int familiarType, int level, int foodEaten, string name, long dateOfBirthTicks)
        {
            string blockName;
            blockNames.TryGetValue(familiarType, out blockName);
            return new BSONObject
            {
                ["inventoryClass"] = blockName + "InventoryData",
                ["inventoryBlockType"] = familiarType,
                ["name"] = name,
                ["isNameChanged"] = name.Length > 0,
                ["dateOfBirthTicks"] = dateOfBirthTicks,
                ["level"] = level,
                ["foodEaten"] = foodEaten
            };
        }
    }
}
