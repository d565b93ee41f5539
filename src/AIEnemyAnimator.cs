/*
 * Drives a sprite-based enemy's frame animation, eye-lid blinking, per-frame sounds and sorting
 * order from data fetched through ControllerHelper.genericStorage. MyStart, run lazily from Start,
 * Play or the layer setters, finds the body, eye-lid and direction child transforms, builds one
 * AnimationsArray per animation the storage lists for aiEnemyType, and plays Idle. On each Update
 * in which a frame's duration has passed, MyUpdate steps currentFrameNumber through the
 * animation's expanded realFramesArray, and UpdateHelper applies that frame's pivot, sprite and
 * sound. Animations that reach their end or their loop limit chain to their nextAnimation or stop,
 * and a finished Dying animation asks the world controller to destroy the enemy.
 * GoToFrameAndStayThere sets up a static pose on one frame without starting playback.
 */
using System;
using UnityEngine;

/// <summary>
/// Handles animations for AI:s
/// Only add one animator per ai instance
/// 
/// Generic way to handle animations when you just have to type in some numbers. 
/// </summary>
public class AIEnemyAnimator : MonoBehaviour
{
    #region Variables
    /// <summary>
    /// Hides the inherited Component.transform with a cached reference, filled in Awake and again
    /// in GoToFrameAndStayThere, which MyStart and the other methods read.
    /// </summary>
    private new Transform transform;
    private AIEnemyMonoBehaviourBase aiEnemyMonoBehaviourBase;
    /// <summary>
    /// Set once MyStart or GoToFrameAndStayThere has built animationsArray; Update steps no frames
    /// until it is true, and Play, SetSortingLayerName and SetSortingLayerOrder call MyStart while
    /// it is false.
    /// </summary>
    private bool isStarted;
    /// <summary>
    /// Cleared when an animation ends without a follow-up; while false, Update stops stepping
    /// frames but still runs the eye lids.
    /// </summary>
    private bool isPlaying;
    /// <summary>
    /// Copied from the animation's playToEnd in Play; while true and started, ShouldPlay refuses
    /// new animations, and it is cleared when an animation ends without a follow-up, by
    /// ResetShouldPlayToEnd, or by ShouldPlay's dontCheckCurrentAnimation.
    /// </summary>
    private bool shouldPlayToEnd;
    private bool shouldStopPlayingIfNewAnimationIsNotIdle;

    /// <summary>
    /// Seconds accumulated toward the next step; Update subtracts one frame duration instead of
    /// zeroing it, so the remainder carries over.
    /// </summary>
    private float animationTime;
    /// <summary>
    /// Seconds per frame of the current animation (1 / frameRate), copied in Play.
    /// </summary>
    private float timeToStayInOneFrame;

    /// <summary>
    /// Index into the current animation's realFramesArray of the next step to show; MyUpdate draws
    /// the frame at this index and then increments it, so after drawing it points one past the
    /// frame on screen.
    /// </summary>
    private int currentFrameNumber;
    /// <summary>
    /// realFramesArray index last drawn for the body, so the eye-lid pivot in UpdateEyeLids matches
    /// the body frame.
    /// </summary>
    private int currentEyeLidsFrameNumber;
    /// <summary>
    /// Counts completed passes of a looping animation against maxLoopCount; reset in Play and when
    /// the limit is hit.
    /// </summary>
    private int loopCounter;

    /// <summary>
    /// Seconds during which the current animation should be kept; set by Play or
    /// SetKeepThisAnimationOnCooldownCounter and counted down in Update. It may go below zero,
    /// which CanOverrideAnimation and ShouldPlay treat as expired.
    /// </summary>
    private float keepThisAnimationOnCooldownCounter;

    public bool showGizmos;

    private Transform bodyTransform;
    /// <summary>
    /// Sorting order the body renderer had when MyStart ran; SetSortingLayerOrder offsets from it
    /// instead of from the current value.
    /// </summary>
    private int bodyTransformOriginalOrderInLayer;
    private SpriteRenderer bodySpriteRenderer;
    private Transform eyeLidsTransform;
    private GameObject eyeLids;
    /// <summary>
    /// Name of the animation being shown; MyUpdate, UpdateEyeLids and the getters find its entry by
    /// a linear search of animationsArray, so a name missing from the array matches nothing.
    /// </summary>
    private AIEnemyAnimationAnimationNames currentAnimation;
    /// <summary>
    /// Eye-lid counterpart of the saved body sorting order.
    /// </summary>
    private int eyeLidsTransformOriginalOrderInLayer;
    private SpriteRenderer eyeLidsSpriteRenderer;

    public AIEnemyType aiEnemyType;

    private Transform directionTransform;
    /// <summary>
    /// Last level passed to SetSortingLayerOrder; starts at 0, and a call with an unchanged level
    /// skips the renderer updates.
    /// </summary>
    private int sortingOrderLevel;
    /// <summary>
    /// Scratch values reused by UpdateHelper, UpdateEyeLids and GoToFrameAndStayThere to turn a
    /// stored pivot into a local position.
    /// </summary>
    private Vector2 pivotHelper;
    private Vector3 localPositionHelper;

    /// <summary>
    /// Seconds until the eye lids next change phase; it starts at 0, so the first Update begins a
    /// blink at once.
    /// </summary>
    private float doEyeLidsBlinkCooldownCounter;
    /// <summary>
    /// True during the closed-lid phase of a blink, whether or not the current animation actually
    /// showed the lids.
    /// </summary>
    private bool isBlinking;

    private AudioManager.SoundType tempSoundType;

    /// <summary>
    /// One entry per animation the storage lists for aiEnemyType, built by InitAnimationsArray or
    /// GoToFrameAndStayThere; the elements are structs, so methods change them in place through the
    /// array index.
    /// </summary>
    private AnimationsArray[] animationsArray;
    #endregion

    #region Copy functions
    /// <summary>
    /// Copy the animation settings and frame counts from one animation to another
    /// </summary>
    public void DeepCopyAnimationsArray(AnimationsArray original, ref AnimationsArray copyTo)
    {
        // The whole-struct assignment already copies every field, including nextAnimation and the
        // private frame duration, but leaves both arrays shared with original; the lines below
        // replace the arrays so the copy owns its frame data.
        copyTo = original;

        copyTo.helper = original.helper;
        copyTo.animation = original.animation;
        copyTo.loop = original.loop;
        copyTo.maxLoopCount = original.maxLoopCount;
        copyTo.playToEnd = original.playToEnd;
        copyTo.frameRate = original.frameRate;

        // A new array with the same frameCount and frame number per entry, so later changes to the
        // copy leave original's frames untouched.
        copyTo.framesArray = new FramesArray[original.framesArray.Length];
        for (int i = 0; i < original.framesArray.Length; i++)
        {
            copyTo.framesArray[i] = new FramesArray();
            copyTo.framesArray[i].frameCount = original.framesArray[i].frameCount;
            copyTo.framesArray[i].SetFrameNumber(original.framesArray[i].GetFrameNumber());
        }
        // Clone gives the copy its own realFramesArray; a null array stays null through the
        // null-conditional.
        copyTo.realFramesArray = (int[])original.realFramesArray?.Clone();
    }
    #endregion

    #region Unity functions
    /// <summary>
    /// Caches the transform before Start, so MyStart can use it even when Play or a layer setter
    /// calls it first.
    /// </summary>
    private void Awake()
    {
        this.transform = this.gameObject.transform;
    }

    void Start()
    {
        // Play or a layer setter may already have run MyStart before Unity calls Start; the flag
        // keeps it from running twice.
        if (!isStarted)
        {
            MyStart();
        }
    }

    /// <summary>
    /// Looks up the direction, eye-lid and body children by their configured names; the eye lids
    /// are optional, and animationsArray is built only when the body child exists. isStarted is set
    /// before Play(Idle), so Play does not call back into MyStart.
    /// </summary>
    private void MyStart()
    {
        this.aiEnemyMonoBehaviourBase = transform.GetComponent<AIEnemyMonoBehaviourBase>();

        directionTransform = transform.Find(ConfigData.aiEnemyDirectionWrapper);

        eyeLidsTransform = transform.Find(ConfigData.aiEnemyEyeLidsSpriteWrapper);
        if (eyeLidsTransform != null)
        {
            eyeLids = eyeLidsTransform.gameObject;
            eyeLidsSpriteRenderer = eyeLidsTransform.GetComponent<SpriteRenderer>();
            // Saves the prefab's sorting orders so SetSortingLayerOrder can offset from them.
            eyeLidsTransformOriginalOrderInLayer = eyeLidsSpriteRenderer.sortingOrder;
        }

        bodyTransform = transform.Find(ConfigData.aiEnemyBodySpriteWrapper);
        if (bodyTransform != null)
        {
            bodySpriteRenderer = bodyTransform.GetComponent<SpriteRenderer>();
            bodyTransformOriginalOrderInLayer = bodySpriteRenderer.sortingOrder;

            InitAnimationsArray(this.aiEnemyType);
        }

        isStarted = true;

        Play(AIEnemyAnimationAnimationNames.Idle);
    }

    /// <summary>
    /// Replaces animationsArray with fresh entries for the given type, each starting as a default
    /// struct that Init fills from storage; calling Init through the array index changes the stored
    /// element itself, which a local copy would not. It also swaps in the type's eye-lid sprite but
    /// leaves the current animation and frame index as they were.
    /// </summary>
    public void InitAnimationsArray(AIEnemyType aiEnemyType)
    {
        this.aiEnemyType = aiEnemyType;
        AIEnemyAnimationAnimationNames[] animations = ControllerHelper.genericStorage.GetAIEnemyAnimations(this.aiEnemyType);
        animationsArray = new AnimationsArray[animations.Length];
        if (animationsArray != null)
        {
            for (int i = 0; i < animationsArray.Length; i++)
            {
                animationsArray[i].Init(this.aiEnemyType, animations[i]);
            }
        }
        if (eyeLidsSpriteRenderer != null)
        {
            eyeLidsSpriteRenderer.sprite = ControllerHelper.genericStorage.GetAIEnemyAnimationEyeLidsSprite(this.aiEnemyType);
        }
    }

    /// <summary>
    /// Steps at most one frame per Update: at frameRate 10 (0.1 s per frame) and 0.016 s per
    /// Update, the frame changes on every seventh Update (0.112 s &gt; 0.1 s) and the extra 0.012 s
    /// is kept. A frameRate of 0 makes the duration infinite, so the animation stays on the frame
    /// Play drew. The keep-on counter and eye lids update every frame, even when nothing plays.
    /// </summary>
    private void Update()
    {
        if (isStarted && isPlaying)
        {
            animationTime += Time.deltaTime;
            if (timeToStayInOneFrame < animationTime)
            {
                animationTime = animationTime - timeToStayInOneFrame;
                MyUpdate();
            }
        }

        if (keepThisAnimationOnCooldownCounter > 0f)
        {
            keepThisAnimationOnCooldownCounter -= Time.deltaTime;
        }

        UpdateEyeLids();
    }

    /// <summary>
    /// framesArray index whose sound played last; -1 means none, so the next frame shown may play
    /// its sound. Play and a loop wrap reset it.
    /// </summary>
    int lastRealFrameNumberForPlayAudio = -1;
    /// <summary>
    /// Performs one step of the current animation's entry. A looping animation wraps to 0 after its
    /// last real frame, counts a pass whenever the last frame is shown, and after maxLoopCount
    /// passes (when above 0) plays nextAnimation or stops. Example: realFramesArray length 4,
    /// maxLoopCount 2: frames 0,1,2,3,0,1,2,3 are shown, and the step showing the second 3 triggers
    /// the change. A non-looping animation shows its frames and acts on the step after the last.
    /// </summary>
    private void MyUpdate()
    {
        for (int i = 0; i < animationsArray.Length; i++)
        {
            if (currentAnimation == animationsArray[i].animation)
            {
                if (animationsArray[i].loop)
                {
                    // Loop back to the start
                    if (currentFrameNumber >= animationsArray[i].realFramesArray.Length)
                    {
                        // Wraps to the first frame and clears the audio marker; if only frame 0
                        // has a sound, the marker stays 0 for the whole pass, and without this
                        // reset frame 0 would not sound again.
                        currentFrameNumber = 0;
                        lastRealFrameNumberForPlayAudio = -1;
                    }
                    currentEyeLidsFrameNumber = currentFrameNumber;

                    UpdateHelper(i);

                    // A pass is counted when the last real frame is shown, not when the index
                    // later wraps.
                    if (currentFrameNumber >= animationsArray[i].realFramesArray.Length - 1)
                    {
                        loopCounter++;
                    }
                    // A maxLoopCount of 0 or less makes the animation loop without limit.
                    if (animationsArray[i].maxLoopCount > 0 && loopCounter >= animationsArray[i].maxLoopCount)
                    {
                        loopCounter = 0;
                        if (animationsArray[i].nextAnimation != AIEnemyAnimationAnimationNames.None)
                        {
                            // Play resets the frame, loop and audio state and draws the first
                            // frame itself, so returning here skips the increment below.
                            Play(animationsArray[i].nextAnimation);
                            return;
                        }
                        else
                        {
                            // No follow-up: frame stepping stops and the frame last drawn stays on
                            // screen, though the index is still incremented below.
                            shouldPlayToEnd = false;
                            isPlaying = false;

                            // Safely destroy the AI:
                            CheckShouldDestroyByAnimation();
                        }
                    }
                    currentFrameNumber++;
                }
                else // Not looping
                {
                    // Reached only on the step after the last frame was drawn, so that frame stays
                    // visible for a full frame duration before the follow-up starts.
                    if (currentFrameNumber >= animationsArray[i].realFramesArray.Length)
                    {
                        if (animationsArray[i].nextAnimation != AIEnemyAnimationAnimationNames.None)
                        {
                            Play(animationsArray[i].nextAnimation);
                        }
                        else
                        {
                            shouldPlayToEnd = false;
                            isPlaying = false;

                            // Safely destroy the Ai:
                            CheckShouldDestroyByAnimation();
                        }
                        return;
                    }
                    else if (currentFrameNumber < animationsArray[i].realFramesArray.Length)
                    {
                        currentEyeLidsFrameNumber = currentFrameNumber;
                        UpdateHelper(i);

                        // Test if we have arrived in the last frame of a one time animation:
                        if (!shouldPlayToEnd && animationsArray[i].realFramesArray.Length == 1)
                        {
                            // A single-frame animation without playToEnd stops right after being
                            // drawn instead of waiting for the extra step. When this happens in
                            // Play's first MyUpdate, Play sets isPlaying back to true afterwards,
                            // so the next step takes the end branch above.
                            shouldPlayToEnd = false;
                            isPlaying = false;

                            // Safely destroy the Ai:
                            CheckShouldDestroyByAnimation();
                        }
                    }
                    currentFrameNumber++;
                }
                // Only the first entry whose name matches is used.
                break;
            }
        }
    }

    /// <summary>
    /// Safely destroy the Ai if required
    /// </summary>
    private void CheckShouldDestroyByAnimation()
    {
        // Only a finished Dying animation removes the enemy, and only when the behaviour and its
        // AI base are present; the world controller gets the AI's ID.
        if (currentAnimation == AIEnemyAnimationAnimationNames.Dying && aiEnemyMonoBehaviourBase != null && aiEnemyMonoBehaviourBase.GetAIBase() != null)
        {
            ControllerHelper.worldController.DestroyAIEnemy(aiEnemyMonoBehaviourBase.GetAIBase().GetID());
        }
    }

    /// <summary>
    /// Draws the step at currentFrameNumber for entry i: realFramesArray maps the step to a
    /// framesArray index, and that entry's stored frame number keys the storage lookups for pivot,
    /// sprite and sound. Requires bodyTransform to be set and currentFrameNumber to lie inside
    /// realFramesArray.
    /// </summary>
    private void UpdateHelper(int i)
    {
        // Update the pivot
        localPositionHelper = Vector3.zero;
        pivotHelper = ControllerHelper.genericStorage.GetAIEnemyAnimationSpritePivot(this.aiEnemyType, currentAnimation, animationsArray[i].framesArray[animationsArray[i].realFramesArray[currentFrameNumber]].GetFrameNumber());
        // The body is shifted by the negated pivot so the frame's pivot lands on this object's
        // origin: a pivot of (0.2, 0.5) gives a local position of (-0.2, -0.5, 0).
        localPositionHelper.x -= pivotHelper.x;
        localPositionHelper.y -= pivotHelper.y;
        bodyTransform.localPosition = localPositionHelper;

        // Update the sprite
        if (bodySpriteRenderer != null)
        {
            bodySpriteRenderer.sprite = ControllerHelper.genericStorage.GetAIEnemyAnimationSprite(this.aiEnemyType, currentAnimation, animationsArray[i].framesArray[animationsArray[i].realFramesArray[currentFrameNumber]].GetFrameNumber());
        }

        // The frame may not necessarily be conerned with audio
        if (lastRealFrameNumberForPlayAudio != animationsArray[i].realFramesArray[currentFrameNumber])
        {// Update the audio
            // A frame held over several steps shares one framesArray index, so its sound plays
            // once: with realFramesArray 0,1,1,2 the sound of frame 1 plays on the second step but
            // not the third. The marker changes only when a sound is found, so silent frames do
            // not reset it.
            tempSoundType = ControllerHelper.genericStorage.GetAIEnemyAnimationSoundType(this.aiEnemyType, currentAnimation, animationsArray[i].framesArray[animationsArray[i].realFramesArray[currentFrameNumber]].GetFrameNumber());
            if (tempSoundType != AudioManager.SoundType.None)
            {
                if (ControllerHelper.audioManager != null)
                {
                    ControllerHelper.audioManager.PlaySFX(tempSoundType, this.aiEnemyType, Functions.GetDistanceFromLocalPlayer(transform.position));
                }
                lastRealFrameNumberForPlayAudio = animationsArray[i].realFramesArray[currentFrameNumber];
            }
        }
    }

    /// <summary>
    /// Alternates between an open phase lasting a random time between the configured minimum and
    /// maximum and a closed phase of eyeLidsBlinkTime. The lids appear at the start of a closed
    /// phase only if the current animation allows blinking, but the phase timing runs either way.
    /// While the lids are active, they follow the eye-lid pivot of the body's current frame.
    /// </summary>
    public void UpdateEyeLids()
    {
        doEyeLidsBlinkCooldownCounter -= Time.deltaTime;
        if (doEyeLidsBlinkCooldownCounter < 0f)
        {
            if (isBlinking)
            {
                if (eyeLids != null)
                {
                    eyeLids.SetActive(false);
                }
                doEyeLidsBlinkCooldownCounter = UnityEngine.Random.Range(ConfigData.doEyeLidsBlinkMinCooldown, ConfigData.doEyeLidsBlinkMaxCooldown);
                isBlinking = false;
            }
            else
            {
                if (ControllerHelper.genericStorage.GetAIEnemyAnimationUseEyeLidsBlink(this.aiEnemyType, currentAnimation))
                {
                    if (eyeLids != null)
                    {
                        eyeLids.SetActive(true);
                    }
                }
                doEyeLidsBlinkCooldownCounter = ConfigData.eyeLidsBlinkTime;
                isBlinking = true;
            }
        }

        if (eyeLids != null)
        {
            if (eyeLids.activeSelf)
            {// Update the pivot for eye lids
                // Uses currentEyeLidsFrameNumber rather than currentFrameNumber, because after
                // MyUpdate the latter already points one step ahead.
                for (int i = 0; i < animationsArray.Length; i++)
                {
                    if (currentAnimation == animationsArray[i].animation)
                    {
                        localPositionHelper = Vector3.zero;
                        pivotHelper = ControllerHelper.genericStorage.GetAIEnemyAnimationSpriteEyeLidsPivot(this.aiEnemyType, currentAnimation, animationsArray[i].framesArray[animationsArray[i].realFramesArray[currentEyeLidsFrameNumber]].GetFrameNumber());
                        localPositionHelper.x -= pivotHelper.x;
                        localPositionHelper.y -= pivotHelper.y;
                        eyeLidsTransform.localPosition = localPositionHelper;
                    }
                }
            }
        }
    }
    #endregion

    #region Animation functions
    /// <summary>
    /// Call this function to start or restart a new animation
    /// </summary>
    /// <param name="animation"></param>
    public void Play(AIEnemyAnimationAnimationNames animation, float targetPositionX = 0f, float targetPositionY = 0f, float forceKeepOnTime = 0f, int frameNumber = 0)
    {
        // Initialises on demand, so Play can be called before Start.
        if (!isStarted)
        {
            MyStart();
        }

        if (isStarted)
        {
            // When animation has no entry, nothing changes and the current animation keeps
            // playing.
            for (int i = 0; i < animationsArray.Length; i++)
            {
                if (animationsArray[i].animation == animation)
                {
                    currentAnimation = animation;
                    timeToStayInOneFrame = animationsArray[i].GetTimeToStayInOneFrame();

                    // frameNumber is not clamped: past the end, a looping animation wraps to 0 in
                    // MyUpdate, and a one-shot ends in the first MyUpdate.
                    currentFrameNumber = frameNumber;
                    lastRealFrameNumberForPlayAudio = -1;
                    animationTime = 0f;
                    shouldPlayToEnd = animationsArray[i].playToEnd;
                    loopCounter = 0;

                    // Force keep on animation for a specific cooldown time
                    keepThisAnimationOnCooldownCounter = forceKeepOnTime;

                    // Draws the starting frame at once instead of waiting one frame duration.
                    MyUpdate();

                    // Set after that first step, so a stop made inside it is overridden and Update
                    // keeps stepping.
                    isPlaying = true;

                    break;
                }
            }
        }
    }

    /// <summary>
    /// Set keep this animation time
    /// </summary>
    /// <param name="forceKeepOnTime"></param>
    public void SetKeepThisAnimationOnCooldownCounter(float forceKeepOnTime)
    {
        // Overwrites any remaining time rather than adding to it; 0 or less lets ShouldPlay with
        // overrideKeepAnimationOn false switch at once.
        keepThisAnimationOnCooldownCounter = forceKeepOnTime;
    }
    #endregion

    #region Helper functions
    /// <summary>
    /// Call this function if you are thinking to start a new animation, if this function returns true you can safely
    /// assume to run the Play functions
    /// </summary>
    /// <param name="animation"></param>
    /// <returns></returns>
    public bool ShouldPlay(AIEnemyAnimationAnimationNames animation, bool overrideKeepAnimationOn = true, bool dontCheckCurrentAnimation = false)
    {
        if (shouldPlayToEnd && shouldStopPlayingIfNewAnimationIsNotIdle && animation != AIEnemyAnimationAnimationNames.Idle)
        {
            shouldPlayToEnd = false;
        }

        // dontCheckCurrentAnimation drops the play-to-end lock and allows restarting the current
        // animation; the cleared lock stays cleared even if false is returned.
        if (dontCheckCurrentAnimation)
        {
            shouldPlayToEnd = false;
        }

        // True only when all of these hold: the animation differs from the current one or that
        // check is skipped, the keep-on time is ignored or has run out, and no play-to-end lock
        // applies or the component has not started. For example, while a playToEnd animation runs,
        // ShouldPlay(Idle) returns false until MyUpdate or ResetShouldPlayToEnd clears the lock.
        if ((!dontCheckCurrentAnimation && currentAnimation != animation) || dontCheckCurrentAnimation)
        {
            if (overrideKeepAnimationOn || (!overrideKeepAnimationOn && keepThisAnimationOnCooldownCounter <= 0f))
            {
                if (!shouldPlayToEnd || (shouldPlayToEnd && !isStarted))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Call this to test which the animations are the same
    /// </summary>
    /// <param name="animation"></param>
    /// <returns></returns>
    public bool IsSameAnimation(AIEnemyAnimationAnimationNames animation)
    {
        return currentAnimation == animation;
    }

    /// <summary>
    /// Can override animation if the forceKeepOn animation cooldown is over
    /// </summary>
    /// <returns></returns>
    public bool CanOverrideAnimation()
    {
        return keepThisAnimationOnCooldownCounter <= 0f;
    }

    /// <summary>
    /// Get keep on animation time
    /// </summary>
    /// <returns></returns>
    public float GetKeepThisAnimationOnCooldownCounter()
    {
        // Clamped because Update can leave the counter below zero.
        return Mathf.Max(0f, keepThisAnimationOnCooldownCounter);
    }

    /// <summary>
    /// Get the current animation
    /// </summary>
    /// <returns></returns>
    public AIEnemyAnimationAnimationNames GetCurrentAnimation()
    {
        return currentAnimation;
    }

    /// <summary>
    /// Set the current animation
    /// </summary>
    /// <param name="newCurrentAnimation"></param>
    public void SetCurrentAnimation(AIEnemyAnimationAnimationNames newCurrentAnimation)
    {
        // Changes only the name: frame index, frame duration and loop state stay from the previous
        // Play, and MyUpdate then steps the new name's entry with that old index.
        currentAnimation = newCurrentAnimation;
    }

    /// <summary>
    /// Get the current animation frame number
    /// </summary>
    /// <returns></returns>
    public int GetCurrentFrameNumber()
    {
        return currentFrameNumber;
    }

    /// <summary>
    /// Is the animation currently playing?
    /// </summary>
    /// <returns></returns>
    public bool GetIsPlaying()
    {
        return isPlaying;
    }

    /// <summary>
    /// Get true if we should play until end
    /// </summary>
    /// <returns></returns>
    public bool GetShouldPlayToEnd()
    {
        return shouldPlayToEnd;
    }

    /// <summary>
    /// Reset should play to end
    /// </summary>
    public void ResetShouldPlayToEnd()
    {
        shouldPlayToEnd = false;
    }

    /// <summary>
    /// Get the current animations frame count
    /// </summary>
    /// <returns></returns>
    public int GetCurrentAnimationFrameCount()
    {
        for (int i = 0; i < animationsArray.Length; i++)
        {
            if (currentAnimation == animationsArray[i].animation)
            {
                // Counts steps including repeats, e.g. 4 for frame counts 0,2,1; returns 0 when
                // the current animation has no entry.
                return animationsArray[i].realFramesArray.Length;
            }
        }
        return 0;
    }

    /// <summary>
    /// Check if we are in the last frame of the current animation (calculated from frames array)
    /// </summary>
    public bool IsInLastFrame()
    {
        for (int i = 0; i < animationsArray.Length; i++)
        {
            if (currentAnimation == animationsArray[i].animation)
            {
                // True once the last frame has been drawn, since the index is incremented after
                // drawing; for a looping animation it stays true until the next step wraps.
                if (currentFrameNumber >= animationsArray[i].realFramesArray.Length)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Control the alpha value from outside
    /// 
    /// Supports only the body spriterenderer
    /// </summary>
    Color tempColorForSetAlpha;
    public void SetAlpha(float alpha)
    {
        if (bodySpriteRenderer != null)
        {
            // Color is a struct, so it is copied, changed and assigned back.
            tempColorForSetAlpha = bodySpriteRenderer.color;
            tempColorForSetAlpha.a = alpha;
            bodySpriteRenderer.color = tempColorForSetAlpha;
        }
    }
    #endregion

    #region Layer control
    /// <summary>
    /// Set the sorting layer for this animation
    /// </summary>
    /// <param name="blockSortingLayerType"></param>
    public void SetSortingLayerName(BlockSortingLayerType blockSortingLayerType)
    {
        if (!isStarted)
        {
            MyStart();
        }

        // Special cases
        if (blockSortingLayerType == BlockSortingLayerType.PropsShadow)
        {
            // PropsShadow, PropsWithAlpha and CollectableGems all put the enemy on the Player
            // layer; other values are used as given.
            blockSortingLayerType = BlockSortingLayerType.Player;
        }
        else if (blockSortingLayerType == BlockSortingLayerType.PropsWithAlpha)
        {
            blockSortingLayerType = BlockSortingLayerType.Player; // Set it on top of others
        }
        else if (blockSortingLayerType == BlockSortingLayerType.CollectableGems)
        {
            blockSortingLayerType = BlockSortingLayerType.Player;
        }

        if (bodySpriteRenderer != null)
        {
            // The enum value's name is used directly as the renderer's sorting layer name, so each
            // value in use needs a sorting layer of the same name.
            bodySpriteRenderer.sortingLayerName = blockSortingLayerType.ToString();
        }
        if (eyeLidsSpriteRenderer != null)
        {
            eyeLidsSpriteRenderer.sortingLayerName = blockSortingLayerType.ToString();
        }
    }

    /// <summary>
    /// Set the sorting order for this animation
    /// </summary>
    /// <param name="level"></param>
    public void SetSortingLayerOrder(int level)
    {
        if (!isStarted)
        {
            MyStart();
        }

        if (sortingOrderLevel != level)
        {
            sortingOrderLevel = level;
            if (bodySpriteRenderer != null)
            {
                // Offsets from the saved original order, so repeated calls don't compound: an
                // original of 5 at level 2 with a per-level step of 10 gives 25.
                bodySpriteRenderer.sortingOrder = bodyTransformOriginalOrderInLayer + (level * ConfigData.playerSortingOrderLevelAdd);
            }
            if (eyeLidsSpriteRenderer != null)
            {
                eyeLidsSpriteRenderer.sortingOrder = eyeLidsTransformOriginalOrderInLayer + (level * ConfigData.playerSortingOrderLevelAdd);
            }
        }
    }
    #endregion

    #region Other
    /// <summary>
    /// Get the animation length for an animation name
    /// </summary>
    /// <param name="animation"></param>
    /// <returns></returns>
    public float GetAnimationLength(AIEnemyAnimationAnimationNames animation)
    {
        // Returns 0 before start or for an unknown name. Looping: frames × frame duration ×
        // maxLoopCount, so 8 frames at 10 fps with 3 loops give 8 × 0.1 × 3 = 2.4 s, and an
        // unlimited loop (maxLoopCount 0) gives 0. One-shot: 8 frames give 0.8 s, leaving out the
        // extra step MyUpdate takes before chaining.
        float realAnimationLength = 0;

        if (isStarted)
        {
            for (int i = 0; i < animationsArray.Length; i++)
            {
                if (animationsArray[i].animation == animation)
                {
                    int frameLength = animationsArray[i].realFramesArray.Length;
                    if (animationsArray[i].loop)
                    {
                        realAnimationLength = frameLength * animationsArray[i].GetTimeToStayInOneFrame() * animationsArray[i].maxLoopCount;
                    }
                    else
                    {
                        realAnimationLength = frameLength * animationsArray[i].GetTimeToStayInOneFrame();
                    }
                    break;
                }
            }
        }

        return realAnimationLength;
    }

    /// <summary>
    /// Hide the ai enemy including all his fancy stuff like directions
    /// </summary>
    public void Hide()
    {
        // We want special handling for the ai directions system
        if (directionTransform != null && directionTransform.gameObject.activeSelf)
        {
            // Only the direction wrapper child is toggled; the body and eye-lid renderers are left
            // as they are.
            directionTransform.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Make the ai visible whose hidden
    /// </summary>
    public void Show()
    {
        // We want special handling for the ai directions system
        if (directionTransform != null && !directionTransform.gameObject.activeSelf)
        {
            directionTransform.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Show one frame of an animation at a point and keep it there, returns the frame count of that animation
    /// </summary>
    /// <param name="animation"></param>
    /// <param name="frameNumber"></param>
    public int GoToFrameAndStayThere(AIEnemyAnimationAnimationNames animation, int frameNumber, Vector3 followToPoint, bool useEyeLids)
    {
        // Returned as 1 when the animation is not found.
        int animationsMaxFrameNumber = 1;

        // Re-reads the transform and rebuilds animationsArray here without relying on Awake or
        // MyStart; it does not play Idle or set isPlaying, so Update never steps this pose.
        transform = this.gameObject.transform;

        bodyTransform = transform.Find(ConfigData.aiEnemyBodySpriteWrapper);
        if (bodyTransform != null)
        {
            bodySpriteRenderer = bodyTransform.GetComponent<SpriteRenderer>();

            AIEnemyAnimationAnimationNames[] animations = ControllerHelper.genericStorage.GetAIEnemyAnimations(this.aiEnemyType);
            animationsArray = new AnimationsArray[animations.Length];
            if (animationsArray != null)
            {
                for (int i = 0; i < animationsArray.Length; i++)
                {
                    animationsArray[i].Init(this.aiEnemyType, animations[i]);
                }
            }
        }

        // Marking the component as started means a later Start, Play or layer setter will not run
        // MyStart, so the prefab sorting orders are never saved and later order offsets start from
        // 0.
        isStarted = true;

        for (int i = 0; i < animationsArray.Length; i++)
        {
            // helper receives the animation's name for each entry visited, up to and including the
            // match.
            animationsArray[i].helper = animationsArray[i].animation.ToString();
            if (animationsArray[i].animation == animation)
            {
                currentAnimation = animation;

                currentFrameNumber = frameNumber;
                lastRealFrameNumberForPlayAudio = -1;

                // A frameNumber past the end is clamped to the last step: 10 on a 4-step animation
                // becomes 3.
                if (currentFrameNumber >= animationsArray[i].realFramesArray.Length)
                {
                    currentFrameNumber = animationsArray[i].realFramesArray.Length - 1;
                }
                currentEyeLidsFrameNumber = currentFrameNumber;

                UpdateHelper(i);

                animationsMaxFrameNumber = animationsArray[i].realFramesArray.Length;
                break;
            }
        }

        if (useEyeLids)
        {
            eyeLidsTransform = transform.Find(ConfigData.aiEnemyEyeLidsSpriteWrapper);
            // The eye-lid object and renderer are taken from the child only if not already set.
            if (eyeLids == null && eyeLidsTransform != null)
            {
                eyeLids = eyeLidsTransform.gameObject;
                eyeLidsSpriteRenderer = eyeLidsTransform.GetComponent<SpriteRenderer>();
            }

            if (eyeLidsSpriteRenderer != null)
            {
                eyeLidsSpriteRenderer.sprite = ControllerHelper.genericStorage.GetAIEnemyAnimationEyeLidsSprite(aiEnemyType);
            }

            if (eyeLids != null)
            {
                eyeLids.SetActive(true);
                for (int i = 0; i < animationsArray.Length; i++)
                {
                    if (currentAnimation == animationsArray[i].animation)
                    {
                        localPositionHelper = Vector3.zero;
                        // The eye lids are placed for the same frame as the body, using the
                        // eye-lid pivot for that frame.
                        pivotHelper = ControllerHelper.genericStorage.GetAIEnemyAnimationSpriteEyeLidsPivot(this.aiEnemyType, currentAnimation, animationsArray[i].framesArray[animationsArray[i].realFramesArray[currentFrameNumber]].GetFrameNumber());
                        localPositionHelper.x -= pivotHelper.x;
                        localPositionHelper.y -= pivotHelper.y;
                        eyeLidsTransform.localPosition = localPositionHelper;
                    }
                }
            }
        }
        else
        {
            if (eyeLids != null)
            {
                eyeLids.SetActive(false);
            }
        }

        // Moves the whole enemy to the given point plus the type's stored offset.
        transform.position = followToPoint + (Vector3)ControllerHelper.genericStorage.GetAIEnemyAnimationOffset(aiEnemyType);

        return animationsMaxFrameNumber;
    }
    #endregion

    #region Serializable
    /// <summary>
    /// Runtime data for one animation, filled from storage by Init. As a struct, its array elements
    /// change in place only through the array index, and a plain assignment copies it with its
    /// arrays still shared.
    /// </summary>
    [Serializable]
    public struct AnimationsArray
    {
        #region Helpers
        public string helper;
        #endregion

        #region General
        public AIEnemyAnimationAnimationNames animation;
        public AIEnemyAnimationAnimationNames nextAnimation;
        public bool loop;
        public int maxLoopCount;
        public bool playToEnd;
        public int frameRate;
        private float timeToStayInOneFrame;
        #endregion

        #region Frames
        public FramesArray[] framesArray;
        #endregion

        #region Extra helper stuff
        // All real frames, some frames may have more than one frame. E.g. 0,1,1,2,3,3,3,4 and framesArray is 0,1,2,3,4 so lenght is 8
        [HideInInspector]
        public int[] realFramesArray;
        #endregion

        #region Functions
        /// <summary>
        /// Reads the settings and per-frame counts from storage, then expands them into
        /// realFramesArray, where each framesArray index appears frameCount times and a count of 0
        /// counts as 1.
        /// </summary>
        public void Init(AIEnemyType aiEnemyType, AIEnemyAnimationAnimationNames animationName)
        {
            animation = animationName;
            nextAnimation = ControllerHelper.genericStorage.GetAIEnemyNextAnimation(aiEnemyType, animationName);
            loop = ControllerHelper.genericStorage.GetAIEnemyAnimationLoop(aiEnemyType, animationName);
            maxLoopCount = ControllerHelper.genericStorage.GetAIEnemyAnimationMaxLoopCount(aiEnemyType, animationName);
            playToEnd = ControllerHelper.genericStorage.GetAIEnemyAnimationPlayToEnd(aiEnemyType, animationName);
            frameRate = ControllerHelper.genericStorage.GetAIEnemyAnimationFrameRate(aiEnemyType, animationName);

            framesArray = new FramesArray[ControllerHelper.genericStorage.GetAIEnemyAnimationFrameCount(aiEnemyType, animationName)];
            for (int i = 0; i < framesArray.Length; i++)
            {
                framesArray[i].frameCount = ControllerHelper.genericStorage.GetAIEnemyAnimationFrameCount(aiEnemyType, animationName, i);
            }

            // The integer frameRate is promoted to float, so 0 yields positive infinity rather
            // than an exception.
            timeToStayInOneFrame = (1f / frameRate);

            for (int i = 0; i < framesArray.Length; i++)
            {
                // Each frame's lookup number is its own index in framesArray.
                framesArray[i].SetFrameNumber(i);
            }

            int framesLength = 0;

            for (int i = 0; i < framesArray.Length; i++)
            {
                if (framesArray[i].frameCount == 0)
                {
                    framesLength++;
                }
                else
                {
                    framesLength += framesArray[i].frameCount;
                }
            }

            // Counts 0,2,1 give a length of 4 > 3, so realFramesArray is 0,1,1,2; counts 1,1,1
            // give 3, equal to framesArray.Length, so the else branch builds the identity map
            // 0,1,2.
            if (framesLength > framesArray.Length)
            {
                realFramesArray = new int[framesLength];

                framesLength = 0;

                for (int j = 0; j < framesArray.Length; j++)
                {
                    if (framesArray[j].frameCount == 0)
                    {
                        realFramesArray[framesLength] = j;
                        framesLength++;
                    }
                    else
                    {
                        for (int k = 0; k < framesArray[j].frameCount; k++)
                        {
                            realFramesArray[framesLength] = j;
                            framesLength++;
                        }
                    }
                }
            }
            else
            {
                realFramesArray = new int[framesArray.Length];

                for (int w = 0; w < framesArray.Length; w++)
                {
                    realFramesArray[w] = w;
                }
            }
        }

        public float GetTimeToStayInOneFrame()
        {
            return timeToStayInOneFrame;
        }
        #endregion
    }

    /// <summary>
    /// frameCount is how many steps the frame is held (0 counts as 1 in Init); realFrameNumber is
    /// the number passed to the storage lookups for that frame's sprite, pivot and sound.
    /// </summary>
    [Serializable]
    public struct FramesArray
    {
        public int frameCount;
        private int realFrameNumber;

        public void SetFrameNumber(int frameNumber)
        {
            realFrameNumber = frameNumber;
        }

        public int GetFrameNumber()
        {
            return realFrameNumber;
        }
    }

    [Serializable]
    public struct InstantiateEffect
    {
        public GameObject instantiateEffectGameObject;
        public Vector2 instantiateEffectGameObjectOffset;
        public int instantiateEffectInFrame;
    }

    #endregion
}
