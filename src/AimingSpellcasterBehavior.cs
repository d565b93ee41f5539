using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Aims and shoots bullets at the player in a straight line. If the player is not in aggro range nothing is done
/// </summary>
public class AimingSpellCasterBehavior : AIBehavior
{
    /// <summary>
    /// Base constructor
    /// </summary>
    /// <param name="parent">The Ai this behavior belongs to</param>
    public AimingSpellCasterBehavior(AIBase parent) : base(parent, AIBehaviorType.AimingSpellCaster)
    {
    }

    //Contains each map point guarded by this ai as a vector

    //contains all map points that are within guardRange

    private BasicTypes.Vector2i[] guardedMapPoints;

    //amount of wiggle in map points for linear movement. e.g. guardRange == 1 => aggro at + or - 1 block
    private int guardRange;

    //the delay between shots in seconds
    private float chargeCooldownInSeconds;

    //when will the ai shoot again
    private float chargeCooldownTimer;

    //the velocity of the projectile
    private float projectileVelocity;

    //the projectile lifetime
    private float projectileLifetime;

    private AIEnemyType bulletType;

    #region Overrides
    /// <summary>
    /// Triggers the behavior actions, will be called when ai switches to this behavior
    /// </summary>
    protected override void StartAction()
    {
        parentObject.SetVelocity(0f);

        //Load the timerParameters
        if (!UpdateParameters())
        {
            parentObject.SetVelocity(0f);
            projectileVelocity = 0f;
        }

        guardedMapPoints = null;

        chargeCooldownTimer = chargeCooldownInSeconds;
    }

    /// <summary>
    /// Triggers the behavior exit actions, will be called when ai switches from this behavior to another behavior
    /// </summary>
    protected override void StopAction()
    {
        parentObject.SetVelocity(0f);
        guardRange = 0;
        projectileVelocity = 0f;
        bulletType = AIEnemyType.None;
        guardedMapPoints = null;
    }

    /// <summary>
    /// Updates this Ai Behavior, will be called at the end of the world behavior update
    /// </summary>
    /// <param name="world">Contains the world and its associated data (blocks, ai's), which this ai is a part of</param>
    /// <param name="deltaTime">The time delta in seconds the update needs to represent</param>
    public override void Update(World world, double deltaTime)
    {
    }

    /// <summary>
    /// Will get called whenever the behavior should updates its stored parameters, eg: after a crucial netowrk packet was recieved
    /// </summary>
    public sealed override bool UpdateParameters()
    {
        if (storedParameters != null)
        {
            if (storedParameters.Length == 5)
            {
                guardRange = (int)storedParameters[0];
                chargeCooldownInSeconds = storedParameters[1];
                projectileVelocity = storedParameters[2];
                projectileLifetime = storedParameters[3];
                bulletType = (AIEnemyType)((int)storedParameters[4]);

                return true;
            }

            Debug.LogError("Invalid parameters!");
        }

        return false;
    }
    #endregion

    /// <summary>
    /// Updates the guarded blocks depending on the range and the parentObject's position
    /// </summary>
    /// <param name="world">The world object to check the world size</param>
    private void UpdateGuardedMapPoints(World world)
    {
        guardedMapPoints = null;

        List<BasicTypes.Vector2i> pointsToGuard = new List<BasicTypes.Vector2i>();

        float rangeInQuadraticSize = guardRange * guardRange;

        for (float i = -guardRange; i < (guardRange * 2) + 1; i++)
        {
            for (float j = -guardRange; j < (guardRange * 2) + 1; j++)
            {
                float distanceBetweenPoints = i * i + j * j;
                if (distanceBetweenPoints <= rangeInQuadraticSize)
                {
                    int x = (int)(parentObject.GetX() + i);
                    int y = (int)(parentObject.GetY() + j);

                    if (x >= 0 && x < world.worldSizeX && y >= 0 && y < world.worldSizeY)
                    {
                        pointsToGuard.Add(new BasicTypes.Vector2i(x, y));
                    }
                }
            }
        }

        if (pointsToGuard.Count > 0)
        {
            guardedMapPoints = pointsToGuard.ToArray();
        }
    }
}
