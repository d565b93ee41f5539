/*
 * Animates a rig of child sprites frame by frame. Each named animation's authored frames are
 * expanded into a playback sequence, and each shown frame sets the root's offset and rotation. For
 * each child it also sets position less a looked-up pivot, sorting order and sprite, and can
 * trigger the head animator, audio and effect spawns. Play resets timing and counters and shows a
 * frame at once. FixedUpdate then advances one frame whenever accumulated time passes the frame
 * duration. Looping animations count cycles to chain onward or pause in breaks, while callers
 * check ShouldPlay before Play to honour play-to-end and cooldown locks.
 */
using UnityEngine;

public class AnimatorJalvovik : MonoBehaviour 
{
	private Transform myTransform;
	public Player myPlayerScript;
	private bool isStarted=false;
	private bool isPlaying=false;
	private bool shouldPlayToEnd=false;
	private bool shouldStopPlayingIfNewAnimationIsNotIdle=false;
	private float animationTime;
	/// <summary>
	/// Seconds per frame of the playing animation, copied from its 1/frameRate by Play.
	/// </summary>
	private float timeToStayInOneFrame;
	/// <summary>
	/// Index into realFramesArray, not framesArray. After each frame is handled it already points
	/// at the next one, so it can equal the sequence length, which is how the end of a non-looping
	/// animation and IsInLastFrame are detected.
	/// </summary>
	public int currentFrameNumber;
	/// <summary>
	/// Counts passes over the last frame of a looping animation. It is shared by the maxLoopCount
	/// check and both break thresholds, and each of them resets it to 0 when it fires.
	/// </summary>
	private int loopCounter=0;
	
	/// <summary>
	/// While true, a looping animation keeps advancing its frame index but shows no frames and
	/// spawns no effects, so the rig holds its pose.
	/// </summary>
	private bool isBreakOn=false;
	
	/// <summary>
	/// Seconds left during which ShouldPlay refuses a change unless told to override. FixedUpdate
	/// counts it down, and it may drop below zero.
	/// </summary>
	private float keepThisAnimationOnCooldownCounter;
	public bool showGizmos;
	
	public Transform[] childTransforms;

	public bool[] enabledWhenFemale;

	public Vector2 myOriginalPosition;
	/// <summary>
	/// Base local positions per child; a frame's childOffsets are added to these.
	/// </summary>
	public Vector2[] childTransformsOriginalPositions;
	/// <summary>
	/// Fallback sorting order per child, used when a frame gives none or gives -1.
	/// </summary>
	public int[] childTransformsOriginalOrderInLayer;
	/// <summary>
	/// Extra sorting order added to every child's order, set by SetSortingLayerOrder to level times
	/// ConfigData.playerSortingOrderLevelAdd.
	/// </summary>
	public int[] childTransformsAddOrderInLayer;

	private SpriteRenderer[] childSpriteRenderers;

	/// <summary>
	/// Parallel to childTransforms by index. Together with animationHotSpots, the current animation
	/// and the frame, it selects each child's sprite and pivot. Entry 0 also decides whether hair
	/// uses the alternate sprite set.
	/// </summary>
	public World.BlockType[] blockTypes;
	public AnimationHotSpots[] animationHotSpots;

	public EffectAnimatorJalvovik effectAnimator;
	public WearableAnimatorJalvovik[] wearableAnimators;

	public int defaultAnimationIndex;

	/// <summary>
	/// Last level given to SetSortingLayerOrder; repeating the same level does nothing.
	/// </summary>
	private int sortingOrderLevel=0;

	private Vector2 pivotHelper;
	
	private Vector3 localPositionHelper;

	private AnimationNames currentAnimation;

	private bool notNearEnoughFaceAnimationIsOn;
	
	public AnimatorJalvovik headAnimator;

	public MaterialPropertyBlock tempMaterialPropertyBlock;

	/// <summary>
	/// The step-sound index is redrawn from 0 to 4 until it differs from the previous one, so two
	/// consecutive steps never share an index.
	/// </summary>
	private int tempRandomAudioIndexHelper=0;
	private int randomAudioIndexHelper=0;
	
	/// <summary>
	/// Lookups by name in Play, MyUpdate and GetCurrentAnimationFrameCount use the first matching
	/// entry.
	/// </summary>
	public AnimationsArray[] animationsArray;

	private void Awake()
	{
		myTransform = transform;
	}

	
	void Start() 
	{
		// MyStart can already have run from ChangeHotSpotBlockType. isStarted only becomes true
		// when childTransforms and animationsArray both exist; otherwise MyStart runs again on the
		// next such call.
		if (isStarted == false) 
		{
			MyStart();
		}
	}
	
	/// <summary>
	/// Builds per-child renderer state and each animation's frame tables, then starts the default
	/// animation. Play ignores calls until isStarted is true, so that final Play only takes effect
	/// when both arrays exist.
	/// </summary>
	private void MyStart()
	{
		tempMaterialPropertyBlock = new MaterialPropertyBlock();
		// Sized to match the original orders; zero means no level offset until
		// SetSortingLayerOrder supplies one.
		childTransformsAddOrderInLayer = new int[childTransformsOriginalOrderInLayer.Length];
		for (int i = 0;i<childTransformsAddOrderInLayer.Length;i++)
		{
			childTransformsAddOrderInLayer[i]=0;
		}
		if(childTransforms != null)
		{
			childSpriteRenderers = new SpriteRenderer[childTransforms.Length];
			for (int i = 0; i < childTransforms.Length; i++) 
			{
				// A child may lack a renderer; later code skips sprite, sorting and alpha changes
				// for such children.
				childSpriteRenderers[i]=childTransforms[i].GetComponent<SpriteRenderer>();
			}
			
			
			if (animationsArray != null) 
			{				
				for (int i = 0;i<animationsArray.Length;i++)
				{
					// Init computes the frame duration and the expanded realFramesArray, which
					// Play and MyUpdate rely on.
					animationsArray[i].Init();
				}
				
				isStarted=true;
			}			
		}

		// The choice rests on the GameObject's name, so renaming the head object changes its first
		// animation.
		if (myTransform.name == "Head") {
			Play(AnimationNames.FaceHappy);
		} else {
			Play(AnimationNames.Idle);
		}
	}

	void FixedUpdate()
	{
		if(isStarted)
		{
			if(isPlaying)
			{
				// In FixedUpdate, deltaTime is the fixed step. At most one frame advances per step
				// and the remainder carries over. Example: 10 fps gives 0.1 s per frame; with 0.02
				// s steps the sixth step reaches 0.12, advances, and keeps 0.02.
				animationTime += Time.deltaTime;
				if(timeToStayInOneFrame<animationTime)
				{
					animationTime=animationTime-timeToStayInOneFrame;
					MyUpdate();
				}
			}
		}

		// The cooldown ticks even when nothing is playing or the animator has not started.
		if (keepThisAnimationOnCooldownCounter > 0) {
			keepThisAnimationOnCooldownCounter -= Time.deltaTime;
		}
	}

	/// <summary>
	/// Handles the frame at currentFrameNumber for the current animation, then advances the index.
	/// Looping and non-looping animations end differently. Play also calls this directly to show
	/// its first frame.
	/// </summary>
	private void MyUpdate()
	{
		for (int i=0;i<animationsArray.Length;i++)
		{
			if (currentAnimation == animationsArray[i].animation)
			{
				if(animationsArray[i].loop)
				{					
					// A looping index that ran past the end wraps to the first frame before it is
					// shown.
					if(currentFrameNumber >= animationsArray[i].realFramesArray.Length)
					{
						currentFrameNumber=0;
					}

					if(isBreakOn==false)
					{
						UpdateHelper(i);

						CheckToInstantiateEffect(animationsArray[i]);
					}

					// Example with 4 frames: showing index 3 counts one loop, the index becomes 4,
					// and the next call wraps it to 0.
					if(currentFrameNumber>=((animationsArray[i].realFramesArray.Length)-1))
					{
						loopCounter++;	
					}


					// A maxLoopCount of 0 or less loops forever. With 4 frames and maxLoopCount 2,
					// the chain happens after the eighth frame.
					if(animationsArray[i].maxLoopCount>0 && loopCounter >= animationsArray[i].maxLoopCount)
					{
						loopCounter=0;
						
						if(animationsArray[i].nextAnimation!=AnimationNames.Null)
						{
							// For the local player, chaining into Fall becomes FallParachute when
							// the world controller's jump button is held and ConfigData gives
							// Parachute mode for the block from GetPlayerHotSpot(28).
							if(animationsArray[i].nextAnimation==AnimationNames.Fall && myPlayerScript != null && myPlayerScript.GetIsLocalPlayer() && ControllerHelper.worldController.player.jumpButton && ConfigData.GetPlayerJumpModeForBlock(ControllerHelper.worldController.player.myPlayerData.GetPlayerHotSpot(28)) == PlayerJumpMode.Parachute)
							{
								Play(AnimationNames.FallParachute);
								// Returning skips the index increment below, since Play has
								// already reset and advanced the index.
								return;
							}
							else
							{
								Play(animationsArray[i].nextAnimation);
								return;
							}							
						}
						else
						{
							// With no follow-up, playback stops and the last shown pose stays on
							// screen.
							shouldPlayToEnd=false;
							isPlaying=false;							
						}
					}
					
					// Break cycle: after GetLoopAmountBeforeBreak loops a break starts, and after
					// GetLoopAmountInBreak loops it ends and both amounts are drawn again from
					// AnimationHelper. An amount of 0 turns that step off.
					if(isBreakOn==true)
					{
						if(animationsArray[i].GetLoopAmountInBreak()>0 && loopCounter >= animationsArray[i].GetLoopAmountInBreak())
						{
							isBreakOn=false;
							loopCounter=0;
							
							animationsArray[i].SetLoopAmountBeforeBreak();
							animationsArray[i].SetLoopAmountInBreak();
						}
					}
					else
					{
						if(animationsArray[i].GetLoopAmountBeforeBreak()>0 && loopCounter >= animationsArray[i].GetLoopAmountBeforeBreak())
						{
							isBreakOn=true;
							loopCounter=0;
						}
					}
					
					currentFrameNumber++;
				}
				else
				{
					// A non-looping animation detects its end one tick after its last frame, so
					// chaining or stopping lags the last frame by one frame duration.
					if(currentFrameNumber >= animationsArray[i].realFramesArray.Length)
					{
						if(animationsArray[i].nextAnimation!=AnimationNames.Null)
						{
							if(animationsArray[i].nextAnimation==AnimationNames.Fall && myPlayerScript != null && myPlayerScript.GetIsLocalPlayer() && ControllerHelper.worldController.player.jumpButton && ConfigData.GetPlayerJumpModeForBlock(ControllerHelper.worldController.player.myPlayerData.GetPlayerHotSpot(28)) == PlayerJumpMode.Parachute)
							{
								Play(AnimationNames.FallParachute);
							}
							else
							{
								Play(animationsArray[i].nextAnimation);
							}							
						}
						else
						{
							shouldPlayToEnd=false;
							isPlaying=false;							
						}
						return;
					}
					
					if (currentFrameNumber < animationsArray[i].realFramesArray.Length)
					{
						UpdateHelper(i);
						
						CheckToInstantiateEffect(animationsArray[i]);
						
						// A single-frame animation without playToEnd stops right after showing its
						// only frame.
						if(shouldPlayToEnd == false && animationsArray[i].realFramesArray.Length == 1)
						{
							shouldPlayToEnd=false;
							isPlaying=false;
							
						}
					}
					currentFrameNumber++;

					// During Hit, the effect animator is started once the advanced index reaches
					// 7, if it is not already playing.
					if (effectAnimator != null) {
						if (currentAnimation == AnimationNames.Hit) {
							if (currentFrameNumber >= 7) {
								if (!effectAnimator.IsPlaying()) {
									effectAnimator.Play(false, 0f, 0f);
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
	/// Spawns each configured prefab whose frame index equals currentFrameNumber, an expanded
	/// index, so a looping animation spawns it again on every loop. The spawn point is the root's
	/// world position plus the offset, with the prefab's own rotation. The parameter hides the
	/// field of the same name and is only read.
	/// </summary>
	private void CheckToInstantiateEffect(AnimationsArray animationsArray)
	{
		if(animationsArray.instantiateEffect.Length>0)
		{
			for (int i = 0;i<animationsArray.instantiateEffect.Length;i++)
			{
					if(animationsArray.instantiateEffect[i].instantiateEffectInFrame==currentFrameNumber)
					{
						Instantiate(animationsArray.instantiateEffect[i].instantiateEffectGameObject,myTransform.position+(Vector3)animationsArray.instantiateEffect[i].instantiateEffectGameObjectOffset,animationsArray.instantiateEffect[i].instantiateEffectGameObject.transform.rotation);
					}
			}
		}
	}

	/// <summary>
	/// Applies expanded frame currentFrameNumber, which must be below the sequence length, to the
	/// root and every child. Child position is the original position plus the frame's child offset,
	/// or the original position alone when the frame has fewer offsets, or zero when neither
	/// exists, minus the sprite pivot.
	/// </summary>
	private void UpdateHelper(int i)
	{
		myTransform.localPosition=myOriginalPosition+animationsArray[i].framesArray[animationsArray[i].realFramesArray[currentFrameNumber]].myOffset;
		myTransform.localEulerAngles=animationsArray[i].framesArray[animationsArray[i].realFramesArray[currentFrameNumber]].myEulerAngles;

		for (int childIndex = 0; childIndex < childTransforms.Length; childIndex++) 
		{
			localPositionHelper=Vector3.zero;
			if(animationsArray[i].framesArray[animationsArray[i].realFramesArray[currentFrameNumber]].childOffsets.Length>childIndex)
			{
				// Example: original (0.1, 0.2) plus offset (0, 0.05) minus pivot (0.02, 0) gives
				// (0.08, 0.25).
				localPositionHelper = childTransformsOriginalPositions[childIndex]+animationsArray[i].framesArray[animationsArray[i].realFramesArray[currentFrameNumber]].childOffsets[childIndex];
			}
			else
			{
				if(childTransformsOriginalPositions.Length>childIndex)
				{
					localPositionHelper = childTransformsOriginalPositions[childIndex];
				}
			}

			// When ShouldUseNormalHair is false for blockTypes[0], hair uses the alternate set.
			// The same test picks the sprite further down, so pivot and sprite stay from the same
			// set.
			if(animationHotSpots[childIndex] == AnimationHotSpots.Hair && !ConfigData.ShouldUseNormalHair(blockTypes[0]))
			{
				// GetFrameNumber is the authored frame index, so a held frame reuses one sprite
				// and pivot.
				pivotHelper=ControllerHelper.genericStorage.GetAnimationSpritePivot(blockTypes[childIndex],animationHotSpots[childIndex],currentAnimation,animationsArray[i].framesArray[animationsArray[i].realFramesArray[currentFrameNumber]].GetFrameNumber(),true);
			}
			else
			{
				pivotHelper=ControllerHelper.genericStorage.GetAnimationSpritePivot(blockTypes[childIndex],animationHotSpots[childIndex],currentAnimation,animationsArray[i].framesArray[animationsArray[i].realFramesArray[currentFrameNumber]].GetFrameNumber(),false);
			}
			
			localPositionHelper.x-=pivotHelper.x;
			localPositionHelper.y-=pivotHelper.y;
			
			childTransforms[childIndex].localPosition=localPositionHelper;
			
			if(childSpriteRenderers[childIndex] != null)
			{
				// The order is the frame's value when present and above -1, else the original
				// order, plus the level offset. Example: frame order 3 at level 2 with
				// playerSortingOrderLevelAdd 10 gives 23.
				if(animationsArray[i].framesArray[animationsArray[i].realFramesArray[currentFrameNumber]].childOrderInLayer.Length>childIndex)
				{
					if(animationsArray[i].framesArray[animationsArray[i].realFramesArray[currentFrameNumber]].childOrderInLayer[childIndex]>-1 && childTransformsAddOrderInLayer.Length>childIndex)
					{
						childSpriteRenderers[childIndex].sortingOrder=animationsArray[i].framesArray[animationsArray[i].realFramesArray[currentFrameNumber]].childOrderInLayer[childIndex]+childTransformsAddOrderInLayer[childIndex];
					}
					else
					{
						if(childTransformsOriginalOrderInLayer.Length>childIndex && childTransformsAddOrderInLayer.Length>childIndex)
						{
							childSpriteRenderers[childIndex].sortingOrder=childTransformsOriginalOrderInLayer[childIndex]+childTransformsAddOrderInLayer[childIndex];
						}
					}
				}
				else
				{
					if(childTransformsOriginalOrderInLayer.Length>childIndex && childTransformsAddOrderInLayer.Length>childIndex)
					{
						childSpriteRenderers[childIndex].sortingOrder=childTransformsOriginalOrderInLayer[childIndex]+childTransformsAddOrderInLayer[childIndex];
					}
				}
				
				

				if(animationHotSpots[childIndex]==AnimationHotSpots.Hair && !ConfigData.ShouldUseNormalHair(blockTypes[0]))
				{
					childSpriteRenderers[childIndex].sprite=ControllerHelper.genericStorage.GetAnimationSprite(blockTypes[childIndex],animationHotSpots[childIndex],currentAnimation,animationsArray[i].framesArray[animationsArray[i].realFramesArray[currentFrameNumber]].GetFrameNumber(),true);
				}
				else
				{
					childSpriteRenderers[childIndex].sprite=ControllerHelper.genericStorage.GetAnimationSprite(blockTypes[childIndex],animationHotSpots[childIndex],currentAnimation,animationsArray[i].framesArray[animationsArray[i].realFramesArray[currentFrameNumber]].GetFrameNumber(),false);
				}
			}

			// This and the audio below sit inside the child loop. ShouldPlay refuses once the head
			// is already on that animation, so only the first child's pass replays it.
			if(animationsArray[i].framesArray[animationsArray[i].realFramesArray[currentFrameNumber]].callHeadAnimator && headAnimator.ShouldPlay(animationsArray[i].framesArray[animationsArray[i].realFramesArray[currentFrameNumber]].headAnimation))
			{
				headAnimator.Play(animationsArray[i].framesArray[animationsArray[i].realFramesArray[currentFrameNumber]].headAnimation);
			}
			
			if(myPlayerScript != null)
			{
				if(animationsArray[i].framesArray[animationsArray[i].realFramesArray[currentFrameNumber]].playAudio)
				{
					if(animationsArray[i].framesArray[animationsArray[i].realFramesArray[currentFrameNumber]].soundType==AudioManager.SoundType.PlayerStep)
					{
						if(childIndex>0)
						{
							continue; // a step sounds once a frame, not once for each child
						}
						// Both helpers start at 0, so the first step always draws a nonzero index.
						while (randomAudioIndexHelper == tempRandomAudioIndexHelper)
						{
							tempRandomAudioIndexHelper=Random.Range(0,5);
						}
						
						randomAudioIndexHelper=tempRandomAudioIndexHelper;
						
						// Steps on spring, elastic, hot or pinball blocks are silent. The distance
						// passed is 0 for the local player and otherwise the distance from the
						// local player.
						if(ControllerHelper.audioManager != null && !ConfigData.IsBlockSpring(myPlayerScript.GetBelowBlockTypeWithCollider()) && !ConfigData.IsBlockElastic(myPlayerScript.GetBelowBlockTypeWithCollider()) && !ConfigData.IsBlockHot(myPlayerScript.GetBelowBlockTypeWithCollider()) && !ConfigData.IsBlockPinball(myPlayerScript.GetBelowBlockTypeWithCollider()))
						{
							ControllerHelper.audioManager.PlaySFX(animationsArray[i].framesArray[animationsArray[i].realFramesArray[currentFrameNumber]].soundType,ConfigData.GetBlockMaterialClass(myPlayerScript.GetBelowBlockTypeWithCollider()),(myPlayerScript.GetIsLocalPlayer() ? 0 : Functions.GetDistanceFromLocalPlayer(myTransform)),randomAudioIndexHelper);
						}
					}
					else
					{
						if(ControllerHelper.audioManager != null)
						{
							// Non-step sounds play once for each child, each passing that child's
							// block type.
							ControllerHelper.audioManager.PlaySFX(animationsArray[i].framesArray[animationsArray[i].realFramesArray[currentFrameNumber]].soundType,blockTypes[childIndex],(myPlayerScript.GetIsLocalPlayer() ? 0 : Functions.GetDistanceFromLocalPlayer(myTransform)));
						}
					}
				}
			
						
			}
			
		}		
		
	}

	/// <summary>
	/// Swaps one child's block type (out-of-range indices are ignored) and replays the current
	/// animation from frame 0 so sprites refresh. It then starts the wearable animator at that
	/// index if it has an animation for the block, else stops it. MyStart runs first, so this works
	/// before Start.
	/// </summary>
	public void ChangeHotSpotBlockType(int index,World.BlockType blockType)
	{
		if (isStarted == false) 
		{
			MyStart();
		}
		if (blockTypes.Length > index) 
		{
			blockTypes [index] = blockType;
		}

		if (myTransform != null) {

			Play(currentAnimation);

			if (wearableAnimators.Length > index) 
			{
				if (wearableAnimators[index] != null)
				{
					if (wearableAnimators[index].ContainsBlockTypeAnimation(blockType)) 
					{
						wearableAnimators[index].Play(blockType,0,0);
					} 
					else 
					{
						wearableAnimators[index].Stop();
					}
				}
			}
		}

		if (effectAnimator != null) {
			effectAnimator.SetEffect();
		}
	}

	/// <summary>
	/// Starts the first entry named animation, resetting timing, loop and break state and
	/// play-to-end flags, then handles frameNumber at once. Afterwards the index is one past
	/// frameNumber. An unknown name or an unstarted animator changes nothing. A frameNumber past
	/// the end wraps for looping animations and ends a non-looping one immediately.
	/// </summary>
	public void Play(AnimationNames animation,float targetPositionX=0,float targetPositionY=0,float forceKeepOnTime=0,int frameNumber=0)
	{
		if(isStarted)
		{
			for (int i = 0;i<animationsArray.Length;i++)
			{
				if (animationsArray[i].animation == animation)
				{
					
					currentAnimation=animation;
					
					timeToStayInOneFrame=animationsArray[i].GetTimeToStayInOneFrame();
					currentFrameNumber=frameNumber;
					animationTime=0;
					shouldPlayToEnd=animationsArray[i].playToEnd;
					shouldStopPlayingIfNewAnimationIsNotIdle=animationsArray[i].stopPlayingNewAnimationIsNotIdle;
					animationsArray[i].SetLoopAmountBeforeBreak();
					animationsArray[i].SetLoopAmountInBreak();
					loopCounter=0;
					isBreakOn=false;

					// Callers lock the new animation for forceKeepOnTime seconds; the default 0
					// clears any lock.
					keepThisAnimationOnCooldownCounter=forceKeepOnTime;
					
					if(effectAnimator != null)
					{
						if(animation==AnimationNames.Shoot)
						{
							effectAnimator.Play(true,targetPositionX,targetPositionY);
						}
						else
						{
							if(animation==AnimationNames.Hit)
							{
								effectAnimator.Stop();
							}
						}
					}

					for (int wearableIndex = 0; wearableIndex < wearableAnimators.Length; wearableIndex++) 
					{
						if(wearableAnimators[wearableIndex] != null)
						{
							// Only wearables that are already playing are told that the master
							// animation changed.
							if(wearableAnimators[wearableIndex].IsPlaying())
							{
								wearableAnimators[wearableIndex].MasterAnimationChanged();
							}
						}
					}
					
					// Shows the first frame now instead of after one frame duration.
					MyUpdate();
					
					isPlaying=true;
					
					break;
				}
			}
			
		}		

	}

	public void SetKeepThisAnimationOnCooldownCounter(float forceKeepOnTime)
	{
		keepThisAnimationOnCooldownCounter=forceKeepOnTime;
	}

	/// <summary>
	/// Decides whether the caller may switch to animation. It first clears the play-to-end lock for
	/// Dying, for Jump, for any non-Idle request when the current animation allows it, and when
	/// dontCheckCurrentAnimation is set. It then needs a different animation (unless skipped), an
	/// expired cooldown (unless overridden), no StartFall while falling, and no remaining lock.
	/// Example: during a playToEnd attack, Run is refused but Dying is allowed.
	/// </summary>
	public bool ShouldPlay(AnimationNames animation,bool overrideKeepAnimationOn=true,bool dontCheckCurrentAnimation=false)
	{
		if(animation==AnimationNames.Dying)
		{
			shouldPlayToEnd=false;
		}

		if(shouldPlayToEnd && shouldStopPlayingIfNewAnimationIsNotIdle && animation!=AnimationNames.Idle)
		{
			shouldPlayToEnd=false;
		}

		if(animation==AnimationNames.Jump && shouldPlayToEnd)
		{
			shouldPlayToEnd=false;
		}

		if(dontCheckCurrentAnimation)
		{
			shouldPlayToEnd=false;
		}

		if((dontCheckCurrentAnimation == false && currentAnimation != animation) || (dontCheckCurrentAnimation == true))
		{
			if(overrideKeepAnimationOn || (overrideKeepAnimationOn == false && keepThisAnimationOnCooldownCounter<=0))
			{
				if(animation!=AnimationNames.StartFall ||
				   (animation==AnimationNames.StartFall && currentAnimation!=AnimationNames.Fall && currentAnimation!=AnimationNames.FallParachute))
				{
					if(shouldPlayToEnd==false || (shouldPlayToEnd && isStarted==false))
					{
						return true;
					}
				}
			}
			
		}
		
		return false;		
	}

	public bool IsSameAnimation(AnimationNames animation)
	{
		if(currentAnimation==animation)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
	public bool CanOverrideAnimation()
	{
		if(keepThisAnimationOnCooldownCounter<=0)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	public float GetKeepThisAnimationOnCooldownCounter()
	{
		// The counter runs below zero while ticking, so callers get 0 instead.
		return Mathf.Max(0,keepThisAnimationOnCooldownCounter);
	}
		
	public AnimationNames GetCurrentAnimation()
	{
		return currentAnimation;
	}

	/// <summary>
	/// Changes only the name, not the frame index. The next frame looks up the new entry with the
	/// old index, which wraps if it loops or ends playback if it is out of range.
	/// </summary>
	public void SetCurrentAnimation(AnimationNames newCurrentAnimation)
	{
		currentAnimation=newCurrentAnimation;
	}

	public int GetCurrentFrameNumber()
	{
		return currentFrameNumber;
	}

	public bool GetShouldPlayToEnd()
	{
		return shouldPlayToEnd;
	}

	public void ResetShouldPlayToEnd()
	{
		shouldPlayToEnd=false;
	}
	
	/// <summary>
	/// Returns the expanded count, held frames included, or 0 when the current name has no entry.
	/// </summary>
	public int GetCurrentAnimationFrameCount()
	{
		for (int i = 0;i<animationsArray.Length;i++)
		{
			if (currentAnimation == animationsArray[i].animation)
			{
				return animationsArray[i].realFramesArray.Length;
			}
		}
		
		return 0;
	}
	
	/// <summary>
	/// True once the index has moved past the final frame, that is after the last frame was shown,
	/// not while it is being shown.
	/// </summary>
	public bool IsInLastFrame()
	{
		for (int i = 0;i<animationsArray.Length;i++)
		{
			if (currentAnimation == animationsArray[i].animation)
			{
				if(currentFrameNumber >= animationsArray[i].realFramesArray.Length)
				{
					return true;
				}
			}
		}
		
		return false;
	}

	private Color tempColorForSetAlpha;

	/// <summary>
	/// Needs childSpriteRenderers, which MyStart or GoToFrameAndStayThere build, and changes only
	/// alpha.
	/// </summary>
	public void SetAlpha(float alpha)
	{
		for (int childIndex = 0; childIndex < childSpriteRenderers.Length; childIndex++) 
		{
			if(childSpriteRenderers[childIndex] != null)
			{
				tempColorForSetAlpha=childSpriteRenderers[childIndex].color;

				tempColorForSetAlpha.a=alpha;
				childSpriteRenderers[childIndex].color=tempColorForSetAlpha;
			}
		}
	}

	/// <summary>
	/// Children flagged in enabledWhenFemale are hidden for Male and shown for Female. Unflagged
	/// children and other enum values leave everything as it is.
	/// </summary>
	public void SetGender(PlayerData.Gender gender)
	{
		switch(gender)
		{
		case PlayerData.Gender.Male:

			for (int i = 0;i<enabledWhenFemale.Length && i<childTransforms.Length;i++)
			{
				if(enabledWhenFemale[i])
				{
					childTransforms[i].gameObject.SetActive(false);
				}
			}

			break;
		case PlayerData.Gender.Female:		

			for (int i = 0;i<enabledWhenFemale.Length && i<childTransforms.Length;i++)
			{
				if(enabledWhenFemale[i])
				{
					childTransforms[i].gameObject.SetActive(true);
				}
			}

			break;
		}
	}

	public void HandleZoom()
	{
		// Restarting from frame 0 recomputes every child position, pivot and sprite.
		Play(currentAnimation);
	}

	public void SetNotNearEnoughFaceAnimationIsOn(bool flag)
	{
		notNearEnoughFaceAnimationIsOn=flag;
	}

	public bool GetNotNearEnoughFaceAnimationIsOn()
	{
		return notNearEnoughFaceAnimationIsOn;
	}

	public void SetEffectSortingLayerName(BlockSortingLayerType blockSortingLayerType)
	{
		if(effectAnimator != null)
		{
			effectAnimator.SetSortingLayerName(blockSortingLayerType);
		}
	}	

	public void SetEffectSortingLayerOrder(int level)
	{
		if(effectAnimator != null)
		{
			effectAnimator.SetSortingLayerOrder(level);
		}
	}

	public void SetSortingLayerName(BlockSortingLayerType blockSortingLayerType)
	{
		if(childSpriteRenderers != null)
		{
			for (int i = 0; i < childSpriteRenderers.Length; i++) 
			{
				if(childSpriteRenderers[i] != null)
				{
					// The enum's name is used as the sorting layer name.
					childSpriteRenderers[i].sortingLayerName=blockSortingLayerType.ToString();
				}
				
			}

			if(wearableAnimators != null)
			{
				// Wearables are paired with children by index, so they are updated only when both
				// arrays have the same length.
				if(childSpriteRenderers.Length == wearableAnimators.Length)
				{
					for (int i = 0; i < wearableAnimators.Length; i++) 
					{
						if(wearableAnimators[i] != null && childSpriteRenderers[i] != null)
						{
							wearableAnimators[i].SetSortingLayerName(blockSortingLayerType);
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Recomputes every child's extra order and reapplies orders using the first expanded frame of
	/// the current animation, not the frame on screen; the next shown frame uses its own values.
	/// Example: level 3 with playerSortingOrderLevelAdd 10 adds 30.
	/// </summary>
	public void SetSortingLayerOrder(int level)
	{
		if(sortingOrderLevel!=level)
		{
			sortingOrderLevel=level;
			
			for (int i = 0; i < childTransformsAddOrderInLayer.Length; i++) 
			{
				childTransformsAddOrderInLayer[i]=level*ConfigData.playerSortingOrderLevelAdd;
			}
			for (int i=0;i<animationsArray.Length;i++)
			{
				if (currentAnimation == animationsArray[i].animation)
				{
					for (int childIndex = 0; childIndex < childTransforms.Length; childIndex++) 
					{
						if(childSpriteRenderers[childIndex] != null)
						{
							if(animationsArray[i].framesArray[animationsArray[i].realFramesArray[0]].childOrderInLayer.Length>childIndex)
							{
								if(animationsArray[i].framesArray[animationsArray[i].realFramesArray[0]].childOrderInLayer[childIndex]>-1)
								{
									childSpriteRenderers[childIndex].sortingOrder=animationsArray[i].framesArray[animationsArray[i].realFramesArray[0]].childOrderInLayer[childIndex]+childTransformsAddOrderInLayer[childIndex];									
								}
								else
								{
									if(childTransformsOriginalOrderInLayer.Length>childIndex)
									{
										childSpriteRenderers[childIndex].sortingOrder=childTransformsOriginalOrderInLayer[childIndex]+childTransformsAddOrderInLayer[childIndex];
									}
								}
							}
							else
							{
								if(childTransformsOriginalOrderInLayer.Length>childIndex)
								{
									childSpriteRenderers[childIndex].sortingOrder=childTransformsOriginalOrderInLayer[childIndex]+childTransformsAddOrderInLayer[childIndex];
								}
							}
						}
					}
					break;
				}
			}

			if(wearableAnimators != null)
			{
				if(childSpriteRenderers.Length == wearableAnimators.Length)
				{
					for (int i = 0; i < wearableAnimators.Length; i++) 
					{
						if(wearableAnimators[i] != null && childSpriteRenderers[i] != null)
						{
							wearableAnimators[i].SetSortingLayerOrder(level);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Looping: frames × seconds per frame × maxLoopCount, so 8 frames at 12 fps looping 3 times
	/// gives 2 s. A loop count of 0 gives 0, and breaks are not counted. Returns 0 before start or
	/// for an unknown name.
	/// </summary>
	public float GetAnimationLength(AnimationNames animation)
	{
		float returnValue=0;

		if(isStarted)
		{
			for (int i = 0;i<animationsArray.Length;i++)
			{
				if (animationsArray[i].animation == animation)
				{
					int framesCount=animationsArray[i].realFramesArray.Length;

					if(animationsArray[i].loop)
					{
						returnValue=framesCount*animationsArray[i].GetTimeToStayInOneFrame()*animationsArray[i].maxLoopCount;
					}
					else
					{
						returnValue=framesCount*animationsArray[i].GetTimeToStayInOneFrame();
					}
				}
			}
			
		}		
		
		return returnValue;
	}

	/// <summary>
	/// Builds the renderer and frame tables the way MyStart does, but without the sorting arrays,
	/// the material block or a Play call. It shows the requested frame of animation without
	/// starting playback and returns its expanded frame count, or 1 when no entry matches.
	/// </summary>
	public int GoToFrameAndStayThere(AnimationNames animation,int frameNumber)
	{
		int maxFrameAmount=1;

		myTransform=transform;
		
		if(childTransforms != null)
		{
			childSpriteRenderers = new SpriteRenderer[childTransforms.Length];
			for (int i = 0; i < childTransforms.Length; i++) 
			{
				childSpriteRenderers[i]=childTransforms[i].GetComponent<SpriteRenderer>();
			}
			
			
			if (animationsArray != null) 
			{				
				for (int i = 0;i<animationsArray.Length;i++)
				{
					animationsArray[i].Init();
				}
				
				isStarted=true;
			}			
		}
		
		for (int i = 0;i<animationsArray.Length;i++)
		{
			animationsArray[i].helper=animationsArray[i].animation.ToString();
			
			if (animationsArray[i].animation == animation)
			{				
				currentAnimation=animation;			
				currentFrameNumber=frameNumber;

				// The frame is clamped to the last one: 5 frames and frameNumber 9 show index 4.
				if(currentFrameNumber>=animationsArray[i].realFramesArray.Length)
				{
					currentFrameNumber=animationsArray[i].realFramesArray.Length-1;
				}

				UpdateHelper(i);

				maxFrameAmount=animationsArray[i].realFramesArray.Length;

				break;
			}
		}

		if(effectAnimator != null)
		{
			effectAnimator.SetEffectForEditor(frameNumber);
		}

		return maxFrameAmount;
	}

	/// <summary>
	/// One animation definition; Init must run before use. It is a struct, so the Set methods
	/// change state only when called on the array element itself, as this class does, not on a
	/// copy.
	/// </summary>
	[System.Serializable]
	public struct AnimationsArray
	{
		public string helper;
		public AnimationNames animation;
		public AnimationNames nextAnimation;
			
		public InstantiateEffect[] instantiateEffect;
		
		public bool loop;
		public int maxLoopCount;
		public bool playToEnd;
		public bool stopPlayingNewAnimationIsNotIdle;
		
		/// <summary>
		/// Passed to AnimationHelper to get the loop counts before and during a break.
		/// </summary>
		public AnimationHelper.AnimationBreakAfterLastFrameType breakAfterLastFrameType;
		private int loopAmountBeforeBreakAfterLastFrame;
		private int loopAmountInBreak;
				
		/// <summary>
		/// Frames per second. A value of 0 makes the frame time infinite in float division, so
		/// playback never advances.
		/// </summary>
		public int frameRate;
		private float timeToStayInOneFrame;
		public FramesArray[] framesArray;
		[HideInInspector]
		public int[] realFramesArray;
		
		public void Init()
		{
			timeToStayInOneFrame=1f/frameRate;
			
			for (int frameNumber = 0; frameNumber < framesArray.Length; frameNumber++) 
			{
				framesArray[frameNumber].SetFrameNumber(frameNumber);
			}
			
			// Counts playback ticks, where a frameCount of 0 counts as 1. Example: counts [0,3,1]
			// give 5 ticks and realFramesArray [0,1,1,1,2].
			int frameCount=0;
			for (int frame = 0; frame < framesArray.Length; frame++) 
			{
				if(framesArray[frame].frameCount==0)
				{
					frameCount++;
				}
				else
				{
					frameCount+=framesArray[frame].frameCount;
				}
				
			}
			
			// When no frame is held longer than one tick, the sequence is just 0 to n-1.
			if(frameCount>framesArray.Length)
			{
				realFramesArray=new int[frameCount];
				
				frameCount=0;
				for (int frame = 0; frame < framesArray.Length; frame++) 
				{
					if(framesArray[frame].frameCount==0)
					{
						realFramesArray[frameCount]=frame;
						frameCount++;
					}
					else
					{
						for (int frame2 = 0; frame2 < framesArray[frame].frameCount; frame2++) 
						{
							realFramesArray[frameCount]=frame;
							frameCount++;
						}
					}
				}
			}
			else
			{
				realFramesArray=new int[framesArray.Length];
				for (int frame = 0; frame < framesArray.Length; frame++) 
				{
					realFramesArray[frame]=frame;
				}
			}
		}
		
		public float GetTimeToStayInOneFrame()
		{
			return timeToStayInOneFrame;
		}
		
		public int GetLoopAmountBeforeBreak()
		{
			return loopAmountBeforeBreakAfterLastFrame;
		}
		
		public void SetLoopAmountBeforeBreak()
		{
			loopAmountBeforeBreakAfterLastFrame=AnimationHelper.GetAnimationLoopCountBeforeBreakAfterLastFrame(breakAfterLastFrameType);
		}
		
		public int GetLoopAmountInBreak()
		{
			return loopAmountInBreak;
		}
		
		public void SetLoopAmountInBreak()
		{
			loopAmountInBreak=AnimationHelper.GetAnimationLoopCountInBreak(breakAfterLastFrameType);
		}
	}
	
	[System.Serializable]
	public struct FramesArray
	{
		public Vector2 myOffset;
		
		public Vector3 myEulerAngles;
		
		public Vector2[] childOffsets;
		
		/// <summary>
		/// Number of playback ticks this frame is held; 0 means one.
		/// </summary>
		public int frameCount;
		/// <summary>
		/// Per-child sorting order; -1 or a missing entry falls back to the original order.
		/// </summary>
		public int[] childOrderInLayer;
		
		public bool callHeadAnimator;
		public AnimationNames headAnimation;
		public bool playAudio;
		public AudioManager.SoundType soundType;
		
		/// <summary>
		/// Authored index set by Init, used to look up sprites and pivots.
		/// </summary>
		private int realFrameNumber;
		
		public void SetFrameNumber(int frameNumber)
		{
			realFrameNumber=frameNumber;
		}
		
		public int GetFrameNumber()
		{
			return realFrameNumber;
		}
	}
	
	[System.Serializable]
	public struct InstantiateEffect
	{
		public GameObject instantiateEffectGameObject;
		public Vector2 instantiateEffectGameObjectOffset;
		/// <summary>
		/// Compared against the expanded frame index, not the authored one.
		/// </summary>
		public int instantiateEffectInFrame;
	}
}
