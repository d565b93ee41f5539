/*
 * Tags the parent AI with the TouchKnockbackMedium damage type; the damage and critical flag come
 * unchanged from the base armor calculation.
 */
using UnityEngine;

public class TouchKnockbackMediumDamageModel : AIDamageModel
{
    public TouchKnockbackMediumDamageModel(AIBase parentObject)
        : base(parentObject, AIDamageModelType.TouchKnockbackMedium)
    {

    }

    public override int DamagePlayerBasedOnArmor(World.BlockType[] targetPlayerHotSpots, out bool wasCritical)
    {
        return base.DamagePlayerBasedOnArmor(targetPlayerHotSpots, out wasCritical);
    }
}
