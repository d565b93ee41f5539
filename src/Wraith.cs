/*
 * Floating enemy whose single guard-homing behavior is anchored at the map point the enemy
 * occupies when Init runs. It has the default hurt model and stuns on touch.
 */
using UnityEngine;

public class Wraith : AIBase
{

    private BasicTypes.Vector2i homePoint;
    private const float velocity = 1.5f;

    private const int aggroRange = 7;
    private const int fleeRange = 12;

    public Wraith()
        : base(AIEnemyType.Wraith)
    {
        GuardHomingNonCollidingBehavior guardHoming = new GuardHomingNonCollidingBehavior(this);

        behaviors = new GuardHomingNonCollidingBehavior[] { guardHoming };
        currentBehavior = 0;


        DefaultHurtModel defaultHurt = new DefaultHurtModel(this);
        hurtModels = new DefaultHurtModel[] { defaultHurt };
        currentHurtModel = 0;
            
        TouchStunDamageModel touchStun = new TouchStunDamageModel(this);

        damageModels = new AIDamageModel[] { touchStun };
        currentDamageModel = 0;

    }

    protected override sealed void Init(AIBase parent = null)
    {
        // Home is the rounded map point at Init time, so the spawn position fixes the guarded
        // area.
        homePoint = GetRoundedMapPoint();
        AIBehavior currentBehavior = GetCurrentAIBehavior();
        // Parameters: velocity 1.5, home x and y, aggro range 7 and flee range 12, with the ints
        // converted to float.
        currentBehavior.SetParameters(new float[] { velocity, (float)homePoint.x, (float)homePoint.y, aggroRange, fleeRange });
        currentBehavior.Start();
    }

}
