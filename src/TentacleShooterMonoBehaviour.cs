/*
 * Enemy that starts Idle and faces left only when aiBase reports Left. Any other direction faces
 * right, and facing is set before base.Init.
 */
using UnityEngine;

public class TentacleShooterMonoBehaviour : AIEnemyMonoBehaviourBase {

    protected override void Init() {
        defaultAnimation = AIEnemyAnimationAnimationNames.Idle;
        currentAnimation = defaultAnimation;

        if (aiBase.GetDirection () == AIEnemyDirection.Left) {
            FlipToLeft ();
        } else {
            FlipToRight ();
        }

        base.Init();
    }

}
