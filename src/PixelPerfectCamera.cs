/*
 * Keeps an orthographic camera pixel perfect. In ConstantZoom mode each art pixel covers cameraZoom
 * screen pixels; in TargetHeight mode the zoom is chosen so about targetCameraHeight art pixels fill
 * the screen height (Retro: whole zoom steps only, Smooth: any scale). Each frame the camera's
 * position is snapped to the pixel grid (art pixels for Retro, screen pixels for Smooth).
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class PixelPerfectCamera : MonoBehaviour
{
	public PixelPerfectZoomMode zoomMode = PixelPerfectZoomMode.ConstantZoom;
	public PixelPerfectFitType fitType = PixelPerfectFitType.Retro;
	public int cameraZoom = 1;
	public int targetCameraHeight = 360;

	private Camera myCamera;
	private float pixelScale = 1f;

	private void Awake()
	{
		myCamera = GetComponent<Camera>();
	}

	private void LateUpdate()
	{
		CalculatePixelPerfectPosition();
	}

	public void CalculatePixelPerfectSize()
	{
		if (myCamera == null)
		{
			myCamera = GetComponent<Camera>();
		}

		pixelScale = cameraZoom;
		if (zoomMode == PixelPerfectZoomMode.TargetHeight)
		{
			pixelScale = (float)Screen.height / targetCameraHeight;
			if (fitType == PixelPerfectFitType.Retro)
			{
				pixelScale = Mathf.Max(1f, Mathf.Floor(pixelScale));
			}
			cameraZoom = Mathf.Max(1, Mathf.RoundToInt(pixelScale));
		}
		else if (cameraZoom < 1)
		{
			cameraZoom = 1;
			pixelScale = 1f;
		}

		myCamera.orthographicSize = Screen.height * 0.5f / pixelScale * PixelPerfect.worldPixelSize;
	}

	public void CalculatePixelPerfectPosition()
	{
		float step = PixelPerfect.worldPixelSize;
		if (fitType == PixelPerfectFitType.Smooth)
		{
			step /= pixelScale;
		}

		Vector3 position = transform.position;
		position.x = Mathf.Round(position.x / step) * step;
		position.y = Mathf.Round(position.y / step) * step;
		transform.position = position;
	}
}
