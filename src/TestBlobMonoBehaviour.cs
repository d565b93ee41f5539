/*
 * Enemy whose default animation is Walk. While its aiBase exists and is alive, it calls
 * lookDirectionFunction on each update if one is set.
 */
using UnityEngine;

public class TestBlobMonoBehaviour : AIEnemyMonoBehaviourBase {

    protected override void Init() {
        defaultAnimation = AIEnemyAnimationAnimationNames.Walk;
        currentAnimation = defaultAnimation;

        base.Init();
    }

    protected override void MyUpdate () {
        if (aiBase != null && aiBase.IsAlive ()) {
            if (lookDirectionFunction != null) {
                lookDirectionFunction ();
            }
        }
    }
}
