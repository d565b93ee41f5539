/*
 * Shows a named sprite effect on a player body part. Activate finds the entry whose animation
 * matches, activates the object and calls StartAnimation. StartAnimation sets the first frame,
 * reparents the object to the entry's chosen transform and applies its offset. Update loops the
 * frames and reapplies the offset every frame. For entries marked staticDirecton, when
 * wrapperDirectionScaleTransform has a negative x scale, the effect gets a local x scale of -1 and
 * a negated x offset. MyStart caches components lazily, and each public method calls it first when
 * needed.
 */
using UnityEngine;

public class PlayerBodyExpressionEffectAnimation : MonoBehaviour
{
    [System.Serializable]
    public class AnimationArray
    {
        public string helper = "";

        public AnimationNames animation;

        public Sprite[] sprites;

        public Vector2 offset;

        public float animationSpeed = 1.0f;
        public bool staticDirecton;
        /// <summary>
        /// Index into parentTransforms. An index outside the array leaves the current parent
        /// unchanged.
        /// </summary>
        public int parentTransformIndex;
    }

    private Transform myTransform;
    private GameObject myGameObject;
    private SpriteRenderer spriteRenderer;
    public SpriteRenderer behindSortingOrderSpriteRenderer;

    public Transform wrapperDirectionScaleTransform;
    public Transform[] parentTransforms;

    public AnimationArray[] animationArray;

    private bool isPlaying;
    private float timer;
    private int frameIndex;

    private bool isStarted;

    private AnimationNames animationName;
    /// <summary>
    /// -1 means no entry matched. Update and StartAnimation index the array with this value, so
    /// they depend on a successful Activate.
    /// </summary>
    private int animationArrayIndex = -1;

    private Vector3 localPositionHelper;
    /// <summary>
    /// Applied only while the wrapper's x scale is negative.
    /// </summary>
    private Vector3 staticDirectionScale = new Vector3(-1.0f, 1.0f, 1.0f);

    public int orderInLayerDifferenceFromBehindSpriteRenderer = 1; // Useful for things that have to be just below face stuff, such as stars, or music notes...

    /// <summary>
    /// Caches this object's transform, GameObject and SpriteRenderer. Every other public method
    /// calls it when isStarted is false.
    /// </summary>
    public void MyStart()
    {
        isStarted = true;

        myTransform = transform;
        myGameObject = gameObject;
        spriteRenderer = myTransform.GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        if(isPlaying == true)
        {
            // Frames per second, as timer passes 1. The offset is reapplied here because the
            // wrapper's direction can change during playback.
            timer += Time.deltaTime * animationArray[animationArrayIndex].animationSpeed;
            if(CheckStaticDirection() == true)
            {
                localPositionHelper = animationArray[animationArrayIndex].offset;
                localPositionHelper.x = -localPositionHelper.x;
                myTransform.localPosition = localPositionHelper;
            }
            else
            {
                myTransform.localPosition = animationArray[animationArrayIndex].offset;
            }

            if(timer >= 1.0f)
            {
                timer = timer % 1.0f;
                frameIndex += 1;

                // Wraps to frame 0, so the animation loops until Deactivate.
                if(frameIndex >= animationArray[animationArrayIndex].sprites.Length)
                {
                    frameIndex = 0;
                }

                spriteRenderer.sprite = animationArray[animationArrayIndex].sprites[frameIndex];
            }
        }
    }

    /// <summary>
    /// Also sets the local scale as a side effect. Callers use the result to decide whether to
    /// negate the x offset. Example: staticDirecton on and wrapper x scale -1 give scale (-1,1,1)
    /// and return true.
    /// </summary>
    private bool CheckStaticDirection()
    {
        if(animationArray[animationArrayIndex].staticDirecton == true)
        {
            if(wrapperDirectionScaleTransform.localScale.x < 0.0f)
            {
                myTransform.localScale = staticDirectionScale;
                return true;
            }
            else
            {
                myTransform.localScale = Vector3.one;
                return false;
            }
        }
        else
        {
            myTransform.localScale = Vector3.one;
            return false;
        }
    }

    public void StartAnimation()
    {
        if(animationArray[animationArrayIndex].sprites != null)
        {
            // A single sprite is set as a still frame, and isPlaying is left as it was.
            if(animationArray[animationArrayIndex].sprites.Length > 1)
            {
                isPlaying = true;
                timer = 0.0f;
                frameIndex = 0;

                spriteRenderer.sprite = animationArray[animationArrayIndex].sprites[frameIndex];
            }
            else if(animationArray[animationArrayIndex].sprites.Length == 1)
            {
                spriteRenderer.sprite = animationArray[animationArrayIndex].sprites[0];
            }

            // Reparents before setting localPosition, so the offset lands in the new parent's
            // space.
            if(parentTransforms.Length > animationArray[animationArrayIndex].parentTransformIndex)
            {
                myTransform.SetParent(parentTransforms[animationArray[animationArrayIndex].parentTransformIndex]);
            }

            if(CheckStaticDirection() == true)
            {
                localPositionHelper = animationArray[animationArrayIndex].offset;
                localPositionHelper.x = -localPositionHelper.x;
                myTransform.localPosition = localPositionHelper;
            }
            else
            {
                myTransform.localPosition = animationArray[animationArrayIndex].offset;
            }
        }
    }

    public void Activate(AnimationNames animationName)
    {
        if(isStarted == false)
        {
            MyStart();
        }

        animationArrayIndex = -1;
        this.animationName = animationName;

        if(animationArray != null)
        {
            // The loop does not break, so when names repeat the last match wins.
            for(int i = 0; i < animationArray.Length; i++)
            {
                if(animationArray[i] != null)
                {
                    if(animationArray[i].animation == this.animationName)
                    {
                        animationArrayIndex = i;
                    }
                }
            }
        }

        // An unknown animation name hides the effect instead of playing.
        if(animationArrayIndex < 0)
        {
            Deactivate();
            return;
        }

        myGameObject.SetActive(true);

        StartAnimation();
    }

    public void Deactivate()
    {
        if(isStarted == false)
        {
            MyStart();
        }

        myGameObject.SetActive(false);

        // Always returns the object under parentTransforms[0], so the array needs at least one
        // element.
        myTransform.SetParent(parentTransforms[0]);
    }

    public bool IsActive()
    {
        if(isStarted == false)
        {
            MyStart();
        }

        if(myGameObject.activeSelf == true)
        {
            return true;
        }

        return false;
    }

    public bool CanActivate()
    {
        if(isStarted == false)
        {
            MyStart();
        }

        // An inactive effect can always start. An active one becomes available once frameIndex
        // reaches 3. With fewer than four sprites, frameIndex wraps before 3, so an active effect
        // stays unavailable.
        if(myGameObject.activeSelf == true)
        {
            // Wait for the player animation after death...
            if(frameIndex >= 3)
            {
                return true;
            }
        }
        else
        {
            return true;
        }

        return false;
    }

    public void SetSortingLayerName()
    {
        if(isStarted == false)
        {
            MyStart();
        }

        if(behindSortingOrderSpriteRenderer != null)
        {
            spriteRenderer.sortingLayerName = behindSortingOrderSpriteRenderer.sortingLayerName;
        }
    }
     
    public void SetSortingLayerOrder()
    {
        if(isStarted == false)
        {
            MyStart();
        }

        if(behindSortingOrderSpriteRenderer != null)
        {
            // Example: a behind renderer at order 10 with the default difference of 1 gives order
            // 11.
            spriteRenderer.sortingOrder = behindSortingOrderSpriteRenderer.sortingOrder + orderInLayerDifferenceFromBehindSpriteRenderer;
        }
    }
}
