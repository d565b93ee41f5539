using System;
using System.Collections.Generic;

public class WorldRandomEventData
{
    private WorldRandomEventType eventType;

    private static bool anyEventRunning = false;

    private DateTime nextStartTime;

    private bool currentlyRunning;

    private static readonly Dictionary<byte, string> enumToSerialization = new Dictionary<byte, string>() {
        { (byte)WorldRandomEventDataKeys.EventTypeKey, "EventType" },
        { (byte)WorldRandomEventDataKeys.NextStartTimeKey, "NextStartTime" },
        { (byte)WorldRandomEventDataKeys.CurrentlyRunningKey, "CurrentlyRunning" }
    };
    
    public WorldRandomEventData(WorldRandomEventType type, DateTime nextStartTime, bool currentlyRunning = false)
    {
        this.eventType = type;
        this.nextStartTime = nextStartTime;
        this.currentlyRunning = currentlyRunning;
    }

    public WorldRandomEventData(Kernys.Bson.BSONObject bson) : this() 
    {
        if (bson.ContainsKey(GetKey(WorldRandomEventDataKeys.EventTypeKey)))
            eventType = (WorldRandomEventType)bson[GetKey(WorldRandomEventDataKeys.EventTypeKey)].int32Value;

        if (bson.ContainsKey(GetKey(WorldRandomEventDataKeys.NextStartTimeKey)))
            nextStartTime = bson[GetKey(WorldRandomEventDataKeys.NextStartTimeKey)].dateTimeValue;

        if (bson.ContainsKey(GetKey(WorldRandomEventDataKeys.CurrentlyRunningKey)))
            currentlyRunning = bson[GetKey(WorldRandomEventDataKeys.CurrentlyRunningKey)].boolValue;
    }

    public WorldRandomEventData()
    {
        this.eventType = WorldRandomEventType.Unknown;
        //Set the next start time as NOW, but eventually the server will decide when it's actually starting
        this.nextStartTime = DateTime.UtcNow;
        this.currentlyRunning = false;
    }

    public WorldRandomEventType GetEventType()
    {
        return eventType;
    }

    public bool IsRunning()
    {
        return currentlyRunning;
    }

    public DateTime GetNextEventStartTime()
    {
        return nextStartTime;
    }

    public void SetNextEventStartTime(DateTime nextStartTime)
    {
        this.nextStartTime = nextStartTime;
    }

    public void SetRunning(bool running)
    {
        this.currentlyRunning = running;
    }


    /// <summary>
    /// Sets any event running to the specified 'newStatus'
    /// </summary>
    /// <param name="newStatus">New boolean status</param>
    public static void ForceAnyEventsRunningStatus(bool newStatus)
    {
        anyEventRunning = newStatus;
    }

    /// <summary>
    /// Whether or not any random event is currently running.
    /// </summary>
    public static bool IsAnyWorldRandomEventRunning()
    {
        return anyEventRunning;
    }

    /// <summary>
    /// Update if any event is running and returns the status as bool
    /// </summary>
    /// <param name="eventData">List with the data for all events</param>
    /// <returns>True if an event is running, false if not</returns>
    public static bool UpdateAnyEventsRunningStatus(List<WorldRandomEventData> eventData)
    {
        if (eventData != null)
        {
            for (int i = 0; i < eventData.Count; i++)
            {
                //If we found an event, we break the loop
                if (eventData[i].IsRunning())
                {
                    anyEventRunning = true;
                    return anyEventRunning;
                }
            }
        }

        anyEventRunning = false;
        return anyEventRunning;
    }

    public Kernys.Bson.BSONObject GetAsBSON()
    {
        Kernys.Bson.BSONObject bson = new Kernys.Bson.BSONObject()
        {
            { GetKey(WorldRandomEventDataKeys.EventTypeKey), (int)this.eventType },
            { GetKey(WorldRandomEventDataKeys.NextStartTimeKey), this.nextStartTime },
            { GetKey(WorldRandomEventDataKeys.CurrentlyRunningKey), this.currentlyRunning }
        };

        return bson;
    }

    private static string GetKey(WorldRandomEventDataKeys key)
    {
        return enumToSerialization[(byte)key];
    }
}
