/*
 * Poses a test character on one frame of a chosen animation, in the editor as well as in play
 * mode. PlayAnimation drives the torso, arm, leg and back animators, and PlayAnimationHead drives
 * the head animator; each animator holds its part on the given frame. Before posing, both methods
 * run ConfigData.Init once, guarded by a static flag, and re-run ControllerHelper.Init and
 * AnimationHelper.Init on every call. The frame counts returned by the torso and head animators
 * are kept so callers can read them back.
 */
using UnityEngine;

/// <summary>
/// Makes Awake run in edit mode too, so the helper lookups happen while the scene is open in the
/// editor.
/// </summary>
[ExecuteInEditMode]
public class JalvovikAnimationTestScene : MonoBehaviour
{
    // Private 
    private AnimationNames currentAnimation;

    // Animation body
    [System.NonSerialized]
    [HideInInspector]
    public int frameNumberBody;
    private int currentBodyAnimationFrameCount;
    private int currentHeadAnimationFrameCount;
    private int currentFrameNumberBody = 0;
    private AnimationNames currentAnimationHead;

    // Animation head
    [System.NonSerialized]
    [HideInInspector]
    public int frameNumberHead;

    // Color change variables and the only public color variables
    public GameObject wrapper;
    public int skinColorHue;
    public int skinColorSat;
    public int skinColorBright;
    private float lastSkinColorHue = 0;
    private float lastSkinColorSat = 0;
    private float lastSkinColorBright = 0;

    [System.NonSerialized]
    [HideInInspector]
    public AnimationNames animationBody = AnimationNames.Idle;

    [System.NonSerialized]
    [HideInInspector]
    public AnimationNames animationHead = AnimationNames.FaceHappy;

    private int currentFrameNumberHead = 1;

    private HueSaturationBrightnessTint hueSatAndBright = new HueSaturationBrightnessTint();

    // color as UnityEngine.Color 
    public Color skinColor = Color.white;
    private Color lastSkinColor = Color.white;
    /// <summary>
    /// This flag is static, so the first PlayAnimation or PlayAnimationHead call on any instance
    /// sets it, and later calls on any instance skip ConfigData.Init.
    /// </summary>
    private static bool isConfigDataInited = false;
    public Player player;

    public AnimatorJalvovik playerTorsoAnimator;
    public AnimatorJalvovik playerTopArmAnimator;
    public AnimatorJalvovik playerBottomArmAnimator;
    public AnimatorJalvovik playerLegsAnimator;
    public AnimatorJalvovik playerBackAnimator;
    public AnimatorJalvovik playerHeadAnimator;

    void Awake()
    {
        ControllerHelper.Init();
        AnimationHelper.Init();
    }
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
    
    public void PlayAnimation(AnimationNames animation, int frameNumber)
    {
        if(!isConfigDataInited)
        { 
            ConfigData.Init();
            isConfigDataInited = true;
        }

        // These run on every call, so all scene lookups are redone each time a pose is set.
        ControllerHelper.Init();
        AnimationHelper.Init();

        // Invisible only hides the wrapper. No animator is touched, and the stored body frame
        // count keeps its last value.
        if (animation == AnimationNames.Invisible)
        {
            wrapper.SetActive(false);
        }
        else if (animation == AnimationNames.HitMove)
        {
            wrapper.SetActive(true);

            // Body - head - legs
            currentBodyAnimationFrameCount = playerTorsoAnimator.GoToFrameAndStayThere(animation, frameNumber);
            playerLegsAnimator.GoToFrameAndStayThere(animation, frameNumber);

            // Arms and backpack clothing
            animation = AnimationNames.Hit;
            // From here the arms and back use Hit, while the torso and legs above used HitMove;
            // all parts use the same frame number.
            playerTopArmAnimator.GoToFrameAndStayThere(animation, frameNumber);
            playerBottomArmAnimator.GoToFrameAndStayThere(animation, frameNumber);
            playerBackAnimator.GoToFrameAndStayThere(animation, frameNumber);
        }
        else
        {
            wrapper.SetActive(true);

            // Body - head - legs
            currentBodyAnimationFrameCount = playerTorsoAnimator.GoToFrameAndStayThere(animation, frameNumber);

            // Arms
            playerTopArmAnimator.GoToFrameAndStayThere(animation, frameNumber);
            playerBottomArmAnimator.GoToFrameAndStayThere(animation, frameNumber);

            // Legs
            playerLegsAnimator.GoToFrameAndStayThere(animation, frameNumber);

            // Backpack clothing
            playerBackAnimator.GoToFrameAndStayThere(animation, frameNumber); 
        }
    }

    public void PlayAnimationHead(AnimationNames animation, int frameNumber)
    {
        if (!isConfigDataInited)
        {
            ConfigData.Init();
            isConfigDataInited = true;
        }

        ControllerHelper.Init();
        AnimationHelper.Init();

        // The head frame count comes from the head animator alone and does not depend on the body
        // pose.
        currentHeadAnimationFrameCount = playerHeadAnimator.GoToFrameAndStayThere(animation, frameNumber);
    }

    /// <summary>
    /// Returns 0 until PlayAnimation has posed the body with an animation other than Invisible.
    /// </summary>
    public int GetCurrentBodyAnimationFrameCount()
    {
        return currentBodyAnimationFrameCount;
    }
    public int GetCurrentHeadAnimationFrameCount()
    {
        return currentHeadAnimationFrameCount;
    }
}
