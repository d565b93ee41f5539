// Stand-in for the game server: what it keeps for the admin and moderator tools (the players'
// warnings and bans, the worlds locked by an admin) and the host's view of it: making a player an
// admin or a moderator, and reading what the tools did to a player.
using System;
using System.Collections.Generic;
using Kernys.Bson;

namespace LocalGameServer
{
    // A warning or a ban, as the admin tools' info lists show it.
    public sealed class AdminAction
    {
        public DateTime time;
        public string byName, reason;
        // Bans: seconds it lasts (0: from a world, for good).
        public int durationSeconds;
    }

    // A player's record: the warnings and bans received and given, the ban from the game, the
    // warning not yet shown, and an admin's own settings.
    internal class AdminRecord
    {
        public readonly List<AdminAction> warnings = new List<AdminAction>();
        public readonly List<AdminAction> bans = new List<AdminAction>();
        public readonly List<AdminAction> warningsGiven = new List<AdminAction>();
        public readonly List<AdminAction> bansGiven = new List<AdminAction>();
        public DateTime bannedUntil = DateTime.MinValue;
        public string pendingWarning;
    }

    public partial class GameServer
    {
        public const int AdminStatusModerator = 1;
        public const int AdminStatusAdmin = 2;

        internal readonly Dictionary<string, AdminRecord> adminRecords = new Dictionary<string, AdminRecord>();
        // World name -> UserIDs banned from it.
        internal readonly Dictionary<string, HashSet<string>> worldBans = new Dictionary<string, HashSet<string>>();
        internal readonly HashSet<string> adminLockedWorlds = new HashSet<string>();

        internal AdminRecord GetAdminRecord(ServerPlayer player)
        {
            AdminRecord record;
            if (!adminRecords.TryGetValue(player.userId, out record))
            {
                adminRecords[player.userId] = record = new AdminRecord();
            }
            return record;
        }

        // The player with this identity (a bot's: "bot-" + name) is an admin or a moderator from
        // their next player data on (PlayerData.AdminStatus numbers).
        public void SetAdminStatus(string cognitoId, int adminStatus)
        {
            lock (stateLock)
            {
                GetOrCreatePlayer(cognitoId).adminStatus = adminStatus;
            }
        }

        public List<AdminAction> GetWarnings(string cognitoId)
        {
            lock (stateLock)
            {
                return new List<AdminAction>(GetAdminRecord(GetOrCreatePlayer(cognitoId)).warnings);
            }
        }

        public List<AdminAction> GetBans(string cognitoId)
        {
            lock (stateLock)
            {
                return new List<AdminAction>(GetAdminRecord(GetOrCreatePlayer(cognitoId)).bans);
            }
        }

        public bool IsBannedFromWorld(string cognitoId, string worldName)
        {
            lock (stateLock)
            {
                HashSet<string> banned;
                return worldBans.TryGetValue(worldName.ToUpperInvariant(), out banned) && banned.Contains(GetOrCreatePlayer(cognitoId).userId);
            }
        }

        // An admin locked the world: only admins and moderators get in.
        public void LockWorldByAdmin(string worldName)
        {
            lock (stateLock)
            {
                adminLockedWorlds.Add(worldName.ToUpperInvariant());
            }
        }

        public bool IsAdminLocked(string worldName)
        {
            lock (stateLock)
            {
                return adminLockedWorlds.Contains(worldName.ToUpperInvariant());
            }
        }

        // A report the player with this identity sent about another (a bot's: "bot-" + name), from
        // the world named.
        public void AddReport(string reporterCognitoId, string targetCognitoId, string worldName, string reason, string message)
        {
            lock (stateLock)
            {
                reports.Add(new PlayerReport
                {
                    reporterId = GetOrCreatePlayer(reporterCognitoId).userId,
                    targetId = GetOrCreatePlayer(targetCognitoId).userId,
                    place = worldName,
                    reason = reason,
                    message = message,
                    additionalInfo = string.Empty
                });
            }
        }

        // A bot admin in the player's world summons the player to where the bot stands.
        public void BotSummons(string botName, string cognitoId)
        {
            lock (stateLock)
            {
                ServerPlayer bot = GetBot(botName);
                Summon(GetOrCreatePlayer(cognitoId), bot.posX, bot.posY);
            }
        }

        internal static bool IsAdminOrModerator(ServerPlayer player)
        {
            return player.adminStatus == AdminStatusModerator || player.adminStatus == AdminStatusAdmin;
        }

        // Why the admin tools keep the player out of the world (a WorldJoinResult number: 5 banned,
        // 6 locked by an admin, 7 a warning not yet shown, which shows once), 0 when nothing does.
        internal int GetAdminJoinRefusal(ServerPlayer player, string worldName)
        {
            if (IsAdminOrModerator(player))
            {
                return 0;
            }
            AdminRecord record = GetAdminRecord(player);
            HashSet<string> banned;
            if (record.bannedUntil > DateTime.UtcNow || (worldBans.TryGetValue(worldName, out banned) && banned.Contains(player.userId)))
            {
                return 5;
            }
            if (record.pendingWarning != null)
            {
                record.pendingWarning = null;
                return 7;
            }
            return adminLockedWorlds.Contains(worldName) ? 6 : 0;
        }

        // The player leaves their world; the others there see them go.
        internal void RemoveFromWorld(ServerPlayer player)
        {
            ServerWorld world = player.world;
            world.players.Remove(player);
            player.world = null;
            SendToWorld(world, new BSONObject { ["ID"] = "PlayerLeft", ["UserID"] = player.userId }, null);
        }

        // The player stands at this position of their world from now on: a player on a client
        // is told to warp there (its client then tells the others), a bot is seen there at once.
        internal void Summon(ServerPlayer target, double x, double y)
        {
            target.posX = x;
            target.posY = y;
            if (target.session != null)
            {
                target.session.Send(new BSONObject { ["ID"] = "WarpPlayer", ["PlayerPosX"] = x, ["PlayerPosY"] = y });
                return;
            }
            SendToWorld(target.world, new BSONObject
            {
                ["ID"] = "MyPos",
                ["UserID"] = target.userId,
                ["time"] = DateTime.UtcNow.Ticks,
                ["x"] = x,
                ["y"] = y,
                ["anim"] = target.animation,
                ["direction"] = target.direction,
                ["teleport"] = true
            }, target);
        }

        // The world the player is in (null: none) and where in it, as the server last heard.
        public (string world, double x, double y) GetPlayerPlace(string cognitoId)
        {
            lock (stateLock)
            {
                ServerPlayer player = GetOrCreatePlayer(cognitoId);
                return (player.world != null ? player.world.name : null, player.posX, player.posY);
            }
        }
    }
}
