// Stand-in for the game server: what the start's checks of the main menu set up — a player's gems,
// the worlds a player has visited, and worlds with visitors in.
namespace LocalGameServer
{
    public partial class GameServer
    {
        public void SetGems(string cognitoId, int gems)
        {
            lock (stateLock)
            {
                GetOrCreatePlayer(cognitoId).gems = gems;
            }
        }

        // The world goes first in the player's recently visited list.
        public void AddVisitedWorld(string cognitoId, string worldName)
        {
            lock (stateLock)
            {
                ServerPlayer player = GetOrCreatePlayer(cognitoId);
                GetOrCreateWorld(worldName);
                player.recentWorlds.Remove(worldName);
                player.recentWorlds.Insert(0, worldName);
            }
        }

        // A player of another client standing in the world (it shows among the active worlds).
        public void AddVisitor(string worldName, string visitorName)
        {
            lock (stateLock)
            {
                ServerPlayer visitor = GetOrCreatePlayer("visitor-" + visitorName);
                visitor.name = visitorName;
                ServerWorld world = GetOrCreateWorld(worldName);
                world.players.Add(visitor);
                visitor.world = world;
                visitor.location = worldName;
            }
        }
    }
}
