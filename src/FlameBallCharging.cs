/*
 * Enemy that stands guard until a player is seen, then charges a fixed distance and goes back to
 * guarding. PlayerDetected moves from StandAndGuard to ChargeThrough and OnBehaviorStopped moves
 * back, building the parameters again each time. OnBehaviorStarted swaps between the weak touch
 * damage model and the strong one, scaled by 1.5, used for the charge.
 */
using UnityEngine;

public class FlameBallCharging : AIBase
{
    private const float lineOfSight = 5f;
    private const float chargeCooldown = 2.5f;
    private const float chargeChargeTime = 1.0f;
    private const float chargeVelocity = 16.0f;
    /// <summary>
    /// The charge covers a fixed 12 blocks instead of stopping at the player's position.
    /// </summary>
    private const int chargeDistanceInBlocks = 12;
    private const float chargeDamageMultiplier = 1.5f;


    public FlameBallCharging()
        : base(AIEnemyType.FlameBallCharging)
    {
        StandAndGuardBehavior guarding = new StandAndGuardBehavior(this);
        ChargeThroughBehavior charge = new ChargeThroughBehavior(this);

        behaviors = new AIBehavior[] { guarding, charge };
        currentBehavior = 0;


        DefaultHurtModel defaultHurt = new DefaultHurtModel(this);
        hurtModels = new AIHurtModel[] { defaultHurt };
        currentHurtModel = 0;



        AIDamageModel touchWeak = new TouchKnockbackWeakDamageModel(this);
        AIDamageModel touchStrong = new TouchKnockbackStrongDamageModel(this);
        touchStrong.SetDamageMultiplier(chargeDamageMultiplier);

        damageModels = new AIDamageModel[] { touchWeak, touchStrong };
        currentDamageModel = 0;
    }

    protected override sealed void Init(AIBase parent = null)
    {
        for (int i = 0; i < behaviors.Length; i++)
        {
            AIBehavior curr = behaviors[i];
            if (curr.GetBehaviorType() == AIBehaviorType.StandAndGuard)
            {
                // Guard parameters: lineOfSight, then chargeCooldown. OnBehaviorStopped builds the
                // same pair, so both places must change together.
                curr.SetParameters(new float[] { lineOfSight, chargeCooldown });
                currentBehavior = i;
                currentDamageModel = GetAIDamageModelIndexByType(AIDamageModelType.TouchKnockbackWeak);
            }
            else if (curr.GetBehaviorType() == AIBehaviorType.ChargeThrough)
            {
                currentDamageModel = GetAIDamageModelIndexByType(AIDamageModelType.TouchKnockbackStrong);
            }
        }

        // Starts the guard behavior the loop selected.
        GetCurrentAIBehavior().Start();
    }

    public override sealed void OnBehaviorStarted(AIBehavior aiBehavior)
    {
        if (aiBehavior.GetBehaviorType() == AIBehaviorType.ChargeThrough)
        {
            currentDamageModel = GetAIDamageModelIndexByType(AIDamageModelType.TouchKnockbackStrong);
        }
        else
        {
            currentDamageModel = GetAIDamageModelIndexByType(AIDamageModelType.TouchKnockbackWeak);
        }
    }

    /// <summary>
    /// Accepts blocks that have a collider and are default logic blocks, platforms, or traps that
    /// do not kill instantly; everything else returns false.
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

    public override sealed void PlayerDetected(BasicTypes.Vector2i playerMapPoint, Player player = null)
    {
        AIBehaviorType currBehaviorType = GetCurrentAIBehavior().GetBehaviorType();
        // Only a guarding enemy reacts; a detection during a charge is ignored.
        if (currBehaviorType == AIBehaviorType.StandAndGuard && ChangeBehavior(AIBehaviorType.ChargeThrough))
        {
            AIBehavior chargingBehaviour = behaviors[currentBehavior];

            // A player strictly to the left gives -16; otherwise the velocity is +16.
            float velocity = playerMapPoint.x < GetX() ? -chargeVelocity : chargeVelocity;

            // Charge parameters: signed velocity, wind-up time 1.0, and the distance 12 as a
            // float. Unlike ArmoredWalkerCharge, no target x is sent.
            chargingBehaviour.SetParameters(new float[] { velocity, chargeChargeTime, chargeDistanceInBlocks });
            chargingBehaviour.Start();
        }
    }

    public override sealed void OnBehaviorStopped(AIBehavior aiBehavior)
    {
        if (aiBehavior.GetBehaviorType() == AIBehaviorType.ChargeThrough)
        {
            // A charge animation still playing when the charge ends switches to LateCharge.
            if(AIEnemies.GetCurrentAnimation(GetID()) == AIEnemyAnimationAnimationNames.Charge
                || AIEnemies.GetCurrentAnimation(GetID()) == AIEnemyAnimationAnimationNames.PreCharge)
            {
                AIEnemies.PlayAnimation(GetID(), AIEnemyAnimationAnimationNames.LateCharge);
            }
        
            // Goes back to guarding with the same parameters Init uses.
            if (ChangeBehavior(AIBehaviorType.StandAndGuard))
            {
                AIBehavior standAndGuardBehaviour = behaviors[currentBehavior];
                standAndGuardBehaviour.SetParameters(new float[] { lineOfSight, chargeCooldown });

                standAndGuardBehaviour.Start();
            }
        }
    }
}
