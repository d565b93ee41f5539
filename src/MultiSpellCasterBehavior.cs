/*
 * Configures a stationary caster. StartAction zeroes the parent's velocity and reads nine stored
 * parameters describing the projectiles, their timing and a circular guard range, and resets them
 * to zero on failure. UpdateGuardedMapPoints collects every in-world grid cell inside a circle of
 * guardRange around the parent. StopAction clears the projectile values and the guarded cells, and
 * Update does nothing here.
 */
using System.Collections.Generic;
using System.Linq;
using BasicTypes;
using UnityEngine;

public class MultiSpellCasterBehavior : AIBehavior
{
    private Vector2i[] guardedMapPoints = null;
    private int guardRange = 0;
    private int projectileAmount = 0;
    private float projectileVelocity = 0f;
    private float projectileCurve = 0f;
    private float projectileAngle = 0f;
    private float projectileRelativeAngle = 0f;
    private float fireIntervalInSeconds = 0f;
    private float intervalTimer = 0f;
    private float projectileLifetimeInSeconds = 0f;
    private AIEnemyType bulletType = AIEnemyType.Nil;

    public MultiSpellCasterBehavior(AIBase parent)
        : base(parent, AIBehaviorType.MultiSpellCaster)
    {

    }

    protected override void StartAction()
    {
        // UpdateParameters here never touches velocity, so zeroing it first keeps the caster still
        // whatever the parameters contain.
        parentObject.SetVelocity(0);
        if (!UpdateParameters())
        {
            guardRange = 0;
            projectileVelocity = 0f;
            projectileCurve = 0f;
            fireIntervalInSeconds = 0f;
            projectileAmount = 0;
            projectileAngle = 0;
            projectileRelativeAngle = 0;
            projectileLifetimeInSeconds = 0;
        }
        // Cells from a previous start are dropped, so they have to be rebuilt for the current
        // position.
        guardedMapPoints = null;
        this.intervalTimer = fireIntervalInSeconds;
    }

    protected override void StopAction()
    {
        projectileVelocity = 0f;
        projectileCurve = 0f;
        fireIntervalInSeconds = 0f;
        projectileAmount = 0;
        projectileAngle = 0;
        projectileRelativeAngle = 0;
        guardedMapPoints = null;
    }

    /// <summary>
    /// 0: guard range, 
    /// 1: p velocity, 
    /// 2: p curve, 
    /// 3: time,
    /// 4: t.p lifetime,
    /// 5: p amount,
    /// 6: p angle,
    /// 7: p relative angle,
    /// 8: bullet type
    /// </summary>
    /// <returns></returns>
    public sealed override bool UpdateParameters()
    {
        if (storedParameters != null)
        {
            if (storedParameters.Length == 9)
            {
                // Guard range and projectile amount are truncated toward zero, so 2.7 becomes 2.
                guardRange = (int)storedParameters[0];
                projectileVelocity = storedParameters[1];
                projectileCurve = storedParameters[2];
                fireIntervalInSeconds = storedParameters[3];
                projectileLifetimeInSeconds = storedParameters[4];
                projectileAmount = (int)storedParameters[5];
                projectileAngle = storedParameters[6];
                projectileRelativeAngle = storedParameters[7];
                bulletType = (AIEnemyType)((int)storedParameters[8]);
                return true;
            }
            else
            {
                Debug.LogError("Invalid parameters!");
            }
        }

        return false;
    }

    private void UpdateGuardedMapPoints(World world)
    {
        // Cleared first so the field ends up null, not stale, when no cell qualifies.
        guardedMapPoints = null;

        List<Vector2i> tempValidPoints = new List<Vector2i>();
        float guardRangeToPower2 = guardRange * guardRange;
        // The loop runs past guardRange, but offsets beyond it fail the circle test below. With
        // guardRange 2, offsets -2..4 are visited and only -2..2 can pass. With guardRange 0, only
        // the parent's own cell is tested.
        for (float x = -guardRange; x < guardRange * 2 + 1; x++)
        {
            for (float y = -guardRange; y < guardRange * 2 + 1; y++)
            {
                // The test is inclusive: with range 2, offset (2,0) is kept (4 <= 4) but (2,1) is
                // not (5 > 4).
                if (x * x + y * y <= guardRangeToPower2)
                {
                    // Parent position plus offset is truncated, so a parent at x 3.7 with offset
                    // -2 lands on cell 1.
                    int pointXToCheck = (int)(parentObject.GetX() + x);
                    int pointYToCheck = (int)(parentObject.GetY() + y);
                    if (pointXToCheck >= 0 && pointXToCheck < world.worldSizeX && pointYToCheck >= 0 && pointYToCheck < world.worldSizeY)
                    {
                        tempValidPoints.Add(new Vector2i(pointXToCheck, pointYToCheck));
                    }
                }
            }
        }

        // An empty result leaves null rather than an empty array.
        if (tempValidPoints.Count > 0)
        {
            guardedMapPoints = tempValidPoints.ToArray();
        }
    }

    public override void Update(World world, double deltaTime) { }
}
