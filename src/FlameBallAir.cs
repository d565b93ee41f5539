/*
 * Flying enemy with a single ping-pong behavior, the default hurt model and weak touch knockback.
 * Init gives the behavior its parameters and starts it.
 */
using UnityEngine;

public class FlameBallAir : AIBase
{
    private const float velocity = 1.3f;

    public FlameBallAir()
        : base(AIEnemyType.FlameBallAir)
    {
        PingPongBehavior pingPong = new PingPongBehavior(this);

        behaviors = new PingPongBehavior[] { pingPong };
        currentBehavior = 0;

        DefaultHurtModel defaultHurt = new DefaultHurtModel(this);
        hurtModels = new DefaultHurtModel[] { defaultHurt };
        currentHurtModel = 0;


        TouchKnockbackWeakDamageModel touchKnockbackWeak = new TouchKnockbackWeakDamageModel(this);
        damageModels = new AIDamageModel[] { touchKnockbackWeak };

        currentDamageModel = 0;

    }

    protected override sealed void Init(AIBase parent = null)
    {
        // The local variable hides the currentBehavior index field, which is reached through
        // this.currentBehavior. The parameters are 0 and then the velocity 1.3.
        AIBehavior currentBehavior = behaviors[this.currentBehavior];
        currentBehavior.SetParameters(new float[] { 0f, velocity });
        currentBehavior.Start();
    }
}
