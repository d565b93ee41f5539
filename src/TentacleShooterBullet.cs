/*
 * Bullet that collides with blocks, cannot be hurt and gives weak knockback on touch. Init stores
 * the parent and a 2-second initial wait in projectileData, then starts the colliding projectile
 * behavior.
 */
using UnityEngine;

public class TentacleShooterBullet : AIBase
{
    private const float bulletInitialWaitTimeInSeconds = 2f;

    public TentacleShooterBullet()
        : base(AIEnemyType.TentacleShooterBullet)
    {
        ProjectileCollidingBehavior projectileColliding = new ProjectileCollidingBehavior(this);

        behaviors = new AIBehavior[] { projectileColliding };
        currentBehavior = 0;
        
            
        ImmortalHurtModel immorhal = new ImmortalHurtModel(this);
        hurtModels = new AIHurtModel[] { immorhal };
        currentHurtModel = 0;


            
        TouchKnockbackWeakDamageModel touchKnockback = new TouchKnockbackWeakDamageModel(this);
        damageModels = new AIDamageModel[] { touchKnockback };
        currentDamageModel = 0;

    }

    protected override sealed void Init(AIBase parent = null)
    {
        projectileData = new ProjectileData(parent, bulletInitialWaitTimeInSeconds);
        GetCurrentAIBehavior().Start();
    }
}
