using System;
using UnityEngine;

public static class InventoryExtraTypes
{
	public static Type[] GetExtraTypes()
	{
		Type[] array = new Type[38];
		array[0] = typeof(FamiliarBot1AInventoryData);
		array[1] = typeof(FamiliarBot2AInventoryData);
		array[2] = typeof(FamiliarBot3AInventoryData);
		array[3] = typeof(FamiliarBot3BInventoryData);
		array[4] = typeof(FamiliarBunny1AInventoryData);
		array[5] = typeof(FamiliarBunny2AInventoryData);
		array[6] = typeof(FamiliarBunny2BInventoryData);
		array[7] = typeof(FamiliarBunny3AInventoryData);
		array[8] = typeof(FamiliarBunny4AInventoryData);
		array[9] = typeof(FamiliarBunny4BInventoryData);
		array[10] = typeof(FamiliarCrow1AInventoryData);
		array[11] = typeof(FamiliarCrow2AInventoryData);
		array[12] = typeof(FamiliarEye1AInventoryData);
		array[13] = typeof(FamiliarGhost1AInventoryData);
		array[14] = typeof(FamiliarGhost2AInventoryData);
		array[15] = typeof(FamiliarGhost2BInventoryData);
		array[16] = typeof(FamiliarGremlin1AInventoryData);
		array[17] = typeof(FamiliarGremlin2AInventoryData);
		array[18] = typeof(FamiliarGremlin2BInventoryData);
		array[19] = typeof(FamiliarGremlin3AInventoryData);
		array[20] = typeof(FamiliarGremlin4AInventoryData);
		array[21] = typeof(FamiliarGremlin4BInventoryData);
		array[22] = typeof(FamiliarGremlin5AInventoryData);
		array[23] = typeof(FamiliarGremlin5CInventoryData);
		array[24] = typeof(FamiliarNetherBall1AInventoryData);
		array[25] = typeof(FamiliarNinjaPickle1AInventoryData);
		array[26] = typeof(FamiliarNinjaPickle2AInventoryData);
		array[27] = typeof(FamiliarPenguin1AInventoryData);
		array[28] = typeof(FamiliarPenguin2AInventoryData);
		array[29] = typeof(FamiliarPenguin3AInventoryData);
		array[30] = typeof(FamiliarPumpkin1AInventoryData);
		array[31] = typeof(FamiliarSkull1AInventoryData);
		array[32] = typeof(FamiliarSkull2AInventoryData);
		array[33] = typeof(FamiliarSnowman1AInventoryData);
		array[34] = typeof(FamiliarSnowman2AInventoryData);
		array[35] = typeof(FamiliarSnowman3AInventoryData);
		array[36] = typeof(FamiliarWhale1AInventoryData);
		array[37] = typeof(WotwTrophyInventoryData);
		return array;
	}
}
