/*
 * Draws a sprite meter on top of a parent sprite to show a player's rocket fuel as a fraction of
 * its maximum. Play stores the player and looks up the block type's meter table in the shared
 * storage. It then builds evenly spaced thresholds, one per sprite. Each Update picks the first
 * threshold at or above the fuel ratio, shows that sprite and shifts the meter by that sprite's
 * pivot. Setup runs lazily on first use, and MasterAnimationChanged hides the meter while a listed
 * animation plays.
 */
using UnityEngine;

public class WearableMeter : MonoBehaviour {

	private Transform myTransform;
	private GameObject myGameObject;
	private WearableMeter myScript;
	private SpriteRenderer spriteRenderer;

	private bool isStarted = false;
	private bool isPlaying = false;

	private AnimatorJalvovik masterAnimatorJalvovik;
	private Player playerScript;

	private SpriteRenderer parentSpriteRenderer;

	private int defaultEffectSortingOrder;

	private World.BlockType blockType;

	private int hotSpotIntInMeterArray = -1;
	private int currentSpriteIndex = 0;

	private Vector3 localPositionHelper;

	private WearableAnimationStorage.MeterArray meterArray;

	private float[] meterAmountArray;
	private float meterAmountHelper;

	private Color tempColorForSetAlpha;

	void Start () {
		if (!isStarted) {
			MyStart();
		}
	}

	void MyStart() {
		myTransform = transform;
		myGameObject = gameObject;
		myScript = myGameObject.GetComponent<WearableMeter>();

		// Looks for the master animator on the grandparent, then on the great-grandparent. It
		// stays null if neither has one.
		if (myTransform.parent != null && myTransform.parent.parent != null) {
			masterAnimatorJalvovik = myTransform.parent.parent.GetComponent<AnimatorJalvovik>();

			if (masterAnimatorJalvovik == null && myTransform.parent.parent.parent != null) {
				masterAnimatorJalvovik = myTransform.parent.parent.parent.GetComponent<AnimatorJalvovik>();
			} 
		}

		// Requires a parent with a SpriteRenderer. The meter copies the parent's layer and scale,
		// and its base sorting order is one above the parent's.
		parentSpriteRenderer = myTransform.parent.GetComponent<SpriteRenderer>();
		defaultEffectSortingOrder = parentSpriteRenderer.sortingOrder + 1;
		gameObject.layer = parentSpriteRenderer.gameObject.layer;
		myTransform.localScale = parentSpriteRenderer.transform.localScale;
		spriteRenderer = myTransform.GetComponent<SpriteRenderer>();

		isStarted = true;
	}

	void Update () {
		if (isStarted && isPlaying) {
			MyUpdate();
		}
	}

	void MyUpdate() {
		// The fuel ratio, e.g. 30 of 60 gives 0.5.
		meterAmountHelper = playerScript.GetRocketFuel() / playerScript.GetRocketFuelMax();

		for (int i = 0; i < meterAmountArray.Length; i++) {
			// With 5 sprites the thresholds are 0, 0.25, 0.5, 0.75 and 1, so a ratio of 0.5 picks
			// index 2 and 0.6 picks index 3. A ratio above 1 matches nothing and keeps the
			// previous index.
			if (meterAmountHelper <= meterAmountArray[i]) {
				currentSpriteIndex = i;
				break;
			}
		}

		localPositionHelper = meterArray.meterHotSpotsArray[hotSpotIntInMeterArray].myPosition;
		// Subtracting the current sprite's pivot places that pivot point on the hot-spot position.
		localPositionHelper.x -= meterArray.meterHotSpotsArray[hotSpotIntInMeterArray].pivots[currentSpriteIndex].x;
		localPositionHelper.y -= meterArray.meterHotSpotsArray[hotSpotIntInMeterArray].pivots[currentSpriteIndex].y;
		myTransform.localPosition = localPositionHelper;

		spriteRenderer.sprite = meterArray.meterHotSpotsArray[hotSpotIntInMeterArray].sprites[currentSpriteIndex];

		if (parentSpriteRenderer != null) {
			// Resyncs every frame to one above the parent, so the meter follows later changes to
			// the parent's order.
			if (spriteRenderer.sortingOrder != parentSpriteRenderer.sortingOrder + 1) {
				spriteRenderer.sortingOrder = parentSpriteRenderer.sortingOrder + 1;
			}
		}
	}

	// Public Methods

	public void Play(Player player, World.BlockType blockType, AnimationHotSpots animationHotSpot, float targetPositionX = 0f, float targetPositionY = 0f) {
		if (!isStarted) {
			MyStart();
		}

		if (myScript.enabled == false) {
			myScript.enabled = true;
		}

		playerScript = player;
		// An initial index of the ratio times 5, e.g. 0.5 gives 2. MyUpdate replaces it as soon as
		// the hot spot is found.
		currentSpriteIndex = (int)(playerScript.GetRocketFuel() / playerScript.GetRocketFuelMax() * 5);

		SetMeter(blockType, animationHotSpot);

		// Starts only when a meter entry exists and the object is active. Otherwise isPlaying
		// stays false from SetMeter, and Update does nothing.
		if (isStarted && myGameObject.activeInHierarchy && hotSpotIntInMeterArray != -1) {
			MyUpdate();
			isPlaying = true;
		}
	}

	private void SetMeter(World.BlockType blockType, AnimationHotSpots animationHotSpot) {
		this.blockType = blockType;
		meterArray = ControllerHelper.wearableAnimationStorage.GetMeterArray(this.blockType);
		hotSpotIntInMeterArray = -1;

		if (meterArray != null) {
			hotSpotIntInMeterArray = meterArray.GetMeterHotSpotArrayIndexByHotSpot(animationHotSpot);

			if (hotSpotIntInMeterArray != -1) {
				myTransform.localPosition = meterArray.meterHotSpotsArray[hotSpotIntInMeterArray].myPosition;
				meterAmountArray = new float[meterArray.meterHotSpotsArray[hotSpotIntInMeterArray].sprites.Length];

				// Inner thresholds step by 1/(count-1), while the first and last are set to
				// exactly 0 and 1, so a full tank always reaches the last sprite.
				float startAmount = 1f / (meterAmountArray.Length - 1);
				float previousAmount = 0f;

				for (int i = 0; i < meterAmountArray.Length; i++) {
					if (i == 0) {
						meterAmountArray[i] = 0f;
					}
					else if (i == meterAmountArray.Length - 1) {
						meterAmountArray[i] = 1f;
					}
					else {
						meterAmountArray[i] = startAmount + previousAmount;
						previousAmount = meterAmountArray[i];
					}
				}
			}
		}

		if (spriteRenderer != null) {
			// Clears any sprite left from a previous block until MyUpdate assigns the new one.
			spriteRenderer.sprite = null;
		}

		isPlaying = false;
	}

	public bool IsPlaying() {
		return isPlaying;
	}

	public void MasterAnimationChanged() {
		if (meterArray != null && hotSpotIntInMeterArray != -1) {
			// Deactivates the object when the master animator's current animation is in the hot
			// spot's list. Otherwise it activates the object, including when no meter is set.
			for (int i = 0; i < meterArray.meterHotSpotsArray[hotSpotIntInMeterArray].doNotShowWhenAnimationIsPlaying.Length; i++) {
				if (masterAnimatorJalvovik.GetCurrentAnimation() == meterArray.meterHotSpotsArray[hotSpotIntInMeterArray].doNotShowWhenAnimationIsPlaying[i]) {
					myGameObject.SetActive(false);
					return;
				}
			}
		}

		myGameObject.SetActive(true);
	}

	public void SetSortingLayerName(BlockSortingLayerType blockSortingLayerType) {
		if (!isStarted) {
			MyStart();
		}

		spriteRenderer.sortingLayerName = blockSortingLayerType.ToString();
	}

	public void SetSortingLayerOrder(int level) {
		if (!isStarted) {
			MyStart();
		}

		// Each level shifts the sorting order by the configured step on top of the parent's order
		// plus 1. For example, level 2 adds twice that step.
		int levelAdd = level * ConfigData.playerSortingOrderLevelAdd;
		spriteRenderer.sortingOrder = defaultEffectSortingOrder + levelAdd;
	}

	public void SetAlpha(float alpha) {
		if (spriteRenderer != null) {
			// Color is a struct, so it is copied, changed and then assigned back.
			tempColorForSetAlpha = spriteRenderer.color;
			tempColorForSetAlpha.a = alpha;
			spriteRenderer.color = tempColorForSetAlpha;
		}
	}
}
