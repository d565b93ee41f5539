using UnityEngine;

/// <summary>
/// Packet to update an ai's behavior type (without parameters). After this the next byte array of the stream should contain the start2i of the ai behavior 
/// and the new behaviorIndex use NetworkAiData.ReadDataAndUpdateAIBase as reader for the new data
/// </summary>
public class AIPacketBehaviorTypeUpdate : AIPacketBase
{
    protected long behaviorTimestampInTicks;

    protected short newBehaviorTypeIndex;

    public AIPacketBehaviorTypeUpdate(int id, long timestamp, short newTypeIndex) : base(AICommand.UpdateBehaviorType, id)
    {
        behaviorTimestampInTicks = timestamp;
        newBehaviorTypeIndex = newTypeIndex;
    }

    /// <summary>
    /// Gets the behavior start timestamp of the packet's sender ai
    /// </summary>
    /// <returns>Gets the behavior start timestamp</returns>
    public long GetBehaviorStartTimestampInTicks()
    {
        return behaviorTimestampInTicks;
    }

    public short GetBehaviorTypeIndex()
    {
        return newBehaviorTypeIndex;
    }

    protected sealed override void IntoByteArrayCustom(int firstIndex, ref byte[] baseArray)
    {
        AIPacketCreator.InsertToByteArray(behaviorTimestampInTicks, ref firstIndex, ref baseArray);
        AIPacketCreator.InsertToByteArray(newBehaviorTypeIndex, ref firstIndex, ref baseArray);
    }

    protected sealed override int GetCustomByteArrayLength()
    {
        //behaviorStartTimestamp length 8, newTypeIndex length 2 => total 10
        return 10;
    }
}
