/*
 * Walks its parent AI horizontally along one block row and turns it around at obstacles.
 * StartAction sets the walking velocity from the single stored parameter through UpdateParameters,
 * and zeroes it when no valid parameter exists; StopAction zeroes it. Update turns velocity times
 * frame time into a distance. It passes position, distance and velocity by reference to a
 * recursive helper, then writes back the position, the velocity and the distance walked.
 */
using BasicTypes;
using System;
using UnityEngine;

public class WalkBehavior : AIBehavior
{
    public WalkBehavior(AIBase parent)
        : base(parent, AIBehaviorType.Walk)
    {

    }

    protected override void StartAction()
    {
        if (!UpdateParameters())
        {
            base.parentObject.SetVelocity(0f);
        }
    }

    protected override void StopAction()
    {
        parentObject.SetVelocity(0f);
    }

    public sealed override bool UpdateParameters()
    {
        if(storedParameters != null)
        {
            // Exactly one parameter is accepted. Null returns false without a message, and any
            // other count logs an error first.
            if (storedParameters.Length == 1)
            {
                base.parentObject.SetVelocity(storedParameters[0], 0f);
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
        float newX = parentObject.GetX();
        float distance = Math.Abs(parentObject.GetVelocityX() * (float)deltaTime);
        float newVelX = parentObject.GetVelocityX();
        float newDistanceMoved = 0f;

        int y = (int)parentObject.GetY();

        GetNewPositionAndVelocityByDistanceLeft(world, y, ref newX, ref distance, ref newVelX, ref newDistanceMoved);

        // Adds the distance walked before any bounce to whatever remaining distance the helper
        // left.
        parentObject.IncreaseTotalMoveDistance(newDistanceMoved + distance);
        parentObject.SetVelocityX(newVelX);
        parentObject.SetX(newX);

    }

    private void GetNewPositionAndVelocityByDistanceLeft(World world, int y, ref float tempX, ref float distanceXLeft, ref float tempVelocityX, ref float totalMoveDistanceX)
    {
        float newTempX = (tempVelocityX != 0f) ? tempX + (distanceXLeft * (tempVelocityX < 0f ? -1 : 1)) : tempX;

        int originalX = (int)tempX;
        int checkX = (int)newTempX;

        // Cells are rounded outward so the scan covers every cell the move touches. Moving right
        // from 3.4 to 5.2 scans x 3 to 6, and moving left from 3.4 to 1.6 scans x 4 down to 1. A
        // zero velocity takes the right-moving branch.
        if (tempVelocityX < 0)
        {
            originalX = (int)Math.Ceiling(tempX);
            checkX = (int)newTempX;
        }
        else
        {
            originalX = (int)tempX;
            checkX = (int)Math.Ceiling(newTempX);
        }

        Vector2i[] checkPoints = AIAlgorithms.GetPointsOnLine(originalX, y, checkX, y);
        // This array is indexed with the same i as checkPoints, which relies on both lines
        // spanning the same x range.
        Vector2i[] headCheckPoints = AIAlgorithms.GetPointsOnLine(originalX, y - 1, checkX, y - 1);

        // Keeps the last passable cell across iterations. Starting it at the origin means a
        // collision on the first point snaps the AI back to the start cell.
        Vector2i pointLastChecked = new Vector2i(originalX, y);        //Has to be out of the loop!

        World.BlockType targetBlock = world.GetBlockType(pointLastChecked);
        World.BlockType targetHeadBlock = world.GetBlockType(pointLastChecked.x, pointLastChecked.y - 1);
        // Scanning needs a free start cell with a head block the parent understands. If either
        // fails, an error is logged and the full move at the end is still applied.
        if (!ConfigData.DoesBlockHaveCollider(targetBlock) && parentObject.UnderstandsBlock(targetHeadBlock))
        {
            if (checkPoints != null && checkPoints.Length > 0)
            {
                for (int i = 0; i < checkPoints.Length; i++)
                {
                    bool collision = checkPoints[i].x < 0 || checkPoints[i].x >= world.worldSizeX ? true : false;

                    if (!collision)
                    {
                        World.BlockType checkBlockType = world.GetBlockType(checkPoints[i]);
                        if(ConfigData.DoesBlockHaveCollider(checkBlockType))
                        {
                            collision = true;
                        }
                        else
                        {
                            checkBlockType = world.GetBlockType(headCheckPoints[i]);
                            if(!parentObject.UnderstandsBlock(checkBlockType))
                            {
                                collision = true;
                            }
                        }
                    }

                    if (collision)
                    {
                        // Example: moving right at velocity 2 from x 3, with points 3, 4 and 5 and
                        // a hit on 5, gives oldPros 9, targetX 4, distanceTooMuch 5 and finalX 1,
                        // so the AI lands on 4.
                        float oldPros = tempX + (tempVelocityX * checkPoints.Length);

                        float targetX = (float)pointLastChecked.x;
                        float distanceTooMuch = Math.Abs(oldPros - targetX) * ((tempVelocityX != 0f) ? ((tempVelocityX > 0) ? 1 : -1) : 0);

                        tempVelocityX = tempVelocityX * -1;

                        float finalX = (oldPros - distanceTooMuch) - tempX;

                        // There is no room to move, so the velocity is zeroed, Stop is called and
                        // tempX stays where it is.
                        if (finalX == 0)
                        {
                            tempVelocityX = 0f;
                            Stop();
                            return;
                        }
                        else
                        {
                            tempX = tempX + finalX;

                            float moveDistanceReal = Math.Abs(finalX);
                            totalMoveDistanceX += moveDistanceReal;

                            // The leftover distance is spent in the reversed direction by the
                            // recursive call. Returning afterwards keeps the final assignment from
                            // overwriting the bounced position.
                            distanceXLeft = Math.Abs(distanceXLeft) - moveDistanceReal;
                            distanceXLeft = Math.Abs(distanceXLeft);

                            GetNewPositionAndVelocityByDistanceLeft(world, y, ref tempX, ref distanceXLeft, ref tempVelocityX, ref totalMoveDistanceX);
                            return;
                        }                        
                    }
                    pointLastChecked = checkPoints[i];
                }
            }
        }
        else
        {
            Debug.LogError("INSIDE A BLOCK OR ON AN INVALID BLOCK!");
        }


        // This line is reached when no collision was found or the start cell was invalid.
        tempX = newTempX;
    }
}
