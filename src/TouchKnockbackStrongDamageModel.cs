/*
 * Tags the parent AI with the TouchKnockbackStrong damage type; the damage and critical flag come
 * unchanged from the base armor calculation.
 */
using UnityEngine;

public class TouchKnockbackStrongDamageModel : AIDamageModel
{
    public TouchKnockbackStrongDamageModel(AIBase parentObject)
        : base(parentObject, AIDamageModelType.TouchKnockbackStrong)
    {

    }

    public override int DamagePlayerBasedOnArmor(World.BlockType[] targetPlayerHotSpots, out bool wasCritical)
    {
        return base.DamagePlayerBasedOnArmor(targetPlayerHotSpots, out wasCritical);
    }
}
