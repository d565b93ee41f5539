/*
 * A pooled trap projectile flies in a straight line with a looping fly animation. On contact it
 * switches to a one-shot hit animation, then hides itself. Activate picks the sprite set that
 * matches the shooter's block type, orients the sprite wrapper, shows the object and calls
 * StartAnimation. While flying, Update advances frames on a timer, moves the rigidbody and
 * deactivates the projectile once it is more than three map cells outside the world.
 * OnTriggerEnter2D may damage the local player and then calls HitSomething, which restarts the
 * animation as Hit; when its frames run out, Deactivate disables the object and parks it
 * off-world.
 */
using UnityEngine;

public class TrapProjectile : MonoBehaviour
{
	[System.Serializable]
	public class SpritesArray
	{
		/// <summary>
		/// Activate compares this with the shooter's block type and uses the first match; if
		/// nothing matches, element 0 is used.
		/// </summary>
		public World.BlockType blockType;
		/// <summary>
		/// Entries are looked up by their animation value, falling back to element 0 when none
		/// matches.
		/// </summary>
		public TrapProjectileAnimationsArray[] animations;
		public float moveSpeed;
		/// <summary>
		/// Applied only when the object also carries a SphereCollider.
		/// </summary>
		public float colliderRadius;
		public string helper = string.Empty; //Instructions for setting up this
	}

	[System.Serializable]
	public class TrapProjectileAnimationsArray
	{
		public TrapProjectileAnimationNames animation;
		public Sprite[] sprites;
		/// <summary>
		/// Indexed with the same frame index as sprites, so it needs at least as many entries.
		/// </summary>
		public Vector2[] offsets;
		/// <summary>
		/// When true, DirectionWrapper takes the rotation derived from the shooter's direction;
		/// otherwise its rotation is reset to zero.
		/// </summary>
		public bool lookAtDirection;
		public string helper = string.Empty; //Instructions for setting up this
		/// <summary>
		/// Frames per second: the timer grows by deltaTime times this and steps a frame at 1, so 8
		/// shows a new frame every 0.125 seconds.
		/// </summary>
		public float animationSpeed = 1f;
	}

	public enum TrapProjectileAnimationNames
	{
		Fly = 0,
		Hit = 1
	}

	//Components
	private Transform myTransform;
	private GameObject myGameObject;
	private Rigidbody2D myRigidbody2D;
	private Collider2D myCollider2D;
	private SphereCollider sphereCollider;
	private Transform spriteTransform;
	private SpriteRenderer spriteRenderer;
	private Transform directionWrapper;

	//Texture array index
	private int spritesArrayIndex; //Which element in the spritesArray array is the current chosen

	public SpritesArray[] spritesArray; //Contains the sprites for every animations
	private bool isPlaying;
	private bool isFirstActivateDone;
	
	//Animation
	private float timer;
	private int frameIndex;
	/// <summary>
	/// Used both for the sprite rotation in Activate and for choosing which axis HitSomething
	/// snaps.
	/// </summary>
	private BlockDirection shooterBlockDirection = BlockDirection.Up;

	//Interaction
	private int playerLayerInt;

	//Cache
	private Vector3 moveDirection;
	private BasicTypes.Vector2i currentMapPoint = BasicTypes.Vector2i.GetZero ();
	private TrapProjectileAnimationNames currentAnimation;
	/// <summary>
	/// StartAnimation turns this into a sorting layer name with ToString, so the enum names must
	/// exist as sorting layers.
	/// </summary>
	private BlockSortingLayerType blockSortingLayerType = BlockSortingLayerType.TrapProjectiles;
	private int animationIndex; //Which element in the animations array of the current spritesArrayIndex element is the current chosen
	private Vector3 rotationEulerAngles;
	private Vector3 tempPosition;
	private Vector3 deactivatePosition = new Vector3 (666f, 666f, 666f);

	private void Awake ()
	{
		//Get components
		this.myTransform = this.transform;
		this.myGameObject = this.gameObject;
		this.myRigidbody2D = this.myGameObject.GetComponent<Rigidbody2D> ();
		this.myCollider2D = this.myGameObject.GetComponent<Collider2D> ();
		this.sphereCollider = this.myGameObject.GetComponent<SphereCollider> ();
		// Requires a child named DirectionWrapper holding a child Sprite with a SpriteRenderer;
		// without them these lookups leave null references.
		this.directionWrapper = this.myTransform.Find ("DirectionWrapper");
		this.spriteTransform = this.directionWrapper.Find ("Sprite");
		this.spriteRenderer = this.spriteTransform.GetComponent<SpriteRenderer> ();
		// A contact counts as a player only if it is on the Default layer and also has a Player
		// component.
		this.playerLayerInt = LayerMask.NameToLayer ("Default");
	}

	private void Update ()
	{
		if (this.isPlaying) {
			//Animation
			this.timer += Time.deltaTime * this.spritesArray [spritesArrayIndex].animations [animationIndex].animationSpeed;
			
			// Only one frame advances per Update even if the timer passed several units.
			if (this.timer >= 1f) {
				this.timer = this.timer % 1f; //Remainder of the actual timer value, because the speed of the animation can be higher than 1 thus we need to keep this remainder
				this.frameIndex++;
				// Fly loops back to frame 0, while Hit ends the projectile; the return skips
				// movement after deactivation.
				if (this.frameIndex >= this.spritesArray [spritesArrayIndex].animations[animationIndex].sprites.Length) {
					if (this.currentAnimation == TrapProjectileAnimationNames.Fly) {
						this.frameIndex = 0;
					} else { //When the hit animation has finished
						this.Deactivate ();
						return;
					}
				}
				this.spriteRenderer.sprite = this.spritesArray [spritesArrayIndex].animations[animationIndex].sprites[this.frameIndex];
				this.spriteTransform.localPosition = this.spritesArray [spritesArrayIndex].animations[animationIndex].offsets[this.frameIndex];
			}

			//Move - Fly
			if (this.currentAnimation == TrapProjectileAnimationNames.Fly) {
				if (this.myRigidbody2D != null) {
					// Displacement per frame is the unit direction times moveSpeed times
					// deltaTime, e.g. speed 4 at 0.02 s moves 0.08 units.
					this.myRigidbody2D.MovePosition (this.myTransform.position + this.moveDirection * Time.deltaTime * this.spritesArray [spritesArrayIndex].moveSpeed);
				}

				//Check if to deactivate it (We're out of the world's bounds)
				this.currentMapPoint = ControllerHelper.worldController.ConvertWorldPointToMapPoint (this.myTransform.position);
				// Allows a margin of three map cells beyond each world edge before recycling.
				if (this.currentMapPoint.x < -3 || this.currentMapPoint.x > ControllerHelper.worldController.world.worldSizeX + 3
				    || this.currentMapPoint.y < -3 || this.currentMapPoint.y > ControllerHelper.worldController.world.worldSizeY + 3) {
					this.Deactivate ();
				}
			}
		}
	}

	//Start playing the animation from the beginning
	public void StartAnimation ()
	{
		if (this.spritesArray.Length > this.spritesArrayIndex) {
			if (this.spritesArray [spritesArrayIndex].animations [animationIndex].sprites.Length > 1) {
				this.isPlaying = true;
				this.timer = 0f;
				this.frameIndex = 0;
				//Reset the sprite display
				this.spriteRenderer.sprite = this.spritesArray [spritesArrayIndex].animations [animationIndex].sprites [this.frameIndex];
				this.spriteTransform.localPosition = this.spritesArray [spritesArrayIndex].animations [animationIndex].offsets [this.frameIndex];
			} else if (this.spritesArray [spritesArrayIndex].animations [animationIndex].sprites.Length == 1) { //Set static sprite
				this.isPlaying = true;
				this.timer = 0f;
				this.frameIndex = 0;
				this.spriteRenderer.sprite = this.spritesArray [spritesArrayIndex].animations [animationIndex].sprites [0];
				this.spriteTransform.localPosition = this.spritesArray [spritesArrayIndex].animations [animationIndex].offsets [0];
			}

			// Activate and HitSomething set blockSortingLayerType before calling here, so the
			// layer switches from TrapProjectiles to FrontWithAlpha on a hit.
			this.spriteRenderer.sortingLayerName = this.blockSortingLayerType.ToString ();
		}
	}

	/// <summary>
	/// Resets state from the Fly animation for a new shot; startPosition is in world space and
	/// moveDirection only needs the right direction.
	/// </summary>
	public void Activate (Vector3 startPosition, Vector3 moveDirection, BlockDirection blockDirection, World.BlockType shooterBlockType, Collider2D ignoreCollider2D)
	{
		this.blockSortingLayerType = BlockSortingLayerType.TrapProjectiles;
		this.currentAnimation = TrapProjectileAnimationNames.Fly;
		this.myTransform.position = startPosition;
		// Normalizing makes moveSpeed the only speed factor; a zero vector stays zero and the
		// projectile would not move.
		this.moveDirection = moveDirection.normalized;
		this.shooterBlockDirection = blockDirection;
		this.spritesArrayIndex = 0;
		for (int i=0; i<this.spritesArray.Length; i++) {
			if (this.spritesArray [i].blockType == shooterBlockType) {
				this.spritesArrayIndex = i;
				if (this.sphereCollider != null) {
					this.sphereCollider.radius = this.spritesArray [i].colliderRadius;
				}
				this.animationIndex = 0;
				for (int i2=0; i2<this.spritesArray[i].animations.Length; i2++) {
					if (this.spritesArray [i].animations [i2].animation == this.currentAnimation) {
						this.animationIndex = i2;
						break;
					}									   
				}
				this.rotationEulerAngles = Vector3.zero;
				// Rotation is counterclockwise in 90 degree steps: Up 0, Left 90, Down 180, Right
				// 270.
				switch (this.shooterBlockDirection) {
				case BlockDirection.Up:
					this.rotationEulerAngles.x = 0f;
					this.rotationEulerAngles.y = 0f;
					this.rotationEulerAngles.z = 0f;
					break;
				case BlockDirection.Left:
					this.rotationEulerAngles.x = 0f;
					this.rotationEulerAngles.y = 0f;
					this.rotationEulerAngles.z = 90f;
					break;
				case BlockDirection.Down:
					this.rotationEulerAngles.x = 0f;
					this.rotationEulerAngles.y = 0f;
					this.rotationEulerAngles.z = 180f;
					break;
				case BlockDirection.Right:
					this.rotationEulerAngles.x = 0f;
					this.rotationEulerAngles.y = 0f;
					this.rotationEulerAngles.z = 270f;
					break;
				}
				if (spritesArray [i].animations [animationIndex].lookAtDirection) {
					this.directionWrapper.eulerAngles = this.rotationEulerAngles;
				} else {
					this.directionWrapper.eulerAngles = Vector3.zero;
				}
				break;
			}
		}
		// The object is enabled before StartAnimation so the first frame is set on an active
		// renderer.
		this.myGameObject.SetActive (true);
		this.StartAnimation ();
		if (this.myCollider2D != null && ignoreCollider2D != null) {
			Physics2D.IgnoreCollision (this.myCollider2D, ignoreCollider2D); //Avoid collidding with what it spawned
		}
		if (!this.isFirstActivateDone) {
			this.isFirstActivateDone = true;
		}
	}

	/// <summary>
	/// True from StartAnimation until Deactivate, including while the hit animation plays.
	/// </summary>
	public bool IsActive ()
	{
		return this.isPlaying;
	}

	/// <summary>
	/// Parking at a fixed far position keeps the disabled instance away from anything in the world.
	/// </summary>
	private void Deactivate ()
	{
		this.myGameObject.SetActive (false);
		this.myTransform.position = this.deactivatePosition;
		this.isPlaying = false;
	}

	private void OnTriggerEnter2D (Collider2D other)
	{
		// Only a flying projectile reacts, so each shot can hit at most once.
		if (this.currentAnimation == TrapProjectileAnimationNames.Fly) {
			//Player
			if (other.gameObject.layer == this.playerLayerInt && other.gameObject.GetComponent<Player> () != null) {
				//Damage player if necessary
				if (other.gameObject.GetComponent<Player> ().GetIsLocalPlayer ()
				    && other.gameObject.GetComponent<Player> ().CanGiveAIEnemyDamageByTimeCounter ()) {
					// The damage type comes from the block type of the chosen sprite set.
					other.gameObject.GetComponent<Player> ().HitPlayer (this.spritesArray [this.spritesArrayIndex].blockType);
					other.gameObject.GetComponent<Player> ().AIEnemyTouchKnockbackHelper (this.myTransform.position, AIDamageModelType.TouchKnockbackWeak);
				} else {
					// A remote player, or a player still under the damage cooldown, lets the
					// projectile pass and keep flying; any non-player collider ends the flight.
					return;
				}
			}
			//Done
			this.HitSomething ();
		}
	}

	//Set the Hit animation and make sure it cannot hit anything anymore
	private void HitSomething ()
	{
		this.blockSortingLayerType = BlockSortingLayerType.FrontWithAlpha;
		this.currentAnimation = TrapProjectileAnimationNames.Hit;
		// If no Hit animation exists, element 0 plays once and then deactivates, because
		// currentAnimation is already Hit.
		this.animationIndex = 0;
		for (int i2=0; i2<this.spritesArray[this.spritesArrayIndex].animations.Length; i2++) {
			if (this.spritesArray [this.spritesArrayIndex].animations [i2].animation == this.currentAnimation) {
				this.animationIndex = i2;
				break;
			}									   
		}
		if (this.spritesArray [spritesArrayIndex].animations [animationIndex].lookAtDirection) {
			this.directionWrapper.eulerAngles = this.rotationEulerAngles;
		} else {
			this.directionWrapper.eulerAngles = Vector3.zero;
		}
		//StartAnimation () checks the sortingLayerName
		this.StartAnimation ();
		// Volume or falloff is driven by the distance to the local player.
		ControllerHelper.audioManager.PlaySFX (AudioManager.SoundType.GotHitFromBlock, this.spritesArray [this.spritesArrayIndex].blockType, Functions.GetDistanceFromLocalPlayer (this.myTransform));

		//Make sure the hitted animation is strict horizontal or vertical, depending on what's getting hit
		//We only make it strict horizontal or vertical once because we won't move and turn again
		this.tempPosition = this.myTransform.position;
		if (this.shooterBlockDirection == BlockDirection.Up || this.shooterBlockDirection == BlockDirection.Down) {
			// Truncates to two decimals: 3.4567 becomes 345.67, then 345, then 3.45; negatives
			// truncate toward zero, giving -3.45.
			this.tempPosition.y = (int)(this.tempPosition.y * 100f) / 100f;
			this.myTransform.position = this.tempPosition;
		} else {
			// Left or Right shooters snap x instead, on the same two-decimal rule.
			this.tempPosition.x = (int)(this.tempPosition.x * 100f) / 100f;
			this.myTransform.position = this.tempPosition;
		}
	}
}
