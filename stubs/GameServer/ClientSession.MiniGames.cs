// Stand-in for the game server's mini-games and score boards. The fossil puzzle: a 3x3 sliding
// puzzle (MiniGameData: the slot at each grid index, slot 0 the empty one, solved as 1..8 then 0),
// shuffled by legal moves; the fossil is taken at the start, a fossil piece is the prize for the
// solved puzzle, and bone dust makes up for a game given up or out of time. The score boards: the
// world's race results with the racers' names and player data, and its battle kills and deaths.
using System.Collections.Generic;
using Kernys.Bson;

namespace LocalGameServer
{
    internal partial class ClientSession
    {
        // MiniGameActionResult numbers.
        private const int MiniGameCancelled = 1, MiniGameInvalidAction = 3, MiniGameOutOfTime = 4;
        private const int BoneDustRefund = 10;
        private static readonly int[] solvedPuzzle = { 1, 2, 3, 4, 5, 6, 7, 8, 0 };
        private static readonly string[] fossilPieces = { "FossilTRexPart1", "FossilAngelPart1", "FossilAlligatorPart1" };

        // The running puzzle (null: none) and its clock.
        internal int[] puzzle;
        private System.Threading.Timer puzzleTimer;

        // The fossil goes; the puzzle comes shuffled, the game's seconds after its slots.
        private void HandleStartMiniGame(BSONObject m)
        {
            int fossilKey = m["InventoryKey"].int32Value;
            player.AddItem(fossilKey, -1);
            puzzle = (int[])solvedPuzzle.Clone();
            int empty = puzzle.Length - 1, previous = -1;
            for (int i = 0; i < server.miniGameShuffleMoves; i++)
            {
                List<int> moves = PuzzleNeighbours(empty);
                moves.Remove(previous);
                int next = moves[random.Next(moves.Count)];
                puzzle[empty] = puzzle[next];
                puzzle[next] = 0;
                previous = empty;
                empty = next;
            }
            List<int> data = new List<int>(puzzle) { server.miniGameSeconds };
            Send(new BSONObject { ["ID"] = "StartMiniGame", ["InventoryKey"] = fossilKey, ["MiniGameData"] = data });
            int[] game = puzzle;
            puzzleTimer = new System.Threading.Timer(state =>
            {
                lock (server.stateLock)
                {
                    if (puzzle == game)
                    {
                        StopPuzzle(MiniGameOutOfTime);
                    }
                }
            }, null, server.miniGameSeconds * 1000, System.Threading.Timeout.Infinite);
        }

        // The slot at the grid index slides into the empty place next to it; the solved puzzle gives its prize.
        private void HandleMiniGameAction(BSONObject m)
        {
            if (puzzle == null)
            {
                return;
            }
            int index = m["MiniGameData"].int32Value;
            int empty = System.Array.IndexOf(puzzle, 0);
            BSONObject answer = new BSONObject { ["ID"] = "MiniGameAction" };
            if (!PuzzleNeighbours(empty).Contains(index))
            {
                answer["ErrorReason"] = MiniGameInvalidAction;
            }
            else
            {
                puzzle[empty] = puzzle[index];
                puzzle[index] = 0;
            }
            answer["MiniGameData"] = new List<int>(puzzle);
            if (System.Linq.Enumerable.SequenceEqual(puzzle, solvedPuzzle))
            {
                int prize = server.csvFiles.GetBlockNumber(fossilPieces[random.Next(fossilPieces.Length)], 327);
                int prizeKey = prize | (server.csvFiles.GetInventoryItemType(prize) << 24);
                player.AddItem(prizeKey, 1);
                answer["InventoryKey"] = prizeKey;
                EndPuzzle();
            }
            Send(answer);
        }

        // A lost game: the bone dust instead of the fossil.
        private void StopPuzzle(int result)
        {
            int boneDustKey = server.csvFiles.GetBlockNumber("BoneDust", 21) | (CurrencyInventoryItemType << 24);
            player.AddItem(boneDustKey, BoneDustRefund);
            EndPuzzle();
            Send(new BSONObject { ["ID"] = "StopMiniGame", ["InventoryKey"] = boneDustKey, ["MiniGameAction"] = result, ["Amount"] = BoneDustRefund });
        }

        private void EndPuzzle()
        {
            puzzle = null;
            puzzleTimer?.Dispose();
            puzzleTimer = null;
        }

        // PlayerData.InventoryItemType.Currency
        private const int CurrencyInventoryItemType = 13;

        private static List<int> PuzzleNeighbours(int index)
        {
            List<int> neighbours = new List<int>();
            if (index % 3 > 0) neighbours.Add(index - 1);
            if (index % 3 < 2) neighbours.Add(index + 1);
            if (index >= 3) neighbours.Add(index - 3);
            if (index < 6) neighbours.Add(index + 3);
            return neighbours;
        }

        private void SendScoreBoardData()
        {
            List<string> ids = new List<string>();
            List<string> names = new List<string>();
            if (player.world != null)
            {
                foreach (BSONValue score in player.world.raceScores)
                {
                    string userId = score["userId"].stringValue;
                    ServerPlayer racer = server.FindPlayerById(userId);
                    ids.Add(userId);
                    names.Add(racer != null ? racer.name : userId);
                }
            }
            Send(new BSONObject { ["ID"] = "GetScoreBoardData", ["ScoreBoardIDs"] = ids, ["ScoreBoardNames"] = names, ["PlayerDatas"] = GetPlayerDatas(ids) });
        }

        private void SendBattleScoreBoardData()
        {
            List<string> ids = new List<string>();
            List<int> kills = new List<int>();
            List<int> deaths = new List<int>();
            Dictionary<string, (int kills, int deaths)> scores;
            if (player.world != null && server.battleScores.TryGetValue(player.world, out scores))
            {
                foreach (KeyValuePair<string, (int kills, int deaths)> score in scores)
                {
                    ids.Add(score.Key);
                    kills.Add(score.Value.kills);
                    deaths.Add(score.Value.deaths);
                }
            }
            Send(new BSONObject { ["ID"] = "GetBattleScoreBoardData", ["ScoreBoardIDs"] = ids, ["Kills"] = kills, ["Deaths"] = deaths });
        }
    }
}
