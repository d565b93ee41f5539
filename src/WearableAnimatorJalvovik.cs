/*
 * Plays a frame-by-frame sprite effect picked by World.BlockType from animationsArray, hiding it
 * while the master animator's current animation is in the entry's blocked list. Init expands each
 * entry's frames into realFramesArray. Play selects the entry and shows its first frame at once,
 * then FixedUpdate accumulates time and calls MyUpdate once per 1/frameRate seconds. MyUpdate
 * wraps looping entries and calls Stop at the end of others, which clears the sprite and disables
 * the component until Play enables it again. Start, Play and both sorting setters run MyStart once
 * if needed.
 */
using UnityEngine;

public class WearableAnimatorJalvovik : MonoBehaviour 
{
	public enum WearableAnimationType { None }

	private Transform myTransform;
	private GameObject myGameObject;
	/// <summary>
	/// This same component, fetched in Awake; Play and Stop toggle its enabled flag, and while it
	/// is disabled Unity stops calling FixedUpdate.
	/// </summary>
	private WearableAnimatorJalvovik myScript;

	private bool isStarted;
	private bool isPlaying; //use IsPlaying

	public AnimatorJalvovik masterAnimatorJalvovik;
	public int indexBlockTypeInMasterAnimatorJalvovik;
	public SpriteRenderer parentSpriteRenderer;
	public int defaultEffectSortingOrder;

	private World.BlockType blockType;
	public AnimationsArray[] animationsArray;

	private float animationTime;
	private float timeToStayInOneFrame;
	public int currentFrameNumber;
	
	private Vector3 localPositionHelper;
	
	private SpriteRenderer spriteRenderer;

	private void Awake()
	{
		myTransform = transform;
		myGameObject = gameObject;
		myScript = myGameObject.GetComponent<WearableAnimatorJalvovik>();
	}

	private void Start()
	{
		if (isStarted == false)
		{
			MyStart();
		}
	}

	/// <summary>
	/// The renderer is fetched before SetAnimation so that the sprite can be cleared; selecting
	/// None places the object at a None entry's position, or calls Stop if no such entry exists.
	/// </summary>
	private void MyStart()
	{
		spriteRenderer = myTransform.GetComponent<SpriteRenderer>();

		if (animationsArray != null)
		{
			for (int i = 0; i < animationsArray.Length; i++)
			{
				animationsArray[i].Init();
			}
		}

		//hack
		SetAnimation(World.BlockType.None);

		isStarted = true;
	}
	
	/// <summary>
	/// At most one frame advances per call, and the excess time is kept: at frameRate 10 and a 0.02
	/// fixed step, animationTime gains 0.02 per call and MyUpdate runs once it passes 0.1.
	/// </summary>
	private void FixedUpdate()
	{
		if (isStarted == true)
		{
			if (isPlaying == true)
			{
				animationTime += Time.deltaTime;
				if (animationTime > timeToStayInOneFrame)
				{
					animationTime -= timeToStayInOneFrame;

					MyUpdate();
				}
			}
		}
	}

	bool shouldShowSprite;

	/// <summary>
	/// Only the first entry matching blockType is used, and the frame counter advances even while
	/// the sprite is hidden, so the animation keeps its timing behind a blocking master animation.
	/// </summary>
	private void MyUpdate()
	{
		shouldShowSprite = true;

		for (int i = 0; i < animationsArray.Length; i++)
		{
			if (blockType == animationsArray[i].blockType)
			{
				if (currentFrameNumber >= animationsArray[i].realFramesArray.Length)
				{
					if (animationsArray[i].loop == true)
					{
						currentFrameNumber = 0;
					}
					else
					{
						Stop();
						return;
					}
				}

				for (int j = 0; j < animationsArray[i].doNotPlayWhenAnimationIsPlaying.Length; j++)
				{
					if (masterAnimatorJalvovik.GetCurrentAnimation() == animationsArray[i].doNotPlayWhenAnimationIsPlaying[j])
					{
						shouldShowSprite = false;
						break;
					}
				}

				UpdateHelper(i, shouldShowSprite);

				currentFrameNumber++;
				break;
			}
		}
	}

	/// <summary>
	/// Position is the entry's myPosition minus the frame pivot, with z set to 0: myPosition (0.1,
	/// 0.2) and pivot (0.05, 0) give (0.05, 0.2, 0).
	/// </summary>
	private void UpdateHelper(int i, bool shouldShowSprite)
	{
		if (spriteRenderer != null)
		{
			if (shouldShowSprite == true)
			{
				localPositionHelper = animationsArray[i].myPosition;
				localPositionHelper.x -= animationsArray[i].realFramesArray[currentFrameNumber].pivot.x;
				localPositionHelper.y -= animationsArray[i].realFramesArray[currentFrameNumber].pivot.y;
				
				myTransform.localPosition = localPositionHelper;
				
				spriteRenderer.sprite = animationsArray[i].realFramesArray[currentFrameNumber].sprite;

				if (parentSpriteRenderer != null)
				{
					if (spriteRenderer.sortingOrder != parentSpriteRenderer.sortingOrder + 1)
					{
						spriteRenderer.sortingOrder = parentSpriteRenderer.sortingOrder + 1;
					}
				}
			}
			else
			{
				spriteRenderer.sprite = null;
			}
		}
	}

	/// <summary>
	/// Re-enables the component because Stop may have disabled it; if no entry matches,
	/// SetAnimation calls Stop and nothing plays, and on an inactive object isPlaying stays false.
	/// </summary>
	public void Play(World.BlockType blockType, float targetPositionX = 0f, float targetPositionY = 0f)
	{
		if (isStarted == false)
		{
			MyStart();
		}
		
		if (myScript.enabled == false)
		{
			myScript.enabled = true;
		}

		SetAnimation(blockType);

		if (isStarted == true && myGameObject.activeInHierarchy == true)
		{		
			for (int i = 0; i < animationsArray.Length; i++)
			{
				if (animationsArray[i].blockType == this.blockType)
				{
					timeToStayInOneFrame = animationsArray[i].GetTimeToStayInOneFrame();

					animationTime = 0.0f;
					currentFrameNumber = 0;

					MyUpdate();

					isPlaying = true;
					break;
				}
			}
		}
	}

	public void Stop()
	{
		isPlaying = false;

		if (spriteRenderer != null)
		{
			spriteRenderer.sprite = null;
		}

		if (myScript.enabled == true)
		{
			myScript.enabled = false;
		}
	}
	
	private void SetAnimation(World.BlockType blockType)
	{
		this.blockType = blockType;

		for (int i = 0; i < animationsArray.Length; i++)
		{
			if (this.blockType == animationsArray[i].blockType)
			{
				myTransform.localPosition = animationsArray[i].myPosition;

				if (spriteRenderer != null)
				{
					spriteRenderer.sprite = null;
				}

				isPlaying = false;
				return;
			}
		}
		Stop();
	}

	public bool IsPlaying()
	{
		return isPlaying;
	}

	/// <summary>
	/// Clears the sprite as soon as the master switches to a blocked animation, without waiting for
	/// the next frame tick; a later MyUpdate shows frames again once that animation ends.
	/// </summary>
	public void MasterAnimationChanged()
	{
		for (int i = 0; i < animationsArray.Length; i++)
		{
			if (blockType == animationsArray[i].blockType)
			{
				for (int j = 0; j < animationsArray[i].doNotPlayWhenAnimationIsPlaying.Length; j++)
				{
					if (masterAnimatorJalvovik.GetCurrentAnimation() == animationsArray[i].doNotPlayWhenAnimationIsPlaying[j])
					{
						spriteRenderer.sprite = null;

						return;
					}
				}
			}
		}
	}

	public bool ContainsBlockTypeAnimation(World.BlockType blockType)
	{
		for (int i = 0; i < animationsArray.Length; i++)
		{
			if (animationsArray[i].blockType == blockType)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Uses the enum member's name as the sorting layer name, so the names must match the project's
	/// sorting layers.
	/// </summary>
	public void SetSortingLayerName(BlockSortingLayerType blockSortingLayerType)
	{
		if (isStarted == false)
		{
			MyStart();
		}

		spriteRenderer.sortingLayerName = blockSortingLayerType.ToString();
	}

	public void SetSortingLayerOrder(int level)
	{
		if (isStarted == false)
		{
			MyStart();
		}

		// For example, defaultEffectSortingOrder 5, level 2 and a level step of 10 give order 25;
		// once parentSpriteRenderer is set, UpdateHelper replaces this with the parent's order
		// plus one.
		int levelAdd = level * ConfigData.playerSortingOrderLevelAdd;

		spriteRenderer.sortingOrder = defaultEffectSortingOrder + levelAdd;
	}

	/// <summary>
	/// Assigns myTransform itself instead of relying on Awake, then draws the given frame of the
	/// None entry; currentFrameNumber must be below that entry's frame count.
	/// </summary>
	public void SetEffectForEditor(int currentFrameNumber)
	{
		myTransform = transform;
		if (spriteRenderer == null)
		{
			spriteRenderer = myTransform.GetComponent<SpriteRenderer>();
		}
		
		if (animationsArray != null)
		{
			for (int i = 0; i < animationsArray.Length; i++)
			{
				animationsArray[i].Init();
			}
			isStarted = true;
		}

		this.currentFrameNumber = currentFrameNumber;

		//hack
		SetAnimation(World.BlockType.None);

		for (int i = 0; i < animationsArray.Length; i++)
		{
			animationsArray[i].helper = animationsArray[i].blockType.ToString();

			if (animationsArray[i].blockType == blockType)
			{
				UpdateHelper(i, true);
			}
		}
	}

	[System.Serializable]
	public class AnimationsArray
	{
		public World.BlockType blockType;

		public AnimationNames[] doNotPlayWhenAnimationIsPlaying;

		private float timeToStayInOneFrame;
		public int frameRate = 10;
		public bool loop;
		public Vector2 myPosition;

		public FramesArray[] framesArray;

		public string helper = string.Empty;

		[System.NonSerialized]
		[HideInInspector]
		public FramesArray[] realFramesArray;
		
		//inflate framesArray into realFramesArray
		public void Init()
		{
			// A frameRate of 10 gives 0.1 seconds per frame; a frameRate of 0 gives infinity, so
			// no frame after the first is ever reached.
			timeToStayInOneFrame = 1.0f / frameRate;

			for (int i = 0; i < framesArray.Length; i++)
			{
				framesArray[i].SetFrameNumber(i);
			}
			
			// A frameCount of 0 counts as 1: counts 0, 3 and 2 give a realLength of 6, repeating
			// the second sprite three times and the third twice.
			int realLength = 0;

			for (int i = 0; i < framesArray.Length; i++)
			{
				if (framesArray[i].frameCount == 0)
				{
					realLength += 1;
				}
				else
				{
					realLength += framesArray[i].frameCount;
				}
			}

			if (realLength > framesArray.Length)
			{
				realFramesArray = new FramesArray[realLength];

				int k = 0;

				for (int i = 0; i < framesArray.Length; i++)
				{
					if (framesArray[i].frameCount == 0)
					{
						realFramesArray[k] = new FramesArray();
						realFramesArray[k].sprite = framesArray[i].sprite;
						realFramesArray[k].pivot = framesArray[i].pivot;
						realFramesArray[k].frameCount = 0;
						realFramesArray[k].SetFrameNumber(framesArray[i].GetFrameNumber());
						k++;
					}
					else
					{
						for (int j = 0; j < framesArray[i].frameCount; j++)
						{
							realFramesArray[k] = new FramesArray();
							realFramesArray[k].sprite = framesArray[i].sprite;
							realFramesArray[k].pivot = framesArray[i].pivot;
							realFramesArray[k].frameCount = 0;
							realFramesArray[k].SetFrameNumber(framesArray[i].GetFrameNumber());
							k++;
						}
					}
				}

				for (int i = 0; i < realFramesArray.Length; i++)
				{
					realFramesArray[i].frameCount = 0;
				}
			}
			else //copy
			{
				realFramesArray = new FramesArray[framesArray.Length];
				
				for (int i = 0; i < framesArray.Length; i++)
				{
					realFramesArray[i] = new FramesArray();
					realFramesArray[i].sprite = framesArray[i].sprite;
					realFramesArray[i].pivot = framesArray[i].pivot;
					realFramesArray[i].frameCount = 0;
					realFramesArray[i].SetFrameNumber(framesArray[i].GetFrameNumber());
				}
			}
		}

		public float GetTimeToStayInOneFrame()
		{
			return timeToStayInOneFrame;
		}
	}

	[System.Serializable]
	public class FramesArray
	{
		public int frameCount;
		public Sprite sprite;
		public Vector2 pivot;

		private int realFrameNumber;

		public void SetFrameNumber(int frameNumber)
		{
			realFrameNumber = frameNumber;
		}

		public int GetFrameNumber()
		{
			return realFrameNumber;
		}
	}
}
