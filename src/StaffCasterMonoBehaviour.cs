/*
 * Caster enemy that starts Idle and, on each update while its aiBase exists and is alive, calls
 * lookDirectionFunction if one is set. It never runs the base MyUpdate.
 */
using UnityEngine;

public class StaffCasterMonoBehaviour : AIEnemyMonoBehaviourBase {

    protected override void Init() {
        defaultAnimation = AIEnemyAnimationAnimationNames.Idle;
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
