/*
 * Drives the player's layered sprite animation. PlayMainAnimation takes one requested animation
 * and works through it in order. It handles visibility, sorting layer, landing dust and leaving a
 * reserved seat or coffin. Then it splits the request into per-part animations for torso, top arm,
 * bottom arm, legs and back, plays each on its own animator, and ends with the head and face
 * logic. SetFacialExpression only records a face request in shared fields;
 * PlayMainAnimationHeadHelper uses them, and HeadHelperResetCalls clears them at the end of each
 * call. Hit, death, sit and invisible entry points set their own state and then route through
 * PlayMainAnimation, while the aim and flip helpers mirror the body through the sign of
 * wrapperDirectionScale's x scale.
 */
using BasicTypes;
using System;
using UnityEngine;
using UnityEngine.Networking;

public partial class Player : MonoBehaviour
{
    #region HELPERS
    public void PlayMainAnimation(AnimationNames animation, float targetPositionX = 0f, float targetPositionY = 0f, float rotatingTopArmAngle = 0f)
    {
        // This method can be reached before the normal start path has run, so MyStart is called
        // lazily to make sure the animators and the wrapper used below are set up.
        if (!isStartDone)
        {
            MyStart();
        }

        // tempAnimation is the working copy of the request and may be rewritten below (ThrowBlock
        // becomes Hit), while the animation parameter keeps the original value so throws can still
        // be told apart later.
        tempAnimation = animation;
        // Invisible only records the animation on the torso animator, so later calls can read it
        // back, then hides the wrapper and the name tag and returns without touching any other
        // body part.
        if (tempAnimation == AnimationNames.Invisible)
        {
            playerTorsoAnimator.SetCurrentAnimation(tempAnimation);
            if (wrapper.activeSelf)
            {
                wrapper.SetActive(false);
                if (playerNameGameObject != null && playerNameGameObject.activeSelf)
                {
                    playerNameGameObject.SetActive(false);
                }
            }

            return;
        }
        else if (!wrapper.activeSelf)
        {
            // Coming back from Invisible, an Idle request leaves the player hidden and only a
            // different request shows the wrapper again. For example, with the torso on Invisible,
            // Idle keeps it hidden and Move shows the wrapper and the name.
            if (!(tempAnimation == AnimationNames.Idle && playerTorsoAnimator.GetCurrentAnimation() == AnimationNames.Invisible))
            {
                wrapper.SetActive(true);
                if (playerNameGameObject != null && !playerNameGameObject.activeSelf)
                {
                    playerNameGameObject.SetActive(true);
                }
            }
        }

        // Leaving any of the three seat poses restores the Player sorting layer that
        // DoSitAnimation changed. The exception is Idle with jump not held, because that request
        // keeps the player seated.
        if (playerTorsoAnimator.GetCurrentAnimation() == AnimationNames.Sit)
        {
            if (!(tempAnimation == AnimationNames.Idle && jumpButton == false))
            {
                SetPlayerSortingOrderName(BlockSortingLayerType.Player);
            }
        }
        else if (playerTorsoAnimator.GetCurrentAnimation() == AnimationNames.SitInBath)
        {
            if (!(tempAnimation == AnimationNames.Idle && jumpButton == false))
            {
                SetPlayerSortingOrderName(BlockSortingLayerType.Player);
            }
        }
        else if (playerTorsoAnimator.GetCurrentAnimation() == AnimationNames.SleepInBed)
        {
            if (!(tempAnimation == AnimationNames.Idle && jumpButton == false))
            {
                SetPlayerSortingOrderName(BlockSortingLayerType.Player);
            }
        }

        // Landing dust fires once when the player is grounded and the torso was on a fall
        // animation that the request now replaces. skipFirstFallPlayerDust is a one-shot flag that
        // swallows one such landing. The landing sound uses the material of the block below and
        // gets distance 0 for the local player, or the distance to the local player for remote
        // ones.
        if (playerCharacterController2D.isGrounded)
        {
            if (playerTorsoAnimator.GetCurrentAnimation() == AnimationNames.Fall && tempAnimation != AnimationNames.Fall ||
                playerTorsoAnimator.GetCurrentAnimation() == AnimationNames.FallParachute && tempAnimation != AnimationNames.FallParachute ||
                playerTorsoAnimator.GetCurrentAnimation() == AnimationNames.StartFall && tempAnimation != AnimationNames.StartFall)
            {
                if (skipFirstFallPlayerDust)
                {
                    skipFirstFallPlayerDust = false;
                }
                else
                {
                    if (playerDust != null)
                    {
                        if (playerDust.CanActivate())
                        {
                            playerDust.Activate(playerDust.transform.parent.position);
                            // updated 0.3.9 for sound effects. //
                            ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.PlayerLanding, ConfigData.GetBlockMaterialClass(GetBelowBlockTypeWithCollider()), isLocalPlayer ? 0.0f : Functions.GetDistanceFromLocalPlayer(myTransform));
                        }
                    }
                }
            }
        }

        // Idle while sitting or in the bath, with no button held, keeps the seat pose. Only the
        // head is updated and the one-shot head flags are reset, and the method returns before any
        // body animator is touched.
        if (tempAnimation == AnimationNames.Idle &&
            (playerTorsoAnimator.GetCurrentAnimation() == AnimationNames.Sit ||
            playerTorsoAnimator.GetCurrentAnimation() == AnimationNames.SitInBath))
        {
            if (!useButton && !rightButton && !leftButton && !jumpButton)
            {
                PlayMainAnimationHeadHelper(false, animation);
                HeadHelperResetCalls();

                return;
            }
        }
        else if (tempAnimation == AnimationNames.Idle && playerTorsoAnimator.GetCurrentAnimation() == AnimationNames.SleepInBed)
        {
            // In bed, or while hidden, an Idle with no input returns straight away without even
            // updating the head, so the pose stays as it is.
            if (!useButton && !rightButton && !leftButton && !jumpButton)
            {
                return;
            }
        }
        else if (tempAnimation == AnimationNames.Idle && playerTorsoAnimator.GetCurrentAnimation() == AnimationNames.Invisible)
        {
            if (!useButton && !rightButton && !leftButton && !jumpButton)
            {
                return;
            }
        }
        // Only the local player frees a reserved block and sends the item update; other clients
        // learn about it from that message.
        if (isLocalPlayer)
        {
            // if the movement is on and the animation is not standing animation, play standing animation and make blocks react to it (for example, put player away from seat). //
            if (doBlocksNeedInputAfterReserved)
            {
                // in //
                if (tempAnimation != AnimationNames.Invisible && playerTorsoAnimator.GetCurrentAnimation() == AnimationNames.Invisible)
                {
                    if (ControllerHelper.worldController.world.GetBlockType(reservedMapPointWhenBlocksNeedInput) == World.BlockType.Coffin ||
                        ControllerHelper.worldController.world.GetBlockType(reservedMapPointWhenBlocksNeedInput) == World.BlockType.Sargophagus)
                    {
                        // Sprite animation, when going in.
                        if(((IReservedPosition)ControllerHelper.worldController.world.worldItemsData[reservedMapPointWhenBlocksNeedInput.x][reservedMapPointWhenBlocksNeedInput.y]).GetIsClosed() == false)
                        {
                            ControllerHelper.worldController.ActivateSpriteAnimation(reservedMapPointWhenBlocksNeedInput);
                        }
                        ((IReservedPosition)ControllerHelper.worldController.world.worldItemsData[reservedMapPointWhenBlocksNeedInput.x][reservedMapPointWhenBlocksNeedInput.y]).SetIsPlayerIn(false);
                        ((IReservedPosition)ControllerHelper.worldController.world.worldItemsData[reservedMapPointWhenBlocksNeedInput.x][reservedMapPointWhenBlocksNeedInput.y]).SetPlayerId(string.Empty);

                        // The item now has no player and an empty player id, and it is sent so
                        // other clients also see the slot as free.
                        OutgoingMessages.SendWorldItemUpdateMessage(reservedMapPointWhenBlocksNeedInput,
                        ControllerHelper.worldController.world.worldItemsData[reservedMapPointWhenBlocksNeedInput.x][reservedMapPointWhenBlocksNeedInput.y],
                        ConfigData.GetToolUsableForBlock(ControllerHelper.worldController.world.worldItemsData[reservedMapPointWhenBlocksNeedInput.x][reservedMapPointWhenBlocksNeedInput.y].blockType));
                        // Audio manager, when going out.
                        ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.GoOutFrom, currentPlayerPositionBlockType, isLocalPlayer ? 0.0f : Functions.GetDistanceFromLocalPlayer(myTransform));
                    }
                    // The flag is cleared even when the block is not coffin-type, so the
                    // reservation ends as soon as the player becomes visible again.
                    doBlocksNeedInputAfterReserved = false;
                }
                // out //
                else
                {
                    // This is the "out" case: the torso is in a seat pose and the request is
                    // something else, so the player is leaving the seat.
                    if (tempAnimation != AnimationNames.Sit && playerTorsoAnimator.GetCurrentAnimation() == AnimationNames.Sit ||
                        tempAnimation != AnimationNames.SitInBath && playerTorsoAnimator.GetCurrentAnimation() == AnimationNames.SitInBath ||
                        tempAnimation != AnimationNames.SleepInBed && playerTorsoAnimator.GetCurrentAnimation() == AnimationNames.SleepInBed)
                    {
                        // The seat is only released if its block still allows sitting. The sprite
                        // animation is stopped at currentPlayerMapPoint, while the item data comes
                        // from the reserved point.
                        if (ConfigData.CanSitDownToBlock(ControllerHelper.worldController.world.GetBlockType(reservedMapPointWhenBlocksNeedInput)))
                        {
                            ControllerHelper.worldController.DeactivateSpriteAnimation(currentPlayerMapPoint);
                            ((IReservedPosition)ControllerHelper.worldController.world.worldItemsData[reservedMapPointWhenBlocksNeedInput.x][reservedMapPointWhenBlocksNeedInput.y]).SetIsPlayerIn(false);
                            ((IReservedPosition)ControllerHelper.worldController.world.worldItemsData[reservedMapPointWhenBlocksNeedInput.x][reservedMapPointWhenBlocksNeedInput.y]).SetPlayerId(string.Empty);

                            OutgoingMessages.SendWorldItemUpdateMessage(reservedMapPointWhenBlocksNeedInput,
                            ControllerHelper.worldController.world.worldItemsData[reservedMapPointWhenBlocksNeedInput.x][reservedMapPointWhenBlocksNeedInput.y],
                            ConfigData.GetToolUsableForBlock(ControllerHelper.worldController.world.worldItemsData[reservedMapPointWhenBlocksNeedInput.x][reservedMapPointWhenBlocksNeedInput.y].blockType));

                            // Audio manager, when going out.
                            ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.GoOutFrom, currentPlayerPositionBlockType, isLocalPlayer ? 0.0f : Functions.GetDistanceFromLocalPlayer(myTransform));
                        }
                        // As in the "in" case, the reservation flag is cleared whether or not the
                        // block allowed sitting.
                        doBlocksNeedInputAfterReserved = false;
                    }
                }
            }
        }

        // Body parts play a throw as Hit. The original animation argument is still checked further
        // down to skip the gun swap and to launch the projectile.
        if (tempAnimation == AnimationNames.ThrowBlock)
        {
            tempAnimation = AnimationNames.Hit;
        }

        // Every part starts out with the same animation, and the branches below override single
        // parts.
        tempAnimationTorso = tempAnimation;
        tempAnimationTopArm = tempAnimation;
        tempAnimationBottomArm = tempAnimation;
        tempAnimationLegs = tempAnimation;
        tempAnimationBack = tempAnimation;
        // setCurrentFrameToZero is passed to each ShouldPlay. Wing jumps and hits set it so they
        // restart from frame 0 instead of carrying on from the current frame.
        bool setCurrentFrameToZero = false;

        // Change jump animation based on wings. //
        if (myPlayerData != null && ConfigData.IsBlockTypeWings(myPlayerData.GetPlayerHotSpot(28)) && tempAnimationBack == AnimationNames.Jump)
        {
            // When the block at player hot spot 28 counts as wings, a jump plays JumpWings on the
            // back layer only.
            tempAnimationBack = AnimationNames.JumpWings;
            setCurrentFrameToZero = true;
        }

        // Play hit animation. //
        if (tempAnimation == AnimationNames.Hit)
        {
            // Repeated hits must restart, so each hit request forces frame 0.
            setCurrentFrameToZero = true;

            // Shoot
            if (animation != AnimationNames.ThrowBlock && ConfigData.GetBlockHandItemType(GetTopArmBlockType()) == PlayerData.HandItemType.Gun)
            {
                // With a gun held, a plain hit (not a throw) becomes Shoot on all five parts.
                tempAnimationTorso = AnimationNames.Shoot;
                tempAnimationTopArm = AnimationNames.Shoot;
                tempAnimationBottomArm = AnimationNames.Shoot;
                tempAnimationLegs = AnimationNames.Shoot;
                tempAnimationBack = AnimationNames.Shoot;
            }

            // While moving on the ground, only torso and legs switch to moving variants: with a
            // gun the torso plays ShootMove and the legs HitMove, otherwise both play HitMove. The
            // arms and back keep Hit or Shoot.
            if (velocity.x != 0.0f && playerCharacterController2D.isGrounded)    // with machine gun, hit animation is gotten over.
            {
                // Hit, move
                if (animation != AnimationNames.ThrowBlock && ConfigData.GetBlockHandItemType(GetTopArmBlockType()) == PlayerData.HandItemType.Gun)
                {
                    // Shoot, move
                    tempAnimationTorso = AnimationNames.ShootMove;
                    tempAnimationLegs = AnimationNames.HitMove;
                }
                else
                {
                    tempAnimationTorso = AnimationNames.HitMove;
                    tempAnimationLegs = AnimationNames.HitMove;
                }
            }
        }
        // Play shoot animation. //
        else if (ConfigData.GetBlockHandItemType(GetTopArmBlockType()) == PlayerData.HandItemType.Gun &&
            tempAnimation != AnimationNames.Dying &&
            tempAnimation != AnimationNames.RockRock &&
            tempAnimation != AnimationNames.Surprised &&
            tempAnimation != AnimationNames.Dunno &&
            tempAnimation != AnimationNames.Furious &&
            tempAnimation != AnimationNames.PointForward &&
            tempAnimation != AnimationNames.ThumbsUp &&
            tempAnimation != AnimationNames.JollyArms &&
            tempAnimation != AnimationNames.Depressed &&
            tempAnimation != AnimationNames.DepressedLoop &&
            tempAnimation != AnimationNames.Honk &&
            tempAnimation != AnimationNames.Applause &&
            tempAnimation != AnimationNames.Wave &&
            tempAnimation != AnimationNames.Waveone &&
            tempAnimation != AnimationNames.Wink &&
            tempAnimation != AnimationNames.Tired &&
            tempAnimation != AnimationNames.Sleep &&
            tempAnimation != AnimationNames.Sit &&
            tempAnimation != AnimationNames.SitInBath &&
            tempAnimation != AnimationNames.SleepInBed &&
            tempAnimation != AnimationNames.Hit
            )
        {
            // Idle only switches the top arm to HoldGun once the arm no longer has to play its
            // current animation to the end, so for example a shot finishes first.
            if (tempAnimation != AnimationNames.Idle || (tempAnimation == AnimationNames.Idle && !playerTopArmAnimator.GetShouldPlayToEnd()))
            {
                tempAnimationTopArm = AnimationNames.HoldGun;
            }
        }

        // shouldChangeHeadAnimationToNormalIfNeeded tells the head helper whether the torso
        // started something new. shouldPlayPlayerFallEffect gates whether the other four body
        // parts are updated at all.
        bool shouldChangeHeadAnimationToNormalIfNeeded = false;
        bool shouldPlayPlayerFallEffect = true;

        // The torso is checked first and leads. When it starts a new animation, the head may fall
        // back to its normal face.
        if (playerTorsoAnimator.ShouldPlay(tempAnimationTorso, true, setCurrentFrameToZero))
        {
            playerTorsoAnimator.Play(tempAnimationTorso);
            shouldChangeHeadAnimationToNormalIfNeeded = true;
        }
        else
        {
            if (tempAnimation == AnimationNames.Move)
            {
                // If the torso is already playing Move, the other four parts are skipped for this
                // call, so repeated Move requests don't restart arms, legs or back.
                shouldPlayPlayerFallEffect = false;
            }
        }
        if (shouldPlayPlayerFallEffect)
        {
            if (playerTopArmAnimator.ShouldPlay(tempAnimationTopArm, true, setCurrentFrameToZero))
            {
                // The arm is rotated before Play so the new animation starts at the current aim
                // angle.
                RotateTopArm(rotatingTopArmAngle);
                playerTopArmAnimator.Play(tempAnimationTopArm, targetPositionX, targetPositionY);

                if (topArmItem != null)
                {
                    // A throw hides the held item and launches the next projectile from the
                    // throwBlocks pool, starting at the glove.
                    if (animation == AnimationNames.ThrowBlock)
                    {
                        if (topArmItem.activeSelf)
                        {
                            topArmItem.SetActive(false);
                        }
                        throwBlocksIndex++;
                        // The pool is used round-robin, and the oldest projectile is reused. For
                        // example, with Length 4 the index goes 3 → 4 → 0.
                        throwBlocksIndex %= throwBlocks.Length;
                        if (throwBlocks[throwBlocksIndex] != null)
                        {
                            // Only the SetSeed tool passes true as the last argument; every other
                            // tool passes false.
                            if (throwBlockSelectedTool == WorldController.SelectedTool.SetSeed)
                            {
                                throwBlocks[throwBlocksIndex].ThrowBlockToTarget(
                                    throwBlockBlockType,
                                    topArmGlove.transform.position,
                                    throwBlockTargetPosition, true);
                            }
                            else
                            {
                                throwBlocks[throwBlocksIndex].ThrowBlockToTarget(
                                    throwBlockBlockType,
                                    topArmGlove.transform.position,
                                    throwBlockTargetPosition, false);
                            }
                        }
                        // updated 0.3.9 for sound effects. //
                        ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.ThrowBlock, isLocalPlayer ? 0.0f : Functions.GetDistanceFromLocalPlayer(GetPlayerCenterPoint()));
                    }
                    else if (!topArmItem.activeSelf)
                    {
                        // Any non-throw animation on the top arm shows the held item again if it
                        // was hidden.
                        topArmItem.SetActive(true);
                    }
                }
            }
            if (playerBottomArmAnimator.ShouldPlay(tempAnimationBottomArm, true, setCurrentFrameToZero))
            {
                playerBottomArmAnimator.Play(tempAnimationBottomArm);
            }
            // Switching the legs into HitMove from anything except Hit never resets the frame, so
            // the walk cycle continues. Going from Hit to HitMove follows setCurrentFrameToZero.
            if (playerLegsAnimator.ShouldPlay(tempAnimationLegs, true, (tempAnimationLegs == AnimationNames.HitMove && playerLegsAnimator.GetCurrentAnimation() != AnimationNames.Hit ? false : setCurrentFrameToZero)))
            {
                playerLegsAnimator.Play(tempAnimationLegs);
            }
            // The back layer only plays if the config allows it for the back's first block type
            // and the torso animation that was just set.
            if (ConfigData.ShouldPlayBackAnimation(playerBackAnimator.blockTypes[0], playerTorsoAnimator.GetCurrentAnimation()) &&
                playerBackAnimator.ShouldPlay(tempAnimationBack, true, setCurrentFrameToZero))
            {
                playerBackAnimator.Play(tempAnimationBack);
            }
        }
        // This is an aim correction for a held gun. When the arm angle differs from the requested
        // one and the arm is not mid-Shoot, the arm turns even if its animation did not change.
        // isForceTopArmRotateDone skips this.
        if (ConfigData.GetBlockHandItemType(GetTopArmBlockType()) == PlayerData.HandItemType.Gun)
        {
            if (!isForceTopArmRotateDone)
            {
                if (rotatingTopArmEulerAngles.z != rotatingTopArmAngle && playerTopArmAnimator.GetCurrentAnimation() != AnimationNames.Shoot)
                {
                    RotateTopArm(rotatingTopArmAngle);
                }
            }
        }

        // The face follows the body only when the mask allows it; otherwise the head shows one
        // fixed configured animation.
        if (ConfigData.ShouldChangeHeadAnimationByMask(GetMaskBlockType()))
        {
            // Prioritization reasons for wink. DO NOT MOVE ABOVE "ShouldChangeHeadAnimationByMask". //
            if (playerTorsoAnimator.GetCurrentAnimation() != AnimationNames.Wink)
            {
                // Prioritization reasons for Furious and sleep. //
                if (playerTorsoAnimator.GetCurrentAnimation() == AnimationNames.Furious ||
                    playerTorsoAnimator.GetCurrentAnimation() == AnimationNames.Sleep)
                {
                    // Furious and Sleep take their face from the config for the torso's current
                    // frame number, which keeps the face in step with the body frame by frame.
                    headAnimation = ConfigData.GetAnimationDefaultFacialExpression(playerTorsoAnimator.GetCurrentAnimation(),
                        ConfigData.GetFaceAnimation(myPlayerData.defaultFaceAnimationIndex),
                        playerTorsoAnimator.GetCurrentFrameNumber());
                    if (playerHeadAnimator.ShouldPlay(headAnimation, true))
                    {
                        playerHeadAnimator.Play(headAnimation, headForceKeepOnTime);
                    }
                }
                else
                {
                    PlayMainAnimationHeadHelper(shouldChangeHeadAnimationToNormalIfNeeded, animation);
                }
            }
        }
        else if (playerHeadAnimator.ShouldPlay(ConfigData.playerHeadAnimationWhenMaskShouldNotChangeIt, true))
        {
            playerHeadAnimator.Play(ConfigData.playerHeadAnimationWhenMaskShouldNotChangeIt);
        }

        // Reset for next time when these will be used. //
        HeadHelperResetCalls();
    }
    /// <summary>
    /// Chooses the head animation. It may drop a forced or "not near enough" face back to the
    /// player's default face, then plays it and keeps forced faces on for their hold time.
    /// </summary>
    private void PlayMainAnimationHeadHelper(bool didTorsoChangeAnimation, AnimationNames animation)
    {
        // Should the animation that includes forced keep animation in on, be changed to normal face animation? Just if it hasn't already been changed by the code flow. //
        if (!headForceAnimationCallDone)
        {
            // The default face is used when: the previous call had a locked face that can now be
            // overridden; the torso changed animation; the "not near enough" face is on and the
            // request isn't Idle; or that face is on with Idle and nothing was locked last time.
            if (wasThereHeadForceAnimationInLastFrame && playerHeadAnimator.CanOverrideAnimation() ||
                didTorsoChangeAnimation ||
                playerHeadAnimator.GetNotNearEnoughFaceAnimationIsOn() && animation != AnimationNames.Idle ||
                playerHeadAnimator.GetNotNearEnoughFaceAnimationIsOn() && animation == AnimationNames.Idle && !wasThereHeadForceAnimationInLastFrame)
            {
                if (myPlayerData != null)
                {
                    // The default face depends on the animation and the player's chosen face
                    // index. Without player data it falls back to FaceHappy.
                    headAnimation = ConfigData.GetAnimationDefaultFacialExpression(animation, ConfigData.GetFaceAnimation(myPlayerData.defaultFaceAnimationIndex));
                }
                else
                {
                    headAnimation = AnimationNames.FaceHappy;
                }

                // Clearing the override and the hold time lets this default face give way to any
                // later forced face.
                headOverrideKeepAnimationOn = false;
                headForceKeepOnTime = 0.0f;

                if (playerHeadAnimator.GetNotNearEnoughFaceAnimationIsOn() && animation != AnimationNames.Idle)
                {
                    // The cooldown is only zeroed for a non-Idle request, so an action ends the
                    // "not near enough" face at once, while Idle only switches the flag off.
                    playerHeadAnimator.SetKeepThisAnimationOnCooldownCounter(0.0f);
                }
                playerHeadAnimator.SetNotNearEnoughFaceAnimationIsOn(false);

                // Restores the reset value of the last too-far touch point, so the next too-far
                // placement is not matched against the old one.
                lastTouchMapPointWhenTryingToPlaceBlockTooFar = lastTouchMapPointWhenTryingToPlaceBlockTooFarReset;
            }
        }
        if (playerHeadAnimator.ShouldPlay(headAnimation, headOverrideKeepAnimationOn))
        {
            if (ConfigData.ShouldChangeHeadAnimationByMask(GetMaskBlockType()))
            {
                // The mask check is repeated here because the helper is also called from the
                // seated Idle path, which skips the check in PlayMainAnimation.
                playerHeadAnimator.Play(headAnimation, headForceKeepOnTime);
            }
            else
            {
                playerHeadAnimator.Play(ConfigData.playerHeadAnimationWhenMaskShouldNotChangeIt, headForceKeepOnTime);
            }
            // Player will see for example the surprised face animation for sure after normal animation. //
            if(headForceAnimationCallDone)
            {
                // A forced face gets its hold time as a cooldown, so it stays visible for at least
                // that long.
                playerHeadAnimator.SetKeepThisAnimationOnCooldownCounter(headForceKeepOnTime);
            }
        }
        else if(headForceAnimationCallDone)
        {
            // If the forced face is already showing, its cooldown is refreshed, so a repeated
            // request extends it.
            if (playerHeadAnimator.IsSameAnimation(headAnimation))
            {
                playerHeadAnimator.SetKeepThisAnimationOnCooldownCounter(headForceKeepOnTime);
            }
        }
    }
    private void HeadHelperResetCalls()
    {
        headForceAnimationCallDone = false;
        // This records whether the head is locked at the end of this call; the next call's head
        // helper reads it as the "last frame" state.
        wasThereHeadForceAnimationInLastFrame = !playerHeadAnimator.CanOverrideAnimation();
    }
    public void SetAnimationHotSpot(
        AnimationHotSpots animationHotSpot,
        World.BlockType blockType)
    {
        // Jump mode is updated first, then each of the six animators switches every slot whose hot
        // spot matches. An animator with several matching slots changes all of them.
        SetPlayerJumpModeIfNeeded(animationHotSpot, blockType);

        SetAnimationHotSpotHelper(playerHeadAnimator, animationHotSpot, blockType);
        SetAnimationHotSpotHelper(playerTorsoAnimator, animationHotSpot, blockType);
        SetAnimationHotSpotHelper(playerTopArmAnimator, animationHotSpot, blockType);
        SetAnimationHotSpotHelper(playerBottomArmAnimator, animationHotSpot, blockType);
        SetAnimationHotSpotHelper(playerLegsAnimator, animationHotSpot, blockType);
        SetAnimationHotSpotHelper(playerBackAnimator, animationHotSpot, blockType);
    }
    private void SetAnimationHotSpotHelper(AnimatorJalvovik animatorJalvovik, AnimationHotSpots animationHotSpot, World.BlockType blockType)
    {
        for (int i = 0; i < animatorJalvovik.animationHotSpots.Length; i++)
        {
            if (animatorJalvovik.animationHotSpots[i] == animationHotSpot)
            {
                animatorJalvovik.ChangeHotSpotBlockType(i, blockType);
            }
        }
    }
    public void SetGender()
    {
        // Without player data nothing changes. The eyelid renderers are only toggled when the
        // eyelids object and both renderers exist, and any other gender value leaves both as they
        // were.
        if (myPlayerData != null)
        {
            if (playerHeadAnimator != null)
            {
                playerHeadAnimator.SetGender(myPlayerData.gender);
            }

            if (eyeLids != null)
            {
                if (eyeLidsSpriteRendererMale != null &&
                    eyeLidsSpriteRendererFemale != null)
                {
                    switch (myPlayerData.gender)
                    {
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
    }
    public void SetFacialExpression(AnimationNames animationName, float forceKeepOnTime)
    {
        // Only records the request; the face is applied during the next PlayMainAnimation through
        // the head helper. headForceAnimationCallDone makes that helper skip its fallback to the
        // default face.
        headForceAnimationCallDone = true;
        headOverrideKeepAnimationOn = true;
        headForceKeepOnTime = forceKeepOnTime;
        headAnimation = animationName;
    }
    #endregion

    #region PLAYER_ANIMATION
    public Direction CountPupilsDirection(Vector2i touchMapPoint)
    {
        // The signed aim angle is bucketed into five directions. For example, 45 gives UpRight,
        // exactly -20 gives Right, and -80 gives Down.
        float rotatingTopArmAngle = CountRotatingTopArmAngle(touchMapPoint);
        if (rotatingTopArmAngle >= 70.0f)
        {
            return Direction.Up;
        }
        else if (rotatingTopArmAngle >= 20.0f)
        {
            return Direction.UpRight;
        }
        else if (rotatingTopArmAngle >= -20.0f)
        {
            return Direction.Right;
        }
        else if (rotatingTopArmAngle >= -70.0f)
        {
            return Direction.DownRight;
        }
        else
        {
            return Direction.Down;
        }
    }
    public float CountRotatingTopArmAngle(Vector2i touchMapPoint)
    {
        // The vector runs from the arm pivot to the touch point. Vector3.Angle is unsigned (0 to
        // 180) and measured against the facing direction, and the sign comes from the vector's y.
        // For example, a point straight up gives 90 in either facing, and a point behind and below
        // gives less than -90.
        Vector3 toTouchVector = ControllerHelper.worldController.ConvertMapPointToWorldPoint(touchMapPoint) - rotatingTopArm.position;
        float touchAngle = Vector3.Angle(wrapperDirectionScale.localScale.x > 0.0f ? myTransform.right : -myTransform.right, toTouchVector) * (toTouchVector.y >= 0.0f ? 1.0f : -1.0f);

        return touchAngle;
    }
    public void RotateTopArm(float touchAngle)
    {
        rotatingTopArmEulerAngles = rotatingTopArm.eulerAngles;
        // When facing left the wrapper is mirrored, so the z rotation is negated. For example, an
        // aim of 30 while facing left becomes -30.
        rotatingTopArmEulerAngles.z = touchAngle * (wrapperDirectionScale.localScale.x > 0.0f ? 1.0f : -1.0f);
        rotatingTopArm.eulerAngles = rotatingTopArmEulerAngles;
    }
    public void FlipToRight()
    {
        // Flipping only negates the x scale when it is negative, so repeated calls don't toggle
        // the direction back and forth.
        if (wrapperDirectionScale.localScale.x < 0.0f)
        {
            wrapperDirectionScale.localScale = new Vector3(-wrapperDirectionScale.localScale.x, wrapperDirectionScale.localScale.y, wrapperDirectionScale.localScale.z);
        }
    }
    public void CheckIfShouldFlipPlayer(Vector2i touchMapPoint)
    {
        // A touch to the right of the player faces right; a touch at the same x or to the left
        // faces left.
        if (ControllerHelper.worldController.ConvertMapPointToWorldPoint(touchMapPoint).x > myTransform.position.x)
        {
            FlipToRight();
            if (lastPlayerDirection != Direction.Right)
            {
                lastPlayerDirection = Direction.Right;
            }
        }
        else
        {
            FlipToLeft();
            if (lastPlayerDirection != Direction.Left)
            {
                lastPlayerDirection = Direction.Left;
            }
        }
    }
    public Direction GetLastPlayerDirection()
    {
        return lastPlayerDirection;
    }
    public void FlipToLeft()
    {
        if (wrapperDirectionScale.localScale.x > 0.0f)
        {
            wrapperDirectionScale.localScale = new Vector3(-wrapperDirectionScale.localScale.x, wrapperDirectionScale.localScale.y, wrapperDirectionScale.localScale.z);
        }
    }
    public AnimationNames GetCurrentAnimation()
    {
        return playerTorsoAnimator.GetCurrentAnimation();
    }
    // Call this when you are interacting, like putting left/right button down fast or just moving towards your seat. //
    public void CancelReservedPositionAnimation()
    {
        // Clearing the flag first means the Move below skips the seat-release branch of
        // PlayMainAnimation, so no item update is sent from here. The block-interaction cooldown
        // is reset to zero afterwards.
        doBlocksNeedInputAfterReserved = false;

        PlayMainAnimation(AnimationNames.Move);
        cooldownCounterToActivateBlockInteraction = 0.0f;
    }
    public void HandleZoom()
    {
        ControllerHelper.worldController.SetCollectableStackNumberSpriteZoomScale();
    }
    #endregion

    // Dying
    public void ResetAnimationsToIdle()
    {
        // Recorded as a forced default face with no hold time. The play-to-end flags are cleared
        // on all six animators, so Idle isn't blocked by an unfinished animation such as Dying.
        // myPlayerData must not be null here.
        SetFacialExpression(ConfigData.GetFaceAnimation(myPlayerData.defaultFaceAnimationIndex), 0.0f);

        playerHeadAnimator.ResetShouldPlayToEnd();
        playerTorsoAnimator.ResetShouldPlayToEnd();
        playerTopArmAnimator.ResetShouldPlayToEnd();
        playerBottomArmAnimator.ResetShouldPlayToEnd();
        playerLegsAnimator.ResetShouldPlayToEnd();
        playerBackAnimator.ResetShouldPlayToEnd();
        PlayMainAnimation(AnimationNames.Idle);

        SetPupilsDirection(Direction.Center);
        SetPupils();
    }
    // Kill player
    /// <summary>
    /// Kills the player
    /// </summary>
    public void KillPlayer(World.BlockType hitFromBlockBlockType)
    {
        // isDead makes repeated kills no-ops. The dying face is forced for 3 seconds.
        if (!isDead)
        {
            SetFacialExpression(AnimationNames.FaceDying, 3.0f);
            DoDyingAnimation(hitFromBlockBlockType);
        }
    }
    public bool IsPlayerDead()
    {
        return isDead;
    }
    // Dying code from above arranged to different functions
    public void DoDyingAnimation(World.BlockType hitFromBlockBlockType)
    {
        // isDead is set before Dying plays. Only the local player counts the death and reports it
        // to a running world event. The timer and the reset flag are set for the reset that
        // follows the dying animation.
        isDead = true;
        if (isLocalPlayer) myPlayerData.IncreaseDeathCounter();
        if (isLocalPlayer && ControllerHelper.gameplayUI != null && ControllerHelper.gameplayUI.worldRandomEventClientCustomData != null)
        {
            ControllerHelper.gameplayUI.worldRandomEventClientCustomData.EventPlayerDied(currentPlayerMapPoint);
        }
        isDeadTimeCounter = 0.0f;
        isResetDoneAfterDyingAnimation = false;
        ControllerHelper.freeSpaceController.ForceUpdate();

        PlayMainAnimation(AnimationNames.Dying);

        ControllerHelper.playerNamesManager.HideAllWrenches();
        // Updated 0.3.9 for sound effects. //
        ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.PlayerDying, isLocalPlayer ? 0.0f : Functions.GetDistanceFromLocalPlayer(myTransform));
    }

    // Did take hit stunned animation.
    public void DoTakeHitStunnedAnimation(World.BlockType hitFromBlockBlockType)
    {
        // The local player also sends the sound type and the block type as ints so other clients
        // can play it, and every client plays the sound locally.
        PlayMainAnimation(AnimationNames.TakeHit);
        // Audio sender for received hits. //
        if(isLocalPlayer)
        {
            OutgoingMessages.SendPlayPlayerAudioMessage((int)AudioManager.SoundType.GotHitFromBlock, (int)hitFromBlockBlockType);
        }
        ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.GotHitFromBlock, hitFromBlockBlockType, isLocalPlayer ? 0.0f : Functions.GetDistanceFromLocalPlayer(myTransform));
    }

    public void TakeHitFromOtherPlayer(string strikerUserID, bool doVelocityChange, bool doTakeHitEffect)
    {
        if (doVelocityChange)
        {
            // The knockback source is the local player's transform when the local player struck,
            // otherwise the striker's object. If that lookup returns null, the helper vector keeps
            // the position it held before.
            if (StaticPlayer.playerData.playerId.Equals(strikerUserID))
            {
                tempDoTakeHitNotStunnedAnimationVectorHelper = ControllerHelper.worldController.player.transform.position;
            }
            else
            {
                tempDoTakeHitNotStunnedAnimationStrikerGameObject = NetworkPlayers.GetOtherPlayerGameObject(strikerUserID);
                if (tempDoTakeHitNotStunnedAnimationStrikerGameObject != null)
                {
                    tempDoTakeHitNotStunnedAnimationVectorHelper = tempDoTakeHitNotStunnedAnimationStrikerGameObject.transform.position;
                }
            }

            // Knockback from being hit. //
            velocityChangeFromHit = 0f;
            // Multiply the max for if this guy is in the air (half of the power if in the air). //
            velocityChangeFromHitMax = ConfigData.playerHitOtherPlayerVelocityMax * (playerCharacterController2D.isGrounded ? 1.0f : 0.5f);
            // The push is away from the striker, and a tie in x pushes right.
            if (myTransform.position.x >= tempDoTakeHitNotStunnedAnimationVectorHelper.x)
            {
                velocityChangeFromHitDirection = Direction.Right;
            }
            else
            {
                velocityChangeFromHitDirection = Direction.Left;
            }

            // velocityChangeFromHit starts at 0 and this flag marks the knockback as pending for
            // the movement code that applies it.
            didTakeVelocityChangeFromHit = true;
        }
        DoTakeHitNotStunnedAnimation(doTakeHitEffect);

        ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.GotHitFromOtherPlayer, isLocalPlayer ? 0.0f : Functions.GetDistanceFromLocalPlayer(myTransform));
    }

    // Knockback away from an AI enemy or trap at sourcePosition, stronger for the stronger touch models. //
    public void AIEnemyTouchKnockbackHelper(Vector3 sourcePosition, AIDamageModelType damageType)
    {
        // Only the three touch knockback types push. Weak, Medium and Strong scale the max by 1,
        // 1.5 and 2, and any other damage type returns with no knockback. For example, Strong in
        // the air gives M * 2 * 0.5 = M.
        float strength;
        switch (damageType)
        {
            case AIDamageModelType.TouchKnockbackWeak: strength = 1.0f; break;
            case AIDamageModelType.TouchKnockbackMedium: strength = 1.5f; break;
            case AIDamageModelType.TouchKnockbackStrong: strength = 2.0f; break;
            default: return;
        }
        velocityChangeFromHit = 0f;
        velocityChangeFromHitMax = ConfigData.playerHitOtherPlayerVelocityMax * strength * (playerCharacterController2D.isGrounded ? 1.0f : 0.5f);
        velocityChangeFromHitDirection = myTransform.position.x >= sourcePosition.x ? Direction.Right : Direction.Left;
        didTakeVelocityChangeFromHit = true;
    }

    // Set everything as 0 or false here to make receiving hits better. //
    public void DoTakeHitNotStunnedAnimation(bool doTakeHitEffect)
    {
        // A hit shows the devastated face for 0.6 seconds and restarts the colour-flash counters
        // from zero before the hit tint is applied.
        SetFacialExpression(AnimationNames.FaceDevastated, 0.6f);
        isTakeHitNotStunned = true;
        cooldownCounterToChangeColorTakeHitNotStunned = 0.0f;
        takeHitNotStunnedChangeColorCounter = 0;

        // Applying the red color when you are being hit. //
        SetPlayerAllHueSatBright(ConfigData.playerTakeHitHueSatBright);
        
        if (doTakeHitEffect)
        {
            DoTakeHitEffect();
        }

        // A hit while hidden, sitting, in the bath or in bed plays Move, which pulls the player
        // out through the seat-release logic in PlayMainAnimation.
        if (GetCurrentAnimation() == AnimationNames.Invisible || GetCurrentAnimation() == AnimationNames.SitInBath ||
            GetCurrentAnimation() == AnimationNames.SleepInBed || GetCurrentAnimation() == AnimationNames.Sit)
        {
            PlayMainAnimation(AnimationNames.Move);
        }
    }

    public void DoTakeHitEffect()
    {
        hitEffectAnimationsIndex++;
        // Hit effects are reused round-robin like the throw projectiles. Each one is placed at a
        // random offset of up to 0.04 sideways and 0.1 to 0.18 upward from the player position.
        hitEffectAnimationsIndex %= hitEffectAnimations.Length;
        if (hitEffectAnimations[hitEffectAnimationsIndex] != null)
        {
            Vector3 takeHitEffectPositionHelper = myTransform.position;
            takeHitEffectPositionHelper.x += UnityEngine.Random.Range(-0.04f, 0.04f);
            takeHitEffectPositionHelper.y += UnityEngine.Random.Range(0.1f, 0.18f);

            hitEffectAnimations[hitEffectAnimationsIndex].Activate(takeHitEffectPositionHelper, true);
        }
    }

    // Sit to the bath tube or to the bed. Basically sitting down to the surface. //

    public void DoSitAnimation()
    {
        // Helpers.
        bool isBlockBathTubeHelper = false;
        // Both flags are read from the item at the player's map point, and a missing item leaves
        // both false. If both checks pass, the bath branches below win.
        bool isBlockBedHelper = false;

        // Is this a bath tube or a bed block that the player is being reserved to? Let's see the statements below. //
        if(ControllerHelper.worldController.world.worldItemsData[currentPlayerMapPoint.x][currentPlayerMapPoint.y] != null &&
            ConfigData.IsBlockSimilarThanBathTube(ControllerHelper.worldController.world.worldItemsData[currentPlayerMapPoint.x][currentPlayerMapPoint.y].blockType))
        {
            isBlockBathTubeHelper = true;
        }
        if (ControllerHelper.worldController.world.worldItemsData[currentPlayerMapPoint.x][currentPlayerMapPoint.y] != null &&
            ConfigData.IsBlockSimilarThanBed(ControllerHelper.worldController.world.worldItemsData[currentPlayerMapPoint.x][currentPlayerMapPoint.y].blockType))
        {
            isBlockBedHelper = true;
        }
        
        // Set player's position to the bath tube / bed. //
        Vector3 bathTubePosition = ControllerHelper.worldController.ConvertMapPointToWorldPoint(currentPlayerMapPoint);
		// The player keeps their height but snaps to the block's x. The bath shifts by 0.02, plus
		// when facing left and minus when facing right, while a chair shifts by +0.01 only when
		// facing right.
		bathTubePosition.y = myTransform.position.y;
		if (isBlockBathTubeHelper)
        {
            if (lastPlayerDirection == Direction.Left)
            {
                bathTubePosition.x += 0.02f;
            }
            else
            {
                bathTubePosition.x -= 0.02f;
            }
        }
        else if (isBlockBedHelper)
        {
            if (lastPlayerDirection == Direction.Left)
            {
                bathTubePosition.x = bathTubePosition.x;
            }
            else
            {
                bathTubePosition.x = bathTubePosition.x;
            }
        }
        else if (lastPlayerDirection == Direction.Right)
        {
            bathTubePosition.x += 0.01f;
        }
        
        // The position is set before the animation so the seat pose starts at its final place.
        myTransform.position = bathTubePosition;

        // Play the animation based on if it's bath tube animation, bed animation or a chair (normal sitting) animation. //
        if (isBlockBathTubeHelper)
        {
            PlayMainAnimation(AnimationNames.SitInBath);
        }
        else if (isBlockBedHelper)
        {
            PlayMainAnimation(AnimationNames.SleepInBed);
        }
        else
        {
            PlayMainAnimation(AnimationNames.Sit);
        }

        // Sets the player to be under the bath tube if it's a bath tube. We don't want the player to be on top of bath tube. //
        if (isBlockBathTubeHelper)
        {
            // The sorting layer changes here: the bath puts the player on PropsShadow and the bed
            // on PropsWithAlpha, and both start the block's sprite animation. A chair uses
            // CollectableGems. PlayMainAnimation restores the Player layer when the player leaves
            // the seat.
            SetPlayerSortingOrderName(BlockSortingLayerType.PropsShadow);
            ControllerHelper.worldController.ActivateSpriteAnimation(currentPlayerMapPoint);
        }
        else if (isBlockBedHelper)
        {
            SetPlayerSortingOrderName(BlockSortingLayerType.PropsWithAlpha);
            ControllerHelper.worldController.ActivateSpriteAnimation(currentPlayerMapPoint);
        }
        else
        {
            SetPlayerSortingOrderName(BlockSortingLayerType.CollectableGems);
        }
    }
    // Idle (invisible) animation
    public void DoInvisibleAnimation(bool setPositionFlag)
    {
        // With the flag set, the player snaps to the block's x at their current height, with +0.01
        // when facing right, before being hidden.
        if (setPositionFlag)
        {
            // Vector 3 for smooth horizontal moving to the seat. //
            Vector3 seatPosition = ControllerHelper.worldController.ConvertMapPointToWorldPoint(currentPlayerMapPoint);
            seatPosition.y = myTransform.position.y;
            if (lastPlayerDirection == Direction.Right)
            {
                seatPosition.x += 0.01f;
            }
            myTransform.position = seatPosition;
        }

        // Invisible hides the wrapper and the name tag, and it is what later lets the "in" branch
        // of PlayMainAnimation release a coffin-type block.
        PlayMainAnimation(AnimationNames.Invisible);
    }
}
