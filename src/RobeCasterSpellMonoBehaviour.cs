/*
 * Drives a non-colliding spell projectile whose behavior waits for a while before it moves. While
 * the projectile waits, it polls that behavior: once less than 1.7 seconds of wait are left, the
 * parent caster plays PreSpell, and when the wait ends the shoot sound plays. Touch damage only
 * counts after the wait. Both the forced path and the time-counter path then ask the world
 * controller for a dying animation or destroy, using this projectile's ID.
 */
using UnityEngine;

public class RobeCasterSpellMonoBehaviour : AIEnemyMonoBehaviourBase {

    /// <summary>
    /// Seconds of remaining wait below which the parent's PreSpell starts. The test is strict, so
    /// 1.69 seconds left triggers it and exactly 1.7 does not.
    /// </summary>
    private float doParentAnimationWaitTime = 1.7f;

    protected override void Init() {
        defaultAnimation = AIEnemyAnimationAnimationNames.Idle;
        currentAnimation = defaultAnimation;

        if (aiBase != null) {
            // Turns the parent caster, not this projectile, toward the projectile's horizontal
            // velocity. Zero velocity counts as right.
            if (aiBase.GetVelocityX() >= 0) {
                AIEnemies.FlipAIEnemyRight(aiBase.GetParentID ());
            } else {
                AIEnemies.FlipAIEnemyLeft (aiBase.GetParentID ());
            }
        }

        base.Init();

        StartWaitingForAnimation();
        StartWaitingForVisual();
    }

    public override void EndWaitingForAnimation()
    {
        AIEnemies.PlayAnimation(aiBase.GetParentID(), AIEnemyAnimationAnimationNames.PreSpell);
        base.EndWaitingForAnimation();
    }

    protected override void DeactivateAIEnemyHelper() {
        currentAnimation = defaultAnimation;
        base.DeactivateAIEnemyHelper();
    }

    protected override void UpdateIsWaitingForParentAnimation() {
        // The && chain short-circuits, so the cast to ProjectileNonCollidingBehavior only runs
        // after the behavior type has matched.
        if (isWaitingForAnimation && aiBase.GetCurrentAIBehaviorType () == AIBehaviorType.ProjectileNonColliding && ((ProjectileNonCollidingBehavior) aiBase.GetCurrentAIBehavior ()).GetWaitTimeLeftInSeconds () < doParentAnimationWaitTime) {
            EndWaitingForAnimation();
        }
    }

    protected override void UpdateIsWaitingForVisual() {
        if (isWaitingForVisual && aiBase.GetCurrentAIBehaviorType () == AIBehaviorType.ProjectileNonColliding && !((ProjectileNonCollidingBehavior)aiBase.GetCurrentAIBehavior ()).IsWaiting ()) {
            EndWaitingForVisual();
            // The sound plays on the same call that ends the visual wait, at a volume distance
            // taken from the local player.
            ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.AIEnemyShoot, aiBase.GetEnemyType(), Functions.GetDistanceFromLocalPlayer(myTransform.position));
        }
    }

    protected override void DoTouchDamageByTimeCounterHelper() {
        if (aiBase != null) {
            ControllerHelper.worldController.DoAIEnemyDyingAnimationOrDestroy(aiBase.GetID());
        }
    }

    public override void ForceDoTouchDamage() {
        // A forced hit is ignored while the projectile is still waiting.
        if (aiBase.GetCurrentAIBehaviorType () == AIBehaviorType.ProjectileNonColliding && !((ProjectileNonCollidingBehavior) aiBase.GetCurrentAIBehavior ()).IsWaiting ()) {
            base.ForceDoTouchDamage ();
            if (aiBase != null) {
                ControllerHelper.worldController.DoAIEnemyDyingAnimationOrDestroy(aiBase.GetID());
            }
        }
    }

    protected override void DoTouchDamageFromUpdateHelper() {
        if (aiBase.GetCurrentAIBehaviorType () == AIBehaviorType.ProjectileNonColliding && !((ProjectileNonCollidingBehavior) aiBase.GetCurrentAIBehavior ()).IsWaiting ()) {
            base.DoTouchDamageFromUpdateHelper ();
        }
    }

}
