/*
 * Test enemy with a single walk behavior at speed 2.3, using the same walkable-block rule as the
 * ground flame ball.
 */
using UnityEngine;

public class TestBlob : AIBase
{

    public TestBlob()
        : base(AIEnemyType.TestBlob)
    {
        WalkBehavior walk = new WalkBehavior(this);

        // Only behaviors are set here; the hurt and damage model fields keep whatever AIBase gives
        // them.
        behaviors = new WalkBehavior[] { walk };
        currentBehavior = 0;
    }

    protected override sealed void Init(AIBase parent = null)
    {
        AIBehavior currentBehavior = behaviors[this.currentBehavior];
        currentBehavior.SetParameters(new float[] { 2.3f });
        currentBehavior.Start();
    }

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
