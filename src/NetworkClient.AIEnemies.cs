/*
 * The AI enemies of the world come from the server as AI packets (AIPacketCreator's bytes): a spawn
 * makes the enemy's AIBase (AIDataFactory) and its prefab (Resources "Prefabs/AIEnemies/<type>")
 * into the world controller's enemies by id; sync packets bring its position to the server's;
 * behaviour updates change what it does; death plays its dying animation, after which it is gone.
 */
using Kernys.Bson;
using UnityEngine;

public partial class NetworkClient
{
	private const string aiEnemyPrefabFolder = "Prefabs/AIEnemies/";

	private void HandleAIPacket(BSONObject message)
	{
		WorldController worldController = ControllerHelper.worldController;
		if (worldController == null)
		{
			return;
		}

		AICommand command;
		AIPacketBase packet = AIPacketCreator.LoadAIPacketBSON(message, out command);
		if (packet == null)
		{
			Debug.LogError("Faulty AI packet, command " + command);
			return;
		}

		if (command == AICommand.Spawn)
		{
			AIPacketSpawn spawn = (AIPacketSpawn)packet;
			SpawnAIEnemy(spawn.GetID(), spawn.GetEnemyType(), spawn.GetDirection(), spawn.GetSpawnX(), spawn.GetSpawnY(),
				spawn.GetVelocityX(), spawn.GetVelocityY(), spawn.GetTotalMoveDistance(), spawn.GetParentID(), spawn.GetBehaviorStartTimestampInTicks());
			return;
		}
		if (command == AICommand.SpawnWithParameters)
		{
			AIPacketSpawnWithParameters spawn = (AIPacketSpawnWithParameters)packet;
			AIBase spawned = SpawnAIEnemy(spawn.GetID(), spawn.GetEnemyType(), spawn.GetDirection(), spawn.GetSpawnX(), spawn.GetSpawnY(),
				spawn.GetVelocityX(), spawn.GetVelocityY(), spawn.GetTotalMoveDistance(), spawn.GetParentID(), spawn.GetBehaviorStartTimestampInTicks());
			if (spawned != null && spawned.ChangeBehavior((AIBehaviorType)spawn.GetBehaviorTypeIndex()))
			{
				spawned.GetCurrentAIBehavior().SetParameters(spawn.GetParameters());
				spawned.GetCurrentAIBehavior().UpdateParameters();
				spawned.GetCurrentAIBehavior().SetStartTime(spawn.GetBehaviorStartTimestampInTicks());
				worldController.aiEnemyMonoBehaviours[spawned.GetID()].BehaviorChanged();
			}
			return;
		}

		AIEnemyMonoBehaviourBase enemy;
		if (!worldController.aiEnemyMonoBehaviours.TryGetValue(packet.GetID(), out enemy) || enemy == null || enemy.GetAIBase() == null)
		{
			return;
		}
		AIBase aiBase = enemy.GetAIBase();

		switch (command)
		{
			case AICommand.Sync:
				AIPacketSync sync = (AIPacketSync)packet;
				if (aiBase.GetCurrentAIBehaviorType() != sync.GetBehaviorType() && aiBase.ChangeBehavior(sync.GetBehaviorType()))
				{
					enemy.BehaviorChanged();
				}
				double secondsSinceSent = System.Math.Max(0.0, (System.DateTime.UtcNow.Ticks - sync.serverTimeStamp) / (double)System.TimeSpan.TicksPerSecond);
				enemy.UpdateAccurateMapPoint(new Vector2(sync.GetCurrentMapPointX(), sync.GetCurrentMapPointY()), secondsSinceSent, sync.GetSyncParameters());
				break;
			case AICommand.Death:
				aiBase.Kill();
				break;
			case AICommand.UpdateBehaviorType:
				AIPacketBehaviorTypeUpdate typeUpdate = (AIPacketBehaviorTypeUpdate)packet;
				if (aiBase.ChangeBehavior((AIBehaviorType)typeUpdate.GetBehaviorTypeIndex()))
				{
					aiBase.GetCurrentAIBehavior().Start();
					aiBase.GetCurrentAIBehavior().SetStartTime(typeUpdate.GetBehaviorStartTimestampInTicks());
					enemy.BehaviorChanged();
				}
				break;
			case AICommand.UpdateBehaviorParameters:
				aiBase.GetCurrentAIBehavior().SetParameters(((AIPacketBehaviorParameterUpdate)packet).GetParameters());
				aiBase.GetCurrentAIBehavior().UpdateParameters();
				break;
			case AICommand.UpdateBehaviorTypeAndParameters:
				AIPacketBehaviorTypeAndParameterUpdate update = (AIPacketBehaviorTypeAndParameterUpdate)packet;
				if (aiBase.ChangeBehavior((AIBehaviorType)update.GetBehaviorTypeIndex()))
				{
					aiBase.GetCurrentAIBehavior().SetParameters(update.GetParameters());
					aiBase.GetCurrentAIBehavior().Start();
					aiBase.GetCurrentAIBehavior().SetStartTime(update.GetBehaviorStartTimestampInTicks());
					enemy.BehaviorChanged();
				}
				break;
			case AICommand.UpdateBehaviorStartTime:
				aiBase.GetCurrentAIBehavior().SetStartTime(new System.DateTime(((AIPacketBehaviorStartTimeSync)packet).GetBehaviorStartTimestampInTicks()));
				break;
			case AICommand.UpdateTargetPlayer:
				aiBase.SetTargetPlayer(((AIPacketTargetPlayerSync)packet).GetTargetPlayerID());
				break;
		}
	}

	// The enemy as the server spawned it, moving the way it was when sent; one with the same id goes first.
	private AIBase SpawnAIEnemy(int id, AIEnemyType enemyType, AIEnemyDirection direction, float x, float y,
		float velocityX, float velocityY, float totalMoveDistance, int parentID, long behaviorStartTicks)
	{
		WorldController worldController = ControllerHelper.worldController;
		GameObject prefab = Resources.Load(aiEnemyPrefabFolder + enemyType) as GameObject;
		AIBase aiBase = AIDataFactory.SpawnAIBase(enemyType);
		if (prefab == null || aiBase == null)
		{
			Debug.LogError("No AI enemy of type " + enemyType);
			return null;
		}
		worldController.DestroyAIEnemy(id);

		AIEnemyMonoBehaviourBase parent;
		worldController.aiEnemyMonoBehaviours.TryGetValue(parentID, out parent);
		aiBase.Spawn(id, x, y, direction, parent != null ? parent.GetAIBase() : null);
		aiBase.SetVelocity(velocityX, velocityY);
		aiBase.SetTotalMoveDistance(totalMoveDistance);
		aiBase.GetCurrentAIBehavior().SetStartTime(behaviorStartTicks);

		GameObject enemyObject = Instantiate(prefab, new Vector3(x * ConfigData.tileSizeX, y * ConfigData.tileSizeY, 0f), prefab.transform.rotation);
		AIEnemyMonoBehaviourBase enemy = enemyObject.GetComponent<AIEnemyMonoBehaviourBase>();
		enemy.SetAIBase(aiBase);
		enemy.ActivateAIEnemy();
		worldController.aiEnemyMonoBehaviours[id] = enemy;
		return aiBase;
	}
}
