/*
 * Base type for per-world event data. Init is required, and the event hooks do nothing unless a
 * world's subclass overrides them.
 */
using UnityEngine;

public abstract class WorldClientSpecialData
{
	public abstract void InitializeEventData(object rawData);

	protected WorldClientSpecialData()
	{
	}

	public virtual void EventPlayerDied(BasicTypes.Vector2i mapPoint)
	{
	}

	public virtual void EventPlayerComplete(string playerId)
	{
	}

	public virtual void EventGiftBoxAccessed(BasicTypes.Vector2i mapPoint, CollectableData items)
	{
	}
}
