/*
 * Tags the parent AI with the TouchStun damage type and leaves the damage and critical result to
 * the base calculation.
 */
using UnityEngine;

public class TouchStunDamageModel : AIDamageModel
{
    public TouchStunDamageModel(AIBase parentObject)
        : base(parentObject, AIDamageModelType.TouchStun)
    {

    }

    public override int DamagePlayerBasedOnArmor(World.BlockType[] targetPlayerHotSpots, out bool wasCritical)
    {
        return base.DamagePlayerBasedOnArmor(targetPlayerHotSpots, out wasCritical);
    }
}
