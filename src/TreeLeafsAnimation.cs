/*
 * Plays a one-shot leaf animation for a tree state chosen from treeSprites, then deactivates its
 * GameObject. Activate maps the index to a state, runs setup once, activates the object and calls
 * StartAnimation. StartAnimation shows the first sprite at that state's offset, and Update then
 * steps one frame each time timer reaches 1.
 */
using UnityEngine;

/// <summary>
/// Play tree leafs animation.
/// </summary>
public class TreeLeafsAnimation : MonoBehaviour 
{
	private Transform myTransform;
	private GameObject myGameObject;
	private SpriteRenderer spriteRenderer;

	public TreeSpriteArray[] treeSprites;

	private bool isPlaying;

	public float animationSpeed = 1.0f;
	private float timer;
	private int frameIndex;
	private int treeStateIndex;

	public int arrayIndex;

	private bool isStarted;

	[System.Serializable]
	public class TreeSpriteArray
	{
		public Sprite[] sprites;
		public Vector2 spriteOffset;
	}

	public void MyStart()
	{
		isStarted = true;
		myTransform = transform;
		myGameObject = gameObject;
		spriteRenderer = myTransform.GetComponent<SpriteRenderer>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (isPlaying == true)
		{
			timer += Time.deltaTime * animationSpeed;

			if (timer >= 1.0f)
			{
				timer %= 1.0f;
				frameIndex++;

				if (frameIndex >= treeSprites[treeStateIndex].sprites.Length)
				{
					myGameObject.SetActive(false);
				}
				else
				{
					spriteRenderer.sprite = treeSprites[treeStateIndex].sprites[frameIndex];
					
				}
			}
		}
	}

	public void StartAnimation()
	{
		if (treeSprites != null && treeStateIndex < treeSprites.Length)
		{
			isPlaying = true;
			timer = 0;
			frameIndex = 0;

			spriteRenderer.sprite = treeSprites[treeStateIndex].sprites[frameIndex];
			// The Vector2 offset becomes a local position with z set to 0.
			myTransform.localPosition = treeSprites[treeStateIndex].spriteOffset;
		}
	}

	public void Activate(int index, int arrayIndex)
	{
		this.arrayIndex = arrayIndex;

		if (index > 0)
		{
			if (isStarted == false)
			{
				MyStart();
			}
			// An index of 0 or below does nothing beyond storing arrayIndex; index 1 selects
			// treeSprites[0], and index 5 with three states is clamped to 2.
			treeStateIndex = index - 1;

			if (treeStateIndex < 0)
			{
				treeStateIndex = 0;
			}
			else if (treeStateIndex >= treeSprites.Length)
			{
				treeStateIndex = treeSprites.Length - 1;
			}

			myGameObject.SetActive(true);
			StartAnimation();
		}
	}
}
