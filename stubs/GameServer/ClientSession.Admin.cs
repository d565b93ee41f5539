// Stand-in for the game server's handling of the admin and moderator tools: an admin or moderator
// kicks, bans (from the world or, for a while, from the game), warns, kills or summons another
// player of their world (never another admin or moderator) and locks the world to the others; a
// player's info card (QueryPlayerInfo) carries their record. The players' reports are listed to an
// admin, who marks them resolved and asks where a reported player is. A player kept out by a ban, a
// lock or a warning not yet shown gets the reason when trying to join a world (GetAdminJoinRefusal).
using System;
using System.Collections.Generic;
using System.Globalization;
using Kernys.Bson;

namespace LocalGameServer
{
    internal partial class ClientSession
    {
        // The admin tools' info lists read a time in this format (UTC).
        private const string AdminActionTimeFormat = "yyyy/MM/dd-HH:mm:ss.ffffff";
        private const string ReportTimeFormat = "yyyy/MM/dd HH:mm";

        private void HandleAdminTool(string id, BSONObject m)
        {
            if (!GameServer.IsAdminOrModerator(player))
            {
                return;
            }
            switch (id)
            {
                case "QueryReportsByAdmin":
                    SendReports(m["ReportTime"].int32Value, m["ReportReason"].stringValue);
                    return;
                case "MarkReportAsResolvedByAdmin":
                    server.reports[int.Parse(m["ReportKey"].stringValue)].resolvedBy = player.name + "*" + DateTime.UtcNow.ToString(ReportTimeFormat, CultureInfo.InvariantCulture);
                    return;
                case "QueryPlayerLocationByAdmin":
                    ServerPlayer other = server.FindPlayerById(m["UserID"].stringValue) ?? server.FindPlayerByName(m["UserID"].stringValue);
                    string location = other == null ? "#none" : other.world != null ? other.world.name : other.session != null ? other.location : "#none";
                    Send(new BSONObject { ["ID"] = id, ["LocationStatus"] = location });
                    return;
            }
            ServerWorld world = player.world;
            if (world == null)
            {
                return;
            }
            switch (id)
            {
                case "LockWorld":
                    server.adminLockedWorlds.Add(world.name);
                    return;
                case "UnlockWorld":
                    server.adminLockedWorlds.Remove(world.name);
                    return;
                case "SetEditWorldByAdmin ":
                    PassOn(new BSONObject { ["ID"] = "AdminSetEditMode", ["AdminSetEditModeValue"] = m["SetEditWorldByAdminValue"].boolValue });
                    return;
                case "SetGoThroughDoorsByAdmin":
                    PassOn(new BSONObject { ["ID"] = "AdminSetGoThroughDoorsMode", ["AdminSetGoThroughDoorsModeValue"] = m["SetGoThroughDoorsByAdminValue"].boolValue });
                    return;
            }

            ServerPlayer target = world.players.Find(p => p.userId == m["UserID"].stringValue);
            if (target == null || GameServer.IsAdminOrModerator(target))
            {
                return;
            }
            AdminRecord targetRecord = server.GetAdminRecord(target);
            AdminRecord record = server.GetAdminRecord(player);
            AdminAction action = new AdminAction { time = DateTime.UtcNow, byName = player.name };
            switch (id)
            {
                case "KickPlayer":
                    server.RemoveFromWorld(target);
                    break;
                case "BanPlayer":
                    HashSet<string> banned;
                    if (!server.worldBans.TryGetValue(world.name, out banned))
                    {
                        server.worldBans[world.name] = banned = new HashSet<string>();
                    }
                    banned.Add(target.userId);
                    action.reason = "Banned from " + world.name;
                    targetRecord.bans.Add(action);
                    record.bansGiven.Add(action);
                    server.RemoveFromWorld(target);
                    break;
                case "BanPlayerFromGame":
                    action.reason = m["BanFromGameReasonValue"].stringValue;
                    action.durationSeconds = m["BanFromGameDurationValue"].int32Value;
                    targetRecord.bans.Add(action);
                    record.bansGiven.Add(action);
                    targetRecord.bannedUntil = action.time.AddSeconds(action.durationSeconds);
                    server.RemoveFromWorld(target);
                    break;
                case "WarnPlayer":
                    action.reason = m["ReasonForWarning"].stringValue;
                    targetRecord.warnings.Add(action);
                    record.warningsGiven.Add(action);
                    targetRecord.pendingWarning = action.reason;
                    break;
                case "AdminKillPlayer":
                    server.SendToWorld(world, new BSONObject { ["ID"] = "AdminKillPlayer", ["UserID"] = target.userId }, null);
                    if (target.session != null)
                    {
                        target.session.PlayerDied();
                        target.session.AllowRespawn();
                    }
                    break;
                case "WarpPlayer":
                    server.Summon(target, m["PlayerPosX"].doubleValue, m["PlayerPosY"].doubleValue);
                    break;
            }
            GameServer.Log(player.name + ": " + id + " " + target.name);
        }

        // The reports of the last minutes for the reasons asked (all when none is), each
        // "location;reason;message;additional info;reporter;key;time;resolved by;reported" and a
        // '~' after it.
        private void SendReports(int minutes, string reasons)
        {
            List<string> wanted = new List<string>(reasons.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
            System.Text.StringBuilder list = new System.Text.StringBuilder();
            for (int i = 0; i < server.reports.Count; i++)
            {
                PlayerReport report = server.reports[i];
                if (report.time < DateTime.UtcNow.AddMinutes(-minutes) || (wanted.Count > 0 && !wanted.Contains(report.reason)))
                {
                    continue;
                }
                ServerPlayer reporter = server.FindPlayerById(report.reporterId);
                ServerPlayer reported = server.FindPlayerById(report.targetId);
                list.Append(string.Join(";", report.place, report.reason, report.message, report.additionalInfo, reporter != null ? reporter.name : report.reporterId,
                    i.ToString(), report.time.ToString(ReportTimeFormat, CultureInfo.InvariantCulture), report.resolvedBy, reported != null ? reported.name : report.targetId));
                list.Append('~');
            }
            Send(new BSONObject { ["ID"] = "QueryReportsByAdmin", ["Reports"] = list.ToString() });
        }

        // A player's info card (QueryPlayerInfo) with their record: the bans, warnings, bans and
        // warnings given counted, then each listed, a time and a description each.
        private BSONObject WithAdminRecords(ServerPlayer target, BSONObject info)
        {
            AdminRecord record = server.GetAdminRecord(target);
            List<string> values = info["QueryResult"].stringListValue;
            values[5] = record.bans.Count.ToString();
            values[6] = record.warnings.Count.ToString();
            values[7] = record.bansGiven.Count.ToString();
            values[8] = record.warningsGiven.Count.ToString();
            info["QueryResult"] = values;
            info["QueryResult1"] = DescribeBans(record.bans);
            info["QueryResult2"] = DescribeWarnings(record.warnings);
            info["QueryResult3"] = DescribeBans(record.bansGiven);
            info["QueryResult4"] = DescribeWarnings(record.warningsGiven);
            return info;
        }

        private static List<string> DescribeBans(List<AdminAction> bans)
        {
            List<string> list = new List<string>();
            foreach (AdminAction ban in bans)
            {
                list.Add(ban.time.ToString(AdminActionTimeFormat, CultureInfo.InvariantCulture));
                list.Add("Duration:" + ban.durationSeconds + ".By:" + ban.byName + ".Reason:" + ban.reason);
            }
            return list;
        }

        private static List<string> DescribeWarnings(List<AdminAction> warnings)
        {
            List<string> list = new List<string>();
            foreach (AdminAction warning in warnings)
            {
                list.Add(warning.time.ToString(AdminActionTimeFormat, CultureInfo.InvariantCulture));
                list.Add("Reason:" + warning.reason + ".By:" + warning.byName);
            }
            return list;
        }
    }
}
