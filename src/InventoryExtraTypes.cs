/*
 * Supplies one fixed list of 38 inventory data types: 37 familiar variants followed by a single
 * trophy type. Each call builds and returns a new array, so a caller can change its copy without
 * affecting later calls.
 */
using System;
using UnityEngine;

public static class InventoryExtraTypes
{
	public static Type[] GetExtraTypes()
	{
		// The array length has to equal the number of assignments below. Adding a type without
		// raising this size makes the new index throw IndexOutOfRangeException. Raising the size
		// without filling the slot leaves a null entry at the end.
		Type[] extraTypes = new Type[38];
		extraTypes[0] = typeof(FamiliarBot1AInventoryData);
		extraTypes[1] = typeof(FamiliarBot2AInventoryData);
		extraTypes[2] = typeof(FamiliarBot3AInventoryData);
		extraTypes[3] = typeof(FamiliarBot3BInventoryData);
		extraTypes[4] = typeof(FamiliarBunny1AInventoryData);
		extraTypes[5] = typeof(FamiliarBunny2AInventoryData);
		extraTypes[6] = typeof(FamiliarBunny2BInventoryData);
		extraTypes[7] = typeof(FamiliarBunny3AInventoryData);
		extraTypes[8] = typeof(FamiliarBunny4AInventoryData);
		extraTypes[9] = typeof(FamiliarBunny4BInventoryData);
		extraTypes[10] = typeof(FamiliarCrow1AInventoryData);
		extraTypes[11] = typeof(FamiliarCrow2AInventoryData);
		extraTypes[12] = typeof(FamiliarEye1AInventoryData);
		extraTypes[13] = typeof(FamiliarGhost1AInventoryData);
		extraTypes[14] = typeof(FamiliarGhost2AInventoryData);
		extraTypes[15] = typeof(FamiliarGhost2BInventoryData);
		extraTypes[16] = typeof(FamiliarGremlin1AInventoryData);
		extraTypes[17] = typeof(FamiliarGremlin2AInventoryData);
		extraTypes[18] = typeof(FamiliarGremlin2BInventoryData);
		extraTypes[19] = typeof(FamiliarGremlin3AInventoryData);
		extraTypes[20] = typeof(FamiliarGremlin4AInventoryData);
		extraTypes[21] = typeof(FamiliarGremlin4BInventoryData);
		extraTypes[22] = typeof(FamiliarGremlin5AInventoryData);
		extraTypes[23] = typeof(FamiliarGremlin5CInventoryData);
		extraTypes[24] = typeof(FamiliarNetherBall1AInventoryData);
		extraTypes[25] = typeof(FamiliarNinjaPickle1AInventoryData);
		extraTypes[26] = typeof(FamiliarNinjaPickle2AInventoryData);
		extraTypes[27] = typeof(FamiliarPenguin1AInventoryData);
		extraTypes[28] = typeof(FamiliarPenguin2AInventoryData);
		extraTypes[29] = typeof(FamiliarPenguin3AInventoryData);
		extraTypes[30] = typeof(FamiliarPumpkin1AInventoryData);
		extraTypes[31] = typeof(FamiliarSkull1AInventoryData);
		extraTypes[32] = typeof(FamiliarSkull2AInventoryData);
		extraTypes[33] = typeof(FamiliarSnowman1AInventoryData);
		extraTypes[34] = typeof(FamiliarSnowman2AInventoryData);
		extraTypes[35] = typeof(FamiliarSnowman3AInventoryData);
		extraTypes[36] = typeof(FamiliarWhale1AInventoryData);
		// The last slot is the only entry that is not a familiar data type.
		extraTypes[37] = typeof(WotwTrophyInventoryData);
		return extraTypes;
	}
}
