/*
 * Drives a layered player figure. It caches six body-part animators found under its transform and
 * dresses them by writing block types into their animation hot spots. It also tints the skin,
 * eyebrows, eyeballs and other parts, and each frame it places the pupils and runs an eyelid blink
 * timer. Init runs lazily from SetPlayerForUI or SetPlayerForUIFixedGear, and Update does nothing
 * until it has run. Dressing first resets every slot to its gender default, then applies the saved
 * gear from StaticPlayer.playerData or a fixed jumpsuit set. PlayMainAnimation sends one animation
 * to torso, arms, legs and back, then picks a head expression, using up any request left by
 * SetFacialExpression.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class PlayerForUI : MonoBehaviour{

	GameObject myGameObject;
	Transform myTransform;
	GameObject wrapper;

	public Transform pupilLeft;
	public Transform pupilRight;
	/// <summary>
	/// Local positions captured in Init; SetPupils adds the current offset to these rather than to
	/// the pupil's present position, so offsets never build up from frame to frame.
	/// </summary>
	private Vector2 pupilLeftOriginalPosition;
	private Vector2 pupilRightOriginalPosition;
	/// <summary>
	/// Filled by reference from Player.SetPupilOffset inside SetPupils.
	/// </summary>
	private Vector2 pupilLeftOffset;
	private Vector2 pupilRightOffset;
	public Player.Direction pupilLeftDirection;
	public Player.Direction pupilRightDirection;
	private SpriteRenderer pupilLeftSpriteRenderer;
	private SpriteRenderer pupilRightSpriteRenderer;
	/// <summary>
	/// Copied from player data or forced by SetGender; UpdateEyeLids uses it to toggle eyelashes
	/// only for Female.
	/// </summary>
	private PlayerData.Gender gender;

	public GameObject eyeLashes;
	public GameObject eyeLids;
	private SpriteRenderer eyeLidsSpriteRendererMale;
	private SpriteRenderer eyeLidsSpriteRendererFemale;
	private float doEyeLidsBlinkCooldown;
	/// <summary>
	/// Counts down by frame time in UpdateEyeLids; while isBlinking it times the closed-lid phase,
	/// otherwise the wait until the next blink.
	/// </summary>
	private float doEyeLidsBlinkCooldownCounter;
	private bool isBlinking;

	//Colors.
	public SpriteRenderer eyebrowsHueSatBrightSpriteRenderer;
	public SpriteRenderer[] skinHueSatBrightSpriteRenderers;
	public SpriteRenderer eyeballsHueSatBrightSpriteRenderer;
	public SpriteRenderer[] otherHueSatBrightSpriteRenderers;
	public MaterialPropertyBlock tempMaterialPropertyBlock;

	/// <summary>
	/// Starting values each Set...HueSatBright method compares against; a setter writes its
	/// renderers only when its argument compares unequal to the stored value, and then stores the
	/// argument.
	/// </summary>
	HueSaturationBrightnessTint currentEyebrowsHueSaturationBrightness = new HueSaturationBrightnessTint (-666, -666, -666);
	HueSaturationBrightnessTint currentSkinHueSaturationBrightness = new HueSaturationBrightnessTint (-666, -666, -666);
	HueSaturationBrightnessTint currentEyeballsHueSaturationBrightness = new HueSaturationBrightnessTint (-666, -666, -666);
	HueSaturationBrightnessTint currentOtherHueSaturationBrightness = new HueSaturationBrightnessTint (-666, -666, -666);

	/// <summary>
	/// Set only at the end of Init; Update skips all work until then.
	/// </summary>
	bool isInited = false;
	public bool setPlayerRenderOrderFlag = false;

	/// <summary>
	/// Base orders used by SetPlayerRenderOrder; Init itself assigns
	/// Player.pupilsOriginalOrderInLayer and Player.eyeLidsOriginalOrderInLayer instead.
	/// </summary>
	int pupilsOriginalOrderInLayer = 54;
	int eyeLidsOriginalOrderInLayer = 63;


	//Animation related things.
	bool headForceAnimationCallDone = false;
	/// <summary>
	/// SetFacialExpression sets headAnimation, the keep flag, the keep time and
	/// headForceAnimationCallDone. HeadHelperResetCalls clears the call flag after each
	/// PlayMainAnimation and records whether the head was locked.
	/// </summary>
	bool wasThereHeadForceAnimationInLastFrame = false;
	AnimationNames headAnimation = AnimationNames.FaceHappy;
	bool headOverrideKeepAnimationOn = false;
	float headForceKeepOnTime = 0f;

	AnimatorJalvovik playerHeadAnimator;
	AnimatorJalvovik playerTorsoAnimator;
	AnimatorJalvovik playerTopArmAnimator;
	AnimatorJalvovik playerBottomArmAnimator;
	AnimatorJalvovik playerLegsAnimator;
	AnimatorJalvovik playerBackAnimator;

	/// <summary>
	/// Per-part animations chosen in PlayMainAnimation; all start equal to the requested one, and
	/// only the top arm can be swapped.
	/// </summary>
	AnimationNames tempAnimationTorso;
	AnimationNames tempAnimationTopArm;
	AnimationNames tempAnimationBottomArm;
	AnimationNames tempAnimationLegs;
	AnimationNames tempAnimationBack;
	AnimationNames tempAnimation;



	private struct PlayerAnimator{
		public Animator animator;
		public AnimationHotSpots animationHotSpot;
	}




	private void Init(){
		myGameObject = gameObject;
		myTransform = transform;
		
		// Each named child must exist under this transform; Find returns null otherwise, and the
		// chained access throws.
		wrapper = myTransform.Find (ConfigData.playerWrapper).gameObject;
		playerLegsAnimator = myTransform.Find (ConfigData.playerLegs).GetComponent <AnimatorJalvovik> ();
		playerTorsoAnimator = myTransform.Find (ConfigData.playerTorso).GetComponent <AnimatorJalvovik> ();
		playerHeadAnimator = myTransform.Find (ConfigData.playerHead).GetComponent <AnimatorJalvovik> ();
		playerTopArmAnimator = myTransform.Find (ConfigData.playerTopArm).GetComponent <AnimatorJalvovik> ();
		playerBottomArmAnimator = myTransform.Find (ConfigData.playerBottomArm).GetComponent <AnimatorJalvovik> ();
		playerBackAnimator = myTransform.Find (ConfigData.playerBack).GetComponent <AnimatorJalvovik> ();

		// Pupil renderers and start positions are cached only when both pupils are assigned;
		// SetPupils repeats this check before moving them.
		if (pupilLeft != null && pupilRight != null) {
			pupilLeftSpriteRenderer = pupilLeft.GetComponent <SpriteRenderer> ();
			pupilRightSpriteRenderer = pupilRight.GetComponent <SpriteRenderer> ();

			pupilLeftOriginalPosition = pupilLeft.localPosition;
			pupilRightOriginalPosition = pupilRight.localPosition;

			pupilLeftSpriteRenderer.sortingOrder = Player.pupilsOriginalOrderInLayer;
			pupilRightSpriteRenderer.sortingOrder = Player.pupilsOriginalOrderInLayer;
		}

		doEyeLidsBlinkCooldown = UnityEngine.Random.Range (ConfigData.doEyeLidsBlinkMinCooldown, ConfigData.doEyeLidsBlinkMaxCooldown);
		// Both Male and Female children must exist for the eyelid renderers to be cached;
		// SetGender skips eyelids when either renderer is missing.
		if (eyeLids != null && eyeLids.transform.Find ("Male") != null && eyeLids.transform.Find ("Female") != null) {
			eyeLidsSpriteRendererMale = eyeLids.transform.Find ("Male").GetComponent <SpriteRenderer> ();
			eyeLidsSpriteRendererFemale = eyeLids.transform.Find ("Female").GetComponent <SpriteRenderer> ();
			eyeLidsSpriteRendererMale.sortingOrder = Player.eyeLidsOriginalOrderInLayer;
			eyeLidsSpriteRendererFemale.sortingOrder = Player.eyeLidsOriginalOrderInLayer;
		}
		//Gender needs to be set even if player is not inited through player's UpdatePlayer methods.
		//This is because it is needed for animations.
		SetGender ();

		//This is not set in Awake, since Player might be not inited yet, giving errors or even bugs.
		if (StaticPlayer.playerData != null) {
			// The setters below read into and write back through this block, so it has to exist
			// before they run.
			tempMaterialPropertyBlock = new MaterialPropertyBlock ();
			SetPlayerSkinHueSatBright (ConfigData.GetSkinColor (StaticPlayer.playerData.skinColorIndex));
			SetPlayerEyebrowsHueSatBright (ConfigData.GetEyebrowsColor (StaticPlayer.playerData.skinColorIndex));
			SetPlayerEyeballsHueSatBright (ConfigData.playerNormalEyeballsHueSatBright);
			SetPlayerOtherHueSatBright (ConfigData.playerNormalOtherHueSatBright);
		}

		isInited = true;
	}

	/// <summary>
	/// Reapplies skin and eyebrow tints chosen by the saved skinColorIndex, plus the normal eyeball
	/// and other tints; without player data it changes nothing.
	/// </summary>
	public void UpdateSkinColor(){	
		if (StaticPlayer.playerData != null) {
			tempMaterialPropertyBlock = new MaterialPropertyBlock ();
			SetPlayerSkinHueSatBright (ConfigData.GetSkinColor (StaticPlayer.playerData.skinColorIndex));
			SetPlayerEyebrowsHueSatBright (ConfigData.GetEyebrowsColor (StaticPlayer.playerData.skinColorIndex));
			SetPlayerEyeballsHueSatBright (ConfigData.playerNormalEyeballsHueSatBright);
			SetPlayerOtherHueSatBright (ConfigData.playerNormalOtherHueSatBright);
		}
	}

	private void Update(){
		if (isInited == true) {
			SetPupils ();
			UpdateEyeLids ();
		}
	}

	/// <summary>
	/// Order matters: clothes are reset to defaults first, so slots that SetAnimationHotSpots skips
	/// (items not in the inventory) keep their default rather than earlier gear.
	/// </summary>
	public void SetPlayerForUI(){
		if (isInited == false) {
			Init ();
		}

		ResetPlayerClothesToDefault ();
		SetAnimationHotSpots ();

		SetGender ();
		UpdateSkinColor ();
	}

	/// <summary>
	/// Shows a fixed outfit for the given gender with default colors, ignoring saved gear and
	/// colors. ResetPlayerClothesToDefault still reads the saved gender, but
	/// SetAnimationHotSpotsFixedGear then writes all 33 of its slots.
	/// </summary>
	public void SetPlayerForUIFixedGear(PlayerData.Gender gender){
		if (isInited == false) {
			Init ();
		}

		ResetPlayerClothesToDefault ();
		SetAnimationHotSpotsFixedGear (gender);
		SetGender (gender);
		tempMaterialPropertyBlock = new MaterialPropertyBlock ();
		SetPlayerSkinHueSatBright (ConfigData.defaultSkinHueSatBright);
		SetPlayerEyebrowsHueSatBright (ConfigData.defaultEyebrowsHueSatBright);
		SetPlayerEyeballsHueSatBright (ConfigData.playerNormalEyeballsHueSatBright);
		SetPlayerOtherHueSatBright (ConfigData.playerNormalOtherHueSatBright);
	}

	public void ResetPlayerClothesToDefault(){
		if (StaticPlayer.playerData != null) {
			// The slot index doubles as the AnimationHotSpots value, and the slot count comes from
			// hotSpotsBlockTypes.Length.
			for( int i = 0; i < StaticPlayer.playerData.hotSpotsBlockTypes.Length; i++){
				SetAnimationHotSpot ((AnimationHotSpots)i, PlayerData.GetAnimationHotSpotDefaultBlockType ((AnimationHotSpots)i, StaticPlayer.playerData.gender));
			}
		}
	}

	public void SetAnimationHotSpots(){
		
		if (StaticPlayer.playerData != null) {
			bool blockTypeInInventoryFlag = false;
			for (int i = 0; i < StaticPlayer.playerData.hotSpotsBlockTypes.Length; i++) {
				// With the network client inactive, every saved slot is applied. Otherwise, slots
				// that need an inventory check apply only when the item count is above zero; a
				// count of 0 leaves the slot as the earlier reset set it.
				if (ControllerHelper.networkClient.isActiveAndEnabled == false) {
					blockTypeInInventoryFlag = true;
				} else {
					if (PlayerData.ShouldCheckIfInventoryContainsItemForHotSpot ((AnimationHotSpots)i)) {
						if (StaticPlayer.playerData.GetCount (new PlayerData.InventoryKey (StaticPlayer.playerData.hotSpotsBlockTypes [i], ConfigData.GetBlockTypeInventoryItemType (StaticPlayer.playerData.hotSpotsBlockTypes [i]))) > 0) {
							blockTypeInInventoryFlag = true;
						} else {
							blockTypeInInventoryFlag = false;
						}
					} else {
						blockTypeInInventoryFlag = true;
					}
				}
				
				//Can only use clothes that exist in player's inventory.
				if (blockTypeInInventoryFlag == true) {
					SetAnimationHotSpot ((AnimationHotSpots)i, StaticPlayer.playerData.hotSpotsBlockTypes [i]);
				}
			}
		}
	}

	public void SetAnimationHotSpotsFixedGear(PlayerData.Gender gender){
		// Slots not named below stay None and are still written, which clears any gear an earlier
		// call left in them.
		World.BlockType[] fixedHotSpots = new World.BlockType[ 33 ];
		for (int i = 0; i < fixedHotSpots.Length; i++) {
			fixedHotSpots [i] = World.BlockType.None;
		}
		fixedHotSpots [(int)AnimationHotSpots.Face] = World.BlockType.BasicFace;
		fixedHotSpots [(int)AnimationHotSpots.EyeBalls] = World.BlockType.BasicEyeballs;
		fixedHotSpots [(int)AnimationHotSpots.EyeBrows] = World.BlockType.BasicEyebrows;
		fixedHotSpots [(int)AnimationHotSpots.EyeLashes] = World.BlockType.BasicEyelashes;
		fixedHotSpots [(int)AnimationHotSpots.PupilLeft] = World.BlockType.BasicPupil;
		fixedHotSpots [(int)AnimationHotSpots.PupilRight] = World.BlockType.BasicPupil;
		fixedHotSpots [(int)AnimationHotSpots.Mouth] = World.BlockType.BasicMouth;

		fixedHotSpots [(int)AnimationHotSpots.Torso] = World.BlockType.BasicTorso;
		fixedHotSpots [(int)AnimationHotSpots.BottomArm] = World.BlockType.BasicBottomArm;
		fixedHotSpots [(int)AnimationHotSpots.TopArm] = World.BlockType.BasicTopArm;
		fixedHotSpots [(int)AnimationHotSpots.Legs] = World.BlockType.BasicLegs;
		// Only Female gets the female jumpsuit pieces; every other gender value falls to the male
		// set.
		if (gender == PlayerData.Gender.Female) {
			fixedHotSpots [(int)AnimationHotSpots.Hat] = World.BlockType.HatJumpsuitFemale;
			fixedHotSpots [(int)AnimationHotSpots.Back] = World.BlockType.JumpsuitFemale;
			fixedHotSpots [(int)AnimationHotSpots.BellyReplacerLeft] = World.BlockType.JumpsuitFemale;
			fixedHotSpots [(int)AnimationHotSpots.BellyReplacerRight] = World.BlockType.JumpsuitFemale;
			fixedHotSpots [(int)AnimationHotSpots.BottomArmReplacerLeft] = World.BlockType.JumpsuitFemale;
			fixedHotSpots [(int)AnimationHotSpots.BottomArmReplacerRight] = World.BlockType.JumpsuitFemale;
		} else {
			fixedHotSpots [(int)AnimationHotSpots.Hat] = World.BlockType.HatJumpsuitMale;
			fixedHotSpots [(int)AnimationHotSpots.Back] = World.BlockType.JumpsuitMale;
			fixedHotSpots [(int)AnimationHotSpots.BellyReplacerLeft] = World.BlockType.JumpsuitMale;
			fixedHotSpots [(int)AnimationHotSpots.BellyReplacerRight] = World.BlockType.JumpsuitMale;
			fixedHotSpots [(int)AnimationHotSpots.BottomArmReplacerLeft] = World.BlockType.JumpsuitMale;
			fixedHotSpots [(int)AnimationHotSpots.BottomArmReplacerRight] = World.BlockType.JumpsuitMale;
		}

		for (int i = 0; i < fixedHotSpots.Length; i++) {
			SetAnimationHotSpot ((AnimationHotSpots)i, fixedHotSpots [i]);
		}
	}

	public void SetPlayerRenderOrder(int level){
		// Each step of level shifts the order by ConfigData.playerSortingOrderLevelAdd, and level
		// 0 gives pupils 54 and eyelids 63. Init caches these renderers only when the pupils and
		// both eyelid children exist, so this method relies on that.
		pupilLeftSpriteRenderer.sortingOrder = pupilsOriginalOrderInLayer + level * ConfigData.playerSortingOrderLevelAdd;
		pupilRightSpriteRenderer.sortingOrder = pupilsOriginalOrderInLayer + level * ConfigData.playerSortingOrderLevelAdd;
		eyeLidsSpriteRendererMale.sortingOrder = eyeLidsOriginalOrderInLayer + level * ConfigData.playerSortingOrderLevelAdd;
		eyeLidsSpriteRendererFemale.sortingOrder = eyeLidsOriginalOrderInLayer + level * ConfigData.playerSortingOrderLevelAdd;

		// Each animator applies the same level to its own renderers.
		playerTorsoAnimator.SetSortingLayerOrder (level);
		playerBackAnimator.SetSortingLayerOrder (level);
		playerBottomArmAnimator.SetSortingLayerOrder (level);
		playerHeadAnimator.SetSortingLayerOrder (level);
		playerLegsAnimator.SetSortingLayerOrder (level);
		playerTopArmAnimator.SetSortingLayerOrder (level);

		setPlayerRenderOrderFlag = true;
	}

	public void SetPupilsDirection(Player.Direction directionLeft, Player.Direction directionRight){
		pupilLeftDirection = directionLeft;
		pupilRightDirection = directionRight;
	}

	/// <summary>
	/// Single-direction overload: both pupils look the same way.
	/// </summary>
	public void SetPupilsDirection(Player.Direction direction){
		pupilLeftDirection = direction;
		pupilRightDirection = direction;
	}

	public void SetPupils(){
		// While the head animator reports the not-near-enough face state, the pupils keep their
		// last position.
		if (playerHeadAnimator.GetNotNearEnoughFaceAnimationIsOn () == false) {
			// The Eyes slot block type is None when there is no player data; the offsets come back
			// through the ref arguments.
			Player.SetPupilOffset (playerHeadAnimator.GetCurrentAnimation (), StaticPlayer.playerData != null ? StaticPlayer.playerData.GetPlayerHotSpot ((int)AnimationHotSpots.Eyes) : World.BlockType.None, pupilLeftDirection, pupilRightDirection, ref pupilLeftOffset, ref pupilRightOffset);
			if (pupilLeft != null && pupilRight != null) {
				pupilLeft.localPosition = pupilLeftOriginalPosition + pupilLeftOffset;
				pupilRight.localPosition = pupilRightOriginalPosition + pupilRightOffset;
			}
		}
	}

	public void UpdateEyeLids(){
		// Two-phase timer: when the counter drops below zero, open eyes start a blink lasting
		// ConfigData.eyeLidsBlinkTime. Closed eyes reopen and wait a random time between the min
		// and max cooldowns.
		doEyeLidsBlinkCooldownCounter -= Time.deltaTime;
		if (doEyeLidsBlinkCooldownCounter < 0) {	
			if(isBlinking){
				if(eyeLids != null){
					eyeLids.SetActive(false);
					if(eyeLashes != null && gender == PlayerData.Gender.Female){
						eyeLashes.SetActive(true);
					}
				}
				doEyeLidsBlinkCooldownCounter = UnityEngine.Random.Range(ConfigData.doEyeLidsBlinkMinCooldown, ConfigData.doEyeLidsBlinkMaxCooldown);
				isBlinking = false;
			}else{
				// When the mask rules out blinking nothing is reset, so the counter stays negative
				// and the check repeats next frame.
				if (ConfigData.ShouldUseEyeLidsBlinkingByMask (GetMaskBlockType ())) {
				
					// Lids only show during the listed face animations; for any other animation
					// the blink phase still runs, with nothing visible.
					switch (playerHeadAnimator.GetCurrentAnimation ()) {
					case AnimationNames.FaceContent:
					case AnimationNames.FaceHappy:
					case AnimationNames.FaceTired:
					case AnimationNames.FaceHoldBreath:
					case AnimationNames.FaceContentTalk:
					case AnimationNames.FaceHappyTalk:
					case AnimationNames.FaceTiredTalk:
					case AnimationNames.FaceHoldBreathTalk:
						// Female eyelashes are hidden while the lids cover the eyes and shown
						// again when the blink ends.
						if (eyeLids != null) {
							eyeLids.SetActive (true);
							if (eyeLashes != null && gender == PlayerData.Gender.Female) {
								eyeLashes.SetActive (false);
							}
						}
						break;
					}

					doEyeLidsBlinkCooldownCounter = ConfigData.eyeLidsBlinkTime;
					isBlinking = true;
				}
			}
		}
	}

	/// <summary>
	/// Returns the TopArmItem slot, or None without player data; PlayMainAnimation uses it to test
	/// for a gun.
	/// </summary>
	public World.BlockType GetTopArmBlockType(){
		if (StaticPlayer.playerData != null) {
			return StaticPlayer.playerData.GetPlayerHotSpot ((int)AnimationHotSpots.TopArmItem);
		}
		return World.BlockType.None;
	}

	public World.BlockType GetMaskBlockType(){
		if (StaticPlayer.playerData != null) {
			return StaticPlayer.playerData.GetPlayerHotSpot ((int)AnimationHotSpots.Mask);
		}
		return World.BlockType.None;
	}

	/// <summary>
	/// Does nothing without player data. Every part starts with the requested animation, and the
	/// target position is passed only to the top arm.
	/// </summary>
	public void PlayMainAnimation(AnimationNames animation, float targetPositionX = 0f, float targetPositionY = 0f, float rotatingTopArmAngle = 0f){
		if (StaticPlayer.playerData == null) {
			return;
		}

		tempAnimation = animation;
		tempAnimationTorso = tempAnimation;
		tempAnimationTopArm = tempAnimation;
		tempAnimationBottomArm = tempAnimation;
		tempAnimationLegs = tempAnimation;
		tempAnimationBack = tempAnimation;

		// Always false here, so the ShouldPlay calls below all receive false for this argument.
		bool isAgedForm = false;

		// With a gun-type top arm item, animations outside this list put the top arm in HoldGun.
		// Idle does too, unless the top arm animator is set to play to the end. Example: Move with
		// a gun gives torso Move and top arm HoldGun.
		if(tempAnimation != AnimationNames.Hit && ConfigData.GetBlockHandItemType (GetTopArmBlockType ()) == PlayerData.HandItemType.Gun && tempAnimation != AnimationNames.Dying && 
		   tempAnimation != AnimationNames.RockRock && tempAnimation != AnimationNames.Surprised && tempAnimation != AnimationNames.Dunno && tempAnimation != AnimationNames.Furious && 
		   tempAnimation != AnimationNames.PointForward && tempAnimation != AnimationNames.ThumbsUp && tempAnimation != AnimationNames.JollyArms && tempAnimation != AnimationNames.Depressed && 
		   tempAnimation != AnimationNames.DepressedLoop && tempAnimation != AnimationNames.Honk && tempAnimation != AnimationNames.Applause && tempAnimation != AnimationNames.Wave && 
		   tempAnimation != AnimationNames.Waveone && tempAnimation != AnimationNames.Wink && tempAnimation != AnimationNames.Tired && tempAnimation != AnimationNames.Sleep && tempAnimation != AnimationNames.Sit && 
		   tempAnimation != AnimationNames.SitInBath && tempAnimation != AnimationNames.SleepInBed && tempAnimation != AnimationNames.Hit){
			if(tempAnimation != AnimationNames.Idle || (tempAnimation == AnimationNames.Idle && playerTopArmAnimator.GetShouldPlayToEnd () == false)){
				tempAnimationTopArm = AnimationNames.HoldGun;
			}
		}
		
		bool didTorsoChangeAnimation = false;
		
		bool shouldContinueAfterTorsoPlay = true;

		// The torso goes first; if it refuses a Move, arms, legs and back keep their current
		// animation. didTorsoChangeAnimation later forces a fresh default face.
		if (playerTorsoAnimator.ShouldPlay (tempAnimationTorso, true, isAgedForm)) {
			playerTorsoAnimator.Play (tempAnimationTorso);
			didTorsoChangeAnimation = true;
		}else if(tempAnimation == AnimationNames.Move){
			shouldContinueAfterTorsoPlay = false;
		}

		if (shouldContinueAfterTorsoPlay == true) {
			if (playerTopArmAnimator.ShouldPlay (tempAnimationTopArm, true, isAgedForm)) {
				playerTopArmAnimator.Play (tempAnimationTopArm, targetPositionX, targetPositionY);
			}
			
			if(playerBottomArmAnimator.ShouldPlay (tempAnimationBottomArm, true, isAgedForm)){
				playerBottomArmAnimator.Play(tempAnimationBottomArm);
			}
			
			if (playerLegsAnimator.ShouldPlay ( tempAnimationLegs, true, tempAnimationLegs == AnimationNames.HitMove && playerLegsAnimator.GetCurrentAnimation () != AnimationNames.Hit ? false : isAgedForm)) {
				playerLegsAnimator.Play (tempAnimationLegs);
			}
			
			// The back plays only when its first block type allows it with the torso's current
			// animation, read after the torso may have changed.
			if (ConfigData.ShouldPlayBackAnimation (playerBackAnimator.blockTypes [0], playerTorsoAnimator.GetCurrentAnimation ())) {
				if (playerBackAnimator.ShouldPlay (tempAnimationBack, true, isAgedForm)) {
					playerBackAnimator.Play (tempAnimationBack);
				}
			}
		}
		
		//Change animation if mask can't move.
		if (ConfigData.ShouldChangeHeadAnimationByMask (GetMaskBlockType ())) {
			if(playerTorsoAnimator.GetCurrentAnimation() == AnimationNames.Furious || playerTorsoAnimator.GetCurrentAnimation() == AnimationNames.Wink ||
			   playerTorsoAnimator.GetCurrentAnimation() == AnimationNames.Sleep){

				headAnimation = ConfigData.GetAnimationDefaultFacialExpression(playerTorsoAnimator.GetCurrentAnimation (), 
				                                      ConfigData.GetFaceAnimation (StaticPlayer.playerData.defaultFaceAnimationIndex), playerTorsoAnimator.GetCurrentFrameNumber ());
				if(playerHeadAnimator.ShouldPlay(headAnimation, true, false)){
					playerHeadAnimator.Play (headAnimation, headForceKeepOnTime);
				}
			}else{
				PlayMainAnimationHeadHelper (didTorsoChangeAnimation, animation);
			}
		}else{
			if (playerHeadAnimator.ShouldPlay (ConfigData.playerHeadAnimationWhenMaskShouldNotChangeIt, true, false)) {
				playerHeadAnimator.Play (ConfigData.playerHeadAnimationWhenMaskShouldNotChangeIt);
			}
		}

		// Runs after head handling, so a SetFacialExpression request lasts for exactly one
		// PlayMainAnimation call.
		HeadHelperResetCalls ();

	}

	/// <summary>
	/// Without a pending SetFacialExpression request, the default expression is recomputed in three
	/// cases: a forced expression has just become overridable, the torso changed, or the
	/// not-near-enough face state is on for a non-Idle animation. Recomputing also drops the keep
	/// flag and time.
	/// </summary>
	private void PlayMainAnimationHeadHelper(bool didTorsoChangeAnimation, AnimationNames animation){
		
		if (headForceAnimationCallDone == false) {
			if((wasThereHeadForceAnimationInLastFrame && playerHeadAnimator.CanOverrideAnimation()) 
				|| (didTorsoChangeAnimation == true) || (playerHeadAnimator.GetNotNearEnoughFaceAnimationIsOn () == true && animation != AnimationNames.Idle)
				){

				if (StaticPlayer.playerData != null) {
					headAnimation = ConfigData.GetAnimationDefaultFacialExpression (animation, ConfigData.GetFaceAnimation (StaticPlayer.playerData.defaultFaceAnimationIndex), -1);
				} else {
					headAnimation = AnimationNames.FaceHappy;
				}
				
				headOverrideKeepAnimationOn = false;
				headForceKeepOnTime = 0f;
			}
		}
		
		// Forced requests pass keep-on as true to ShouldPlay and set the keep counter; if the
		// forced animation is already playing, only the counter is refreshed.
		if (playerHeadAnimator.ShouldPlay (headAnimation, headOverrideKeepAnimationOn, false)) {
			if(ConfigData.ShouldChangeHeadAnimationByMask (GetMaskBlockType ())){
				playerHeadAnimator.Play (headAnimation, headForceKeepOnTime);
			}else{
				playerHeadAnimator.Play (ConfigData.playerHeadAnimationWhenMaskShouldNotChangeIt, headForceKeepOnTime);
			}
			if(headForceAnimationCallDone){
				playerHeadAnimator.SetKeepThisAnimationOnCooldownCounter(headForceKeepOnTime);
			}
			
		}else if(headForceAnimationCallDone && playerHeadAnimator.IsSameAnimation(headAnimation)){
			playerHeadAnimator.SetKeepThisAnimationOnCooldownCounter(headForceKeepOnTime);
		}
	}

	private void HeadHelperResetCalls(){
		headForceAnimationCallDone = false;
		// True when the head cannot be overridden; the next helper call uses this to restore the
		// default face once it can.
		wasThereHeadForceAnimationInLastFrame = !playerHeadAnimator.CanOverrideAnimation ();
	}

	/// <summary>
	/// Sends the slot change to all six animators; each changes only its own entries that match the
	/// slot.
	/// </summary>
	public void SetAnimationHotSpot(AnimationHotSpots animationHotSpot, World.BlockType blockType){
		SetAnimationHotSpotHelper (playerHeadAnimator, animationHotSpot, blockType);
		SetAnimationHotSpotHelper (playerTorsoAnimator, animationHotSpot, blockType);
		SetAnimationHotSpotHelper (playerTopArmAnimator, animationHotSpot, blockType);
		SetAnimationHotSpotHelper (playerBottomArmAnimator, animationHotSpot, blockType);
		SetAnimationHotSpotHelper (playerLegsAnimator, animationHotSpot, blockType);
		SetAnimationHotSpotHelper (playerBackAnimator, animationHotSpot, blockType);
	}

	private void SetAnimationHotSpotHelper(AnimatorJalvovik animatorJalvovik, AnimationHotSpots animationHotSpot, World.BlockType blockType){
		// Every matching index is changed, so a slot listed twice in one animator is updated in
		// both places.
		for (int i = 0; i < animatorJalvovik.animationHotSpots.Length; i++) {
			if(animatorJalvovik.animationHotSpots[i] == animationHotSpot){
				animatorJalvovik.ChangeHotSpotBlockType (i, blockType);
			}
		}
	}

	/// <summary>
	/// Does nothing without player data. Genders other than Male and Female leave the eyelid
	/// renderers as they were.
	/// </summary>
	public void SetGender(){
		if (StaticPlayer.playerData != null) {
			gender = StaticPlayer.playerData.gender;
			if (playerHeadAnimator != null) {
				playerHeadAnimator.SetGender (StaticPlayer.playerData.gender);
			}
			
			//Eyelids.
			if (eyeLids != null && eyeLidsSpriteRendererMale != null && eyeLidsSpriteRendererFemale != null) {
				switch (StaticPlayer.playerData.gender) {
				case PlayerData.Gender.Male:
					eyeLidsSpriteRendererMale.enabled = true;
					eyeLidsSpriteRendererFemale.enabled = false;
					break;
				case PlayerData.Gender.Female:
					eyeLidsSpriteRendererMale.enabled = false;
					eyeLidsSpriteRendererFemale.enabled = true;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Same as the overload above, but uses the given gender and needs no player data.
	/// </summary>
	public void SetGender(PlayerData.Gender forcedGender){
			gender = forcedGender;
			if (playerHeadAnimator != null) {
				playerHeadAnimator.SetGender (forcedGender);
			}
			
			//Eyelids.
			if (eyeLids != null && eyeLidsSpriteRendererMale != null && eyeLidsSpriteRendererFemale != null) {
				switch (forcedGender) {
				case PlayerData.Gender.Male:
					eyeLidsSpriteRendererMale.enabled = true;
					eyeLidsSpriteRendererFemale.enabled = false;
					break;
				case PlayerData.Gender.Female:
					eyeLidsSpriteRendererMale.enabled = false;
					eyeLidsSpriteRendererFemale.enabled = true;
					break;
				}
			}
	}

	/// <summary>
	/// Only stores the request; it takes effect on the next PlayMainAnimation call and is cleared
	/// after it.
	/// </summary>
	public void SetFacialExpression(AnimationNames animationName, float forceKeepOnTime){
		headForceAnimationCallDone = true;
		headOverrideKeepAnimationOn = true;
		headForceKeepOnTime = forceKeepOnTime;
		headAnimation = animationName;
	}

	/// <summary>
	/// Writes the tint into _Color through tempMaterialPropertyBlock and sets the renderer color
	/// from hue, saturation and brightness via Functions.HSLToColor; tempMaterialPropertyBlock must
	/// already exist.
	/// </summary>
	public void SetPlayerEyebrowsHueSatBright(HueSaturationBrightnessTint hueSaturationBrightness){
		if (currentEyebrowsHueSaturationBrightness != hueSaturationBrightness) {
			eyebrowsHueSatBrightSpriteRenderer.GetPropertyBlock (tempMaterialPropertyBlock);
			tempMaterialPropertyBlock.SetColor ("_Color", hueSaturationBrightness.tintColor);
			eyebrowsHueSatBrightSpriteRenderer.SetPropertyBlock (tempMaterialPropertyBlock);
			eyebrowsHueSatBrightSpriteRenderer.color = Functions.HSLToColor (hueSaturationBrightness.hue, hueSaturationBrightness.saturation, hueSaturationBrightness.brightness);

			currentEyebrowsHueSaturationBrightness = hueSaturationBrightness;
		}
	}

	public void SetPlayerSkinHueSatBright(HueSaturationBrightnessTint hueSaturationBrightness){
		if (currentSkinHueSaturationBrightness != hueSaturationBrightness) {
			
			// Every skin renderer receives the same tint and color; an empty array only updates
			// the stored value.
			for (int i = 0; i < skinHueSatBrightSpriteRenderers.Length; i++) {
				skinHueSatBrightSpriteRenderers [i].GetPropertyBlock (tempMaterialPropertyBlock);
				tempMaterialPropertyBlock.SetColor ("_Color", hueSaturationBrightness.tintColor);
				skinHueSatBrightSpriteRenderers [i].SetPropertyBlock (tempMaterialPropertyBlock);
				skinHueSatBrightSpriteRenderers [i].color = Functions.HSLToColor (hueSaturationBrightness.hue, hueSaturationBrightness.saturation, hueSaturationBrightness.brightness);
			}

			currentSkinHueSaturationBrightness = hueSaturationBrightness;
		}
	}

	public void SetPlayerEyeballsHueSatBright(HueSaturationBrightnessTint hueSaturationBrightness){
		if (currentEyeballsHueSaturationBrightness != hueSaturationBrightness) {
			eyeballsHueSatBrightSpriteRenderer.GetPropertyBlock (tempMaterialPropertyBlock);
			tempMaterialPropertyBlock.SetColor ("_Color", hueSaturationBrightness.tintColor);
			eyeballsHueSatBrightSpriteRenderer.SetPropertyBlock (tempMaterialPropertyBlock);
			eyeballsHueSatBrightSpriteRenderer.color = Functions.HSLToColor (hueSaturationBrightness.hue, hueSaturationBrightness.saturation, hueSaturationBrightness.brightness);
		
			currentEyeballsHueSaturationBrightness = hueSaturationBrightness;
		}
	}

	public void SetPlayerOtherHueSatBright(HueSaturationBrightnessTint hueSaturationBrightness){
		if (currentOtherHueSaturationBrightness != hueSaturationBrightness) {
			
			// Unlike the other setters, this one uses only tintColor as the renderer color and
			// touches no property block.
			for (int i = 0; i < otherHueSatBrightSpriteRenderers.Length; i++) {
				otherHueSatBrightSpriteRenderers [i].color = hueSaturationBrightness.tintColor;
			}
			
			currentOtherHueSaturationBrightness = hueSaturationBrightness;
		}
	}
}
