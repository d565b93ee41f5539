/*
 * Spawn message for an enemy. It is built either from a live AIBase when sending or from decoded
 * fields when receiving. The payload follows the 14-byte header in a fixed 35-byte order, which
 * the Spawn case of LoadAIPacketBSON reads back field by field.
 */
using UnityEngine;

public class AIPacketSpawn : AIPacketBase
{
    protected long behaviorTimestampInTicks;

    /// <summary>
    /// Enemy type and direction are kept at their wire widths (two bytes and one byte), and the
    /// getters cast them back to the enums.
    /// </summary>
    protected short enemyType;
    protected byte direction;
    protected float spawnX;
    protected float spawnY;
    protected float velocityX;
    protected float velocityY;
    protected float totalMoveDistance;
    protected int parentID;

    


    /// <summary>
    /// Takes a snapshot of the enemy's state at construction; later movement only appears if a new
    /// packet is built.
    /// </summary>
    public AIPacketSpawn(AIBase aiBase) : base(AICommand.Spawn, aiBase.GetID())
	{
        this.behaviorTimestampInTicks = aiBase.GetCurrentAIBehavior().GetStartTimeInTicks();
        this.enemyType = (short)aiBase.GetEnemyType();
        this.direction = (byte) aiBase.GetDirection();
        this.spawnX = aiBase.GetX();
        this.spawnY = aiBase.GetY();
        this.velocityX = aiBase.GetVelocityX();
        this.velocityY = aiBase.GetVelocityY();
        this.totalMoveDistance = aiBase.GetTotalMoveDistance();
        this.parentID = aiBase.GetParentID();
    }


    public AIPacketSpawn(int id, long behaviorTimestampInTicks, AIEnemyType type, AIEnemyDirection direction,
        float spawnX, float spawnY, float velocityX, float velocityY, float totalMoveDistance, int parentID) : base(AICommand.Spawn, id)
    {
        this.behaviorTimestampInTicks = behaviorTimestampInTicks;
        this.enemyType = (short)type;
        this.direction = (byte)direction;
        this.spawnX = spawnX;
        this.spawnY = spawnY;
        this.velocityX = velocityX;
        this.velocityY = velocityY;
        this.totalMoveDistance = totalMoveDistance;
        this.parentID = parentID;
    }

    public AIEnemyType GetEnemyType()
    {
        return (AIEnemyType)enemyType;
    }

    public long GetBehaviorStartTimestampInTicks()
    {
        return behaviorTimestampInTicks;
    }

    public AIEnemyDirection GetDirection()
    {
        return (AIEnemyDirection)this.direction;
    }

    public float GetSpawnX()
    {
        return this.spawnX;
    }

    public float GetSpawnY()
    {
        return this.spawnY;
    }

    public float GetVelocityX()
    {
        return this.velocityX;
    }

    public float GetVelocityY()
    {
        return this.velocityY;
    }

    public float GetTotalMoveDistance()
    {
        return this.totalMoveDistance;
    }

    public int GetParentID()
    {
        return this.parentID;
    }

    /// <summary>
    /// The write order here must match the Spawn case of LoadAIPacketBSON exactly. Floats go
    /// through fixed point, so a spawnX of 10.3 arrives as 10.296875.
    /// </summary>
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
    }

    /// <summary>
    /// 8 + 2 + 1 + 5*4 + 4 = 35, which gives 49 bytes with the header. The override is sealed, so
    /// types deriving from this one cannot change the length the decoder checks for.
    /// </summary>
    protected sealed override int GetCustomByteArrayLength()
    {
        return 35;
    }
}
