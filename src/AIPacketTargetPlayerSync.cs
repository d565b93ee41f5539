using UnityEngine;

/// <summary>
/// Packet to sync an ai's target player
/// </summary>
public class AIPacketTargetPlayerSync : AIPacketBase
{
    protected byte stringLength;
    protected string targetID;

    public AIPacketTargetPlayerSync(AIBase aiBase) : base(AICommand.UpdateTargetPlayer, aiBase.GetID())
    {
        targetID = aiBase.GetTargetPlayerID();
    }
        
    public AIPacketTargetPlayerSync(int id, string target) : base(AICommand.UpdateTargetPlayer, id)
    {
        targetID = target;
    }

    /// <summary>
    /// Gets the target player id of the packet's sender ai
    /// </summary>
    /// <returns>The target player id</returns>
    public string GetTargetPlayerID()
    {
        return targetID;
    }

    protected sealed override void IntoByteArrayCustom(int firstIndex, ref byte[] baseArray)
    {
        byte targetIDLength = (byte)(targetID == null ? 0 : targetID.Length);

        baseArray[firstIndex++] = targetIDLength;
        AIPacketCreator.InsertToByteArray(targetID, ref firstIndex, ref baseArray);
    }

    protected sealed override int GetCustomByteArrayLength()
    {
        //string char length 2
        //stringLength length 1
        //total = (1 + 2 * stringLength)

        int targetIDLength = (targetID == null ? 0 : targetID.Length);

        return 1 + 2 * targetIDLength;
    }
}
