// Stand-in for the game server's quests. A quest giver's line is done a phase at a time: the phase's
// requirements are taken (all of them, or the first one met when they are alternatives) and its prize
// given; after the last phase the quest has ended. A daily quest slot takes a quest of the daily
// quests file at random (by weight) when it is free; a discarded or claimed quest frees it again in
// 8 hours. The daily and tutorial quests' progress is kept as the client tells it; a daily quest's
// prize is claimed with CompleteQuestPhase once the quest is done as its kind says.
using System;
using System.Collections.Generic;
using System.Linq;
using Kernys.Bson;

namespace LocalGameServer
{
    internal partial class ClientSession
    {
        // PlayerData.Quest.PhaseState numbers.
        private const int PhaseOnGoing = 1;
        private const int PhaseEnded = 2;
        private static readonly TimeSpan dailyQuestSlotWait = TimeSpan.FromHours(8);

        private void SetQuest(string questId, int phase, int state)
        {
            player.quests[questId] = new BSONObject { ["phase"] = phase, ["phaseState"] = state };
        }

        private bool IsQuestItemThere(CraftingData.QuestItem item)
        {
            switch (item.type)
            {
                case "GEM":
                    return player.gems >= item.amount;
                case "NONE":
                case "XP":
                case "VIP":
                    return true;
                default:
                    return Count(item.key) >= item.amount;
            }
        }

        private void HandleQuestStarted(BSONObject m)
        {
            string questId = m["QuestID"].stringValue;
            if (server.Crafting.quests.ContainsKey(questId))
            {
                SetQuest(questId, 0, PhaseOnGoing);
            }
        }

        private void HandleCompleteQuestPhase(BSONObject m)
        {
            string questId = m["QuestID"].stringValue;
            if (ClaimDailyQuest(questId))
            {
                return;
            }
            int phaseIndex = m["QuestPhase"].int32Value;
            List<CraftingData.QuestPhase> line;
            BSONObject reply = new BSONObject { ["ID"] = "CompleteQuestPhase", ["QuestID"] = questId, ["Success"] = false };
            if (!server.Crafting.quests.TryGetValue(questId, out line) || !player.quests.ContainsKey(questId) || phaseIndex >= line.Count
                || player.quests[questId]["phase"].int32Value != phaseIndex || player.quests[questId]["phaseState"].int32Value != PhaseOnGoing)
            {
                Send(reply);
                return;
            }
            CraftingData.QuestPhase phase = line[phaseIndex];
            List<CraftingData.QuestItem> taken = phase.requirements;
            if (phase.alternative)
            {
                CraftingData.QuestItem first = phase.requirements.Find(IsQuestItemThere);
                taken = first != null ? new List<CraftingData.QuestItem> { first } : new List<CraftingData.QuestItem>();
            }
            if (taken.Count == 0 || !taken.TrueForAll(IsQuestItemThere))
            {
                Send(reply);
                return;
            }
            foreach (CraftingData.QuestItem requirement in taken)
            {
                if (requirement.type == "GEM")
                {
                    TakeGems(requirement.amount);
                }
                else if (requirement.key != 0)
                {
                    player.AddItem(requirement.key, -requirement.amount);
                }
            }
            if (phase.prize != null && phase.prize.key != 0)
            {
                player.AddItem(phase.prize.key, phase.prize.amount);
            }
            else if (phase.prize != null && phase.prize.type == "GEM")
            {
                player.gems += phase.prize.amount;
                Send(new BSONObject { ["ID"] = "GiveGems", ["Amount"] = phase.prize.amount });
            }
            bool ended = phaseIndex + 1 >= line.Count;
            SetQuest(questId, ended ? phaseIndex : phaseIndex + 1, ended ? PhaseEnded : PhaseOnGoing);
            reply["Success"] = true;
            reply["QuestPhase"] = ended ? PhaseEnded : PhaseOnGoing;
            Send(reply);
        }

        private void HandleGetDailyQuest(BSONObject m)
        {
            int index = m["DailyQuestIndex"].int32Value;
            BSONObject holder = (BSONObject)player.dailyQuests[index];
            if (holder["questId"].stringValue.Length == 0 && holder["nextTimeSlot"].int64Value <= DateTime.UtcNow.Ticks)
            {
                List<(string id, int weight)> free = server.Crafting.dailyQuests.FindAll(q => !IsDailyQuestTaken(q.id));
                int total = 0;
                free.ForEach(q => total += q.weight);
                int roll = random.Next(Math.Max(1, total));
                foreach (var (id, weight) in free)
                {
                    if (roll < weight)
                    {
                        holder = new BSONObject { ["questId"] = id, ["nextTimeSlot"] = 0L };
                        player.dailyQuests[index] = holder;
                        break;
                    }
                    roll -= weight;
                }
            }
            Send(new BSONObject { ["ID"] = "GetDailyQuest", ["DailyQuestIndex"] = index, ["DailyQuest"] = holder });
        }

        private bool IsDailyQuestTaken(string questId)
        {
            foreach (BSONValue holder in player.dailyQuests)
            {
                if (holder["questId"].stringValue == questId)
                {
                    return true;
                }
            }
            return false;
        }

        private void HandleDiscardDailyQuest(BSONObject m)
        {
            int index = m["DailyQuestIndex"].int32Value;
            BSONObject holder = new BSONObject { ["questId"] = string.Empty, ["nextTimeSlot"] = DateTime.UtcNow.Add(dailyQuestSlotWait).Ticks };
            player.dailyQuests[index] = holder;
            Send(new BSONObject { ["ID"] = "DiscardDailyQuest", ["DailyQuestIndex"] = index, ["DailyQuest"] = holder });
        }

        // The quest's fields (DailyQuest.SaveToBson's, named after the quest) go into its holder.
        private void HandleSaveDailyQuestProgress(BSONObject m)
        {
            foreach (BSONValue holder in player.dailyQuests.Append(player.tutorialQuest))
            {
                if (holder["questId"].stringValue == m["QuestID"].stringValue)
                {
                    foreach (KeyValuePair<string, BSONValue> field in (BSONObject)m["DailyQuest"])
                    {
                        holder[field.Key] = field.Value;
                    }
                }
            }
        }

        // A daily quest in a slot is done when the player holds its requirement items, when the
        // inventory has its size, or else when its last step's progress reaches its amount. Its items are
        // taken and its prize (one of them, by weight) given; the reply holds the slot's holder.
        private bool ClaimDailyQuest(string questId)
        {
            int index = player.dailyQuests.ToList().FindIndex(h => h["questId"].stringValue == questId);
            string[] quest;
            if (index < 0 || !server.Crafting.dailyQuestRows.TryGetValue(questId, out quest))
            {
                return false;
            }
            BSONObject holder = (BSONObject)player.dailyQuests[index];
            int amount = int.Parse(quest[11]);
            int requirement = quest[9] == "InventoryItem" ? server.Crafting.DailyQuestItemKey(quest[10], quest[12]) : 0;
            string progressKey = questId + "trackQuestStepProgress";
            List<int> progress = holder.ContainsKey(progressKey) ? holder[progressKey].int32ListValue : new List<int> { 0 };
            int done = requirement != 0 ? Count(requirement) : quest[0] == "InventorySizeQuest" ? player.inventorySlots : progress[progress.Count - 1];
            BSONObject reply = new BSONObject { ["ID"] = "CompleteQuestPhase", ["QuestID"] = questId, ["Success"] = done >= amount, ["DailyQuestIndex"] = index };
            if (done >= amount)
            {
                if (requirement != 0)
                {
                    player.AddItem(requirement, -amount);
                }
                string[] names = quest[15].Split(' ');
                int[] weights = Array.ConvertAll(quest[17].Split(' '), int.Parse);
                int pick = 0;
                for (int roll = random.Next(Math.Max(1, weights.Sum())); pick + 1 < weights.Length && roll >= weights[pick]; pick++)
                {
                    roll -= weights[pick];
                }
                int prize = int.Parse(quest[16].Split(' ')[pick]);
                if (quest[13] == "GEM")
                {
                    player.gems += prize;
                }
                else if (quest[13] == "InventoryItem")
                {
                    player.AddItem(server.Crafting.DailyQuestItemKey(names[pick], quest[14]), prize);
                }
                holder = new BSONObject { ["questId"] = string.Empty, ["nextTimeSlot"] = DateTime.UtcNow.Add(dailyQuestSlotWait).Ticks };
                player.dailyQuests[index] = holder;
            }
            reply["DailyQuest"] = holder;
            Send(reply);
            return true;
        }
    }
}
