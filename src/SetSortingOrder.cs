/*
 * Component for block quads: holds the sorting layer and order of the object's renderer, applies the
 * Inspector values on Awake and new ones when set.
 */
using UnityEngine;

public class SetSortingOrder : MonoBehaviour
{
	public string layerName = "Default";
	public int orderInLayer;

	private Renderer myRenderer;

	private void Awake()
	{
		Apply();
	}

	public void Set(string newLayerName, int newOrderInLayer)
	{
		layerName = newLayerName;
		orderInLayer = newOrderInLayer;
		Apply();
	}

	public void SetOrderInLayer(int newOrderInLayer)
	{
		orderInLayer = newOrderInLayer;
		Apply();
	}

	public string GetLayerName()
	{
		return layerName;
	}

	public int GetOrderInLayer()
	{
		return orderInLayer;
	}

	private void Apply()
	{
		if (myRenderer == null)
		{
			myRenderer = GetComponent<Renderer>();
		}
		if (myRenderer != null)
		{
			SetSortingOrderStatic.Set(myRenderer, layerName, orderInLayer);
		}
	}
}
