/*
 * Tags the parent AI with the TouchKnockbackWeak damage type; the damage and critical flag come
 * unchanged from the base armor calculation.
 */
using UnityEngine;

public class TouchKnockbackWeakDamageModel : AIDamageModel
{
    public TouchKnockbackWeakDamageModel(AIBase parentObject)
        : base(parentObject, AIDamageModelType.TouchKnockbackWeak)
    {

    }

    public override int DamagePlayerBasedOnArmor(World.BlockType[] targetPlayerHotSpots, out bool wasCritical)
    {
        return base.DamagePlayerBasedOnArmor(targetPlayerHotSpots, out wasCritical);
    }
}
