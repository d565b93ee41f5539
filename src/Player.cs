/*
 * Prepares a player character once when it starts. Awake caches the object and transform. MyStart
 * then copies movement, jump and rocket tuning from ConfigData into obscured fields, pools hit
 * effects and throw blocks, looks up body-part animators, the collider and the eye parts, and
 * applies gender, clothes, hot spots and colour tints. Start calls MyStart only while isStartDone
 * is false, so code that calls the public MyStart first keeps Start from running it again. A local
 * player is bound to the shared StaticPlayer profile, and every player is registered with the
 * render-order controller when that controller exists.
 */
using System.Collections.Concurrent;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using TMPro;
using Prime31;
using CodeStage.AntiCheat;
using CodeStage.AntiCheat.ObscuredTypes;
using LitJson;

public partial class Player : MonoBehaviour {

	/// <summary>
	/// Set in Awake. MyStart runs every Find through myTransform, so Awake must have run before
	/// MyStart is called.
	/// </summary>
	private GameObject myGameObject;
	private Transform myTransform;
	private GameObject wrapper;
	private Transform wrapperDirectionScale;

	public GameObject playerNameGameObject;

	public PlayerData myPlayerData;

	private bool isDead;
	private float isDeadTimeCounter;
	private bool isResetDoneAfterDyingAnimation;
	private bool allowedToResurrect;

	[NonSerialized]
	[HideInInspector]
	public bool isDoingMultitouchAction;
	/// <summary>
	/// Counter paired with a limit of 0.2 for the multitouch action.
	/// </summary>
	private float doMultitouchActionTimeCounter;
	private float doMultitouchActionTime = 0.2f;

	private bool isLocalPlayer;
	private PlayerJumpMode jumpMode;

	/// <summary>
	/// ObscuredFloat from the Anti-Cheat Toolkit keeps its value encoded in memory and converts
	/// implicitly to and from float, which is why plain float values from ConfigData can be
	/// assigned to these fields directly.
	/// </summary>
	private ObscuredFloat normalizedHorizontalSpeed = 0.0f;
	private ObscuredFloat lastNormalizedHorizontalSpeed = 0.0f;
	private ObscuredFloat lastFrameVelocityY = 0.0f;
	private bool isJumpLanding = true;


	private bool isSwimming;
	private bool wasPlayerSwimmingLastFrame;

	/// <summary>
	/// MyStart copies these from ConfigData once, so changing ConfigData later does not reach a
	/// player that has already started.
	/// </summary>
	private ObscuredFloat gravity;
	private ObscuredFloat runSpeed;
	private ObscuredFloat groundDamping;
	private ObscuredFloat inAirDamping;
	private ObscuredFloat jumpHeight;
	private ObscuredFloat jumpNormalHeight;
	private ObscuredFloat jumpMinHeight;
	private float[] jumpHeightReductionSpeed;
	private int jumpCounter;
	private bool isDoubleJumpFirstJumpDone;
	[NonSerialized]
	[HideInInspector]
	public bool isJumpButtonReset = true;

	/// <summary>
	/// MyStart sets rocketFuel equal to fullRocketFuel, so a player always starts with a full tank.
	/// </summary>
	private ObscuredFloat rocketFuel;
	private ObscuredFloat fullRocketFuel;
	private ObscuredFloat rocketFuelRegenerationSpeed;
	private ObscuredFloat rocketStartKick;
	private ObscuredFloat rocketHeightIncreaseSpeed;
	private ObscuredFloat rocketHeightIncreaseSpeedFactor;
	private ObscuredFloat rocketHeightReductionSpeedFactor;

	private Vector3 velocity;

	private ObscuredFloat airResistance;
	private ObscuredFloat maxFallVelocity;

	private Vector3 deltaMovement;

	private bool isStunnedBeforeGrounded;
	private int resetStunnedFixedUpdateCounter;
	/// <summary>
	/// The limit is counted in fixed updates (10), not in seconds.
	/// </summary>
	private int resetStunnedFixedUpdateCount = 10;

	private float bounceSphereForce;
	private bool bounceSphereFromBlock;
	private bool isBounceSphereFromBlockDone;
	private float bounceSphereNormalizedDirectionX;
	private float bounceSphereNormalizedDirectionY;
	private Vector3 bounceSphereDirectionHelper;
	private float bounceHorizontalFactorWhenGrounded = 4.0f;
	private float bounceVerticalFactorWhenHeaded = 0.3f;

	private float windXDirection;
	private float windYDirection;

	/// <summary>
	/// These input flags are set from outside the class. NonSerialized and HideInInspector keep
	/// Unity from saving them or showing them in the Inspector.
	/// </summary>
	[NonSerialized]
	[HideInInspector]
	public bool leftButtonDown;
	[NonSerialized]
	[HideInInspector]
	public bool leftButton;
	[NonSerialized]
	[HideInInspector]
	public bool leftButtonUp;
	[NonSerialized]
	[HideInInspector]
	public bool rightButtonDown;
	[NonSerialized]
	[HideInInspector]
	public bool rightButton;
	[NonSerialized]
	[HideInInspector]
	public bool rightButtonUp;
	[NonSerialized]
	[HideInInspector]
	public bool jumpButtonDown;
	[NonSerialized]
	[HideInInspector]
	public bool jumpButton;
	[NonSerialized]
	[HideInInspector]
	public bool jumpButtonUp;
	[NonSerialized]
	[HideInInspector]
	public bool useButtonDown;
	[NonSerialized]
	[HideInInspector]
	public bool useButton;
	[NonSerialized]
	[HideInInspector]
	public bool useButtonUp;
	[NonSerialized]
	[HideInInspector]
	public bool justWarped;
	[NonSerialized]
	[HideInInspector]
	public bool isClickToUseFist;

	private bool shouldPlayBounceAudio;

	private BoxCollider2D playerBoxCollider2D;
	private Vector2 playerBoxColliderSize;
	private CharacterController2D playerCharacterController2D;

	public Vector3 currentPlayerPosition;

	public BasicTypes.Vector2i lastPlayerDoorMapPoint;
	public BasicTypes.Vector2i lastPlayerWaterMapPoint;

	public BasicTypes.Vector2i currentPlayerMapPoint;
	public BasicTypes.Vector2i currentServerPlayerMapPoint;
	public BasicTypes.Vector2i previousPlayerMapPoint;
	/// <summary>
	/// Starts at the zero map point from GetZero rather than being left unassigned.
	/// </summary>
	public BasicTypes.Vector2i tempCurrentPlayerMapPoint = BasicTypes.Vector2i.GetZero();
	private float currentPlayerPositionXCorrection = 0.001f;

	public World.BlockType lastPlayerPositionDoorBlockType;
	public World.BlockType currentPlayerPositionBlockType;
	public World.BlockType lastPlayerPositionBlockWaterType;
	public World.BlockType currentPlayerPositionBlockWaterType;
	public BasicTypes.Vector2i currentPlayerAboveMapPoint;
	public World.BlockType currentPlayerPositionAboveBlockType;
	public BasicTypes.Vector2i currentPlayerAboveWaterMapPoint;
	public World.BlockType currentPlayerPositionAboveBlockWaterType;
	public BasicTypes.Vector2i currentPlayerRightMapPoint;
	public World.BlockType currentPlayerPositionRightBlockType;
	public BasicTypes.Vector2i currentPlayerRightWaterMapPoint;
	public World.BlockType currentPlayerPositionRightBlockWaterType;
	public BasicTypes.Vector2i currentPlayerBelowMapPoint;
	public World.BlockType currentPlayerPositionBelowBlockType;
	public BasicTypes.Vector2i currentPlayerBelowWaterMapPoint;
	public World.BlockType currentPlayerPositionBelowBlockWaterType;
	public BasicTypes.Vector2i currentPlayerLeftMapPoint;
	public World.BlockType currentPlayerPositionLeftBlockType;
	public BasicTypes.Vector2i currentPlayerLeftWaterMapPoint;
	public World.BlockType currentPlayerPositionLeftBlockWaterType;
	public BlockSortingLayerType currentPlayerSortingLayerType = BlockSortingLayerType.Player;

	public Transform pupilLeft;
	public Transform pupilRight;
	private Vector2 pupilLeftOriginalPosition;
	private Vector2 pupilRightOriginalPosition;
	private Vector2 pupilLeftOffset;
	private Vector2 pupilRightOffset;
	public Player.Direction pupilLeftDirection;
	public Player.Direction pupilRightDirection;
	private SpriteRenderer pupilLeftSpriteRenderer;
	private SpriteRenderer pupilRightSpriteRenderer;

	public GameObject eyeLashes;
	public GameObject eyeLids;

     /// <summary>
     /// These stay null unless eyeLids has both a "Male" and a "Female" child, which MyStart checks
     /// before looking them up.
     /// </summary>
     private SpriteRenderer eyeLidsSpriteRendererMale;
     private SpriteRenderer eyeLidsSpriteRendererFemale;

	/// <summary>
	/// MyStart picks the blink cooldown once, at random between the configured minimum and maximum,
	/// so players do not blink in step with each other.
	/// </summary>
	private float doEyeLidsBlinkCooldown;
	private float doEyeLidsBlinkCooldownCounter;
	private bool isBlinking;

	public Transform rotatingTopArm;
	public Vector3 rotatingTopArmEulerAngles;

	private float cooldownCounterToActivateBlockInteraction;
	private float cooldownTimeToActivateBlockInteraction = 1.0f;

	private BasicTypes.Vector2i tempCurrentPlayerBelowMapPointForWithCollider = new BasicTypes.Vector2i(0, 0);

	public SpriteRenderer eyebrowsHueSatBrightSpriteRenderer;
	public SpriteRenderer[] skinHueSatBrightSpriteRenderers;
	public SpriteRenderer eyeballsHueSatBrightSpriteRenderer;
	public SpriteRenderer[] otherHueSatBrightSpriteRenderers;
	/// <summary>
	/// MyStart creates this right before it applies the first skin, eyebrow, eyeball and other
	/// tints.
	/// </summary>
	public MaterialPropertyBlock tempMaterialPropertyBlock;

	private HueSaturationBrightnessTint currentEyebrowsHueSaturationBrightness = new HueSaturationBrightnessTint(-666, -666, -666);
	private HueSaturationBrightnessTint currentSkinHueSaturationBrightness = new HueSaturationBrightnessTint(-666, -666, -666);
	private HueSaturationBrightnessTint currentEyeballsHueSaturationBrightness = new HueSaturationBrightnessTint(-666, -666, -666);
	private HueSaturationBrightnessTint currentOtherHueSaturationBrightness = new HueSaturationBrightnessTint(-666, -666, -666);

	public BasicTypes.Vector2i lastMapPointInVortexPortal = new BasicTypes.Vector2i(-666, -666);

	private bool isTakeHitNotStunned;
	private float cooldownCounterToChangeColorTakeHitNotStunned;
	private float cooldownTimeToChangeColorTakeHitNotStunned = 0.0625f;//1.0f / 16.0f;
	private int takeHitNotStunnedChangeColorCounter;
	/// <summary>
	/// MyStart derives this from the configured take-hit tint, with every RGB channel scaled and
	/// then capped at 1.
	/// </summary>
	private HueSaturationBrightnessTint takeHitHueSaturationBrightnessLowValue;

	public GameObject hitEffectPrefab;
	private int hitEffectsAmount = 2;
	/// <summary>
	/// Pool of two hit effects. The index starts at -1, before any slot has been used.
	/// </summary>
	private HitEffectAnimation[] hitEffectAnimations;
	private int hitEffectAnimationsIndex = -1;

	public GameObject topArmItem;
	public GameObject topArmGlove;
	private Vector3 tempDoTakeHitNotStunnedAnimationVectorHelper = Vector3.zero;

	public GameObject throwBlockPrefab;
	private int throwBlocksAmount = 2;
	/// <summary>
	/// Pool of two throw blocks, with the index starting at -1 in the same way as the hit-effect
	/// pool.
	/// </summary>
	private ThrowBlock[] throwBlocks;
	private int throwBlocksIndex = -1;
	private Vector3 throwBlockTargetPosition;
	private World.BlockType throwBlockBlockType;
	private WorldController.SelectedTool throwBlockSelectedTool;
	private bool isForceTopArmRotateDone;

	private BasicTypes.Vector2i lastTouchMapPointWhenTryingToPlaceBlockTooFar;
	/// <summary>
	/// MyStart copies this reset value into lastTouchMapPointWhenTryingToPlaceBlockTooFar, so that
	/// field starts out equal to it.
	/// </summary>
	private BasicTypes.Vector2i lastTouchMapPointWhenTryingToPlaceBlockTooFarReset = new BasicTypes.Vector2i(99999, 99999);
	private bool doBlocksNeedInputAfterReserved;
	private BasicTypes.Vector2i reservedMapPointWhenBlocksNeedInput;

	public bool skipFirstFallPlayerDust;
	public PlayerDustAnimation playerDust;
	public PlayerDustAnimation playerWaterSplash;
	public PlayerDustAnimation playerQuickSandSplash;

	public AudioSource swimAudioSource;

	private float cooldownCounterToForceQuitJumpWhenHeaded;
	/// <summary>
	/// MyStart starts the counter at this full 0.12 cooldown rather than at zero.
	/// </summary>
	private float cooldownToForceQuitJumpWhenHeaded = 0.12f;

	private World.BlockType hitFromBlockBlockType;

	private Player.Direction lastPlayerDirection = Player.Direction.Right;
	private bool shouldCheckDoAction = true;
	private bool shouldCheckDoActionMultipleTouchesFlag;
	private bool shouldCheckDoActionMultiple;

	private int faceHelper_TODO_REMOVE;
	private int bodyExpressionHelper_TODO_REMOVE;

	public GameObject playerRenderHelperGameObject;
	public Renderer playerTextureRenderer;
	public Material playerTextureMaterial;
	private int playerRendererHelperTexturePointIndex;

	public SpriteRenderer[] playerOriginalSpriteRenderers;
	public SpriteRenderer[] playerRendererHelperSpriteRenderers;

	private GameObject[] playerOriginalGameObjects;
	private GameObject[] playerRendererHelperGameObjects;
	private Transform[] playerOriginalTransforms;
	private Transform[] playerRendererHelperTransforms;
	public Transform[] playerOriginalAnimatorJalvovikTransforms;
	public Transform[] playerRendererHelperAnimatorJalvovikTransforms;

	public GameObject playerRendererHelperEyeLids;

	private Mesh playerTextureMesh;
	private Vector2[] playerTextureUvs;

	public Vector2 playerTextureOffset;
	public Vector2 playerTextureScale;

	private TextMeshPro playerNameTextMeshPro;
	private TMPro.TMP_SubMesh playerNameSubMesh;
	private SpeechBubble activeSpeechBubble;
	private TradeBubble activeTradeBubble;

	public bool touchIndicatorDone;

	/// <summary>
	/// MyStart fills this from the "Collectables" layer name. Unity's NameToLayer returns -1 if no
	/// layer has that name.
	/// </summary>
	private int instakillLayerInt;

	public bool isFirstStartFallDone;

	public Transform rightDeathByColliderPointTransform;
	public Transform leftDeathByColliderPointTransform;
	public BasicTypes.Vector2i rightDeathByColliderMapPoint;
	public BasicTypes.Vector2i leftDeathByColliderMapPoint;
	private float deathByColliderInColliderTimeCounter;
	/// <summary>
	/// Time limit of 1.0 that deathByColliderInColliderTimeCounter is measured against.
	/// </summary>
	private float deathByColliderInColliderTimeWhenDeathHappens = 1.0f;

	private bool wrenchTouchIsDone;

	public SpriteRenderer[] spriteRenderersForPlayerCopy;
	public Transform directionTransformForPlayerCopy;

    public ParticleSystem capeFrostParticleSystem;
    public ParticleSystem capeFrostDustParticleSystem;

    public SpriteRenderer wrenchSpriteRenderer;
	public GameObject wrenchGameObject;

	/// <summary>
	/// Public flags that let other code see whether Awake and MyStart have finished.
	/// </summary>
	public bool isAwakeDone;
	public bool isStartDone;

	private Vector3 tempPlayerPosition;
	private BasicTypes.Vector2i playerEdgeMapPointHelper;
	private Vector3 isPlayerInMapPointVector3Helper;
	public bool setPlayerRenderOrderFlag;
	public int playerRenderOrderLevel;
	private bool headForceAnimationCallDone;
	private bool wasThereHeadForceAnimationInLastFrame;
	private bool headOverrideKeepAnimationOn;
	private float headForceKeepOnTime;
	private AnimatorJalvovik playerHeadAnimator;
	private AnimatorJalvovik playerTorsoAnimator;
	private AnimatorJalvovik playerTopArmAnimator;
	private AnimatorJalvovik playerBottomArmAnimator;
	private AnimatorJalvovik playerLegsAnimator;
	private AnimatorJalvovik playerBackAnimator;
	private AnimationNames tempAnimationTorso;
	private AnimationNames tempAnimationTopArm;
	private AnimationNames tempAnimationBottomArm;
	private AnimationNames tempAnimationLegs;
	private AnimationNames tempAnimationBack;
	private AnimationNames tempAnimation;
	private GameObject tempDoTakeHitNotStunnedAnimationStrikerGameObject;
	private bool didTakeVelocityChangeFromHit;
	private float velocityChangeFromHit;
	private float velocityChangeFromHitMax;
	private Color tempColorForSetPlayerAlpha;
	/// <summary>
	/// Stays at the zero map point until AllowResurrect supplies a real respawn point.
	/// </summary>
	private BasicTypes.Vector2i respawnMapPoint = BasicTypes.Vector2i.GetZero();
	private Vector3 lastPositionSendToServer = Vector3.zero;
	private int lastAnimation = -1;
	private int lastDirection = -1;
	private HueSaturationBrightnessTint deathHelperHueSaturationBrightnessTint = new HueSaturationBrightnessTint(0, 0, 0);
	private AnimationNames headAnimation = AnimationNames.FaceHappy;
	private Player.Direction velocityChangeFromHitDirection = Player.Direction.Right;

	/// <summary>
	/// Sets the permission and the point where the player comes back together, so the permission
	/// never arrives without a matching respawn point.
	/// </summary>
	public void AllowResurrect(BasicTypes.Vector2i newRespawnPoint) {
		allowedToResurrect = true;
		respawnMapPoint = newRespawnPoint;
	}

	/// <summary>
	/// Must be called before MyStart, because MyStart reads isLocalPlayer to choose whether to bind
	/// to StaticPlayer and to pass it to the render-order controller.
	/// </summary>
	public void SetIsLocalPlayer(bool value) {
		isLocalPlayer = value;
	}

	public bool GetIsLocalPlayer() {
		return isLocalPlayer;
	}

	/// <summary>
	/// Vector3 is a struct, so callers get a copy. Changing it has no effect until it is passed
	/// back through SetVelocity.
	/// </summary>
	public float GetRocketFuel() {
		return rocketFuel;
	}

	public float GetRocketFuelMax() {
		return fullRocketFuel;
	}

	public Transform GetTransform() {
		return myTransform;
	}

	public BoxCollider2D GetCollider() {
		return playerBoxCollider2D;
	}

	public Vector3 GetVelocity() {
		return velocity;
	}

	public void SetVelocity(Vector3 newVelocity) {
		velocity = newVelocity;
	}

	private void Awake() {
		myGameObject = this.gameObject;
		myTransform = this.transform;

		// When a wrench renderer is assigned, its object replaces whatever wrenchGameObject held.
		// Otherwise the value assigned in the Inspector is kept.
		if (this.wrenchSpriteRenderer != null) {
			this.wrenchGameObject = wrenchSpriteRenderer.gameObject;
		}

		isAwakeDone = true;
	}

	private void Start() {
		if (isStartDone == false) {
			MyStart();
		}
	}

	/// <summary>
	/// Public so that spawning code can run setup at a chosen moment. isStartDone is set only on
	/// its last line.
	/// </summary>
	public void MyStart() {
		instakillLayerInt = LayerMask.NameToLayer("Collectables");

		// The name child is optional. Without it, the text and sub-mesh fields stay null, and the
		// speech and trade bubbles are only cleared inside this branch.
		if (myTransform.Find(ConfigData.playerName) != null)
		{
			playerNameTextMeshPro = myTransform.Find(ConfigData.playerName).GetComponent<TextMeshPro>();
			playerNameSubMesh = myTransform.Find(ConfigData.playerName).GetComponentInChildren<TMPro.TMP_SubMesh>();
			activeSpeechBubble = null;
			activeTradeBubble = null;
		}

		lastTouchMapPointWhenTryingToPlaceBlockTooFar = lastTouchMapPointWhenTryingToPlaceBlockTooFarReset;

		//Hit effect animations
		hitEffectAnimations = new HitEffectAnimation[hitEffectsAmount];
		// The array is always allocated, but without a prefab every slot stays null.
		if (hitEffectPrefab != null) {
			for (int i = 0; i < hitEffectAnimations.Length; i++) {
				// Each copy is created at the player's position with the prefab's rotation, is not
				// parented to the player, and is switched off straight away until it is needed.
				hitEffectAnimations[i] = (Instantiate(hitEffectPrefab, myTransform.position, hitEffectPrefab.transform.rotation) as GameObject).GetComponent<HitEffectAnimation>();
				hitEffectAnimations[i].gameObject.SetActive(false);
			}
		}

		//Throwblock prefabs
		throwBlocks = new ThrowBlock[throwBlocksAmount];
		if (throwBlockPrefab != null) {
			for (int i = 0; i < throwBlocks.Length; i++) {
				// Throw blocks follow the same pattern: created at the player's position, left
				// unparented, and switched off until used.
				throwBlocks[i] = (Instantiate(throwBlockPrefab, myTransform.position, throwBlockPrefab.transform.rotation) as GameObject).GetComponent<ThrowBlock>();
				throwBlocks[i].gameObject.SetActive(false);
			}
		}

		//Take hit not stunned settings
		takeHitHueSaturationBrightnessLowValue = ConfigData.playerTakeHitHueSatBright;
		// Each channel is multiplied by the factor and then capped at 1. For example, with a
		// factor of 2, a tint of 0.4 becomes 0.8 and a tint of 0.6 becomes 1.2, which is capped to
		// 1.0. Alpha is left unscaled.
		takeHitHueSaturationBrightnessLowValue.tintR *= ConfigData.playerTakeHitHueSatBrightRGBFactor;
		takeHitHueSaturationBrightnessLowValue.tintR = Mathf.Min(1.0f, takeHitHueSaturationBrightnessLowValue.tintR);
		takeHitHueSaturationBrightnessLowValue.tintG *= ConfigData.playerTakeHitHueSatBrightRGBFactor;
		takeHitHueSaturationBrightnessLowValue.tintG = Mathf.Min(1.0f, takeHitHueSaturationBrightnessLowValue.tintG);
		takeHitHueSaturationBrightnessLowValue.tintB *= ConfigData.playerTakeHitHueSatBrightRGBFactor;
		takeHitHueSaturationBrightnessLowValue.tintB = Mathf.Min(1.0f, takeHitHueSaturationBrightnessLowValue.tintB);
		// The capped channels are written back into the tint colour, with alpha passed through
		// unchanged.
		takeHitHueSaturationBrightnessLowValue.SetTintColor(new Color(takeHitHueSaturationBrightnessLowValue.tintR, takeHitHueSaturationBrightnessLowValue.tintG, takeHitHueSaturationBrightnessLowValue.tintB, takeHitHueSaturationBrightnessLowValue.tintA));

		// The wrapper child must exist. If Find returns null, reading .gameObject throws and the
		// rest of MyStart never runs.
		wrapper = myTransform.Find(ConfigData.playerWrapper).gameObject;
		wrapperDirectionScale = myTransform.Find(ConfigData.playerWrapperDirectionScale);

		if (isLocalPlayer == true) {
			// With no profile yet, a male default is created and finalized. The change listener is
			// added only in this branch, so an existing profile does not get one added here.
			if (StaticPlayer.playerData == null) {
				StaticPlayer.playerData = new PlayerData();
				StaticPlayer.playerData.gender = PlayerData.Gender.Male;
				StaticPlayer.playerData.FinalizeGenderSelectionBeforeTutorialStarts();

				StaticPlayer.AddListernerForPlayerDataChanged(NewPlayerDataReceived);
			}

			// The player shares the same PlayerData object as StaticPlayer, so changes made
			// through either reference are seen by both.
			myPlayerData = StaticPlayer.playerData;
			myPlayerData.ResetDeathCounter();
		}

		gravity = ConfigData.gravity;
		runSpeed = ConfigData.runSpeed;
		groundDamping = ConfigData.groundDamping;
		inAirDamping = ConfigData.inAirDamping;
		jumpNormalHeight = ConfigData.jumpNormalHeight;
		jumpMinHeight = ConfigData.jumpMinHeight;
		jumpHeightReductionSpeed = ConfigData.jumpHeightReductionSpeed;
		fullRocketFuel = ConfigData.fullRocketFuel;
		rocketFuelRegenerationSpeed = ConfigData.rocketFuelRegenerationSpeed;
		rocketStartKick = ConfigData.rocketStartKick;

		rocketHeightIncreaseSpeedFactor = ConfigData.rocketHeightIncreaseSpeedFactor;
		rocketHeightReductionSpeedFactor = ConfigData.rocketHeightReductionSpeedFactor;

		airResistance = ConfigData.airResistance;
		maxFallVelocity = ConfigData.maxFallVelocity;

		// Fuel starts full and jump height starts at its normal value. These are the values that
		// jumping and rocketing later change.
		rocketFuel = fullRocketFuel;
		jumpHeight = jumpNormalHeight;

		// The counter starts at the full cooldown of 0.12 rather than at zero.
		cooldownCounterToForceQuitJumpWhenHeaded = cooldownToForceQuitJumpWhenHeaded;

		// All six body-part children must exist with an AnimatorJalvovik. A missing one makes its
		// lookup throw.
		playerLegsAnimator = myTransform.Find(ConfigData.playerLegs).gameObject.GetComponent<AnimatorJalvovik>();
		playerTorsoAnimator = myTransform.Find(ConfigData.playerTorso).gameObject.GetComponent<AnimatorJalvovik>();
		playerHeadAnimator = myTransform.Find(ConfigData.playerHead).gameObject.GetComponent<AnimatorJalvovik>();
		playerTopArmAnimator = myTransform.Find(ConfigData.playerTopArm).gameObject.GetComponent<AnimatorJalvovik>();
		playerBottomArmAnimator = myTransform.Find(ConfigData.playerBottomArm).gameObject.GetComponent<AnimatorJalvovik>();
		playerBackAnimator = myTransform.Find(ConfigData.playerBack).gameObject.GetComponent<AnimatorJalvovik>();

		playerCharacterController2D = myTransform.GetComponent<CharacterController2D>();
		playerBoxCollider2D = myTransform.GetComponent<BoxCollider2D>();
		// The collider size is read once here, at start.
		playerBoxColliderSize = playerBoxCollider2D.size;

		if (pupilLeft != null && pupilRight != null) {
			pupilLeftSpriteRenderer = pupilLeft.GetComponent<SpriteRenderer>();
			pupilRightSpriteRenderer = pupilRight.GetComponent<SpriteRenderer>();
			pupilLeftOriginalPosition = pupilLeft.localPosition;
			pupilRightOriginalPosition = pupilRight.localPosition;
		}

		// The blink cooldown is picked once here, at random between the configured minimum and
		// maximum.
		doEyeLidsBlinkCooldown = UnityEngine.Random.Range(ConfigData.doEyeLidsBlinkMinCooldown, ConfigData.doEyeLidsBlinkMaxCooldown);

		if (eyeLids != null && eyeLids.transform.Find("Male") != null && eyeLids.transform.Find("Female") != null) {
			this.eyeLidsSpriteRendererMale = eyeLids.transform.Find("Male").GetComponent<SpriteRenderer>();
			this.eyeLidsSpriteRendererFemale = eyeLids.transform.Find("Female").GetComponent<SpriteRenderer>();
		}

		// Gender, clothes and hot spots are applied only after all the animators and eye parts
		// above have been looked up.
		SetGender();
		ResetPlayerClothesToDefault();

		SetAnimationHotSpots();

		tempMaterialPropertyBlock = new MaterialPropertyBlock();
		// Players without a profile, such as non-local players whose myPlayerData was never
		// assigned, get the default skin and eyebrow tints. Both colours are chosen by the same
		// skinColorIndex.
		if (myPlayerData != null) {
			SetPlayerSkinHueSatBright(ConfigData.GetSkinColor(myPlayerData.skinColorIndex));
			SetPlayerEyebrowsHueSatBright(ConfigData.GetEyebrowsColor(myPlayerData.skinColorIndex));
		} else {
			SetPlayerSkinHueSatBright(ConfigData.defaultSkinHueSatBright);
			SetPlayerEyebrowsHueSatBright(ConfigData.defaultEyebrowsHueSatBright);
		}
		SetPlayerEyeballsHueSatBright(ConfigData.playerNormalEyeballsHueSatBright);
		SetPlayerOtherHueSatBright(ConfigData.playerNormalOtherHueSatBright);

		// Loads the top arm's effect bullets with the block type that GetTopArmBlockType returns.
		playerTopArmAnimator.effectAnimator.bullets.SetBullet(this.GetTopArmBlockType());

        // Registration is skipped when no render-order controller exists, so the player then takes
        // no part in draw ordering.
        if (ControllerHelper.characterRenderOrderController != null) {
            ControllerHelper.characterRenderOrderController.AddPlayer(this.gameObject, isLocalPlayer);
		}

		//Death by collider setup
		if (ControllerHelper.worldController != null) {
			// The two death-check points are converted to map points once, here at start. They are
			// only set when a world controller exists.
			this.rightDeathByColliderMapPoint = ControllerHelper.worldController.ConvertWorldPointToMapPoint(this.rightDeathByColliderPointTransform.position);
			this.leftDeathByColliderMapPoint = ControllerHelper.worldController.ConvertWorldPointToMapPoint(this.leftDeathByColliderPointTransform.position);
		}

		// Set last, so the flag is true only once every earlier step has finished.
		isStartDone = true;
	}
}
