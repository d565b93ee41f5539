using UnityEngine;

/// <summary>
/// Packet to trigger ai death, this packet has no data that needs to be sent besides the packet command itself. Will delete the ai from the world
/// </summary>
public class AIPacketDeath : AIPacketBase
{
    //This packet has no data that needs to be packed, thereby only the header will be sent which contains the command
    public AIPacketDeath(int id) : base(AICommand.Death, id)
    {
    }
}
