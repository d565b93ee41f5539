using UnityEngine;

/// <summary>
/// Packet to spawn an ai with init parameters
/// </summary>
public class AIPacketSpawnWithParameters : AIPacketBase
{
    protected long behaviorTimestampInTicks;

    protected short enemyType;

    protected byte direction;

    protected int parentID;

    protected float spawnX;
    protected float spawnY;
    protected float velocityX;
    protected float velocityY;

    protected float totalMoveDistance;

    protected float[] parameters;
    protected short behaviorTypeIndex;

    /// <summary>
    /// Constructor for incoming packets, will create the packet out of the AI object
    /// </summary>
    /// <param name="aiBase">The ai object to store into the packet</param>
    public AIPacketSpawnWithParameters(AIBase aiBase) : base(AICommand.SpawnWithParameters, aiBase.GetID())
    {
        behaviorTimestampInTicks = aiBase.GetCurrentAIBehavior().GetStartTimeInTicks();
        enemyType = (short)aiBase.GetEnemyType();
        direction = (byte)aiBase.GetDirection();
        spawnX = aiBase.GetX();
        spawnY = aiBase.GetY();
        velocityX = aiBase.GetVelocityX();
        velocityY = aiBase.GetVelocityY();
        totalMoveDistance = aiBase.GetTotalMoveDistance();
        parentID = aiBase.GetParentID();
        behaviorTypeIndex = (short)aiBase.GetCurrentAIBehaviorType();
        parameters = aiBase.GetCurrentAIBehavior().GetParameters();
    }

    /// <summary>
    /// Constructor for outgoing packet, needs all ai specific data
    /// </summary>
    public AIPacketSpawnWithParameters(int id, long behaviorTimestampInTicks, AIEnemyType type, AIEnemyDirection direction, 
            float spawnX, float spawnY, float velocityX, float velocityY, float totalMoveDistance, int parentID, short behavior, float[] newParams) : base(AICommand.SpawnWithParameters, id)
    {
        this.behaviorTimestampInTicks = behaviorTimestampInTicks;
        enemyType = (short)type;
        this.direction = (byte)direction;
        this.spawnX = spawnX;
        this.spawnY = spawnY;
        this.velocityX = velocityX;
        this.velocityY = velocityY;
        this.totalMoveDistance = totalMoveDistance;
        this.parentID = parentID;
        behaviorTypeIndex = behavior;
        parameters = newParams;
    }

    /// <summary>
    /// Gets the enemy type of the packet's sender ai
    /// </summary>
    /// <returns>the enemy type</returns>
    public AIEnemyType GetEnemyType()
    {
        return (AIEnemyType)enemyType;
    }

    /// <summary>
    /// Gets the behavior start timestamp of the packet's sender ai behavior in ticks
    /// </summary>
    public long GetBehaviorStartTimestampInTicks()
    {
        return behaviorTimestampInTicks;
    }

    /// <summary>
    /// Gets the direction of the packet's sender ai
    /// </summary>
    /// <returns>the direction</returns>
    public AIEnemyDirection GetDirection()
    {
        return (AIEnemyDirection)direction;
    }

    /// <summary>
    /// Gets the spawn x of the packet's sender ai
    /// </summary>
    /// <returns>the spawn x</returns>
    public float GetSpawnX()
    {
        return spawnX;
    }

    /// <summary>
    /// Gets the spawn y of the packet's sender ai
    /// </summary>
    /// <returns>the spawn y</returns>
    public float GetSpawnY()
    {
        return spawnY;
    }

    /// <summary>
    /// Gets the velocity x of the packet's sender ai
    /// </summary>
    /// <returns>the velocity x</returns>
    public float GetVelocityX()
    {
        return velocityX;
    }

    /// <summary>
    /// Gets the velocity y of the packet's sender ai
    /// </summary>
    /// <returns>the velocity y</returns>
    public float GetVelocityY()
    {
        return velocityY;
    }

    /// <summary>
    /// Gets the total move distance of the packet's sender ai
    /// </summary>
    /// <returns>the total move distance</returns>
    public float GetTotalMoveDistance()
    {
        return totalMoveDistance;
    }

    /// <summary>
    /// Gets the behavior type index of the packet's sender ai
    /// </summary>
    /// <returns>the behavior type index</returns>
    public short GetBehaviorTypeIndex()
    {
        return behaviorTypeIndex;
    }

    /// <summary>
    /// Gets the parameters of the packet's sender ai
    /// </summary>
    /// <returns>Returns the parameters</returns>
    public float[] GetParameters()
    {
        return parameters;
    }

    /// <summary>
    /// Gets the unique parentID of the packet's sender ai
    /// </summary>
    /// <returns>Returns the parentID</returns>
    public int GetParentID()
    {
        return parentID;
    }

    /// <summary>
    /// Generates the packet content in a byte array
    /// </summary>
    /// <param name="firstIndex">The first free slot to write into the provided byte array</param>
    /// <param name="baseArray">The pre-allocated byte array where the packet will be written into</param>
    protected sealed override void IntoByteArrayCustom(int firstIndex, ref byte[] baseArray)
    {
        AIPacketCreator.InsertToByteArray(behaviorTimestampInTicks, ref firstIndex, ref baseArray);
        AIPacketCreator.InsertToByteArray(enemyType, ref firstIndex, ref baseArray);
        baseArray[firstIndex++] = direction;
        AIPacketCreator.InsertToByteArray(spawnX, ref firstIndex, ref baseArray);
        AIPacketCreator.InsertToByteArray(spawnY, ref firstIndex, ref baseArray);
        AIPacketCreator.InsertToByteArray(velocityX, ref firstIndex, ref baseArray);
        AIPacketCreator.InsertToByteArray(velocityY, ref firstIndex, ref baseArray);
        AIPacketCreator.InsertToByteArray(totalMoveDistance, ref firstIndex, ref baseArray);
        AIPacketCreator.InsertToByteArray(parentID, ref firstIndex, ref baseArray);

        byte paramsLength = (byte)(parameters == null ? 0 : parameters.Length);
        baseArray[firstIndex++] = paramsLength;
        for (int i = 0; i < paramsLength; i++)
        {
            AIPacketCreator.InsertToByteArray(parameters[i], ref firstIndex, ref baseArray);
        }

        AIPacketCreator.InsertToByteArray(behaviorTypeIndex, ref firstIndex, ref baseArray);
    }

    /// <summary>
    /// The length of the ai spawn as a byte array
    /// </summary>
    /// <returns>Returns the byte length</returns>
    protected sealed override int GetCustomByteArrayLength()
    {
        //behaviorTimestamp length 8
        //enemy type length 2
        //direction length 1
        //spawnX length 4
        //spawnY length 4
        //velocityX length 4
        //velocityY length 4
        //totalMoveDistance length 4
        //behaviorType length 2
        //paramsLength length 1
        //each param length 4
        //parentID length 4
        //total (32 + 4 * paramsLength + 2 + 4)

        int paramsLength = (parameters == null ? 0 : parameters.Length);

        return 32 + 4 * paramsLength + 2 + 4;
    }
}
