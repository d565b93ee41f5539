/*
 * Curving projectile that passes through blocks, cannot be hurt and gives weak knockback on touch.
 * Init stores the parent and a 1.9-second initial wait in projectileData, then starts the curve
 * behavior.
 */
using UnityEngine;

public class StaffCasterSpell : AIBase
{
    private const float spellInitialWaitTimeInSeconds = 1.9f;


    public StaffCasterSpell()
        : base(AIEnemyType.StaffCasterSpell)
    {
        ProjectileNonCollidingCurveBehavior projectileNonColliding = new ProjectileNonCollidingCurveBehavior(this);

        behaviors = new AIBehavior[] { projectileNonColliding };
        currentBehavior = 0;
        
            
        ImmortalHurtModel immorhal = new ImmortalHurtModel(this);
        hurtModels = new AIHurtModel[] { immorhal };
        currentHurtModel = 0;


            
        TouchKnockbackWeakDamageModel touchWeakKnockback = new TouchKnockbackWeakDamageModel(this);
        damageModels = new AIDamageModel[] { touchWeakKnockback };
        currentDamageModel = 0;

    }

    protected override sealed void Init(AIBase parent = null)
    {
        projectileData = new ProjectileData(parent, spellInitialWaitTimeInSeconds);
        GetCurrentAIBehavior().Start();
    }
}
