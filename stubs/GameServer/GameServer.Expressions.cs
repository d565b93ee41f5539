// Stand-in for the game server: the host's view of the players' expressions (the face last shown,
// the body animation, the expressions bought and on the belt) and a bot showing a face expression
// to the others in its world.
using System.Collections.Generic;
using Kernys.Bson;

namespace LocalGameServer
{
    public partial class GameServer
    {
        // The bot shows the face expression (AnimationNames number) to the others in its world.
        public void BotShowsExpression(string botName, int animation)
        {
            lock (stateLock)
            {
                ServerPlayer bot = GetBot(botName);
                bot.faceAnimation = animation;
                SendToWorld(bot.world, new BSONObject { ["ID"] = "ShowFaceAnimation", ["UserID"] = bot.userId, ["AnimationNames"] = animation }, bot);
            }
        }

        // What the others see of the player: the face expression last shown and the animation of
        // their last position (AnimationNames numbers).
        public (int face, int animation) GetShownExpressions(string cognitoId)
        {
            lock (stateLock)
            {
                ServerPlayer player = GetOrCreatePlayer(cognitoId);
                return (player.faceAnimation, player.animation);
            }
        }

        public List<int> GetBoughtExpressions(string cognitoId)
        {
            lock (stateLock)
            {
                return new List<int>(GetOrCreatePlayer(cognitoId).boughtExpressions);
            }
        }

        // The player's expression belt as last saved (null: the game's default).
        public List<int> GetExpressionBelt(string cognitoId)
        {
            lock (stateLock)
            {
                List<int> belt = GetOrCreatePlayer(cognitoId).expressions;
                return belt != null ? new List<int>(belt) : null;
            }
        }
    }
}
