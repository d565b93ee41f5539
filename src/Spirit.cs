/*
 * Drives a flying spirit or falling snowflake attached to a parent object. MyStart sets it going.
 * Each frame it then animates the sprite, moves the parent along waypoints added through
 * UpdateTargetPosition, sways snowflakes sideways and scales the audio volume. Spirits steer
 * toward each waypoint by rotating the parent and advance to the next point on arrival. Snowflakes
 * move straight at their single current target. This component sits on a child: the parent carries
 * position and heading, and the child carries sprite, facing, sway and pooled hit effects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Spirit : MonoBehaviour
{
	/// <summary>
	/// Caches the parent, because all movement, distance and destruction act on the parent rather
	/// than on this child.
	/// </summary>
	private void Awake()
	{
		this.myTransform = base.transform;
		this.parentTransform = this.myTransform.parent;
	}

	/// <summary>
	/// Must be called before anything happens, since Update does nothing until isStarted is set at
	/// the end. It plays the appear effects and builds a pool of hitEffectsAmount inactive hit
	/// effects.
	/// </summary>
	public void MyStart(WorldRandomEventType worldRandomEventType)
	{
		this.worldRandomEventType = worldRandomEventType;
		this.spriteRenderer = this.myTransform.GetComponent<SpriteRenderer>();
		this.StartAnimation();
		if (this.appearParticleSystemPrefab != null)
		{
			UnityEngine.Object.Instantiate<GameObject>(this.appearParticleSystemPrefab, this.myTransform.position, this.appearParticleSystemPrefab.transform.rotation);
		}
		if (this.appearSoundType != AudioManager.SoundType.None)
		{
			ControllerHelper.audioManager.PlaySFX(this.appearSoundType, Functions.GetDistanceFromLocalPlayer(this.parentTransform), -1);
		}
		// The pool array is always allocated. Its slots stay null when there is no prefab, and
		// DoTakeHitEffect skips null slots.
		this.hitEffectAnimations = new HitEffectAnimation[this.hitEffectsAmount];
		if (this.hitEffectPrefab != null)
		{
			for (int i = 0; i < this.hitEffectAnimations.Length; i++)
			{
				this.hitEffectAnimations[i] = UnityEngine.Object.Instantiate<GameObject>(this.hitEffectPrefab, this.myTransform.position, this.hitEffectPrefab.transform.rotation).GetComponent<HitEffectAnimation>();
				this.hitEffectAnimations[i].gameObject.SetActive(false);
			}
		}
		this.isStarted = true;
	}

	private void Update()
	{
		if (this.isStarted)
		{
			this.UpdateAnimation();
			this.UpdatePosition();
			this.UpdateXOffset();
			this.UpdateAudio();
		}
	}

	/// <summary>
	/// With two or more sprites, it loops from frame 0. With exactly one, it shows that sprite
	/// without animating. With none, it leaves the renderer as it is.
	/// </summary>
	public void StartAnimation()
	{
		if (this.sprites != null)
		{
			if (this.sprites.Length > 1)
			{
				this.isPlaying = true;
				this.timer = 0f;
				this.frameIndex = 0;
				this.spriteRenderer.sprite = this.sprites[this.frameIndex];
				return;
			}
			if (this.sprites.Length == 1)
			{
				this.spriteRenderer.sprite = this.sprites[0];
			}
		}
	}

	/// <summary>
	/// Appends waypoints to the path. Only the first call that leaves the path non-empty picks a
	/// target: index 1 when there are at least two points, otherwise index 0. Spirits also turn the
	/// parent to face that target, but snowflakes do not.
	/// </summary>
	public void UpdateTargetPosition(List<BasicTypes.Vector2i> mapPoints)
	{
		if (mapPoints != null)
		{
			for (int i = 0; i < mapPoints.Count; i++)
			{
				this.targetMapPoints.Add(mapPoints[i]);
			}
		}
		if (this.targetIndex < 0 && this.targetMapPoints.Count > 0)
		{
			if (this.targetMapPoints.Count > 1)
			{
				this.targetIndex = 1;
				this.targetPosition = ControllerHelper.worldController.ConvertMapPointToWorldPoint(this.targetMapPoints[this.targetIndex]);
				if (this.worldRandomEventType != WorldRandomEventType.XmasSnowflakes)
				{
					this.parentTransform.LookAt(ControllerHelper.worldController.ConvertMapPointToWorldPoint(this.targetMapPoints[this.targetIndex]));
					return;
				}
			}
			else
			{
				this.targetIndex = 0;
				this.targetPosition = ControllerHelper.worldController.ConvertMapPointToWorldPoint(this.targetMapPoints[this.targetIndex]);
				if (this.worldRandomEventType != WorldRandomEventType.XmasSnowflakes)
				{
					this.parentTransform.LookAt(ControllerHelper.worldController.ConvertMapPointToWorldPoint(this.targetMapPoints[this.targetIndex]));
				}
			}
		}
	}

	/// <summary>
	/// animationSpeed is in frames per second. At speed 10 and a deltaTime of 0.016, timer gains
	/// 0.16 per frame and changes sprite about every seventh frame. Only one frame is advanced per
	/// update, even if timer has passed 2.
	/// </summary>
	private void UpdateAnimation()
	{
		if (this.isPlaying)
		{
			this.timer += Time.deltaTime * this.animationSpeed;
			if (this.timer >= 1f)
			{
				this.timer %= 1f;
				this.frameIndex++;
				if (this.frameIndex >= this.sprites.Length)
				{
					this.frameIndex = 0;
				}
				this.spriteRenderer.sprite = this.sprites[this.frameIndex];
			}
		}
	}

	private void UpdatePosition()
	{
		// Within 0.15 units counts as arrival at the current target.
		if (Vector3.Distance(this.parentTransform.position, this.targetPosition) > 0.15f)
		{
			if (this.worldRandomEventType == WorldRandomEventType.XmasSnowflakes)
			{
				this.parentTransform.Translate((this.targetPosition - this.parentTransform.position).normalized * ConfigData.snowflakeFallSpeed * Time.deltaTime, Space.World);
				return;
			}
			// Turns by the angle to the target, with its sign taken from rotationDirection, which
			// was set from the cross product when this target was chosen. The rotation is about
			// world Z, so movement stays in the XY plane.
			this.angle = Vector3.Angle(this.parentTransform.forward.normalized, (this.targetPosition - this.parentTransform.position).normalized);
			this.angle *= this.rotationDirection;
			this.parentTransform.Rotate(Vector3.forward, this.angle * ConfigData.spiritRotationSpeed * Time.deltaTime, Space.World);
			// Points the child along +Z, undoing the parent's rotation so the sprite stays upright
			// while the parent turns.
			this.myTransform.LookAt(this.myTransform.position + new Vector3(0f, 0f, 1f));
			// Mirrors the sprite through its X scale, so it faces right when the target is at or
			// to the right of the parent.
			if (this.targetPosition.x >= this.parentTransform.position.x)
			{
				this.myTransform.localScale = this.rightFacingScale;
			}
			else
			{
				this.myTransform.localScale = this.leftFacingScale;
			}
			this.parentTransform.Translate(this.parentTransform.forward.normalized * ConfigData.spiritMoveSpeed * Time.deltaTime, Space.World);
			this.wantedPosition = this.parentTransform.position;
			// Flattens Z back to 0 after moving along the turned forward vector.
			this.wantedPosition.z = 0f;
			this.parentTransform.position = this.wantedPosition;
			return;
		}
		// On arrival, spirits move to the next waypoint, if any remain. A negative cross-product Z
		// means the target lies clockwise, so the turn direction becomes -1. Snowflakes never
		// advance here.
		if (this.worldRandomEventType != WorldRandomEventType.XmasSnowflakes && this.targetIndex < this.targetMapPoints.Count - 1)
		{
			this.targetIndex++;
			this.targetPosition = ControllerHelper.worldController.ConvertMapPointToWorldPoint(this.targetMapPoints[this.targetIndex]);
			this.angle = Vector3.Angle(this.parentTransform.forward.normalized, (this.targetPosition - this.parentTransform.position).normalized);
			this.cross = Vector3.Cross(this.parentTransform.forward.normalized, (this.targetPosition - this.parentTransform.position).normalized);
			if (this.cross.z < 0f)
			{
				this.angle = -this.angle;
				this.rotationDirection = -1;
				return;
			}
			this.rotationDirection = 1;
		}
	}

	private void UpdateXOffset()
	{
		if (this.worldRandomEventType == WorldRandomEventType.XmasSnowflakes && this.myTransform != null)
		{
			this.xOffsetPosition = Vector3.zero;
			this.xOffsetLerpValue += Time.deltaTime * this.xOffsetSpeed * UnityEngine.Random.Range(0.5f, 1f);
			// Maps the phase to one sine cycle, rescaled to 0..1 and then to -0.12..0.12. The
			// starting phase 0.5 gives sin(π) = 0, so x is 0. Phase 0.75 gives -1, so x is -0.12.
			// The phase gain is randomised between 0.5 and 1 times the speed on every frame.
			this.xOffsetPosition.x = this.xOffsetPosition.x + Mathf.Lerp(this.xOffsetLeft, this.xOffsetRight, (Mathf.Sin(Mathf.Lerp(0f, 6.2831855f, this.xOffsetLerpValue)) + 1f) * 0.5f);
			// Mathf.Lerp clamps the phase, so a value just past 1 gives the same offset as 1
			// before it wraps to 0.
			if (this.xOffsetLerpValue > 1f)
			{
				this.xOffsetLerpValue = 0f;
			}
			this.myTransform.transform.localPosition = this.xOffsetPosition;
		}
	}

	/// <summary>
	/// Volume is the spirit volume setting times the SFX volume times a distance falloff from the
	/// local player.
	/// </summary>
	public void UpdateAudio()
	{
		if (this.spiritAudioSource != null)
		{
			this.spiritAudioSource.volume = ControllerHelper.audioManager.spiritVolume * ConfigData.sfxVolume * Functions.GetFake3DVolumeFactorByDistance(Functions.GetDistanceFromLocalPlayer(this.parentTransform.position));
		}
	}

	/// <summary>
	/// Plays only the disappear effects and sounds; it destroys nothing.
	/// </summary>
	public void DoDestroyParticle(bool playDyingAudio)
	{
		if (this.disappearParticleSystemPrefab != null)
		{
			UnityEngine.Object.Instantiate<GameObject>(this.disappearParticleSystemPrefab, this.myTransform.position, this.disappearParticleSystemPrefab.transform.rotation);
		}
		if (this.disappearSoundType != AudioManager.SoundType.None)
		{
			ControllerHelper.audioManager.PlaySFX(this.disappearSoundType, Functions.GetDistanceFromLocalPlayer(this.parentTransform), -1);
		}
		if (playDyingAudio && this.worldRandomEventType == WorldRandomEventType.XmasSnowflakes)
		{
			ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.XmasSnowflakeDying, Functions.GetDistanceFromLocalPlayer(this.parentTransform), -1);
		}
	}

	public BasicTypes.Vector2i GetCurrentMapPoint()
	{
		return ControllerHelper.worldController.ConvertWorldPointToMapPoint(this.parentTransform.position);
	}

	public Vector3 GetPosition()
	{
		return this.parentTransform.position;
	}

	public void DoTakeHitEffect(World.BlockType topArmBlockType)
	{
		if (this.hitEffectAnimations != null)
		{
			// Round-robin over the pool. Because the index starts at -1, the first hit uses slot 0
			// and the next uses slot 1 before wrapping. Each effect is jittered by up to 0.04 on X
			// and Y.
			this.hitEffectAnimationsIndex++;
			this.hitEffectAnimationsIndex %= this.hitEffectAnimations.Length;
			if (this.hitEffectAnimations[this.hitEffectAnimationsIndex] != null)
			{
				Vector3 position = this.myTransform.position;
				position.x += UnityEngine.Random.Range(-0.04f, 0.04f);
				position.y += UnityEngine.Random.Range(-0.04f, 0.04f);
				this.hitEffectAnimations[this.hitEffectAnimationsIndex].Activate(position, true);
			}
		}
		ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.BlockTakeHitExtraAudio, topArmBlockType, Functions.GetDistanceFromLocalPlayer(this.myTransform), -1);
		ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.GotHitFromOtherPlayer, Functions.GetDistanceFromLocalPlayer(this.myTransform), -1);
	}

	public WorldRandomEventType GetWorldRandomEventType()
	{
		return this.worldRandomEventType;
	}

	public void ForceUpdatePosition(Vector3 newPosition)
	{
		this.parentTransform.position = newPosition;
	}

	/// <summary>
	/// Destroying the parent also destroys this child along with it.
	/// </summary>
	public void Destroy()
	{
		if (this.parentTransform != null)
		{
			UnityEngine.Object.Destroy(this.parentTransform.gameObject);
		}
	}

	/// <summary>
	/// Pooled hit effects were instantiated without a parent, so they are not destroyed with the
	/// spirit and must be removed here.
	/// </summary>
	private void OnDestroy()
	{
		if (this.hitEffectAnimations != null && this.hitEffectAnimations.Length > 0)
		{
			for (int i = 0; i < this.hitEffectAnimations.Length; i++)
			{
				if (this.hitEffectAnimations[i] != null && this.hitEffectAnimations[i].gameObject != null)
				{
					UnityEngine.Object.Destroy(this.hitEffectAnimations[i].gameObject);
				}
			}
		}
	}

	private Transform myTransform;

	private Transform parentTransform;

	private SpriteRenderer spriteRenderer;

	public Sprite[] sprites;

	private bool isPlaying;

	private float timer;

	private int frameIndex;

	public float animationSpeed = 1f;

	private float angle;

	private Vector3 cross;

	private List<BasicTypes.Vector2i> targetMapPoints = new List<BasicTypes.Vector2i>();

	/// <summary>
	/// Index of the waypoint currently targeted. It is -1 until UpdateTargetPosition first receives
	/// a point.
	/// </summary>
	private int targetIndex = -1;

	private int rotationDirection = 1;

	private Vector3 targetPosition;

	private Vector3 rightFacingScale = new Vector3(1f, 1f, 1f);

	private Vector3 leftFacingScale = new Vector3(-1f, 1f, 1f);

	private Vector3 wantedPosition;

	public GameObject appearParticleSystemPrefab;

	public GameObject disappearParticleSystemPrefab;

	public GameObject hitEffectPrefab;

	private HitEffectAnimation[] hitEffectAnimations;

	private int hitEffectsAmount = 2;

	private int hitEffectAnimationsIndex = -1;

	public AudioSource spiritAudioSource;

	public AudioManager.SoundType appearSoundType;

	public AudioManager.SoundType disappearSoundType;

	private WorldRandomEventType worldRandomEventType = WorldRandomEventType.HalloweenSpirits;

	public bool useXOffsetTween;

	private float xOffsetSpeed = 0.5f;

	/// <summary>
	/// Starting at 0.5 puts the sway at its centre, x = 0.
	/// </summary>
	private float xOffsetLerpValue = 0.5f;

	private float xOffsetLeft = -0.12f;

	private float xOffsetRight = 0.12f;

	private Vector3 xOffsetPosition;

	private bool isStarted;
}
