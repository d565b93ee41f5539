// Stand-in for the game server's handling of expressions: an expression bought with gems at the
// price the facial expressions data file gives it (name, XP level, kind, price), the player's
// expression belt and the expressions the player has seen, kept for their next player data.
using System.Collections.Generic;
using System.IO;
using Kernys.Bson;

namespace LocalGameServer
{
    internal partial class ClientSession
    {
        // UseResult.NotSuffiecientGems, the reason of a refused purchase.
        private const int NotSufficientGems = 0;

        // The AnimationNames numbers of the expressions in the data file, by name.
        private static readonly Dictionary<string, int> expressionNumbers = new Dictionary<string, int>
        {
            ["Wave"] = 22, ["Applause"] = 24, ["ThumbsUp"] = 25, ["PointForward"] = 26, ["Dunno"] = 27,
            ["JollyArms"] = 32, ["RockRock"] = 33, ["Wink"] = 35,
            ["FaceContent"] = 37, ["FaceHappy"] = 39, ["FaceSad"] = 41, ["FaceAngry"] = 43, ["FaceSurprised"] = 47,
            ["FaceSuspicious"] = 49, ["FaceSerious"] = 51, ["FaceVicious"] = 53, ["FaceTired"] = 55, ["FaceLaugh"] = 64
        };

        private void HandleBuyExpression(int expression)
        {
            int price = -1;
            foreach (string line in File.ReadAllLines(Path.Combine(server.csvFolder, "ocsvcache_facialexpressions.txt")))
            {
                string[] fields = line.Split(',');
                int number;
                if (fields.Length >= 4 && expressionNumbers.TryGetValue(fields[0], out number) && number == expression)
                {
                    price = int.Parse(fields[3]);
                }
            }
            if (price < 0 || player.boughtExpressions.Contains(expression))
            {
                Send(new BSONObject { ["ID"] = "BuyExpression" });
                return;
            }
            if (player.gems < price)
            {
                Send(new BSONObject { ["ID"] = "BuyExpression", ["ErrorReason"] = NotSufficientGems });
                return;
            }
            player.gems -= price;
            player.boughtExpressions.Add(expression);
            Send(new BSONObject { ["ID"] = "BuyExpression", ["PaymentSuccessfull"] = true });
        }
    }
}
