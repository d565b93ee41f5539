// Stand-in for the game server's answers about other players: the info card of a player
// (QueryPlayerInfo: XP level, status, character age, VIP, gems, bans and warnings, then the ban and
// warning records, none kept here) and the reports a player sends about another (ChatReport, kept
// for the host).
using System;
using System.Collections.Generic;
using Kernys.Bson;

namespace LocalGameServer
{
    internal partial class ClientSession
    {
        private void HandleQueryPlayerInfo(string userId)
        {
            ServerPlayer other = server.FindPlayerById(userId);
            if (other == null)
            {
                return;
            }
            int days = (int)(DateTime.UtcNow - other.accountAge).TotalDays;
            Send(WithAdminRecords(other, new BSONObject
            {
                ["ID"] = "QueryPlayerInfo",
                ["UserID"] = userId,
                ["QueryResult"] = new List<string> { "1", "Regular", days + " Days", "Off", other.gems.ToString(), "0", "0", "0", "0" },
                ["QueryResult1"] = new List<string>(),
                ["QueryResult2"] = new List<string>(),
                ["QueryResult3"] = new List<string>(),
                ["QueryResult4"] = new List<string>()
            }));
        }

        private void HandleChatReport(BSONObject m)
        {
            server.reports.Add(new PlayerReport
            {
                reporterId = player.userId,
                targetId = m["TargetUserID"].stringValue,
                message = m["message"].stringValue,
                place = m["WorldName"].stringValue,
                reason = m["ReportReason"].stringValue,
                additionalInfo = m["ReportAdditionalInfo"].stringValue
            });
            GameServer.Log(player.name + " reported " + m["TargetUserID"].stringValue + ": " + m["ReportReason"].stringValue);
        }
    }
}
