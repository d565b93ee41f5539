// Stand-in for the game server's quests. A quest giver's line is done a phase at a time: the phase's
// requirements are taken (all of them, or the first one met when they are alternatives) and its prize
// given; after the last phase the quest has ended. A daily quest slot takes a quest of the daily
// quests file at random (by weight) when it is free; a discarded quest frees it again in 8 hours.
using System;
using System.Collections.Generic;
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
    }
}
