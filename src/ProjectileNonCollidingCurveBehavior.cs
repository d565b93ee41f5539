/*
 * Moves a projectile after an initial wait, passing through blocks and turning its velocity each
 * frame so it travels on a curve. It dies when its lifetime runs out, when it would leave the
 * world, or when its projectile data or that data's parent is missing or dead. StartAction reads
 * the wait time from the projectile data and velocity, lifetime and turn rate from the parameters,
 * and marks it waiting. After each frame that actually moves it, Update rotates the velocity by
 * curveDirection × deltaTime radians while keeping its speed.
 */
using System;
using BasicTypes;
using UnityEngine;

public class ProjectileNonCollidingCurveBehavior : AIBehavior
{
    private float initialWaitTimeInSeconds = 0f;
    private float initialWaitTimer = 0f;
    private float lifetimeInSeconds = 0f;
    /// <summary>
    /// Turn rate in radians per second; positive values rotate the velocity from +x toward +y.
    /// </summary>
    private float curveDirection = 0f;
    private bool waiting = false;

    public ProjectileNonCollidingCurveBehavior(AIBase parent)
        : base(parent, AIBehaviorType.ProjectileNonCollidingCurve)
    {

    }

    protected override void StartAction()
    {
        if (parentObject.GetProjectileData() != null)
        {
            initialWaitTimeInSeconds = parentObject.GetProjectileData().GetInitialWaitTime();
        }
        if (!UpdateParameters())
        {
            parentObject.SetVelocity(0);
            // With lifetime zero the next Update kills the projectile; curveDirection keeps
            // whatever it held before.
            this.lifetimeInSeconds = 0;
        }
        this.initialWaitTimer = initialWaitTimeInSeconds;
        this.waiting = true;
        if (parentObject.GetProjectileData() != null)
        {
            parentObject.GetProjectileData().SetWaiting(waiting);
        }
    }

    protected override void StopAction()
    {
        this.waiting = true;
        parentObject.GetProjectileData().SetWaiting(waiting);
        parentObject.SetVelocity(0);
    }

    /// <summary>
    /// 0:Velocity X,
    /// 1:VelocityY,
    /// 2:Lifetime in seconds
    /// 3:Curve Direction
    /// </summary>
    /// <returns></returns>
    public sealed override bool UpdateParameters()
    {
        if (storedParameters != null)
        {
            if (storedParameters.Length == 4)
            {
                parentObject.SetVelocity(storedParameters[0], storedParameters[1]);
                this.lifetimeInSeconds = storedParameters[2];
                this.curveDirection = storedParameters[3];
                return true;
            }
            else
            {
                Debug.LogError("Invalid parameters!");
            }
        }

        return false;
    }

    public double GetWaitTimeLeftInSeconds()
    {
        return initialWaitTimer - this.GetCurrentDuration().TotalSeconds;
    }

    public bool IsWaiting()
    {
        return this.waiting;
    }

    public override void Update(World world, double deltaTime)
    {
        // Checked before the wait logic, so no lifetime left kills it even while waiting.
        if (lifetimeInSeconds <= 0)
        {
            parentObject.Kill();
            return;
        }

        float tempDeltaTime = (float)deltaTime;
        if (this.waiting)
        {
            if (parentObject.GetProjectileData() != null && parentObject.GetProjectileData().GetParent() != null && parentObject.GetProjectileData().GetParent().IsAlive())
            {
                double totalTimeLeftInSeconds = this.initialWaitTimer - this.GetCurrentDuration().TotalSeconds;
                if (totalTimeLeftInSeconds < 0)
                {
                    this.waiting = false;
                    parentObject.GetProjectileData().SetWaiting(waiting);
                    // On release, only the overshoot past the wait counts as this frame's time.
                    // Example: wait 1.0 and elapsed 1.3 move it for 0.3 s.
                    tempDeltaTime = (float)Math.Abs(totalTimeLeftInSeconds);
                }
            }
            else
            {
                parentObject.Kill();
                return;
            }
        }

        if (!waiting)
        {
            // Lifetime drains only while moving, so the wait adds to the projectile's total time
            // alive.
            lifetimeInSeconds -= tempDeltaTime;
            float tempX = parentObject.GetX();
            float tempY = parentObject.GetY();

            float distanceXLeft = Math.Abs(parentObject.GetVelocityX() * tempDeltaTime);
            float distanceYLeft = Math.Abs(parentObject.GetVelocityY() * tempDeltaTime);
            float tempVelocityX = parentObject.GetVelocityX();
            float tempVelocityY = parentObject.GetVelocityY();

            float endX = parentObject.GetVelocityX() != 0.0f ? (tempX + (distanceXLeft * (parentObject.GetVelocityX() < 0.0f ? -1 : 1))) : tempX;
            float endY = parentObject.GetVelocityY() != 0.0f ? (tempY + (distanceYLeft * (parentObject.GetVelocityY() < 0.0f ? -1 : 1))) : tempY;
            int startBlockX = (int)tempX;
            int endBlockX = (int)endX;
            int startBlockY = (int)tempY;
            int endBlockY = (int)endY;

            if (tempVelocityX < 0.0f)//if left
            {
                startBlockX = (int)Math.Ceiling(tempX);
                endBlockX = (int)endX;
            }
            else
            {
                startBlockX = (int)tempX;
                endBlockX = (int)Math.Ceiling(endX);
            }

            if (tempVelocityY < 0.0f)//if down
            {
                startBlockY = (int)Math.Ceiling(tempY);
                endBlockY = (int)endY;
            }
            else
            {
                startBlockY = (int)tempY;
                endBlockY = (int)Math.Ceiling(endY);
            }

            Vector2i[] pointsOnLine = AIAlgorithms.GetPointsOnLine(startBlockX, startBlockY, endBlockX, endBlockY);

            Vector2i lastGeneratedPoint = new Vector2i(startBlockX, startBlockY);

            if (pointsOnLine != null && pointsOnLine.Length > 0)
            {
                for (int i = 0; i < pointsOnLine.Length && (parentObject.GetVelocityX() != 0.0f || parentObject.GetVelocityY() != 0.0f); i++)
                {
                    // Only leaving the world ends the flight; blocks on the path are ignored.
                    bool hitSolidBlock = pointsOnLine[i].x < 0 || pointsOnLine[i].y < 0 || pointsOnLine[i].x >= world.worldSizeX || pointsOnLine[i].y >= world.worldSizeY;
                    if (hitSolidBlock)
                    {
                        endX = lastGeneratedPoint.x;
                        endY = lastGeneratedPoint.y;
                        parentObject.Kill();
                        break;
                    }

                    lastGeneratedPoint = pointsOnLine[i];
                }
            }

            double distanceTravelledInX = Math.Abs(parentObject.GetX() - endX);
            double distanceTravelledInY = Math.Abs(parentObject.GetY() - endY);
            double totalDistance = (float)(Math.Pow(distanceTravelledInX, 2) + Math.Pow(distanceTravelledInY, 2));
            // Position, distance and turning are applied only when the projectile moved. A frame
            // with no displacement leaves both position and velocity as they were.
            if (totalDistance != 0)
            {
                parentObject.IncreaseTotalMoveDistance((float)Math.Sqrt(totalDistance));
                parentObject.SetPosition(endX, endY);
                double oldDirection = Math.Atan2(tempVelocityY, tempVelocityX);
                // The turn uses the frame's full deltaTime, not the shortened release time.
                // Example: rate 1.57 and deltaTime 0.1 turn about 0.157 rad, so velocity (10,0)
                // becomes about (9.88,1.56).
                double newDirection = oldDirection + curveDirection * deltaTime;
                // Speed is measured before the turn and reapplied, so only the direction changes.
                double speedMag = Math.Sqrt(parentObject.GetVelocityX() * parentObject.GetVelocityX() + parentObject.GetVelocityY() * parentObject.GetVelocityY());
                double newVelocityDirectionX = speedMag * Math.Cos(newDirection);
                double newVelocityDirectionY = speedMag * Math.Sin(newDirection);
                parentObject.SetVelocityX((float)newVelocityDirectionX);
                parentObject.SetVelocityY((float)newVelocityDirectionY);
            }
        }
    }
}
