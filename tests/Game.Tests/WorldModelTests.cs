using BasicTypes;
using Kernys.Bson;
using Xunit;

public class WorldModelTests
{
	// A layer holds one little-endian int16 block type number per map point, row by row.
	private static void Put(byte[] layer, int sizeX, int x, int y, World.BlockType blockType)
	{
		int index = (y * sizeX + x) * 2;
		layer[index] = (byte)((int)blockType & 0xFF);
		layer[index + 1] = (byte)((int)blockType >> 8);
	}

	// The world document as the game server sends it: 10 x 8, bedrock at the bottom, soil above,
	// a sign with its text and a gem lying on the surface.
	private static BSONObject MakeServerWorld()
	{
		const int sizeX = 10, sizeY = 8;
		byte[] blocks = new byte[sizeX * sizeY * 2];
		byte[] backgrounds = new byte[sizeX * sizeY * 2];
		byte[] water = new byte[sizeX * sizeY * 2];
		for (int x = 0; x < sizeX; x++)
		{
			Put(blocks, sizeX, x, 0, World.BlockType.Bedrock);
			Put(blocks, sizeX, x, 1, World.BlockType.SoilBlock);
			Put(backgrounds, sizeX, x, 1, World.BlockType.CaveWall);
		}
		Put(blocks, sizeX, 4, 2, World.BlockType.Sign);

		SignData sign = new SignData(7);
		sign.SetText("Welcome!");
		BSONObject signBson = sign.GetAsBSON();
		new Vector2i(4, 2).StoreToBSON(signBson);
		BSONArray items = new BSONArray();
		items.Add(signBson);

		BSONArray collectables = new BSONArray();
		collectables.Add(new CollectableData(8, 3, 6.5f, 2f, World.GemType.Gem2).GetAsBSON());

		BSONObject world = new BSONObject();
		world[World.worldNameKey] = "TESTWORLD";
		world[World.worldSizeXKey] = sizeX;
		world[World.worldSizeYKey] = sizeY;
		world[World.blockLayerKey] = blocks;
		world[World.backgroundLayerKey] = backgrounds;
		world[World.waterLayerKey] = water;
		world[World.worldItemsKey] = items;
		world[World.collectablesKey] = collectables;
		return world;
	}

	[Fact]
	public void WorldFromServerBsonKeepsItsValuesThroughSetHitAndWriteBack()
	{
		ConfigData.SetHitsRequired("3", (int)World.BlockType.Granite);

		World world = new World();
		world.SetWorldFromBSON(SimpleBSON.Load(SimpleBSON.Dump(MakeServerWorld())));

		Assert.Equal("TESTWORLD", world.worldName);
		Assert.Equal("None", World.BlockType.None.ToString());
		Assert.Equal(World.BlockType.Bedrock, world.GetBlockType(3, 0));
		Assert.Equal(World.BlockType.SoilBlock, world.GetBlockType(new Vector2i(9, 1)));
		Assert.Equal(World.BlockType.CaveWall, world.GetBlockBackgroundType(0, 1));
		Assert.Equal("Welcome!", ((SignData)world.GetWorldItemData(new Vector2i(4, 2))).GetText());
		Assert.Single(world.collectables);

		// Set a block and hit it once: one hit of three is gone, the block stands.
		Vector2i mapPoint = new Vector2i(6, 2);
		Assert.True(world.SetBlock(World.BlockType.Granite, mapPoint));
		Assert.Equal(3, world.GetBlockHitsLeft(6, 2));
		Assert.False(world.HitBlock(mapPoint, World.BlockType.None, "player1", false, null));
		Assert.Equal(2, world.GetBlockHitsLeft(6, 2));
		Assert.Equal(World.BlockType.Granite, world.GetBlockType(mapPoint));

		// Written back and read again, everything is as it was.
		World copy = new World();
		copy.SetWorldFromBSON(SimpleBSON.Load(SimpleBSON.Dump(world.GetEverythingAsBSON())));

		Assert.Equal(10, copy.worldSizeX);
		Assert.Equal(8, copy.worldSizeY);
		Assert.Equal(World.BlockType.Granite, copy.GetBlockType(mapPoint));
		Assert.Equal(World.BlockType.Bedrock, copy.GetBlockType(0, 0));
		Assert.Equal(World.BlockType.SoilBlock, copy.GetBlockType(5, 1));
		Assert.Equal(World.BlockType.CaveWall, copy.GetBlockBackgroundType(9, 1));
		Assert.Equal(World.BlockType.Sign, copy.GetBlockType(4, 2));
		SignData copiedSign = (SignData)copy.GetWorldItemData(new Vector2i(4, 2));
		Assert.Equal("Welcome!", copiedSign.GetText());
		Assert.Equal(7, copiedSign.itemId);
		CollectableData gem = Assert.Single(copy.collectables);
		Assert.Equal(8, gem.id);
		Assert.Equal(3, gem.amount);
		Assert.True(gem.isGem);
		Assert.Equal(World.GemType.Gem2, gem.gemType);
		Assert.Equal(6.5f, gem.posX);
		Assert.Equal(2f, gem.posY);
	}
}
