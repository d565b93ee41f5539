/*
 * Drives a frame-by-frame sprite effect, plus a glow sprite on the first child, for the block type
 * the master animator holds at indexBlockTypeInMasterAnimatorJalvovik. MyStart caches both
 * renderers, expands every animation's frames into realFramesArray, and calls SetEffect. SetEffect
 * looks up the block's hand item type: gun effects are parked blank until Play, melee effects
 * start playing, and anything else, or any type without a matching animation, is stopped.
 * FixedUpdate steps frames at the animation's frame rate through MyUpdate and UpdateHelper. Play
 * can also schedule a bullet shot through a coroutine.
 */
using System.Collections;
using UnityEngine;

public class EffectAnimatorJalvovik : MonoBehaviour
{
    private Transform myTransform;
    private GameObject myGameObject;
    private bool isStarted;
    private bool isPlaying;

    public AnimatorJalvovik masterAnimatorJalvovik;
    public int indexBlockTypeInMasterAnimatorJalvovik;
    public int defaultEffectSortingOrder;
    public int defaultGlowSortingOrder;

    /// <summary>
    /// Selects which AnimationsArray entry is played. Only SetEffect changes it.
    /// </summary>
    private World.BlockType blockType;
    private PlayerData.HandItemType handItemType;
    /// <summary>
    /// animationTime accumulates time since the last frame step. timeToStayInOneFrame is copied
    /// from the matching animation in Play.
    /// </summary>
    private float animationTime;
    private float timeToStayInOneFrame;
    /// <summary>
    /// Index into realFramesArray of the next frame to draw. It is incremented after each drawn
    /// frame.
    /// </summary>
    public int currentFrameNumber;
    private Vector3 localPositionHelper;
    private SpriteRenderer spriteRenderer;
    private SpriteRenderer glowSpriteRenderer;
    private Color glowColor;

    public Bullets bullets;
    private float factorToDelayBullets;

    public AnimationsArray[] animationsArray;

    /// <summary>
    /// One animation per block type. frameRate sets the step time, loop chooses between restarting
    /// and stopping at the end, myPosition is the base local position, and framesArray is the
    /// authored frame list.
    /// </summary>
    [System.Serializable]
    public class AnimationsArray
    {
        public World.BlockType blockType;
        public bool loop;
        private float timeToStayInOneFrame;
        public Vector2 myPosition;
        public FramesArray[] framesArray;
        /// <summary>
        /// Built at runtime by Init and not serialized, so it is null until Init runs.
        /// </summary>
        [System.NonSerialized, HideInInspector]
        public FramesArray[] realFramesArray;
        /// <summary>
        /// Filled only by SetEffectForEditor, with the block type's name.
        /// </summary>
        public string helper = string.Empty;
        /// <summary>
        /// Set to 10, this gives 0.1 s per frame. A frameRate of 0 gives an infinite step time, so
        /// after the first frame the animation never advances.
        /// </summary>
        public int frameRate = 10;

        public void Init()
        {
            // The float cast avoids integer division, which would give 0 for any frameRate above
            // 1.
            timeToStayInOneFrame = 1 / ((float)frameRate);

            //ustawiamy numerki klatek
            for (int i = 0; i < framesArray.Length; i++)
            {
                // Each authored frame stores its own index, and every expanded copy keeps it, so
                // GetFrameNumber traces a copy back to its source frame.
                framesArray[i].SetFrameNumber(i);
            }

            //obliczamy relalną ilość klatek
            int numberOfFrames = 0;
            for (int i = 0; i < framesArray.Length; i++)
            {
                // A frameCount of 0 is counted as 1. For example, counts {0, 3, 2} give 1 + 3 + 2
                // = 6 real frames.
                if (framesArray[i].frameCount == 0)
                {
                    numberOfFrames += 1;
                }
                else
                {
                    numberOfFrames += framesArray[i].frameCount;
                }
            }

            //tworzymy array realFramesArray w którym bedą indywidualne klatki a nie klatki x N
            if (numberOfFrames > framesArray.Length)
            {
                realFramesArray = new FramesArray[numberOfFrames];
                numberOfFrames = 0;
                for (int i = 0; i < framesArray.Length; i++)
                {
                    if (framesArray[i].frameCount == 0)
                    {
                        // The copies are new objects with frameCount 0, so the authored entries
                        // are left unchanged while sprite references are shared.
                        realFramesArray[numberOfFrames] = new FramesArray();
                        realFramesArray[numberOfFrames].sprite = framesArray[i].sprite;
                        realFramesArray[numberOfFrames].pivot = framesArray[i].pivot;
                        realFramesArray[numberOfFrames].glowSprite = framesArray[i].glowSprite;
                        realFramesArray[numberOfFrames].glowAlpha = framesArray[i].glowAlpha;
                        realFramesArray[numberOfFrames].frameCount = 0;
                        realFramesArray[numberOfFrames].SetFrameNumber(framesArray[i].GetFrameNumber());
                        numberOfFrames++;
                    }
                    else
                    {
                        for (int q = 0; q < framesArray[i].frameCount; q++)
                        {
                            realFramesArray[numberOfFrames] = new FramesArray();
                            realFramesArray[numberOfFrames].sprite = framesArray[i].sprite;
                            realFramesArray[numberOfFrames].pivot = framesArray[i].pivot;
                            realFramesArray[numberOfFrames].glowSprite = framesArray[i].glowSprite;
                            realFramesArray[numberOfFrames].glowAlpha = framesArray[i].glowAlpha;
                            realFramesArray[numberOfFrames].frameCount = 0;
                            realFramesArray[numberOfFrames].SetFrameNumber(framesArray[i].GetFrameNumber());
                            numberOfFrames++;
                        }
                    }
                }
                for (int i = 0; i < realFramesArray.Length; i++)
                {
                    realFramesArray[i].frameCount = 0;
                }
            }
            else
            {
                realFramesArray = new FramesArray[framesArray.Length];
                for (int i = 0; i < framesArray.Length; i++)
                {
                    realFramesArray[i] = new FramesArray();
                    realFramesArray[i].sprite = framesArray[i].sprite;
                    realFramesArray[i].pivot = framesArray[i].pivot;
                    realFramesArray[i].glowSprite = framesArray[i].glowSprite;
                    realFramesArray[i].glowAlpha = framesArray[i].glowAlpha;
                    realFramesArray[i].frameCount = 0;
                    realFramesArray[i].SetFrameNumber(framesArray[i].GetFrameNumber());
                }
            }
        }

        public float GetTimeToStayInOneFrame()
        {
            return timeToStayInOneFrame;
        }
    }

    /// <summary>
    /// One authored frame: a sprite, a pivot subtracted from the animation's base position, a
    /// repeat count, a glow sprite and its alpha.
    /// </summary>
    [System.Serializable]
    public class FramesArray
    {
        public Sprite sprite;
        public Vector2 pivot;
        public int frameCount;
        public Sprite glowSprite;
        public float glowAlpha;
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

    void Awake()
    {
        myTransform = transform;
        myGameObject = gameObject;
    }

    void Start()
    {
        if (!isStarted)
        {
            MyStart();
        }
    }

    /// <summary>
    /// Requires a SpriteRenderer on this object and at least one child, because GetChild(0) throws
    /// when there are no children.
    /// </summary>
    private void MyStart()
    {
        spriteRenderer = myTransform.GetComponent<SpriteRenderer>();
        glowSpriteRenderer = myTransform.GetChild(0).GetComponent<SpriteRenderer>();

        if (animationsArray != null)
        {
            for (int i = 0; i < animationsArray.Length; i++)
            {
                animationsArray[i].Init();
            }
        }

        // isStarted is set before SetEffect because SetEffect may call Play, which does nothing
        // until isStarted is true.
        isStarted = true;

        SetEffect();
    }

    void FixedUpdate()
    {
        if (isStarted && isPlaying)
        {
            // Inside FixedUpdate, Time.deltaTime returns the fixed timestep, so frames advance on
            // the physics clock rather than the render frame rate.
            animationTime += Time.deltaTime;
            if (timeToStayInOneFrame < animationTime) //płynniejszy fixed update - stały sprajt na klatke
            {
                // Subtracting carries leftover time forward, and at most one frame is drawn per
                // fixed step. With a 0.02 s step and 0.1 s frames, a new frame shows about every
                // fifth or sixth step.
                animationTime = animationTime - timeToStayInOneFrame;
                MyUpdate();
            }

            // While the master is in the first eight frames of its Hit animation, a gun effect's
            // sprites are blanked on every fixed step, overriding whatever MyUpdate drew.
            if (handItemType == PlayerData.HandItemType.Gun
                && masterAnimatorJalvovik.GetCurrentAnimation() == AnimationNames.Hit
                && masterAnimatorJalvovik.GetCurrentFrameNumber() < 8)
            {
                spriteRenderer.sprite = null;
                glowSpriteRenderer.sprite = null;
            }
        }
    }

    private void MyUpdate()
    {
        // Only the first animation whose blockType matches is used. If none matches, nothing
        // changes.
        for (int i = 0; i < animationsArray.Length; i++)
        {
            if (blockType == animationsArray[i].blockType)
            {
                // The wrap-or-stop check comes before drawing, so the last frame stays visible for
                // a full step. A non-looping animation ends by clearing both sprites through Stop.
                if (currentFrameNumber >= animationsArray[i].realFramesArray.Length)
                {
                    if (animationsArray[i].loop)
                    {
                        currentFrameNumber = 0;
                    }
                    else
                    {
                        Stop();
                        return;
                    }
                }
                UpdateHelper(i);
                currentFrameNumber++;
                break;
            }
        }
    }

    private void UpdateHelper(int i)
    {
        if (spriteRenderer != null)
        {
            // The final local position is the base position minus the frame's pivot. For example,
            // myPosition (1, 0.5) with pivot (0.2, 0.1) gives (0.8, 0.4) with z set to 0.
            localPositionHelper = animationsArray[i].myPosition;
            localPositionHelper.x -= animationsArray[i].realFramesArray[currentFrameNumber].pivot.x;
            localPositionHelper.y -= animationsArray[i].realFramesArray[currentFrameNumber].pivot.y;
            myTransform.localPosition = localPositionHelper;

            spriteRenderer.sprite = animationsArray[i].realFramesArray[currentFrameNumber].sprite;
        }
        if (glowSpriteRenderer != null)
        {
            glowSpriteRenderer.sprite = animationsArray[i].realFramesArray[currentFrameNumber].glowSprite;
            // Only alpha comes from the frame. The glow's RGB stays whatever is set on the
            // renderer.
            glowColor = glowSpriteRenderer.color;
            glowColor.a = animationsArray[i].realFramesArray[currentFrameNumber].glowAlpha;
            glowSpriteRenderer.color = glowColor;
        }
    }

    /// <summary>
    /// Ignored until MyStart has run or while the object is inactive in the hierarchy. It resets to
    /// frame 0 and draws it immediately instead of waiting one step.
    /// </summary>
    public void Play(bool shootBullet, float targetPositionX = 0f, float targetPositionY = 0f)
    {
        if (isStarted && myGameObject.activeInHierarchy)
        {
            for (int i = 0; i < animationsArray.Length; i++)
            {
                if (animationsArray[i].blockType == blockType)
                {
                    timeToStayInOneFrame = animationsArray[i].GetTimeToStayInOneFrame();
                    animationTime = 0;
                    currentFrameNumber = 0;
                    MyUpdate();
                    isPlaying = true;
                    if (shootBullet)
                    {
                        StartCoroutine(WaitToShootBullet(timeToStayInOneFrame * factorToDelayBullets * Time.timeScale, targetPositionX, targetPositionY));
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// WaitForSeconds counts scaled time, and the requested wait is also multiplied by
    /// Time.timeScale in Play. Stop does not cancel this coroutine, but deactivating the object
    /// does.
    /// </summary>
    IEnumerator WaitToShootBullet(float timeToWait, float targetPositionX, float targetPositionY)
    {
        yield return new WaitForSeconds(timeToWait);
        bullets.ShootBullet(targetPositionX, targetPositionY);
    }

    /// <summary>
    /// Halts stepping and clears both sprites but keeps currentFrameNumber. Play resets it to 0.
    /// </summary>
    public void Stop()
    {
        isPlaying = false;
        if (spriteRenderer != null)
        {
            spriteRenderer.sprite = null;
        }
        if (glowSpriteRenderer != null)
        {
            glowSpriteRenderer.sprite = null;
        }
    }

    public void SetEffect()
    {
        // If the master is missing or the index is out of range, the previous blockType is kept,
        // which is the enum default on first use.
        if (masterAnimatorJalvovik != null && masterAnimatorJalvovik.blockTypes.Length > indexBlockTypeInMasterAnimatorJalvovik)
        {
            blockType = masterAnimatorJalvovik.blockTypes[indexBlockTypeInMasterAnimatorJalvovik];
        }

        // Cached so FixedUpdate can apply the gun-only blanking on every step without looking it
        // up again.
        handItemType = ConfigData.GetBlockHandItemType(blockType);
        switch (handItemType)
        {
            // Gun effects are positioned and blanked but not played. They wait for an explicit
            // Play call.
            case PlayerData.HandItemType.Gun:
                for (int i = 0; i < animationsArray.Length; i++)
                {
                    if (blockType == animationsArray[i].blockType)
                    {
                        myTransform.localPosition = animationsArray[i].myPosition;
                        if (spriteRenderer != null)
                        {
                            spriteRenderer.sprite = null;
                        }
                        if (glowSpriteRenderer != null)
                        {
                            glowSpriteRenderer.sprite = null;
                        }
                        isPlaying = false;
                        return;
                    }
                }
                break;
            case PlayerData.HandItemType.Melee:
                for (int i = 0; i < animationsArray.Length; i++)
                {
                    if (blockType == animationsArray[i].blockType)
                    {
                        myTransform.localPosition = animationsArray[i].myPosition;
                        Play(false, 0f, 0f);
                        return;
                    }
                }
                break;
        }
        // Reached when the hand item is neither Gun nor Melee, or when no animation matches the
        // block type.
        Stop();
    }

    public bool IsPlaying()
    {
        return isPlaying;
    }

    /// <summary>
    /// Safe to call before Start because MyStart runs on demand. Layer names come from enum member
    /// names, so each must match a sorting layer that exists.
    /// </summary>
    public void SetSortingLayerName(BlockSortingLayerType blockSortingLayerType)
    {
        if (!isStarted)
        {
            MyStart();
        }
        spriteRenderer.sortingLayerName = blockSortingLayerType.ToString();
        glowSpriteRenderer.sortingLayerName = blockSortingLayerType.ToString();
    }

    public void SetSortingLayerOrder(int level)
    {
        if (!isStarted)
        {
            MyStart();
        }
        // Both renderers shift by the same amount, so the glow keeps its order relative to the
        // effect. For example, level 2 with a step of 10 and defaults 5 and 4 gives orders 25 and
        // 24.
        int sortingOrderLevel = level * ConfigData.playerSortingOrderLevelAdd;
        spriteRenderer.sortingOrder = defaultEffectSortingOrder + sortingOrderLevel;
        glowSpriteRenderer.sortingOrder = defaultGlowSortingOrder + sortingOrderLevel;
    }

    /// <summary>
    /// Does not rely on Awake or Start, so it caches the transform and renderers and initializes
    /// the animations itself. currentFrameNumber must lie inside the matching animation's
    /// realFramesArray, because UpdateHelper indexes it directly without advancing.
    /// </summary>
    public void SetEffectForEditor(int currentFrameNumber)
    {
        myTransform = transform;
        if (spriteRenderer == null)
        {
            spriteRenderer = myTransform.GetComponent<SpriteRenderer>();
        }
        if (glowSpriteRenderer == null)
        {
            glowSpriteRenderer = myTransform.GetChild(0).GetComponent<SpriteRenderer>();
        }
        if (animationsArray != null)
        {
            for (int i = 0; i < animationsArray.Length; i++)
            {
                animationsArray[i].Init();
            }
            isStarted = true;
        }

        this.currentFrameNumber = currentFrameNumber;
        SetEffect();

        for (int i = 0; i < animationsArray.Length; i++)
        {
            animationsArray[i].helper = animationsArray[i].blockType.ToString();
            if (animationsArray[i].blockType == blockType)
            {
                UpdateHelper(i);
            }
        }
    }
}
