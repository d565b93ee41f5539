/*
 * Plays its sprites once, one frame each time the timer, scaled by animationSpeed, reaches 1, and
 * destroys its GameObject after the last frame. Awake caches the transform that Start needs. A
 * single sprite is shown without playing, and a null or empty array leaves the renderer untouched.
 */
using UnityEngine;

public class TouchIndicator : MonoBehaviour 
{
	private Transform myTransform;
	private SpriteRenderer spriteRenderer;
	public Sprite[] sprites;

	private bool isPlaying;

	public float animationSpeed = 1.0f;
	private float timer;
	private int frameIndex;

	void Awake()
	{
		myTransform = transform;
	}

	// Use this for initialization
	void Start () 
	{
		spriteRenderer = myTransform.GetComponent<SpriteRenderer>();

		StartAnimation();
	}

	// Update is called once per frame
	void Update () 
	{
		if (isPlaying == true)
		{
			timer += Time.deltaTime * animationSpeed;

			if (timer >= 1.0f)
			{
				// The remainder is kept, so at animationSpeed 2 each frame lasts half a second.
				timer %= 1.0f;
				frameIndex++;

				if (frameIndex >= sprites.Length)
				{
					Destroy(gameObject);
				}
				else
				{
					spriteRenderer.sprite = sprites[frameIndex];

				}
			}
		}  
	}

	public void StartAnimation()
	{
		if (sprites != null)
		{
			if (sprites.Length > 1)
			{
				isPlaying = true;
				timer = 0;
				frameIndex = 0;

				spriteRenderer.sprite = sprites[frameIndex];
			}
			else if (sprites.Length == 1)
			{
				spriteRenderer.sprite = sprites[0];
			}
		}
	}
}
