/*
 * Shifts one background layer by the camera's movement, scaled by per-axis factors chosen from its
 * speed type, to give a parallax effect. The factors are set once in Awake from
 * parallaxFactorType, so changing the type afterwards has no effect.
 */
using UnityEngine;

public class ParallaxLayer : MonoBehaviour
{
	public enum ParallaxFactorType
	{
		None = 0,
		Slow = 1,
		Normal = 2,
		Fast = 3,
		ExtraFast = 4,
		UltraFast = 5
	}

	private Transform myTransform;

	public ParallaxFactorType parallaxFactorType;
	private float parallaxFactorX;
	private float parallaxFactorY;
	private Vector3 wantedPosition;

	private void Awake()
	{
		myTransform = transform;
		SetParallaxFactors();
	}

	/// <summary>
	/// Adds the camera delta times the factors to the local position. With Normal (0.8, 0.96), a
	/// delta of (1, 1) moves the layer by (0.8, 0.96).
	/// </summary>
	public void Move(Vector3 delta)
	{
		wantedPosition = myTransform.localPosition;

		wantedPosition.x += delta.x * parallaxFactorX;
		wantedPosition.y += delta.y * parallaxFactorY;

		myTransform.localPosition = wantedPosition;
	}

	public float GetParallaxFactorX()
	{
		return parallaxFactorX;
	}

	public float GetParallaxFactorY()
	{
		return parallaxFactorY;
	}

	private void SetParallaxFactors()
	{
		//Set the parallax factor
		switch (parallaxFactorType) {
		// Higher factors make the layer follow more of the camera's movement; every y factor is
		// closer to 1 than its x factor.
		case ParallaxFactorType.None: //0 pixel gone 
			parallaxFactorX = 0f;
			parallaxFactorY = 0f;
			break;
		case ParallaxFactorType.Slow: //~14 pixel gone
			parallaxFactorX = 0.70f;
			parallaxFactorY = 0.95f;
			break;
		case ParallaxFactorType.Normal: //~7 pixel gone
			parallaxFactorX = 0.80f;
			parallaxFactorY = 0.96f;
			break;
		case ParallaxFactorType.Fast: //~3 pixel gone
			parallaxFactorX = 0.90f;
			parallaxFactorY = 0.97f;
			break;
		case ParallaxFactorType.ExtraFast: //~1 pixel gone
			parallaxFactorX = 0.95f;
			parallaxFactorY = 0.98f;
			break;
		case ParallaxFactorType.UltraFast: //0 pixels are not gone
			parallaxFactorX = 0.975f;
			parallaxFactorY = 0.99f;
			break;
		}
	}
}
