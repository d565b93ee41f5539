/*
 * Base class for one behavior owned by an AIBase. Start stamps the start time in UTC ticks, runs
 * the subclass StartAction and then notifies the owner. Stop runs StopAction and then notifies the
 * owner. GetCurrentDuration measures from the stored start to now, and a float parameter array can
 * be stored and read back.
 */
using System;
using UnityEngine;

public abstract class AIBehavior
{
    private AIBehaviorType type;
    protected AIBase parentObject;
    protected float[] storedParameters;

    long currentBehaviorStartTimeInTicks;

    //implementations of start and stop events should go here
    protected abstract void StartAction();
    protected abstract void StopAction();

    public abstract void Update(World world, double deltaTime);

    public AIBehavior(AIBase parentObject, AIBehaviorType type)
    {
        this.parentObject = parentObject;
        this.type = type;
    }

    public AIBehaviorType GetBehaviorType()
    {
        return type;
    }

    public void Start()
    {
        currentBehaviorStartTimeInTicks = DateTime.UtcNow.Ticks;
        StartAction();

        parentObject.OnBehaviorStarted(this);
    }

    public void Stop()
    {
        StopAction();

        parentObject.OnBehaviorStopped(this);
    }

    public virtual bool UpdateParameters() { return false; }

    /// <summary>
    /// Defines when the current behavior started
    /// </summary>
    public void SetStartTime(long ticks)
    {
        // Unlike the DateTime overload, this one doesn't call OnStartTimeSync.
        currentBehaviorStartTimeInTicks = ticks;
    }

    public void SetStartTime(DateTime behaviorStartTime)
    {
        // Only Ticks is taken, so callers should pass a UTC value to stay comparable with the time
        // Start records and GetCurrentDuration reads.
        currentBehaviorStartTimeInTicks = behaviorStartTime.Ticks;
        this.OnStartTimeSync();
    }

    public long GetStartTimeInTicks()
    {
        return currentBehaviorStartTimeInTicks;
    }

    /// <summary>
    /// Gets the current duration of the aibehavior
    /// </summary>
    public TimeSpan GetCurrentDuration()
    {
        var currentUTCInTicks = DateTime.UtcNow.Ticks;
        var currentUTCDateTime = new DateTime(currentUTCInTicks);
        var currentBehaviorStartDateTime = new DateTime(currentBehaviorStartTimeInTicks);
        // Before any Start or SetStartTime the stored ticks are 0, so the duration spans from
        // DateTime's minimum value.
        TimeSpan currentDuration = currentUTCDateTime - currentBehaviorStartDateTime;
        return currentDuration;
    }

    protected virtual void OnStartTimeSync()
    {
        return;
    }

    public void SetParameters(float[] paramArr)
    {
        // Keeps the caller's array reference, so later changes to that array show through
        // GetParameters.
        storedParameters = paramArr;
    }

    public float[] GetParameters()
    {
        return storedParameters;
    }
}
