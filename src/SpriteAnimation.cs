/*
 * Drives the look of one block sprite over time: frame loops, flickering or fading light alpha,
 * timed effects, dice rolls, doors and traps, each with matching shadow child sprites. Init must
 * run first. It fills the caches, then uses the inspector role (kept as
 * originalSpriteAnimationType) and the block type to load sprites from
 * ControllerHelper.genericStorage and settings from ConfigData, and picks the working
 * spriteAnimationType. StartAnimation, StopAnimation, CloseDoor, ActivateEntrancePortal and
 * SyncTrap then adjust that state. Update, or FixedUpdate for traps, advances timer and
 * frameIndex, and some finished modes hand back to worldController.DeactivateSpriteAnimation with
 * the stored mapPoint.
 */
using UnityEngine;

public class SpriteAnimation : MonoBehaviour
{
	/// <summary>
	/// Selects what Update and FixedUpdate do. As the starting role, Init acts only on
	/// LightWithNoise, SteadyLight, Basic or Effect, and then replaces the working value with the
	/// concrete mode for the block. Trap is handled only in FixedUpdate. SteadyLight does nothing
	/// per frame, and Basic, Effect and None fall into Update's looping default branch.
	/// </summary>
	public enum SpriteAnimationType
	{
		None,
		LightWithNoise,
		Basic,
		Effect,
		SteadyLight,
		FadeInOut,
		EffectRandomCooldown,
		BasicNotLooping,
		EffectRandomCooldownWithFadeAndPosition,
		Dice,
		Trap,
		Door
	}

	/// <summary>
	/// Filled by MyStart on the first Init, so later calls reuse the cached transform and game
	/// object.
	/// </summary>
	private Transform myTransform;
	private GameObject myGameObject;
	/// <summary>
	/// isStarted guards the one-time MyStart. isShadowStarted forces ShadowStart on the first Init,
	/// and Init also reruns ShadowStart whenever the block type changes.
	/// </summary>
	private bool isStarted = false;
	private bool isShadowStarted = false;

	private SpriteRenderer spriteRenderer = null;
	/// <summary>
	/// Public, but MyStart overwrites it with the parent's SpriteRenderer when the parent has one.
	/// The Effect branch of Init sorts this sprite relative to it.
	/// </summary>
	public SpriteRenderer parentSpriteRenderer = null;
	/// <summary>
	/// Shadow child renderers found by name in ShadowStart. They stay null when
	/// ConfigData.useShadows is off or the child is absent, and every shadow update checks for null
	/// first.
	/// </summary>
	private SpriteRenderer centerShadowSpriteRenderer = null;
	private SpriteRenderer rightShadowSpriteRenderer = null;
	private SpriteRenderer bottomShadowSpriteRenderer = null;
	private SpriteRenderer cornerShadowSpriteRenderer = null;

	private World.BlockType blockType;
	private BasicTypes.Vector2i mapPoint;
	private BlockDirection blockDirection;
	/// <summary>
	/// Frames for the current state. The shadow sprite and offset arrays are read with the same
	/// frameIndex, so entry i of each belongs with sprites[i].
	/// </summary>
	private Sprite[] sprites;
	private Sprite[] centerShadowSprites;
	private Vector2[] centerShadowOffsets;
	private Sprite[] rightShadowSprites;
	private Vector2[] rightShadowOffsets;
	private Sprite[] bottomShadowSprites;
	private Vector2[] bottomShadowOffsets;
	private Sprite[] cornerShadowSprites;
	private Vector2[] cornerShadowOffsets;
	/// <summary>
	/// True when storage returned a non-null array for that shadow side. Each is set together with
	/// its array wherever the arrays are loaded.
	/// </summary>
	private bool isCenterShadowSprites = false;
	private bool isRightShadowSprites = false;
	private bool isBottomShadowSprites = false;
	private bool isCornerShadowSprites = false;

	private bool isPlaying = false;
	/// <summary>
	/// Picks the loop that drives playback: false means Update. Only SyncTrap sets it true, so
	/// traps run at the fixed timestep, and Init resets it to false.
	/// </summary>
	private bool useFixedUpdate = false;
	
	/// <summary>
	/// Frame progress: timer grows by deltaTime * animationSpeed, and a new frame begins each time
	/// it reaches 1. This makes animationSpeed a rate in frames per second.
	/// </summary>
	private float timer = 0f;
	private int frameIndex = 0;
	private float animationSpeed = 1f;
	/// <summary>
	/// Random start phase and first frame chosen in Init for multi-frame loops. StartAnimation
	/// copies them into timer and frameIndex.
	/// </summary>
	private float startTimer = 0f;
	private int startFrameIndex = 0;

	/// <summary>
	/// Set in the inspector as the component's role. MyStart copies it to
	/// originalSpriteAnimationType, after which Init overwrites this field with the concrete
	/// behaviour for the block.
	/// </summary>
	public SpriteAnimationType spriteAnimationType = SpriteAnimationType.None;
	private SpriteAnimationType originalSpriteAnimationType;
	/// <summary>
	/// Fire trap light tint. Only its alpha is changed, and it is stepped down over the last frames
	/// of the trap animation.
	/// </summary>
	private Color fireTrapLightColor = Color.white;

	/// <summary>
	/// spriteOriginalColor is captured once in MyStart. spriteColor is rebuilt from it before each
	/// alpha change, so the light keeps its tint.
	/// </summary>
	private Color spriteOriginalColor;
	private Color spriteColor;
	/// <summary>
	/// Shared by two modes. In LightWithNoise it holds the latest Perlin sample, starting at 1. In
	/// FadeInOut it is the phase in [0,1) of the sine fade, seeded randomly in Init.
	/// </summary>
	private float noiseLerpValue = 1f;
	private float noiseXValue;
	private float noiseSpeed = 15f;
	private float spriteMinAlpha;
	private float spriteMaxAlpha;
	/// <summary>
	/// Default alpha band for noisy lights. Init applies it, and the entrance portal pulse falls
	/// back to it.
	/// </summary>
	private float originalSpriteMinAlpha = 0.35f;
	private float originalSpriteMaxAlpha = 0.5f;
	/// <summary>
	/// Portal pulse state. The flag is false while the band rises toward the 0.85 and 1 limits and
	/// true while it falls back; the pulse switches itself off when done.
	/// </summary>
	private bool doEntrancePortalLightAlphaAnimation = false;
	private bool entrancePortalLightAlphaAnimationFlag = false;
	private float entrancePortalLightAlphaAnimationSpeed = 0.75f;
	private float entrancePortalLightAlphaMinValue = 0.85f;
	private float entrancePortalLightAlphaMaxValue = 1f;

	/// <summary>
	/// Alpha applied once in Init for SteadyLight. Update then leaves the colour alone.
	/// </summary>
	private float spriteAlphaInSteadyLight = 0.4f;
	private float spriteAlphaFadeSpeed = 1f;
	/// <summary>
	/// Seconds left in the current pause between effect plays, and the length chosen for the next
	/// pause.
	/// </summary>
	private float randomCooldownCounter = 0f;
	private float randomCooldownTime = 1f;

	/// <summary>
	/// Trap timing in fixed-update steps: steps spent in the current play, the full cycle length,
	/// and steps left in the pause.
	/// </summary>
	private int fixedUpdateCounterInAnimation = 0;
	private int cooldownFixedUpdateCount = 0;
	private int cooldownFixedUpdateCounter = 0;
	/// <summary>
	/// maxLoopCount 0 means loop without limit. Otherwise loopCounter counts completed passes until
	/// the limit triggers that mode's end action. Dice instead uses loopCounter to count frame
	/// changes.
	/// </summary>
	private int maxLoopCount = 0;
	private int loopCounter = 0;

	/// <summary>
	/// Fade phase for EffectRandomCooldownWithFadeAndPosition: 0 to 1 fades in and 1 to 2 fades out
	/// through Mathf.PingPong.
	/// </summary>
	private float pingPongLerpValue = 0f;
	private Color pingPongColor = Color.white;

	/// <summary>
	/// Random local position for the faded effect. It is picked between the min and max offsets and
	/// divided by 100, so 0 and 25 give at most about 0.25 units on each axis.
	/// </summary>
	private Vector2 randomEffectPosition = Vector2.zero;
	private BasicTypes.Vector2i minEffectPositionOffset = new BasicTypes.Vector2i(0, 0);
	private BasicTypes.Vector2i maxEffectPositionOffset = new BasicTypes.Vector2i(25, 25);

	/// <summary>
	/// Set by CloseDoor and cleared by Init. Once a closing door's playback stops, the Door branch
	/// snaps it back to frame 0 and deactivates it.
	/// </summary>
	private bool isClosingDoor = false;

	/// <summary>
	/// Dice starts slowing after this many frame changes. It settles once its speed drops below
	/// this fraction of the configured speed.
	/// </summary>
	private int startDiceSpeedChangeWhenFramesAreOver = 20;
	private float diceMinSpeedFactor = 0.25f;

	/// <summary>
	/// Optional light child toggled and dimmed by the Trap branch of FixedUpdate. That branch
	/// writes to lightSpriteRenderer whenever lightGameObject is set.
	/// </summary>
	public GameObject lightGameObject;
	public SpriteRenderer lightSpriteRenderer;

	/// <summary>
	/// Called from Init, not by Unity, so the caches are filled at the first Init whenever that
	/// happens. It records the inspector role, caches the renderer and its original colour, and
	/// picks up the parent's renderer for sorting.
	/// </summary>
	private void MyStart ()
	{
		originalSpriteAnimationType = spriteAnimationType;

		myTransform = transform;
		myGameObject = gameObject;

		spriteRenderer = myTransform.GetComponent <SpriteRenderer> ();
		if (myTransform.parent != null && myTransform.parent.gameObject.GetComponent <SpriteRenderer> () != null) {
			parentSpriteRenderer = myTransform.parent.gameObject.GetComponent <SpriteRenderer> ();
		}

		if (!isStarted) {
			spriteOriginalColor = spriteRenderer.color;
		}

		isStarted = true;
	}

	/// <summary>
	/// Looks up the four named shadow children under this transform. With shadows disabled the
	/// renderers keep their previous values (null at first), and shadow updates are skipped anyway.
	/// It always sets isShadowStarted, so Init reruns it only when the block type changes.
	/// </summary>
	private void ShadowStart ()
	{
		if (ConfigData.useShadows) {
			if (myTransform.FindChild (ConfigData.blockChildShadowCenterName) != null) {
				centerShadowSpriteRenderer = myTransform.FindChild (ConfigData.blockChildShadowCenterName).GetComponent <SpriteRenderer> ();
			}
			if (myTransform.FindChild (ConfigData.blockChildShadowRightName) != null) {
				rightShadowSpriteRenderer = myTransform.FindChild (ConfigData.blockChildShadowRightName).GetComponent <SpriteRenderer> ();
			}
			if (myTransform.FindChild (ConfigData.blockChildShadowBottomName) != null) {
				bottomShadowSpriteRenderer = myTransform.FindChild (ConfigData.blockChildShadowBottomName).GetComponent <SpriteRenderer> ();
			}
			if (myTransform.FindChild (ConfigData.blockChildShadowCornerName) != null) {
				cornerShadowSpriteRenderer = myTransform.FindChild (ConfigData.blockChildShadowCornerName).GetComponent <SpriteRenderer> ();
			}
		}

		isShadowStarted = true;
	}

	/// <summary>
	/// Advances every non-trap mode once per rendered frame, but only while isPlaying is true and
	/// useFixedUpdate is false. The frame-based branches share one pattern: add deltaTime *
	/// animationSpeed to timer, and once it passes 1 keep only the fraction and move one frame.
	/// Example: speed 12 at 60 fps adds 0.2 per Update, so the frame changes every fifth Update. A
	/// timer above 2 still moves only one frame.
	/// </summary>
	private void Update ()
	{
		if (!useFixedUpdate && isPlaying) {

			switch (spriteAnimationType) {
				
			// SteadyLight's alpha was fixed in Init, so nothing changes per frame.
			case SpriteAnimationType.SteadyLight:
				break;
			case SpriteAnimationType.LightWithNoise:
				{
					// Sampling Perlin noise along a moving x gives a smooth but irregular flicker.
					// At 15 units per second the value changes quickly.
					noiseXValue += Time.deltaTime * noiseSpeed;
					noiseLerpValue = Mathf.PerlinNoise (noiseXValue, 0f);

					// Portal pulse: both band edges rise at 0.75 per second until the max passes
					// 1. They then fall until the max drops below 0.5, which restores the default
					// band and ends the pulse. Starting from 0.5, the rise takes about 0.67
					// seconds.
					if (doEntrancePortalLightAlphaAnimation) {
						if (!entrancePortalLightAlphaAnimationFlag) {
							spriteMinAlpha += Time.deltaTime * entrancePortalLightAlphaAnimationSpeed;
							if (spriteMinAlpha > entrancePortalLightAlphaMinValue) {
								spriteMinAlpha = entrancePortalLightAlphaMinValue;
							}

							spriteMaxAlpha += Time.deltaTime * entrancePortalLightAlphaAnimationSpeed;
							if (spriteMaxAlpha > entrancePortalLightAlphaMaxValue) {
								spriteMinAlpha = entrancePortalLightAlphaMinValue;
								spriteMaxAlpha = entrancePortalLightAlphaMaxValue;
								entrancePortalLightAlphaAnimationFlag = true;
							}
						} else {
							spriteMinAlpha -= Time.deltaTime * entrancePortalLightAlphaAnimationSpeed;
							if (spriteMinAlpha < originalSpriteMinAlpha) {
								spriteMinAlpha = originalSpriteMinAlpha;
							}

							spriteMaxAlpha -= Time.deltaTime * entrancePortalLightAlphaAnimationSpeed;
							if (spriteMaxAlpha < originalSpriteMaxAlpha) {
								spriteMinAlpha = originalSpriteMinAlpha;
								spriteMaxAlpha = originalSpriteMaxAlpha;
								doEntrancePortalLightAlphaAnimation = false;
							}
						}
					}

					// Rebuilt from the original colour each frame so only alpha varies. Mathf.Lerp
					// clamps its factor, keeping alpha inside the band.
					spriteColor = spriteOriginalColor;
					spriteColor.a = Mathf.Lerp (spriteMinAlpha, spriteMaxAlpha, noiseLerpValue);
					spriteRenderer.color = spriteColor;
				}
				break;
					
			case SpriteAnimationType.FadeInOut:
				{
					// One full sine cycle per unit of phase, so a fade speed of 0.5 gives a
					// 2-second cycle. Phase 0.25 gives the band max, 0.75 the min, and 0 or 0.5
					// the midpoint. The phase wraps to 0 once it reaches 1.
					noiseLerpValue += Time.deltaTime * spriteAlphaFadeSpeed;

					spriteColor.a = Mathf.Lerp (spriteMinAlpha, spriteMaxAlpha, (Mathf.Sin (Mathf.Lerp (0f, Mathf.PI * 2, noiseLerpValue)) + 1.0f) * 0.5f);
					spriteRenderer.color = spriteColor;

					if (noiseLerpValue >= 1f) {
						noiseLerpValue = 0f;
					}
				}
				break;
					
			case SpriteAnimationType.EffectRandomCooldown:
				{
					// Plays the effect once through, then pauses. After the last frame it sets
					// frame 0 and starts a pause of randomCooldownTime. During the pause only the
					// counter runs down. When the pause ends, a new length for the next pause is
					// drawn from x*y to x*z of ConfigData.GetBlockFadeInOutEffect; for example, x
					// 2, y 1, z 3 gives 2 to 6 seconds.
					if (randomCooldownCounter <= 0f) {
						timer += Time.deltaTime * animationSpeed;
					
						if (timer >= 1f) {
							timer = timer % 1f;
							frameIndex++;
						
							if (frameIndex >= sprites.Length) {
								frameIndex = 0;
								randomCooldownCounter = randomCooldownTime;
							}

							// Offscreen the index still advances but the sprite is not reassigned.
							// The first frame change after it becomes visible shows the current
							// index.
							if (spriteRenderer.isVisible) {
								spriteRenderer.sprite = sprites [frameIndex];
							}
						}
					} else {
						randomCooldownCounter -= Time.deltaTime;
						if (randomCooldownCounter <= 0f) {
							randomCooldownTime = Random.Range (ConfigData.GetBlockFadeInOutEffect (blockType).x * ConfigData.GetBlockFadeInOutEffect (blockType).y, ConfigData.GetBlockFadeInOutEffect (blockType).x * ConfigData.GetBlockFadeInOutEffect (blockType).z);
						}
					}
				}
				break;
					
			case SpriteAnimationType.EffectRandomCooldownWithFadeAndPosition:
				{
					// Shows one fixed frame that fades in and then out. pingPongLerpValue climbs
					// to 2 at animationSpeed per second, and PingPong maps it 0 to 1 to 0 onto
					// alpha. At 2 the sprite is hidden, the pause starts, and the effect moves to
					// a new random spot for its next appearance. The phase only advances while the
					// renderer is visible.
					if (randomCooldownCounter <= 0f) {
						spriteRenderer.sprite = sprites [frameIndex];
						if (spriteRenderer.isVisible) {
							pingPongLerpValue += Time.deltaTime * animationSpeed;

							if (pingPongLerpValue >= 2f) {
								randomCooldownCounter = randomCooldownTime;
								pingPongLerpValue = 0f;
								spriteRenderer.sprite = null;

								randomEffectPosition.x = Random.Range (minEffectPositionOffset.x, maxEffectPositionOffset.x) / 100f;
								randomEffectPosition.y = Random.Range (minEffectPositionOffset.y, maxEffectPositionOffset.y) / 100f;
								myTransform.localPosition = (Vector3)randomEffectPosition;
							}

							pingPongColor.a = Mathf.PingPong (pingPongLerpValue, 1f);
							spriteRenderer.color = pingPongColor;
						}
					} else {
						// Same pause countdown and redraw of the next pause length as
						// EffectRandomCooldown.
						randomCooldownCounter -= Time.deltaTime;
						if (randomCooldownCounter <= 0f) {
							randomCooldownTime = Random.Range (ConfigData.GetBlockFadeInOutEffect (blockType).x * ConfigData.GetBlockFadeInOutEffect (blockType).y, ConfigData.GetBlockFadeInOutEffect (blockType).x * ConfigData.GetBlockFadeInOutEffect (blockType).z);
						}
					}
				}
				break;
					
			case SpriteAnimationType.BasicNotLooping:
				{
					// Loops the frames maxLoopCount times (1 for the bat), then pauses before
					// playing again. The pause is a random x*y to x*z seconds from the block's
					// fade settings and is drawn as it starts. Frame 0 is already set when the
					// pause begins.
					if (randomCooldownCounter <= 0f) {
						timer += Time.deltaTime * animationSpeed;
					
						if (timer >= 1f) {
							timer = timer % 1f;
							frameIndex++;
						
							if (frameIndex >= sprites.Length) {
								frameIndex = 0;
								if (maxLoopCount > 0) {
									loopCounter++;
									if (loopCounter >= maxLoopCount) {
										randomCooldownCounter = Random.Range (ConfigData.GetBlockFadeInOutEffect (blockType).x * ConfigData.GetBlockFadeInOutEffect (blockType).y, ConfigData.GetBlockFadeInOutEffect (blockType).x * ConfigData.GetBlockFadeInOutEffect (blockType).z);
										loopCounter = 0;
									}
								}
							}
						
							if (spriteRenderer.isVisible) {
								spriteRenderer.sprite = sprites [frameIndex];

								// Shadows follow the same frame with per-frame offsets. Each
								// shadow array here is expected to have at least sprites.Length
								// entries.
								if (ConfigData.useShadows) {
									if (centerShadowSpriteRenderer != null) {
										centerShadowSpriteRenderer.sprite = centerShadowSprites [frameIndex];
										centerShadowSpriteRenderer.transform.localPosition = (Vector3)centerShadowOffsets [frameIndex];
									}
									if (rightShadowSpriteRenderer != null) {
										rightShadowSpriteRenderer.sprite = rightShadowSprites [frameIndex];
										rightShadowSpriteRenderer.transform.localPosition = (Vector3)rightShadowOffsets [frameIndex];
									}
									if (bottomShadowSpriteRenderer != null) {
										bottomShadowSpriteRenderer.sprite = bottomShadowSprites [frameIndex];
										bottomShadowSpriteRenderer.transform.localPosition = (Vector3)bottomShadowOffsets [frameIndex];
									}
									if (cornerShadowSpriteRenderer != null) {
										cornerShadowSpriteRenderer.sprite = cornerShadowSprites [frameIndex];
										cornerShadowSpriteRenderer.transform.localPosition = (Vector3)cornerShadowOffsets [frameIndex];
									}
								}
							}
						}
					} else {
						randomCooldownCounter -= Time.deltaTime;
					}
				}
				break;
			case SpriteAnimationType.Dice:
			{
				// Each tick shows a random face and plays a change sound. From the 20th tick,
				// speed drops by 0.5 per tick. Once speed falls below a quarter of the configured
				// speed, the dice shows the face stored in its DiceData, spawns a flash, plays the
				// result sound and is deactivated. Example: a configured speed of 10 gives a limit
				// of 2.5, and speed reaches 2.0 on tick 35, which shows the result.
				timer += Time.deltaTime * animationSpeed;

				if (timer >= 1f) {
					loopCounter++;

					timer = timer % 1f;
					// Random.Range with ints excludes the max, so any face index from 0 to
					// sprites.Length - 1 can appear.
					frameIndex = Random.Range (0, sprites.Length);

					spriteRenderer.sprite = sprites [frameIndex];

					if (loopCounter >= startDiceSpeedChangeWhenFramesAreOver) {
						animationSpeed -= 0.5f;

						// The result face is read from the world item at mapPoint only if that
						// item is still a Dice. The length check keeps a number outside the faces
						// from being used as an index.
						if (animationSpeed < ConfigData.BlockSpriteAnimationSpeed (blockType) * diceMinSpeedFactor) {
							WorldItemBase worldItem = ControllerHelper.worldController.world.GetWorldItemData (mapPoint);
							if (worldItem != null && worldItem.blockType == World.BlockType.Dice) {
								frameIndex = ((DiceData)worldItem).randomDiceNumber;
							}
							if (sprites.Length > frameIndex) {
								spriteRenderer.sprite = sprites [frameIndex];
							}

							Instantiate (ControllerHelper.particleManager.diceFlashParticlePrefab, myTransform.position + new Vector3 (0.16f, 0.16f, 0f), ControllerHelper.particleManager.diceFlashParticlePrefab.transform.rotation);
							ControllerHelper.audioManager.PlaySFX (AudioManager.SoundType.LotteryResult, blockType, Functions.GetDistanceFromLocalPlayer (ControllerHelper.worldController.ConvertMapPointToWorldPoint (mapPoint)));

							ControllerHelper.worldController.DeactivateSpriteAnimation (mapPoint);
						}
					}

					// Compared after any slowdown, so the tick that lands the result plays only
					// the result sound.
					if (animationSpeed >= ConfigData.BlockSpriteAnimationSpeed (blockType) * diceMinSpeedFactor) {
						ControllerHelper.audioManager.PlaySFX (AudioManager.SoundType.LotteryChange, blockType, Functions.GetDistanceFromLocalPlayer (ControllerHelper.worldController.ConvertMapPointToWorldPoint (mapPoint)));
					}
				}
			}
			break;

			case SpriteAnimationType.Door:
				{
					// Plays the frames once and holds the last one. When the index passes the end
					// it is clamped to the last frame, and with maxLoopCount 1 playback stops on
					// that tick. With 4 frames, the ticks show frames 1, 2, 3, then 3 again as
					// playback stops. Sprites are set whether or not the door is visible.
					timer += Time.deltaTime * animationSpeed;

					if (timer >= 1f) {
						timer = timer % 1f;
						frameIndex++;

						if (frameIndex >= sprites.Length) {
							frameIndex = sprites.Length - 1;
							if (maxLoopCount > 0) {
								loopCounter++;
								if (loopCounter >= maxLoopCount) {
									loopCounter = 0;
									isPlaying = false;
								}
							}
						}

						spriteRenderer.sprite = sprites [frameIndex];

						if (ConfigData.useShadows) {
							if (centerShadowSpriteRenderer != null && isCenterShadowSprites && centerShadowSprites.Length > frameIndex) {
								centerShadowSpriteRenderer.sprite = centerShadowSprites [frameIndex];
								centerShadowSpriteRenderer.transform.localPosition = (Vector3)centerShadowOffsets [frameIndex];
							}
							if (rightShadowSpriteRenderer != null && isRightShadowSprites && rightShadowSprites.Length > frameIndex) {
								rightShadowSpriteRenderer.sprite = rightShadowSprites [frameIndex];
								rightShadowSpriteRenderer.transform.localPosition = (Vector3)rightShadowOffsets [frameIndex];
							}
							if (bottomShadowSpriteRenderer != null && isBottomShadowSprites && bottomShadowSprites.Length > frameIndex) {
								bottomShadowSpriteRenderer.sprite = bottomShadowSprites [frameIndex];
								bottomShadowSpriteRenderer.transform.localPosition = (Vector3)bottomShadowOffsets [frameIndex];
							}
							if (cornerShadowSpriteRenderer != null && isCornerShadowSprites && cornerShadowSprites.Length > frameIndex) {
								cornerShadowSpriteRenderer.sprite = cornerShadowSprites [frameIndex];
								cornerShadowSpriteRenderer.transform.localPosition = (Vector3)cornerShadowOffsets [frameIndex];
							}
						}

						// A closing door that has finished returns to frame 0 of its closed
						// sprites and hands back to the world controller.
						if (isClosingDoor && !isPlaying) {
							frameIndex = 0;
							spriteRenderer.sprite = sprites [frameIndex];
							ControllerHelper.worldController.DeactivateSpriteAnimation (mapPoint);
						}
					}
				}
				break;

			default:
				{
					// Looping playback for Basic, Effect and any other mode without its own
					// branch. After the last frame it wraps to 0. With maxLoopCount above 0,
					// reaching that many passes asks the world controller to deactivate this
					// animation. Sprites and shadows are only written while the renderer is
					// visible.
					timer += Time.deltaTime * animationSpeed;

					if (timer >= 1f) {
						timer = timer % 1f;
						frameIndex++;

						if (frameIndex >= sprites.Length) {
							frameIndex = 0;
							if (maxLoopCount > 0) {
								loopCounter++;
								if (loopCounter >= maxLoopCount) {
									loopCounter = 0;
									ControllerHelper.worldController.DeactivateSpriteAnimation (mapPoint);
								}
							}
						}

						if (spriteRenderer.isVisible) {
							spriteRenderer.sprite = sprites [frameIndex];

							if (ConfigData.useShadows) {
								if (centerShadowSpriteRenderer != null && isCenterShadowSprites && centerShadowSprites.Length > frameIndex) {
									centerShadowSpriteRenderer.sprite = centerShadowSprites [frameIndex];
									centerShadowSpriteRenderer.transform.localPosition = (Vector3)centerShadowOffsets [frameIndex];
								}
								if (rightShadowSpriteRenderer != null && isRightShadowSprites && rightShadowSprites.Length > frameIndex) {
									rightShadowSpriteRenderer.sprite = rightShadowSprites [frameIndex];
									rightShadowSpriteRenderer.transform.localPosition = (Vector3)rightShadowOffsets [frameIndex];
								}
								if (bottomShadowSpriteRenderer != null && isBottomShadowSprites && bottomShadowSprites.Length > frameIndex) {
									bottomShadowSpriteRenderer.sprite = bottomShadowSprites [frameIndex];
									bottomShadowSpriteRenderer.transform.localPosition = (Vector3)bottomShadowOffsets [frameIndex];
								}
								if (cornerShadowSpriteRenderer != null && isCornerShadowSprites && cornerShadowSprites.Length > frameIndex) {
									cornerShadowSpriteRenderer.sprite = cornerShadowSprites [frameIndex];
									cornerShadowSpriteRenderer.transform.localPosition = (Vector3)cornerShadowOffsets [frameIndex];
								}
							}
						}
					}
				}
				break;
			}
		}
	}

	/// <summary>
	/// Runs traps on the fixed timestep, so a cycle can be counted in fixed updates and lined up
	/// with the world's shared trap counter from SyncTrap. Time.deltaTime inside FixedUpdate is the
	/// fixed step.
	/// </summary>
	private void FixedUpdate ()
	{
		if (useFixedUpdate && isPlaying) {
			switch (spriteAnimationType) {
					
			case SpriteAnimationType.Trap:
				{
					// Active phase: frames advance as in Update, while
					// fixedUpdateCounterInAnimation counts the steps spent. At the end the pause
					// becomes the cycle length minus those steps, so play plus pause spans the
					// cycle. Example: a 100-step cycle with a 30-step play pauses for 70 steps.
					if (cooldownFixedUpdateCounter <= 0) {
						timer += Time.deltaTime * animationSpeed;
						fixedUpdateCounterInAnimation++;

						if (timer >= 1f) {
							timer = timer % 1f;
							frameIndex++;
						
							if (frameIndex >= sprites.Length) {
								frameIndex = 0;
								cooldownFixedUpdateCounter = cooldownFixedUpdateCount - fixedUpdateCounterInAnimation;
								cooldownFixedUpdateCount = 0;
							}

							spriteRenderer.sprite = sprites [frameIndex];
						}

						if (myGameObject.activeSelf) {
							// Marks the world item as damaging only from the configured start
							// frame up to the frame that many from the end. Example: 20 frames,
							// start 5, end 6 gives frames 5 to 14. Outside that window, and during
							// the pause, the flag is cleared.
							if (frameIndex >= ConfigData.GetTrapStartDamageFrame (blockType) && frameIndex <= sprites.Length - ConfigData.GetTrapEndDamageFrame (blockType)) {
								if (ControllerHelper.worldController.world.worldItemsData [mapPoint.x] [mapPoint.y] != null) {
									ControllerHelper.worldController.world.worldItemsData [mapPoint.x] [mapPoint.y].doDamageNow = true;
								}
							} else if (ControllerHelper.worldController.world.worldItemsData [mapPoint.x] [mapPoint.y] != null) {
								ControllerHelper.worldController.world.worldItemsData [mapPoint.x] [mapPoint.y].doDamageNow = false;
							}

							// Checked every fixed step, not only on frame changes. With 20 frames,
							// the light turns on at frame 1 with alpha 0.2 for one step, then 0.4
							// through frame 7. It is 0.3 at frames 8 to 9, 0.2 at 10 to 11, 0.1 at
							// 12 to 13, and off from frame 14.
							if (lightGameObject != null) {
								if (frameIndex >= 1 && frameIndex <= sprites.Length - 7 && !lightGameObject.activeSelf) {
									lightGameObject.SetActive (true);
									fireTrapLightColor.a = 0.2f;
									lightSpriteRenderer.color = fireTrapLightColor;
								} else if (frameIndex >= sprites.Length - 6 && lightGameObject.activeSelf) {
									lightGameObject.SetActive (false);
								} else if (frameIndex >= sprites.Length - 8 && lightGameObject.activeSelf) {
									fireTrapLightColor.a = 0.1f;
									lightSpriteRenderer.color = fireTrapLightColor;
								} else if (frameIndex >= sprites.Length - 10 && lightGameObject.activeSelf) {
									fireTrapLightColor.a = 0.2f;
									lightSpriteRenderer.color = fireTrapLightColor;
								} else if (frameIndex >= sprites.Length - 12 && lightGameObject.activeSelf) {
									fireTrapLightColor.a = 0.3f;
									lightSpriteRenderer.color = fireTrapLightColor;
								} else if (lightGameObject.activeSelf) {
									fireTrapLightColor.a = 0.4f;
									lightSpriteRenderer.color = fireTrapLightColor;
								}
							}
						}
					} else {
						// Pause: damage stays off and the light stays hidden while the step
						// counter runs down. When the counter reaches 0, the cycle length is
						// re-read for this spot and the play counter is reset. The action sound
						// plays if the world controller says the trap should be on and a player
						// exists.
						if (ControllerHelper.worldController.world.worldItemsData [mapPoint.x] [mapPoint.y] != null) {
							ControllerHelper.worldController.world.worldItemsData [mapPoint.x] [mapPoint.y].doDamageNow = false;
						}

						cooldownFixedUpdateCounter--;
						if (cooldownFixedUpdateCounter <= 0) {
							cooldownFixedUpdateCount = ControllerHelper.worldController.GetTrapFrequencyFixedUpdateCount (mapPoint);
							fixedUpdateCounterInAnimation = 0;

							if (ControllerHelper.worldController.CheckShouldTrapBeOn (mapPoint) && ControllerHelper.worldController.player != null) {
								ControllerHelper.audioManager.PlaySFX (AudioManager.SoundType.TrapDoAction, blockType, Vector3.Distance (ControllerHelper.worldController.player.gameObject.transform.position, myTransform.position));
							}
						}

						if (lightGameObject != null && lightGameObject.activeSelf) {
							lightGameObject.SetActive (false);
						}
					}
				}
				break;
			}
		}
	}

	/// <summary>
	/// Prepares the component for the block at mapPoint and must run before StartAnimation or
	/// playback. Frame index and start offsets are reset here. isPlaying is set only for lights,
	/// FadeInOut effects and the positioned effect; the other modes rely on StartAnimation, or on
	/// SyncTrap for traps.
	/// </summary>
	public void Init (World.BlockType blockType, BasicTypes.Vector2i mapPoint, BlockDirection blockDirection, bool useAlternativeSprites)
	{
		if (!isStarted) {
			MyStart ();
		}
		// Compared against the previous block's type, so this check must stay before the
		// assignment below.
		if (!isShadowStarted || this.blockType != blockType) {
			ShadowStart ();
		}

		this.blockType = blockType;
		this.mapPoint = mapPoint;
		this.blockDirection = blockDirection;

		useFixedUpdate = false;

		startTimer = 0f;
		frameIndex = 0;
		startFrameIndex = 0;

		fixedUpdateCounterInAnimation = 0;

		// Branches on the inspector role rather than the working mode, so a later Init for another
		// block configures afresh after spriteAnimationType has been replaced.
		switch (originalSpriteAnimationType) {

		case SpriteAnimationType.LightWithNoise:
		case SpriteAnimationType.SteadyLight:
			myTransform.localPosition = Vector2.zero;
			// Lights get position, scale and sprite from storage per block and direction. They are
			// drawn 500 sorting orders above the parent, and fire traps use the PropsWithLight
			// layer instead of the parent's layer.
			myTransform.localPosition = (Vector3)ControllerHelper.genericStorage.GetBlockLightOffset (this.blockType, this.blockDirection);
			myTransform.localScale = Vector3.one * ControllerHelper.genericStorage.GetBlockLightScaleFactor (this.blockType);
			if (myTransform.parent != null && myTransform.parent.GetComponent <SpriteRenderer> () != null) {
				if (this.blockType == World.BlockType.FireTrap) {
					spriteRenderer.sortingLayerName = BlockSortingLayerType.PropsWithLight.ToString ();
				} else {
					spriteRenderer.sortingLayerName = myTransform.parent.GetComponent <SpriteRenderer> ().sortingLayerName;
				}
				spriteRenderer.sortingOrder = myTransform.parent.GetComponent <SpriteRenderer> ().sortingOrder + 500;
			}
			spriteRenderer.sprite = ControllerHelper.genericStorage.GetBlockLightSprite (this.blockType);
			// The block's configured light mode sets the colour. SteadyLight fixes alpha at 0.4.
			// FadeInOut takes speed, min and max alpha from the x, y and z of
			// GetBlockFadeInOutEffect and starts at a random phase, so neighbouring lights do not
			// pulse together.
			spriteAnimationType = ConfigData.BlockLightSpriteAnimationType (blockType);
			spriteMinAlpha = originalSpriteMinAlpha;
			spriteMaxAlpha = originalSpriteMaxAlpha;
			if (spriteAnimationType == SpriteAnimationType.SteadyLight) {
				spriteColor = spriteOriginalColor;
				spriteColor.a = spriteAlphaInSteadyLight;
				spriteRenderer.color = spriteColor;
			} else if (spriteAnimationType == SpriteAnimationType.FadeInOut) {
				spriteMinAlpha = ConfigData.GetBlockFadeInOutEffect (blockType).y;
				spriteMaxAlpha = ConfigData.GetBlockFadeInOutEffect (blockType).z;
				spriteAlphaFadeSpeed = ConfigData.GetBlockFadeInOutEffect (blockType).x;
				spriteColor = spriteOriginalColor;
				spriteColor.a = spriteMaxAlpha;
				noiseLerpValue = Random.Range (0f, 1f);
				spriteRenderer.color = spriteColor;
			}
			isPlaying = true;

			// Fire trap lights start hidden, though playback is already enabled for when they are
			// shown.
			if (blockType == World.BlockType.FireTrap) {
				gameObject.SetActive (false);
			}
			break;

		case SpriteAnimationType.Basic:
			{
				// Only types ConfigData marks as animated load sprites here. The speed below is
				// read for every Basic block either way.
				if (ConfigData.ShouldBlockUseSpriteAnimation (blockType)) {
					// Doors and hatches load their other-state frames and shadows and stop after
					// one pass on the last frame. CloseDoor later swaps in the closed set.
					if (ConfigData.IsNormalDoor (blockType) || ConfigData.IsVIPDoor (blockType) || ConfigData.IsBlockHatch (blockType)) {
						maxLoopCount = 1;
						loopCounter = 0;
						spriteAnimationType = SpriteAnimationType.Door;
						sprites = ControllerHelper.genericStorage.GetBlockAnotherStateSprites (this.blockType, this.blockDirection);
						centerShadowSprites = ControllerHelper.genericStorage.GetBlockShadowCenterSprites (this.blockType, blockDirection, true);
						if (centerShadowSprites != null) {
							isCenterShadowSprites = true;
						} else {
							isCenterShadowSprites = false;
						}
						centerShadowOffsets = ControllerHelper.genericStorage.GetBlockShadowCenterOffsets (this.blockType, blockDirection, true);
						rightShadowSprites = ControllerHelper.genericStorage.GetBlockShadowRightSprites (this.blockType, blockDirection, true);
						if (rightShadowSprites != null) {
							isRightShadowSprites = true;
						} else {
							isRightShadowSprites = false;
						}
						rightShadowOffsets = ControllerHelper.genericStorage.GetBlockShadowRightOffsets (this.blockType, blockDirection, true);
						bottomShadowSprites = ControllerHelper.genericStorage.GetBlockShadowBottomSprites (this.blockType, blockDirection, true);
						if (bottomShadowSprites != null) {
							isBottomShadowSprites = true;
						} else {
							isBottomShadowSprites = false;
						}
						bottomShadowOffsets = ControllerHelper.genericStorage.GetBlockShadowBottomOffsets (this.blockType, blockDirection, true);
						cornerShadowSprites = ControllerHelper.genericStorage.GetBlockShadowCornerSprites (this.blockType, blockDirection, true);
						if (cornerShadowSprites != null) {
							isCornerShadowSprites = true;
						} else {
							isCornerShadowSprites = false;
						}
						cornerShadowOffsets = ControllerHelper.genericStorage.GetBlockShadowCornerOffsets (this.blockType, blockDirection, true);
						isClosingDoor = false;
					} else if (ConfigData.IsBlockTrap (blockType)) {
						loopCounter = 0;
						sprites = ControllerHelper.genericStorage.GetBlockAnotherStateSprites (this.blockType, this.blockDirection);
						centerShadowSprites = ControllerHelper.genericStorage.GetBlockShadowCenterSprites (this.blockType, blockDirection, true);
						if (centerShadowSprites != null) {
							isCenterShadowSprites = true;
						} else {
							isCenterShadowSprites = false;
						}
						centerShadowOffsets = ControllerHelper.genericStorage.GetBlockShadowCenterOffsets (this.blockType, blockDirection, true);
						rightShadowSprites = ControllerHelper.genericStorage.GetBlockShadowRightSprites (this.blockType, blockDirection, true);
						if (rightShadowSprites != null) {
							isRightShadowSprites = true;
						} else {
							isRightShadowSprites = false;
						}
						rightShadowOffsets = ControllerHelper.genericStorage.GetBlockShadowRightOffsets (this.blockType, blockDirection, true);
						bottomShadowSprites = ControllerHelper.genericStorage.GetBlockShadowBottomSprites (this.blockType, blockDirection, true);
						if (bottomShadowSprites != null) {
							isBottomShadowSprites = true;
						} else {
							isBottomShadowSprites = false;
						}
						bottomShadowOffsets = ControllerHelper.genericStorage.GetBlockShadowBottomOffsets (this.blockType, blockDirection, true);
						cornerShadowSprites = ControllerHelper.genericStorage.GetBlockShadowCornerSprites (this.blockType, blockDirection, true);
						if (cornerShadowSprites != null) {
							isCornerShadowSprites = true;
						} else {
							isCornerShadowSprites = false;
						}
						cornerShadowOffsets = ControllerHelper.genericStorage.GetBlockShadowCornerOffsets (this.blockType, blockDirection, true);
						isClosingDoor = false;
					} else if (blockType == World.BlockType.Dice) {
						loopCounter = 0;

						spriteAnimationType = SpriteAnimationType.Dice;
						sprites = ControllerHelper.genericStorage.GetBlockSprites (this.blockType, this.blockDirection);
					} else if (blockType == World.BlockType.SmallChest || blockType == World.BlockType.Safe || blockType == World.BlockType.Wardrobe || blockType == World.BlockType.MirrorWardrobe || blockType == World.BlockType.Coffin || blockType == World.BlockType.Sargophagus || blockType == World.BlockType.Mailbox || blockType == World.BlockType.CheckPoint || blockType == World.BlockType.LockSmall || blockType == World.BlockType.LockMedium || blockType == World.BlockType.LockLarge || blockType == World.BlockType.LockWorld || blockType == World.BlockType.LockGold || blockType == World.BlockType.LockDiamond || blockType == World.BlockType.LockClan) {
						maxLoopCount = 0;
						loopCounter = 0;
						spriteAnimationType = SpriteAnimationType.Basic;
						sprites = ControllerHelper.genericStorage.GetBlockAnotherStateSprites (blockType, this.blockDirection);
					} else if (blockType == World.BlockType.Bat) {
						maxLoopCount = 1;
						loopCounter = 0;
						spriteAnimationType = SpriteAnimationType.BasicNotLooping;
						if (useAlternativeSprites) {
							sprites = ControllerHelper.genericStorage.GetBlockAlternativeSprites (this.blockType);
						} else {
							sprites = ControllerHelper.genericStorage.GetBlockSprites (this.blockType, this.blockDirection);
						}
						centerShadowSprites = ControllerHelper.genericStorage.GetBlockShadowCenterSprites (this.blockType, blockDirection, false);
						if (centerShadowSprites != null) {
							isCenterShadowSprites = true;
						} else {
							isCenterShadowSprites = false;
						}
						centerShadowOffsets = ControllerHelper.genericStorage.GetBlockShadowCenterOffsets (this.blockType, blockDirection, false);
						rightShadowSprites = ControllerHelper.genericStorage.GetBlockShadowRightSprites (this.blockType, blockDirection, false);
						if (rightShadowSprites != null) {
							isRightShadowSprites = true;
						} else {
							isRightShadowSprites = false;
						}
						rightShadowOffsets = ControllerHelper.genericStorage.GetBlockShadowRightOffsets (this.blockType, blockDirection, false);
						bottomShadowSprites = ControllerHelper.genericStorage.GetBlockShadowBottomSprites (this.blockType, blockDirection, false);
						if (bottomShadowSprites != null) {
							isBottomShadowSprites = true;
						} else {
							isBottomShadowSprites = false;
						}
						bottomShadowOffsets = ControllerHelper.genericStorage.GetBlockShadowBottomOffsets (this.blockType, blockDirection, false);
						cornerShadowSprites = ControllerHelper.genericStorage.GetBlockShadowCornerSprites (this.blockType, blockDirection, false);
						if (cornerShadowSprites != null) {
							isCornerShadowSprites = true;
						} else {
							isCornerShadowSprites = false;
						}
						cornerShadowOffsets = ControllerHelper.genericStorage.GetBlockShadowCornerOffsets (this.blockType, blockDirection, false);
					} else {
						// Other animated blocks loop a configured number of times. When the type
						// allows it and there are several frames, a random start of up to half a
						// frame and a random first frame keep identical blocks out of step.
						maxLoopCount = ConfigData.GetSpriteAnimationLoopCount (this.blockType);
						loopCounter = 0;
						spriteAnimationType = SpriteAnimationType.Basic;
						if (useAlternativeSprites) {
							sprites = ControllerHelper.genericStorage.GetBlockAlternativeSprites (this.blockType);
						} else {
							sprites = ControllerHelper.genericStorage.GetBlockSprites (this.blockType, this.blockDirection);
						}
						if (!ConfigData.ShouldSetIsAnimationOnToFalseAfterServerMessage (this.blockType) && sprites != null && sprites.Length > 1) {
							startTimer = Random.Range (0f, 0.5f);
							startFrameIndex = Random.Range (0, sprites.Length);
						} else {
							startTimer = 0f;
							startFrameIndex = 0;
						}

						centerShadowSprites = ControllerHelper.genericStorage.GetBlockShadowCenterSprites (this.blockType, blockDirection, false);
						if (centerShadowSprites != null) {
							isCenterShadowSprites = true;
						} else {
							isCenterShadowSprites = false;
						}
						centerShadowOffsets = ControllerHelper.genericStorage.GetBlockShadowCenterOffsets (this.blockType, blockDirection, false);
						rightShadowSprites = ControllerHelper.genericStorage.GetBlockShadowRightSprites (this.blockType, blockDirection, false);
						if (rightShadowSprites != null) {
							isRightShadowSprites = true;
						} else {
							isRightShadowSprites = false;
						}
						rightShadowOffsets = ControllerHelper.genericStorage.GetBlockShadowRightOffsets (this.blockType, blockDirection, false);
						bottomShadowSprites = ControllerHelper.genericStorage.GetBlockShadowBottomSprites (this.blockType, blockDirection, false);
						if (bottomShadowSprites != null) {
							isBottomShadowSprites = true;
						} else {
							isBottomShadowSprites = false;
						}
						bottomShadowOffsets = ControllerHelper.genericStorage.GetBlockShadowBottomOffsets (this.blockType, blockDirection, false);
						cornerShadowSprites = ControllerHelper.genericStorage.GetBlockShadowCornerSprites (this.blockType, blockDirection, false);
						if (cornerShadowSprites != null) {
							isCornerShadowSprites = true;
						} else {
							isCornerShadowSprites = false;
						}
						cornerShadowOffsets = ControllerHelper.genericStorage.GetBlockShadowCornerOffsets (this.blockType, blockDirection, false);
					}
				}
				// Read for every Basic block, whether or not sprites were loaded.
				animationSpeed = ConfigData.BlockSpriteAnimationSpeed (this.blockType);
			}
			break;

		case SpriteAnimationType.Effect:
			{
				// Effects are set up only when storage has effect frames; without them this branch
				// changes nothing.
				sprites = ControllerHelper.genericStorage.GetBlockEffectSprites (this.blockType);
				if (sprites != null && sprites.Length > 0) {
					animationSpeed = ConfigData.BlockEffectSpriteAnimationSpeed (this.blockType);
					myTransform.localPosition = Vector2.zero;
					myTransform.localPosition = (Vector3)ControllerHelper.genericStorage.GetBlockEffectOffset (this.blockType, this.blockDirection);
					// The effect is rotated to match the block's direction only when storage says
					// it follows direction. Otherwise the angles for BlockDirection.None are used.
					if (ControllerHelper.genericStorage.GetRotateEffectByDirection (this.blockType)) {
						myTransform.eulerAngles = ConfigData.GetBlockEffectEulerAnglesByDirection (this.blockDirection);
					} else {
						myTransform.eulerAngles = ConfigData.GetBlockEffectEulerAnglesByDirection (BlockDirection.None);
					}
					// Drawn 20 sorting orders above the parent block, or on BlockWithAlpha when
					// forced. Bed and WaterBed effects go to 32767, the top of the 16-bit sorting
					// order range.
					if (parentSpriteRenderer != null) {
						if (ConfigData.ShouldForceSortingLayerNameToBlockWithAlpha (this.blockType)) {
							spriteRenderer.sortingLayerName = BlockSortingLayerType.BlockWithAlpha.ToString ();
						} else {
							spriteRenderer.sortingLayerName = parentSpriteRenderer.sortingLayerName;
						}
						spriteRenderer.sortingOrder = parentSpriteRenderer.sortingOrder + 20;
						if (blockType == World.BlockType.Bed || this.blockType == World.BlockType.WaterBed) {
							spriteRenderer.sortingOrder = 32767;
						}
					}
					// Shows frame 0, since frameIndex was reset above, before the effect mode is
					// applied.
					spriteRenderer.sprite = sprites [frameIndex];
					spriteAnimationType = ConfigData.GetBlockEffectSpriteAnimationType (blockType);
					// FadeInOut and the positioned effect start playing here. EffectRandomCooldown
					// starts inside a full random pause and still needs StartAnimation. Trap hands
					// its timing to SyncTrap, and any other multi-frame effect gets a random start
					// offset.
					if (spriteAnimationType == SpriteAnimationType.FadeInOut) {
						spriteMinAlpha = ConfigData.GetBlockFadeInOutEffect (blockType).y;
						spriteMaxAlpha = ConfigData.GetBlockFadeInOutEffect (blockType).z;
						spriteAlphaFadeSpeed = ConfigData.GetBlockFadeInOutEffect (blockType).x;
						spriteColor = spriteOriginalColor;
						spriteColor.a = spriteMaxAlpha;
						noiseLerpValue = Random.Range (0f, 1f);
						spriteRenderer.color = spriteColor;
						isPlaying = true;
					} else if (spriteAnimationType == SpriteAnimationType.EffectRandomCooldown) {
						randomCooldownTime = Random.Range (ConfigData.GetBlockFadeInOutEffect (blockType).x * ConfigData.GetBlockFadeInOutEffect (blockType).y, ConfigData.GetBlockFadeInOutEffect (blockType).x * ConfigData.GetBlockFadeInOutEffect (blockType).z);
						randomCooldownCounter = randomCooldownTime;
					} else if (spriteAnimationType == SpriteAnimationType.EffectRandomCooldownWithFadeAndPosition) {
						randomCooldownTime = Random.Range (ConfigData.GetBlockFadeInOutEffect (blockType).x * ConfigData.GetBlockFadeInOutEffect (blockType).y, ConfigData.GetBlockFadeInOutEffect (blockType).x * ConfigData.GetBlockFadeInOutEffect (blockType).z);
						randomCooldownCounter = randomCooldownTime;
							
						randomEffectPosition.x = Random.Range (minEffectPositionOffset.x, maxEffectPositionOffset.x) / 100f;
						randomEffectPosition.y = Random.Range (minEffectPositionOffset.y, maxEffectPositionOffset.y) / 100f;
						myTransform.localPosition = (Vector3)randomEffectPosition;
						isPlaying = true;
					} else if (spriteAnimationType == SpriteAnimationType.Trap) {
						SyncTrap (true);
					} else if (sprites != null && sprites.Length > 1) {
						startTimer = Random.Range (0f, 0.5f);
						startFrameIndex = Random.Range (0, sprites.Length);
					}
				}
			}
			break;
		}
	}

	/// <summary>
	/// Begins playback after Init. With several frames it sets isPlaying and applies the start
	/// offsets from Init; with one frame it only shows that frame. The positioned effect is hidden
	/// because it begins in its pause. Shadows are set to their first entries, independent of
	/// sprites and of the start frame.
	/// </summary>
	public void StartAnimation ()
	{
		if (sprites != null && sprites.Length > 0) {
			if (sprites.Length > 1) {
				isPlaying = true;
				timer = startTimer;
				frameIndex = startFrameIndex;
			} else {
				timer = 0f;
				frameIndex = 0;
			}
			
			spriteRenderer.sprite = sprites [frameIndex];

			if (spriteAnimationType == SpriteAnimationType.EffectRandomCooldownWithFadeAndPosition) {
				spriteRenderer.sprite = null;
			}
		}
		
		if (ConfigData.useShadows) {
			if (centerShadowSpriteRenderer != null && centerShadowSprites != null && centerShadowSprites.Length > 0) {
				centerShadowSpriteRenderer.sprite = centerShadowSprites [0];
				if (centerShadowOffsets != null && centerShadowOffsets.Length > 0) {
					centerShadowSpriteRenderer.transform.localPosition = (Vector3)centerShadowOffsets [0];
				}
			}
			if (rightShadowSpriteRenderer != null && rightShadowSprites != null && rightShadowSprites.Length > 0) {
				rightShadowSpriteRenderer.sprite = rightShadowSprites [0];
				if (rightShadowOffsets != null && rightShadowOffsets.Length > 0) {
					rightShadowSpriteRenderer.transform.localPosition = (Vector3)rightShadowOffsets [0];
				}
			}
			if (bottomShadowSpriteRenderer != null && bottomShadowSprites != null && bottomShadowSprites.Length > 0) {
				bottomShadowSpriteRenderer.sprite = bottomShadowSprites [0];
				if (bottomShadowOffsets != null && bottomShadowOffsets.Length > 0) {
					bottomShadowSpriteRenderer.transform.localPosition = (Vector3)bottomShadowOffsets [0];
				}
			}
			if (cornerShadowSpriteRenderer != null && cornerShadowSprites != null && cornerShadowSprites.Length > 0) {
				cornerShadowSpriteRenderer.sprite = cornerShadowSprites [0];
				if (cornerShadowOffsets != null && cornerShadowOffsets.Length > 0) {
					cornerShadowSpriteRenderer.transform.localPosition = (Vector3)cornerShadowOffsets [0];
				}
			}
		}
	}

	/// <summary>
	/// Starts the one-off alpha pulse run by Update's LightWithNoise branch. It is ignored for any
	/// other block or role, and calling it mid-pulse starts a new rise from the current band.
	/// </summary>
	public void ActivateEntrancePortal ()
	{
		if (blockType == World.BlockType.EntrancePortal && originalSpriteAnimationType == SpriteAnimationType.LightWithNoise) {
			doEntrancePortalLightAlphaAnimation = true;
			entrancePortalLightAlphaAnimationFlag = false;
		}
	}

	/// <summary>
	/// Switches a door or hatch to its closed-state frames and plays them with maxLoopCount still 1
	/// from Init. It starts at frame 1 when there are several, because the Door branch returns to
	/// frame 0 when done. Example: with 3 closed frames, the door shows 1, then 2, then playback
	/// stops and frame 0 is set. Other block types only update the stored type and direction.
	/// </summary>
	public void CloseDoor (World.BlockType blockType, BlockDirection blockDirection)
	{
		this.blockType = blockType;
		this.blockDirection = blockDirection;

		if (ConfigData.IsNormalDoor (blockType) || ConfigData.IsVIPDoor (blockType) || ConfigData.IsBlockHatch (blockType)) {
			sprites = ControllerHelper.genericStorage.GetBlockSprites (this.blockType, this.blockDirection);
			centerShadowSprites = ControllerHelper.genericStorage.GetBlockShadowCenterSprites (this.blockType, blockDirection, false);
			if (centerShadowSprites != null) {
				isCenterShadowSprites = true;
			} else {
				isCenterShadowSprites = false;
			}
			centerShadowOffsets = ControllerHelper.genericStorage.GetBlockShadowCenterOffsets (this.blockType, blockDirection, false);
			rightShadowSprites = ControllerHelper.genericStorage.GetBlockShadowRightSprites (this.blockType, blockDirection, false);
			if (rightShadowSprites != null) {
				isRightShadowSprites = true;
			} else {
				isRightShadowSprites = false;
			}
			rightShadowOffsets = ControllerHelper.genericStorage.GetBlockShadowRightOffsets (this.blockType, blockDirection, false);
			bottomShadowSprites = ControllerHelper.genericStorage.GetBlockShadowBottomSprites (this.blockType, blockDirection, false);
			if (bottomShadowSprites != null) {
				isBottomShadowSprites = true;
			} else {
				isBottomShadowSprites = false;
			}
			bottomShadowOffsets = ControllerHelper.genericStorage.GetBlockShadowBottomOffsets (this.blockType, blockDirection, false);
			cornerShadowSprites = ControllerHelper.genericStorage.GetBlockShadowCornerSprites (this.blockType, blockDirection, false);
			if (cornerShadowSprites != null) {
				isCornerShadowSprites = true;
			} else {
				isCornerShadowSprites = false;
			}
			cornerShadowOffsets = ControllerHelper.genericStorage.GetBlockShadowCornerOffsets (this.blockType, blockDirection, false);

			if (sprites != null && sprites.Length > 0) {
				if (sprites.Length > 1) {
					frameIndex = 1;
				} else {
					frameIndex = 0;
				}
				
				spriteRenderer.sprite = sprites [frameIndex];
			
				if (ConfigData.useShadows) {
					if (centerShadowSpriteRenderer != null && isCenterShadowSprites && centerShadowSprites.Length > frameIndex) {
						centerShadowSpriteRenderer.sprite = centerShadowSprites [frameIndex];
						centerShadowSpriteRenderer.transform.localPosition = (Vector3)centerShadowOffsets [frameIndex];
					}
					if (rightShadowSpriteRenderer != null && isRightShadowSprites && rightShadowSprites.Length > frameIndex) {
						rightShadowSpriteRenderer.sprite = rightShadowSprites [frameIndex];
						rightShadowSpriteRenderer.transform.localPosition = (Vector3)rightShadowOffsets [frameIndex];
					}
					if (bottomShadowSpriteRenderer != null && isBottomShadowSprites && bottomShadowSprites.Length > frameIndex) {
						bottomShadowSpriteRenderer.sprite = bottomShadowSprites [frameIndex];
						bottomShadowSpriteRenderer.transform.localPosition = (Vector3)bottomShadowOffsets [frameIndex];
					}
					if (cornerShadowSpriteRenderer != null && isCornerShadowSprites && cornerShadowSprites.Length > frameIndex) {
						cornerShadowSpriteRenderer.sprite = cornerShadowSprites [frameIndex];
						cornerShadowSpriteRenderer.transform.localPosition = (Vector3)cornerShadowOffsets [frameIndex];
					}
				}
			}

			isClosingDoor = true;
			isPlaying = true;
		}
	}

	/// <summary>
	/// Stops playback and stores the given type and direction. For the Basic role it reloads the
	/// idle or alternative sprites, resets the start offsets, and shows frame 0 with shadows; Dice
	/// is skipped and keeps its result face. Lights and effects freeze where they are.
	/// </summary>
	public void StopAnimation (bool useAlternativeSprites, World.BlockType blockType, BlockDirection blockDirection)
	{
		this.blockType = blockType;
		this.blockDirection = blockDirection;

		isPlaying = false;
		
		switch (originalSpriteAnimationType) {
			
		case SpriteAnimationType.LightWithNoise:
		case SpriteAnimationType.SteadyLight:
		break;
			
		case SpriteAnimationType.Basic:
			{
				if (spriteAnimationType != SpriteAnimationType.Dice) {
					if (useAlternativeSprites) {
						sprites = ControllerHelper.genericStorage.GetBlockAlternativeSprites (this.blockType);
					} else {
						sprites = ControllerHelper.genericStorage.GetBlockSprites (this.blockType, this.blockDirection);
					}
					if (sprites != null && sprites.Length > 0) {
						startTimer = 0f;
						startFrameIndex = 0;
						frameIndex = 0;
				
						spriteRenderer.sprite = sprites [frameIndex];
			
						if (ConfigData.useShadows) {
							if (centerShadowSpriteRenderer != null && isCenterShadowSprites && centerShadowSprites.Length > frameIndex) {
								centerShadowSpriteRenderer.sprite = centerShadowSprites [frameIndex];
								centerShadowSpriteRenderer.transform.localPosition = (Vector3)centerShadowOffsets [frameIndex];
							}
							if (rightShadowSpriteRenderer != null && isRightShadowSprites && rightShadowSprites.Length > frameIndex) {
								rightShadowSpriteRenderer.sprite = rightShadowSprites [frameIndex];
								rightShadowSpriteRenderer.transform.localPosition = (Vector3)rightShadowOffsets [frameIndex];
							}
							if (bottomShadowSpriteRenderer != null && isBottomShadowSprites && bottomShadowSprites.Length > frameIndex) {
								bottomShadowSpriteRenderer.sprite = bottomShadowSprites [frameIndex];
								bottomShadowSpriteRenderer.transform.localPosition = (Vector3)bottomShadowOffsets [frameIndex];
							}
							if (cornerShadowSpriteRenderer != null && isCornerShadowSprites && cornerShadowSprites.Length > frameIndex) {
								cornerShadowSpriteRenderer.sprite = cornerShadowSprites [frameIndex];
								cornerShadowSpriteRenderer.transform.localPosition = (Vector3)cornerShadowOffsets [frameIndex];
							}
						}
					}
				}
			}
			break;
				
		case SpriteAnimationType.Effect:
			break;
		}
	}

	/// <summary>
	/// Aligns this trap with the world's shared trap clock and switches playback to FixedUpdate.
	/// Counters change only when the item at mapPoint is an ITrap, but the timer reset, isPlaying
	/// and useFixedUpdate are applied regardless. The sound needs playAudio, no running random
	/// pause, and a player.
	/// </summary>
	public void SyncTrap (bool playAudio)
	{
		if (ControllerHelper.worldController.world.worldItemsData [mapPoint.x] [mapPoint.y] != null && ControllerHelper.worldController.world.worldItemsData [mapPoint.x] [mapPoint.y] is ITrap) {
			cooldownFixedUpdateCount = ControllerHelper.worldController.GetTrapFrequencyFixedUpdateCount (mapPoint);
			// The first pause lasts for the rest of the current cycle plus this spot's sync
			// offset. Example: cycle 100, world counter 250 and offset 10 give 100 - 50 + 10 = 60
			// steps.
			cooldownFixedUpdateCounter = ControllerHelper.worldController.GetTrapFrequencyFixedUpdateCount (mapPoint) - (int)(ControllerHelper.worldController.GetWorldFixedUpdateCounterForTraps () % (ulong)ControllerHelper.worldController.GetTrapFrequencyFixedUpdateCount (mapPoint)) + ControllerHelper.worldController.GetTrapSyncFixedUpdateCountFromZeroToThis (mapPoint);
			
			if (playAudio && randomCooldownCounter <= 0f && ControllerHelper.worldController.player != null) {
				ControllerHelper.audioManager.PlaySFX (AudioManager.SoundType.TrapDoAction, blockType, Functions.GetDistanceFromLocalPlayer (myTransform));
			}
		}
		timer = 0f;
		isPlaying = true;
		useFixedUpdate = true;
	}
}
