/*
 * Returns the configured player hit-point total as damage, ignoring the armor hot spots, and never
 * reports a critical hit.
 */
using UnityEngine;

public class TouchInstaKillDamageModel : AIDamageModel
{
    public TouchInstaKillDamageModel(AIBase parentObject)
        : base(parentObject, AIDamageModelType.TouchInstaKill)
    {

    }

    public override int DamagePlayerBasedOnArmor(World.BlockType[] targetPlayerHotSpots, out bool wasCritical)
    {
        wasCritical = false;
        return ConfigData.playerHitPoints;
    }
}
