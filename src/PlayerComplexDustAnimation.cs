/*
 * Plays a one-shot dust effect chosen by block type. Activate places the object, stores the block
 * type and calls StartAnimation. StartAnimation converts the type with
 * ConfigData.ConvertBlockTypeToSplashBlockType and picks the matching entry. Multi-frame entries
 * play once, optionally fading alpha, while pinned to their start position, and then hide the
 * object. Single-sprite entries show a still frame and stay active until Deactivate.
 */
using UnityEngine;

public class PlayerComplexDustAnimation : MonoBehaviour
{
    [System.Serializable]
    public class AnimationArray
    {
        public string helper = "";

        public World.BlockType blockType;

        public Sprite[] sprites;

        public float animationSpeed = 1.0f;
        public bool useFade;
    }

    private Transform myTransform;
    private GameObject myGameObject;
    private SpriteRenderer spriteRenderer;

    public AnimationArray[] animationArray;

    private bool isPlaying;
    private float timer;
    private float colorLerpValue;
    private int frameIndex;

    private bool isStarted;

    private World.BlockType blockType;
    private int animationArrayIndex = -1;

    Color visibleColor = Color.white;
    /// <summary>
    /// Set in MyStart to white with alpha 0. It is the end point of the fade.
    /// </summary>
    Color hiddenColor;

    private Vector3 wantedPosition;// In case we need to spawn when block already dissappeared, to keep the right position

    // Call it only once, to not call each time
    public void MyStart()
    {
        isStarted = true;
        
        myTransform = transform;
        myGameObject = gameObject;
        spriteRenderer = myTransform.GetComponent<SpriteRenderer>();

        hiddenColor = visibleColor;
        hiddenColor.a = 0.0f;
    }

    void Update()
    {
        if(isPlaying == true)
        {
            // animationSpeed is frames per second. There is no looping here.
            timer += Time.deltaTime * animationArray[animationArrayIndex].animationSpeed;
            
            // Always use the wanted position, so the effect stays in place when the original block is removed
            myTransform.position = wantedPosition;

            if(timer >= 1.0f)
            {
                timer = timer % 1.0f;
                frameIndex += 1;

                // After the last frame the object hides itself. Unity does not run Update on
                // inactive objects, so playback stops even though isPlaying stays true.
                if(frameIndex >= animationArray[animationArrayIndex].sprites.Length)
                {
                    myGameObject.SetActive(false);
                }
                else
                {
                    spriteRenderer.sprite = animationArray[animationArrayIndex].sprites[frameIndex];

                    if (animationArray[animationArrayIndex].useFade == true)
                    {
                        // Alpha follows the fraction of frames shown. With 5 sprites, frames 1 to
                        // 4 give 0.2 to 0.8, so the effect hides before it is fully transparent.
                        colorLerpValue = (float)frameIndex / (float)animationArray[animationArrayIndex].sprites.Length;
                        spriteRenderer.color = Color.Lerp(visibleColor, hiddenColor, colorLerpValue);
                    }
                }
            }
        }
    }

    public void StartAnimation()
    {
        animationArrayIndex = -1;

        if(animationArray != null)
        {
            for(int i = 0; i < animationArray.Length; i++)
            {
                if(animationArray[i] != null)
                {
                    // Compares against the converted block type. With duplicate entries, the last
                    // match wins.
                    if(animationArray[i].blockType == ConfigData.ConvertBlockTypeToSplashBlockType(blockType))
                    {
                        animationArrayIndex = i;
                    }
                }
            }
        }

        if(animationArrayIndex < 0)
        {
            Deactivate();
            return;
        }

        if(animationArray[animationArrayIndex].sprites != null)
        {
            if(animationArray[animationArrayIndex].sprites.Length > 1)
            {
                isPlaying = true;
                timer = 0.0f;
                frameIndex = 0;

                spriteRenderer.sprite = animationArray[animationArrayIndex].sprites[frameIndex];
                spriteRenderer.color = visibleColor;

                // Activate has already placed the object, so this captures the spawn point that
                // Update keeps restoring.
                wantedPosition = myTransform.position;
            }
            else if(animationArray[animationArrayIndex].sprites.Length == 1)
            {
                // A single sprite does not play, so it stays visible until Deactivate is called.
                isPlaying = false;
                timer = 0.0f;
                frameIndex = 0;

                spriteRenderer.sprite = animationArray[animationArrayIndex].sprites[0];
                spriteRenderer.color = visibleColor;
            }
        }
    }

    public void Activate(Vector3 position, World.BlockType blockType)
    {
        if(isStarted == false)
        {
            MyStart();
        }

        myTransform.position = position;

        myGameObject.SetActive(true);

        this.blockType = blockType;
        StartAnimation();
    }

    public void Deactivate()
    {
        if(isStarted == false)
        {
            MyStart();
        }

        myGameObject.SetActive(false);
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

        // An inactive effect can always be reused. An active one becomes reusable only once
        // frameIndex reaches 3.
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

    public void SetSortingOrder(int sortingOrder)
    {
        if(isStarted == false)
        {
            MyStart();
        }

        // Sets the order directly, with no reference renderer involved.
        spriteRenderer.sortingOrder = sortingOrder;
    }
}
