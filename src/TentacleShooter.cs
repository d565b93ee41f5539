/*
 * Shooter enemy with one horizontal shooting behavior, the default hurt model and a stun on touch.
 * Init does nothing, so the behavior gets no parameters and is not started here.
 */
using UnityEngine;

public class TentacleShooter : AIBase
{
    private const float bulletVelocity = 7f;
    private const float fireInterval = 2.2f;
    private const float bulletType = 9f;


    public TentacleShooter()
        : base(AIEnemyType.TentacleShooter)
    {
        HorizontalShooterBehavior horizontalShooter = new HorizontalShooterBehavior(this);

        behaviors = new AIBehavior[] { horizontalShooter };
        currentBehavior = 0;


        DefaultHurtModel defaultHurt = new DefaultHurtModel(this);
        hurtModels = new AIHurtModel[] { defaultHurt };
        currentHurtModel = 0;



        TouchStunDamageModel touchStun = new TouchStunDamageModel(this);

        damageModels = new AIDamageModel[] { touchStun };
        currentDamageModel = 0;
    }

    protected override sealed void Init(AIBase parent = null)
    {
        
    }
}
