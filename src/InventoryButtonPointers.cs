/*
 * Receives pointer down, up, enter and exit events from Unity's event system; every handler, like
 * Start and Update, has an empty body.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InventoryButtonPointers : MonoBehaviour, IPointerDownHandler, IPointerExitHandler, IPointerEnterHandler, IPointerUpHandler
{
	public void OnPointerDown(PointerEventData eventData)
	{
    }

	public void OnPointerUp(PointerEventData eventData)
	{
    }

	public void OnPointerEnter(PointerEventData eventData)
	{
	}

	public void OnPointerExit(PointerEventData eventData)
	{
	}

	void Start()
	{
	}

	void Update()
	{
	}
}
