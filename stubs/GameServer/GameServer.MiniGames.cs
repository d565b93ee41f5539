// Stand-in for the game server: the host's side of the mini-games and score boards — how the fossil
// puzzle is dealt, where a player's puzzle stands, and a world's race and battle results.
using System.Collections.Generic;
using Kernys.Bson;

namespace LocalGameServer
{
    public partial class GameServer
    {
        // Legal moves the puzzle is shuffled by, and the seconds a game lasts.
        public int miniGameShuffleMoves = 30;
        public int miniGameSeconds = 120;

        // Battle kills and deaths by world and user id.
        internal readonly Dictionary<ServerWorld, Dictionary<string, (int kills, int deaths)>> battleScores = new Dictionary<ServerWorld, Dictionary<string, (int kills, int deaths)>>();

        // The slot at each grid index of the player's running puzzle (null: none).
        public int[] GetMiniGamePuzzle(string cognitoId)
        {
            lock (stateLock)
            {
                ServerPlayer player;
                return playersByCognitoId.TryGetValue(cognitoId, out player) && player.session != null && player.session.puzzle != null
                    ? (int[])player.session.puzzle.Clone() : null;
            }
        }

        // A racer's result on the world's score board.
        public void AddRaceScore(string worldName, string userId, double raceTimeInMilliseconds, int deaths)
        {
            lock (stateLock)
            {
                GetOrCreateWorld(worldName.ToUpperInvariant()).raceScores.Add(new BSONObject
                {
                    ["userId"] = userId,
                    ["raceTimeInMilliseconds"] = raceTimeInMilliseconds,
                    ["deaths"] = deaths
                });
            }
        }
    }
}
