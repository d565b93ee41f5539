/*
 * Drives a 2D familiar sprite that follows and faces a target. It plays frame-based body
 * animations whose frame counts, rates, sprites and pivots are read from
 * ControllerHelper.genericStorage. The animation table is built lazily by MyStart, or by
 * GoToFrameAndStayThere for a frozen pose. After that, Play selects an animation and FixedUpdate
 * advances it one frame at a time through MyUpdate and UpdateHelper. FixedUpdate also times eyelid
 * blinks, moves the object toward its follow point with exponential smoothing plus a wobble or
 * orbit, and mirrors it toward the look-at point. Sorting, alpha, label and visibility setters act
 * on the same cached renderers.
 */
using System;
using UnityEngine;
using TMPro;

public class FamiliarAnimator : MonoBehaviour
{
    private Transform myTransform;

    private bool isStarted;
    private bool isPlaying;
    /// <summary>
    /// When true, ShouldPlay refuses to replace the current animation; it is cleared once a
    /// non-looping clip or a limited loop ends without a next animation.
    /// </summary>
    private bool shouldPlayToEnd;
    private bool shouldStopPlayingIfNewAnimationIsNotIdle;

    /// <summary>
    /// Time accumulated toward the next frame; the excess over timeToStayInOneFrame carries into
    /// the following frame.
    /// </summary>
    private float animationTime;
    private float timeToStayInOneFrame;

    /// <summary>
    /// Index into the current animation's realFramesArray, not into framesArray; it is incremented
    /// after each frame is shown, so it points one past the visible frame.
    /// </summary>
    public int currentFrameNumber;
    public int currentEyeLidsFrameNumber;
    private int loopCounter;

    /// <summary>
    /// Seconds the current animation is protected from replacement when ShouldPlay is called with
    /// overrideKeepAnimationOn false; it counts down below zero in FixedUpdate.
    /// </summary>
    private float keepThisAnimationOnCooldownCounter;

    public bool showGizmos;

    public Transform bodyTransform;
    public int bodyTransformOriginalOrderInLayer;
    private SpriteRenderer bodySpriteRenderer;

    public Transform eyeLidsTransform;
    private GameObject eyeLids;
    public int eyeLidsTransformOriginalOrderInLayer;
    private SpriteRenderer eyeLidsSpriteRenderer;

    public int nameOriginalOrderInLayer;
    private TextMeshPro nameTextMeshPro;

    public FamiliarType familiarType;
    public bool isMaxLevel;
    public FamiliarMovementType familiarMovementType;

    private int sortingOrderLevel;
    private Vector2 pivotHelper;
    private Vector3 localPositionHelper;

    private FamiliarAnimationNames currentAnimation;

    public MaterialPropertyBlock tempMaterialPropertyBlock;

    private Transform followToPoint;
    private Transform followToPointParent;
    private Transform lookAtPoint;
    /// <summary>
    /// Small wobble added to the follow target; only the RandomXY movement type changes it, within
    /// ±wantedOffsedMaxX and ±wantedOffsedMaxY.
    /// </summary>
    private Vector3 wantedOffset = Vector3.zero;
    /// <summary>
    /// Output of SuperSmoothLerp, written to the transform each FixedUpdate.
    /// </summary>
    private Vector3 wantedPosition;
    /// <summary>
    /// Own position and target position from the previous tick, which SuperSmoothLerp needs to
    /// extrapolate the target's motion.
    /// </summary>
    private Vector3 myOldPosition;
    private Vector3 targetOldPosition;

    private string familiarName = string.Empty;
    private float wantedOffsedMaxX = 0.02f;
    private float wantedOffsedMaxY = 0.02f;
    private float lerpRate = 10f;
    /// <summary>
    /// Phases in [0,1) of the X and Y wobble cycles; MyStart seeds them randomly so that several
    /// familiars do not move in step.
    /// </summary>
    private float wantedOffsetXLerp;
    private float wantedOffsetYLerp;
    private Vector3 wantedOffsetFromFamiliarStorage = Vector3.zero;
    private bool useFamiliarStorageOffset = true;

    public Transform directionTransform;

    private float doEyeLidsBlinkCooldownCounter;
    private bool isBlinking;
    private AnimationsArray[] animationsArray;
    private Color tempColorForSetAlpha;

    private float offsetSpeed = 0.25f;
    private float offsetRandomValueMin = 0.6f;
    private float offsetRandomValueMax = 1.4f;
    private float rotateFollowToPointSpeed = 50f;

    private Vector3 rightDirection = new Vector3(1f, 1f, 1f);
    private Vector3 leftDirection = new Vector3(-1f, 1f, 1f);
    private BlockDirection currentDirection = BlockDirection.Right;

    [Serializable]
    public struct AnimationsArray
    {
        public string helper;

        public FamiliarAnimationNames animation;
        public FamiliarAnimationNames nextAnimation;
        public bool loop;
        public int maxLoopCount;
        public bool playToEnd;
        public int frameRate;
        private float timeToStayInOneFrame;
        public FramesArray[] framesArray;
        [HideInInspector]
        public int[] realFramesArray;

        /// <summary>
        /// Pulls all settings for one animation from genericStorage and expands the per-frame hold
        /// counts into realFramesArray.
        /// </summary>
        public void Init(FamiliarType familiarType, FamiliarAnimationNames animationName)
        {
            animation = animationName;
            nextAnimation = ControllerHelper.genericStorage.GetFamiliarNextAnimation(familiarType, animationName);
            loop = ControllerHelper.genericStorage.GetFamiliarAnimationLoop(familiarType, animationName);
            maxLoopCount = ControllerHelper.genericStorage.GetFamiliarAnimationMaxLoopCount(familiarType, animationName);
            playToEnd = ControllerHelper.genericStorage.GetFamiliarAnimationPlayToEnd(familiarType, animationName);
            frameRate = ControllerHelper.genericStorage.GetFamiliarAnimationFrameRate(familiarType, animationName);

            framesArray = new FramesArray[ControllerHelper.genericStorage.GetFamiliarAnimationFrameCount(familiarType, animationName)];
            for (int i = 0; i < framesArray.Length; i++)
            {
                framesArray[i].frameCount = ControllerHelper.genericStorage.GetFamiliarAnimationFrameCount(familiarType, animationName, i);
            }

            // A frameRate of 12 gives about 0.0833 seconds per timeline step.
            timeToStayInOneFrame = 1f / frameRate;

            for (int i = 0; i < framesArray.Length; i++)
            {
                framesArray[i].SetFrameNumber(i);
            }

            // A frameCount of 0 counts as a single step, so every frame adds at least one entry
            // and the total is never below framesArray.Length.
            int realFramesArrayCounter = 0;

            for (int i = 0; i < framesArray.Length; i++)
            {
                if (framesArray[i].frameCount == 0)
                {
                    realFramesArrayCounter += 1;
                }
                else
                {
                    realFramesArrayCounter += framesArray[i].frameCount;
                }
            }

            // frameCounts {2,0,3} give a total of 6, which is more than 3, so the result is
            // {0,0,1,2,2,2}; when every count is 0 or 1 the totals match and the identity timeline
            // {0,1,2} is built below.
            if (realFramesArrayCounter > framesArray.Length)
            {
                realFramesArray = new int[realFramesArrayCounter];

                realFramesArrayCounter = 0;
                for (int i = 0; i < framesArray.Length; i++)
                {
                    if (framesArray[i].frameCount == 0)
                    {
                        realFramesArray[realFramesArrayCounter] = i;
                        realFramesArrayCounter += 1;
                    }
                    else
                    {
                        for (int j = 0; j < framesArray[i].frameCount; j++)
                        {
                            realFramesArray[realFramesArrayCounter] = i;
                            realFramesArrayCounter += 1;
                        }
                    }
                }
            }
            else
            {
                realFramesArray = new int[framesArray.Length];

                for (int i = 0; i < framesArray.Length; i++)
                {
                    realFramesArray[i] = i;
                }
            }
        }

        public float GetTimeToStayInOneFrame()
        {
            return timeToStayInOneFrame;
        }
    }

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

    /// <summary>
    /// The struct assignment copies every value field and the array references; framesArray and
    /// realFramesArray are then rebuilt so that the copy shares no arrays with the original. A null
    /// realFramesArray stays null.
    /// </summary>
    public void DeepCopyAnimationsArray(AnimationsArray original, ref AnimationsArray copyTo)
    {
        copyTo = original;

        copyTo.helper = original.helper;

        copyTo.animation = original.animation;
        copyTo.loop = original.loop;
        copyTo.maxLoopCount = original.maxLoopCount;
        copyTo.playToEnd = original.playToEnd;
        copyTo.frameRate = original.frameRate;
        copyTo.framesArray = new FramesArray[original.framesArray.Length];
        for (int i = 0; i < original.framesArray.Length; i++)
        {
            copyTo.framesArray[i] = new FramesArray();
            copyTo.framesArray[i].frameCount = original.framesArray[i].frameCount;
            copyTo.framesArray[i].SetFrameNumber(original.framesArray[i].GetFrameNumber());
        }
        copyTo.realFramesArray = (int[])original.realFramesArray?.Clone();
    }

    void Awake()
    {
        myTransform = transform;
    }

    void Start()
    {
        if (!isStarted)
        {
            MyStart();
        }
    }

    /// <summary>
    /// Caches the name label and renderers, builds the animation table when a body is assigned, and
    /// then starts Idle. isStarted is set before Play, because Play calls MyStart again when the
    /// flag is false.
    /// </summary>
    private void MyStart()
    {
        if (myTransform.Find(ConfigData.familiarName) != null)
        {
            nameTextMeshPro = myTransform.Find(ConfigData.familiarName).GetComponent<TextMeshPro>();
        }

        if (eyeLidsTransform != null)
        {
            eyeLids = eyeLidsTransform.gameObject;
            eyeLidsSpriteRenderer = eyeLidsTransform.GetComponent<SpriteRenderer>();
        }

        tempMaterialPropertyBlock = new MaterialPropertyBlock();

        if (bodyTransform != null)
        {
            bodySpriteRenderer = bodyTransform.GetComponent<SpriteRenderer>();

            // Passes the current familiarName field, which is empty until SetFamiliarNameLabelInfo
            // or a previous init has set it.
            InitAnimationsArray(familiarType, familiarName, isMaxLevel);
        }

        isStarted = true;

        Play(FamiliarAnimationNames.Idle);

        wantedOffsetXLerp = UnityEngine.Random.Range(0f, 1f);
        wantedOffsetYLerp = UnityEngine.Random.Range(0f, 1f);
    }

    /// <summary>
    /// Rebuilds the table with one AnimationsArray per animation that genericStorage lists for the
    /// type, in that order. It also sets the eyelid sprite and the name label and caches the
    /// per-type position offset used when following.
    /// </summary>
    public void InitAnimationsArray(FamiliarType familiarType, string familiarName, bool isMaxLevel)
    {
        this.familiarType = familiarType;

        var animations = ControllerHelper.genericStorage.GetFamiliarAnimations(this.familiarType);
        animationsArray = new AnimationsArray[animations.Length];

        if (animationsArray != null)
        {
            for (int i = 0; i < animationsArray.Length; i++)
            {
                animationsArray[i].Init(this.familiarType, animations[i]);
            }
        }

        if (eyeLidsSpriteRenderer != null)
        {
            eyeLidsSpriteRenderer.sprite = ControllerHelper.genericStorage.GetFamiliarAnimationEyeLidsSprite(this.familiarType);
        }

        SetFamiliarNameLabelInfo(familiarName, isMaxLevel);

        wantedOffsetFromFamiliarStorage = (Vector3)ControllerHelper.genericStorage.GetFamiliarAnimationOffset(this.familiarType);
    }

    /// <summary>
    /// Time.deltaTime inside FixedUpdate is the fixed step. At 12 fps and a 0.02 step, the fifth
    /// tick reaches 0.1, which exceeds 0.0833, so one frame advances and 0.0167 carries over. At
    /// most one frame advances per tick, however much time has built up.
    /// </summary>
    void FixedUpdate()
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

        // The cooldown keeps counting down and the eyelids keep updating even when playback has
        // stopped.
        if (keepThisAnimationOnCooldownCounter > 0f)
        {
            keepThisAnimationOnCooldownCounter -= Time.deltaTime;
        }

        UpdateEyeLids();

        if (followToPoint != null)
        {
            // The target is the follow point plus the wobble, plus the per-type offset when that
            // option is enabled. Old positions are stored after the move so the next tick can
            // estimate the target's velocity.
            SuperSmoothLerp(myOldPosition, targetOldPosition, followToPoint.position + wantedOffset + (useFamiliarStorageOffset ? wantedOffsetFromFamiliarStorage : Vector3.zero), Time.deltaTime, lerpRate);

            myTransform.position = wantedPosition;

            myOldPosition = myTransform.position;
            targetOldPosition = followToPoint.position;

            switch (familiarMovementType)
            {
                case FamiliarMovementType.RandomXY:
                    // Each phase advances at 0.25 per second, scaled by a random factor in
                    // 0.6–1.4, so one wobble cycle takes roughly 2.9 to 6.7 seconds.
                    wantedOffsetXLerp += Time.deltaTime * (offsetSpeed * UnityEngine.Random.Range(offsetRandomValueMin, offsetRandomValueMax));
                    wantedOffsetYLerp += Time.deltaTime * (offsetSpeed * UnityEngine.Random.Range(offsetRandomValueMin, offsetRandomValueMax));

                    // The phase maps to an angle from 0 to 2π, and sin is remapped from [-1,1] to
                    // [0,1] to choose between -max and +max. A phase of 0.25 gives sin 1 and an
                    // offset of +0.02.
                    wantedOffset.x = Mathf.Lerp(-wantedOffsedMaxX, wantedOffsedMaxX, (Mathf.Sin(Mathf.Lerp(0f,
                                                Mathf.PI * 2f, wantedOffsetXLerp)) + 1f) * 0.5f);
                    wantedOffset.y = Mathf.Lerp(-wantedOffsedMaxY, wantedOffsedMaxY, (Mathf.Sin(Mathf.Lerp(0f,
                                                Mathf.PI * 2f, wantedOffsetYLerp)) + 1f) * 0.5f);

                    // Resetting to 0 at 1 causes no jump, because sin(2π) equals sin(0).
                    if (wantedOffsetXLerp >= 1f)
                    {
                        wantedOffsetXLerp = 0f;
                    }

                    if (wantedOffsetYLerp >= 1f)
                    {
                        wantedOffsetYLerp = 0f;
                    }
                    break;
                case FamiliarMovementType.Circle:
                    // For Circle, followToPoint is the child, and rotating its parent at 50
                    // degrees per second swings the child around in an orbit.
                    followToPointParent.Rotate(Vector3.forward * Time.deltaTime * rotateFollowToPointSpeed);
                    break;
            }
        }

        if (lookAtPoint != null)
        {
            // The familiar faces right while it is left of the look-at point; at equal x it faces
            // left. LookAtDirection is called only on a change.
            if (myTransform.position.x < lookAtPoint.position.x)
            {
                if (currentDirection != BlockDirection.Right)
                {
                    LookAtDirection(BlockDirection.Right);
                }
            }
            else
            {
                if (currentDirection != BlockDirection.Left)
                {
                    LookAtDirection(BlockDirection.Left);
                }
            }
        }
    }

    /// <summary>
    /// Shows the frame at currentFrameNumber for the current animation, advances the index, and
    /// handles the end of the clip, either chaining to nextAnimation or stopping.
    /// </summary>
    private void MyUpdate()
    {
        for (int i = 0; i < animationsArray.Length; i++)
        {
            if (currentAnimation == animationsArray[i].animation)
            {
                if (animationsArray[i].loop)
                {
                    // Wraps back to the start before showing, so a looping clip with 4 steps shows
                    // 0,1,2,3,0,...
                    if (currentFrameNumber >= animationsArray[i].realFramesArray.Length)
                    {
                        currentFrameNumber = 0;
                    }

                    currentEyeLidsFrameNumber = currentFrameNumber;

                    UpdateHelper(i);

                    // A pass is counted when the last step is shown. With 4 steps and maxLoopCount
                    // 2, the second time step 3 is shown, nextAnimation starts. A maxLoopCount of
                    // 0 loops without limit.
                    if (currentFrameNumber >= animationsArray[i].realFramesArray.Length - 1)
                    {
                        loopCounter += 1;
                    }

                    if (animationsArray[i].maxLoopCount > 0 && loopCounter >= animationsArray[i].maxLoopCount)
                    {
                        loopCounter = 0;

                        if (animationsArray[i].nextAnimation != FamiliarAnimationNames.None)
                        {
                            Play(animationsArray[i].nextAnimation);
                            // Returns at once, because Play has already reset the frame index and
                            // shown the new clip's first frame; incrementing here would skip it.
                            return;
                        }
                        else
                        {
                            shouldPlayToEnd = false;
                            isPlaying = false;
                        }
                    }

                    currentFrameNumber += 1;
                }
                else // looping is false
                {
                    // The end is detected on the tick after the last step is shown, because the
                    // index was already advanced past it.
                    if (currentFrameNumber >= animationsArray[i].realFramesArray.Length)
                    {
                        if (animationsArray[i].nextAnimation != FamiliarAnimationNames.None)
                        {
                            Play(animationsArray[i].nextAnimation);
                        }
                        else
                        {
                            shouldPlayToEnd = false;
                            isPlaying = false;
                        }
                        return;
                    }

                    if (currentFrameNumber < animationsArray[i].realFramesArray.Length)
                    {
                        currentEyeLidsFrameNumber = currentFrameNumber;

                        UpdateHelper(i);

                        // A one-step clip that does not need to play to the end stops right after
                        // its only frame is drawn.
                        if (!shouldPlayToEnd && animationsArray[i].realFramesArray.Length == 1)
                        {
                            shouldPlayToEnd = false;
                            isPlaying = false;
                        }
                    }

                    currentFrameNumber += 1;
                }
                break;
            }
        }
    }

    /// <summary>
    /// Converts the timeline index to a frame number and applies that frame's sprite. The body is
    /// shifted by the negative of the stored pivot, so the pivot point lands on the object's
    /// origin.
    /// </summary>
    private void UpdateHelper(int i)
    {
        localPositionHelper = Vector3.zero;
        pivotHelper = ControllerHelper.genericStorage.GetFamiliarAnimationSpritePivot(familiarType, currentAnimation, animationsArray[i].framesArray[animationsArray[i].realFramesArray[currentFrameNumber]].GetFrameNumber());
        localPositionHelper.x -= pivotHelper.x;
        localPositionHelper.y -= pivotHelper.y;
        bodyTransform.localPosition = localPositionHelper;

        if (bodySpriteRenderer != null)
        {
            bodySpriteRenderer.sprite = ControllerHelper.genericStorage.GetFamiliarAnimationSprite(familiarType, currentAnimation, animationsArray[i].framesArray[animationsArray[i].realFramesArray[currentFrameNumber]].GetFrameNumber());
        }
    }

    /// <summary>
    /// Alternates a random open interval with a closed interval of ConfigData.eyeLidsBlinkTime. The
    /// lids become visible only when the current animation allows blinking, but the timing runs
    /// either way.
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
                if (ControllerHelper.genericStorage.GetFamiliarAnimationUseEyeLidsBlink(familiarType, currentAnimation))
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

        // While the lids are shown, they follow the pivot of the body frame recorded in
        // currentEyeLidsFrameNumber, so they stay aligned with the current pose.
        if (eyeLids != null && eyeLids.activeSelf)
        {
            for (int i = 0; i < animationsArray.Length; i++)
            {
                if (currentAnimation == animationsArray[i].animation)
                {
                    localPositionHelper = Vector3.zero;
                    pivotHelper = ControllerHelper.genericStorage.GetFamiliarAnimationSpriteEyeLidsPivot(familiarType, currentAnimation, 
                        animationsArray[i].framesArray[animationsArray[i].realFramesArray[currentEyeLidsFrameNumber]].GetFrameNumber());
                    localPositionHelper.x -= pivotHelper.x;
                    localPositionHelper.y -= pivotHelper.y;
                    eyeLidsTransform.localPosition = localPositionHelper;
                }
            }
        }
    }

    /// <summary>
    /// Looks up the animation and resets timing, loop count and the protection cooldown. It then
    /// draws the start frame immediately through MyUpdate. frameNumber is an index into
    /// realFramesArray. If the animation is not in the table, nothing changes. The target position
    /// parameters are not read here.
    /// </summary>
    public void Play(FamiliarAnimationNames animation, float targetPositionX = 0f, float targetPositionY = 0f, float forceKeepOnTime = 0f, int frameNumber = 0)
    {
        if (!isStarted)
        {
            MyStart();
        }

        if (isStarted)
        {
            for (int i = 0; i < animationsArray.Length; i++)
            {
                if (animationsArray[i].animation == animation)
                {
                    currentAnimation = animation;
                    timeToStayInOneFrame = animationsArray[i].GetTimeToStayInOneFrame();
                    currentFrameNumber = frameNumber;
                    animationTime = 0f;
                    shouldPlayToEnd = animationsArray[i].playToEnd;
                    loopCounter = 0;
                    keepThisAnimationOnCooldownCounter = forceKeepOnTime;

                    MyUpdate();

                    // isPlaying is set after the first frame is drawn, so FixedUpdate goes on from
                    // the already advanced index.
                    isPlaying = true;

                    break;
                }
            }
        }
    }

    public void SetKeepThisAnimationOnCooldownCounter(float forceKeepOnTime)
    {
        keepThisAnimationOnCooldownCounter = forceKeepOnTime;
    }

    /// <summary>
    /// Decides whether a caller may switch to animation and may clear shouldPlayToEnd as a side
    /// effect. When dontCheckCurrentAnimation is true, the play-to-end lock is always dropped and
    /// replaying the same animation is allowed.
    /// </summary>
    public bool ShouldPlay(FamiliarAnimationNames animation, bool overrideKeepAnimationOn = true, bool dontCheckCurrentAnimation = false)
    {
        if (shouldPlayToEnd && shouldStopPlayingIfNewAnimationIsNotIdle)
        {
            if (animation != FamiliarAnimationNames.Idle)
            {
                shouldPlayToEnd = false;
            }
        }

        if (dontCheckCurrentAnimation)
        {
            shouldPlayToEnd = false;
        }

        // Because && binds tighter than ||, this passes when dontCheckCurrentAnimation is set or
        // when the requested animation differs from the current one.
        if (!dontCheckCurrentAnimation && currentAnimation != animation || dontCheckCurrentAnimation)
        {
            // With overrideKeepAnimationOn true, the protection cooldown is ignored; otherwise it
            // must have run out.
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

    public bool IsSameAnimation(FamiliarAnimationNames animation)
    {
        return animation == currentAnimation;
    }

    public bool CanOverrideAnimation()
    {
        return keepThisAnimationOnCooldownCounter <= 0f;
    }

    public float GetKeepThisAnimationOnCooldownCounter()
    {
        // The counter runs below zero as FixedUpdate keeps subtracting, so it is clamped here.
        return Mathf.Max(0f, keepThisAnimationOnCooldownCounter);
    }

    public FamiliarAnimationNames GetCurrentAnimation()
    {
        return currentAnimation;
    }

    public void SetCurrentAnimation(FamiliarAnimationNames newCurrentAnimation)
    {
        currentAnimation = newCurrentAnimation;
    }

    public int GetCurrentFrameNumber()
    {
        return currentFrameNumber;
    }

    public bool GetIsPlaying()
    {
        return isPlaying;
    }

    public bool GetShouldPlayToEnd()
    {
        return shouldPlayToEnd;
    }

    public void ResetShouldPlayToEnd()
    {
        shouldPlayToEnd = false;
    }

    public int GetCurrentAnimationFrameCount()
    {
        for (int i = 0; i < animationsArray.Length; i++)
        {
            if (currentAnimation == animationsArray[i].animation)
            {
                return animationsArray[i].realFramesArray.Length;
            }
        }

        return 0;
    }

    /// <summary>
    /// True once the index has moved past the last step, meaning the final frame has already been
    /// shown. For a 4-step clip, this is when the index reaches 4.
    /// </summary>
    public bool IsInLastFrame()
    {
        for (int i = 0; i < animationsArray.Length; i++)
        {
            if (currentAnimation == animationsArray[i].animation)
            {
                if (currentFrameNumber >= animationsArray[i].realFramesArray.Length)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public void SetAlpha(float alpha)
    {
        if (bodySpriteRenderer != null)
        {
            tempColorForSetAlpha = bodySpriteRenderer.color;
            tempColorForSetAlpha.a = alpha;
            bodySpriteRenderer.color = tempColorForSetAlpha;
        }
    }

    /// <summary>
    /// Restarts the current animation from step 0, which redraws the sprite and clears the loop
    /// count and cooldown.
    /// </summary>
    public void HandleZoom()
    {
        Play(currentAnimation);
    }

    public void SetSortingLayerName(BlockSortingLayerType blockSortingLayerType)
    {
        if (!isStarted)
        {
            MyStart();
        }

        // Three layer types are redirected to the Player layer; the enum name is used directly as
        // the Unity sorting layer name.
        if (blockSortingLayerType == BlockSortingLayerType.PropsShadow)
        {
            blockSortingLayerType = BlockSortingLayerType.Player;
        }
        else if (blockSortingLayerType == BlockSortingLayerType.PropsWithAlpha)
        {
            blockSortingLayerType = BlockSortingLayerType.Player;
        }
        else if (blockSortingLayerType == BlockSortingLayerType.CollectableGems)
        {
            blockSortingLayerType = BlockSortingLayerType.Player;
        }

        if (nameTextMeshPro != null)
        {
            nameTextMeshPro.sortingLayerID = SortingLayer.NameToID(blockSortingLayerType.ToString());
        }

        if (bodySpriteRenderer != null)
        {
            bodySpriteRenderer.sortingLayerName = blockSortingLayerType.ToString();
        }

        if (eyeLidsSpriteRenderer != null)
        {
            eyeLidsSpriteRenderer.sortingLayerName = blockSortingLayerType.ToString();
        }
    }

    /// <summary>
    /// Each renderer's order is its original order plus level ×
    /// ConfigData.playerSortingOrderLevelAdd. For example, original 5, level 3 and a step of 10
    /// give 35. A repeated level is skipped, and because sortingOrderLevel starts at 0, a first
    /// call with level 0 changes nothing.
    /// </summary>
    public void SetSortingLayerOrder(int level)
    {
        if (!isStarted)
        {
            MyStart();
        }

        if (sortingOrderLevel != level)
        {
            sortingOrderLevel = level;

            if (nameTextMeshPro != null)
            {
                nameTextMeshPro.sortingOrder = nameOriginalOrderInLayer + (level * ConfigData.playerSortingOrderLevelAdd);
            }

            if (bodySpriteRenderer != null)
            {
                bodySpriteRenderer.sortingOrder = bodyTransformOriginalOrderInLayer + (level * ConfigData.playerSortingOrderLevelAdd);
            }

            if (eyeLidsSpriteRenderer != null)
            {
                eyeLidsSpriteRenderer.sortingOrder = eyeLidsTransformOriginalOrderInLayer + (level * ConfigData.playerSortingOrderLevelAdd);
            }
        }
    }

    /// <summary>
    /// Length is steps × seconds per step, multiplied by maxLoopCount for loops. 6 steps at 12 fps
    /// give 0.5 s, and 3 loops give 1.5 s. The result is 0 before start, for an unknown animation,
    /// or for a loop with maxLoopCount 0.
    /// </summary>
    public float GetAnimationLength(FamiliarAnimationNames animation)
    {
        float animationTime = 0f;

        if (isStarted)
        {
            for (int i = 0; i < animationsArray.Length; i++)
            {
                if (animationsArray[i].animation == animation)
                {
                    int frameCount = animationsArray[i].realFramesArray.Length;
                    if (animationsArray[i].loop)
                    {
                        animationTime = frameCount * animationsArray[i].GetTimeToStayInOneFrame() * animationsArray[i].maxLoopCount;
                    }
                    else
                    {
                        animationTime = frameCount * animationsArray[i].GetTimeToStayInOneFrame();
                    }

                    break;
                }
            }
        }

        return animationTime;
    }

    /// <summary>
    /// Sets own position, old position, old target and wanted position to one point, so the next
    /// smoothing step starts from rest and no velocity is carried over.
    /// </summary>
    public void ResetPosition(Vector3 position)
    {
        if (useFamiliarStorageOffset)
        {
            position += wantedOffsetFromFamiliarStorage;
        }

        myOldPosition = position;
        targetOldPosition = myOldPosition;
        myTransform.position = myOldPosition;
        wantedPosition = myOldPosition;
    }

    /// <summary>
    /// For None and RandomXY, the familiar follows the parent of the given transform. For Circle,
    /// it follows the given transform itself, whose parent FixedUpdate rotates, so for Circle the
    /// transform must have a parent.
    /// </summary>
    public void SetFollowToPoint(Transform newFollowToPoint, Transform newLookAtPoint, bool useFamiliarStorageOffset)
    {
        this.useFamiliarStorageOffset = useFamiliarStorageOffset;
        followToPoint = newFollowToPoint;
        followToPointParent = followToPoint.parent;

        switch (familiarMovementType)
        {
            case FamiliarMovementType.None:
            case FamiliarMovementType.RandomXY:
                followToPoint = followToPointParent;
                break;
        }

        lookAtPoint = newLookAtPoint;
        // The current position is passed in, so the per-type offset is added on top of it when
        // useFamiliarStorageOffset is true.
        ResetPosition(myTransform.position);
    }

    /// <summary>
    /// Exponential follow with rate k over step t that treats the target as moving linearly from y0
    /// to yt. With k 10, t 0.02, x0 y0 0 and yt 1, the intermediate value is 5 and the result is 1
    /// - 5 + 5·e^-0.2 ≈ 0.094.
    /// </summary>
    void SuperSmoothLerp(Vector3 x0, Vector3 y0, Vector3 yt, float t, float k)
    {
        wantedPosition = x0 - y0 + (yt - y0) / (k * t);
        wantedPosition = yt - (yt - y0) / (k * t) + wantedPosition * Mathf.Exp(-k * t);
    }

    public void LookAtDirection(BlockDirection direction)
    {
        if (directionTransform != null)
        {
            if (direction == BlockDirection.Right)
            {
                // Mirroring is done by flipping the x scale of directionTransform instead of
                // flipping the sprites.
                directionTransform.localScale = rightDirection;
            }
            else
            {
                directionTransform.localScale = leftDirection;
            }
        }

        currentDirection = direction;
    }

    /// <summary>
    /// Stores the name and max-level flag even when no label exists, so that MyStart can pass them
    /// to InitAnimationsArray later.
    /// </summary>
    public void SetFamiliarNameLabelInfo(string name, bool isMaxLevel)
    {
        familiarName = name;

        this.isMaxLevel = isMaxLevel;

        if (nameTextMeshPro != null)
        {
            nameTextMeshPro.SetText(name);

            SetFamiliarNameColor(isMaxLevel);
        }
    }

    public void SetFamiliarNameColor(bool isMaxLevel)
    {
        if (nameTextMeshPro != null)
        {
            if (isMaxLevel)
            {
                nameTextMeshPro.color = ControllerHelper.playerNamesManager.GetVipStatusColor();
            }
            else
            {
                nameTextMeshPro.color = Color.white;
            }
        }
    }

    public void Hide()
    {
        if (directionTransform != null)
        {
            if (directionTransform.gameObject.activeSelf)
            {
                directionTransform.gameObject.SetActive(false);
            }
        }

        if (nameTextMeshPro != null)
        {
            if (nameTextMeshPro.gameObject.activeSelf)
            {
                nameTextMeshPro.gameObject.SetActive(false);
            }
        }
    }

    public void Show()
    {
        if (directionTransform != null)
        {
            if (!directionTransform.gameObject.activeSelf)
            {
                directionTransform.gameObject.SetActive(true);
            }
        }

        if (nameTextMeshPro != null)
        {
            if (!nameTextMeshPro.gameObject.activeSelf)
            {
                nameTextMeshPro.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Builds the animation table without MyStart and freezes the familiar on one frame at
    /// followToPoint plus the per-type offset. The frame index is clamped to the last step. It
    /// returns the animation's step count, or 1 if the animation is not found. isPlaying is never
    /// set, so FixedUpdate does not advance the frame.
    /// </summary>
    public int GoToFrameAndStayThere(FamiliarType familiarType, FamiliarAnimationNames animation, int frameNumber, Vector3 followToPoint, bool useEyeLids)
    {
        int result = 1;

        this.familiarType = familiarType;

        myTransform = transform;

        if (bodyTransform != null)
        {
            bodySpriteRenderer = bodyTransform.GetComponent<SpriteRenderer>();

            var animations = ControllerHelper.genericStorage.GetFamiliarAnimations(this.familiarType);
            animationsArray = new AnimationsArray[animations.Length];

            if (animationsArray != null)
            {
                for (int i = 0; i < animationsArray.Length; i++)
                {
                    animationsArray[i].Init(this.familiarType, animations[i]);
                }
            }
        }

        // Setting isStarted keeps Start and Play from running MyStart later, so the name label
        // lookup, the property block and the Idle start are skipped for this object.
        isStarted = true;

        for (int i = 0; i < animationsArray.Length; i++)
        {
            animationsArray[i].helper = animationsArray[i].animation.ToString();

            if (animationsArray[i].animation == animation)
            {
                currentAnimation = animation;
                currentFrameNumber = frameNumber;

                if (currentFrameNumber >= animationsArray[i].realFramesArray.Length)
                {
                    currentFrameNumber = animationsArray[i].realFramesArray.Length - 1;
                }
                currentEyeLidsFrameNumber = currentFrameNumber;

                UpdateHelper(i);

                result = animationsArray[i].realFramesArray.Length;

                break;
            }
        }

        // The eyelids are forced visible and positioned by hand here, independent of the blink
        // timer; when useEyeLids is false, they are hidden.
        if (useEyeLids)
        {
            if (eyeLids == null && eyeLidsTransform != null)
            {
                eyeLids = eyeLidsTransform.gameObject;
                eyeLidsSpriteRenderer = eyeLidsTransform.GetComponent<SpriteRenderer>();
            }

            if (eyeLidsSpriteRenderer != null)
            {
                eyeLidsSpriteRenderer.sprite = ControllerHelper.genericStorage.GetFamiliarAnimationEyeLidsSprite(this.familiarType);
            }

            if (eyeLids != null)
            {
                eyeLids.SetActive(true);

                for (int i = 0; i < animationsArray.Length; i++)
                {
                    if (currentAnimation == animationsArray[i].animation)
                    {
                        localPositionHelper = Vector3.zero;
                        pivotHelper = ControllerHelper.genericStorage.GetFamiliarAnimationSpriteEyeLidsPivot(this.familiarType, currentAnimation, animationsArray[i].framesArray[animationsArray[i].realFramesArray[currentFrameNumber]].GetFrameNumber());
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

        myTransform.position = followToPoint + (Vector3)ControllerHelper.genericStorage.GetFamiliarAnimationOffset(this.familiarType);

        return result;
    }
}
