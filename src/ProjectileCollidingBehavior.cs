/*
 * Moves a projectile in a straight line after an initial wait and kills it at the first solid cell
 * or world edge. StartAction takes the wait time from the parent's projectile data and the
 * velocity from the parameters, then marks the projectile as waiting both here and in that data.
 * While waiting, Update keeps checking that the projectile data and its parent exist and that the
 * parent is alive, and kills the projectile otherwise. It releases the projectile once this
 * behavior's elapsed duration passes the wait time. Once moving, each frame scans the cells
 * between old and new position and stops on the last free one.
 */
using System;
using BasicTypes;
using UnityEngine;

public class ProjectileCollidingBehavior : AIBehavior
{
    private float initialWaitTimeInSeconds = 0f;
    private bool waiting = false;

    public ProjectileCollidingBehavior(AIBase parent)
        : base(parent, AIBehaviorType.ProjectileColliding)
    {

    }

    protected override void StartAction()
    {
        // Without projectile data, the wait time keeps its previous value, which is zero on the
        // first start.
        if (parentObject.GetProjectileData() != null)
        {
            initialWaitTimeInSeconds = parentObject.GetProjectileData().GetInitialWaitTime();
        }
        if (!UpdateParameters())
        {
            parentObject.SetVelocity(0);
        }
        // Every start begins waiting, even with a zero wait, so movement is always released
        // through Update.
        this.waiting = true;
        if (parentObject.GetProjectileData() != null) parentObject.GetProjectileData().SetWaiting(waiting);
    }

    protected override void StopAction()
    {
        parentObject.SetVelocity(0);
        this.waiting = true;
        parentObject.GetProjectileData().SetWaiting(waiting);
    }

    /// <summary>
    /// 0:Velocity X,
    /// 1:VelocityY
    /// </summary>
    /// <returns></returns>
    public sealed override bool UpdateParameters()
    {
        if (storedParameters != null)
        {
            if (storedParameters.Length == 2)
            {
                parentObject.SetVelocity(storedParameters[0], storedParameters[1]);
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
        // The value turns negative once the elapsed duration of this behavior exceeds the wait.
        return initialWaitTimeInSeconds - this.GetCurrentDuration().TotalSeconds;
    }

    public bool IsWaiting()
    {
        return this.waiting;
    }

    public override void Update(World world, double deltaTime)
    {
        float tempDeltaTime = (float)deltaTime;
        if (this.waiting)
        {
            if (parentObject.GetProjectileData() != null && parentObject.GetProjectileData().GetParent() != null && parentObject.GetProjectileData().GetParent().IsAlive())
            {
                double totalTimeLeftInSeconds = this.initialWaitTimeInSeconds - this.GetCurrentDuration().TotalSeconds;
                if (totalTimeLeftInSeconds < 0)
                {
                    this.waiting = false;
                    parentObject.GetProjectileData().SetWaiting(waiting);
                    // On release, only the time past the wait is used for this frame's movement.
                    // Example: wait 1.0 and elapsed 1.2 move the projectile for 0.2 s.
                    tempDeltaTime = (float)Math.Abs(totalTimeLeftInSeconds);
                }
            }
            else
            {
                // A missing or dead parent kills the projectile and returns before any movement.
                parentObject.Kill();
                return;
            }
        }

        // Checked again so the frame that releases the projectile also moves it.
        if (!waiting)
        {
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

            // Moving left or down starts at the ceiling and ends at the truncated target; the
            // other direction the reverse, so whole cells are scanned.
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

            World.BlockType blockTypeOnCurrentPos = world.GetBlockType(lastGeneratedPoint);
            // A projectile starting inside a collider logs an error, skips the scan and moves
            // straight to the target.
            if (!ConfigData.DoesBlockHaveCollider(blockTypeOnCurrentPos))
            {
                if (pointsOnLine != null && pointsOnLine.Length > 0)
                {
                    // The scan also stops if the parent's velocity is zero on both axes.
                    for (int i = 0; i < pointsOnLine.Length && (parentObject.GetVelocityX() != 0.0f || parentObject.GetVelocityY() != 0.0f); i++)
                    {
                        bool hitSolidBlock = pointsOnLine[i].x < 0 || pointsOnLine[i].y < 0 || pointsOnLine[i].x >= world.worldSizeX || pointsOnLine[i].y >= world.worldSizeY;
                        if (!hitSolidBlock)
                        {
                            World.BlockType blockType = world.GetBlockType(pointsOnLine[i]);
                            if (ConfigData.DoesBlockHaveCollider(blockType))
                            {
                                hitSolidBlock = true;
                            }
                        }

                        if (hitSolidBlock)
                        {
                            // On a hit, the end snaps to the last free cell's integer coordinates;
                            // the position is still written below, after the kill.
                            endX = lastGeneratedPoint.x;
                            endY = lastGeneratedPoint.y;
                            parentObject.Kill();
                            break;
                        }

                        lastGeneratedPoint = pointsOnLine[i];

                    }
                }
            }
            else
            {
                Debug.LogError("BULLET INSIDE A BLOCK!");
            }

            // Only horizontal displacement is added to the total move distance here.
            parentObject.IncreaseTotalMoveDistance(Math.Abs(parentObject.GetX() - endX));
            parentObject.SetPosition(endX, endY);
        }
    }
}
