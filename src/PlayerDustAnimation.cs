/*
 * Plays a one-shot frame animation on a reusable sprite object. Activate places and enables the
 * object and starts the animation, and Update then steps one frame each time the scaled timer
 * passes 1, holds the start position, optionally fades alpha, and disables the object after the
 * last frame. The public methods run MyStart first, so cached references exist before use.
 */
using UnityEngine;

public class PlayerDustAnimation : MonoBehaviour
{
	Transform myTransform;
	GameObject myGameObject;

	SpriteRenderer spriteRenderer;
	public Sprite[] sprites;

	bool isPlaying;
	float timer;

	public float animationSpeed = 1f;

	Color visibleColor = Color.white;
	float colorLerpValue;
	int frameIndex;

	Color hiddenColor;

	public bool useFade = false;

	Vector3 wantedPosition;
	
	bool isStarted;

	public void MyStart()
	{
		isStarted = true;
		myTransform = transform;
		myGameObject = gameObject;

		spriteRenderer = myTransform.GetComponent<SpriteRenderer>();

		hiddenColor = visibleColor;
		hiddenColor.a = 0;
	}
	
	void Update ()
	{
		if(isPlaying == true)
		{
			timer += (Time.deltaTime * animationSpeed);

			// Reapplying the saved world position keeps the dust where it spawned even if
			// something moves the transform.
			myTransform.position = wantedPosition;

			if(timer >= 1)
			{
				// Keeping the remainder carries leftover time forward, but only one frame advances
				// per Update.
				timer = timer % 1;

				frameIndex++;

				if(frameIndex >= sprites.Length)
				{
					myGameObject.SetActive(false);
				}
				else
				{
					spriteRenderer.sprite = sprites[frameIndex];

					if(useFade == true)
					{
						// With 4 sprites, frame 2 gives 0.5 (half faded), and the object is
						// disabled before alpha reaches 0.
						colorLerpValue = (float)frameIndex/(float)sprites.Length;
						spriteRenderer.color = Color.Lerp(visibleColor, hiddenColor, colorLerpValue);
					}
				}
			}
		}
	}

	public void StartAnimation()
	{
		if(sprites != null)
		{
			if(sprites.Length > 1)
			{
				isPlaying = true;			
				timer = 0;
				frameIndex = 0;
				spriteRenderer.sprite = sprites[frameIndex];
				spriteRenderer.color = visibleColor;
				wantedPosition = myTransform.position;
			}
			else if(sprites.Length == 1)
			{
				spriteRenderer.sprite = sprites[0];
			}
		}
	}

	public void Activate(Vector3 position)
	{
		if(isStarted == false)
		{
			MyStart();
		}

		myTransform.position = position;
		myGameObject.SetActive(true);

		StartAnimation();
	}

	public void Deactivate()
	{
		if(isStarted == false)
		{
			MyStart();
		}

		myGameObject.SetActive(false);
	}

	public bool IsActive()
	{
		if(isStarted == false)
		{
			MyStart();
		}

		if(myGameObject.activeSelf == true)
		{
			return true;
		}

		return false;
	}

	public bool CanActivate()
	{
		if(isStarted == false)
		{
			MyStart();
		}

		if(myGameObject.activeSelf == true)
		{
			// A still-playing dust counts as reusable once it has reached frame 3.
			if(frameIndex >= 3)
			{
				return true;
			}
		}
		else
		{
			return true;
		}
		
		return false;
	}

	public void SetSortingOrder(int sortingOrder)
	{
		if(isStarted == false)
		{
			MyStart();
		}
		
		spriteRenderer.sortingOrder = sortingOrder;
	}
}
