/*
 * Puts any renderer (quads and meshes included, which have no sorting fields in the Inspector) on a
 * sorting layer and order.
 */
using UnityEngine;

public static class SetSortingOrderStatic
{
	public static void Set(Renderer renderer, string layerName, int orderInLayer)
	{
		renderer.sortingLayerName = layerName;
		renderer.sortingOrder = orderInLayer;
	}
}
