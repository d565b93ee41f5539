// Stand-in for the game server's trades between two players (Trade messages by their TradeCommand):
// a request (AskTrade) goes to the player asked, who answers (TradeRequestReply) and accepts
// (AcceptTradeRequest): then StartTrade goes to both. Each side's items (UpdateTrade), lock
// (LockTradeItems) and first commit (CommitTrade) go to both as TradeStatusUpdate; an item change
// unlocks both sides. The second commit ends the trade: it is done if both inventories stay legal
// (slots, stack size): the items move and CompletedTrade goes to both, else
// TradeInventoriesWouldBeInvalid and both sides are unlocked. CancelTrade ends a trade or a request,
// and tells the other player. A bot (GameServer.Players.cs) plays its side here: it accepts a request
// unless it refuses trades, offers its items once the trade starts, locks once its partner has locked
// and commits once its partner has committed.
using System;
using System.Collections.Generic;
using Kernys.Bson;

namespace LocalGameServer
{
    // A trade between the player who asked (starter, side 0) and the one who accepted (partner, side 1).
    internal class ServerTrade
    {
        public const int Slots = 4;
        // TraderState numbers.
        public const int Started = 0;
        public const int Locked = 1;
        public const int Confirmed = 2;

        public readonly ServerPlayer[] traders = new ServerPlayer[2];
        public readonly int[][] items = { new int[Slots], new int[Slots] };
        public readonly int[][] amounts = { new int[Slots], new int[Slots] };
        public readonly int[] states = new int[2];
        public bool isLockTrade;

        public int SideOf(ServerPlayer player)
        {
            return player == traders[0] ? 0 : 1;
        }
    }

    public partial class GameServer
    {
        // AfterTradeIllegalState numbers.
        private const int StarterHasNotEnoughSpace = 1;
        private const int PartnerHasNotEnoughSpace = 2;
        private const int BothPlayersNotEnoughSpace = 3;
        private const int StarterWouldHaveTooMuch = 4;
        private const int PartnerWouldHaveTooMuch = 5;
        private const int BothPlayersWouldHaveTooMuch = 6;
        internal const int MaxItemsPerSlot = 999;

        // The trade each trader is in, and the request each asker waits on (the player asked).
        internal readonly Dictionary<ServerPlayer, ServerTrade> trades = new Dictionary<ServerPlayer, ServerTrade>();
        internal readonly Dictionary<ServerPlayer, ServerPlayer> tradeRequests = new Dictionary<ServerPlayer, ServerPlayer>();
        private readonly Dictionary<ServerPlayer, bool> worldTradeRequests = new Dictionary<ServerPlayer, bool>();
        // Trade messages to bots, played after the message that made them has gone to everyone.
        private readonly Queue<KeyValuePair<ServerPlayer, BSONObject>> botInbox = new Queue<KeyValuePair<ServerPlayer, BSONObject>>();
        private bool botsPlaying;

        internal void HandleTrade(ServerPlayer from, BSONObject m)
        {
            string command = m["TradeCommand"].stringValue;
            ServerPlayer other = m.ContainsKey("TradePartner") ? FindPlayerById(m["TradePartner"].stringValue) : null;
            ServerTrade trade;
            trades.TryGetValue(from, out trade);
            switch (command)
            {
                case "AskTrade":
                case "AskWorldTrade":
                    AskTrade(from, other, command == "AskWorldTrade");
                    break;
                case "TradeRequestReply":
                    if (other != null && !m["TradeRequestReplyValue"].boolValue)
                    {
                        RemoveRequest(other, from);
                        SendTrade(other, new BSONObject { ["ID"] = "Trade", ["TradeCommand"] = command, ["TradePartner"] = from.userId, ["TradeRequestReplyValue"] = false });
                    }
                    break;
                case "AcceptTradeRequest":
                    AcceptTradeRequest(from, other);
                    break;
                case "UpdateTrade":
                    if (trade != null)
                    {
                        int side = trade.SideOf(from);
                        List<int> keys = m["MyTradeItems"].int32ListValue;
                        List<int> amounts = m["Amount"].int32ListValue;
                        for (int i = 0; i < ServerTrade.Slots; i++)
                        {
                            trade.items[side][i] = i < keys.Count ? keys[i] : 0;
                            trade.amounts[side][i] = i < amounts.Count && trade.items[side][i] != 0 ? amounts[i] : 0;
                        }
                        trade.states[0] = trade.states[1] = ServerTrade.Started;
                        SendStatus(trade, "TradeStatusUpdate");
                    }
                    break;
                case "LockTradeItems":
                    if (trade != null && trade.states[trade.SideOf(from)] == ServerTrade.Started)
                    {
                        trade.states[trade.SideOf(from)] = ServerTrade.Locked;
                        SendStatus(trade, "TradeStatusUpdate");
                    }
                    break;
                case "CommitTrade":
                    if (trade != null && trade.states[0] != ServerTrade.Started && trade.states[1] != ServerTrade.Started)
                    {
                        // The second commit ends the trade: no status between.
                        trade.states[trade.SideOf(from)] = ServerTrade.Confirmed;
                        if (trade.states[0] == ServerTrade.Confirmed && trade.states[1] == ServerTrade.Confirmed)
                        {
                            CompleteTrade(trade);
                        }
                        else
                        {
                            SendStatus(trade, "TradeStatusUpdate");
                        }
                    }
                    break;
                case "CancelTrade":
                    if (other != null)
                    {
                        CancelTrade(from, other);
                    }
                    break;
            }
            PlayBots();
        }

        internal void AskTrade(ServerPlayer from, ServerPlayer to, bool isWorldTrade)
        {
            if (to == null || to == from || to.world == null || to.world != from.world)
            {
                SendTrade(from, new BSONObject { ["ID"] = "Trade", ["TradeCommand"] = "TradeRequestReply", ["TradePartner"] = to != null ? to.userId : string.Empty, ["TradeRequestReplyValue"] = false });
                PlayBots();
                return;
            }
            tradeRequests[from] = to;
            worldTradeRequests[from] = isWorldTrade;
            SendTrade(to, new BSONObject { ["ID"] = "Trade", ["TradeCommand"] = isWorldTrade ? "AskWorldTrade" : "AskTrade", ["TradePartner"] = from.userId });
            PlayBots();
        }

        private void AcceptTradeRequest(ServerPlayer from, ServerPlayer asker)
        {
            ServerPlayer asked;
            if (asker == null || !tradeRequests.TryGetValue(asker, out asked) || asked != from || trades.ContainsKey(asker) || trades.ContainsKey(from))
            {
                if (asker != null)
                {
                    SendTrade(from, new BSONObject { ["ID"] = "Trade", ["TradeCommand"] = "CancelTrade", ["TradePartner"] = asker.userId });
                }
                return;
            }
            ServerTrade trade = new ServerTrade();
            trade.traders[0] = asker;
            trade.traders[1] = from;
            trade.isLockTrade = worldTradeRequests[asker];
            RemoveRequest(asker, from);
            trades[asker] = trade;
            trades[from] = trade;
            SendStatus(trade, "StartTrade");
        }

        private void RemoveRequest(ServerPlayer asker, ServerPlayer asked)
        {
            ServerPlayer waitingOn;
            if (tradeRequests.TryGetValue(asker, out waitingOn) && waitingOn == asked)
            {
                tradeRequests.Remove(asker);
                worldTradeRequests.Remove(asker);
            }
        }

        // Ends the player's trade or request with the other, and tells the other.
        private void CancelTrade(ServerPlayer from, ServerPlayer other)
        {
            ServerTrade trade;
            bool known = false;
            if (trades.TryGetValue(from, out trade) && trade.traders[1 - trade.SideOf(from)] == other)
            {
                trades.Remove(trade.traders[0]);
                trades.Remove(trade.traders[1]);
                known = true;
            }
            ServerPlayer asked;
            if ((tradeRequests.TryGetValue(from, out asked) && asked == other) || (tradeRequests.TryGetValue(other, out asked) && asked == from))
            {
                RemoveRequest(from, other);
                RemoveRequest(other, from);
                known = true;
            }
            if (known)
            {
                SendTrade(other, new BSONObject { ["ID"] = "Trade", ["TradeCommand"] = "CancelTrade", ["TradePartner"] = from.userId });
            }
        }

        internal void CancelTradesOf(ServerPlayer player)
        {
            ServerTrade trade;
            if (trades.TryGetValue(player, out trade))
            {
                CancelTrade(player, trade.traders[1 - trade.SideOf(player)]);
            }
            ServerPlayer asked;
            if (tradeRequests.TryGetValue(player, out asked))
            {
                CancelTrade(player, asked);
            }
            foreach (KeyValuePair<ServerPlayer, ServerPlayer> request in new List<KeyValuePair<ServerPlayer, ServerPlayer>>(tradeRequests))
            {
                if (request.Value == player)
                {
                    CancelTrade(player, request.Key);
                }
            }
            PlayBots();
        }

        // Both have committed: the items move unless an inventory would become illegal.
        private void CompleteTrade(ServerTrade trade)
        {
            Dictionary<int, short> starterAfter = InventoryAfterTrade(trade, 0);
            Dictionary<int, short> partnerAfter = InventoryAfterTrade(trade, 1);
            List<int> starterTooMuch = TooMuch(starterAfter, trade.items[1]);
            List<int> partnerTooMuch = TooMuch(partnerAfter, trade.items[0]);
            bool starterFull = starterAfter.Count > trade.traders[0].inventorySlots;
            bool partnerFull = partnerAfter.Count > trade.traders[1].inventorySlots;
            int reason = starterFull && partnerFull ? BothPlayersNotEnoughSpace : starterFull ? StarterHasNotEnoughSpace : partnerFull ? PartnerHasNotEnoughSpace
                : starterTooMuch.Count > 0 && partnerTooMuch.Count > 0 ? BothPlayersWouldHaveTooMuch
                : starterTooMuch.Count > 0 ? StarterWouldHaveTooMuch : partnerTooMuch.Count > 0 ? PartnerWouldHaveTooMuch : 0;
            if (reason != 0)
            {
                trade.states[0] = trade.states[1] = ServerTrade.Started;
                BSONObject invalid = GetStatus(trade, "TradeInventoriesWouldBeInvalid");
                invalid["TradeInvalidReason"] = reason;
                invalid["TradeInvalidItemsForStarter"] = starterTooMuch;
                invalid["TradeInvalidItemsForPartner"] = partnerTooMuch;
                SendTrade(trade.traders[0], invalid);
                SendTrade(trade.traders[1], invalid);
                return;
            }

            for (int side = 0; side < 2; side++)
            {
                for (int i = 0; i < ServerTrade.Slots; i++)
                {
                    if (trade.items[side][i] != 0)
                    {
                        trade.traders[side].AddItem(trade.items[side][i], -trade.amounts[side][i]);
                        trade.traders[1 - side].AddItem(trade.items[side][i], trade.amounts[side][i]);
                    }
                }
            }
            trades.Remove(trade.traders[0]);
            trades.Remove(trade.traders[1]);
            SendStatus(trade, "CompletedTrade");
            Log(trade.traders[0].name + " and " + trade.traders[1].name + " traded");
        }

        private static Dictionary<int, short> InventoryAfterTrade(ServerTrade trade, int side)
        {
            Dictionary<int, int> counts = new Dictionary<int, int>();
            foreach (KeyValuePair<int, short> item in trade.traders[side].inventory)
            {
                counts[item.Key] = item.Value;
            }
            for (int i = 0; i < ServerTrade.Slots; i++)
            {
                Add(counts, trade.items[side][i], -trade.amounts[side][i]);
                Add(counts, trade.items[1 - side][i], trade.amounts[1 - side][i]);
            }
            Dictionary<int, short> after = new Dictionary<int, short>();
            foreach (KeyValuePair<int, int> item in counts)
            {
                if (item.Value > 0)
                {
                    after[item.Key] = (short)Math.Min(item.Value, short.MaxValue);
                }
            }
            return after;
        }

        private static void Add(Dictionary<int, int> counts, int key, int amount)
        {
            if (key == 0)
            {
                return;
            }
            int count;
            counts.TryGetValue(key, out count);
            counts[key] = count + amount;
        }

        // The received items the player would hold more of than a slot takes.
        private static List<int> TooMuch(Dictionary<int, short> after, int[] received)
        {
            List<int> tooMuch = new List<int>();
            foreach (int key in received)
            {
                short count;
                if (key != 0 && after.TryGetValue(key, out count) && count > MaxItemsPerSlot && !tooMuch.Contains(key))
                {
                    tooMuch.Add(key);
                }
            }
            return tooMuch;
        }

        private void SendStatus(ServerTrade trade, string command)
        {
            BSONObject status = GetStatus(trade, command);
            SendTrade(trade.traders[0], status);
            SendTrade(trade.traders[1], status);
        }

        private static BSONObject GetStatus(ServerTrade trade, string command)
        {
            return new BSONObject
            {
                ["ID"] = "Trade",
                ["TradeCommand"] = command,
                ["TradeStarter"] = trade.traders[0].userId,
                ["TradePartner"] = trade.traders[1].userId,
                ["StarterItems"] = new List<int>(trade.items[0]),
                ["StarterAmounts"] = new List<int>(trade.amounts[0]),
                ["StarterStatus"] = trade.states[0],
                ["PartnerItems"] = new List<int>(trade.items[1]),
                ["PartnerAmounts"] = new List<int>(trade.amounts[1]),
                ["PartnerStatus"] = trade.states[1],
                ["IsLockTrade"] = trade.isLockTrade
            };
        }

        private void SendTrade(ServerPlayer to, BSONObject m)
        {
            if (bots.ContainsKey(to))
            {
                botInbox.Enqueue(new KeyValuePair<ServerPlayer, BSONObject>(to, m));
            }
            else
            {
                to.session?.Send(m);
            }
        }

        // The bots answer what came to them, once it has gone to everyone.
        private void PlayBots()
        {
            if (botsPlaying)
            {
                return;
            }
            botsPlaying = true;
            while (botInbox.Count > 0)
            {
                KeyValuePair<ServerPlayer, BSONObject> next = botInbox.Dequeue();
                PlayBot(next.Key, bots[next.Key], next.Value);
            }
            botsPlaying = false;
        }

        private void PlayBot(ServerPlayer bot, ServerBot plays, BSONObject m)
        {
            string command = m["TradeCommand"].stringValue;
            ServerTrade trade;
            trades.TryGetValue(bot, out trade);
            if (command == "AskTrade" || command == "AskWorldTrade")
            {
                string asker = m["TradePartner"].stringValue;
                bool available = !plays.refusesTrades && trade == null;
                HandleTrade(bot, new BSONObject { ["ID"] = "Trade", ["TradeCommand"] = "TradeRequestReply", ["TradePartner"] = asker, ["TradeRequestReplyValue"] = available });
                if (available)
                {
                    HandleTrade(bot, new BSONObject { ["ID"] = "Trade", ["TradeCommand"] = "AcceptTradeRequest", ["TradePartner"] = asker });
                }
            }
            else if (command == "StartTrade" && trade != null && plays.offerKeys.Count > 0)
            {
                HandleTrade(bot, new BSONObject { ["ID"] = "Trade", ["TradeCommand"] = "UpdateTrade", ["MyTradeItems"] = new List<int>(plays.offerKeys), ["Amount"] = new List<int>(plays.offerAmounts) });
            }
            else if (command == "TradeStatusUpdate" && trade != null)
            {
                int mine = trade.states[trade.SideOf(bot)];
                int theirs = trade.states[1 - trade.SideOf(bot)];
                if (mine == ServerTrade.Started && theirs == ServerTrade.Locked)
                {
                    HandleTrade(bot, new BSONObject { ["ID"] = "Trade", ["TradeCommand"] = "LockTradeItems" });
                }
                else if (mine == ServerTrade.Locked && theirs == ServerTrade.Confirmed)
                {
                    HandleTrade(bot, new BSONObject { ["ID"] = "Trade", ["TradeCommand"] = "CommitTrade" });
                }
            }
            else if (command == "CompletedTrade")
            {
                plays.offerKeys.Clear();
                plays.offerAmounts.Clear();
            }
        }
    }
}
