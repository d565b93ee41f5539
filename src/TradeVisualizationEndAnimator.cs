/*
 * Plays a short sprite-frame effect at a given world position while sliding it by moveToOffset,
 * then deactivates its GameObject so it can be started again. StartAnimation resets the timers and
 * positions. Update swaps the sprite each time timer reaches 1 and interpolates localPosition.
 * Reset hides the object after the last frame. Setup runs lazily from whichever public method is
 * called first.
 */
using UnityEngine;

public class TradeVisualizationEndAnimator : MonoBehaviour 
{
	private Transform myTransform;
	private GameObject myGameObject;
	private SpriteRenderer spriteRenderer;
	public Sprite[] sprites;
	public Vector3 moveToOffset = new Vector3(0, 0.2f, 0);

	private bool isPlaying;

	public float animationSpeed = 1.0f;
	private float timer;
	private float offsetTimer;
	private float offsetTweenTime;
	private int frameIndex;

	private Vector3 startPosition;
	private Vector3 endPosition;

	private bool isStarted;

	private void MyStart()
	{
		myTransform = transform;
		myGameObject = gameObject;

		spriteRenderer = myTransform.GetComponent<SpriteRenderer>();

		isStarted = true;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (isPlaying == true)
		{
			timer += Time.deltaTime * animationSpeed;
			offsetTimer += Time.deltaTime * animationSpeed;

			myTransform.localPosition = Vector3.Lerp(startPosition, endPosition, offsetTimer / offsetTweenTime); 

			if (timer >= 1.0f)
			{
				timer %= 1.0f;
				frameIndex++;

				if (frameIndex >= sprites.Length)
				{
					Reset();
				}
				else
				{
					spriteRenderer.sprite = sprites[frameIndex];
					
				}
			}
		}
	}
	
	public void StartAnimation(Vector3 wantedPosition)
	{
		if (isStarted == false)
		{
			MyStart();
		}

		if (sprites != null)
		{
			myTransform.position = wantedPosition;

			if (sprites.Length > 1)
			{
				isPlaying = true;
				timer = 0;
				offsetTimer = 0;
				frameIndex = 0;
				
				spriteRenderer.sprite = sprites[frameIndex];

				startPosition = myTransform.localPosition;
				endPosition = myTransform.localPosition + moveToOffset;
			}
			else if (sprites.Length == 1)
			{
				spriteRenderer.sprite = sprites[0];
			}

			// With 4 sprites and animationSpeed 1, frames change every second and the slide spans
			// 4 seconds, ending just as the last frame's time runs out and Reset is called.
			offsetTweenTime = sprites.Length;
			myGameObject.SetActive(true);
		}
	}

	public void Reset()
	{
		if (isStarted == false)
		{
			MyStart();
		}

		myGameObject.SetActive(false);
	}
}
