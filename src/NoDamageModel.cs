/*
 * A damage model that never hurts the player: it returns zero damage and never reports a critical
 * hit.
 */
using UnityEngine;

public class NoDamageModel : AIDamageModel
{
    public NoDamageModel(AIBase parentObject)
        : base(parentObject, AIDamageModelType.None)
    {

    }

    public override int DamagePlayerBasedOnArmor(World.BlockType[] targetPlayerHotSpots, out bool wasCritical)
    {
        wasCritical = false;
        return 0;
    }
}
