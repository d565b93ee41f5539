/*
 * Handles a curved non-colliding spell by polling a ProjectileNonCollidingCurveBehavior. Once less
 * than 1.8 seconds of wait are left, the parent caster plays CastSpell. The shoot sound plays when
 * the wait ends. Touch damage is allowed only after that, and is followed by a dying animation or
 * destroy request for this projectile's own ID. Init leaves the parent's facing unchanged.
 */
using UnityEngine;

public class StaffCasterSpellMonoBehaviour : AIEnemyMonoBehaviourBase {

    /// <summary>
    /// The test is a strict less-than: 1.8 seconds left does not start CastSpell, but 1.79 does.
    /// </summary>
    private float doParentAnimationWaitTime = 1.8f;

    protected override void Init() {
        defaultAnimation = AIEnemyAnimationAnimationNames.Idle;
        currentAnimation = defaultAnimation;

        base.Init();

        StartWaitingForAnimation();
        StartWaitingForVisual();
    }

    public override void EndWaitingForAnimation()
    {
        AIEnemies.PlayAnimation(aiBase.GetParentID(), AIEnemyAnimationAnimationNames.CastSpell);
        base.EndWaitingForAnimation();
    }

    protected override void DeactivateAIEnemyHelper() {
        currentAnimation = defaultAnimation;
        base.DeactivateAIEnemyHelper();
    }

    protected override void UpdateIsWaitingForParentAnimation() {
        // Short-circuit evaluation keeps the cast from running unless the type check has already
        // passed.
        if (isWaitingForAnimation && aiBase.GetCurrentAIBehaviorType () == AIBehaviorType.ProjectileNonCollidingCurve && ((ProjectileNonCollidingCurveBehavior) aiBase.GetCurrentAIBehavior ()).GetWaitTimeLeftInSeconds () < doParentAnimationWaitTime) {
            EndWaitingForAnimation();
        }
    }

    protected override void UpdateIsWaitingForVisual() {
        if (isWaitingForVisual && aiBase.GetCurrentAIBehaviorType () == AIBehaviorType.ProjectileNonCollidingCurve && !((ProjectileNonCollidingCurveBehavior)aiBase.GetCurrentAIBehavior ()).IsWaiting ()) {
            EndWaitingForVisual();
            ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.AIEnemyShoot, aiBase.GetEnemyType(), Functions.GetDistanceFromLocalPlayer(myTransform.position));
        }
    }

    protected override void DoTouchDamageByTimeCounterHelper() {
        // Replaces the base handling: when the time counter fires, the projectile is removed
        // through the world controller and base is not called.
        if (aiBase != null) {
            ControllerHelper.worldController.DoAIEnemyDyingAnimationOrDestroy(aiBase.GetID());
        }
    }

    public override void ForceDoTouchDamage() {
        if (aiBase.GetCurrentAIBehaviorType () == AIBehaviorType.ProjectileNonCollidingCurve && !((ProjectileNonCollidingCurveBehavior) aiBase.GetCurrentAIBehavior ()).IsWaiting ()) {
            base.ForceDoTouchDamage ();
            if (aiBase != null) {
                ControllerHelper.worldController.DoAIEnemyDyingAnimationOrDestroy(aiBase.GetID());
            }
        }
    }

    protected override void DoTouchDamageFromUpdateHelper() {
        // While the behavior is still waiting, update-driven touch damage is skipped entirely.
        if (aiBase.GetCurrentAIBehaviorType () == AIBehaviorType.ProjectileNonCollidingCurve && !((ProjectileNonCollidingCurveBehavior) aiBase.GetCurrentAIBehavior ()).IsWaiting ()) {
            base.DoTouchDamageFromUpdateHelper ();
        }
    }

}
