// Stand-in for the game server: what the host starts in a world and the server then runs there — a
// world random event for a while (the halloween tower's event with its tower data, the halloween
// spirits with their path), a round of the nether world, and a world's battle going on or off (its
// lock's battle flag). The players in the world are told each as it starts and ends; one who comes
// while it runs is told on arrival.
using System;
using System.Collections.Generic;
using System.Threading;
using Kernys.Bson;

namespace LocalGameServer
{
    internal class WorldEvent
    {
        public int type;
        public List<int> data;
        public int rewardKey, rewardAmount;
        // The players who opened a gift box at the tower's top.
        public readonly HashSet<ServerPlayer> finished = new HashSet<ServerPlayer>();
        public Timer timer;
    }

    internal class NetherRound
    {
        public int keys, totalKeys, maxLives, exitBonus, totalEnemies, totalGiftBoxes;
        public readonly Dictionary<ServerPlayer, int> deaths = new Dictionary<ServerPlayer, int>();
        public Timer timer;
    }

    public partial class GameServer
    {
        // WorldRandomEventType.HalloweenTower; ChallengeNotificationType GetReady, Start and Complete;
        // NetherWorldNotification.EventInfo.EventType numbers.
        internal const int HalloweenTowerEvent = 6;
        internal const int ChallengeGetReady = 2, ChallengeStart = 3, ChallengeComplete = 5;
        internal const int NetherKill = 0, NetherElimination = 1, NetherTreasure = 2, NetherKey = 3;

        // The seconds of a challenge's get ready countdown and of its banners, the wait until a world
        // random event comes again, the gems of a nether exit, and a player's hit points in a battle.
        public float challengeCountdownSeconds = 4.6f;
        public float worldRandomEventPauseSeconds = 3600f;
        public int netherExitBonus = 50;
        public int playerHitPoints = 3;

        internal readonly Dictionary<ServerWorld, WorldEvent> worldEvents = new Dictionary<ServerWorld, WorldEvent>();
        internal readonly Dictionary<ServerWorld, NetherRound> netherRounds = new Dictionary<ServerWorld, NetherRound>();
        internal readonly Dictionary<ServerPlayer, int> battleHealth = new Dictionary<ServerPlayer, int>();

        // A world random event runs in the world for the seconds given: its data (the tower's top and
        // its gift box modules' start and height; the spirits' path as x, y pairs), and the reward
        // each player there gets at its end.
        public void StartWorldRandomEvent(string worldName, int eventType, float seconds, int[] eventData = null,
            int rewardBlockType = 0, int rewardInventoryItemType = 0, int rewardAmount = 0)
        {
            lock (stateLock)
            {
                ServerWorld world = GetOrCreateWorld(worldName.ToUpperInvariant());
                WorldEvent worldEvent = new WorldEvent
                {
                    type = eventType,
                    data = new List<int>(eventData ?? new int[0]),
                    rewardKey = rewardBlockType | (rewardInventoryItemType << 24),
                    rewardAmount = rewardAmount
                };
                worldEvents[world] = worldEvent;
                activeWorldRandomEvents.Add(eventType);
                foreach (ServerPlayer player in world.players)
                {
                    TellWorldEvent(player, worldEvent);
                }
                worldEvent.timer = new Timer(state => EndWorldRandomEvent(world, worldEvent), null, (int)(seconds * 1000), Timeout.Infinite);
            }
        }

        // A round of the nether world: its keys are the key collectables lying there, its gift boxes
        // and enemies those in the world; each player has the lives given.
        public void StartNetherWorld(string worldName, float seconds, int maxLives)
        {
            lock (stateLock)
            {
                ServerWorld world = GetOrCreateWorld(worldName.ToUpperInvariant());
                int key = csvFiles.GetBlockNumber("NetherKey", 385);
                NetherRound round = new NetherRound
                {
                    totalKeys = world.collectables.FindAll(c => c["BlockTypeKey"].int32Value == key).Count,
                    maxLives = maxLives,
                    exitBonus = netherExitBonus,
                    totalEnemies = enemies.ContainsKey(world) ? enemies[world].Count : 0,
                    totalGiftBoxes = CountGiftBoxes(world)
                };
                netherRounds[world] = round;
                foreach (ServerPlayer player in world.players)
                {
                    TellNetherRound(player, round);
                }
                round.timer = new Timer(state => EndNetherWorld(world, round), null, (int)(seconds * 1000), Timeout.Infinite);
            }
        }

        // The world lock's battle flag: the players see the lock change and the battle go on or off.
        public void SetBattleOn(string worldName, bool on)
        {
            lock (stateLock)
            {
                ServerWorld world = GetOrCreateWorld(worldName.ToUpperInvariant());
                int lockWorld = csvFiles.GetBlockNumber("LockWorld", 105);
                foreach (KeyValuePair<int, BSONObject> item in world.worldItems)
                {
                    if (item.Value["blockType"].int32Value == lockWorld)
                    {
                        item.Value["isBattleOn"] = on;
                        SendToWorld(world, new BSONObject { ["ID"] = "WorldItemUpdate", ["x"] = item.Key / ServerWorld.Height, ["y"] = item.Key % ServerWorld.Height, ["WorldItemBase"] = item.Value }, null);
                    }
                }
            }
        }

        // The bot punches the player (whose client takes the hit and tells it back).
        public void BotHits(string name, string cognitoId)
        {
            lock (stateLock)
            {
                ServerPlayer bot = GetBot(name);
                SendToWorld(bot.world, new BSONObject
                {
                    ["ID"] = "HitOtherPlayer",
                    ["UserID"] = bot.userId,
                    ["TargetUserID"] = GetOrCreatePlayer(cognitoId).userId,
                    ["x"] = (int)Math.Round(bot.posX / TileSize),
                    ["y"] = (int)Math.Round(bot.posY / TileSize + 0.5),
                    ["TopArmBlockType"] = 0
                }, bot);
            }
        }

        // Items lying in a world at a map point (a nether round's keys and treasures).
        public void PutCollectable(string worldName, double x, double y, int blockType, int inventoryItemType, int amount)
        {
            lock (stateLock)
            {
                GetOrCreateWorld(worldName.ToUpperInvariant()).AddCollectable(blockType, amount, inventoryItemType, x, y);
            }
        }

        // The race results' times on the world's score board, in its order.
        public List<double> GetRaceTimes(string worldName)
        {
            lock (stateLock)
            {
                List<double> times = new List<double>();
                foreach (BSONValue score in GetOrCreateWorld(worldName.ToUpperInvariant()).raceScores)
                {
                    times.Add(score["raceTimeInMilliseconds"].doubleValue);
                }
                return times;
            }
        }

        // What runs in the world, for a player who has just come.
        internal void TellRunningEvents(ServerPlayer player)
        {
            WorldEvent worldEvent;
            NetherRound round;
            if (worldEvents.TryGetValue(player.world, out worldEvent))
            {
                TellWorldEvent(player, worldEvent);
            }
            if (netherRounds.TryGetValue(player.world, out round))
            {
                TellNetherRound(player, round);
            }
        }

        private static BSONObject WorldEventMessage(WorldEvent worldEvent, bool running, DateTime nextStart)
        {
            return new BSONObject { ["ID"] = "WorldRandomEvent", ["EventType"] = worldEvent.type, ["NextStartTime"] = nextStart, ["CurrentlyRunning"] = running };
        }

        private void TellWorldEvent(ServerPlayer player, WorldEvent worldEvent)
        {
            if (player.session == null)
            {
                return;
            }
            BSONObject message = WorldEventMessage(worldEvent, true, DateTime.UtcNow);
            message["EventData"] = worldEvent.data;
            player.session.Send(message);
            if (worldEvent.type == HalloweenTowerEvent)
            {
                player.session.Send(new BSONObject { ["ID"] = "HalloweenTowerNotification", ["Mode"] = ChallengeGetReady, ["WaitTime"] = (double)challengeCountdownSeconds });
            }
        }

        private void EndWorldRandomEvent(ServerWorld world, WorldEvent worldEvent)
        {
            lock (stateLock)
            {
                if (!worldEvents.TryGetValue(world, out WorldEvent running) || running != worldEvent)
                {
                    return;
                }
                worldEvents.Remove(world);
                activeWorldRandomEvents.Remove(worldEvent.type);
                foreach (ServerPlayer player in world.players)
                {
                    if (player.session == null)
                    {
                        continue;
                    }
                    BSONObject message = WorldEventMessage(worldEvent, false, DateTime.UtcNow.AddSeconds(worldRandomEventPauseSeconds));
                    message["Success"] = worldEvent.finished.Contains(player);
                    if (worldEvent.rewardAmount > 0)
                    {
                        player.AddItem(worldEvent.rewardKey, worldEvent.rewardAmount);
                        message["InventoryKey"] = worldEvent.rewardKey;
                        message["Amount"] = worldEvent.rewardAmount;
                    }
                    player.session.Send(message);
                }
            }
        }

        private int CountGiftBoxes(ServerWorld world)
        {
            int count = 0;
            foreach (BSONObject item in world.worldItems.Values)
            {
                if (IsGiftBox(item["blockType"].int32Value))
                {
                    count++;
                }
            }
            return count;
        }

        internal bool IsGiftBox(int blockType)
        {
            return blockType == csvFiles.GetBlockNumber("GiftBox", 338) || blockType == csvFiles.GetBlockNumber("NetherGiftBox", 384);
        }

        // NetherWorldClientSpecialData's start values: gems, xp, keys, all keys, enemies killed, all
        // enemies, gift boxes, exit bonus, lives.
        private void TellNetherRound(ServerPlayer player, NetherRound round)
        {
            if (player.session == null)
            {
                return;
            }
            player.session.Send(new BSONObject
            {
                ["ID"] = "NetherWorldData",
                ["EventData"] = new List<int> { 0, 0, round.keys, round.totalKeys, 0, round.totalEnemies, round.totalGiftBoxes, round.exitBonus, round.maxLives }
            });
            player.session.Send(new BSONObject { ["ID"] = "NetherWorldNotification", ["Mode"] = ChallengeStart, ["WaitTime"] = (double)challengeCountdownSeconds });
        }

        // Something happened in the world's nether round: everyone there sees it.
        internal void TellNetherEvent(ServerWorld world, int eventType, ServerPlayer player, int amount, int total)
        {
            SendToWorld(world, new BSONObject { ["ID"] = "NetherWorldEvent", ["EventType"] = eventType, ["UserID"] = player.userId, ["Amount"] = amount, ["Total"] = total }, null);
        }

        private void EndNetherWorld(ServerWorld world, NetherRound round)
        {
            lock (stateLock)
            {
                if (!netherRounds.TryGetValue(world, out NetherRound running) || running != round)
                {
                    return;
                }
                netherRounds.Remove(world);
                foreach (ServerPlayer player in world.players)
                {
                    if (player.session != null)
                    {
                        round.deaths.TryGetValue(player, out int deaths);
                        player.session.Send(new BSONObject { ["ID"] = "NetherWorldNotification", ["Mode"] = ChallengeComplete, ["WaitTime"] = (double)challengeCountdownSeconds });
                        player.session.Send(new BSONObject { ["ID"] = "NetherWorldEnd", ["Success"] = deaths < round.maxLives });
                    }
                }
            }
        }

        internal bool IsBattleOn(ServerWorld world)
        {
            foreach (BSONObject item in world.worldItems.Values)
            {
                if (item.ContainsKey("isBattleOn") && item["isBattleOn"].boolValue)
                {
                    return true;
                }
            }
            return false;
        }

        // A hit in the world's battle takes one of the player's hit points; the hit that takes the
        // last is the striker's kill and the player's death.
        internal void BattleHit(ServerWorld world, ServerPlayer striker, ServerPlayer target)
        {
            if (!IsBattleOn(world))
            {
                return;
            }
            int health;
            if (!battleHealth.TryGetValue(target, out health))
            {
                health = playerHitPoints;
            }
            battleHealth[target] = --health;
            if (health > 0)
            {
                return;
            }
            battleHealth.Remove(target);
            Dictionary<string, (int kills, int deaths)> scores;
            if (!battleScores.TryGetValue(world, out scores))
            {
                battleScores[world] = scores = new Dictionary<string, (int kills, int deaths)>();
            }
            scores.TryGetValue(striker.userId, out var strikerScore);
            scores[striker.userId] = (strikerScore.kills + 1, strikerScore.deaths);
            scores.TryGetValue(target.userId, out var targetScore);
            scores[target.userId] = (targetScore.kills, targetScore.deaths + 1);
            SendToWorld(world, new BSONObject { ["ID"] = "UserDead", ["UserID"] = target.userId, ["KillerUserID"] = striker.userId }, null);
            if (target.session != null)
            {
                target.session.PlayerDied();
                target.session.AllowRespawn();
            }
        }
    }
}
