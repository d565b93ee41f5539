/*
 * Controls a colliding projectile that turns and shifts its collider to match its horizontal
 * velocity. Once less than 0.3 seconds of its ProjectileCollidingBehavior wait remain, its parent
 * plays Shoot, and the shoot sound plays when the wait ends. Server position updates are only
 * scaled from tiles to world units. Touch damage is blocked during the wait, and the forced and
 * timed paths request a dying animation or destroy by ID.
 */
using UnityEngine;

public class TentacleShooterBulletMonoBehaviour : AIEnemyMonoBehaviourBase {

    /// <summary>
    /// Short lead time: the parent's Shoot begins only in the last 0.3 seconds of wait, for example
    /// at 0.29 seconds left.
    /// </summary>
    private float doParentAnimationWaitTime = 0.3f;

    protected override void Init() {
        defaultAnimation = AIEnemyAnimationAnimationNames.Idle;
        currentAnimation = defaultAnimation;

        if (aiBase != null) {
            // Zero horizontal velocity counts as moving right.
            if (aiBase.GetVelocityX() >= 0) {
                RotationFlipToRight();
            } else {
                RotationFlipToLeft();
            }
        }

        base.Init();

        StartWaitingForAnimation();
        StartWaitingForVisual();
    }

    public override void EndWaitingForAnimation()
    {
        AIEnemies.PlayAnimation(aiBase.GetParentID(), AIEnemyAnimationAnimationNames.Shoot);
        base.EndWaitingForAnimation();
    }

    protected override void DeactivateAIEnemyHelper() {
        currentAnimation = defaultAnimation;
        base.DeactivateAIEnemyHelper();
    }

    protected override void UpdateIsWaitingForParentAnimation() {
        if (isWaitingForAnimation && aiBase.GetCurrentAIBehaviorType () == AIBehaviorType.ProjectileColliding && ((ProjectileCollidingBehavior) aiBase.GetCurrentAIBehavior ()).GetWaitTimeLeftInSeconds () < doParentAnimationWaitTime) {
            EndWaitingForAnimation();
        }
    }

    protected override void UpdateIsWaitingForVisual() {
        if (isWaitingForVisual && aiBase.GetCurrentAIBehaviorType () == AIBehaviorType.ProjectileColliding && !((ProjectileCollidingBehavior)aiBase.GetCurrentAIBehavior ()).IsWaiting ()) {
            EndWaitingForVisual();
            ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.AIEnemyShoot, aiBase.GetEnemyType(), Functions.GetDistanceFromLocalPlayer(myTransform.position));
        }
    }

    public override void UpdateAccurateMapPoint(Vector2 accurateMapPoint, double diffSeconds, float[] parameters) {
        // Map points are given in tiles. With a tile size of 0.5, the point (4, 2) becomes (2.0,
        // 1.0). diffSeconds and parameters are not used.
        serverAccuratePosition.x = accurateMapPoint.x * ConfigData.tileSizeX;
        serverAccuratePosition.y = accurateMapPoint.y * ConfigData.tileSizeY;
    }

    protected override void DoTouchDamageByTimeCounterHelper() {
        if (aiBase != null) {
            ControllerHelper.worldController.DoAIEnemyDyingAnimationOrDestroy(aiBase.GetID());
        }
    }

    public override void ForceDoTouchDamage() {
        if (aiBase.GetCurrentAIBehaviorType () == AIBehaviorType.ProjectileColliding && !((ProjectileCollidingBehavior) aiBase.GetCurrentAIBehavior ()).IsWaiting ()) {
            base.ForceDoTouchDamage ();
            if (aiBase != null) {
                ControllerHelper.worldController.DoAIEnemyDyingAnimationOrDestroy(aiBase.GetID());
            }
        }
    }

    protected override void DoTouchDamageFromUpdateHelper() {
        if (aiBase.GetCurrentAIBehaviorType () == AIBehaviorType.ProjectileColliding && !((ProjectileCollidingBehavior) aiBase.GetCurrentAIBehavior ()).IsWaiting ()) {
            base.DoTouchDamageFromUpdateHelper ();
        }
    }

    protected override void RotationFlipToRightHelper() {
        // The two offsets mirror each other through the collider's origin: both x and y change
        // sign, which matches a rotation rather than a horizontal flip.
        myCollider.offset = new Vector2 (0.18f, -0.01f);
    }

    protected override void RotationFlipToLeftHelper() {
        myCollider.offset = new Vector2 (-0.18f, 0.01f);
    }

}
