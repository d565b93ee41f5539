/*
 * Plays a list of sprites as frames on this object's SpriteRenderer while fading it in and
 * drifting its local position by moveToOffset, then destroys the object after the last frame.
 * Start caches the renderer and calls StartAnimation, which only begins playback when more than
 * one sprite is given. Update advances one frame every 1/animationSpeed seconds.
 */
using UnityEngine;

public class DestroySpriteAnimation : MonoBehaviour
{
    private Transform myTransform;
    private SpriteRenderer spriteRenderer;
    public Sprite[] sprites;
    private bool isPlaying;
    private float timer;
    private float offsetTimer;
    private float offsetTweenTime;
    private float colorLerpValue;
    private int frameIndex;
    private Vector3 startPosition;
    private Vector3 endPosition;

    public float animationSpeed = 1f;
    private float changeColorSpeed = 4f;
    private Color visibleColor = Color.white;
    private Color hiddenColor = Color.clear;
    public Vector3 moveToOffset = new Vector3(0f, 0.2f, 0f);
    public bool useColorTween = true;
    
    void Awake()
    {
        myTransform = transform;
    }

    void Start()
    {
        spriteRenderer = myTransform.GetComponent<SpriteRenderer>();
        StartAnimation();
    }

    void Update()
    {
        if (isPlaying)
        {
            // timer measures progress within the current frame, while offsetTimer counts total
            // frames elapsed and drives the drift.
            timer += Time.deltaTime * animationSpeed;
            offsetTimer += Time.deltaTime * animationSpeed;
            if (useColorTween && colorLerpValue < 1f)
            {
                colorLerpValue += Time.deltaTime * changeColorSpeed;
                spriteRenderer.color = Color.Lerp(hiddenColor, visibleColor, colorLerpValue);
            }
            // Dividing by the sprite count spreads the drift over the whole sequence. With 4
            // sprites at speed 1, after 2 s the object is halfway to endPosition.
            myTransform.localPosition = Vector3.Lerp(startPosition, endPosition, offsetTimer / offsetTweenTime);
            if (timer >= 1f)
            {
                // The remainder is kept instead of zeroing, so leftover time carries into the next
                // frame. For example, a timer of 1.1 becomes 0.1.
                timer = timer % 1f;
                frameIndex++;
                // Reaching past the last index destroys the object rather than wrapping, so the
                // sequence plays exactly once.
                if (frameIndex >= sprites.Length)
                {
                    Destroy(gameObject);
                }
                else
                {
                    spriteRenderer.sprite = sprites[frameIndex];
                }
            }
        }
    }

    public void StartAnimation()
    {
        // With exactly one sprite that frame is only shown, and isPlaying stays false, so the
        // object neither moves nor destroys itself.
        if (sprites != null)
        {
            if (sprites.Length > 1)
            {
                isPlaying = true;
                timer = 0f;
                frameIndex = 0;
                spriteRenderer.sprite = sprites[frameIndex];
                startPosition = myTransform.localPosition;
                endPosition = myTransform.localPosition + moveToOffset;
            }
            else if (sprites.Length == 1)
            {
                spriteRenderer.sprite = sprites[0];
            }
            offsetTweenTime = sprites.Length;
        }
    }
}
