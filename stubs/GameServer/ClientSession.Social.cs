// Stand-in for the game server's achievements and daily bonus: the achievement levels a player has
// completed and the rewards claimed (the client reports the achievements it triggers itself, the
// Instagram and Youtube visits; a claim is paid when its level is done and the one before it paid),
// and the daily bonus roll (a weighted draw from the regular or VIP rows of the daily bonus file, or
// the roll a check set), once a day each: an earlier roll is refused, answered with no roll.
using System;
using System.Collections.Generic;
using System.IO;
using Kernys.Bson;

namespace LocalGameServer
{
    // What the server keeps of a player's achievements, by PlayerData.Achievement number.
    internal class ServerAchievements
    {
        public const int Count = 11;
        public const int Instagram = 8;
        public const int Youtube = 9;
        // Gems paid for the first level of the achievements whose reward is gems.
        public static readonly Dictionary<int, int> gemRewards = new Dictionary<int, int> { [Instagram] = 50, [Youtube] = 50 };

        public readonly int[] progress = new int[Count];
        public readonly int[] levels = new int[Count];
        public readonly int[] claimed = new int[Count];
    }

    internal partial class ClientSession
    {
        private const int AchievementFailureInvalidClaim = 2;
        private static readonly Random bonusRandom = new Random();

        private void HandleAchievement(BSONObject m)
        {
            ServerAchievements state = server.GetAchievements(player);
            if (m.ContainsKey("AchievementClientTrigger"))
            {
                List<int> trigger = m["AchievementClientTrigger"].int32ListValue;
                int achievement = trigger[0];
                if ((achievement == ServerAchievements.Instagram || achievement == ServerAchievements.Youtube) && state.levels[achievement] < trigger[1])
                {
                    state.levels[achievement] = trigger[1];
                    Send(new BSONObject { ["ID"] = "Achievement", ["AchievementLevelComplete"] = new List<int> { achievement, trigger[1] } });
                }
            }
            else if (m.ContainsKey("AchievementRewardClaimed"))
            {
                List<int> claim = m["AchievementRewardClaimed"].int32ListValue;
                int achievement = claim[0];
                int level = claim[1];
                if (achievement < 0 || achievement >= ServerAchievements.Count || state.claimed[achievement] + 1 != level || state.levels[achievement] < level)
                {
                    Send(new BSONObject { ["ID"] = "Achievement", ["AchievementFailure"] = AchievementFailureInvalidClaim });
                    return;
                }
                state.claimed[achievement] = level;
                int gems;
                if (ServerAchievements.gemRewards.TryGetValue(achievement, out gems))
                {
                    player.gems += gems;
                }
                Send(new BSONObject { ["ID"] = "Achievement", ["AchievementRewardClaimed"] = new List<int> { achievement, level } });
            }
        }

        // The daily bonus file's rows: 1 roll id (0-8 regular, 9-17 VIP), 3 block type, 4 seed,
        // 5 amount, 6 chance; a row of block type 0 gives gems.
        private void HandleRollDailyBonus(bool regularRoll)
        {
            DateTime now = DateTime.UtcNow;
            if (now < (regularRoll ? player.nextNormalDailyBonus : player.nextVIPDailyBonus))
            {
                GameServer.Log(player.name + " rolled the daily bonus again before the next day: refused");
                Send(new BSONObject { ["ID"] = "RollDailyBonus" });
                return;
            }
            string path = Path.Combine(server.csvFolder, "ocsvcache_dailybonuses.txt");
            List<string[]> rows = new List<string[]>();
            int total = 0;
            foreach (string line in File.ReadAllLines(path))
            {
                string[] items = line.Split(',');
                if (items.Length > 6 && int.Parse(items[1]) < 9 == regularRoll)
                {
                    rows.Add(items);
                    total += int.Parse(items[6]);
                }
            }
            int pick = bonusRandom.Next(total);
            foreach (string[] row in rows)
            {
                pick -= int.Parse(row[6]);
                if (server.nextDailyBonusRoll >= 0 ? int.Parse(row[1]) != server.nextDailyBonusRoll : pick >= 0)
                {
                    continue;
                }
                server.nextDailyBonusRoll = -1;
                if (regularRoll)
                {
                    player.nextNormalDailyBonus = now.Date.AddDays(1);
                }
                else
                {
                    player.nextVIPDailyBonus = now.Date.AddDays(1);
                }
                int blockType = int.Parse(row[3]);
                int amount = int.Parse(row[5]);
                if (blockType == 0)
                {
                    player.gems += amount;
                }
                else
                {
                    player.AddItem(blockType | ((row[4] == "1" ? SeedItemType : server.csvFiles.GetInventoryItemType(blockType)) << 24), amount);
                }
                Send(new BSONObject { ["ID"] = "RollDailyBonus", ["RolledBonus"] = int.Parse(row[1]), ["Amount"] = amount });
                return;
            }
        }
    }
}
