using System;
using System.IO;
using UnityEngine;
using Xunit;

// The game keeps its data in static classes (ConfigData, the engine stand-in), so tests that
// load or change it must not run at the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ConfigDataTests
{
	// Points the engine stand-in at the data files shipped under src/Resources, with an empty
	// persistent folder so no downloaded copy takes their place, and loads them.
	private static void InitFromShippedFiles()
	{
		string dir = AppContext.BaseDirectory;
		while (!Directory.Exists(Path.Combine(dir, "src", "Resources", "ocsvfiles")))
		{
			dir = Path.GetDirectoryName(dir);
		}
		EngineHost.ResourcesRoot = Path.Combine(dir, "src", "Resources");
		EngineHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), "configdata-tests-" + Guid.NewGuid().ToString("N"));
		ConfigData.Init();
	}

	[Fact]
	public void BlockValuesComeFromTheWorldBlocksFile()
	{
		InitFromShippedFiles();

		Assert.Equal(5, ConfigData.GetHitsRequired(World.BlockType.Granite));
		Assert.Equal(World.BlockMaterialClass.Stone, ConfigData.GetBlockMaterialClass(World.BlockType.Granite));
		Assert.Equal(-1, ConfigData.GetHitsRequired(World.BlockType.Bedrock));

		Assert.Equal(World.BlockClass.LockWorld, ConfigData.GetBlockClass(World.BlockType.LockWorld));
		Assert.True(ConfigData.IsBlockLockWorld(World.BlockType.LockWorld));
		Assert.True(ConfigData.IsBlockLock(World.BlockType.LockSmall));
		Assert.False(ConfigData.IsBlockLock(World.BlockType.SoilBlock));

		Assert.Equal(PlayerData.InventoryItemType.BlockWater, ConfigData.GetBlockTypeInventoryItemType(World.BlockType.Water));
		Assert.Equal(PlayerData.InventoryItemType.BlockBackground, ConfigData.GetBlockTypeInventoryItemType(World.BlockType.CaveWall));
		Assert.Equal(PlayerData.InventoryItemType.Weapon, ConfigData.GetBlockTypeInventoryItemType(World.BlockType.WeaponBeretta));
		Assert.Equal(PlayerData.HandItemType.Gun, ConfigData.GetBlockHandItemType(World.BlockType.WeaponBeretta));

		Assert.True(ConfigData.IsBlockSwimming(World.BlockType.Water));
		Assert.Equal(-5f, ConfigData.GetBlockGravity(World.BlockType.Water));
		Assert.True(ConfigData.DoesBlockHaveCollider(World.BlockType.SoilBlock));
		Assert.False(ConfigData.DoesBlockHaveCollider(World.BlockType.None));
	}

	[Fact]
	public void DefaultsAndCommonValuesFillWhatTheBlockRowsLeaveOut()
	{
		InitFromShippedFiles();

		// Marble has no row of its own: it gets the defaults row.
		Assert.Equal(3, ConfigData.GetHitsRequired(World.BlockType.Marble));
		Assert.Equal(World.BlockClass.Generic, ConfigData.GetBlockClass(World.BlockType.Marble));
		Assert.Equal(PlayerData.InventoryItemType.Block, ConfigData.GetBlockTypeInventoryItemType(World.BlockType.Marble));
		Assert.Equal(ConfigData.defaultRange, ConfigData.GetBlockRange(World.BlockType.Marble));

		// Blocks that set no physics of their own read the common values.
		Assert.Equal(-25f, ConfigData.gravity);
		Assert.Equal(ConfigData.gravity, ConfigData.GetBlockGravity(World.BlockType.SoilBlock));
		Assert.Equal(3, ConfigData.playerHitPoints);
		Assert.True(ConfigData.IsBlockInstakill(World.BlockType.Spikes));

		Assert.Equal(5, ConfigData.GetFacialExpressionList()[AnimationNames.FaceTired].experienceNeeded);
	}
}
