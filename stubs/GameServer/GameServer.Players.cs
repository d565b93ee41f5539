// Stand-in for the game server: bots, other players that the server stand-in plays itself in a
// world. The others in the world see a bot come (AddNetworkPlayer), move (MyPos) and leave
// (PlayerLeft) like a player on another client; a bot trades as ClientSession.Trade.cs plays it
// (it accepts a request and offers what it was told to, locks and commits after its partner).
// Also what the server keeps of the players' reports (ChatReport).
using System.Collections.Generic;
using Kernys.Bson;

namespace LocalGameServer
{
    // What a bot does in a trade: the items it offers (inventory keys and amounts) and whether it
    // refuses requests.
    internal class ServerBot
    {
        public readonly List<int> offerKeys = new List<int>();
        public readonly List<int> offerAmounts = new List<int>();
        public bool refusesTrades;
    }

    // A report a player sent about another (OutgoingMessages.ChatReport's fields).
    public sealed class PlayerReport
    {
        public string reporterId, targetId, message, place, reason, additionalInfo;
        // When it came, and who of the admins resolved it ("name*time", empty while open).
        public System.DateTime time = System.DateTime.UtcNow;
        public string resolvedBy = string.Empty;
    }

    public partial class GameServer
    {
        internal const float TileSize = 0.32f;
        // Player.Direction and AnimationNames numbers.
        private const int DirectionRight = 3;
        private const int DirectionLeft = 7;
        private const int AnimationIdle = 1;
        private const int AnimationMove = 2;

        internal readonly Dictionary<ServerPlayer, ServerBot> bots = new Dictionary<ServerPlayer, ServerBot>();
        internal readonly List<PlayerReport> reports = new List<PlayerReport>();

        // A bot named so standing at the map point of the world (its entrance when x < 0); returns
        // its UserID. The players in the world see it come through the entrance.
        public string AddBot(string worldName, string name, int x = -1, int y = -1)
        {
            lock (stateLock)
            {
                ServerWorld world = GetOrCreateWorld(worldName.ToUpperInvariant());
                ServerPlayer bot = GetOrCreatePlayer("bot-" + name);
                bot.name = name;
                bot.realName = name;
                bot.tutorialState = ServerPlayer.TutorialCompleted;
                bot.location = world.name;
                SetMapPoint(bot, x < 0 ? world.spawnX : x, y < 0 ? world.spawnY : y);
                bot.animation = AnimationIdle;
                bot.direction = DirectionRight;
                if (!bots.ContainsKey(bot))
                {
                    bots[bot] = new ServerBot();
                }
                world.players.Add(bot);
                bot.world = world;
                SendToWorld(world, bot.GetAsNetworkPlayer(x < 0), bot);
                return bot.userId;
            }
        }

        // The bot walks to the map point: the others see its position and its walk.
        public void MoveBot(string name, int x, int y)
        {
            lock (stateLock)
            {
                ServerPlayer bot = GetBot(name);
                bot.direction = x * TileSize < bot.posX ? DirectionLeft : DirectionRight;
                SetMapPoint(bot, x, y);
                bot.animation = AnimationMove;
                SendToWorld(bot.world, new BSONObject
                {
                    ["ID"] = "MyPos",
                    ["UserID"] = bot.userId,
                    ["time"] = System.DateTime.UtcNow.Ticks,
                    ["x"] = bot.posX,
                    ["y"] = bot.posY,
                    ["anim"] = bot.animation,
                    ["direction"] = bot.direction
                }, bot);
            }
        }

        // The bot leaves its world.
        public void RemoveBot(string name)
        {
            lock (stateLock)
            {
                ServerPlayer bot = GetBot(name);
                CancelTradesOf(bot);
                ServerWorld world = bot.world;
                world.players.Remove(bot);
                bot.world = null;
                SendToWorld(world, new BSONObject { ["ID"] = "PlayerLeft", ["UserID"] = bot.userId }, null);
            }
        }

        // The bot reaches an experience level: the others in its world see it.
        public void SetBotExperienceLevel(string name, int level)
        {
            lock (stateLock)
            {
                ServerPlayer bot = GetBot(name);
                SendToWorld(bot.world, new BSONObject { ["ID"] = "OtherPlayerExperienceLevelUpdate", ["UserID"] = bot.userId, ["XPLevel"] = level }, bot);
            }
        }

        // The bot owns these items and offers them in its next trade.
        public void SetBotTradeOffer(string name, int blockType, int inventoryItemType, int amount)
        {
            lock (stateLock)
            {
                ServerPlayer bot = GetBot(name);
                int key = blockType | (inventoryItemType << 24);
                bot.AddItem(key, amount);
                bots[bot].offerKeys.Add(key);
                bots[bot].offerAmounts.Add(amount);
            }
        }

        public void SetBotRefusesTrades(string name, bool refuses)
        {
            lock (stateLock)
            {
                bots[GetBot(name)].refusesTrades = refuses;
            }
        }

        // The bot asks the player with this identity to trade.
        public void BotAsksToTrade(string name, string cognitoId)
        {
            lock (stateLock)
            {
                AskTrade(GetBot(name), GetOrCreatePlayer(cognitoId), false);
            }
        }

        // The bot cancels its trade (or its request).
        public void BotCancelsTrade(string name)
        {
            lock (stateLock)
            {
                CancelTradesOf(GetBot(name));
            }
        }

        public List<PlayerReport> GetReports()
        {
            lock (stateLock)
            {
                return new List<PlayerReport>(reports);
            }
        }

        internal ServerPlayer GetBot(string name)
        {
            return playersByCognitoId["bot-" + name];
        }

        private static void SetMapPoint(ServerPlayer player, int x, int y)
        {
            // A player's position is its feet: half a tile below the map point's centre.
            player.posX = x * TileSize;
            player.posY = y * TileSize - TileSize * 0.5f;
        }
    }
}
