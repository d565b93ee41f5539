using System.Collections.Generic;
using System;
using BasicTypes;
using UnityEngine;

/// <summary>
/// Charges with a constant velocity in the set direction until a wall or an obstacle was reached
/// </summary>
public class ChargeThroughBehavior : AIBehavior
{
    private float targetX;
    private float initialWaitTimer;
    private bool waitingToCharge;
    public ChargeThroughBehavior(AIBase parent) : base(parent, AIBehaviorType.ChargeThrough)
    {
    }

    protected override void StartAction()
    {
        if (!UpdateParameters())
        {
            parentObject.SetVelocity(0f);
        }

        waitingToCharge = true;
    }

    protected override void StopAction()
    {
        parentObject.SetVelocity(0f);
        targetX = parentObject.GetX();
        waitingToCharge = true;
    }

    public sealed override bool UpdateParameters()
    {
        if (storedParameters != null)
        {
            if (storedParameters.Length == 3)
            {
                parentObject.SetVelocity(storedParameters[0]);
                initialWaitTimer = storedParameters[1];
                int distanceInBlocks = (int)storedParameters[2];

                if (storedParameters[0] < 0.0f)
                {
                    targetX = parentObject.GetX() - distanceInBlocks;
                }
                else
                {
                    targetX = parentObject.GetX() + distanceInBlocks;
                }

                return true;
            }

            Debug.LogError("Invalid parameters!");
        }

        return false;
    }

    /// <summary>
    /// Gets the time left until the ai starts charging moving
    /// </summary>
    /// <returns>the time in seconds until the ai will start moving</returns>
    public double GetWaitTimeLeftInSeconds()
    {
        return initialWaitTimer - GetCurrentDuration().TotalSeconds;
    }

    /// <summary>
    /// Gets whether this ai is waiting before it starts charging in the chosen direction
    /// </summary>
    /// <returns>Whether this ai is still waiting before it charges</returns>
    public bool IsWaiting()
    {
        return waitingToCharge;
    }

    public override void Update(World world, double deltaTime)
    {
        float modifiedDeltaTime = (float)deltaTime;
        if (waitingToCharge)
        {
            double waitTime = initialWaitTimer - GetCurrentDuration().TotalSeconds;

            if (waitTime < 0.0f)
            {
                waitingToCharge = false;
                modifiedDeltaTime = (float)Math.Abs(waitTime);
            }
        }

        if (!waitingToCharge)
        {
            //Position calculations
            float currentParentX = parentObject.GetX();
            int currentParentY = (int)parentObject.GetY();

            float distanceMoveX = Math.Abs(parentObject.GetVelocityX() * modifiedDeltaTime);

            float parentMovedX = (parentObject.GetVelocityX() != 0 ? currentParentX + distanceMoveX * (parentObject.GetVelocityX() < 0 ? -1 : 1) : currentParentX);

            if (parentObject.GetVelocityX() < 0)
            {
                if (targetX > parentMovedX)
                {
                    parentMovedX = targetX;
                }
            }
            else if (parentObject.GetVelocityX() > 0)
            {
                if (targetX < parentMovedX)
                {
                    parentMovedX = targetX;
                }
            }

            int fromRoundedX = (int)currentParentX;
            int toRoundedX = (int)parentMovedX;
            if (parentObject.GetVelocityX() < 0)
            {
                fromRoundedX = (int)Math.Ceiling(currentParentX);
                toRoundedX = (int)parentMovedX;
            }
            else
            {
                fromRoundedX = (int)currentParentX;
                toRoundedX = (int)Math.Ceiling(parentMovedX);
            }

            Vector2i[] horizontalMovement = AIAlgorithms.GetPointsOnLine(fromRoundedX, currentParentY, toRoundedX, currentParentY);

            Vector2i[] pointToCheckBelowToMove = AIAlgorithms.GetPointsOnLine(fromRoundedX, currentParentY - 1, toRoundedX, currentParentY - 1);

            //collider checks
            Vector2i lastNonColliderPlacePossible = new Vector2i(fromRoundedX, currentParentY);
            World.BlockType currentParentBlock = world.GetBlockType(lastNonColliderPlacePossible);
            World.BlockType blockUnderParent = world.GetBlockType(lastNonColliderPlacePossible.x, lastNonColliderPlacePossible.y - 1);

            if (!ConfigData.DoesBlockHaveCollider(currentParentBlock)
                && parentObject.UnderstandsBlock(blockUnderParent))
            {
                if (horizontalMovement != null && horizontalMovement.Length > 0)
                {
                    for (int i = 0; parentObject.GetVelocityX() != 0 && i < horizontalMovement.Length; i++)
                    {
                        bool isClosedBlock = (horizontalMovement[i].x < 0 || !(horizontalMovement[i].x < world.worldSizeX));

                        //look for colliders down
                        bool isInvalidPlacePossible = isClosedBlock;
                        if (!isInvalidPlacePossible)
                        {
                            World.BlockType currentBlock = world.GetBlockType(horizontalMovement[i]);
                            if (ConfigData.DoesBlockHaveCollider(currentBlock))
                            {
                                isInvalidPlacePossible = true;
                            }
                            else
                            {
                                currentBlock = world.GetBlockType(pointToCheckBelowToMove[i]);
                                //if block below current point is not an understood block -> not a valid y position
                                if (!parentObject.UnderstandsBlock(currentBlock))
                                {
                                    isInvalidPlacePossible = true;
                                }
                            }
                        }

                        if (isInvalidPlacePossible)
                        {
                            //cancel movement if collider is in the way
                            parentMovedX = lastNonColliderPlacePossible.x;
                            Stop();
                            Debug.Log("Stop at obstacle, last valid: " + lastNonColliderPlacePossible);
                            break;
                        }

                        lastNonColliderPlacePossible = horizontalMovement[i];
                    }
                }
                else
                {
                    Stop();
                }
            }
            else
            {

                Debug.LogError("INSIDE A BLOCK OR ON AN INVALID BLOCK!");


            }

            parentObject.IncreaseTotalMoveDistance(Math.Abs(parentObject.GetX() - parentMovedX));
            parentObject.SetX(parentMovedX);
        }
    }


    /// <summary>
    /// Checks whether a horizontal path is free of colliders and whether the path does not end at a non-valid position, if this is verified the path coordinates are added to validMovement
    /// </summary>
    /// <param name="startX">The x coordinate to start from, needs to be the rounded value of the current ai position. startX - 1 will be checked</param>
    /// <param name="endX">The x coordinate to end at, needs to be the raw x value of the ai's next position</param>
    /// <param name="y">The value of the y line to check, e.g 10 means from y == 10 to y >= 10 is checked</param>
    /// <param name="validMovement">The List of coordinates to add the valid movement positions to</param>
    private void AddValidMovementPointsOnHorizontalPath(World world, int startX, int endX, int y, ref List<Vector2i> validMovement)
    {
        Vector2i[] horizontalMovement = AIAlgorithms.GetPointsOnLine(startX, y, endX, y);

        Vector2i[] pointsToCheckBelow = AIAlgorithms.GetPointsOnLine(startX, y - 1, endX, y - 1);

        for (int i = 0; i < horizontalMovement.Length; i++)
        {
            bool isClosedBlock = (horizontalMovement[i].x < 0 ||
                !(horizontalMovement[i].x < world.worldSizeX));

            //look for colliders down
            bool isInvalidPlacePossible = isClosedBlock;
            if (!isInvalidPlacePossible)
            {
                World.BlockType currentBlock = world.GetBlockType(horizontalMovement[i]);
                if (ConfigData.DoesBlockHaveCollider(currentBlock))
                {
                    isInvalidPlacePossible = true;
                }
                else
                {
                    currentBlock = world.GetBlockType(pointsToCheckBelow[i]);
                    //if block below current point is not an understood block -> not a valid y position
                    if (!parentObject.UnderstandsBlock(currentBlock))
                    {
                        isInvalidPlacePossible = true;
                    }
                }
            }

            if (isInvalidPlacePossible)
            {
                //cancel movement if collider is in the way
                break;
            }

            //valid movement, walk further
            validMovement.Add(horizontalMovement[i]);
        }
    }
}
