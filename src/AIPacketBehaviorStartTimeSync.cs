using UnityEngine;

/// <summary>
/// Packet to sync an ai's behavior behaviorStartTimestamp, should be send whenenver the ai resets its behavior and has the same index in the ai behavior list
/// </summary>
public class AIPacketBehaviorStartTimeSync : AIPacketBase
{
    protected long behaviorTimestampInTicks;

    public AIPacketBehaviorStartTimeSync(AIBase aiBase) : base(AICommand.UpdateBehaviorStartTime, aiBase.GetID())
    {
        behaviorTimestampInTicks = aiBase.GetCurrentAIBehavior().GetStartTimeInTicks();
    }

    public AIPacketBehaviorStartTimeSync(int id, long behaviorStart) : base(AICommand.UpdateBehaviorStartTime, id)
    {
        behaviorTimestampInTicks = behaviorStart;
    }

    /// <summary>
    /// Gets the behavior behaviorStartTimestamp of the packet's sender ai
    /// </summary>
    /// <returns>the behavior behaviorStartTimestamp</returns>
    public long GetBehaviorStartTimestampInTicks()
    {
        return behaviorTimestampInTicks;
    }

    protected sealed override void IntoByteArrayCustom(int firstIndex, ref byte[] baseArray)
    {
        AIPacketCreator.InsertToByteArray(behaviorTimestampInTicks, ref firstIndex, ref baseArray);
    }

    protected sealed override int GetCustomByteArrayLength()
    {
        //behaviorTimestamp length 8
        //total = 8

        return 8;
    }
}
