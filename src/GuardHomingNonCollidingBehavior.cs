using System.Collections.Generic;
using System;
using UnityEngine;
using BasicTypes;

/// <summary>
/// Hovers and homes to a target player within the guard area
/// </summary>
public class GuardHomingNonCollidingBehavior : AIBehavior
{
    private float velocity;
    
    private Vector2i homePoint;

    //Contains each map point guarded by this ai as a vector

    //contains all map points that are within guardRange

    private Vector2i[] guardedMapPoints;

    //amount of wiggle in map points for linear movement. e.g. guardRange == 1 => aggro at + or - 1 block
    private int aggroRange;

    //The distance of the target where the ai flees
    private int fleeRangeSquared;

    //const pot if the ai is really close to the player
    private const float snapRangeSquared = 0.004f;

    private Player targetPlayer;

    //Aggro player timer, players will not be checked again until they have left the aggro range OR another guarding ai has aggroed too 
    //this is to save performance and still detect player switches
    private double timeSinceLastMapPointUpdateInSeconds;
    private const double guardMapPointUpdateInterval = 0.5;

    public GuardHomingNonCollidingBehavior(AIBase parent) : base(parent, AIBehaviorType.GuardHomingNonColliding)
    {
    }

    protected override void StartAction()
    {
        if (!UpdateParameters())
        {
            velocity = 0f;
            aggroRange = 0;
            fleeRangeSquared = 0;
        }

        parentObject.SetVelocity(0f);
        targetPlayer = null;
        timeSinceLastMapPointUpdateInSeconds = guardMapPointUpdateInterval;
        guardedMapPoints = null;
    }

    protected override void StopAction()
    {
        parentObject.SetVelocity(0f);
        timeSinceLastMapPointUpdateInSeconds = guardMapPointUpdateInterval;
        guardedMapPoints = null;
    }

    public sealed override bool UpdateParameters()
    {
        if (storedParameters != null)
        {
            if (storedParameters.Length == 5)
            {
                velocity = storedParameters[0];
                homePoint = new Vector2i((int)storedParameters[1], (int)storedParameters[2]);
                aggroRange = (int)storedParameters[3];
                fleeRangeSquared = (int)(storedParameters[4] * storedParameters[4]);

                return true;
            }

            Debug.LogError("Invalid parameters!");
        }

        return false;
    }

    /// <summary>
    /// Checks if the ai found a player in its area, if so it will home the target
    /// </summary>
    /// <param name="world">Contains the world and its associated data (blocks, ai's), which this ai is a part of</param>
    /// <param name="deltaTime">The time delta in seconds the update needs to represent</param>
    public override void Update(World world, double deltaTime)
    {
        if (world.GetAIEnemyActionState() == World.AIEnemyActionState.Active)
        {
            //attack/flee code
            timeSinceLastMapPointUpdateInSeconds += (float)deltaTime;

            //Client targetPlayer until player is no longer in the area
            string newTargetPlayerID = null;
            if (targetPlayer != null && targetPlayer.myPlayerData != null)
            {
                newTargetPlayerID = targetPlayer.myPlayerData.playerId;
            }

            if (newTargetPlayerID != parentObject.GetTargetPlayerID())
            {
                //player ids are unequal and no player object was found (either this client ai has no object targetted but the sync target is invalid, or the target could not be found)
                if (string.IsNullOrEmpty(parentObject.GetTargetPlayerID()))
                {
                    targetPlayer = null;
                }
                else if (StaticPlayer.playerData.playerId == parentObject.GetTargetPlayerID())
                {
                    targetPlayer = ControllerHelper.worldController.player;
                }
                else if (NetworkPlayers.GetOtherPlayerGameObject(parentObject.GetTargetPlayerID()) != null)
                {
                    targetPlayer = NetworkPlayers.GetOtherPlayerGameObject(parentObject.GetTargetPlayerID()).GetComponent<Player>();
                }
            }

            if (targetPlayer == null)
            {
                if (velocity != 0)
                {
                    //Client target search logic
                    //only update every 500ms to improve performance (targetting once is ok, since walking in and out of range is possible by directly using the client directly)
                    if (timeSinceLastMapPointUpdateInSeconds > guardMapPointUpdateInterval)
                    {
                        UpdateGuardedMapPoints(world);
                        timeSinceLastMapPointUpdateInSeconds = 0.0;
                    }

                    if (targetPlayer == null)
                    {
                        //set back to home point
                        if (parentObject.GetX() != homePoint.x || parentObject.GetY() != homePoint.y)
                        {
                            // get distance to home point
                            float dirX = homePoint.x - parentObject.GetX();
                            float dirY = homePoint.y - parentObject.GetY();
                            float sumDir = dirX * dirX + dirY * dirY;

                            if (sumDir <= snapRangeSquared)
                            {
                                parentObject.SetVelocity(0f);
                                parentObject.SetPosition(homePoint);
                            }
                            else
                            {
                                float distance = (float)Math.Sqrt(sumDir);
                                float percX = Math.Abs(dirX) / distance * velocity;
                                float percY = Math.Abs(dirY) / distance * velocity;
                                if (dirX < 0)
                                    percX *= -1;
                                if (dirY < 0)
                                    percY *= -1;

                                parentObject.SetVelocity(percX, percY);
                            }
                        }
                        else
                        {
                            parentObject.SetVelocity(0f);
                        }
                    }
                }
            }
            else
            {
                //home in on the target as long as it is within the flee range
                float startX, startY;
                PositionConversions.ConvertPlayersWorldPointToAccurateMapPointFromFeet(targetPlayer.currentPlayerPosition.x, targetPlayer.currentPlayerPosition.y, out startX, out startY);

                float dirX = startX - parentObject.GetX();
                float dirY = startY - parentObject.GetY();

                float sumDir = dirX * dirX + dirY * dirY;

                if(sumDir < fleeRangeSquared)
                {
                    if (sumDir <= snapRangeSquared)
                    {
                        parentObject.SetVelocity(parentObject.GetVelocityX() * 0.5f, parentObject.GetVelocityY() * 0.5f);
                    }
                    else
                    {
                        //Home in on the target
                        float distance = (float)Math.Sqrt(sumDir);

                        float percX = dirX / distance;
                        float percY = dirY / distance;

                        float actualVelX = percX * velocity;
                        float actualVelY = percY * velocity;

                        parentObject.SetVelocity(actualVelX, actualVelY);
                    }
                }
                else
                {
                    targetPlayer = null;
                    parentObject.PlayerDetected(parentObject.GetRoundedMapPoint(), null);
                }
            }

            UpdateMovement(world, deltaTime);
        }
    }

    /// <summary>
    /// Updates the guarded blocks depending on the range and the parentObject's position
    /// </summary>
    /// <param name="world">The world object to check the world size</param>
    private void UpdateGuardedMapPoints(World world)
    {
        guardedMapPoints = null;

        List<Vector2i> pointsToGuard = new List<Vector2i>();

        float rangeInQuadraticSize = aggroRange * aggroRange;

        for (float i = -aggroRange; i < (aggroRange * 2) + 1; i++)
        {
            for (float j = -aggroRange; j < (aggroRange * 2) + 1; j++)
            {
                float distanceBetweenPoints = i * i + j * j;
                if(distanceBetweenPoints <= rangeInQuadraticSize)
                {
                    int x = (int)(parentObject.GetX() + i);
                    int y = (int)(parentObject.GetY() + j);

                    if(x >= 0 && x < world.worldSizeX && y >= 0 && y < world.worldSizeY)
                    {
                        pointsToGuard.Add(new Vector2i(x, y));
                    }
                }
            }
        }

        if(pointsToGuard.Count > 0)
        {
            guardedMapPoints = pointsToGuard.ToArray();
        }
    }

    /// <summary>
    /// Updates the movement of this ai by checking the map positions it needs to check.
    /// </summary>
    /// <param name="world">World</param>
    /// <param name="deltaTime">Time in seconds since the last update loop</param>
    private void UpdateMovement(World world, double deltaTime)
    {
        //don't move
        if (parentObject.GetVelocityX() == 0f && parentObject.GetVelocityY() == 0f)
        {
            return;
        }

        float currentXPos = parentObject.GetX();
        float currentYPos = parentObject.GetY();

        // Distance needs to be status independent, hence using the raw delta time
        float distanceMoveX = Math.Abs(parentObject.GetVelocityX() * (float)deltaTime);
        float distanceMoveY = Math.Abs(parentObject.GetVelocityY() * (float)deltaTime);

        //The actual velocity in a spedific dimension, eliminates problems with velocity == 0, where the movement would still continue-
        float velocityX = parentObject.GetVelocityX();
        float velocityY = parentObject.GetVelocityY();

        float toAimPosX = parentObject.GetVelocityX() != 0f ? currentXPos + distanceMoveX * (parentObject.GetVelocityX() < 0f ? -1 : 1) : currentXPos;
        float toAimPosY = parentObject.GetVelocityY() != 0f ? currentYPos + distanceMoveY * (parentObject.GetVelocityY() < 0f ? -1 : 1) : currentYPos;

        int fromRoundedX = (int)currentXPos;
        int toRoundedX = (int)toAimPosX;
        int fromRoundedY = (int)currentYPos;
        int toRoundedY = (int)toAimPosY;

        //find the closes edge for ai collider checks, so aggro blocks too high above the head or too low don't get checked
        if (velocityX < 0)
        {
            fromRoundedX = (int)Math.Ceiling(currentXPos);
            toRoundedX = (int)toAimPosX;
        }
        else
        {
            fromRoundedX = (int)currentXPos;
            toRoundedX = (int)Math.Ceiling(toAimPosX);
        }

        if (velocityY < 0)
        {
            fromRoundedY = (int)Math.Ceiling(currentYPos);
            toRoundedY = (int)toAimPosY;
        }
        else
        {
            fromRoundedY = (int)currentYPos;
            toRoundedY = (int)Math.Ceiling(toAimPosY);
        }

        //Get the points needed to check for colliders by fitting a line between the current and the aim position points
        Vector2i[] lineBetweenCurrentAndNextPos = AIAlgorithms.GetPointsOnLine(fromRoundedX, fromRoundedY, toRoundedX, toRoundedY);

        Vector2i lastValidPosition = new Vector2i(fromRoundedX, fromRoundedY);

        //Check the line for map borders, if one is found the aim pos is set back to the last valid position
        if (lineBetweenCurrentAndNextPos != null && lineBetweenCurrentAndNextPos.Length > 0)
        {
            for (int i = 0; (parentObject.GetVelocityX() != 0f || parentObject.GetVelocityY() != 0f) && i < lineBetweenCurrentAndNextPos.Length; i++)
            {
                //Check for collider, eliminate map points outside of the map
                bool isClosedBlock = (lineBetweenCurrentAndNextPos[i].x < 0 || lineBetweenCurrentAndNextPos[i].y < 0
                         || lineBetweenCurrentAndNextPos[i].x >= world.worldSizeX
                         || lineBetweenCurrentAndNextPos[i].y >= world.worldSizeY);

                if (isClosedBlock)
                {
                    //position above head => invalidate last y movement
                    toAimPosX = lastValidPosition.x;
                    toAimPosY = lastValidPosition.y;

                    break;
                }

                lastValidPosition = lineBetweenCurrentAndNextPos[i];
            }
        }


        double distWalkingX = Math.Abs(parentObject.GetX() - toAimPosX);
        double distWalkingY = Math.Abs(parentObject.GetY() - toAimPosY);

        //Pythagoras
        double totalDistanceWithoutSqrt = (float)(Math.Pow(distWalkingX, 2.0) + Math.Pow(distWalkingY, 2.0));

        parentObject.IncreaseTotalMoveDistance((float)Math.Sqrt(totalDistanceWithoutSqrt));

        parentObject.SetPosition(toAimPosX, toAimPosY);
    }
}
