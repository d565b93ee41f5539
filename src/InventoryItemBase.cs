/*
 * Defines the common base for per-item inventory data. It holds the block type, writes and reads
 * it in BSON next to the subclass's class name, and bases equality and hashing on the runtime type
 * plus the block type. The virtual serialize, validate and world-item conversion members return
 * null, true or false here, and subclasses override them.
 */
using System;
using Kernys.Bson;
using UnityEngine;

public abstract class InventoryItemBase
{
	public InventoryItemBase(World.BlockType bt)
	{
		this.blockType = bt;
	}

	protected void WriteBaseDataToBSON(BSONObject bson, string myClassName)
	{
		bson[InventoryItemBase.classKey] = myClassName;
		bson[InventoryItemBase.blockTypeKey] = (int)this.blockType;
	}

	protected void ReadBaseDataFromBSON(BSONObject bson)
	{
		this.blockType = (World.BlockType)bson[InventoryItemBase.blockTypeKey].int32Value;
	}

	public virtual BSONObject GetAsBSON()
	{
		return null;
	}

	public virtual void SetViaBSON(BSONObject bson)
	{
	}

	public virtual bool DoesValidate(BSONObject bson)
	{
		return true;
	}

	public override bool Equals(object obj)
	{
		if (obj == null || base.GetType() != obj.GetType())
		{
			return false;
		}
		InventoryItemBase other = (InventoryItemBase)obj;
		return this.blockType == other.blockType;
	}

	public override int GetHashCode()
	{
		return this.blockType.GetHashCode();
	}

	public static World.BlockType GetBlockTypeViaClassNameInBSON(BSONObject bson)
	{
		if (bson.ContainsKey(InventoryItemBase.blockTypeKey))
		{
			return (World.BlockType)bson[InventoryItemBase.blockTypeKey].int32Value;
		}
		string inventoryClassName = (string)bson[InventoryItemBase.classKey];
		// This fallback runs when the data has no block type key. It strips a 13-character suffix
		// from the stored class name, so "WotwTrophyInventoryData" becomes "WotwTrophy", then
		// parses the rest case-insensitively. A name that matches no enum member makes Enum.Parse
		// throw.
		string blockTypeName = inventoryClassName.Remove(inventoryClassName.Length - 13);
		return (World.BlockType)Enum.Parse(typeof(World.BlockType), blockTypeName, true);
	}

	public virtual WorldItemBase ToWorldItemBase(WorldItemBase itemToConvert, out bool success)
	{
		success = false;
		return null;
	}

	public virtual bool CopyFromWorldItemBase(WorldItemBase itemToConvert)
	{
		return false;
	}

	private static readonly string classKey = "inventoryClass";

	private static readonly string blockTypeKey = "inventoryBlockType";

	public World.BlockType blockType;
}
