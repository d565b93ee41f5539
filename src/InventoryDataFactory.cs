/// <summary>
/// Maps block types to inventory data classes for items that carry extra per-item state.
/// DoesEnumNeedDataClass answers from a flag table that the static constructor fills once, and
/// SpawnDataClassForEnum builds a fresh instance of the matching class, so callers can check the
/// flag and then spawn. The flag table and the switch are two separate lists that must be kept in
/// step. A type flagged here but missing from the switch gets null from the factory, and a type in
/// the switch but not flagged is reported as needing no data class.
/// </summary>
public static class InventoryDataFactory
{
	/// <summary>
	/// Indexed by the block type's integer value. Entries default to false, so only the indices set
	/// in the static constructor report true. Its length of 1468 bounds the block type values that
	/// DoesEnumNeedDataClass can accept.
	/// </summary>
	private static bool[] hasData = new bool[1468];

	/// <summary>
	/// Runs once, before the class is first used, so every flag is in place before any lookup.
	/// </summary>
	static InventoryDataFactory()
	{
		InventoryDataFactory.hasData[1100] = true;
		InventoryDataFactory.hasData[1101] = true;
		InventoryDataFactory.hasData[1102] = true;
		InventoryDataFactory.hasData[1103] = true;
		InventoryDataFactory.hasData[1095] = true;
		InventoryDataFactory.hasData[1096] = true;
		InventoryDataFactory.hasData[1461] = true;
		InventoryDataFactory.hasData[1097] = true;
		InventoryDataFactory.hasData[1098] = true;
		InventoryDataFactory.hasData[1099] = true;
		InventoryDataFactory.hasData[1093] = true;
		InventoryDataFactory.hasData[1094] = true;
		InventoryDataFactory.hasData[1315] = true;
		InventoryDataFactory.hasData[1312] = true;
		InventoryDataFactory.hasData[1360] = true;
		InventoryDataFactory.hasData[1361] = true;
		InventoryDataFactory.hasData[1086] = true;
		InventoryDataFactory.hasData[1087] = true;
		InventoryDataFactory.hasData[1462] = true;
		InventoryDataFactory.hasData[1088] = true;
		InventoryDataFactory.hasData[1089] = true;
		InventoryDataFactory.hasData[1090] = true;
		InventoryDataFactory.hasData[1091] = true;
		InventoryDataFactory.hasData[1092] = true;
		InventoryDataFactory.hasData[1423] = true;
		InventoryDataFactory.hasData[1127] = true;
		InventoryDataFactory.hasData[1457] = true;
		InventoryDataFactory.hasData[1463] = true;
		InventoryDataFactory.hasData[1464] = true;
		InventoryDataFactory.hasData[1465] = true;
		InventoryDataFactory.hasData[1314] = true;
		InventoryDataFactory.hasData[1313] = true;
		InventoryDataFactory.hasData[1362] = true;
		InventoryDataFactory.hasData[1458] = true;
		InventoryDataFactory.hasData[1459] = true;
		InventoryDataFactory.hasData[1460] = true;
		InventoryDataFactory.hasData[1128] = true;
		InventoryDataFactory.hasData[1370] = true;
	}

	/// <summary>
	/// Casts the enum straight to an index with no range check. A value below 0, or at or above the
	/// table length, throws IndexOutOfRangeException instead of returning false.
	/// </summary>
	public static bool DoesEnumNeedDataClass(World.BlockType bt)
	{
		return InventoryDataFactory.hasData[(int)bt];
	}

	/// <summary>
	/// Returns a new object on every call, so callers never share an instance. Its fields keep
	/// their defaults (the trophy's names start as empty strings) until SetViaBSON, SetInfo or
	/// CopyFromWorldItemBase fills them.
	/// </summary>
	public static InventoryItemBase SpawnDataClassForEnum(World.BlockType bt)
	{
		switch (bt)
		{
		case World.BlockType.FamiliarBot1A:
			return new FamiliarBot1AInventoryData();
		case World.BlockType.FamiliarBot2A:
			return new FamiliarBot2AInventoryData();
		case World.BlockType.FamiliarBot3A:
			return new FamiliarBot3AInventoryData();
		case World.BlockType.FamiliarBot3B:
			return new FamiliarBot3BInventoryData();
		case World.BlockType.FamiliarBunny1A:
			return new FamiliarBunny1AInventoryData();
		case World.BlockType.FamiliarBunny2A:
			return new FamiliarBunny2AInventoryData();
		case World.BlockType.FamiliarBunny2B:
			return new FamiliarBunny2BInventoryData();
		case World.BlockType.FamiliarBunny3A:
			return new FamiliarBunny3AInventoryData();
		case World.BlockType.FamiliarBunny4A:
			return new FamiliarBunny4AInventoryData();
		case World.BlockType.FamiliarBunny4B:
			return new FamiliarBunny4BInventoryData();
		case World.BlockType.FamiliarCrow1A:
			return new FamiliarCrow1AInventoryData();
		case World.BlockType.FamiliarCrow2A:
			return new FamiliarCrow2AInventoryData();
		case World.BlockType.FamiliarEye1A:
			return new FamiliarEye1AInventoryData();
		case World.BlockType.FamiliarGhost1A:
			return new FamiliarGhost1AInventoryData();
		case World.BlockType.FamiliarGhost2A:
			return new FamiliarGhost2AInventoryData();
		case World.BlockType.FamiliarGhost2B:
			return new FamiliarGhost2BInventoryData();
		case World.BlockType.FamiliarGremlin1A:
			return new FamiliarGremlin1AInventoryData();
		case World.BlockType.FamiliarGremlin2A:
			return new FamiliarGremlin2AInventoryData();
		case World.BlockType.FamiliarGremlin2B:
			return new FamiliarGremlin2BInventoryData();
		case World.BlockType.FamiliarGremlin3A:
			return new FamiliarGremlin3AInventoryData();
		case World.BlockType.FamiliarGremlin4A:
			return new FamiliarGremlin4AInventoryData();
		case World.BlockType.FamiliarGremlin4B:
			return new FamiliarGremlin4BInventoryData();
		case World.BlockType.FamiliarGremlin5A:
			return new FamiliarGremlin5AInventoryData();
		case World.BlockType.FamiliarGremlin5C:
			return new FamiliarGremlin5CInventoryData();
		case World.BlockType.FamiliarNetherBall1A:
			return new FamiliarNetherBall1AInventoryData();
		case World.BlockType.FamiliarNinjaPickle1A:
			return new FamiliarNinjaPickle1AInventoryData();
		case World.BlockType.FamiliarNinjaPickle2A:
			return new FamiliarNinjaPickle2AInventoryData();
		case World.BlockType.FamiliarPenguin1A:
			return new FamiliarPenguin1AInventoryData();
		case World.BlockType.FamiliarPenguin2A:
			return new FamiliarPenguin2AInventoryData();
		case World.BlockType.FamiliarPenguin3A:
			return new FamiliarPenguin3AInventoryData();
		case World.BlockType.FamiliarPumpkin1A:
			return new FamiliarPumpkin1AInventoryData();
		case World.BlockType.FamiliarSkull1A:
			return new FamiliarSkull1AInventoryData();
		case World.BlockType.FamiliarSkull2A:
			return new FamiliarSkull2AInventoryData();
		case World.BlockType.FamiliarSnowman1A:
			return new FamiliarSnowman1AInventoryData();
		case World.BlockType.FamiliarSnowman2A:
			return new FamiliarSnowman2AInventoryData();
		case World.BlockType.FamiliarSnowman3A:
			return new FamiliarSnowman3AInventoryData();
		case World.BlockType.FamiliarWhale1A:
			return new FamiliarWhale1AInventoryData();
		// The only case here that is not a familiar; its class stores a world name, a winner name
		// and an award time.
		case World.BlockType.WotwTrophy:
			return new WotwTrophyInventoryData();
		}
		// Any block type without a case ends here, including flagged ones, so callers must handle
		// null.
		return null;
	}
}
