// Stand-in for the game server's player store: what the server keeps of a player, and the player data
// BSON it sends (the keys PlayerData reads).
using System;
using System.Collections.Generic;
using Kernys.Bson;

namespace LocalGameServer
{
    internal class ServerPlayer
    {
        // PlayerData.TutorialState: a new player starts at character creation.
        public const int TutorialCharacterCreation = 1;
        public const int TutorialCompleted = 3;
        private const int hotSpotListLength = 64;

        public readonly string cognitoId;
        public readonly string userId;
        public string name;
        public string realName = string.Empty;
        public int nameChangeCount;
        public int tutorialState = TutorialCharacterCreation;
        public int gender;
        public int countryCode = 999;
        public int skinColorIndex = 7;
        public int defaultFaceAnimationIndex;
        public int cameraZoomLevel;
        public int gems;
        public int inventorySlots = 20;
        public int statusIcon;
        public int beltItem;
        // PlayerData.AdminStatus: 0 none, 1 moderator, 2 admin.
        public int adminStatus;
        // The expression belt (null: the game's default one), the expressions bought and those seen.
        public List<int> expressions;
        public readonly List<int> boughtExpressions = new List<int>();
        public List<int> expressionNotifyList = new List<int>();
        public readonly DateTime accountAge = DateTime.UtcNow;
        // When the regular and the VIP daily bonus can be rolled again.
        public DateTime nextNormalDailyBonus = DateTime.MinValue;
        public DateTime nextVIPDailyBonus = DateTime.MinValue;
        public readonly Dictionary<int, short> inventory = new Dictionary<int, short>();
        // Hot spot index -> block type, as the player's wearable and weapon changes told.
        public readonly Dictionary<int, int> hotSpots = new Dictionary<int, int>();
        public readonly List<string> friendIds = new List<string>();
        public readonly List<string> friendRequestIds = new List<string>();
        public readonly List<string> recentWorlds = new List<string>();
        public readonly List<string> favoriteWorlds = new List<string>();
        // Inventory item data by inventory key (a familiar's name, level, food), as the item's document;
        // the quests by id ({phase, phaseState}), the daily quest slots' holders ({questId, nextTimeSlot, progress})
        // and the tutorial quest's.
        public readonly Dictionary<int, BSONObject> inventoryData = new Dictionary<int, BSONObject>();
        public readonly BSONObject quests = new BSONObject();
        public readonly BSONArray dailyQuests = new BSONArray
        {
            new BSONObject { ["questId"] = string.Empty, ["nextTimeSlot"] = 0L },
            new BSONObject { ["questId"] = string.Empty, ["nextTimeSlot"] = 0L },
            new BSONObject { ["questId"] = string.Empty, ["nextTimeSlot"] = 0L }
        };
        public readonly BSONObject tutorialQuest = new BSONObject { ["questId"] = string.Empty };

        public ClientSession session;
        // Playing on another device, through another server.
        public bool connectedElsewhere;
        public ServerWorld world;
        public double posX;
        public double posY;
        public int animation;
        // The face expression the player last showed (AnimationNames number).
        public int faceAnimation;
        public int direction;
        public string location = "#menu";

        public ServerPlayer(string cognitoId, string userId, string name)
        {
            this.cognitoId = cognitoId;
            this.userId = userId;
            this.name = name;
        }

        public byte[] GetPlayerDataBytes()
        {
            BSONObject bson = new BSONObject
            {
                ["tutorialState"] = tutorialState,
                ["cameraZoomLevel"] = cameraZoomLevel,
                ["gems"] = gems,
                ["slots"] = inventorySlots,
                ["inv"] = GetInventoryBytes(),
                ["belt1"] = beltItem,
                ["faceAnim"] = defaultFaceAnimationIndex,
                ["skin"] = skinColorIndex,
                ["gender"] = gender,
                ["countryCode"] = countryCode,
                ["accountAge"] = accountAge.Ticks,
                ["nameChangeCounter"] = nameChangeCount,
                ["nextNormalDailyBonusClaimKey"] = nextNormalDailyBonus.Ticks,
                ["nextVIPDailyBonusClaimKey"] = nextVIPDailyBonus.Ticks,
                ["playerAdminStatusKey"] = adminStatus,
                ["boughtExpressions"] = new List<int>(boughtExpressions),
                ["expressionsNotify"] = new List<int>(expressionNotifyList)
            };
            if (expressions != null)
            {
                bson["expressions"] = new List<int>(expressions);
            }
            BSONObject invData = new BSONObject();
            foreach (KeyValuePair<int, BSONObject> data in inventoryData)
            {
                invData[data.Key.ToString()] = data.Value;
            }
            bson["invData"] = invData;
            bson["quests"] = quests;
            bson["dailyQuests"] = dailyQuests;
            bson["tutorialQuest"] = tutorialQuest;
            return SimpleBSON.Dump(bson);
        }

        // Key (int) + amount (short) per item; a lone byte for an empty inventory.
        private byte[] GetInventoryBytes()
        {
            if (inventory.Count == 0)
            {
                return new byte[] { 1 };
            }
            byte[] bytes = new byte[inventory.Count * 6];
            int pos = 0;
            foreach (KeyValuePair<int, short> item in inventory)
            {
                Buffer.BlockCopy(BitConverter.GetBytes(item.Key), 0, bytes, pos, 4);
                Buffer.BlockCopy(BitConverter.GetBytes(item.Value), 0, bytes, pos + 4, 2);
                pos += 6;
            }
            return bytes;
        }

        public void AddItem(int inventoryKey, int amount)
        {
            short count;
            inventory.TryGetValue(inventoryKey, out count);
            int newCount = count + amount;
            if (newCount > 0)
            {
                inventory[inventoryKey] = (short)newCount;
            }
            else
            {
                inventory.Remove(inventoryKey);
            }
        }

        // A placed block names only its block type; the item is the inventory's entry of that type.
        public void RemoveOneOfBlockType(int blockType)
        {
            foreach (int key in inventory.Keys)
            {
                if ((key & 0xFFFFFF) == blockType)
                {
                    AddItem(key, -1);
                    return;
                }
            }
        }

        public List<int> GetHotSpotList()
        {
            List<int> list = new List<int>();
            for (int i = 0; i < hotSpotListLength; i++)
            {
                int blockType;
                list.Add(hotSpots.TryGetValue(i, out blockType) ? blockType : 0);
            }
            return list;
        }

        // What the others in a world get to show this player (NetworkPlayers.AddNewNetworkPlayer).
        public BSONObject GetAsNetworkPlayer(bool cameFromPortal)
        {
            return new BSONObject
            {
                ["ID"] = "AddNetworkPlayer",
                ["UserID"] = userId,
                ["x"] = posX,
                ["y"] = posY,
                ["time"] = DateTime.UtcNow.Ticks,
                ["anim"] = animation,
                ["direction"] = direction,
                ["spots"] = GetHotSpotList(),
                ["Gender"] = gender,
                ["skin"] = skinColorIndex,
                ["faceAnim"] = defaultFaceAnimationIndex,
                ["Username"] = name,
                ["CountryCode"] = countryCode,
                ["IsVIP"] = false,
                ["inPortal"] = cameFromPortal,
                ["StatusIcon"] = statusIcon,
                ["PlayerAdminStatus"] = adminStatus
            };
        }
    }
}
