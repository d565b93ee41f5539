/*
 * Base for enemy AI messages. IntoByteArray writes a fixed header of timestamp, enemy id and
 * command, then hands the index after it to subclasses, which size and fill their own payload
 * through the two virtual methods.
 */
using UnityEngine;

public class AIPacketBase
{
    public long serverTimeStamp;

    protected int enemyId;
    protected short command;


    public AIPacketBase(AICommand cmd, int id)
    {
        this.enemyId = id;
        this.command = (short)cmd;
    }

    
    public int GetID()
    {
        return enemyId;
    }

    public byte[] IntoByteArray()
    {
        // The header is 14 bytes: an 8-byte timestamp, a 4-byte id and a 2-byte command, so the
        // custom payload always starts at index 14.
        byte[] rawData = new byte[14 + GetCustomByteArrayLength()];
        int index = 0;
        // The timestamp is refreshed on every serialization, so this field holds the time of the
        // last send, not the time the packet was built.
        serverTimeStamp = System.DateTime.UtcNow.Ticks;
        AIPacketCreator.InsertToByteArray(serverTimeStamp, ref index, ref rawData);
        AIPacketCreator.InsertToByteArray(enemyId, ref index, ref rawData);
        AIPacketCreator.InsertToByteArray(command, ref index, ref rawData);

        IntoByteArrayCustom(index, ref rawData);

        return rawData;
    }

    protected virtual int GetCustomByteArrayLength()
    {
        return 0;
    }

    protected virtual void IntoByteArrayCustom(int firstIndex, ref byte[] baseArray)
    {

    }
}
