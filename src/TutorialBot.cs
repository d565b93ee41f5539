/*
 * Drives a sprite-based bot figure with three layered frame animations: a wrapper that shifts the
 * whole figure by per-frame offsets, a body animation and a face animation that each swap a sprite
 * and nudge their transform. Play methods pick an animation by its enum value, reset that layer's
 * frame counter and timer and draw the first frame at once. FixedUpdate then advances each playing
 * layer by one frame whenever its accumulated time passes the per-frame duration. A body animation
 * can hand off to a next body and face animation after a set number of loops, and single body
 * frames can switch the face. Other code can ask whether the current animations want to face the
 * player and flip the figure left or right.
 */
using UnityEngine;
using System.Collections;

public class TutorialBot : MonoBehaviour {
    private Transform myTransform = null;

    public enum TutorialBotType {
        Default = 0
    };
    public TutorialBotType tutorialBotType = TutorialBotType.Default;
    private int tutorialBotTypeIndex = 0;

    /// <summary>
    /// The integer value of each member is also its index into tutorialBotBodyAnimations and into
    /// every parts entry's tutorialBotBody array, so those arrays must be ordered to match this
    /// enum.
    /// </summary>
    public enum TutorialBotBodyAnimationType {
        Idle = 0,
        Applause,
        Scratch,
        Wave,
        PointLeft,
        PointRight,

        END_OF_ENUM
    }
    /// <summary>
    /// The integer value of each member is also its index into tutorialBotFaceAnimations and into
    /// every parts entry's tutorialBotFace array, so those arrays must follow this order.
    /// </summary>
    public enum TutorialBotFaceAnimationType {
        Happy = 0,
        Angry,
        Joy,
        NotSure,
        Sad,
        Surprised,
        Suspicious,
        Talk,

        END_OF_ENUM
    }
    
    [System.Serializable]
    public class TutorialBotPartsArray {
        public TutorialBotType tutorialBotType = TutorialBotType.Default;
        public TutorialBotBodyArray[] tutorialBotBody = null;

        public TutorialBotFaceArray[] tutorialBotFace = null;

        public string helper = string.Empty;
    }
    [System.Serializable]
    public class TutorialBotBodyArray {
        public TutorialBotBodyAnimationType tutorialBotBodyAnimationType = TutorialBotBodyAnimationType.Idle;
        public Sprite[] sprites = null;
        public Vector2[] offsets = null;

        public string helper = string.Empty;
    }
    [System.Serializable] public class TutorialBotFaceArray {
        public TutorialBotFaceAnimationType tutorialBotFaceAnimationType = TutorialBotFaceAnimationType.Happy;
        public Sprite[] sprites = null;
        public Vector2[] offsets = null;

        public string helper = string.Empty;
    }
    
    public TutorialBotPartsArray[] tutorialBotParts = null;
    [System.Serializable] public class BodyFramesArray {
        public int frameCount = 0;
        /// <summary>
        /// When set, drawing this frame switches the face to tutorialBotFaceAnimation, unless that
        /// face is already playing.
        /// </summary>
        public bool callFaceAnimator = false;
        public TutorialBotFaceAnimationType tutorialBotFaceAnimation = TutorialBotFaceAnimationType.Happy;
    }
    [System.Serializable] public class TutorialBotBodyAnimationsArray {
        public TutorialBotBodyAnimationType tutorialBotBodyAnimation = TutorialBotBodyAnimationType.Idle;
        /// <summary>
        /// Hidden from the inspector, so the default of 10 frames per second applies unless code
        /// changes it; zero or less makes the animation show only its first frame.
        /// </summary>
        [HideInInspector] public int frameRate = 10;
        public TutorialBotBodyAnimationType nextBotBodyAnimation = TutorialBotBodyAnimationType.Idle;
        public TutorialBotFaceAnimationType nextBotFaceAnimation = TutorialBotFaceAnimationType.Happy;
        public bool loop = true;
        /// <summary>
        /// Only used while loop is set: zero loops forever, and a positive value hands off to
        /// nextBotBodyAnimation and nextBotFaceAnimation after that many passes.
        /// </summary>
        public int maxLoopCount = 0;
        public bool shouldLookAtPlayer = false;
        /// <summary>
        /// Its length sets how many frames the body plays; the matching parts entry must hold at
        /// least this many sprites and offsets.
        /// </summary>
        public BodyFramesArray[] bodyFramesArray = null;

        public string helper = string.Empty;
    }
    public TutorialBotBodyAnimationsArray[] tutorialBotBodyAnimations = null;
    [System.Serializable] public class FaceFramesArray {
        public int frameCount = 0;
    }
    [System.Serializable] public class TutorialBotFaceAnimationsArray {
        public TutorialBotFaceAnimationType tutorialBotFaceAnimation = TutorialBotFaceAnimationType.Happy;
        [HideInInspector] public int frameRate = 10;
        public TutorialBotFaceAnimationType nextBotFaceAnimation = TutorialBotFaceAnimationType.Happy;
        public bool loop = true;
        public int maxLoopCount = 0;
        public bool shouldLookAtPlayer = false;
        public FaceFramesArray[] faceFramesArray = null;

        public string helper = string.Empty;
    }
    public TutorialBotFaceAnimationsArray[] tutorialBotFaceAnimations = null;

    public Transform directionTransform = null;
    public Transform wrapperTransform = null;
    /// <summary>
    /// Resting positions captured in Start; each frame sets the position to rest plus offset, so
    /// offsets never pile up. They are Vector2, so the z part is dropped and written back as 0.
    /// </summary>
    private Vector2 wrapperTransformOriginalLocalPosition = Vector2.zero;
    public Transform bodyTransform = null;
    private Vector2 bodyTransformOriginalLocalPosition = Vector2.zero;
    public SpriteRenderer bodySpriteRenderer = null;
    public Transform faceTransform = null;
    private Vector2 faceTransformOriginalLocalPosition = Vector2.zero;
    public SpriteRenderer faceSpriteRenderer = null;

    private bool isStarted = false;

    private bool isWrapperPlaying = false;
    private bool isBodyPlaying = false;
    private bool isFacePlaying = false;

    private int wrapperAnimationIndex = 0;
    private float wrapperAnimationTime = 0f;
    private float wrapperTimeToStayInOneFrame = 0f;
    private int wrapperCurrentFrameNumber = 0;
    /// <summary>
    /// Indexed by the wrapper frame number, which runs over the frame count of body animation entry
    /// wrapperAnimationIndex, so it needs at least that many entries.
    /// </summary>
    public Vector2[] wrapperAnimationOffset;

    /// <summary>
    /// -1 means nothing has played yet; it lets the first PlayBodyAnimation call pass its
    /// same-animation check and makes ShouldBodyLookAtPlayer return false.
    /// </summary>
    private int bodyAnimationIndex = -1;
    private float bodyAnimationTime = 0f;
    private float bodyTimeToStayInOneFrame = 0f;
    private int bodyCurrentFrameNumber = 0;
    private int bodyLoopCounter = 0;

    private int faceAnimationIndex = -1;
    private float faceAnimationTime = 0f;
    private float faceTimeToStayInOneFrame = 0f;
    private int faceCurrentFrameNumber = 0;
    private int faceLoopCounter = 0;

    private Vector3 rightDirection = new Vector3(1f, 1f, 1f);
    private Vector3 leftDirection = new Vector3(-1f, 1f, 1f);


    public Transform GetMyTransform() {
        return myTransform;
    }

    void Awake () {
        myTransform = transform;
    }
    
    void Start () {
        // Read only here, so changing tutorialBotType after Start does not change which parts
        // entry supplies the sprites.
        tutorialBotTypeIndex = (int)tutorialBotType;

        wrapperAnimationIndex = 0;    //just so it has some value even before it starts

        // All three transforms must be assigned before Start runs.
        wrapperTransformOriginalLocalPosition = wrapperTransform.localPosition;
        bodyTransformOriginalLocalPosition = bodyTransform.localPosition;
        faceTransformOriginalLocalPosition = faceTransform.localPosition;

        StartCoroutine(WaitForRandomTimeToStart());

        isStarted = true;
    }

    IEnumerator WaitForRandomTimeToStart() {    //this is done so that all bots that spawn at the same time don't spawn synced and flash the scene at you with the same speed
        yield return new WaitForSeconds(Random.Range(0f, 0.5f));

        // The face layer is not started here; it first plays when a body frame with
        // callFaceAnimator is drawn or a counted body loop hands off.
        PlayBodyAnimation(TutorialBotBodyAnimationType.Idle);
        PlayWrapperAnimation();
    }
    
    /// <summary>
    /// Inside FixedUpdate, Time.deltaTime is the fixed step. Each layer advances at most one frame
    /// per tick and keeps the leftover time; at 10 fps (0.1 s per frame) with a 0.02 s step, a
    /// frame changes about every sixth tick.
    /// </summary>
    void FixedUpdate () {   //we need to check if we are started because sometimes it is called before running the start method
        if (isStarted) {
            if (isWrapperPlaying) {
                wrapperAnimationTime += Time.deltaTime;
                if (wrapperTimeToStayInOneFrame < wrapperAnimationTime) {
                    wrapperAnimationTime -= wrapperTimeToStayInOneFrame;
                    MyWrapperUpdate();
                }
            }
            if (isBodyPlaying) {
                bodyAnimationTime += Time.deltaTime;
                if (bodyTimeToStayInOneFrame < bodyAnimationTime) {
                    bodyAnimationTime -= bodyTimeToStayInOneFrame;
                    MyBodyUpdate();
                }
            }
            if (isFacePlaying) {
                faceAnimationTime += Time.deltaTime;
                if (faceTimeToStayInOneFrame < faceAnimationTime) {
                    faceAnimationTime -= faceTimeToStayInOneFrame;
                    MyFaceUpdate();
                }
            }
        }
    }


    void MyWrapperUpdate() {
        // Wraps back to frame 0 once past the last frame, so the wrapper always loops and never
        // stops by itself.
        if (wrapperCurrentFrameNumber >= tutorialBotBodyAnimations[wrapperAnimationIndex].bodyFramesArray.Length) {
            wrapperCurrentFrameNumber = 0;
        }
        
        WrapperUpdateHelper();

        wrapperCurrentFrameNumber++;
    }
    void WrapperUpdateHelper() {
        wrapperTransform.localPosition = wrapperTransformOriginalLocalPosition + wrapperAnimationOffset[wrapperCurrentFrameNumber];
    }

    void MyBodyUpdate() {
        if (tutorialBotBodyAnimations[bodyAnimationIndex].loop) {
            if (bodyCurrentFrameNumber >= tutorialBotBodyAnimations[bodyAnimationIndex].bodyFramesArray.Length) {
                bodyCurrentFrameNumber = 0;
            }
            // A pass is counted when the frame about to be drawn is the last one. With 4 frames
            // and maxLoopCount 1, frames 0 to 2 are drawn, then at frame 3 the counter reaches 1
            // and the hand-off runs instead of drawing frame 3.
            if (bodyCurrentFrameNumber >= (tutorialBotBodyAnimations[bodyAnimationIndex].bodyFramesArray.Length - 1)) {
                bodyLoopCounter++;
            }
            if ((tutorialBotBodyAnimations[bodyAnimationIndex].maxLoopCount > 0) && (bodyLoopCounter >= tutorialBotBodyAnimations[bodyAnimationIndex].maxLoopCount)) {    //we have to be on last frame for this to work!
                bodyLoopCounter = 0;
                // Read before PlayBodyAnimation, which replaces bodyAnimationIndex, so the face
                // comes from the animation that just finished.
                TutorialBotFaceAnimationType nextFaceAnimation = tutorialBotBodyAnimations[bodyAnimationIndex].nextBotFaceAnimation;
                PlayBodyAnimation(tutorialBotBodyAnimations[bodyAnimationIndex].nextBotBodyAnimation);
                PlayFaceAnimation(nextFaceAnimation);
            } else {
                BodyUpdateHelper();

                bodyCurrentFrameNumber++;
            }
        } else {
            // A non-looping animation draws each frame once; the tick after its last frame clears
            // isBodyPlaying and leaves the last sprite shown until another animation is played.
            if (bodyCurrentFrameNumber >= tutorialBotBodyAnimations[bodyAnimationIndex].bodyFramesArray.Length) {
                //stay on last frame forever
                isBodyPlaying = false;
                return;
            }
            if (bodyCurrentFrameNumber < tutorialBotBodyAnimations[bodyAnimationIndex].bodyFramesArray.Length) {
                BodyUpdateHelper();
            }
            bodyCurrentFrameNumber++;
        }
    }
    void BodyUpdateHelper() {
        // The type index picks the sprite set, the animation index picks the body entry within it,
        // and the frame number picks the sprite and offset.
        bodySpriteRenderer.sprite = tutorialBotParts[tutorialBotTypeIndex].tutorialBotBody[bodyAnimationIndex].sprites[bodyCurrentFrameNumber];
        bodyTransform.localPosition = bodyTransformOriginalLocalPosition + tutorialBotParts[tutorialBotTypeIndex].tutorialBotBody[bodyAnimationIndex].offsets[bodyCurrentFrameNumber];

        if (tutorialBotBodyAnimations[bodyAnimationIndex].bodyFramesArray[bodyCurrentFrameNumber].callFaceAnimator) {
            PlayFaceAnimation(tutorialBotBodyAnimations[bodyAnimationIndex].bodyFramesArray[bodyCurrentFrameNumber].tutorialBotFaceAnimation);
        }
    }
    public bool ShouldBodyLookAtPlayer() {
        // The bounds check covers the -1 starting value as well as an index past the configured
        // animations.
        if (bodyAnimationIndex >= 0 && bodyAnimationIndex < tutorialBotBodyAnimations.Length) {
            return tutorialBotBodyAnimations[bodyAnimationIndex].shouldLookAtPlayer;
        } else {
            return false;
        }
    }


    void MyFaceUpdate() {
        // Same loop and hand-off rules as MyBodyUpdate, except that the hand-off only changes the
        // face, to nextBotFaceAnimation.
        if (tutorialBotFaceAnimations[faceAnimationIndex].loop) {
            if (faceCurrentFrameNumber >= tutorialBotFaceAnimations[faceAnimationIndex].faceFramesArray.Length) {
                faceCurrentFrameNumber = 0;
            }
            if (faceCurrentFrameNumber >= (tutorialBotFaceAnimations[faceAnimationIndex].faceFramesArray.Length - 1)) {
                faceLoopCounter++;
            }
            if ((tutorialBotFaceAnimations[faceAnimationIndex].maxLoopCount > 0) && (faceLoopCounter >= tutorialBotFaceAnimations[faceAnimationIndex].maxLoopCount)) {    //we have to be on last frame for this to work!
                faceLoopCounter = 0;
                PlayFaceAnimation(tutorialBotFaceAnimations[faceAnimationIndex].nextBotFaceAnimation);
            } else {
                FaceUpdateHelper();

                faceCurrentFrameNumber++;
            }
        } else {
            if (faceCurrentFrameNumber >= tutorialBotFaceAnimations[faceAnimationIndex].faceFramesArray.Length) {
                //stay on last frame forever
                isFacePlaying = false;
                return;
            }
            if (faceCurrentFrameNumber < tutorialBotFaceAnimations[faceAnimationIndex].faceFramesArray.Length) {
                FaceUpdateHelper();
            }
            faceCurrentFrameNumber++;
        }
    }
    void FaceUpdateHelper() {
        faceSpriteRenderer.sprite = tutorialBotParts[tutorialBotTypeIndex].tutorialBotFace[faceAnimationIndex].sprites[faceCurrentFrameNumber];
        faceTransform.localPosition = faceTransformOriginalLocalPosition + tutorialBotParts[tutorialBotTypeIndex].tutorialBotFace[faceAnimationIndex].offsets[faceCurrentFrameNumber];
    }
    public bool ShouldFaceLookAtPlayer() {
        if (faceAnimationIndex >= 0 && faceAnimationIndex < tutorialBotFaceAnimations.Length) {
            return tutorialBotFaceAnimations[faceAnimationIndex].shouldLookAtPlayer;
        } else {
            return false;
        }
    }



    /// <summary>
    /// Frame rate and frame count come from body animation entry wrapperAnimationIndex, not from
    /// the body animation now playing. The first wrapper frame is drawn right away.
    /// </summary>
    public void PlayWrapperAnimation() {
        if (tutorialBotBodyAnimations[wrapperAnimationIndex].frameRate > 0) {
            wrapperTimeToStayInOneFrame = 1f / tutorialBotBodyAnimations[wrapperAnimationIndex].frameRate;
        } else {
            wrapperTimeToStayInOneFrame = 0;
        }
        wrapperCurrentFrameNumber = 0;
        wrapperAnimationTime = 0;
        MyWrapperUpdate();

        if (wrapperTimeToStayInOneFrame > 0f) {   //if wrapperTimeToStayInOneFrame is 0 then its an infinite one, just show the first frame
            isWrapperPlaying = true;
        }
    }
    
    public void PlayBodyAnimation(TutorialBotBodyAnimationType tutorialBotBodyAnimation) {
        if (bodyAnimationIndex != (int)tutorialBotBodyAnimation) {  //do not restart the same animation, just keep it going
            // Every body change restarts the wrapper at frame 0, so the wrapper offsets stay in
            // step with the new body animation.
            PlayWrapperAnimation();   //start the wrapper alongside the body animation
            
            // Index, timing and counters are all set before MyBodyUpdate draws frame 0, because
            // that draw may already switch the face through callFaceAnimator.
            bodyAnimationIndex = (int)tutorialBotBodyAnimation;
            if (tutorialBotBodyAnimations[bodyAnimationIndex].frameRate > 0) {
                bodyTimeToStayInOneFrame = 1f / tutorialBotBodyAnimations[bodyAnimationIndex].frameRate;
            } else {
                bodyTimeToStayInOneFrame = 0;
            }
            bodyCurrentFrameNumber = 0;
            bodyLoopCounter = 0;
            bodyAnimationTime = 0;
            MyBodyUpdate();

            if (bodyTimeToStayInOneFrame > 0f) {   //if bodyTimeToStayInOneFrame is 0 then its an infinite one, just show the first frame
                isBodyPlaying = true;
            }
        }
    }
    
    /// <summary>
    /// Works like PlayBodyAnimation but leaves the wrapper alone. Asking for the face that is
    /// already playing keeps its current frame and timer.
    /// </summary>
    public void PlayFaceAnimation(TutorialBotFaceAnimationType tutorialBotFaceAnimation) {
        if (faceAnimationIndex != (int)tutorialBotFaceAnimation) { //do not restart the same animation, just keep it going
            faceAnimationIndex = (int)tutorialBotFaceAnimation;
            if (tutorialBotFaceAnimations[faceAnimationIndex].frameRate > 0) {
                faceTimeToStayInOneFrame = 1f / tutorialBotFaceAnimations[faceAnimationIndex].frameRate;
            } else {
                faceTimeToStayInOneFrame = 0;
            }
            faceCurrentFrameNumber = 0;
            faceLoopCounter = 0;
            faceAnimationTime = 0;
            MyFaceUpdate();

            if (faceTimeToStayInOneFrame > 0f) {   //if faceTimeToStayInOneFrame is 0 then its an infinite one, just show the first frame
                isFacePlaying = true;
            }
        }
    }

    /// <summary>
    /// Mirrors the figure by setting directionTransform's x scale to 1 for Right and to -1 for any
    /// other direction; does nothing when no directionTransform is assigned.
    /// </summary>
    public void LookAtDirection(Player.Direction direction) {
        if (directionTransform != null) {
            if (direction == Player.Direction.Right) {
                directionTransform.localScale = rightDirection;
            } else {
                directionTransform.localScale = leftDirection;
            }
        }
    }
}
