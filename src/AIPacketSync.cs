/*
 * Packs an AI sync snapshot (behavior type, position and optional sync parameters) into a byte
 * array starting at firstIndex. The constructor stores the values, GetCustomByteArrayLength sizes
 * the body, and IntoByteArrayCustom writes it in a fixed order that any reader must mirror.
 */
using UnityEngine;

/// <summary>
/// AI Packet data for syncing the ai
/// </summary>
public class AIPacketSync : AIPacketBase
{
    protected short behaviorType;
    protected byte syncParameterCount;
    protected float posX;
    protected float posY;
    protected float[] syncParameters;

    public AIPacketSync(int id, AIBehaviorType type, float posX, float posY, float[] syncParameters) : base(AICommand.Sync, id)
    {
        behaviorType = (short)type;
        this.posX = posX;
        this.posY = posY;
        this.syncParameters = syncParameters;
    }

    public AIBehaviorType GetBehaviorType()
    {
        return (AIBehaviorType)behaviorType;
    }

    public float GetCurrentMapPointX()
    {
        return posX;
    }

    public float GetCurrentMapPointY()
    {
        return posY;
    }

    public float[] GetSyncParameters()
    {
        return syncParameters;
    }

    protected sealed override void IntoByteArrayCustom(int firstIndex, ref byte[] baseArray)
    {
        AIPacketCreator.InsertToByteArray(behaviorType, ref firstIndex, ref baseArray);

        // A null array writes a count of 0. The cast keeps only the low byte, so 256 parameters
        // would write 0, and the loop below writes only that many values.
        byte syncParamLength = (byte)(syncParameters == null ? 0 : syncParameters.Length);
        baseArray[firstIndex++] = syncParamLength;

        // The count comes before the position, so the parameters are last and a reader needs the
        // count before reading posX and posY.
        AIPacketCreator.InsertToByteArray(posX, ref firstIndex, ref baseArray);
        AIPacketCreator.InsertToByteArray(posY, ref firstIndex, ref baseArray);

        for (int i = 0; i < syncParamLength; i++)
        {
            AIPacketCreator.InsertToByteArray(syncParameters[i], ref firstIndex, ref baseArray);
        }
    }

    protected sealed override int GetCustomByteArrayLength()
    {
        //behaviorType length 2
        //syncParamLength length 1
        //posX length 4
        //posY length 4
        //total (11 + 4 * syncParamLength)
        int syncParamLength = (syncParameters == null ? 0 : syncParameters.Length);

        // For example, 3 parameters give 11 + 4 * 3 = 23 bytes.
        return 11 + 4 * syncParamLength;
    }
}
