/*
 * Walks an AI object back and forth along its row, alternating walking and pausing. It turns back
 * at colliders, at world edges, and at cells whose ground below it does not understand.
 * UpdateParameters sets the horizontal velocity and the pause cycle. Each Update advances the
 * pause timer and converts only the unpaused part of the frame into travel, then hands that travel
 * to GetNewPositionAndVelocityByDistanceLeft. That method flips the velocity at each obstacle and
 * recurses with the distance that is left. About once per second Update also rebuilds the guarded
 * cells within guardRangeX to each side. OnStartTimeSync and ForcePauseTimerValues move the pause
 * cycle forward or overwrite it from outside.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BasicTypes;
using UnityEngine;

public class PatrolBehavior : AIBehavior
{
    /// <summary>
    /// pauseInterval is the length of a walking phase and pauseDuration the length of a pause, as
    /// the phase switches in Update and OnStartTimeSync show.
    /// </summary>
    private float pauseInterval = 0f;
    private float pauseDuration = 0f;
    /// <summary>
    /// Time left in the current phase; a negative value means the phase ended and the cycle must
    /// advance.
    /// </summary>
    private float pauseTimer = 0f;
    private bool paused = false;

    private Vector2i[] guardedMapPoints = null;
    private int guardRangeX = 0;
    private float chargeCooldownInSeconds = 0f;

    /// <summary>
    /// Seeded with the full interval in UpdateParameters, so the first Update with a positive
    /// deltaTime exceeds it and rebuilds the guarded cells at once.
    /// </summary>
    private double timeSinceLastMapPointUpdateInSeconds = 0f;
    private const double guardMapPointUpdateInterval = 1f;

    public PatrolBehavior(AIBase parent)
        : base(parent, AIBehaviorType.Patrol)
    {

    }

    protected override void StartAction()
    {
        // On failure it is paused with both lengths zero, so Update computes no distance and never
        // leaves the pause.
        if (!UpdateParameters())
        {
            parentObject.SetVelocity(0);
            pauseInterval = 0f;
            pauseDuration = 0f;
            guardRangeX = 0;
            chargeCooldownInSeconds = 0;
            paused = true;
        }
    }

    protected override void OnStartTimeSync()
    {
        float currentDurationInSeconds = (float)(GetCurrentDuration().TotalSeconds);
        pauseTimer -= currentDurationInSeconds;
        // Both lengths must be positive, otherwise adding them could never bring the timer back to
        // zero or above. Example: paused, timer 1, interval 3, duration 1, elapsed 5. The timer
        // goes -4, then -1 (walking), then 0 (paused), and the loop stops there.
        while (pauseTimer < 0 && pauseInterval > 0 && pauseDuration > 0)
        {
            if (paused)
            {
                pauseTimer += pauseInterval;
            }
            else
            {
                pauseTimer += pauseDuration;
            }
            paused = !paused;
        }
    }

    protected override void StopAction()
    {
        parentObject.SetVelocity(0);
    }

    /// <summary>
    /// 0:VelocityX,
    /// 1:Pause Interval,
    /// 2:Pause Duration,
    /// 3:Guard Range X,
    /// 4:Charge cooldown in seconds
    /// </summary>
    /// <returns></returns>
    public sealed override bool UpdateParameters()
    {
        if (storedParameters != null)
        {
            if (storedParameters.Length == 5)
            {
                // Vertical velocity is forced to zero; only the x component drives the walk.
                parentObject.SetVelocity(storedParameters[0], 0.0f);
                pauseInterval = storedParameters[1];
                pauseDuration = storedParameters[2];
                guardRangeX = (int)storedParameters[3];
                chargeCooldownInSeconds = storedParameters[4];
                // It starts paused only when a full cycle is configured, with the timer set to one
                // pause length; otherwise it walks continuously.
                paused = pauseInterval > 0 && pauseDuration > 0;
                this.pauseTimer = pauseDuration;
                this.timeSinceLastMapPointUpdateInSeconds = guardMapPointUpdateInterval;
                return true;
            }
            else
            {
                Debug.LogError("Invalid parameters!");
            }
        }

        return false;
    }

    public bool IsPaused()
    {
        return paused;
    }

    public float GetPauseTimer()
    {
        return pauseTimer;
    }

    public void ForcePauseTimerValues(bool paused, float timer)
    {
        this.paused = paused;
        this.pauseTimer = timer;
    }

    public override void Update(World world, double deltaTime)
    {
        float tempX = parentObject.GetX();

        timeSinceLastMapPointUpdateInSeconds += deltaTime;
        if (timeSinceLastMapPointUpdateInSeconds > guardMapPointUpdateInterval)
        {
            timeSinceLastMapPointUpdateInSeconds = 0;
            int guardedPointX = (int)parentObject.GetX();
            int guardedPointY = (int)parentObject.GetY();
            List<Vector2i> tempValidPoints = new List<Vector2i>();
            // Guarded cells are gathered from the parent's cell toward the left edge of the range,
            // then toward the right, into one list.
            AIAlgorithms.AddValidGuardPointsOnHorizontalPath(world, guardedPointX, guardedPointX - guardRangeX, guardedPointY, parentObject, ref tempValidPoints);
            AIAlgorithms.AddValidGuardPointsOnHorizontalPath(world, guardedPointX, guardedPointX + guardRangeX, guardedPointY, parentObject, ref tempValidPoints);
            guardedMapPoints = tempValidPoints.ToArray();
        }

        pauseTimer -= (float)deltaTime;
        // distance is seconds of walking this frame. It is 0 while paused, and the full deltaTime
        // if the phase has not run out or the cycle is disabled. Otherwise the walking phase ended
        // mid-frame, and only deltaTime plus the negative timer counts. Example: walking, timer
        // 0.2, deltaTime 0.5 gives timer -0.3 and distance 0.2.
        float distance = paused ? 0 : (pauseTimer >= 0 || pauseInterval <= 0 || pauseDuration <= 0) ? (float)deltaTime : (float)deltaTime + pauseTimer;
        while (pauseTimer < 0 && pauseInterval > 0 && pauseDuration > 0)
        {
            if (paused)
            {
                //Unpause
                pauseTimer += pauseInterval;
                if (pauseTimer < 0)
                {
                    // An unpause inside this frame adds walking time: the whole interval if it
                    // also ran out, else the used part. Example: paused, timer 0.1, deltaTime 0.5,
                    // interval 2 gives timer 1.6 and distance 0.4.
                    distance += pauseInterval;
                }
                else
                {
                    distance += pauseInterval - pauseTimer;
                }
            }
            else
            {
                //Pause
                pauseTimer += pauseDuration;
            }
            paused = !paused;
        }

        if (distance > 0)
        {
            // Seconds times speed gives the path length in world units; direction is carried
            // separately by the velocity sign.
            float distanceXLeft = Math.Abs(parentObject.GetVelocityX() * distance);
            float tempVelocityX = parentObject.GetVelocityX();
            float totalMoveDistanceX = 0.0f;

            int posY = (int)parentObject.GetY();
            GetNewPositionAndVelocityByDistanceLeft(world, posY, ref tempX, ref distanceXLeft, ref tempVelocityX, ref totalMoveDistanceX);

            // After the recursion, distanceXLeft holds the length of the final unobstructed leg,
            // so it is added to the bounced legs.
            parentObject.IncreaseTotalMoveDistance(totalMoveDistanceX + distanceXLeft);
            parentObject.SetVelocityX(tempVelocityX);
            parentObject.SetX(tempX);
        }

    }

    private void GetNewPositionAndVelocityByDistanceLeft(World world, int y, ref float tempX, ref float distanceXLeft, ref float tempVelocityX, ref float totalMoveDistanceX)
    {
        // Target x after moving the whole remaining distance in the velocity's direction; zero
        // velocity keeps x.
        float endX = tempVelocityX != 0.0f ? (tempX + (distanceXLeft * (tempVelocityX < 0.0f ? -1 : 1))) : tempX;

        int startBlockX = (int)tempX;
        int endBlockX = (int)endX;

        // Moving left scans from the ceiling of x down to the truncated end, and moving right from
        // the truncated x up to the ceiling of the end. Example: x 2.3 moving right 1.5 reaches
        // 3.8 and scans cells 2..4.
        if (tempVelocityX < 0.0f)//if left
        {
            startBlockX = (int)Math.Ceiling((double)tempX);
            endBlockX = (int)(endX);
        }
        else
        {
            startBlockX = (int)tempX;
            endBlockX = (int)(Math.Ceiling((double)endX));
        }

        Vector2i[] pointsOnLine = AIAlgorithms.GetPointsOnLine(startBlockX, y, endBlockX, y);
        // The row below uses the same x range, so its points are indexed in step with
        // pointsOnLine.
        Vector2i[] groundPointsOnLine = AIAlgorithms.GetPointsOnLine(startBlockX, y - 1, endBlockX, y - 1);

        Vector2i lastGeneratedPoint = new Vector2i(startBlockX, y);
        World.BlockType blockTypeOnCurrentPos = world.GetBlockType(lastGeneratedPoint);
        World.BlockType blockTypeBelowCurrentPos = world.GetBlockType(lastGeneratedPoint.x, lastGeneratedPoint.y - 1);
        // The path is only scanned when the start cell has no collider and the ground below is
        // understood; otherwise it logs and jumps straight to endX.
        if (!ConfigData.DoesBlockHaveCollider(blockTypeOnCurrentPos) && parentObject.UnderstandsBlock(blockTypeBelowCurrentPos))
        {
            if (pointsOnLine != null && pointsOnLine.Length > 0)
            {
                for (int i = 0; i < pointsOnLine.Length; i++)
                {
                    // Cells outside the world width count as blocking, as do cells whose ground
                    // below is not understood, so the walker turns back there.
                    bool hitSolidBlock = pointsOnLine[i].x < 0 || pointsOnLine[i].x >= world.worldSizeX;
                    if (!hitSolidBlock)
                    {
                        World.BlockType blockType = world.GetBlockType(pointsOnLine[i]);
                        if (ConfigData.DoesBlockHaveCollider(blockType))
                        {
                            hitSolidBlock = true;
                        }
                        else
                        {
                            blockType = world.GetBlockType(groundPointsOnLine[i]);
                            hitSolidBlock = !parentObject.UnderstandsBlock(blockType);
                        }
                    }

                    if (hitSolidBlock)
                    {
                        // The step is sized so x lands on the last free cell: lastDistanceX is
                        // measured with the old velocity sign before the flip. Example: x 2.3,
                        // velocity 1, 4 points, last free cell 3 gives possibleEndX 6.3,
                        // lastDistanceX 3.3 and a move of 0.7.
                        float possibleEndX = tempX + (tempVelocityX) * pointsOnLine.Length;
                        float blockX = lastGeneratedPoint.x;
                        float lastDistanceX = Math.Abs(possibleEndX - blockX) * (tempVelocityX != 0 ? (tempVelocityX > 0 ? 1 : -1) : 0);

                        tempVelocityX = tempVelocityX * -1;
                        float distanceX = (possibleEndX - lastDistanceX - tempX);

                        // A zero step means it is already at the last free cell; it stops instead
                        // of recursing without having moved.
                        if (distanceX == 0)
                        {
                            tempVelocityX = 0f;
                            Stop();
                            return;
                        }

                        tempX = tempX + distanceX;

                        float diffX = Math.Abs(distanceX);
                        totalMoveDistanceX += diffX;

                        distanceXLeft = (Math.Abs(distanceXLeft)) - diffX;

                        // The remaining distance is kept non-negative for the next call. Example:
                        // 1.5 left and 0.7 moved leaves 0.8 to go back.
                        distanceXLeft = Math.Abs(distanceXLeft);

                        GetNewPositionAndVelocityByDistanceLeft(world, y, ref tempX, ref distanceXLeft, ref tempVelocityX, ref totalMoveDistanceX);
                        // The return keeps the assignment below from overwriting the position set
                        // by the recursion.
                        return;
                    }
                    lastGeneratedPoint = pointsOnLine[i];
                }
            }
        }
        else
        {
            Debug.LogError("INSIDE A BLOCK OR ON AN INVALID BLOCK!");
        }

        // No obstacle was met, so the full target is reached.
        tempX = endX;
    }

}
