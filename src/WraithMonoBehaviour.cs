/*
 * Flying enemy that, while alive, plays Idle only when both velocity components are exactly zero
 * and Fly otherwise, then updates its facing.
 */
using UnityEngine;

public class WraithMonoBehaviour : AIEnemyMonoBehaviourBase {

    protected override void Init() {
        defaultAnimation = AIEnemyAnimationAnimationNames.Idle;
        currentAnimation = defaultAnimation;

        base.Init();
    }

    protected override void MyUpdate () {
        if (aiBase != null && aiBase.IsAlive ()) {
            // The comparison is exact, so a velocity of (0, -0.2) still plays Fly.
            if (aiBase.GetVelocityX () == 0 && aiBase.GetVelocityY () == 0) {
                PlayAnimation (AIEnemyAnimationAnimationNames.Idle);
            } else {
                PlayAnimation (AIEnemyAnimationAnimationNames.Fly);
            }

            if (lookDirectionFunction != null) {
                lookDirectionFunction ();
            }
        }
    }

}
