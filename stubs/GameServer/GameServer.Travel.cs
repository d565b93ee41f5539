// Stand-in for the game server: portals the host puts into a world before a client comes (the
// start and tests use them): a door or vortex portal leading to a world and entry point.
using Kernys.Bson;

namespace LocalGameServer
{
    public partial class GameServer
    {
        // A portal block (World.BlockType number) at the map point, leading to the target world's
        // portal with that entry point id (an empty world: this one; an empty entry point: the
        // world's start); entryPointId is the id other portals name to lead here.
        public void PutPortal(string worldName, int x, int y, int blockType, string targetWorld, string targetEntryPoint, string entryPointId = "", string name = "")
        {
            lock (stateLock)
            {
                ServerWorld world = GetOrCreateWorld(worldName.ToUpperInvariant());
                world.SetBlock(x, y, blockType);
                world.blockHitsLeft[x, y] = csvFiles.GetHitsRequired(blockType);
                BSONObject portal = world.worldItems[x * ServerWorld.Height + y];
                portal["targetWorldID"] = targetWorld;
                portal["targetEntryPointID"] = targetEntryPoint;
                portal["name"] = name;
                portal["entryPointID"] = entryPointId;
                portal["isLocked"] = false;
            }
        }
    }
}
