/*
 * Ground enemy that patrols until a player is seen, charges toward the player's x position, then
 * goes back to patrolling. PlayerDetected switches from Patrol to Charge and OnBehaviorStopped
 * switches back, and each builds the behavior's parameter array again. OnBehaviorStarted selects
 * the weak touch damage model for patrol and the strong one, scaled by 1.5, for the charge. The
 * pause helpers expose the patrol pause state only while patrolling.
 */
using UnityEngine;

public class ArmoredWalkerCharge : AIBase
{
    /// <summary>
    /// Patrol walking speed; the charge uses chargeVelocity instead.
    /// </summary>
    private const float velocity = 1.2f;
    private const float pauseInterval = 5f;
    private const float pauseDuration = 3f;
    private const float lineOfSight = 5f;
    private const float chargeCooldown = 3.5f;
    private const float chargeChargeTime = 1.0f;
    private const float chargeVelocity = 12.0f;
    /// <summary>
    /// Sent to the charge as a parameter, measured in blocks.
    /// </summary>
    private const int brakingDistanceInBlocks = 2;
    private const float chargeDamageMultiplier = 1.5f;


    public ArmoredWalkerCharge()
        : base(AIEnemyType.ArmoredWalkerCharge)
    {
        PatrolBehavior patrol = new PatrolBehavior(this);
        ChargeBehavior charge = new ChargeBehavior(this);

        behaviors = new AIBehavior[] { patrol, charge };
        currentBehavior = 0;


        DefaultHurtModel defaultHurt = new DefaultHurtModel(this);
        hurtModels = new DefaultHurtModel[] { defaultHurt };
        currentHurtModel = 0;



        AIDamageModel touchWeak = new TouchKnockbackWeakDamageModel(this);
        AIDamageModel touchStrong = new TouchKnockbackStrongDamageModel(this);
        // The 1.5 multiplier applies only to the strong model; the weak model keeps its default.
        touchStrong.SetDamageMultiplier(chargeDamageMultiplier);

        damageModels = new AIDamageModel[] { touchWeak, touchStrong };
        currentDamageModel = 0;
    }

    protected override sealed void Init(AIBase parent = null)
    {
        for (int i = 0; i < behaviors.Length; i++)
        {
            AIBehavior curr = behaviors[i];
            if (curr.GetBehaviorType() == AIBehaviorType.Patrol)
            {
                float velocity = ArmoredWalkerCharge.velocity;
                // Positional patrol parameters: velocity, lineOfSight, pauseDuration,
                // pauseInterval, chargeCooldown. OnBehaviorStopped builds the same array, so any
                // change must be made in both places.
                curr.SetParameters(new float[] { velocity, lineOfSight,
                    pauseDuration, pauseInterval, chargeCooldown });
                currentBehavior = i;
                currentDamageModel = GetAIDamageModelIndexByType(AIDamageModelType.TouchKnockbackWeak);
            }
            else if (curr.GetBehaviorType() == AIBehaviorType.Charge)
            {
                currentDamageModel = GetAIDamageModelIndexByType(AIDamageModelType.TouchKnockbackStrong);
            }
        }

        // Starts the behavior the loop left current, which is the patrol.
        GetCurrentAIBehavior().Start();
    }

    public override sealed void OnBehaviorStarted(AIBehavior aiBehavior)
    {
        if (aiBehavior.GetBehaviorType() == AIBehaviorType.Charge)
        {
            currentDamageModel = GetAIDamageModelIndexByType(AIDamageModelType.TouchKnockbackStrong);
        }
        else
        {
            currentDamageModel = GetAIDamageModelIndexByType(AIDamageModelType.TouchKnockbackWeak);
        }
    }

    /// <summary>
    /// Accepts only blocks that have a collider and are default logic blocks, platforms, or traps
    /// that do not kill instantly. Blocks without a collider return false.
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
        // Detection starts a charge only from patrol. During a charge, or if the switch fails, the
        // call does nothing.
        if (currBehaviorType == AIBehaviorType.Patrol && ChangeBehavior(AIBehaviorType.Charge))
        {
            AIBehavior chargingBehaviour = behaviors[currentBehavior];

            // Charges left only when the player is strictly to the left: a player at x 3 against
            // an enemy at 7.5 gives -12, and an equal x charges right.
            float velocity = playerMapPoint.x < GetX() ? -chargeVelocity : chargeVelocity;

            // Charge parameters: signed velocity, target x, wind-up time 1.0, and a braking
            // distance of 2 converted to float.
            chargingBehaviour.SetParameters(new float[] { velocity, playerMapPoint.x, chargeChargeTime, brakingDistanceInBlocks });
            chargingBehaviour.Start();
        }
    }

    public override void OnBehaviorStopped(AIBehavior aiBehavior)
    {
        if (aiBehavior.GetBehaviorType() == AIBehaviorType.Charge)
        {
            // A charge animation still playing when the charge ends is closed with LateCharge;
            // other animations are left alone.
            if(AIEnemies.GetCurrentAnimation(GetID()) == AIEnemyAnimationAnimationNames.Charge
                || AIEnemies.GetCurrentAnimation(GetID()) == AIEnemyAnimationAnimationNames.PreCharge)
            {
                AIEnemies.PlayAnimation(GetID(), AIEnemyAnimationAnimationNames.LateCharge);
            }


        
            // Returns to patrol with the same parameters Init uses.
            if (ChangeBehavior(AIBehaviorType.Patrol))
            {
                AIBehavior patrolBehaviour = behaviors[currentBehavior];
                float velocity = ArmoredWalkerCharge.velocity;
                patrolBehaviour.SetParameters(new float[] { velocity, lineOfSight,
                    pauseDuration, pauseInterval, chargeCooldown });

                patrolBehaviour.Start();
            }
        }
    }

    /// <summary>
    /// True only while patrolling and paused; any other behavior gives false.
    /// </summary>
    public bool IsStandingInPatrolMode()
    {
        AIBehavior current = GetCurrentAIBehavior();
        if (current.GetBehaviorType() == AIBehaviorType.Patrol)
        {
            return ((PatrolBehavior)current).IsPaused();
        }
        return false;

    }

    /// <summary>
    /// Returns 0 outside patrol, which callers cannot tell apart from a patrol timer that is at 0.
    /// </summary>
    public float GetPauseTimer()
    {
        AIBehavior current = GetCurrentAIBehavior();
        if (current.GetBehaviorType() == AIBehaviorType.Patrol)
        {
            return ((PatrolBehavior)current).GetPauseTimer();
        }
        return 0.0f;
    }

    /// <summary>
    /// Has no effect unless the current behavior is the patrol.
    /// </summary>
    public void ForcePauseTimerValues(bool paused, float timer)
    {
        AIBehavior current = GetCurrentAIBehavior();
        if (current.GetBehaviorType() == AIBehaviorType.Patrol)
        {
            ((PatrolBehavior)current).ForcePauseTimerValues(paused, timer);
        }
    }
}
