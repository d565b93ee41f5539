/*
 * Walking enemy with one walk behavior at speed 1.4, the default hurt model and weak touch
 * knockback. Init sends the speed and starts walking.
 */
using UnityEngine;

public class FlameBallGround : AIBase
{
    private const float velocity = 1.4f;

    public FlameBallGround()
        : base(AIEnemyType.FlameBallGround)
    {
        WalkBehavior walk = new WalkBehavior(this);

        behaviors = new WalkBehavior[] { walk };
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
        // The local variable hides the index field. The walk behavior takes the velocity as its
        // only parameter.
        AIBehavior currentBehavior = behaviors[this.currentBehavior];
        float velocity = FlameBallGround.velocity;
        currentBehavior.SetParameters(new float[] { velocity });
        currentBehavior.Start();
    }

    /// <summary>
    /// Accepts blocks that have a collider and are default logic blocks, platforms or traps that do
    /// not kill instantly. All other blocks return false, including those without a collider.
    /// </summary>
    public override sealed bool UnderstandsBlock(World.BlockType block)
    {
        if (ConfigData.DoesBlockHaveCollider(block))
        {
            if (ConfigData.IsDefaultLogicBlock(block)) return true;
            if (ConfigData.IsBlockPlatform(block)) return true;
            if (ConfigData.IsBlockTrap(block) && !(ConfigData.IsBlockInstakill(block))) return true;
        }


        return false;
    }
}
