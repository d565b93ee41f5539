/// <summary>
/// Creates a new, not yet spawned AIBase subclass instance for an enemy type. Callers then call
/// Spawn on it, and any type not listed yields null.
/// </summary>
public static class AIDataFactory
{
    public static AIBase SpawnAIBase(AIEnemyType type)
    {
        switch(type)
        {
            case AIEnemyType.TestBlob:
                return new TestBlob();
            case AIEnemyType.FlameBallGround:
                return new FlameBallGround();
            case AIEnemyType.FlameBallAir:
                return new FlameBallAir();
            case AIEnemyType.FlameBallCharging:
                return new FlameBallCharging();
            case AIEnemyType.ArmoredWalkerCharge:
                return new ArmoredWalkerCharge();
            case AIEnemyType.RobeCaster:
                return new RobeCaster();
            case AIEnemyType.TentacleShooter:
                return new TentacleShooter();
            case AIEnemyType.RobeCasterSpell:
                return new RobeCasterSpell();
            case AIEnemyType.TentacleShooterBullet:
                return new TentacleShooterBullet();
            case AIEnemyType.StaffCaster:
                return new StaffCaster();
            case AIEnemyType.StaffCasterSpell:
                return new StaffCasterSpell();
            case AIEnemyType.Wraith:
                return new Wraith();
            default:
                // Covers None, END_OF_ENUM and every other unlisted type, so callers need to
                // handle a null result.
                return null;
        }
    }
}
