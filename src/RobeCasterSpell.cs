/*
 * Projectile enemy that passes through blocks, cannot be hurt and knocks back on touch with medium
 * strength. Init stores the parent enemy and a 1.8-second initial wait in projectileData, then
 * starts its projectile behavior.
 */
using UnityEngine;

public class RobeCasterSpell : AIBase
{
    private const float spellInitialWaitTimeInSeconds = 1.8f;

    public RobeCasterSpell()
        : base(AIEnemyType.RobeCasterSpell)
    {
        ProjectileNonCollidingBehavior projectileNonColliding = new ProjectileNonCollidingBehavior(this);

        behaviors = new AIBehavior[] { projectileNonColliding };
        currentBehavior = 0;
        
            
        ImmortalHurtModel immorhal = new ImmortalHurtModel(this);
        hurtModels = new AIHurtModel[] { immorhal };
        currentHurtModel = 0;



        TouchKnockbackMediumDamageModel touchKnockback = new TouchKnockbackMediumDamageModel(this);
        damageModels = new AIDamageModel[] { touchKnockback };
        currentDamageModel = 0;
    }

    protected override sealed void Init(AIBase parent = null)
    {
        projectileData = new ProjectileData(parent, spellInitialWaitTimeInSeconds);
        GetCurrentAIBehavior().Start();
    }
}
