using UnityEngine;

/// <summary>
/// Packet to update an ai's behavior type and parameters at the same time
/// </summary>
public class AIPacketBehaviorTypeAndParameterUpdate : AIPacketBase
{
    protected long behaviorTimestampInTicks;
    protected float[] parameters;

    protected short newBehaviorTypeIndex;

    public AIPacketBehaviorTypeAndParameterUpdate(int id, long timestamp, float[] newParams, short newTypeIndex) : base(AICommand.UpdateBehaviorTypeAndParameters, id)
    {
        behaviorTimestampInTicks = timestamp;
        parameters = newParams;
        newBehaviorTypeIndex = newTypeIndex;
    }

    /// <summary>
    /// Gets the behavior start timestamp of the packet's sender ai
    /// </summary>
    public long GetBehaviorStartTimestampInTicks()
    {
        return behaviorTimestampInTicks;
    }

    /// <summary>
    /// Gets the behavior index of the packet's sender ai
    /// </summary>
    /// <returns>the behavior index</returns>
    public short GetBehaviorTypeIndex()
    {
        return newBehaviorTypeIndex;
    }

    /// <summary>
    /// Gets the parameters of the new behavior
    /// </summary>
    public float[] GetParameters()
    {
        return parameters;
    }

    protected sealed override void IntoByteArrayCustom(int firstIndex, ref byte[] baseArray)
    {
        //behavior start data here for consistency reasons with the reader method NetworkAiData.ReadDataAndUpdateAIBase
        AIPacketCreator.InsertToByteArray(behaviorTimestampInTicks, ref firstIndex, ref baseArray);

        byte paramsLength = (byte)(parameters == null ? 0 : parameters.Length);
        baseArray[firstIndex++] = paramsLength;
        for (int i = 0; i < paramsLength; i++)
        {
            AIPacketCreator.InsertToByteArray(parameters[i], ref firstIndex, ref baseArray);
        }

        AIPacketCreator.InsertToByteArray(newBehaviorTypeIndex, ref firstIndex, ref baseArray);
    }

    protected sealed override int GetCustomByteArrayLength()
    {
        //behaviorStartTimestamp length 8
        //paramsLength length 1
        //each param length 4
        //newBehaviorType length 2
        //total (9 + 4 * paramsLength + 2)

        int paramsLength = (parameters == null ? 0 : parameters.Length);

        return 9 + 4 * paramsLength + 2;
    }
}
