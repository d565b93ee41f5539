// Stand-in for the game server's AI enemies: a world's spawners (AIEnemySpawnerBasic world items:
// possibleAIEnemyTypes with their shuffle bag weights and directions, offsetX and offsetY) bring an
// enemy each into the world while players are in it. A walker walks its floor, turning at walls and
// ledges. The players get the enemies as AI packets (AIPacketCreator's bytes, little-endian, floats
// as fixed point x256): Spawn when one comes or a player enters, Sync every second, Death when the
// players' hits take its last hit point. A dead enemy drops gems and its spawner brings a new one a
// while later. The host seeds spawners and reads the enemies.
using System;
using System.Collections.Generic;
using System.Threading;
using Kernys.Bson;

namespace LocalGameServer
{
    internal class ServerEnemy
    {
        public int id;
        public int type;
        public int direction;
        public float x, y, velocityX, totalMoveDistance;
        public int hitPoints;
        // The spawner's map point (x * Height + y).
        public int spawnerCell;
        public long behaviorStartTicks;
    }

    public partial class GameServer
    {
        // AICommand, AIEnemyDirection and AIBehaviorType numbers.
        private const short AICommandSpawn = 1, AICommandDeath = 3, AICommandSync = 4;
        public const int EnemyDirectionRight = 2, EnemyDirectionLeft = 4;
        private const short BehaviorWalk = 2;
        private const float EnemyTickSeconds = 0.1f, EnemySyncSeconds = 1f;

        // What an enemy takes and gives: hits to die, Gem1s it drops, seconds until its spawner brings a new one.
        public int enemyHitPoints = 3;
        public int enemyGemDrop = 1;
        public float enemyRespawnSeconds = 10f;

        // The walkers' speeds in blocks a second by AIEnemyType (TestBlob, FlameBallGround), as the
        // client's enemies walk; the others stand where they came.
        private static readonly Dictionary<int, float> walkSpeeds = new Dictionary<int, float> { { 1, 2.3f }, { 2, 1.4f } };

        internal readonly Dictionary<ServerWorld, List<ServerEnemy>> enemies = new Dictionary<ServerWorld, List<ServerEnemy>>();
        // When a spawner whose enemy died may bring the next one, by world and spawner map point.
        private readonly Dictionary<ServerWorld, Dictionary<int, DateTime>> spawnerReadyTimes = new Dictionary<ServerWorld, Dictionary<int, DateTime>>();
        private int nextEnemyId = 1;
        private Timer enemyTimer;
        private float enemySyncCounter;

        // A spawner of one enemy type facing the direction (EnemyDirectionRight / Left), the enemy
        // coming at its map point plus the offset.
        public void PutEnemySpawner(string worldName, int x, int y, int enemyType, int direction, int offsetX = 0, int offsetY = 0)
        {
            lock (stateLock)
            {
                ServerWorld world = GetOrCreateWorld(worldName.ToUpperInvariant());
                world.SetBlock(x, y, EnemySpawnerBlock);
                world.blockHitsLeft[x, y] = csvFiles.GetHitsRequired(EnemySpawnerBlock);
                BSONObject item = world.worldItems[x * ServerWorld.Height + y];
                item["possibleAIEnemyTypes"] = new List<int> { enemyType };
                item["aiEnemyTypesShuffleBagValue"] = new List<int> { 1 };
                item["aiEnemyDirections"] = new List<int> { direction };
                item["offsetX"] = offsetX;
                item["offsetY"] = offsetY;
            }
        }

        // The enemies in a world: id, map position and hit points left.
        public (int id, float x, float y, int hitPoints)[] GetEnemies(string worldName)
        {
            lock (stateLock)
            {
                ServerWorld world;
                List<ServerEnemy> list;
                if (!worlds.TryGetValue(worldName.ToUpperInvariant(), out world) || !enemies.TryGetValue(world, out list))
                {
                    return new (int, float, float, int)[0];
                }
                return list.ConvertAll(e => (e.id, e.x, e.y, e.hitPoints)).ToArray();
            }
        }

        private int EnemySpawnerBlock => csvFiles.GetBlockNumber("AIEnemySpawnerBasic", 263);

        private List<ServerEnemy> GetEnemyList(ServerWorld world)
        {
            List<ServerEnemy> list;
            if (!enemies.TryGetValue(world, out list))
            {
                enemies[world] = list = new List<ServerEnemy>();
                spawnerReadyTimes[world] = new Dictionary<int, DateTime>();
            }
            return list;
        }

        // A player came into the world: the enemies already there, then the ones its spawners bring now.
        internal void EnemiesForNewPlayer(ServerWorld world, ClientSession session)
        {
            foreach (ServerEnemy enemy in GetEnemyList(world))
            {
                session.Send(SpawnPacket(enemy));
            }
            SpawnEnemies(world);
            if (enemyTimer == null)
            {
                int period = (int)(EnemyTickSeconds * 1000f);
                enemyTimer = new Timer(EnemyTick, null, period, period);
            }
        }

        // Every spawner without an enemy brings one, once the time after its last one's death is over.
        private void SpawnEnemies(ServerWorld world)
        {
            List<ServerEnemy> list = GetEnemyList(world);
            Dictionary<int, DateTime> readyTimes = spawnerReadyTimes[world];
            foreach (KeyValuePair<int, BSONObject> item in world.worldItems)
            {
                BSONObject spawner = item.Value;
                DateTime readyTime;
                if (spawner["blockType"].int32Value != EnemySpawnerBlock || !spawner.ContainsKey("possibleAIEnemyTypes")
                    || list.Exists(e => e.spawnerCell == item.Key)
                    || (readyTimes.TryGetValue(item.Key, out readyTime) && readyTime > DateTime.UtcNow))
                {
                    continue;
                }
                List<int> types = spawner["possibleAIEnemyTypes"].int32ListValue;
                List<int> weights = spawner["aiEnemyTypesShuffleBagValue"].int32ListValue;
                List<int> directions = spawner["aiEnemyDirections"].int32ListValue;
                int index = PickWeighted(weights, types.Count);
                if (index < 0)
                {
                    continue;
                }
                int direction = index < directions.Count ? directions[index] : EnemyDirectionRight;
                float speed;
                walkSpeeds.TryGetValue(types[index], out speed);
                ServerEnemy enemy = new ServerEnemy
                {
                    id = nextEnemyId++,
                    type = types[index],
                    direction = direction,
                    x = item.Key / ServerWorld.Height + spawner["offsetX"].int32Value,
                    y = item.Key % ServerWorld.Height + spawner["offsetY"].int32Value,
                    velocityX = direction == EnemyDirectionLeft ? -speed : speed,
                    hitPoints = enemyHitPoints,
                    spawnerCell = item.Key,
                    behaviorStartTicks = DateTime.UtcNow.Ticks
                };
                list.Add(enemy);
                SendToWorld(world, SpawnPacket(enemy), null);
                Log("enemy " + enemy.id + " (type " + enemy.type + ") came into " + world.name + " at " + enemy.x + ", " + enemy.y);
            }
        }

        private int PickWeighted(List<int> weights, int count)
        {
            int total = 0;
            for (int i = 0; i < count; i++)
            {
                total += i < weights.Count ? Math.Max(0, weights[i]) : 0;
            }
            if (total == 0)
            {
                return count > 0 ? 0 : -1;
            }
            int pick = enemyRandom.Next(total);
            for (int i = 0; i < count; i++)
            {
                pick -= i < weights.Count ? Math.Max(0, weights[i]) : 0;
                if (pick < 0)
                {
                    return i;
                }
            }
            return count - 1;
        }

        private readonly Random enemyRandom = new Random();

        // A hit on the enemy: true when it took its last hit point, and it is then gone from the world.
        internal bool HitEnemy(ServerWorld world, ServerEnemy enemy)
        {
            enemy.hitPoints--;
            if (enemy.hitPoints > 0)
            {
                return false;
            }
            GetEnemyList(world).Remove(enemy);
            spawnerReadyTimes[world][enemy.spawnerCell] = DateTime.UtcNow.AddSeconds(enemyRespawnSeconds);
            SendToWorld(world, AIPacket(enemy.id, AICommandDeath, 0), null);
            Log("enemy " + enemy.id + " died in " + world.name);
            return true;
        }

        private void EnemyTick(object state)
        {
            lock (stateLock)
            {
                if (!running)
                {
                    enemyTimer.Dispose();
                    return;
                }
                enemySyncCounter += EnemyTickSeconds;
                bool sync = enemySyncCounter >= EnemySyncSeconds;
                if (sync)
                {
                    enemySyncCounter = 0f;
                }
                foreach (ServerWorld world in worlds.Values)
                {
                    if (world.players.Count == 0 || !enemies.ContainsKey(world))
                    {
                        continue;
                    }
                    SpawnEnemies(world);
                    foreach (ServerEnemy enemy in enemies[world])
                    {
                        if (enemy.velocityX == 0f)
                        {
                            continue;
                        }
                        Walk(world, enemy, EnemyTickSeconds);
                        if (sync)
                        {
                            SendToWorld(world, SyncPacket(enemy), null);
                        }
                    }
                }
            }
        }

        // On along its floor; a wall or a ledge ahead turns it.
        private void Walk(ServerWorld world, ServerEnemy enemy, float seconds)
        {
            float next = enemy.x + enemy.velocityX * seconds;
            int y = (int)enemy.y;
            int cell = enemy.velocityX > 0f ? (int)Math.Ceiling(next) : (int)Math.Floor(next);
            if (!IsWalkable(world, cell, y))
            {
                next = enemy.velocityX > 0f ? cell - 1 : cell + 1;
                enemy.velocityX = -enemy.velocityX;
            }
            enemy.totalMoveDistance += Math.Abs(next - enemy.x);
            enemy.x = next;
        }

        private bool IsWalkable(ServerWorld world, int x, int y)
        {
            return world.IsInWorld(x, y) && y > 0 && !csvFiles.HasCollider(world.blocks[x, y]) && csvFiles.HasCollider(world.blocks[x, y - 1]);
        }

        private BSONObject SpawnPacket(ServerEnemy enemy)
        {
            return AIPacket(enemy.id, AICommandSpawn, 35, (bytes, i) =>
            {
                i = Put(bytes, i, enemy.behaviorStartTicks, 8);
                i = Put(bytes, i, enemy.type, 2);
                bytes[i++] = (byte)enemy.direction;
                i = PutFloat(bytes, i, enemy.x);
                i = PutFloat(bytes, i, enemy.y);
                i = PutFloat(bytes, i, enemy.velocityX);
                i = PutFloat(bytes, i, 0f);
                i = PutFloat(bytes, i, enemy.totalMoveDistance);
                Put(bytes, i, -1, 4);
            });
        }

        // The walk's position, with its velocity and the distance walked as the sync parameters.
        private BSONObject SyncPacket(ServerEnemy enemy)
        {
            return AIPacket(enemy.id, AICommandSync, 11 + 3 * 4, (bytes, i) =>
            {
                i = Put(bytes, i, BehaviorWalk, 2);
                bytes[i++] = 3;
                i = PutFloat(bytes, i, enemy.x);
                i = PutFloat(bytes, i, enemy.y);
                i = PutFloat(bytes, i, enemy.velocityX);
                i = PutFloat(bytes, i, 0f);
                PutFloat(bytes, i, enemy.totalMoveDistance);
            });
        }

        // The packet's header (server time, enemy id, command) and its own bytes.
        private static BSONObject AIPacket(int enemyId, short command, int length, Action<byte[], int> fill = null)
        {
            byte[] bytes = new byte[14 + length];
            int i = Put(bytes, 0, DateTime.UtcNow.Ticks, 8);
            i = Put(bytes, i, enemyId, 4);
            i = Put(bytes, i, command, 2);
            if (fill != null)
            {
                fill(bytes, i);
            }
            return new BSONObject { ["ID"] = "AI", ["AIEnemyData"] = bytes };
        }

        private static int Put(byte[] bytes, int index, long value, int size)
        {
            for (int i = 0; i < size; i++)
            {
                bytes[index++] = (byte)(value >> (i * 8));
            }
            return index;
        }

        private static int PutFloat(byte[] bytes, int index, float value)
        {
            return Put(bytes, index, (int)(value * 256f), 4);
        }
    }
}
