/*
 * Drives a remote player's character on this client from network updates. SetTransform records the
 * target position, animation and facing, and keeps a short speed history; it either snaps the
 * character or leaves Update to move it there. Each Update takes gravity, run speed, fall limits
 * and sorting layer from the blocks around the player and builds one frame's step toward the
 * target through the CharacterController2D. It snaps outright when a warp check or a crush under a
 * deadly block calls for it, and then lets HandleAnimations choose the body animation. The public
 * Do... methods play one-off actions, and Reset respawns the character and pauses Update until the
 * next SetTransform arrives.
 */
using UnityEngine;
using Prime31;

namespace Multiplayer
{
    public class SimpleRemoteInterpolation : MonoBehaviour
    {
        /// <summary>
        /// Key used by Reset to look up this player's network data for skin colour, eyebrow colour
        /// and default face.
        /// </summary>
        public string userID = string.Empty;

        private Transform myTransform;
        private Transform wrapperDirectionScale;

        /// <summary>
        /// Init can be reached from Start or from the first SetTransform, whichever comes first;
        /// this flag makes the second caller skip it.
        /// </summary>
        private bool isInited = false;
        /// <summary>
        /// Set by DoDyingAnimation and cleared by Reset. While true, Update calls
        /// player.DeathHelper instead of HandleAnimations, and dying and throw animations are not
        /// started again.
        /// </summary>
        private bool isDead = false;

        private float warpMagnitude = 1.5f;
        private float warpAvarageSpeed = 0.2f;
        /// <summary>
        /// Last position received from the network; Update steers the character toward it every
        /// frame.
        /// </summary>
        private Vector3 wantedPosition;
        private Vector3 tempVector3;
        private BasicTypes.Vector2i wantedPositionPlayerMapPoint;
        private AnimationNames wantedAnimation;
        private Player.Direction wantedDirection;
        /// <summary>
        /// Copy of the wrapper's local scale. Only x is rewritten, to 1 or -1, to flip the
        /// character's facing without touching y or z.
        /// </summary>
        private Vector3 directionLocalScale;
        /// <summary>
        /// Counts down in HandleAnimations while a hit or shoot animation is wanted, and the Hit
        /// animation repeats each time it reaches zero. DoHitAnimation and DoThrowBlockAnimation
        /// set it longer than the normal fist cooldown.
        /// </summary>
        private float cooldownToShowHitAnimation;
        /// <summary>
        /// Block last struck. It gives the arm angle and pupil direction for the Hit animation and
        /// decides facing in SetTransform while a hit animation is playing.
        /// </summary>
        private BasicTypes.Vector2i hitMapPoint;
        
        // Movement
        private float xMovement;
        private float yMovement;
        private Vector3 movement;
        private bool isSwimming;
        private bool wasPlayerSwimmingLastFrame;
        private float gravity;
        private float runSpeed;
        private float airResistance;
        private float maxFallVelocity;
        
        // Character controller
        private CharacterController2D characterController2D;

        private Player player;

        private AnimationNames currentAnimation;
        
        // Interpolation
        private float[] speeds = new float[3];
        private float sqrMagnitudeToWantedPosition;

        // Reset
        private bool resetDoneAndWaitingSetTransform = false;
        
        // Projection
        private Vector3 lastPosition;
        private float lastTime;
        /// <summary>
        /// Mean of the three latest speed samples, used in Update as the upward speed while the
        /// target is above the character. Zero after any message with an unchanged position or
        /// after Reset.
        /// </summary>
        private float avarageSpeed;

        // Warp check
        private int checkWarpAfterCounter = 0;
        /// <summary>
        /// SetTransform calls with an unchanged position count up to this number and then raise
        /// checkWarp. The count is not cleared by a moving update, only after Update has consumed
        /// the flag, so five unchanged messages in total trigger a snap.
        /// </summary>
        private int checkWarpAfter = 5;
        /// <summary>
        /// When true, the next Update places the transform exactly on wantedPosition and then
        /// clears this flag and the counter.
        /// </summary>
        private bool checkWarp = false;

        // Play hit animation
        private bool didTakeVelocityChangeFromHit = false;
        private float velocityChangeFromHit = 0.0f;
        private float velocityChangeFromHitMax = 0.0f;
        private Player.Direction velocityChangeFromHitDirection = Player.Direction.Right;

        private void Awake()
        {
            // Cached because the transform is read and written many times per frame.
            myTransform = transform;
        }

        private void Start()
        {
            // Skips Init if an early SetTransform already ran it.
            if (!isInited)
                Init();
        }
        
        /// <summary>
        /// Takes wantedPosition from the current position so the first Update does not move the
        /// character. It fetches the controller and Player components and limits the controller's
        /// collisions to the Block and BlockOneWay layers, then finds the child used to flip
        /// facing. Everything after this relies on those references being set.
        /// </summary>
        private void Init()
        {
            // Initialize position
            wantedPosition = myTransform.position;

            // Get components
            characterController2D = myTransform.GetComponent<CharacterController2D>();
            player = myTransform.GetComponent<Player>();

            // Set character controller's platformMask
            characterController2D.platformMask = (1 << LayerMask.NameToLayer(LayerName.Block.ToString())) | (1 << LayerMask.NameToLayer(LayerName.BlockOneWay.ToString()));

            // Find player's flag objects
            wrapperDirectionScale = myTransform.Find(ConfigData.playerWrapperDirectionScale);

            // Get the direction scale values
            directionLocalScale = wrapperDirectionScale.localScale;

            isInited = true;
        }
        
        /// <summary>
        /// Entry point for each network position message. The speed history is updated before
        /// wantedPosition changes, because the check below compares the incoming position with the
        /// previous target.
        /// </summary>
        public void SetTransform(Vector3 position, bool interpolate, AnimationNames realAnimationInMessage, Player.Direction realDirectionInMessage)
        {
            if (!isInited)
                Init();

            if (resetDoneAndWaitingSetTransform)
            {
                BasicTypes.Vector2i mapPoint = ControllerHelper.worldController.ConvertWorldPointToMapPoint(position);
                // Clears the pause set by Reset, so Update resumes from this message on.
                resetDoneAndWaitingSetTransform = false;
            }

            wantedAnimation = realAnimationInMessage;
            wantedDirection = realDirectionInMessage;

            // For a new position, the oldest speed sample is dropped and a new one is added: the
            // distance from the previous message's position divided by the time since it. For
            // example, 0.5 units over 0.25 s gives 2 units/s. With no time elapsed, the previous
            // sample is repeated instead of dividing by zero.
            if (wantedPosition != position)
            {
                speeds[0] = speeds[1];
                speeds[1] = speeds[2];
                float elapsedTime = Time.time - lastTime;
                speeds[2] = elapsedTime > 0f ? Vector3.Distance(position, lastPosition) / elapsedTime : speeds[1];

                lastPosition = position;
                lastTime = Time.time;
            }
            else
            {
                // An unchanged position counts toward the warp check and zeroes all speed samples,
                // so the character stops rising on projected speed.
                checkWarpAfterCounter++;
                if (checkWarpAfterCounter >= checkWarpAfter)
                    checkWarp = true;

                speeds[0] = 0;
                speeds[1] = 0;
                speeds[2] = 0;
                
                lastPosition = position;
                lastTime = Time.time;
            }
				
            // Example: samples 2, 4 and 0 give an average of 2.
            avarageSpeed = (speeds[0] + speeds[1] + speeds[2]) / 3;

            // When interpolating, only the target is set and Update closes the gap over the next
            // frames. The exception is a death-by-collider hit, which places the character at
            // once.
            if (interpolate)
            {
                wantedPosition = position;

                // Check death by collider and set the position if so
                if (CheckDeathByCollider())
                    myTransform.position = position;
            }
            else
            {
                // Without interpolation, the character and target jump together, so there is no
                // gap left for Update to move through.
                myTransform.position = position;
                wantedPosition = position;
            }
            
            // Set direction scale
            if (wrapperDirectionScale != null)
            {
                // currentAnimation was last set by HandleAnimations in an earlier frame. While it
                // is a hit, the character faces the struck block's side rather than the direction
                // in the message.
                if (currentAnimation == AnimationNames.Hit || currentAnimation == AnimationNames.HitMove)
                {
                    // If the hit was right
                    if (ControllerHelper.worldController.ConvertMapPointToWorldPoint(hitMapPoint).x > myTransform.position.x)
                    {
                        // Face the character to the right
                        directionLocalScale.x = 1f;
                        wrapperDirectionScale.localScale = directionLocalScale;
                    }
                    // If the hit was left
                    else
                    {
                        // Face the character to the left
                        directionLocalScale.x = -1f;
                        wrapperDirectionScale.localScale = directionLocalScale;
                    }
                }
                else
                {
                    directionLocalScale.x = (realDirectionInMessage == Player.Direction.Right) ? 1f : -1f;
                    wrapperDirectionScale.localScale = directionLocalScale;
                }
            }
        }

        /// <summary>
        /// Tests the right sensor point first. The left point is only converted and tested when the
        /// block at the right point is not a deadly type. Both map points are stored on the player,
        /// and the result is true only when the player's helper confirms a death.
        /// </summary>
        private bool CheckDeathByCollider()
        {
            // Right
            player.rightDeathByColliderMapPoint = ControllerHelper.worldController.ConvertWorldPointToMapPoint(player.rightDeathByColliderPointTransform.position);

            if (ConfigData.DoesBlockCauseDeathByCollider(ControllerHelper.worldController.world.GetBlockType(player.rightDeathByColliderMapPoint)))
            {
                if (player.CheckDeathByColliderHelper(player.rightDeathByColliderMapPoint))
                    return true;
            }
            else  // Left
            {
                player.leftDeathByColliderMapPoint = ControllerHelper.worldController.ConvertWorldPointToMapPoint(player.leftDeathByColliderPointTransform.position);
                
                if (ConfigData.DoesBlockCauseDeathByCollider(ControllerHelper.worldController.world.GetBlockType(player.leftDeathByColliderMapPoint)))
                {
                    if (player.CheckDeathByColliderHelper(player.leftDeathByColliderMapPoint))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Sound and block type arrive as ints from the network and are cast back to enums. A jump
        /// sound uses the block's material class and also shows landing dust if the dust effect can
        /// fire. Other sounds use the block type directly, and a TakeHit sound also starts the
        /// TakeHit animation. Volume is scaled by distance from the local player.
        /// </summary>
        public void PlayAudio(int audioTypeInt, int audioBlockTypeInt)
        {
            if (audioTypeInt == (int)AudioManager.SoundType.Jump)
            {
                ControllerHelper.audioManager.PlaySFX((AudioManager.SoundType)audioTypeInt, ConfigData.GetBlockMaterialClass((World.BlockType)audioBlockTypeInt), Functions.GetDistanceFromLocalPlayer(myTransform), -1);

                if (player.playerDust != null && player.playerDust.CanActivate())
                    player.playerDust.Activate(player.playerDust.transform.parent.position);
            }
            else
            {
                ControllerHelper.audioManager.PlaySFX((AudioManager.SoundType)audioTypeInt, (World.BlockType)audioBlockTypeInt, Functions.GetDistanceFromLocalPlayer(myTransform), -1);

                if (audioTypeInt == (int)AudioManager.SoundType.TakeHit)
                    player.PlayMainAnimation(AnimationNames.TakeHit, 0f, 0f, 0f);
            }
        }

        /// <summary>
        /// Does nothing between Reset and the next SetTransform, so the respawned character is not
        /// moved by stale targets.
        /// </summary>
        private void Update()
        {
            if (resetDoneAndWaitingSetTransform)
                return;

            // Jump, fall or swim
            isSwimming = ConfigData.IsBlockSwimming(player.currentPlayerPositionBlockWaterType);

            // In water, all physics values come from the water block type. When the wanted
            // animation is FallParachute, the parachute fall limit is used. The character goes to
            // the BlockShadow sorting layer, and the flag is raised so the first dry frame
            // restores the face.
            if (isSwimming)
            {
                gravity = ConfigData.GetBlockGravity(player.currentPlayerPositionBlockWaterType);
                runSpeed = ConfigData.GetBlockRunSpeed(player.currentPlayerPositionBlockWaterType);

                if (wantedAnimation == AnimationNames.FallParachute)
                    maxFallVelocity = ConfigData.GetPlayerMaxFallVelocity(player.currentPlayerPositionBlockWaterType, PlayerJumpMode.Parachute);
                else
                    maxFallVelocity = ConfigData.GetBlockMaxFallVelocity(player.currentPlayerPositionBlockWaterType);

                airResistance = ConfigData.GetBlockAirReisistance(player.currentPlayerPositionBlockWaterType);

                if (!isDead)
                {
                    // With no forced head time and a head animation that cannot be overridden, the
                    // talking breath-holding face is used, keeping the head animator's remaining
                    // cooldown. Otherwise the plain breath-holding face is set, unless a forced
                    // talk animation is still running.
                    if (player.GetHeadForceKeepOnTime() == 0 && !player.GetHeadAnimator().CanOverrideAnimation())
                    {
                        if (player.GetHeadAnimator().GetCurrentAnimation() != AnimationNames.FaceHoldBreathTalk)
                            player.SetFacialExpression(AnimationNames.FaceHoldBreathTalk, player.GetHeadAnimator().GetKeepThisAnimationOnCooldownCounter());
                    }
                    else if (!(player.GetHeadForceKeepOnTime() > 0.0f && ConfigData.IsAnimationTalkAnimation(player.GetHeadAnimation())))
                        player.SetFacialExpression(AnimationNames.FaceHoldBreath, 0f);
                }

                if (player.currentPlayerSortingLayerType != BlockSortingLayerType.BlockShadow)
                    player.SetPlayerSortingOrderName(BlockSortingLayerType.BlockShadow);

                wasPlayerSwimmingLastFrame = true;
            }
            else
            {
                // Out of water, gravity, air resistance and fall limit come from the block the
                // player is in, but run speed comes from the block below the feet.
                gravity = ConfigData.GetBlockGravity(player.currentPlayerPositionBlockType);
                runSpeed = ConfigData.GetBlockRunSpeed(player.currentPlayerPositionBelowBlockType);

                // yMovement still holds last frame's value here, because it is recomputed further
                // down. The cape frost particles therefore play while the character was descending
                // and stop once it is not.
                if (wantedAnimation == AnimationNames.FallParachute)
                {
                    maxFallVelocity = ConfigData.GetPlayerMaxFallVelocity(player.currentPlayerPositionBlockType, PlayerJumpMode.Parachute);

                    if (ConfigData.useCollectableAnimation)
                    {
                        if (yMovement < 0)
                        {
                            if (!player.capeFrostParticleSystem.isPlaying)
                            {
                                player.capeFrostParticleSystem.Play();

                                if (player.capeFrostDustParticleSystem != null)
                                    player.capeFrostDustParticleSystem.Play();
                            }
                        }
                        else
                        {
                            if (player.capeFrostParticleSystem.isPlaying)
                            {
                                player.capeFrostParticleSystem.Stop();

                                if (player.capeFrostDustParticleSystem != null)
                                    player.capeFrostDustParticleSystem.Stop();
                            }
                        }
                    }
                }
                else
                {
                    // Any other animation stops the cape particles if they are running.
                    maxFallVelocity = ConfigData.GetBlockMaxFallVelocity(player.currentPlayerPositionBlockType);

                    if (ConfigData.useCollectableAnimation)
                    {
                        if (player.capeFrostParticleSystem != null)
                        {
                            if (player.capeFrostParticleSystem.isPlaying)
                            {
                                player.capeFrostParticleSystem.Stop();

                                if (player.capeFrostDustParticleSystem != null)
                                    player.capeFrostDustParticleSystem.Stop();
                            }
                        }
                    }
                }

                airResistance = ConfigData.GetBlockAirReisistance(player.currentPlayerPositionBlockType);

                // Some blocks keep the player on the shadow layer as in water. Otherwise a player
                // still on the shadow layer is moved back to the Player layer.
                if (ConfigData.ShouldPlayerBeSameSortingLayerThanSwimming(player.currentPlayerPositionBlockType))
                {
                    if (player.currentPlayerSortingLayerType != BlockSortingLayerType.BlockShadow)
                        player.SetPlayerSortingOrderName(BlockSortingLayerType.BlockShadow);
                }
                else
                {
                    if (player.currentPlayerSortingLayerType == BlockSortingLayerType.BlockShadow)
                    {
                        if (player.currentPlayerSortingLayerType != BlockSortingLayerType.Player)
                            player.SetPlayerSortingOrderName(BlockSortingLayerType.Player);
                    }
                }

                // Runs once, on the first dry frame after swimming, to replace the breath-holding
                // face with the default idle face. The talk variant is used when the head
                // animation is locked, keeping its remaining cooldown.
                if (wasPlayerSwimmingLastFrame)
                {
                    if (player.GetHeadForceKeepOnTime() != 0f || player.GetHeadAnimator().CanOverrideAnimation())
                        player.SetFacialExpression(ConfigData.GetAnimationDefaultFacialExpression(AnimationNames.Idle, ConfigData.GetFaceAnimation(player.myPlayerData.defaultFaceAnimationIndex)), 0f);
                    else
                        player.SetFacialExpression(ConfigData.GetFacialExpressionTalkAnimation(ConfigData.GetAnimationDefaultFacialExpression(AnimationNames.Idle, ConfigData.GetFaceAnimation(player.myPlayerData.defaultFaceAnimationIndex))), player.GetHeadAnimator().GetKeepThisAnimationOnCooldownCounter());

                    wasPlayerSwimmingLastFrame = false;
                }
            }

            // xMovement
            xMovement = 0f;

            // Horizontal speed is the full run speed toward the target's side, or zero when level.
            // Further on, the frame's x step is cut to the remaining gap so it never overshoots.
            // For example, gap 0.03, run speed 6 and delta 0.02 give 0.12, which is cut to 0.03.
            // CharacterController2D.move is skipped only when grounded, at the target, and the
            // wanted animation is not one that needs a move call.
            if (wantedPosition.x > myTransform.position.x)
                xMovement = runSpeed;
            else if (wantedPosition.x < myTransform.position.x)
                xMovement = -runSpeed;

            // yMovement
            yMovement = 0f;

            // A target more than 0.01 above rises at the projected average speed. Otherwise the
            // controller's current vertical velocity is carried on and bent toward the fall limit.
            if (wantedPosition.y - myTransform.position.y > 0.01f)
            {
                yMovement = avarageSpeed;
            }
            else
            {
                yMovement = characterController2D.velocity.y;
                
                // Below the limit, air resistance is added and the result is clamped to the limit.
                // Example: velocity -12, limit -10, air resistance 20, delta 0.02 gives -11.6,
                // which is still below the limit. Above the limit, gravity is added instead.
                if (yMovement != maxFallVelocity)
                {
                    if (yMovement < maxFallVelocity)
                    {
                        yMovement += airResistance * Time.deltaTime;

                        if (yMovement > maxFallVelocity)
                            yMovement = maxFallVelocity;
                    }
                    else
                    {
                        yMovement += gravity * Time.deltaTime;
                    }
                }
            }
            
            // Movement
            movement = new Vector3(xMovement, yMovement, 0f) * Time.deltaTime;

            // if difference is less than update movement
            if (Mathf.Abs(wantedPosition.x - myTransform.position.x) < Mathf.Abs(movement.x))
                movement.x = wantedPosition.x - myTransform.position.x;

            // Update velocity
            player.SetVelocity(movement);

            // if not grounded or player is moving or animation needs the move
            if (!characterController2D.isGrounded || wantedPosition != myTransform.position || (wantedPosition == myTransform.position && ShouldDoCharacterControllerMoveOptimizationByAnimation()))
                characterController2D.move(movement);

            // Fix for standning on the door
            if (ConfigData.IsAnyDoor(player.currentPlayerPositionBelowBlockType) && ShouldDoStandingOnTheDoorFixByAnimation())
            {
                // Over a door, unless the wanted animation is airborne or swimming, x stays where
                // the controller put it but y is taken straight from the target.
                tempVector3.x = myTransform.position.x;
                tempVector3.y = wantedPosition.y;
                tempVector3.z = myTransform.position.z;
                myTransform.position = tempVector3;
            }
            
            // Eye updates run after the position is final for this frame.
            player.SetPupils();
            player.UpdateEyeLids();

            // Warp check
            if (checkWarp)
                myTransform.position = wantedPosition;
            
            // Uses the player-specific conversion so the target's map point can be compared with
            // player.currentPlayerMapPoint.
            wantedPositionPlayerMapPoint = PositionConversions.ConvertPlayersWorldPointToMapPoint(wantedPosition.x, wantedPosition.y);

            // Check death by collider above the head
            if (characterController2D.isHeaded && ConfigData.DoesBlockCauseDeathByCollider(player.currentPlayerPositionAboveBlockType) && wantedPositionPlayerMapPoint != player.currentPlayerMapPoint)
            {
                // Runs when the head touches a deadly block and the target lies in another map
                // cell. The character snaps only if the target is two or more rows away in either
                // direction. Example: current row 7 and target row 9 gives 2, so it snaps; target
                // row 8 does not.
                bool countTwoOrMorePointDifferenceInPositionCheck;

                if (wantedPositionPlayerMapPoint.y > player.currentPlayerMapPoint.y)
                    countTwoOrMorePointDifferenceInPositionCheck = wantedPositionPlayerMapPoint.y - player.currentPlayerMapPoint.y >= 2;
                else
                    countTwoOrMorePointDifferenceInPositionCheck = player.currentPlayerMapPoint.y - wantedPositionPlayerMapPoint.y >= 2;

                if (countTwoOrMorePointDifferenceInPositionCheck)
                    myTransform.position = wantedPosition;
            }
            
            // Animations
            if (!isDead)
                HandleAnimations();
            else
                player.DeathHelper();
            
            // The warp flag and counter are cleared only here, after both the warp snap and
            // animation handling have run this frame.
            if (checkWarp)
            {
                checkWarp = false;
                checkWarpAfterCounter = 0;
            }
        }
        
        /// <summary>
        /// Chooses at most one branch per frame, comparing the wanted animation from the network
        /// with what the player is playing. It returns early while a TakeHit animation has frames
        /// left, so nothing interrupts it.
        /// </summary>
        private void HandleAnimations()
        {
            currentAnimation = player.GetCurrentAnimation();

            if (currentAnimation == AnimationNames.TakeHit && player.GetTorsoAnimator().GetCurrentFrameNumber() < player.GetTorsoAnimator().GetCurrentAnimationFrameCount())
                return;

            // Check hit/move
            if (wantedAnimation == AnimationNames.Hit || wantedAnimation == AnimationNames.HitMove || wantedAnimation == AnimationNames.Shoot || wantedAnimation == AnimationNames.ShootMove)
            {
                // Hit, HitMove, Shoot and ShootMove all replay Hit at hitMapPoint, with its sound,
                // each time the cooldown runs out. The cooldown then restarts at the normal fist
                // cooldown.
                cooldownToShowHitAnimation -= Time.deltaTime;

                if (cooldownToShowHitAnimation <= 0f)
                {
                    cooldownToShowHitAnimation = ConfigData.GetCooldownToUseFist();
                    player.PlayMainAnimation(AnimationNames.Hit, ControllerHelper.worldController.ConvertMapPointToWorldPoint(hitMapPoint).x, ControllerHelper.worldController.ConvertMapPointToWorldPoint(hitMapPoint).y, player.CountRotatingTopArmAngle(hitMapPoint));
                    player.PlayPlayerHitAudio();
                }
            }
            // Check jump, fall and swim
            else if (!characterController2D.isGrounded)
            {
                // In the air, the body animation follows the gap to the target. More than 0.01
                // above gives Jump, or Idle if that is what is wanted. More than 0.01 below gives
                // Fall in water and StartFall elsewhere. Level over a door plays the wanted
                // animation.
                if (wantedPosition.y - myTransform.position.y > 0.01f)
                {
                    if (wantedAnimation == AnimationNames.Idle)
                    {
                        if (currentAnimation != wantedAnimation)
                        {
                            player.SetPupilsDirection(Player.Direction.Center);
                            player.PlayMainAnimation(wantedAnimation, 0, 0, 0);
                        }
                    }
                    else if (currentAnimation != AnimationNames.Jump)
                    {
                        player.SetPupilsDirection(Player.Direction.Up);
                        player.PlayMainAnimation(AnimationNames.Jump, 0, 0, 0);
                    }
                }
                else if (wantedPosition.y - myTransform.position.y < -0.01f)
                {
                    player.SetPupilsDirection(Player.Direction.Down);
                    
                    if (isSwimming)
                        player.PlayMainAnimation(AnimationNames.Fall, 0, 0, 0);
                    else
                        player.PlayMainAnimation(AnimationNames.StartFall, 0, 0, 0);
                }
                else if (ConfigData.IsAnyDoor(player.currentPlayerPositionBelowBlockType) && ShouldDoStandingOnTheDoorFixByAnimation() && currentAnimation != wantedAnimation)
                {
                    player.SetPupilsDirection(Player.Direction.Center);
                    player.PlayMainAnimation(wantedAnimation, 0, 0, 0);
                }
            }
            // Move
            else if (wantedAnimation == AnimationNames.Move)
            {
                // Started only once, so a Move already running is not restarted each frame.
                if (currentAnimation != AnimationNames.Move)
                {
                    player.SetPupilsDirection(Player.Direction.Center);
                    player.PlayMainAnimation(AnimationNames.Move, 0, 0, 0);
                }
            }
            else if (wantedAnimation == AnimationNames.TakeHit)
            {
                // Starts the stunned take-hit sequence, with no source block, only if it is not
                // already playing.
                if (currentAnimation != AnimationNames.TakeHit)
                {
                    player.SetPupilsDirection(Player.Direction.Center);
                    player.DoTakeHitStunnedAnimation(World.BlockType.None);
                }
            }
            // Idle
            else if (wantedAnimation == AnimationNames.Idle)
            {
                // When leaving a non-idle animation, block interaction checks start again. Resting
                // poses (invisible, sitting, bath, bed) are first replaced with Move. Idle is then
                // requested every frame, even when already idle.
                if (currentAnimation != AnimationNames.Idle)
                {
                    player.StartBlockInteractionCheck();
                    player.SetPupilsDirection(Player.Direction.Center);

                    if (player.GetCurrentAnimation() == AnimationNames.Invisible ||
                        player.GetCurrentAnimation() == AnimationNames.SitInBath ||
                        player.GetCurrentAnimation() == AnimationNames.SleepInBed ||
                        player.GetCurrentAnimation() == AnimationNames.Sit)
                    {
                        player.PlayMainAnimation(AnimationNames.Move, 0, 0, 0);
                    }
                }
                
                player.PlayMainAnimation(AnimationNames.Idle, 0, 0, 0);
            }
            // Sit fix
            else if ((currentAnimation == AnimationNames.Sit && wantedAnimation == AnimationNames.Sit) ||
                     (currentAnimation == AnimationNames.SitInBath && wantedAnimation == AnimationNames.SitInBath))
            {
                // When both the current and wanted animation are Sit, or both are SitInBath, Idle
                // is played.
                player.PlayMainAnimation(AnimationNames.Idle, 0, 0, 0);
            }
            // Otherwise
            else
            {
                // Any other wanted animation is started once. The resting poses also move the
                // player to a sorting layer that fits the furniture: PropsShadow for the bath,
                // PropsWithAlpha for the bed and CollectableGems for sitting.
                if (currentAnimation != wantedAnimation)
                {
                    player.SetPupilsDirection(Player.Direction.Center);
                    player.PlayMainAnimation(wantedAnimation, 0, 0, 0);

                    // Check sorting layer, bathtub and bed
                    if (wantedAnimation == AnimationNames.SitInBath)
                    {
                        if (player.currentPlayerSortingLayerType != BlockSortingLayerType.PropsShadow)
                            player.SetPlayerSortingOrderName(BlockSortingLayerType.PropsShadow);
                    }
                    else if (wantedAnimation == AnimationNames.SleepInBed)
                    {
                        if (player.currentPlayerSortingLayerType != BlockSortingLayerType.PropsWithAlpha)
                            player.SetPlayerSortingOrderName(BlockSortingLayerType.PropsWithAlpha);
                    }
                    else if (wantedAnimation == AnimationNames.Sit)
                    {
                        if (player.currentPlayerSortingLayerType != BlockSortingLayerType.CollectableGems)
                            player.SetPlayerSortingOrderName(BlockSortingLayerType.CollectableGems);
                    }
                }
            }
        }

        /// <summary>
        /// Ignored until the Player has finished Awake and Start. Replays only when not already
        /// hitting the same block. The cooldown is set to 1.5 times the fist cooldown, so the
        /// repeat in HandleAnimations waits longer after a direct hit (fist cooldown 0.4 gives
        /// 0.6).
        /// </summary>
        public void DoHitAnimation(BasicTypes.Vector2i mapPoint)
        {
            // If player awake and start didn't run return
            if (!player.isAwakeDone || !player.isStartDone)
                return;

            // If the current animation isn't a hit animation play it
            if (currentAnimation != AnimationNames.Hit || hitMapPoint.x != mapPoint.x || hitMapPoint.y != mapPoint.y)
            {
                hitMapPoint = mapPoint;

                player.PlayMainAnimation(AnimationNames.Hit, ControllerHelper.worldController.ConvertMapPointToWorldPoint(hitMapPoint).x, ControllerHelper.worldController.ConvertMapPointToWorldPoint(hitMapPoint).y, player.CountRotatingTopArmAngle(hitMapPoint));
                player.SetPupilsDirection(player.CountPupilsDirection(hitMapPoint));
                player.PlayPlayerHitAudio();

                cooldownToShowHitAnimation = ConfigData.GetCooldownToUseFist() * 1.5f;
            }
        }

        /// <summary>
        /// Ignored until the Player has finished Awake and Start, and while a TakeHit is already
        /// playing.
        /// </summary>
        public void DoTakeHitFromOtherPlayerAnimation(string strikerUserID, bool doVelocityChange)
        {
            // If player awake and start didn't run return
            if (!player.isAwakeDone || !player.isStartDone)
                return;

            if (currentAnimation != AnimationNames.TakeHit)
                player.TakeHitFromOtherPlayer(strikerUserID, doVelocityChange, false);
        }

        /// <summary>
        /// Only resets the flag; it does not start any animation.
        /// </summary>
        public void GotHitFromOtherPlayer()
        {
            didTakeVelocityChangeFromHit = false;
        }

        /// <summary>
        /// Plays the background-change sound for the block type matching the background and a
        /// particle effect on this character.
        /// </summary>
        public void DoChangeBackgroundAnimation(World.LayerBackgroundType backgroundType)
        {
            ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.ChangeBackground, ConfigData.GetBlockTypeByWorldBackgroundType(backgroundType));
            ControllerHelper.particleManager.DoChangeBackgroundEffect(myTransform);
        }

        /// <summary>
        /// Restarts whatever animation the character last had, from the start.
        /// </summary>
        public void ShowDefaultFaceAnimation(AnimationNames animation)
        {
            player.PlayMainAnimation(currentAnimation, 0f, 0f, 0f);
        }

        /// <summary>
        /// Ignored until the Player has finished Awake and Start. The expression is set before Idle
        /// is played.
        /// </summary>
        public void ShowFaceAnimation(AnimationNames animation)
        {
            // If player awake and start didn't run return
            if (!player.isAwakeDone || !player.isStartDone)
                return;

            player.DoFaceExpression(animation);
            player.PlayMainAnimation(AnimationNames.Idle, 0f, 0f, 0f);
        }

        /// <summary>
        /// Ignored until the Player is ready, and while dead. The character turns toward the target
        /// block, and the throw target, block type and tool are stored before the animation starts.
        /// The cooldown becomes 2.5 times the fist cooldown, holding off repeated hits longer than
        /// DoHitAnimation does.
        /// </summary>
        public void DoThrowBlockAnimation(WorldController.SelectedTool selectedTool, World.BlockType blockType, BasicTypes.Vector2i mapPoint)
        {
            // If player awake and start didn't run return
            if (!player.isAwakeDone || !player.isStartDone)
                return;

            if (!isDead)
            {
                player.CheckIfShouldFlipPlayer(mapPoint);
                player.SetThrowBlockTargetPosition(ControllerHelper.worldController.ConvertMapPointToWorldPoint(mapPoint));
                player.SetThrowBlockBlockType(blockType);
                player.SetThrowBlockSelectedTool(selectedTool);
                player.PlayMainAnimation(AnimationNames.ThrowBlock, ControllerHelper.worldController.ConvertMapPointToWorldPoint(mapPoint).x, ControllerHelper.worldController.ConvertMapPointToWorldPoint(mapPoint).y, player.CountRotatingTopArmAngle(mapPoint));
                player.SetPupilsDirection(player.CountPupilsDirection(mapPoint));

                cooldownToShowHitAnimation = ConfigData.GetCooldownToUseFist() * 2.5f;
            }
        }

        /// <summary>
        /// Ignored until the Player is ready. Runs at most once until Reset, because isDead blocks
        /// it. It shows the dying face for three seconds, plays Dying, hides the wrench and plays a
        /// distance-scaled sound.
        /// </summary>
        public void DoDyingAnimation(World.BlockType hitFromBlockBlockType)
        {
            // If player awake and start didn't run return
            if (!player.isAwakeDone || !player.isStartDone)
                return;

            if (!isDead)
            {
                player.SetFacialExpression(AnimationNames.FaceDying, 3.0f);
                player.PlayMainAnimation(AnimationNames.Dying, 0f, 0f, 0f);
                player.HideWrench();

                ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.OtherPlayerDying, Functions.GetDistanceFromLocalPlayer(myTransform));

                isDead = true;
            }
        }

        /// <summary>
        /// Moves both the target and the transform to the map point so no interpolated slide
        /// happens. The portal exit effect plays only if the block there is a portal, with the
        /// extra entrance animation for an EntrancePortal. Does nothing if the world or transform
        /// is missing.
        /// </summary>
        public void ActivateOutPortal(BasicTypes.Vector2i mapPoint)
        {
            if (ControllerHelper.worldController != null && ControllerHelper.worldController.world != null && myTransform != null)
            {
                wantedPosition = ControllerHelper.worldController.ConvertPlayerMapPointToWorldPoint(mapPoint);
                myTransform.position = ControllerHelper.worldController.ConvertPlayerMapPointToWorldPoint(mapPoint);

                if (ConfigData.IsBlockPortal(ControllerHelper.worldController.world.GetBlockType(mapPoint)))
                {
                    ControllerHelper.teleportController.ActivateOut(gameObject, ControllerHelper.worldController.world.GetBlockType(mapPoint));

                    if (ControllerHelper.worldController.world.GetBlockType(mapPoint) == World.BlockType.EntrancePortal)
                        ControllerHelper.worldController.ActivateEntrancePortalAnimation(mapPoint);
                }
            }
        }

        /// <summary>
        /// Respawns the character at a map point: it restores look and face from the network data
        /// for userID, clears the speed history and places the character and target at the same
        /// spot. It also clears death and returns animations to Idle. Update is paused until the
        /// next SetTransform. A portal or checkpoint under the spawn point plays its arrival
        /// effect. Does nothing while player is null, i.e. before Init.
        /// </summary>
        public void Reset(BasicTypes.Vector2i mapPoint)
        {
            if (player != null)
            {
                player.SetPlayerAlpha(ConfigData.playerNormalAlpha);
                player.SetPlayerSkinHueSatBright(ConfigData.GetSkinColor(NetworkPlayers.GetNetworkPlayerData(userID).skinColorIndex));
                player.SetPlayerEyebrowsHueSatBright(ConfigData.GetEyebrowsColor(NetworkPlayers.GetNetworkPlayerData(userID).skinColorIndex));
                player.SetPlayerEyeballsHueSatBright(ConfigData.playerNormalEyeballsHueSatBright);
                player.SetFacialExpression(ConfigData.GetFaceAnimation(NetworkPlayers.GetNetworkPlayerData(userID).defaultFaceAnimationIndex), 0f);

                // Reset projection
                speeds[0] = 0f;
                speeds[1] = 0f;
                speeds[2] = 0f;
                lastPosition = ControllerHelper.worldController.ConvertPlayerMapPointToWorldPoint(mapPoint);
                lastTime = Time.time;
                wantedPosition = ControllerHelper.worldController.ConvertPlayerMapPointToWorldPoint(mapPoint);
                myTransform.position = ControllerHelper.worldController.ConvertPlayerMapPointToWorldPoint(mapPoint);

                isDead = false;

                player.ResetAnimationsToIdle();
                wantedAnimation = AnimationNames.Idle;
                resetDoneAndWaitingSetTransform = true;

                // Show wrench
                if (ControllerHelper.playerNamesManager.areWrenchesVisible)
                    player.ShowWrench();

                // Portal in animations
                if (ConfigData.IsBlockPortal(ControllerHelper.worldController.world.GetBlockType(mapPoint)))
                {
                    ControllerHelper.teleportController.ActivateIn(gameObject, ControllerHelper.worldController.world.GetBlockType(mapPoint));

                    if (ControllerHelper.worldController.world.GetBlockType(mapPoint) == World.BlockType.EntrancePortal)
                        ControllerHelper.worldController.ActivateEntrancePortalAnimation(mapPoint);
                }
                else if (ConfigData.IsBlockCheckPoint(ControllerHelper.worldController.world.GetBlockType(mapPoint)))
                {
                    ControllerHelper.teleportController.ActivateIn(gameObject, ControllerHelper.worldController.world.GetBlockType(mapPoint));
                }
            }
        }

        /// <summary>
        /// The door height fix in Update and the matching animation branch are skipped for jumping,
        /// falling and swimming.
        /// </summary>
        private bool ShouldDoStandingOnTheDoorFixByAnimation()
        {
            switch (wantedAnimation)
            {
                case AnimationNames.Jump:
                case AnimationNames.StartFall:
                case AnimationNames.Fall:
                case AnimationNames.Swim:
                    return false;

                default:
                    return true;
            }
        }

        /// <summary>
        /// Grounded characters already at their target still get a controller move call while one
        /// of these animations is wanted.
        /// </summary>
        private bool ShouldDoCharacterControllerMoveOptimizationByAnimation()
        {
            switch (wantedAnimation)
            {
                case AnimationNames.Move:
                case AnimationNames.Jump:
                case AnimationNames.StartFall:
                case AnimationNames.Fall:
                case AnimationNames.Hit:
                case AnimationNames.HitMove:
                case AnimationNames.Swim:
                    return true;

                default:
                    return false;
            }
        }
    }
}
