/*
 * Drives the sprite animation of one animal block: Init picks the block type's animation set and
 * starts on its Idle frames, and StartAnimation shows the first frame and turns on per-frame
 * playback in Update. While Idle runs, a random cooldown counts down and then ChangeAnimation
 * switches to one of two other animations. Those play for a set number of loops before
 * ChangeAnimation returns to Idle with a new cooldown. The Full state turns both triggers off
 * until DeactivateToFullState brings Idle back. Every frame change goes through SetSprites, which
 * keeps the optional shadow children on the same frame as the main sprite.
 */
using BasicTypes;
using UnityEngine;

public class AnimalAnimation : MonoBehaviour {

	// Variables
	// My objects
	private Transform myTransform;
	/// <summary>
	/// Set by MyStart so that Init, the only caller, caches the renderers once however often it is
	/// called.
	/// </summary>
	private bool isStarted;
	// Sprite Objects
	/// <summary>
	/// Main Sprite Renderer
	/// </summary>
	private SpriteRenderer spriteRenderer;
	/// <summary>
	/// Shadow Sprite Renderer - Child (Used to drop shadow of the same sprite as the main)
	/// </summary>
	public SpriteRenderer parentSpriteRenderer;
	/// <summary>
	/// Shadow Sprite Renderer - Child (Shadow center)
	/// </summary>
	private SpriteRenderer centerShadowSpriteRenderer;
	/// <summary>
	/// Shadow Sprite Renderer - Child (Shadow right)
	/// </summary>
	private SpriteRenderer rightShadowSpriteRenderer;
	/// <summary>
	/// Shadow Sprite Renderer - Child (Shadow under)
	/// </summary>
	private SpriteRenderer bottomShadowSpriteRenderer;
	/// <summary>
	/// Shadow Sprite Renderer - Child (Corner Left)
	/// </summary>
	private SpriteRenderer cornerShadowSpriteRenderer;

	// Private values
	// Animal information
	private World.BlockType blockType;
	/// <summary>
	/// Supplies the Idle, Full and alternate animation data, plus the shared sprite table, for the
	/// current blockType.
	/// </summary>
	private SpriteStorage.AnimalAnimations animalAnimations;
	private AnimationHelper.AnimalAnimationType animalAnimationType;
	private Vector2i mapPoint;
	/// <summary>
	/// Frame order of the current animation: each entry indexes animalSprites, so one sprite can
	/// appear at several positions.
	/// </summary>
	private int[] spritesIndex;
	private SpriteStorage.AnimalSpritesArray[] animalSprites;
	/// <summary>
	/// Frames per second, because Update adds deltaTime times this value to timer and moves one
	/// frame each time timer reaches 1.
	/// </summary>
	private float animationSpeed = 1;
	private bool isPlaying;
	private float timer;
	private int frameIndex;
	/// <summary>
	/// Number of full passes before ChangeAnimation fires; 0 turns this trigger off.
	/// </summary>
	private int changeAnimationLoopAmount;
	private int changeAnimationLoopCounter;
	/// <summary>
	/// Seconds of Idle before a random switch; 0 turns the cooldown trigger off.
	/// </summary>
	private float changeAnimationCooldownTime;
	private float changeAnimationCooldown;

	// Mono Behaviour methods
	private void MyStart() {
		myTransform = transform;
		spriteRenderer = myTransform.GetComponent<SpriteRenderer>();
		// If child object "ConfigData.blockChildShadowCenterName" exists, set it
		if(myTransform.FindChild(ConfigData.blockChildShadowCenterName) != null) {
			centerShadowSpriteRenderer = myTransform.FindChild(ConfigData.blockChildShadowCenterName).GetComponent<SpriteRenderer>();
		}
		// If child object "ConfigData.blockChildShadowRightName" exists, set it
		if(myTransform.FindChild(ConfigData.blockChildShadowRightName) != null) {
			rightShadowSpriteRenderer = myTransform.FindChild(ConfigData.blockChildShadowRightName).GetComponent<SpriteRenderer>();
		}
		// If child object "ConfigData.blockChildShadowBottomName" exists, set it
		if(myTransform.FindChild(ConfigData.blockChildShadowBottomName) != null) {
			bottomShadowSpriteRenderer = myTransform.FindChild(ConfigData.blockChildShadowBottomName).GetComponent<SpriteRenderer>();
		}
		// If child object "ConfigData.blockChildShadowCornerName" exists, set it
		if(myTransform.FindChild(ConfigData.blockChildShadowCornerName) != null) {
			cornerShadowSpriteRenderer = myTransform.FindChild(ConfigData.blockChildShadowCornerName).GetComponent<SpriteRenderer>();
		}

		isStarted = true;
	}

	private void Update() {
		if(isPlaying) {
			// If this block type has an active change animation cooldown time
			if(changeAnimationCooldownTime > 0) {
				changeAnimationCooldown += Time.deltaTime;
				// If cooldown is finished change animation
				if(changeAnimationCooldown >= changeAnimationCooldownTime) {
					ChangeAnimation();
				}
			}

			// If block type has only one animation frame, don't animate
			if(spritesIndex.Length > 1) {
				// Add to timer
				timer += Time.deltaTime * animationSpeed;
				// If the timer is bigger than the animation delay
				if(timer >= 1f) {
					// The remainder is kept, but only one frame moves per Update: with speed 4 and
					// a 0.3 s frame timer goes 1.2 to 0.2, and a value of 2.5 becomes 0.5 after a
					// single step.
					timer = timer % 1;
					// Increment frame
					frameIndex++;
					// If the current frame is bigger than the number of frames for full animation set to 0
					if(frameIndex >= spritesIndex.Length) {
						// Wrapping here also covers a frameIndex left past the end of a shorter
						// animation after a switch back to Idle.
						frameIndex = 0;
						// Add to loop counter
						if(changeAnimationLoopAmount > 0) {
							changeAnimationLoopCounter++;
							// If the number of loops is bigger then 0 check if is the last one
							if(changeAnimationLoopCounter >= changeAnimationLoopAmount) {
								ChangeAnimation();
							}
						}
					}
					// Set new frame sprite if it exists
					if(spritesIndex.Length > frameIndex && animalSprites.Length > spritesIndex[frameIndex] && spriteRenderer.isVisible) {
						SetSprites(animalSprites[spritesIndex[frameIndex]]);
					}
				}
			}
		}
	}

	/// <summary>
	/// Must run before StartAnimation, which reads animalAnimations to pick its cooldown.
	/// </summary>
	public void Init(World.BlockType blockType, Vector2i mapPoint) {
		// Start if not started
		if(!isStarted) {
			MyStart();
		}

		this.blockType = blockType;
		this.mapPoint = mapPoint;

		// Get the animations
		animalAnimations = ControllerHelper.genericStorage.GetBlockAnimalAnimations(this.blockType);
		// Initialize the first animation to Idle
		spritesIndex = animalAnimations.animalAnimationIdle.spritesIndex;
		animalSprites = animalAnimations.animalSprites;
		animationSpeed = animalAnimations.animalAnimationIdle.animationSpeed;
	}

	/// <summary>
	/// Resets the frame and timer only for animations with several frames; a single-frame Idle just
	/// shows its sprite and stays still.
	/// </summary>
	public void StartAnimation() {
		// If animations Idle is good and this block can animate, start the animation
		if(spritesIndex != null) {
			// If block type has only one animation frame, don't animate
			if(spritesIndex.Length > 1) {
				timer = 0;
				frameIndex = 0;
			}
			// Set new frame sprite if it exists
			if(spritesIndex.Length > 0 && animalSprites.Length > spritesIndex[0]) {
				SetSprites(animalSprites[spritesIndex[0]]);
			}
		}
		// Set a random cooldown to change animation
		changeAnimationCooldownTime = Random.Range(animalAnimations.animalAnimationIdle.cooldownToChange - animalAnimations.animalAnimationIdle.cooldownMinMax, animalAnimations.animalAnimationIdle.cooldownToChange + animalAnimations.animalAnimationIdle.cooldownMinMax);
		isPlaying = true;
	}

	private void ChangeAnimation() {
		// Check if should change to other animation from idle
		if(animalAnimationType == AnimationHelper.AnimalAnimationType.Idle) {
			// Check 50/50 if should switch animation
			if(Random.value > 0.5f) {
				spritesIndex = animalAnimations.animalAnimationsArray[0].spritesIndex;
				changeAnimationLoopAmount = animalAnimations.animalAnimationsArray[0].loopCount;
				animalAnimationType = animalAnimations.animalAnimationsArray[0].animalAnimation;
				animationSpeed = animalAnimations.animalAnimationsArray[0].animationSpeed;
			}
			else {
				spritesIndex = animalAnimations.animalAnimationsArray[1].spritesIndex;
				changeAnimationLoopAmount = animalAnimations.animalAnimationsArray[1].loopCount;
				animalAnimationType = animalAnimations.animalAnimationsArray[1].animalAnimation;
				animationSpeed = animalAnimations.animalAnimationsArray[1].animationSpeed;
			}

			// Zeroing the cooldown time leaves the loop count from the chosen entry as the only
			// way back to Idle.
			changeAnimationCooldownTime = 0;
			changeAnimationLoopCounter = 0;
			timer = 0;
			frameIndex = 0;

			// Set new frame sprite if it exists
			if(spritesIndex.Length > frameIndex && animalSprites.Length > spritesIndex[frameIndex]) {
				SetSprites(animalSprites[spritesIndex[frameIndex]]);
			}
		}
		// Force switch to Idle
		else {
			// frameIndex and timer carry over from the previous animation; Update wraps frameIndex
			// at the next step.
			spritesIndex = animalAnimations.animalAnimationIdle.spritesIndex;
			// Set a random cooldown to change animation
			changeAnimationCooldownTime = Random.Range(animalAnimations.animalAnimationIdle.cooldownToChange - animalAnimations.animalAnimationIdle.cooldownMinMax, animalAnimations.animalAnimationIdle.cooldownToChange + animalAnimations.animalAnimationIdle.cooldownMinMax);
			// Resetting the elapsed time here makes the new Idle cooldown start from zero.
			changeAnimationCooldown = 0;
			changeAnimationLoopAmount = 0;
			changeAnimationLoopCounter = 0;
			animalAnimationType = AnimationHelper.AnimalAnimationType.Idle;

			// Set new frame sprite if it exists
			if(spritesIndex.Length > 0 && animalSprites.Length > spritesIndex[0]) {
				SetSprites(animalSprites[spritesIndex[0]]);
			}

			animationSpeed = animalAnimations.animalAnimationIdle.animationSpeed;
		}
	}

	/// <summary>
	/// Only stops Update from advancing; the current sprite stays on screen, and StartAnimation or
	/// DeactivateToFullState resumes playback.
	/// </summary>
	public void StopAnimation() {
		isPlaying = false;
	}

	/// <summary>
	/// Clearing both the cooldown and the loop amount leaves no trigger for ChangeAnimation, so
	/// Full plays in a loop until DeactivateToFullState.
	/// </summary>
	public void ActivateToFullState() {
		// Set Full animation
		spritesIndex = animalAnimations.animalAnimationFull.spritesIndex;
		animalAnimationType = AnimationHelper.AnimalAnimationType.Full;
		// Set new frame sprite if it exists
		if(spritesIndex.Length > 0 && animalSprites.Length > spritesIndex[0]) {
			SetSprites(animalSprites[spritesIndex[0]]);
		}
		animationSpeed = animalAnimations.animalAnimationFull.animationSpeed;
		// Deactivate change animation cooldown
		changeAnimationCooldownTime = 0;
		changeAnimationCooldown = 0;
		changeAnimationLoopAmount = 0;
		changeAnimationLoopCounter = 0;
	}

	public void DeactivateToFullState() {
		// Set Idle animation
		animalAnimations = ControllerHelper.genericStorage.GetBlockAnimalAnimations(blockType);
		animalAnimationType = AnimationHelper.AnimalAnimationType.Idle;
		spritesIndex = animalAnimations.animalAnimationIdle.spritesIndex;
		// If block type has only one animation frame, don't animate
		if(spritesIndex.Length > 1) {
			timer = 0;
			frameIndex = 0;
		}
		// Set new frame sprite if it exists
		if(spritesIndex.Length > 0 && animalSprites.Length > spritesIndex[0]) {
			SetSprites(animalSprites[spritesIndex[0]]);
		}
		animationSpeed = animalAnimations.animalAnimationIdle.animationSpeed;
		// Set a random cooldown to change animation
		changeAnimationCooldownTime = Random.Range(animalAnimations.animalAnimationIdle.cooldownToChange - animalAnimations.animalAnimationIdle.cooldownMinMax, animalAnimations.animalAnimationIdle.cooldownToChange + animalAnimations.animalAnimationIdle.cooldownMinMax);
		isPlaying = true;
	}

	/// <summary>
	/// The parameter hides the field of the same name: every sprite and offset below comes from
	/// this single frame entry.
	/// </summary>
	private void SetSprites(SpriteStorage.AnimalSpritesArray animalSprites) {
		// Main sprite
		spriteRenderer.sprite = animalSprites.sprite;
		// Shadow sprite Center
		if(centerShadowSpriteRenderer != null) {
			centerShadowSpriteRenderer.sprite = animalSprites.centerShadowSprite;
			// Each shadow gets its own local offset per frame, so shadows follow the pose instead
			// of staying at a fixed spot.
			centerShadowSpriteRenderer.transform.localPosition = animalSprites.centerShadowOffset;
		}
		// Shadow sprite Right
		if(rightShadowSpriteRenderer != null) {
			rightShadowSpriteRenderer.sprite = animalSprites.rightShadowSprite;
			rightShadowSpriteRenderer.transform.localPosition = animalSprites.rightShadowOffset;
		}
		// Shadow sprite Bottom
		if(bottomShadowSpriteRenderer != null) {
			bottomShadowSpriteRenderer.sprite = animalSprites.bottomShadowSprite;
			bottomShadowSpriteRenderer.transform.localPosition = animalSprites.bottomShadowOffset;
		}
		// Shadow sprite Corner
		if(cornerShadowSpriteRenderer != null) {
			cornerShadowSpriteRenderer.sprite = animalSprites.cornerShadowSprite;
			cornerShadowSpriteRenderer.transform.localPosition = animalSprites.cornerShadowOffset;
		}
	}
}
