/*
 * Each frame copies the wrench color from ControllerHelper.freeSpaceController onto the sprite,
 * when that controller exists.
 */
using UnityEngine;

public class PlayerWrenchAnimation : MonoBehaviour
{
	public SpriteRenderer spriteRenderer;

	Color wrenchColor = Color.white;

	void Update()
	{
		if(ControllerHelper.freeSpaceController != null)
		{
			wrenchColor = ControllerHelper.freeSpaceController.wrenchColor;
			
			spriteRenderer.color = wrenchColor;
		}
	}
}
