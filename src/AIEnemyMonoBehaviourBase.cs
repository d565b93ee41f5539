using UnityEngine;

public class AIEnemyMonoBehaviourBase : MonoBehaviour
{
	protected Transform myTransform;
	protected GameObject myGameObject;
	protected Collider2D myCollider;
	
	protected AIBase aiBase;
	
	protected AIEnemyAnimator aiEnemyAnimator;
	
	protected AIEnemyAnimationAnimationNames currentAnimation;
	protected AIEnemyAnimationAnimationNames defaultAnimation;
	
	public enum AIEnemyLookDirectionType
	{
		None = 0,
		MoveFlipHorizontal,
		MoveFlipVertical,
		LookAtPlayerHorizontal,
		LookAtPlayerVertical,
		LookAtPlayerBoth,
		MoveFlipBoth,
		RotationFlipHorizontal,
		RotationFlipVertical
	};
	public AIEnemyLookDirectionType lookDirectionType;
	private AIEnemyLookDirectionType originalLookDirectionType;
	protected delegate void LookDirectionDelegate(); // delegate type	
	protected LookDirectionDelegate lookDirectionFunction;
	private Transform directionWrapperTransform;
	private Vector3 tempDirectionScale = new Vector3(1f, 1f, 1f);
	private Vector3 tempDirectionEulerAngles = new Vector3(0f, 0f, 0f);
	
	private AIDamageModelType damageType;
	private delegate void DamageDelegate(); // delegate type	
	private DamageDelegate damageFunction;
	
	private Vector3 direction;
	
	private Vector3 wantedPosition;
	protected Vector3 serverAccuratePosition;
	protected Vector3 wantedAccuratePosition;
	private bool setTempBackTo = false;
	private bool tempIsBehind = false;
	private float tempTotalMoveDistance;
	private Vector3 tempPosition;
	private float tempVelocityX;
	private float tempVelocityY;
	private float tempDistance;
	private float speedCorrection = 1.0f;
	private float originalSpeedCorrection = 1.0f;
	private float maxSpeedCorrectionAdd = 0.2f;
	private float distanceWhenSpeedCorrectIsMax = 0.2f;
	private float maxDistanceTooFar = 0.3f;
	private int tooFarAwayCounter = 0;
	private int maxTooFarAwayCount = 3;
	
	private const float aiEnemyShaderMultiplierValue = 3.0f;
	
	private GameObject[] spriteGameObjects;
	private SpriteRenderer[] spriteRenderers;
	public bool shouldUseHueSatBrightTakeHit = true;
	private Color normalColor = new Color(33.0f / 99.0f, 33.0f / 99.0f, 33.0f / 99.0f, 1.0f);
	private Color takeHitHighColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	[Range(0.0f, 1.0f)] // UI slider range
	public float takeHitMaxColor = 1.0f;
	private Color currentColor;
	private bool isTakeHitOn = false;
	private float cooldownTimeToChangeColorTakeHitNotStunned = 0.0625f;
	private float cooldownCounterToChangeColorTakeHitNotStunned = 0.0f;
	private int takeHitNotStunnedChangeColorCounter = 0;
	
	private float doDamageCooldownTime = 1.0f;
	private float doDamageCooldownCounter = 0.0f;
	
	private bool isActive = false;
	
	protected bool isWaitingForAnimation = false;
	protected bool isWaitingForVisual = false;
	
	private Vector3 deactivatePosition = new Vector3(666.0f, 666.0f, 666.0f);
	
	private bool showGizmos = true;
	
	private void Awake()
	{
		AwakeHelper();
	}
	
	public void AwakeHelper()
	{
		myTransform = transform;
		myGameObject = gameObject;
		directionWrapperTransform = myTransform.Find(ConfigData.aiEnemyDirectionWrapper);
		myCollider = myTransform.GetComponent<Collider2D>();
	}
	
	private bool isStarted = false;
	private void Start() // this is called after Awake
	{
		if(!isStarted)
		{
			MyStart();
		}
	}
	
	private void MyStart()
	{
		takeHitHighColor.r = Mathf.Lerp(normalColor.r, 1f, takeHitMaxColor);
		takeHitHighColor.g = takeHitHighColor.r;
		takeHitHighColor.b = takeHitHighColor.r;
		
		aiEnemyAnimator = myTransform.GetComponent<AIEnemyAnimator>();
		
		originalLookDirectionType = lookDirectionType;
		SetLookDirectionType(lookDirectionType);
		
		SetDamageType(aiBase.GetCurrentAIDamageModelType());
		
		InitSpriteRenderers();
		
		Init();
	}
	
	public void ActivateAIEnemy()
	{
		isActive = true;
		
		Init();
	}
	
	public void DeactivateAIEnemy()
	{
		if(!isStarted)
		{
			MyStart();
		}
		
		isActive = false;
		
		// Reset AIEnemyAnimator, so it plays the next animation from the beginning
		aiEnemyAnimator.Play(AIEnemyAnimationAnimationNames.Idle, 0f, 0f, 0f, 0);
		
		// Deactivate current game object
		myGameObject.SetActive(false);
		
		// Move away from sight
		myTransform.position = deactivatePosition;
		
		aiBase = null;
		
		tempDirectionScale = new Vector3(1f, 1f, 1f);
		tempDirectionEulerAngles = new Vector3(0f, 0f, 0f);
		
		direction = Vector3.zero;
		
		// reset speedCorrection
		speedCorrection = 1f;
		
		// reset accurate position stuff
		wantedPosition = Vector3.zero;
		serverAccuratePosition = Vector3.zero;
		wantedAccuratePosition = Vector3.zero;
		setTempBackTo = false;
		tempIsBehind = false;
		tempTotalMoveDistance = 0f;
		tempPosition = Vector3.zero;
		tempVelocityX = 0f;
		tempVelocityY = 0f;
		tempDistance = 0f;
		
		// Set current animation to None, so when it is Activated again it works
		currentAnimation = AIEnemyAnimationAnimationNames.None;
		
		ResetTouchDamageTimeCounters();
		
		// reset color
		currentColor.r = -1f;
		currentColor.g = -1f;
		currentColor.b = -1f;
		isTakeHitOn = false;
		cooldownTimeToChangeColorTakeHitNotStunned = 0.0625f;
		cooldownCounterToChangeColorTakeHitNotStunned = 0.0f;
		takeHitNotStunnedChangeColorCounter = 0;
		
		isWaitingForAnimation = false;
		isWaitingForVisual = false;
		
		DeactivateAIEnemyHelper();
	}
	
	protected virtual void DeactivateAIEnemyHelper()
	{
		// overwrite this
	}
	
	protected virtual void Init()
	{
		PlayAnimation(currentAnimation);
	}
	
	public void InitSpriteRenderers()
	{
		spriteGameObjects = new GameObject[1];
		
		if( directionWrapperTransform.Find("BodySprite") != null )
		{
			spriteGameObjects[0] = directionWrapperTransform.Find("BodySprite").gameObject;
		}
		
		if(shouldUseHueSatBrightTakeHit)
		{
			spriteRenderers = new SpriteRenderer[1];
			
			if(spriteGameObjects[0] != null)
			{
				spriteRenderers[0] = spriteGameObjects[0].GetComponent<SpriteRenderer>();
			}
			
			SetColor(normalColor);
		}
	}
	
	public virtual void StartWaitingForVisual()
	{
		isWaitingForVisual = true;
		
		if(spriteGameObjects != null)
		{
			for(int i = 0; i < spriteGameObjects.Length; i++)
			{
				if(spriteGameObjects[i] != null)
				{
					spriteGameObjects[i].SetActive(false);
				}
			}
		}
		
		if(myCollider != null)
		{
			myCollider.enabled = false;
		}
	}
	
	public virtual void EndWaitingForVisual()
	{
		isWaitingForVisual = false;
		
		if(spriteGameObjects != null)
		{
			for(int i = 0; i < spriteGameObjects.Length; i++)
			{
				if(spriteGameObjects[i] != null)
				{
					spriteGameObjects[i].SetActive(true);
				}
			}
		}
		
		if(myCollider != null)
		{
			myCollider.enabled = true;
		}
	}
	
	public virtual void StartWaitingForAnimation()
	{
		isWaitingForAnimation = true;
	}
	
	public virtual void EndWaitingForAnimation()
	{
		isWaitingForAnimation = false;
	}
	
	private void Update()
	{
		UpdateIsWaitingForParentAnimation();
		UpdateIsWaitingForVisual();
		
		// check if we should update aibase
		if(aiBase != null)
		{
			if(aiBase.IsAlive())
			{
				tempPosition = myTransform.position;
				
				aiBase.Update (ControllerHelper.worldController.world, Time.deltaTime * speedCorrection);
				
				if(aiBase != null)
				{
					if(aiBase.IsAlive())
					{
						wantedPosition.x = aiBase.GetX() * ConfigData.tileSizeX;
						wantedPosition.y = aiBase.GetY() * ConfigData.tileSizeY;
						
						myTransform.position = wantedPosition;
						
						direction = myTransform.position - tempPosition;
						
						DoTouchDamageFromUpdateHelper();
					}
				}
			}
		}
		
		TakeHitHelper();
		
		MyUpdate();
		
		if(!isActive)			// to be sure AIEnemies that are not in use are disabled
		{
			if(myGameObject.activeSelf)
			{
				if(aiBase != null)
				{
					ControllerHelper.worldController.DestroyAIEnemy(aiBase.GetID());
				}
			}
		}
	}
	
	protected virtual void UpdateIsWaitingForParentAnimation()
	{
		// overwrite this
	}
	
	protected virtual void UpdateIsWaitingForVisual()
	{
		// overwrite this
	}
	
	protected virtual void MyUpdate()
	{
		// overwrite this
	}
	
	public virtual void UpdateAccurateMapPoint(Vector2 accurateMapPoint, double diffSeconds, float[] parameters)
	{
		// show the right position on map
		serverAccuratePosition.x = accurateMapPoint.x * ConfigData.tileSizeX;
		serverAccuratePosition.y = accurateMapPoint.y * ConfigData.tileSizeY;
		
		// check if we should update aibase
		if(aiBase != null)
		{
			if(aiBase.IsAlive())
			{
				UpdateAccurateMapPointSetValues(accurateMapPoint, diffSeconds, parameters);
				
				aiBase.Update (ControllerHelper.worldController.world, diffSeconds);
				
				if(aiBase != null)	// null when destroyed
				{														
					if(aiBase.IsAlive())
					{
						accurateMapPoint.x = aiBase.GetX();
						accurateMapPoint.y = aiBase.GetY();
						
						wantedAccuratePosition.x = accurateMapPoint.x * ConfigData.tileSizeX;
						wantedAccuratePosition.y = accurateMapPoint.y * ConfigData.tileSizeY;
						
						// Check if other player is behind
						if(aiBase.IsAnotherAIBehind(tempTotalMoveDistance))
						{
							tempIsBehind = true;
							tempDistance = aiBase.GetTotalMoveDistance() - tempTotalMoveDistance;
						}
						else
						{
							tempIsBehind = false;
							tempDistance = tempTotalMoveDistance - aiBase.GetTotalMoveDistance();
						}
						
						// If too far away, just move on the right position
						if(tempDistance > maxDistanceTooFar)
						{
							if(tooFarAwayCounter >= maxTooFarAwayCount)
							{
								myTransform.position = wantedAccuratePosition;
								tooFarAwayCounter = 0;
								setTempBackTo = false;
							}
							else
							{
								tooFarAwayCounter++;
							}
						}
						else
						{
							tooFarAwayCounter = 0;
						}
						
						if(setTempBackTo)
						{
							if(tempIsBehind)
							{
								speedCorrection = originalSpeedCorrection + Mathf.Lerp(0.0f, maxSpeedCorrectionAdd, tempDistance / distanceWhenSpeedCorrectIsMax);
							}
							else
							{
								speedCorrection = originalSpeedCorrection - Mathf.Lerp(0.0f, maxSpeedCorrectionAdd, tempDistance / distanceWhenSpeedCorrectIsMax);
							}
						
							UpdateAccurateMapPointSetValuesBack();
						}
					}
				}
			}
		}
	}
	
	protected virtual void UpdateAccurateMapPointSetValuesBack()
	{
		aiBase.SetPosition(tempPosition.x, tempPosition.y);
		aiBase.SetVelocity(tempVelocityX, tempVelocityY);
		aiBase.SetTotalMoveDistance(tempTotalMoveDistance);
	}
	
	protected virtual void UpdateAccurateMapPointSetValues(Vector2 accurateMapPoint, double diffSeconds, float[] parameters)
	{
		setTempBackTo = true;
		tempTotalMoveDistance = aiBase.GetTotalMoveDistance();
		tempPosition.x = aiBase.GetX();
		tempPosition.y = aiBase.GetY();
		tempVelocityX = aiBase.GetVelocityX();
		tempVelocityY = aiBase.GetVelocityY();
		
		// set values to those the server says
		aiBase.SetPosition(accurateMapPoint.x, accurateMapPoint.y);
		
		if(parameters != null)
		{
			if(parameters.Length > 1)
			{
				aiBase.SetVelocity(parameters[0], parameters[1]);
			}
			
			if(parameters.Length > 2)
			{
				aiBase.SetTotalMoveDistance(parameters[2]);
			}
		}
	}
	
	public void SetAIBase(AIBase newAIBase)
	{
		aiBase = newAIBase;
		
		wantedPosition.x = aiBase.GetX() * ConfigData.tileSizeX;
		wantedPosition.y = aiBase.GetY() * ConfigData.tileSizeY;
		
		myTransform.position = wantedPosition;
	}
	
	public AIBase GetAIBase()
	{
		return aiBase;
	}
	
	public virtual void BehaviorChanged()
	{
		SetDamageType(aiBase.GetCurrentAIDamageModelType());
	}
	
	private void SetLookDirectionType(AIEnemyLookDirectionType lookDirectionType)
	{
		this.lookDirectionType = lookDirectionType;
		
		switch (this.lookDirectionType)
		{
		case AIEnemyLookDirectionType.MoveFlipHorizontal:
			lookDirectionFunction = MoveFlipHorizontal;
			break;
		case AIEnemyLookDirectionType.MoveFlipVertical:
			lookDirectionFunction = MoveFlipVertical;
			break;
		case AIEnemyLookDirectionType.LookAtPlayerHorizontal:
			lookDirectionFunction = LookAtPlayerHorizontal;
			break;
		case AIEnemyLookDirectionType.LookAtPlayerVertical:
			lookDirectionFunction = LookAtPlayerVertical;
			break;
		case AIEnemyLookDirectionType.LookAtPlayerBoth:
			lookDirectionFunction = LookAtPlayerBoth;
			break;
		case AIEnemyLookDirectionType.MoveFlipBoth:
			lookDirectionFunction = MoveFlipBoth;
			break;
		case AIEnemyLookDirectionType.RotationFlipHorizontal:
			lookDirectionFunction = RotationFlipHorizontal;
			break;
		case AIEnemyLookDirectionType.RotationFlipVertical:
			lookDirectionFunction = RotationFlipVertical;
			break;
		default:
			lookDirectionFunction = null;
			break;
		}
	}
	
	private void ResetLookDirectionTypeToOriginal()
	{
		SetLookDirectionType(originalLookDirectionType);
	}
	
	public void MoveFlipHorizontal() // use in delegate
	{
		if(direction.x >= 0f)
		{
			FlipToRight();
		}
		else
		{
			FlipToLeft();
		}
	}
	
	public void MoveFlipVertical() // use in delegate
	{
		if(direction.y >= 0f)
		{
			FlipToUp();
		}
		else
		{
			FlipToDown();
		}
	}
	
	public void MoveFlipBoth() // use in delegate
	{
		MoveFlipHorizontal();
		MoveFlipVertical();
	}
	
	public void RotationFlipHorizontal() // use in delegate
	{
		if(direction.x >= 0f)
		{
			RotationFlipToRight();
		}
		else
		{
			RotationFlipToLeft();
		}
	}
	
	public void RotationFlipVertical() // use in delegate
	{
		if(direction.y >= 0f)
		{
			RotationFlipToUp();
		}
		else
		{
			RotationFlipToDown();
		}
	}
	
	public void LookAtPlayerHorizontal() // use in delegate
	{
		if(ControllerHelper.worldController.player != null)
		{
			if(myTransform.position.x < ControllerHelper.worldController.player.currentPlayerPosition.x)
			{
				FlipToRight();
			}
			else
			{
				FlipToLeft();
			}
		}
	}
	
	public void LookAtPlayerVertical() // use in delegate
	{
		if(ControllerHelper.worldController.player != null)
		{
			if(myTransform.position.y < ControllerHelper.worldController.player.currentPlayerPosition.y)
			{
				FlipToUp();
			}
			else
			{
				FlipToDown();
			}
		}
	}
	
	public void LookAtPlayerBoth() // use in delegate
	{
		LookAtPlayerHorizontal();
		LookAtPlayerVertical();
	}
	
	public void FlipToLeft()
	{
		if(directionWrapperTransform.localScale.x > 0f)
		{
			tempDirectionScale.x = -directionWrapperTransform.localScale.x;
			directionWrapperTransform.localScale = tempDirectionScale;
			
			FlipToLeftHelper();
		}
	}
	
	public void FlipToRight()
	{
		if(directionWrapperTransform.localScale.x < 0f)
		{
			tempDirectionScale.x = -directionWrapperTransform.localScale.x;
			directionWrapperTransform.localScale = tempDirectionScale;
			
			FlipToRightHelper();
		}
	}
	
	public void FlipToUp()
	{
		if(directionWrapperTransform.localScale.y < 0f)
		{
			tempDirectionScale.y = -directionWrapperTransform.localScale.y;
			directionWrapperTransform.localScale = tempDirectionScale;
			
			FlipToUpHelper();
		}
	}
	
	public void FlipToDown()
	{
		if(directionWrapperTransform.localScale.y > 0f)
		{
			tempDirectionScale.y = -directionWrapperTransform.localScale.y;
			directionWrapperTransform.localScale = tempDirectionScale;
			
			FlipToDownHelper();
		}
	}
	
	protected virtual void FlipToLeftHelper()
	{
		// overwrite this
	}
	
	protected virtual void FlipToRightHelper()
	{
		// overwrite this
	}
	
	protected virtual void FlipToUpHelper()
	{
		// overwrite this
	}
	
	protected virtual void FlipToDownHelper()
	{
		// overwrite this
	}
	
	public void RotationFlipToLeft()
	{
		tempDirectionEulerAngles.z = 180f;
		directionWrapperTransform.eulerAngles = tempDirectionEulerAngles;
		
		RotationFlipToLeftHelper();
	}
	
	public void RotationFlipToRight()
	{
		tempDirectionEulerAngles.z = 0f;
		directionWrapperTransform.eulerAngles = tempDirectionEulerAngles;
		
		RotationFlipToRightHelper();
	}
	
	public void RotationFlipToUp()
	{
		tempDirectionEulerAngles.z = 90f;
		directionWrapperTransform.eulerAngles = tempDirectionEulerAngles;
		
		RotationFlipToUpHelper();
	}
	
	public void RotationFlipToDown()
	{
		tempDirectionEulerAngles.z = 270f;
		directionWrapperTransform.eulerAngles = tempDirectionEulerAngles;
		
		RotationFlipToDownHelper();
	}
	
	protected virtual void RotationFlipToLeftHelper()
	{
		// overwrite this
	}
	
	protected virtual void RotationFlipToRightHelper()
	{
		// overwrite this
	}
	
	protected virtual void RotationFlipToUpHelper()
	{
		// overwrite this
	}
	
	protected virtual void RotationFlipToDownHelper()
	{
		// overwrite this
	}
	
	// called when another player hits AIEnemy
	public void GotHitFromPlayer(World.BlockType topArmBlockType)
	{
		Debug.Log("GotHitFromPlayer: " + topArmBlockType);
		
		DoTakeHitEffect(topArmBlockType);
	}
	
	public void DoTakeHitEffect(World.BlockType topArmBlockType)
	{
		isTakeHitOn = true;
		cooldownCounterToChangeColorTakeHitNotStunned = 0f;
		takeHitNotStunnedChangeColorCounter = 0;
		SetColor(takeHitHighColor);
		
		// Call weapon particle effect
		ControllerHelper.worldController.DoTakeHitEffectForAIEnemy(myTransform.position, topArmBlockType);
		
		ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.BlockTakeHitExtraAudio, topArmBlockType, Functions.GetDistanceFromLocalPlayer(myTransform), -1);
		ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.GotHitFromOtherPlayer, Functions.GetDistanceFromLocalPlayer(myTransform), -1);
	}
	
	private void TakeHitHelper()
	{
		if(spriteRenderers != null)
		{
			if(isTakeHitOn)
			{
				cooldownCounterToChangeColorTakeHitNotStunned += Time.deltaTime;
				if(cooldownCounterToChangeColorTakeHitNotStunned >= cooldownTimeToChangeColorTakeHitNotStunned)
				{
					cooldownCounterToChangeColorTakeHitNotStunned = 0f;
					takeHitNotStunnedChangeColorCounter++;
					
					if(takeHitNotStunnedChangeColorCounter % 2 == 0)
					{
						SetColor(takeHitHighColor);
					}
					else
					{
						SetColor(normalColor);
					}
				}
				
				// stop at counter 3
				if(takeHitNotStunnedChangeColorCounter > 2)
				{
					isTakeHitOn = false;
				}
			}
			else
			{
				SetColorToNormal();
			} 
		}
	}
	
	public void SetColorToNormal()
	{
		SetColor(normalColor);
	}
	
	public void SetColor(Color newColor)
	{
		if(spriteRenderers != null)
		{
			if(currentColor != newColor)
			{
				for(int i = 0; i < spriteRenderers.Length; i++)
				{
					spriteRenderers[i].color = newColor;
				}
				
				currentColor = newColor;
			}
		}
	}
	
	private void SetDamageType(AIDamageModelType damageType)
	{
		this.damageType = damageType;
		
		switch (this.damageType)
		{
			case AIDamageModelType.TouchStun:
			case AIDamageModelType.TouchKnockbackWeak:
			case AIDamageModelType.TouchKnockbackMedium:
			case AIDamageModelType.TouchKnockbackStrong:
			damageFunction = DoTouchDamageByTimeCounter;
			break;
			
			default:
			damageFunction = null;
			break;
		}
	}
	
	public void DoTouchDamageByTimeCounter()
	{
		// can be null when Bird off screen
		if(ControllerHelper.worldController.player != null)
		{
			if(ControllerHelper.worldController.player.CanGiveAIEnemyDamageByTimeCounter())
			{
				if(myCollider != null)
				{
					if(myCollider.bounds.Intersects(ControllerHelper.worldController.player.GetCollider().bounds))
					{
						TouchDamageHelper();
						
						DoTouchDamageByTimeCounterHelper();
					}
					else
					{
						ResetTouchDamageTimeCounters();
					}
				}
				else
				{
					ResetTouchDamageTimeCounters();
				}
			}
		}
	}
	
	protected virtual void DoTouchDamageByTimeCounterHelper()
	{
		// overwrite this
	}
	
	public void ResetTouchDamageTimeCounters()
	{
		doDamageCooldownCounter = -1f;
	}
	
	protected virtual void DoTouchDamageFromUpdateHelper()
	{
		doDamageCooldownCounter -= Time.deltaTime;
		
		if(doDamageCooldownCounter <= 0f && damageFunction != null)
		{
			damageFunction();
		}
	}
	
	public virtual void ForceDoTouchDamage() // AI Enemy hitting Player
	{
		// can be null when Bird off screen
		if(ControllerHelper.worldController.player != null)
		{
			if(ControllerHelper.worldController.player.CanGiveAIEnemyDamageByTimeCounter())
			{
				if(doDamageCooldownCounter < 0f) // if false then local player has made itself immune to AIEnemy in question, as AITouch happens before this is called
				{
					TouchDamageHelper();
				}
			}
		}
	}
	
	private void TouchDamageHelper()
	{
		if(aiBase != null)
		{
			if(aiBase.IsAlive())
			{
				ControllerHelper.worldController.player.HitPlayerFromAIEnemy(aiBase, damageType);
				
				OutgoingMessages.SendPlayPlayerAudioMessage(100, (int)aiBase.GetEnemyType());
				ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.GotHitFromAIEnemy, aiBase.GetEnemyType(), 0, -1);
			}
		}
		
		doDamageCooldownCounter = doDamageCooldownTime;
	}
	
	private void OnDestroy()
	{
	}
	
	public GameObject GetGameObject()
	{
		return myGameObject;
	}
	
	public bool GetIsActive()
	{
		return isActive;
	}
	
	public BasicTypes.Vector2i GetCurrentRealMapPoint()
	{
		return PositionConversions.ConvertAIEnemyWorldPointToMapPoint(myTransform.position.x, myTransform.position.y);
	}
	
	public Vector3 GetCurrentPosition()
	{
		return myTransform.position;
	}
	
	public Vector3 GetAIEnemyCenterPoint()
	{
		return myTransform.position;
	}
	
	public AIEnemyAnimationAnimationNames GetCurrentAnimation()
	{
		if(aiEnemyAnimator != null)
		{
			return aiEnemyAnimator.GetCurrentAnimation();
		}
		
		return AIEnemyAnimationAnimationNames.None;
	}
	
	public void PlayAnimation(AIEnemyAnimationAnimationNames animation)
	{
		if(aiEnemyAnimator != null)
		{
			if(aiEnemyAnimator.GetCurrentAnimation() != animation)
			{
				currentAnimation = animation;
				
				if(aiEnemyAnimator != null)
				{
					if(aiEnemyAnimator.ShouldPlay(animation, true, false))
					{
						aiEnemyAnimator.Play(currentAnimation, 0f, 0f, 0f, 0);
					}
				}
			}
		}
	}
	
	public void Destroy()
	{
		if(aiBase != null)
		{
			switch(aiBase.GetEnemyType())
			{
				case AIEnemyType.RobeCasterSpell:
				case AIEnemyType.TentacleShooterBullet:
				case AIEnemyType.StaffCasterSpell:
					DeactivateAIEnemy();
					break;

				default:
					if(gameObject != null)
					{
						Destroy(gameObject);
					}
					break;
			}
		}
	}
}
