/*
 * Animates a sprite-built NPC frame by frame and blinks its eyelids. Init picks one entry of
 * questNPCParts by the visual type's integer value and starts Idle. FixedUpdate then steps the
 * current body animation at its frame rate, runs the blink timer and performs any timed switch
 * armed by PlayBodyAnimation, while Update turns the NPC toward the player when the animation asks
 * for it. Animations are found by casting QuestNPCBodyAnimationType to an index into
 * questNPCBodyAnimations, so that array must follow the enum's order. Nothing advances until Init
 * has run, because isStarted gates FixedUpdate.
 */
using UnityEngine;

public class QuestNPC : MonoBehaviour
{
	/// <summary>
	/// One visual variant. Lookup uses only its position in questNPCParts, not its
	/// questNPCVisualType field, so that position must equal the visual type's integer value.
	/// </summary>
	[System.Serializable]
	public class QuestNPCPartsArray
	{
		public QuestNPCVisualType questNPCVisualType;

		public Sprite eyeLidsSprite;

		public QuestNPCBodyAnimationsArray[] questNPCBodyAnimations;

		public string helper = string.Empty;
	}

	/// <summary>
	/// Frames and behaviour of one body animation. Offsets must have at least as many entries as
	/// sprites, because each drawn frame reads both arrays at the same index.
	/// </summary>
	[System.Serializable]
	public class QuestNPCBodyAnimationsArray
	{
		public QuestNPCBodyAnimationType questNPCBodyAnimation;

		public Sprite[] sprites;

		public Vector2[] offsets;

		/// <summary>
		/// Frames per second. Zero or less makes PlayBodyAnimation draw only the first frame and
		/// never start playback.
		/// </summary>
		public int frameRate = 10;

		public bool loop;

		/// <summary>
		/// Zero means the animation loops without end. A positive value is the number of passes
		/// after which the loop counter resets and the optional follow-up animation starts.
		/// </summary>
		public int maxLoopCount;

		public bool shouldLookAtPlayer;

		public Vector2 eyeLidsOffset;

		public bool useEyeLidsBlink;

		public QuestNPCBodyAnimationType nextQuestNPCBodyAnimation;

		public bool shouldGoNextQuestNPCBodyAnimation;

		public string helper = string.Empty;
	}

	public enum QuestNPCBodyAnimationType
	{
		Idle,
		Talk,
		HoldStuff,
		HoldStuffTalk,
		Cheer,
		Eat,
		END_OF_ENUM
	}

	public Transform GetMyTransform()
	{
		return this.myTransform;
	}

	private void Awake()
	{
		this.myTransform = base.transform;
	}

	private void Start()
	{
	}

	/// <summary>
	/// Must run once after the serialized references are assigned. It records the body's rest
	/// position, to which every frame offset is added, and it sets the eyelid sprite only when the
	/// visual index falls inside questNPCParts. Because bodyAnimationIndex starts at -1, the Idle
	/// request counts as a change and is set up and drawn.
	/// </summary>
	public void Init(QuestNPCVisualType questNPCVisualType)
	{
		this.questNPCVisualType = questNPCVisualType;
		this.questNPCVisualTypeIndex = (int)this.questNPCVisualType;
		this.bodyTransformOriginalLocalPosition = this.bodyTransform.localPosition;
		if (this.eyeLidsSpriteRenderer != null && this.questNPCParts != null && this.questNPCParts.Length > 0 && this.questNPCVisualTypeIndex < this.questNPCParts.Length && this.questNPCParts[this.questNPCVisualTypeIndex] != null)
		{
			this.eyeLidsSpriteRenderer.sprite = this.questNPCParts[this.questNPCVisualTypeIndex].eyeLidsSprite;
		}
		this.doEyeLidsBlinkCooldownCounter = ConfigData.eyeLidsBlinkTime;
		this.PlayBodyAnimation(QuestNPC.QuestNPCBodyAnimationType.Idle, 0f, QuestNPC.QuestNPCBodyAnimationType.Idle);
		this.isStarted = true;
	}

	/// <summary>
	/// The NPC faces right only while it is strictly left of the player; at equal x it faces left.
	/// LookAtDirection is called only when the side changes.
	/// </summary>
	private void Update()
	{
		if (this.ShouldBodyLookAtPlayer() && ControllerHelper.worldController.player != null)
		{
			if (this.myTransform.position.x < ControllerHelper.worldController.player.currentPlayerPosition.x)
			{
				if (this.currentDirection != BlockDirection.Right)
				{
					this.LookAtDirection(BlockDirection.Right);
				}
			}
			else if (this.currentDirection != BlockDirection.Left)
			{
				this.LookAtDirection(BlockDirection.Left);
			}
		}
	}

	/// <summary>
	/// Inside FixedUpdate, Time.deltaTime returns the fixed step, and at most one frame advances
	/// per tick. With frameRate 10 the frame time is 0.1 s, so at a 0.02 s step the frame changes
	/// after five or six ticks, because the comparison is strict.
	/// </summary>
	private void FixedUpdate()
	{
		if (this.isStarted)
		{
			if (this.isBodyPlaying)
			{
				this.bodyAnimationTime += Time.deltaTime;
				if (this.bodyTimeToStayInOneFrame < this.bodyAnimationTime)
				{
					// Subtracting instead of zeroing keeps the leftover time, so frame pacing does
					// not drift.
					this.bodyAnimationTime -= this.bodyTimeToStayInOneFrame;
					this.MyBodyUpdate();
				}
			}
			this.UpdateEyeLids();
			if (this.shouldChangeMainAnimationAfterTime)
			{
				this.mainAnimationChangeAnimationTimeCounter += Time.deltaTime;
				if (this.mainAnimationChangeAnimationTimeCounter >= this.mainAnimationChangeAnimationTime)
				{
					this.shouldChangeMainAnimationAfterTime = false;
					this.mainAnimationChangeAnimationTimeCounter = 0f;
					this.PlayBodyAnimation(this.questNPCNextBodyAnimation, 0f, QuestNPC.QuestNPCBodyAnimationType.Idle);
				}
			}
		}
	}

	/// <summary>
	/// Draws the frame at bodyCurrentFrameNumber, then advances the number. When looping with 4
	/// sprites, frames 0 to 3 are drawn, the loop counter rises as frame 3 comes up, and the next
	/// call wraps back to 0. With maxLoopCount 2, the check on the second arrival at frame 3 fires
	/// before drawing it, resets the counter and chains to the next animation if that is enabled.
	/// When not looping, each frame is drawn once, and the call after the last frame stops playback
	/// with the last sprite left showing.
	/// </summary>
	private void MyBodyUpdate()
	{
		if (this.questNPCVisualTypeIndex >= this.questNPCParts.Length || this.bodyAnimationIndex >= this.questNPCParts[this.questNPCVisualTypeIndex].questNPCBodyAnimations.Length)
		{
			return;
		}
		if (this.questNPCParts[this.questNPCVisualTypeIndex].questNPCBodyAnimations[this.bodyAnimationIndex].loop)
		{
			if (this.bodyCurrentFrameNumber >= this.questNPCParts[this.questNPCVisualTypeIndex].questNPCBodyAnimations[this.bodyAnimationIndex].sprites.Length)
			{
				this.bodyCurrentFrameNumber = 0;
			}
			if (this.bodyCurrentFrameNumber >= this.questNPCParts[this.questNPCVisualTypeIndex].questNPCBodyAnimations[this.bodyAnimationIndex].sprites.Length - 1)
			{
				this.bodyLoopCounter++;
			}
			if (this.questNPCParts[this.questNPCVisualTypeIndex].questNPCBodyAnimations[this.bodyAnimationIndex].maxLoopCount > 0 && this.bodyLoopCounter >= this.questNPCParts[this.questNPCVisualTypeIndex].questNPCBodyAnimations[this.bodyAnimationIndex].maxLoopCount)
			{
				this.bodyLoopCounter = 0;
				if (this.questNPCParts[this.questNPCVisualTypeIndex].questNPCBodyAnimations[this.bodyAnimationIndex].shouldGoNextQuestNPCBodyAnimation)
				{
					this.PlayBodyAnimation(this.questNPCParts[this.questNPCVisualTypeIndex].questNPCBodyAnimations[this.bodyAnimationIndex].nextQuestNPCBodyAnimation, 0f, QuestNPC.QuestNPCBodyAnimationType.Idle);
				}
				return;
			}
			this.BodyUpdateHelper();
			this.bodyCurrentFrameNumber++;
		}
		else
		{
			if (this.bodyCurrentFrameNumber >= this.questNPCParts[this.questNPCVisualTypeIndex].questNPCBodyAnimations[this.bodyAnimationIndex].sprites.Length)
			{
				this.isBodyPlaying = false;
				return;
			}
			if (this.bodyCurrentFrameNumber < this.questNPCParts[this.questNPCVisualTypeIndex].questNPCBodyAnimations[this.bodyAnimationIndex].sprites.Length)
			{
				this.BodyUpdateHelper();
			}
			this.bodyCurrentFrameNumber++;
		}
	}

	private void BodyUpdateHelper()
	{
		this.bodySpriteRenderer.sprite = this.questNPCParts[this.questNPCVisualTypeIndex].questNPCBodyAnimations[this.bodyAnimationIndex].sprites[this.bodyCurrentFrameNumber];
		this.bodyTransform.localPosition = this.bodyTransformOriginalLocalPosition + this.questNPCParts[this.questNPCVisualTypeIndex].questNPCBodyAnimations[this.bodyAnimationIndex].offsets[this.bodyCurrentFrameNumber];
	}

	/// <summary>
	/// False before any animation has played (index -1), or when the index falls outside the
	/// current variant's animations.
	/// </summary>
	public bool ShouldBodyLookAtPlayer()
	{
		return this.bodyAnimationIndex >= 0 && this.questNPCVisualTypeIndex < this.questNPCParts.Length && this.bodyAnimationIndex < this.questNPCParts[this.questNPCVisualTypeIndex].questNPCBodyAnimations.Length && this.questNPCParts[this.questNPCVisualTypeIndex].questNPCBodyAnimations[this.bodyAnimationIndex].shouldLookAtPlayer;
	}

	/// <summary>
	/// Requesting the animation that is already current leaves its frames alone, but a positive
	/// changeAnimationAfterTime still re-arms the timer. On a real change, the frame, loop and time
	/// counters reset and MyBodyUpdate draws the first frame at once. Playback starts only when the
	/// frame time is positive.
	/// </summary>
	public void PlayBodyAnimation(QuestNPC.QuestNPCBodyAnimationType questNPCBodyAnimation, float changeAnimationAfterTime = 0f, QuestNPC.QuestNPCBodyAnimationType questNPCNextBodyAnimation = QuestNPC.QuestNPCBodyAnimationType.Idle)
	{
		if (this.bodyAnimationIndex != (int)questNPCBodyAnimation)
		{
			this.bodyAnimationIndex = (int)questNPCBodyAnimation;
			if (this.questNPCVisualTypeIndex < this.questNPCParts.Length && this.bodyAnimationIndex < this.questNPCParts[this.questNPCVisualTypeIndex].questNPCBodyAnimations.Length)
			{
				if (this.questNPCParts[this.questNPCVisualTypeIndex].questNPCBodyAnimations[this.bodyAnimationIndex].frameRate > 0)
				{
					this.bodyTimeToStayInOneFrame = 1f / (float)this.questNPCParts[this.questNPCVisualTypeIndex].questNPCBodyAnimations[this.bodyAnimationIndex].frameRate;
				}
				else
				{
					this.bodyTimeToStayInOneFrame = 0f;
				}
			}
			this.bodyCurrentFrameNumber = 0;
			this.bodyLoopCounter = 0;
			this.bodyAnimationTime = 0f;
			// Animations without blinking force the eyelids off. Animations with blinking keep the
			// current blink state and leave it to UpdateEyeLids.
			if (this.questNPCVisualTypeIndex < this.questNPCParts.Length && this.bodyAnimationIndex < this.questNPCParts[this.questNPCVisualTypeIndex].questNPCBodyAnimations.Length && !this.questNPCParts[this.questNPCVisualTypeIndex].questNPCBodyAnimations[this.bodyAnimationIndex].useEyeLidsBlink)
			{
				this.ForceUpdateEyeLids(this.questNPCParts[this.questNPCVisualTypeIndex].questNPCBodyAnimations[this.bodyAnimationIndex].useEyeLidsBlink);
			}
			this.MyBodyUpdate();
			if (this.bodyTimeToStayInOneFrame > 0f)
			{
				this.isBodyPlaying = true;
			}
		}
		if (changeAnimationAfterTime > 0f)
		{
			this.mainAnimationChangeAnimationTime = changeAnimationAfterTime;
			this.mainAnimationChangeAnimationTimeCounter = 0f;
			this.shouldChangeMainAnimationAfterTime = true;
			// The search looks for the animation just requested, by its questNPCBodyAnimation
			// field, not for the follow-up. If that animation is missing from this variant, the
			// follow-up falls back to Idle.
			bool hasBodyAnimation = false;
			for (int i = 0; i < this.questNPCParts[this.questNPCVisualTypeIndex].questNPCBodyAnimations.Length; i++)
			{
				if (this.questNPCParts[this.questNPCVisualTypeIndex].questNPCBodyAnimations[i].questNPCBodyAnimation == questNPCBodyAnimation)
				{
					hasBodyAnimation = true;
					break;
				}
			}
			if (hasBodyAnimation)
			{
				this.questNPCNextBodyAnimation = questNPCNextBodyAnimation;
			}
			else
			{
				this.questNPCNextBodyAnimation = QuestNPC.QuestNPCBodyAnimationType.Idle;
			}
		}
	}

	/// <summary>
	/// A negative x scale mirrors the NPC to face left. currentDirection is recorded even without
	/// directionTransform, so Update stops calling this every frame.
	/// </summary>
	public void LookAtDirection(BlockDirection direction)
	{
		if (this.directionTransform != null)
		{
			if (direction == BlockDirection.Right)
			{
				this.directionTransform.localScale = this.rightDirection;
			}
			else
			{
				this.directionTransform.localScale = this.leftDirection;
			}
		}
		this.currentDirection = direction;
	}

	/// <summary>
	/// Runs as a two-phase timer. While not blinking, it counts down from eyeLidsBlinkTime; on
	/// expiry, an animation with useEyeLidsBlink shows the lids at its eyeLidsOffset for another
	/// eyeLidsBlinkTime, and any other animation just restarts the countdown. When a blink ends,
	/// the lids hide and the next blink waits a random time between the configured minimum and
	/// maximum cooldowns.
	/// </summary>
	public void UpdateEyeLids()
	{
		this.doEyeLidsBlinkCooldownCounter -= Time.deltaTime;
		if (this.doEyeLidsBlinkCooldownCounter < 0f)
		{
			if (this.isBlinking)
			{
				if (this.eyeLids != null)
				{
					this.eyeLids.SetActive(false);
				}
				this.doEyeLidsBlinkCooldownCounter = UnityEngine.Random.Range(ConfigData.doEyeLidsBlinkMinCooldown, ConfigData.doEyeLidsBlinkMaxCooldown);
				this.isBlinking = false;
			}
			else if (this.questNPCVisualTypeIndex < this.questNPCParts.Length && this.bodyAnimationIndex < this.questNPCParts[this.questNPCVisualTypeIndex].questNPCBodyAnimations.Length)
			{
				if (this.questNPCParts[this.questNPCVisualTypeIndex].questNPCBodyAnimations[this.bodyAnimationIndex].useEyeLidsBlink)
				{
					if (this.eyeLids != null)
					{
						this.eyeLids.transform.localPosition = this.questNPCParts[this.questNPCVisualTypeIndex].questNPCBodyAnimations[this.bodyAnimationIndex].eyeLidsOffset;
						this.eyeLids.SetActive(true);
					}
					this.doEyeLidsBlinkCooldownCounter = ConfigData.eyeLidsBlinkTime;
					this.isBlinking = true;
				}
				else
				{
					this.doEyeLidsBlinkCooldownCounter = ConfigData.eyeLidsBlinkTime;
				}
			}
		}
	}

	/// <summary>
	/// Sets the blink state directly and restarts the countdown from eyeLidsBlinkTime, so lids
	/// forced off stay off until that time has passed.
	/// </summary>
	public void ForceUpdateEyeLids(bool flag)
	{
		if (this.eyeLids != null)
		{
			this.eyeLids.SetActive(flag);
		}
		this.doEyeLidsBlinkCooldownCounter = ConfigData.eyeLidsBlinkTime;
		this.isBlinking = flag;
	}

	private Vector3 rightDirection = new Vector3(1f, 1f, 1f);

	private Vector3 leftDirection = new Vector3(-1f, 1f, 1f);

	/// <summary>
	/// -1 means no animation has been chosen yet, which makes the first PlayBodyAnimation request
	/// always count as a change.
	/// </summary>
	private int bodyAnimationIndex = -1;

	private BlockDirection currentDirection = BlockDirection.Right;

	private Transform myTransform;

	public QuestNPCVisualType questNPCVisualType;

	private int questNPCVisualTypeIndex;

	public QuestNPC.QuestNPCPartsArray[] questNPCParts;

	public Transform directionTransform;

	public Transform wrapperTransform;

	public Transform bodyTransform;

	private Vector2 bodyTransformOriginalLocalPosition;

	public SpriteRenderer bodySpriteRenderer;

	public GameObject eyeLids;

	public SpriteRenderer eyeLidsSpriteRenderer;

	private bool isStarted;

	private bool isBodyPlaying;

	private float bodyAnimationTime;

	private float bodyTimeToStayInOneFrame;

	private int bodyCurrentFrameNumber;

	private int bodyLoopCounter;

	private float doEyeLidsBlinkCooldownCounter;

	private bool isBlinking;

	private float mainAnimationChangeAnimationTime;

	private float mainAnimationChangeAnimationTimeCounter;

	private bool shouldChangeMainAnimationAfterTime;

	private QuestNPC.QuestNPCBodyAnimationType questNPCNextBodyAnimation;
}
