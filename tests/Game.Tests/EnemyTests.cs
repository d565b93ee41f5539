// AI enemies from the start: a world's spawner brings an enemy that the server sends as AI
// packets; it walks its floor on both sides, hurts the player it touches, and dies under the
// player's hits, dropping gems; the spawner then brings the next one.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class EnemyTests
{
    const string WorldName = "ENEMYWORLD";

    static WorldController Controller => ControllerHelper.worldController;

    static bool InWorld()
    {
        return ControllerHelper.networkClient != null && ControllerHelper.networkClient.playerConnectionStatus == PlayerConnectionStatus.InRoom
            && Controller != null && Controller.player != null && Controller.player.gameObject.activeInHierarchy
            && Controller.player.GetComponent<Prime31.CharacterController2D>().isGrounded;
    }

    static AIEnemyMonoBehaviourBase TheEnemy() => Controller.aiEnemyMonoBehaviours.Values.FirstOrDefault();

    // A finger tapping the enemy where the main camera shows it.
    static void Strike(Start start, AIEnemyMonoBehaviourBase enemy)
    {
        Vector3 screen = ControllerHelper.mainCamera.WorldToScreenPoint(enemy.GetAIEnemyCenterPoint());
        InputHost.Press(0, new Vector2(screen.x, screen.y));
        start.RunUntil(() => false, 0.1f);
        InputHost.Release(0);
        start.RunUntil(() => false, 0.3f);
    }

    [Fact]
    public void AnEnemyWalksToThePlayerHurtsItAndDiesUnderItsHits()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            var (x, y) = server.GetSpawnPoint(WorldName);
            // The spawner hangs above the floor its enemy walks.
            server.PutEnemySpawner(WorldName, x + 4, y + 2, (int)AIEnemyType.FlameBallGround, LocalGameServer.GameServer.EnemyDirectionLeft, 0, -2);
            server.enemyRespawnSeconds = 1f;
            Assert.True(start.RunUntil(InWorld, 20f), "player not in the world");

            // The spawner's enemy comes, walking left towards the player.
            Assert.True(start.RunUntil(() => TheEnemy() != null, 3f), "no enemy");
            var enemy = TheEnemy();
            Assert.Equal(AIEnemyType.FlameBallGround, enemy.GetAIBase().GetEnemyType());
            float from = enemy.transform.position.x;
            start.RunUntil(() => false, 0.5f);
            Assert.True(enemy.transform.position.x < from, "enemy not walking left");
            Assert.Equal(AIEnemyAnimationAnimationNames.Walk, enemy.GetCurrentAnimation());

            // Touching the player hurts it.
            var player = Controller.player;
            Assert.True(start.RunUntil(() => player.myPlayerData.health < ConfigData.playerHitPoints, 5f), "player not hurt");

            // Hits until the server says it died: it plays its dying and is gone, its gems lie there.
            int strikes = 0;
            while (Controller.aiEnemyMonoBehaviours.Count > 0 && enemy.GetAIBase() != null && enemy.GetAIBase().IsAlive() && strikes < 10)
            {
                Strike(start, enemy);
                strikes++;
            }
            Assert.Equal(server.enemyHitPoints, strikes);
            Assert.True(start.RunUntil(() => Controller.aiEnemyMonoBehaviours.Count == 0, 2f), "dead enemy not gone");
            Assert.Empty(server.GetEnemies(WorldName));
            Assert.True(start.RunUntil(() => Controller.world.collectables.Any(c => c.isGem), 2f), "no gems dropped");

            // A while later the spawner brings the next one.
            Assert.True(start.RunUntil(() => TheEnemy() != null, 3f), "no new enemy");
            Assert.NotEqual(enemy.GetInstanceID(), TheEnemy().GetInstanceID());
        }
    }

    [Fact]
    public void EnemiesTurnAtWallsAndLedgesAndFollowTheServersWalk()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            var (x, y) = server.GetSpawnPoint(WorldName);
            // A wall on the right of the spawner, a hole two blocks on its left.
            server.PutEnemySpawner(WorldName, x + 6, y + 2, (int)AIEnemyType.FlameBallGround, LocalGameServer.GameServer.EnemyDirectionRight, 0, -2);
            server.PutBlock(WorldName, x + 8, y, (int)World.BlockType.SoilBlock);
            server.PutBlock(WorldName, x + 3, y - 1, 0);
            Assert.True(start.RunUntil(InWorld, 20f));
            Assert.True(start.RunUntil(() => TheEnemy() != null, 3f), "no enemy");
            var enemy = TheEnemy();

            // Back and forth between the wall and the hole, here and on the server.
            float left = float.MaxValue, right = float.MinValue;
            bool turnedLeft = false, turnedRight = false;
            start.RunUntil(() =>
            {
                float at = enemy.transform.position.x / ConfigData.tileSizeX;
                left = Math.Min(left, at);
                right = Math.Max(right, at);
                turnedLeft |= enemy.GetAIBase().GetVelocityX() < 0f;
                turnedRight |= turnedLeft && enemy.GetAIBase().GetVelocityX() > 0f;
                return false;
            }, 5f);
            Assert.True(turnedLeft && turnedRight, "did not turn at both ends");
            Assert.InRange(right, x + 6.5f, x + 7.05f);
            Assert.InRange(left, x + 3.95f, x + 4.5f);
            var onServer = server.GetEnemies(WorldName).Single();
            Assert.InRange(onServer.x, x + 4f, x + 7f);
            Assert.InRange(enemy.transform.position.x / ConfigData.tileSizeX - onServer.x, -0.6f, 0.6f);
        }
    }

    [Fact]
    public void ABehaviourTypeUpdateIsReadBackAsOne()
    {
        var sent = new AIPacketBehaviorTypeUpdate(7, 1234L, (short)AIBehaviorType.PingPong);
        var read = AIPacketCreator.LoadAIPacketBSON(AIPacketCreator.CreateAIPacketBSON(sent), out AICommand command);
        Assert.Equal(AICommand.UpdateBehaviorType, command);
        Assert.Equal((short)AIBehaviorType.PingPong, ((AIPacketBehaviorTypeUpdate)read).GetBehaviorTypeIndex());
    }

    [Fact]
    public void AStrikeTakesOnlyAMortalEnemyNearIt()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            var (x, y) = server.GetSpawnPoint(WorldName);
            // The test blob has no hurt model of its own: it is immortal.
            server.PutEnemySpawner(WorldName, x + 6, y + 2, (int)AIEnemyType.TestBlob, LocalGameServer.GameServer.EnemyDirectionRight, 0, -2);
            Assert.True(start.RunUntil(InWorld, 20f));
            Assert.True(start.RunUntil(() => TheEnemy() != null, 3f), "no enemy");
            var blob = TheEnemy();

            Strike(start, blob);
            var player = Controller.player;
            Assert.False(AIEnemies.HitAIEnemy(0f, player.transform.position, player.GetPlayerMapPoint(), player.GetTopArmBlockType()));
            start.RunUntil(() => false, 0.5f);
            Assert.Equal(server.enemyHitPoints, server.GetEnemies(WorldName).Single().hitPoints);
        }
    }

    [Fact]
    public void EveryKindOfEnemyComesWithItsOwnScriptAndBehaviour()
    {
        using (var start = new Start(WorldName))
        {
            var server = start.Host.GameServer;
            var (x, y) = server.GetSpawnPoint(WorldName);
            var kinds = new (AIEnemyType type, Type script, AIBehaviorType behaviour)[]
            {
                (AIEnemyType.FlameBallAir, typeof(FlameBallAirMonoBehaviour), AIBehaviorType.PingPong),
                (AIEnemyType.FlameBallCharging, typeof(FlameBallChargingMonoBehaviour), AIBehaviorType.StandAndGuard),
                (AIEnemyType.ArmoredWalkerCharge, typeof(ArmoredWalkerChargeMonoBehaviour), AIBehaviorType.Patrol),
                (AIEnemyType.RobeCaster, typeof(RobeCasterMonoBehaviour), AIBehaviorType.AimingSpellCaster),
                (AIEnemyType.TentacleShooter, typeof(TentacleShooterMonoBehaviour), AIBehaviorType.HorizontalShooter),
                (AIEnemyType.StaffCaster, typeof(StaffCasterMonoBehaviour), AIBehaviorType.MultiSpellCaster),
                (AIEnemyType.Wraith, typeof(WraithMonoBehaviour), AIBehaviorType.GuardHomingNonColliding),
            };
            for (int i = 0; i < kinds.Length; i++)
            {
                server.PutEnemySpawner(WorldName, x - 20 + i * 6, y + 3, (int)kinds[i].type, LocalGameServer.GameServer.EnemyDirectionRight, 0, -3);
            }
            int errors = 0;
            Action<string, LogType> record = (text, type) => { if (type != LogType.Log) errors++; };
            EngineHost.LogReceived += record;
            try
            {
                Assert.True(start.RunUntil(() => InWorld() && Controller.aiEnemyMonoBehaviours.Count == kinds.Length, 20f), "not all enemies came");
                start.RunUntil(() => false, 1f);
                foreach (var kind in kinds)
                {
                    var enemy = Controller.aiEnemyMonoBehaviours.Values.Single(e => e.GetAIBase().GetEnemyType() == kind.type);
                    Assert.IsType(kind.script, enemy);
                    Assert.Equal(kind.behaviour, enemy.GetAIBase().GetCurrentAIBehaviorType());
                    Assert.NotEqual(AIEnemyAnimationAnimationNames.None, enemy.GetCurrentAnimation());
                }
                Assert.Equal(0, errors);
            }
            finally
            {
                EngineHost.LogReceived -= record;
            }
        }
    }
}
