// Stand-in for the game server's handling of a player's hits on AI enemies: the hit goes to the
// others in the world to show (with the hitter's weapon); the hit that takes the enemy's last hit
// point kills it (GameServer.Enemies.cs) and it drops its gems where it stood.
using Kernys.Bson;

namespace LocalGameServer
{
    internal partial class ClientSession
    {
        // AnimationHotSpots.TopArmItem: what the player holds.
        private const int TopArmItemHotSpot = 27;

        private void HandleHitAIEnemy(BSONObject m)
        {
            ServerWorld world = player.world;
            ServerEnemy enemy;
            if (world == null || !server.enemies.ContainsKey(world)
                || (enemy = server.enemies[world].Find(e => e.id == m["AIEnemyID"].int32Value)) == null)
            {
                return;
            }
            int topArm;
            player.hotSpots.TryGetValue(TopArmItemHotSpot, out topArm);
            m["TopArmBlockType"] = topArm;
            PassOn(m);
            bool killed = server.HitEnemy(world, enemy);
            if (killed && server.netherRounds.ContainsKey(world))
            {
                server.TellNetherEvent(world, GameServer.NetherKill, player, server.enemyGemDrop, 0);
            }
            if (killed && server.enemyGemDrop > 0)
            {
                BSONObject gems = world.AddCollectable(0, server.enemyGemDrop, 0, System.Math.Round(enemy.x), System.Math.Round(enemy.y));
                gems["IsGemKey"] = true;
                BSONObject newCollectable = new BSONObject { ["ID"] = "NewCollectable" };
                foreach (System.Collections.Generic.KeyValuePair<string, BSONValue> field in gems)
                {
                    newCollectable[field.Key] = field.Value;
                }
                server.SendToWorld(world, newCollectable, null);
            }
        }
    }
}
