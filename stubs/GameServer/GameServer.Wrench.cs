// Stand-in for the game server: the host's view of world items and locks (the start and tests use
// it): world items and locks laid out before a client comes, and the world values the item settings
// keep.
using System.Collections.Generic;
using Kernys.Bson;

namespace LocalGameServer
{
    public partial class GameServer
    {
        private readonly Dictionary<string, int> worldValues = new Dictionary<string, int>();

        // A block with its world item at a map point; className names the item's record for the
        // block types the client makes no record of by itself.
        public void PutWorldItem(string worldName, int x, int y, int blockType, string className = null)
        {
            lock (stateLock)
            {
                ServerWorld world = GetOrCreateWorld(worldName.ToUpperInvariant());
                world.SetBlock(x, y, blockType);
                world.blockHitsLeft[x, y] = csvFiles.GetHitsRequired(blockType);
                if (className != null)
                {
                    world.worldItems[x * ServerWorld.Height + y]["class"] = className;
                }
            }
        }

        // A value of the world item at a map point (it must be there).
        public void SetWorldItemValue(string worldName, int x, int y, string key, BSONValue value)
        {
            lock (stateLock)
            {
                GetOrCreateWorld(worldName.ToUpperInvariant()).worldItems[x * ServerWorld.Height + y][key] = value;
            }
        }

        // A lock owned by the player with this identity.
        public void PutLock(string worldName, int x, int y, int blockType, string ownerCognitoId)
        {
            lock (stateLock)
            {
                PutWorldItem(worldName, x, y, blockType);
                ServerPlayer owner = GetOrCreatePlayer(ownerCognitoId);
                BSONObject item = GetOrCreateWorld(worldName.ToUpperInvariant()).worldItems[x * ServerWorld.Height + y];
                item["playerWhoOwnsLockId"] = owner.userId;
                item["playerWhoOwnsLockName"] = owner.name;
                item["playersWhoHaveAccessToLock"] = new List<string>();
            }
        }

        // The world item at a map point as the server keeps it, or null.
        public BSONObject GetWorldItem(string worldName, int x, int y)
        {
            lock (stateLock)
            {
                ServerWorld world;
                BSONObject item;
                return worlds.TryGetValue(worldName.ToUpperInvariant(), out world) && world.worldItems.TryGetValue(x * ServerWorld.Height + y, out item)
                    ? SimpleBSON.Load(SimpleBSON.Dump(item)) : null;
            }
        }

        public int GetMusicIndex(string worldName)
        {
            lock (stateLock)
            {
                ServerWorld world;
                return worlds.TryGetValue(worldName.ToUpperInvariant(), out world) ? world.musicIndex : 0;
            }
        }

        // The results on the world's race score board.
        public int GetRaceScoreCount(string worldName)
        {
            lock (stateLock)
            {
                return GetOrCreateWorld(worldName.ToUpperInvariant()).raceScores.Count;
            }
        }

        // A value the world's item settings keep ("PlayerMaxDeathsCount", "Rating <user id>"), 0
        // when never set.
        public int GetWorldValue(string worldName, string key)
        {
            lock (stateLock)
            {
                int value;
                return worldValues.TryGetValue(worldName.ToUpperInvariant() + "/" + key, out value) ? value : 0;
            }
        }

        internal void SetWorldValue(string worldName, string key, int value)
        {
            worldValues[worldName.ToUpperInvariant() + "/" + key] = value;
        }
    }
}
