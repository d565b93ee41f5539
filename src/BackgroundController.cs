/*
 * The world's parallax background, on the object tagged Background. It holds one background object
 * for each World.LayerBackgroundType (backgrounds, indexed by the type), each made of ParallaxLayers
 * (their tiles laid out by BackgroundTileMaker), and the sky colour of each type (cameraColors).
 * ActivateBackground shows the world's background and hides the others, ChangeCameraColor clears the
 * background camera with the type's colour, MoveParallax moves the active layers with the camera by
 * their parallax factors, and ReInitPosition shifts them along when the camera jumps to the player's
 * start position, so that the background keeps its place on the screen.
 */
using UnityEngine;

public class BackgroundController : MonoBehaviour
{
	public GameObject[] backgrounds;
	public Color[] cameraColors;

	private ParallaxLayer[] activeLayers = new ParallaxLayer[0];

	public void ActivateBackground(World.LayerBackgroundType backgroundType)
	{
		for (int i = 0; i < backgrounds.Length; i++)
		{
			backgrounds[i].SetActive(i == (int)backgroundType);
		}
		activeLayers = backgrounds[(int)backgroundType].GetComponentsInChildren<ParallaxLayer>();
	}

	public void ChangeCameraColor(World.LayerBackgroundType backgroundType)
	{
		Camera backgroundCamera = ControllerHelper.backgroundCamera != null ? ControllerHelper.backgroundCamera : Camera.main;
		backgroundCamera.backgroundColor = cameraColors[(int)backgroundType];
	}

	public void MoveParallax(Vector3 delta)
	{
		for (int i = 0; i < activeLayers.Length; i++)
		{
			activeLayers[i].Move(delta);
		}
	}

	/// <summary>
	/// The delta is the player's old position less the new one: the layers move the other way by
	/// the whole of it.
	/// </summary>
	public void ReInitPosition(Vector3 delta)
	{
		for (int i = 0; i < activeLayers.Length; i++)
		{
			Vector3 position = activeLayers[i].transform.localPosition;
			position.x -= delta.x;
			position.y -= delta.y;
			activeLayers[i].transform.localPosition = position;
		}
	}
}
