/*
 * Moves an AI object in a straight line with a 2D velocity, reversing both components whenever its
 * path meets a collider or the world edge. Update turns velocity and frame time into per-axis
 * distances. GetNewPositionAndVelocityByDistanceLeft walks the grid cells on the line, moves to
 * the last free cell on a hit, flips the velocity and recurses with the distance left. The final
 * position, velocity and an estimated path length are written back to the parent.
 */
using System;
using BasicTypes;
using UnityEngine;

public class PingPongBehavior : AIBehavior
{
    public PingPongBehavior(AIBase parent)
        : base(parent, AIBehaviorType.PingPong)
    {

    }

    protected override void StartAction()
    {
        if (!UpdateParameters())
        {
            parentObject.SetVelocity(0);
        }
    }

    protected override void StopAction()
    {
        parentObject.SetVelocity(0);
    }

    /// <summary>
    /// 0:Velocity X,
    /// 1:Velocity Y
    /// </summary>
    /// <returns></returns>
    public sealed override bool UpdateParameters()
    {
        if (storedParameters != null)
        {
            if (storedParameters.Length == 2)
            {
                // The behavior keeps no state of its own; the parameters only set the parent's
                // velocity.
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

    public override void Update(World world, double deltaTime)
    {
        float tempX = parentObject.GetX();
        float tempY = parentObject.GetY();

        // Distances are kept non-negative; direction comes from the velocity signs.
        float distanceXLeft = Math.Abs(parentObject.GetVelocityX() * (float)deltaTime);
        float distanceYLeft = Math.Abs(parentObject.GetVelocityY() * (float)deltaTime);
        float tempVelocityX = parentObject.GetVelocityX();
        float tempVelocityY = parentObject.GetVelocityY();
        float totalMoveDistanceX = 0.0f;
        float totalMoveDistanceY = 0.0f;
        GetNewPositionAndVelocityByDistanceLeft(world, ref tempX, ref tempY, ref distanceXLeft, ref distanceYLeft, ref tempVelocityX, ref tempVelocityY, ref totalMoveDistanceX, ref totalMoveDistanceY);

        // Per axis, bounced legs plus the final leg are summed, then combined as a hypotenuse.
        // Example: 3 in x and 4 in y add 5.
        float totalMoveDistance = (float)Math.Sqrt(Math.Pow(totalMoveDistanceX + distanceXLeft, 2) + Math.Pow(totalMoveDistanceY + distanceYLeft, 2));

        parentObject.IncreaseTotalMoveDistance(totalMoveDistance);
        parentObject.SetVelocity(tempVelocityX, tempVelocityY);
        parentObject.SetPosition(tempX, tempY);
    }

    private void GetNewPositionAndVelocityByDistanceLeft(World world, ref float tempX, ref float tempY, ref float distanceXLeft, ref float distanceYLeft, ref float tempVelocityX, ref float tempVelocityY, ref float totalMoveDistanceX, ref float totalMoveDistanceY)
    {
        // Target point after covering the remaining distance on each axis; an axis with zero
        // velocity stays put.
        float endX = tempVelocityX != 0.0f ? (tempX + (distanceXLeft * (tempVelocityX < 0.0f ? -1 : 1))) : tempX;
        float endY = tempVelocityY != 0.0f ? (tempY + (distanceYLeft * (tempVelocityY < 0.0f ? -1 : 1))) : tempY;
        int startBlockX = (int)tempX;
        int endBlockX = (int)endX;
        int startBlockY = (int)tempY;
        int endBlockY = (int)endY;

        // Moving left or down starts at the ceiling of the coordinate and ends at the truncated
        // target. The other direction starts truncated and ends at the ceiling, so whole cells on
        // both sides are scanned.
        if (tempVelocityX < 0.0f)//if left
        {
            startBlockX = (int)Math.Ceiling((double)tempX);
            endBlockX = (int)endX;
        }
        else
        {
            startBlockX = (int)tempX;
            endBlockX = (int)Math.Ceiling((double)endX);
        }

        if (tempVelocityY < 0.0f)//if down
        {
            startBlockY = (int)Math.Ceiling((double)tempY);
            endBlockY = (int)endY;
        }
        else
        {
            startBlockY = (int)tempY;
            endBlockY = (int)Math.Ceiling((double)endY);
        }

        // The straight path is checked as one rasterized line of cells from the start block to the
        // end block.
        Vector2i[] pointsOnLine = AIAlgorithms.GetPointsOnLine(startBlockX, startBlockY, endBlockX, endBlockY);

        Vector2i lastGeneratedPoint = new Vector2i(startBlockX, startBlockY);
        World.BlockType blockTypeOnCurrentPos = world.GetBlockType(lastGeneratedPoint);
        // A start cell with a collider logs an error and skips the scan, jumping straight to the
        // target.
        if (!ConfigData.DoesBlockHaveCollider(blockTypeOnCurrentPos))
        {
            if (pointsOnLine != null && pointsOnLine.Length > 0)
            {
                for (int i = 0; i < pointsOnLine.Length; i++)
                {
                    // Any point outside the world on either axis counts as a hit.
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
                        // Same landing math as a one-axis walker, per axis: each coordinate moves
                        // to the last free cell. An axis with zero velocity gets sign 0 and moves
                        // 0.
                        float possibleEndX = tempX + (tempVelocityX) * pointsOnLine.Length;
                        float possibleEndY = tempY + (tempVelocityY) * pointsOnLine.Length;
                        float blockX = lastGeneratedPoint.x;
                        float blockY = lastGeneratedPoint.y;
                        float lastDistanceX = Math.Abs(possibleEndX - blockX) * (tempVelocityX != 0 ? (tempVelocityX > 0 ? 1 : -1) : 0);
                        float lastDistanceY = Math.Abs(possibleEndY - blockY) * (tempVelocityY != 0 ? (tempVelocityY > 0 ? 1 : -1) : 0);

                        float distanceX = (possibleEndX - lastDistanceX - tempX);
                        float distanceY = (possibleEndY - lastDistanceY - tempY);

                        tempX = tempX + distanceX;
                        tempY = tempY + distanceY;

                        // Both components are reversed, so the object bounces straight back along
                        // its path rather than reflecting off the surface.
                        tempVelocityX = tempVelocityX * -1;
                        tempVelocityY = tempVelocityY * -1;

                        // If neither axis moved, it is already at the last free cell, so it stops
                        // instead of recursing in place.
                        if (distanceX == 0 && distanceY == 0)
                        {
                            Stop();
                            return;
                        }

                        float diffX = Math.Abs(distanceX);
                        float diffY = Math.Abs(distanceY);

                        totalMoveDistanceX += diffX;
                        totalMoveDistanceY += diffY;

                        distanceXLeft = (Math.Abs(distanceXLeft)) - diffX;
                        distanceYLeft = (Math.Abs(distanceYLeft)) - diffY;

                        distanceXLeft = Math.Abs(distanceXLeft);
                        // Example: 2.0 left on x and 0.7 moved leaves 1.3 to travel in the new
                        // direction.
                        distanceYLeft = Math.Abs(distanceYLeft);

                        GetNewPositionAndVelocityByDistanceLeft(world, ref tempX, ref tempY, ref distanceXLeft, ref distanceYLeft, ref tempVelocityX, ref tempVelocityY, ref totalMoveDistanceX, ref totalMoveDistanceY);
                        // The return stops the assignments below from overwriting the bounced
                        // position.
                        return;
                    }
                    lastGeneratedPoint = pointsOnLine[i];
                }
            }
        }
        else
        {
            Debug.LogError("INSIDE A BLOCK!");
        }

        // No hit, so the full target is reached.
        tempX = endX;
        tempY = endY;
    }

}
