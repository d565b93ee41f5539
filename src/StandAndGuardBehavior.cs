/*
 * Keeps an AI object standing still while holding a horizontal guard range and a charge cooldown
 * read from the stored parameters. StartAction and StopAction both zero the velocity, clear the
 * guarded cells and reset the refresh timer to one full interval. Update does nothing here.
 */
using System;
using BasicTypes;
using UnityEngine;

public class StandAndGuardBehavior : AIBehavior
{
    private Vector2i[] guardedMapPoints = null;
    private int guardRangeX = 0;
    private float chargeCooldownInSeconds = 0f;

    private double timeSinceLastMapPointUpdateInSeconds = 0f;
    private const double guardMapPointUpdateInterval = 1f;

    public StandAndGuardBehavior(AIBase parent)
        : base(parent, AIBehaviorType.StandAndGuard)
    {

    }

    protected override void StartAction()
    {
        parentObject.SetVelocity(0);
        if (!UpdateParameters())
        {
            parentObject.SetVelocity(0);
        }
        // Starting at the full interval means a refresh check would pass on its first positive
        // step.
        timeSinceLastMapPointUpdateInSeconds = guardMapPointUpdateInterval;
        this.guardedMapPoints = null;
    }

    protected override void StopAction()
    {
        parentObject.SetVelocity(0);
        // Stop clears the guard range but leaves the cooldown as it was.
        guardRangeX = 0;
        timeSinceLastMapPointUpdateInSeconds = guardMapPointUpdateInterval;
        this.guardedMapPoints = null;
    }

    /// <summary>
    /// 0: Guard Range X
    /// 1: Charge Cooldown in seconds
    /// </summary>
    /// <returns></returns>
    public sealed override bool UpdateParameters()
    {
        if (storedParameters != null)
        {
            if (storedParameters.Length == 2)
            {
                // Guard range is truncated toward zero, so 3.9 becomes 3.
                guardRangeX = (int)storedParameters[0];
                chargeCooldownInSeconds = storedParameters[1];
                return true;
            }
            else
            {
                Debug.LogError("Invalid parameters!");
            }
        }

        return false;
    }

    public override void Update(World world, double deltaTime) { }
}
