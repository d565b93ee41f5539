/*
 * Makes a sprite flicker by setting its alpha every frame from Perlin noise sampled along a line
 * that advances 15 units per second. Start stores the renderer's colour and the 0.5 to 1 alpha
 * range. Update keeps that colour's RGB and lerps alpha across the range by the noise, and Lerp
 * clamps any noise value outside 0 to 1.
 */
using UnityEngine;

public class StarAnimation : MonoBehaviour
{
	private Transform myTransform;
	private SpriteRenderer spriteRenderer;
	private bool isPlaying;

	private float noiseXValue;
	private float noiseLerpValue = 1.0f;
	private float noiseSpeed = 15.0f;

	private float originalSpriteMinAlpha = 0.5f;
	private float originalSpriteMaxAlpha = 1.0f;

	private Color spriteOriginalColor;
	private Color spriteColor;

	private float spriteMinAlpha;
	private float spriteMaxAlpha;

	// Use this for initialization
	void Start () 
	{
		myTransform = transform;
		spriteRenderer = myTransform.GetComponent<SpriteRenderer>();
		spriteOriginalColor = spriteRenderer.color;

		spriteMinAlpha = originalSpriteMinAlpha;
		spriteMaxAlpha = originalSpriteMaxAlpha;

		isPlaying = true;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (isPlaying == true)
		{
			noiseXValue += Time.deltaTime * noiseSpeed;
			noiseLerpValue = Mathf.PerlinNoise(noiseXValue, 0.0f);

			spriteColor = spriteOriginalColor;
			spriteColor.a = Mathf.Lerp(spriteMinAlpha, spriteMaxAlpha, noiseLerpValue);
			spriteRenderer.color = spriteColor;
		}
	}
}
