// Stand-in for the game server: a copy of what the server keeps of a player, for the start's checks.
namespace LocalGameServer
{
    public partial class GameServer
    {
        // What the server keeps of the player with this identity (null: none yet).
        public PlayerView GetPlayer(string cognitoId)
        {
            lock (stateLock)
            {
                ServerPlayer player;
                return playersByCognitoId.TryGetValue(cognitoId, out player) ? new PlayerView(player) : null;
            }
        }
    }

    public sealed class PlayerView
    {
        public readonly string name;
        public readonly int tutorialState, gender, countryCode, skinColorIndex, inventorySlots;

        internal PlayerView(ServerPlayer player)
        {
            name = player.name;
            tutorialState = player.tutorialState;
            gender = player.gender;
            countryCode = player.countryCode;
            skinColorIndex = player.skinColorIndex;
            inventorySlots = player.inventorySlots;
        }
    }
}
