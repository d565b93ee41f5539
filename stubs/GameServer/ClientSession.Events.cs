// Stand-in for the game server's side of a player's play in the world's races, battles, events and
// nether rounds. A race of a world with a score board runs from the world's start point (the clock
// starts as the player leaves it) to a checkpoint, as the player's positions tell (not one they come
// back to after a death); the time it took and the deaths since the race began (battle deaths too),
// best time first, go to the world. A hit on another player in a battle counts once the one hit
// tells it (the server tells it for a bot). In an event or a nether round, a punched gift box gives
// what it holds (its take amount at a time); in a nether round keys, treasures and enemy kills are
// told to all, and each death costs a life. A hello bot greets a player who comes into the world for
// a few seconds.
using System;
using System.Collections.Generic;
using Kernys.Bson;

namespace LocalGameServer
{
    internal partial class ClientSession
    {
        private const float helloBotMessageSeconds = 5f;

        private DateTime? raceStart;
        private int raceDeaths;
        // The cell the player came back to after a death, until they leave it: no race ends there.
        private int respawnCell = -1;

        private void ArrivedInWorld()
        {
            raceStart = null;
            server.TellRunningEvents(player);
            int helloBot = server.csvFiles.GetBlockNumber("HelloBot", 354);
            foreach (KeyValuePair<int, BSONObject> item in player.world.worldItems)
            {
                if (item.Value["blockType"].int32Value == helloBot)
                {
                    Send(new BSONObject { ["ID"] = "ShowTimedSignMessage", ["x"] = item.Key / ServerWorld.Height, ["y"] = item.Key % ServerWorld.Height, ["Seconds"] = (double)helloBotMessageSeconds });
                }
            }
        }

        internal void PlayerDied()
        {
            raceDeaths++;
            NetherRound round;
            if (server.netherRounds.TryGetValue(player.world, out round))
            {
                round.deaths.TryGetValue(player, out int deaths);
                round.deaths[player] = ++deaths;
                server.TellNetherEvent(player.world, GameServer.NetherElimination, player, round.maxLives - deaths, round.maxLives);
            }
        }

        // The player's map point: at the start the race is about to begin, at a checkpoint it ends.
        private void RaceStep()
        {
            ServerWorld world = player.world;
            if (world == null)
            {
                return;
            }
            int x = (int)Math.Round(player.posX / GameServer.TileSize), y = (int)Math.Round(player.posY / GameServer.TileSize + 0.5);
            respawnCell = respawnCell == x * ServerWorld.Height + y ? respawnCell : -1;
            int scoreBoard = server.csvFiles.GetBlockNumber("ScoreBoard", 520);
            int board = -1;
            foreach (KeyValuePair<int, BSONObject> item in world.worldItems)
            {
                if (item.Value["blockType"].int32Value == scoreBoard)
                {
                    board = item.Key;
                }
            }
            if (board < 0 || !world.IsInWorld(x, y))
            {
                return;
            }
            if (x == world.spawnX && y == world.spawnY)
            {
                raceDeaths = 0;
                raceStart = DateTime.UtcNow;
                return;
            }
            if (raceStart == null || respawnCell >= 0 || world.blocks[x, y] != server.csvFiles.GetBlockNumber("CheckPoint", 292))
            {
                return;
            }
            double time = Math.Round((DateTime.UtcNow - raceStart.Value).TotalMilliseconds);
            raceStart = null;
            List<BSONValue> scores = new List<BSONValue>((IEnumerable<BSONValue>)world.raceScores)
            {
                new BSONObject { ["userId"] = player.userId, ["raceTimeInMilliseconds"] = time, ["deaths"] = raceDeaths }
            };
            scores.Sort((a, b) => a["raceTimeInMilliseconds"].doubleValue.CompareTo(b["raceTimeInMilliseconds"].doubleValue));
            world.raceScores.Clear();
            scores.ForEach(world.raceScores.Add);
            server.SendToWorld(world, new BSONObject
            {
                ["ID"] = "RaceFinished",
                ["UserID"] = player.userId,
                ["raceTimeInMilliseconds"] = time,
                ["RaceScores"] = world.raceScores,
                ["x"] = board / ServerWorld.Height,
                ["y"] = board % ServerWorld.Height
            }, null);
        }

        private void HandleHitOtherPlayer(BSONObject m)
        {
            PassOn(m);
            ServerPlayer target = server.FindPlayerById(m["TargetUserID"].stringValue);
            if (player.world != null && target != null && target.session == null && target.world == player.world)
            {
                server.SendToWorld(player.world, new BSONObject { ["ID"] = "GotHitOtherPlayer", ["UserID"] = target.userId, ["TargetUserID"] = player.userId }, target);
                server.BattleHit(player.world, player, target);
            }
        }

        // This player took the striker's hit.
        private void HandleGotHitOtherPlayer(BSONObject m)
        {
            ServerPlayer striker = server.FindPlayerById(m["TargetUserID"].stringValue);
            PassOn(m);
            if (player.world != null && striker != null)
            {
                server.BattleHit(player.world, striker, player);
            }
        }

        // A gift box punched in an event or a nether round gives its items.
        private bool OpenEventGiftBox(ServerWorld world, int x, int y)
        {
            BSONObject box;
            WorldEvent worldEvent;
            server.worldEvents.TryGetValue(world, out worldEvent);
            if ((worldEvent == null && !server.netherRounds.ContainsKey(world)) || !server.IsGiftBox(world.blocks[x, y])
                || !world.worldItems.TryGetValue(x * ServerWorld.Height + y, out box) || !box.ContainsKey("itemAmount") || box["itemAmount"].int32Value <= 0)
            {
                return false;
            }
            int key = box["itemInventoryKeyAsInt"].int32Value;
            int amount = Math.Min(box["itemAmount"].int32Value, Math.Max(1, box.ContainsKey("takeAmount") ? box["takeAmount"].int32Value : 1));
            box["itemAmount"] = box["itemAmount"].int32Value - amount;
            player.AddItem(key, amount);
            if (worldEvent != null && worldEvent.type == GameServer.HalloweenTowerEvent && worldEvent.data.Count > 0 && y > worldEvent.data[0])
            {
                worldEvent.finished.Add(player);
            }
            Send(new BSONObject
            {
                ["ID"] = "EventGiftBoxAccessed", ["x"] = x, ["y"] = y, ["CollectableIDKey"] = 0, ["BlockTypeKey"] = key & 0xFFFFFF,
                ["AmountKey"] = amount, ["InventoryTypeKey"] = key >> 24, ["PosXKey"] = (double)x, ["PosYKey"] = (double)y, ["IsGemKey"] = false, ["GemType"] = 0
            });
            server.SendToWorld(world, new BSONObject { ["ID"] = "WorldItemUpdate", ["x"] = x, ["y"] = y, ["WorldItemBase"] = box }, null);
            return true;
        }

        // A collectable picked up in a nether round: a key or a treasure.
        private void NetherCollected(ServerWorld world, BSONObject collectable)
        {
            NetherRound round;
            if (!server.netherRounds.TryGetValue(world, out round))
            {
                return;
            }
            int blockType = collectable["BlockTypeKey"].int32Value;
            if (blockType == server.csvFiles.GetBlockNumber("NetherKey", 385))
            {
                server.TellNetherEvent(world, GameServer.NetherKey, player, ++round.keys, round.totalKeys);
            }
            else if (blockType == server.csvFiles.GetBlockNumber("NetherTreasure", 387))
            {
                server.TellNetherEvent(world, GameServer.NetherTreasure, player, collectable["AmountKey"].int32Value, 0);
            }
        }
    }
}
