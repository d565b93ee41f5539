// Stand-in for the game server: what the start's checks of the main menu set up — a player's gems,
// the worlds a player has visited, worlds with visitors in, other players online and their friend
// requests, and a player's achievements.
using System.Collections.Generic;
using Kernys.Bson;

namespace LocalGameServer
{
    public partial class GameServer
    {
        public void SetGems(string cognitoId, int gems)
        {
            lock (stateLock)
            {
                GetOrCreatePlayer(cognitoId).gems = gems;
            }
        }

        // The world goes first in the player's recently visited list.
        public void AddVisitedWorld(string cognitoId, string worldName)
        {
            lock (stateLock)
            {
                ServerPlayer player = GetOrCreatePlayer(cognitoId);
                GetOrCreateWorld(worldName);
                player.recentWorlds.Remove(worldName);
                player.recentWorlds.Insert(0, worldName);
            }
        }

        // A player of another client standing in the world (it shows among the active worlds).
        public void AddVisitor(string worldName, string visitorName)
        {
            lock (stateLock)
            {
                ServerPlayer visitor = GetOrCreatePlayer("visitor-" + visitorName);
                visitor.name = visitorName;
                ServerWorld world = GetOrCreateWorld(worldName);
                world.players.Add(visitor);
                visitor.world = world;
                visitor.location = worldName;
            }
        }

        // Another player, playing on another device in the world (or "#menu"); returns its UserID.
        public string AddOnlinePlayer(string cognitoId, string name, string location)
        {
            lock (stateLock)
            {
                ServerPlayer other = GetOrCreatePlayer(cognitoId);
                other.name = name;
                other.tutorialState = ServerPlayer.TutorialCompleted;
                other.connectedElsewhere = true;
                other.location = location;
                return other.userId;
            }
        }

        // The player (by identity) asks the one with the UserID to be friends, as its AddFriend would.
        public void SendFriendRequest(string fromCognitoId, string toUserId)
        {
            lock (stateLock)
            {
                ServerPlayer from = GetOrCreatePlayer(fromCognitoId);
                ServerPlayer to = FindPlayerById(toUserId);
                if (!to.friendRequestIds.Contains(from.userId))
                {
                    to.friendRequestIds.Add(from.userId);
                }
                to.session?.Send(new BSONObject { ["ID"] = "FriendRequested", ["UserID"] = from.userId, ["Username"] = from.name });
            }
        }

        // The player (by identity) accepts the friend request of the one with the UserID.
        public void AcceptFriendRequest(string cognitoId, string requesterUserId)
        {
            lock (stateLock)
            {
                ServerPlayer player = GetOrCreatePlayer(cognitoId);
                ServerPlayer requester = FindPlayerById(requesterUserId);
                if (!player.friendRequestIds.Remove(requesterUserId))
                {
                    return;
                }
                player.friendIds.Add(requesterUserId);
                requester.friendIds.Add(player.userId);
                requester.session?.Send(new BSONObject { ["ID"] = "FriendConfirmed", ["UserID"] = player.userId, ["Username"] = player.name });
            }
        }

        public List<string> GetFriendIds(string cognitoId)
        {
            lock (stateLock)
            {
                return new List<string>(GetOrCreatePlayer(cognitoId).friendIds);
            }
        }

        public List<string> GetFriendRequestIds(string cognitoId)
        {
            lock (stateLock)
            {
                return new List<string>(GetOrCreatePlayer(cognitoId).friendRequestIds);
            }
        }

        public string GetUserId(string cognitoId)
        {
            lock (stateLock)
            {
                return GetOrCreatePlayer(cognitoId).userId;
            }
        }

        // The world random events running now (WorldRandomEventType numbers).
        internal readonly List<int> activeWorldRandomEvents = new List<int>();

        public void SetActiveWorldRandomEvents(params int[] eventTypes)
        {
            lock (stateLock)
            {
                activeWorldRandomEvents.Clear();
                activeWorldRandomEvents.AddRange(eventTypes);
            }
        }

        // The daily bonus world (the main menu's bonus planet) and its bonus box, on the ground this
        // far right of the entrance.
        public const string BonusWorldName = "DAILYBONUS";
        public const int BonusBoxOffsetX = 2;

        // The roll (DailyBonusRollId number) the next daily bonus roll gives, instead of a draw.
        internal int nextDailyBonusRoll = -1;

        public void SetNextDailyBonusRoll(int rollId)
        {
            lock (stateLock)
            {
                nextDailyBonusRoll = rollId;
            }
        }

        #region Achievements

        private readonly Dictionary<ServerPlayer, ServerAchievements> achievements = new Dictionary<ServerPlayer, ServerAchievements>();

        internal ServerAchievements GetAchievements(ServerPlayer player)
        {
            ServerAchievements state;
            if (!achievements.TryGetValue(player, out state))
            {
                achievements[player] = state = new ServerAchievements();
            }
            return state;
        }

        // The player's progress in the achievement (PlayerData.Achievement number) reaches the amount.
        public void ReportAchievementProgress(string cognitoId, int achievement, int amount)
        {
            lock (stateLock)
            {
                ServerPlayer player = GetOrCreatePlayer(cognitoId);
                GetAchievements(player).progress[achievement] = amount;
                player.session?.Send(new BSONObject { ["ID"] = "Achievement", ["AchievementProgressUpdate"] = new List<int> { achievement, amount } });
            }
        }

        // The player has done the achievement's level.
        public void CompleteAchievementLevel(string cognitoId, int achievement, int level)
        {
            lock (stateLock)
            {
                ServerPlayer player = GetOrCreatePlayer(cognitoId);
                GetAchievements(player).levels[achievement] = level;
                player.session?.Send(new BSONObject { ["ID"] = "Achievement", ["AchievementLevelComplete"] = new List<int> { achievement, level } });
            }
        }

        public int GetAchievementLevel(string cognitoId, int achievement)
        {
            lock (stateLock)
            {
                return GetAchievements(GetOrCreatePlayer(cognitoId)).levels[achievement];
            }
        }

        public int GetAchievementRewardClaimed(string cognitoId, int achievement)
        {
            lock (stateLock)
            {
                return GetAchievements(GetOrCreatePlayer(cognitoId)).claimed[achievement];
            }
        }

        #endregion
    }
}
