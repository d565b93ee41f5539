/*
 * Static registry of crafting blueprints keyed by blueprint item, plus lists of shard block types
 * grouped by ShardRarity. AddBlueprint creates and returns a Blueprint so the caller can chain
 * AddRequiredShard onto it. Lookups return null for unknown keys. The clear methods swap in new
 * dictionaries. Getters hand out the live collections, so caller edits change the registry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public static class Blueprints
{
    /// <summary>
    /// Pairs a shard block type with how many of it a blueprint needs.
    /// </summary>
    public class ShardTuple
    {
        public World.BlockType blockType;
        public int requiredAmount;

        public ShardTuple(World.BlockType blockType, int amount)
        {
            this.blockType = blockType;
            this.requiredAmount = amount;
        }
    }

    public class Blueprint
    {
        /// <summary>
        /// blockType is the blueprint item itself, and resultBlockType is what it produces.
        /// </summary>
        World.BlockType blockType;
        World.BlockType resultBlockType;
        List<ShardTuple> requiredShards = new List<ShardTuple>();

        public Blueprint(World.BlockType blockType, World.BlockType resultBlockType)
        {
            this.blockType = blockType;
            this.resultBlockType = resultBlockType;
        }

        /// <summary>
        /// No merging takes place: adding the same shard type twice leaves two separate entries.
        /// </summary>
        public void AddRequiredShard(World.BlockType blockType, int amount)
        {
            requiredShards.Add(new ShardTuple(blockType, amount));
        }

        public World.BlockType GetBlueprintItem()
        {
            return blockType;
        }

        /// <summary>
        /// Returns the internal list, not a copy, so edits made by callers change the recipe.
        /// </summary>
        public List<ShardTuple> GetRequiredShards()
        {
            return requiredShards;
        }

        public World.BlockType GetResultItem()
        {
            return resultBlockType;
        }
    }

    static Dictionary<World.BlockType, Blueprint> blueprints = new Dictionary<World.BlockType, Blueprint>();
    static Dictionary<ShardRarity, List<World.BlockType>> shardRarityClasses = new Dictionary<ShardRarity, List<World.BlockType>>();

    public static Blueprint AddBlueprint (World.BlockType blockType, World.BlockType resultBlockType)
    {
        // Overwrites any blueprint already stored under this key, discarding its required shards.
        blueprints[blockType] = new Blueprint(blockType, resultBlockType);
        return blueprints[blockType];
    }

    public static Blueprint GetBlueprint (World.BlockType blockType)
    {
        if (blueprints.ContainsKey(blockType))
        {
            return blueprints[blockType];
        }
        return null;
    }

    /// <summary>
    /// Replacing the dictionary means a reference obtained earlier from GetAllBlueprints keeps its
    /// old contents.
    /// </summary>
    public static void ClearBlueprints()
    {
        blueprints = new Dictionary<World.BlockType, Blueprint>();
    }

    public static Dictionary<World.BlockType, Blueprint> GetAllBlueprints()
    {
        return blueprints;
    }

	public static void ClearShardRarityClasses()
	{
		shardRarityClasses = new Dictionary<ShardRarity, List<World.BlockType>>();
	}

    /// <summary>
    /// The list is created on first use for a rarity. The same shard may be added more than once,
    /// giving duplicate entries.
    /// </summary>
    public static void AddShardToRarityClass (ShardRarity rarityClass, World.BlockType shardBlockType)
    {
        if (!shardRarityClasses.ContainsKey(rarityClass))
        {
            shardRarityClasses.Add(rarityClass, new List<World.BlockType>());
        }
        shardRarityClasses[rarityClass].Add(shardBlockType);
    }

    /// <summary>
    /// Returns null rather than an empty list for a rarity that was never added, so callers must
    /// check.
    /// </summary>
    public static List<World.BlockType> GetShardsInRarityClass (ShardRarity rarityClass)
    {
        if (shardRarityClasses.ContainsKey(rarityClass))
        {
            return shardRarityClasses[rarityClass];
        }
        return null;
    }

    public static Dictionary<ShardRarity, List<World.BlockType>> GetAllShardRarityClasses()
    {
        return shardRarityClasses;
    }
}
