/*
 * Runs a reusable hit effect. Activate places the object, picks the Player or FreeSpace sorting
 * layer, activates it, and plays its sprite frames while fading in and drifting by moveToOffset in
 * world space. After the last frame it deactivates instead of being destroyed, so the same
 * instance can be activated again. StartAnimation resets the counters for that reuse.
 */
using UnityEngine;

public class HitEffectAnimation : MonoBehaviour
{
    private Transform myTransform;
    private GameObject myGameObject;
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
    /// <summary>
    /// Both sorting layer names are built once from the enum, so Activate only assigns a stored
    /// string.
    /// </summary>
    private string sortingLayerNamePlayer = BlockSortingLayerType.Player.ToString();
    private string sortingLayerNameFreeSpace = BlockSortingLayerType.FreeSpace.ToString();
    
    void Awake()
    {
        myTransform = transform;
        myGameObject = gameObject;
        // The renderer is cached here because StartAnimation, Update and Activate all use it.
        spriteRenderer = myTransform.GetComponent<SpriteRenderer>();
    }

    void Start()
    {
    }

    void Update()
    {
        if (isPlaying)
        {
            timer += Time.deltaTime * animationSpeed;
            offsetTimer += Time.deltaTime * animationSpeed;
            if (useColorTween && colorLerpValue < 1f)
            {
                colorLerpValue += Time.deltaTime * changeColorSpeed;
                spriteRenderer.color = Color.Lerp(hiddenColor, visibleColor, colorLerpValue);
            }
            // The object is moved in world space, unlike the local-space drift of the destroy
            // variant.
            myTransform.position = Vector3.Lerp(startPosition, endPosition, offsetTimer / offsetTweenTime);
            if (timer >= 1f)
            {
                // Keeping the remainder carries extra time into the next frame, so frame pacing
                // stays even on slow frames.
                timer = timer % 1f;
                frameIndex++;
                // With 5 sprites at speed 10 the effect lasts 0.5 s, and the clamped drift reaches
                // endPosition just as the object deactivates.
                if (frameIndex >= sprites.Length)
                {
                    myGameObject.SetActive(false);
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
        if (sprites != null)
        {
            if (sprites.Length > 1)
            {
                isPlaying = true;
                timer = 0f;
                // offsetTimer and colorLerpValue are reset here so a reused instance fades in and
                // drifts from the start again.
                offsetTimer = 0f;
                colorLerpValue = 0f;
                frameIndex = 0;
                spriteRenderer.sprite = sprites[frameIndex];
                startPosition = myTransform.position;
                endPosition = myTransform.position + moveToOffset;
            }
            else if (sprites.Length == 1)
            {
                // A single sprite is only shown. Nothing plays and the object stays active.
                spriteRenderer.sprite = sprites[0];
            }
            offsetTweenTime = sprites.Length;
        }
    }

    public void Activate(Vector3 position, bool ontoPlayer)
    {
        myTransform.position = position;
        if (ontoPlayer)
        {
            spriteRenderer.sortingLayerName = sortingLayerNamePlayer;
        }
        else
        {
            spriteRenderer.sortingLayerName = sortingLayerNameFreeSpace;
        }
        myGameObject.SetActive(true);
        StartAnimation();
    }
}
