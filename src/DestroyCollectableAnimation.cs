/*
 * Plays a one-shot vanish effect for a collectable. Start hides a direct child named "TextMeshPro"
 * if there is one, records each child sprite's color and a fully transparent copy of it,
 * randomizes the speed, then detaches the object from its parent. Update advances a single 0–1
 * progress value that lifts the object by moveToOffset. Past colorTweenStartPoint the same
 * progress fades the sprites out, and at 1 the object destroys itself.
 */
using UnityEngine;

public class DestroyCollectableAnimation : MonoBehaviour
{
    private Transform myTransform;
    private SpriteRenderer[] spriteRenderers;
    private float animationLerpValue;
    private bool isPlaying;
    private float colorLerpValue;
    private float changeColorSpeed;
    private Color[] visibleColor;
    private Color[] hiddenColor;
    private Vector3 startPosition;
    private Vector3 endPosition;

    private float animationSpeed = 2.5f;
    private float animationSpeedRandom = 0.2f;
    private float colorTweenStartPoint = 0.75f;
    private Vector3 moveToOffset = new Vector3(0f, 0.5f, 0f);
    private bool useColorTween = true;

    void Awake()
    {
        myTransform = transform;
    }

    void Start()
    {
        if (myTransform.Find("TextMeshPro") != null)
        {
            myTransform.Find("TextMeshPro").gameObject.SetActive(false);
        }
        spriteRenderers = myTransform.GetComponentsInChildren<SpriteRenderer>();
        visibleColor = new Color[spriteRenderers.Length];
        hiddenColor = new Color[spriteRenderers.Length];
        for (int i = 0; i < spriteRenderers.Length; i++)
        {
            visibleColor[i] = spriteRenderers[i].color;
            // Only alpha is zeroed, so the fade keeps each sprite's own RGB instead of blending
            // toward another hue.
            hiddenColor[i] = visibleColor[i];
            hiddenColor[i].a = 0f;
        }
        // With the defaults the speed falls between 2.3 and 2.7 progress per second, so the whole
        // effect lasts roughly 0.37 to 0.43 s.
        animationSpeed = Random.Range(animationSpeed - animationSpeedRandom, animationSpeed + animationSpeedRandom);
        // The fade must fit into the remaining 1 - 0.75 = 0.25 of progress. For example, speed 2.5
        // gives 2.5 / 0.25 = 10, so colorLerpValue runs from 0 to 1 while progress runs from 0.75
        // to 1.
        changeColorSpeed = animationSpeed / (1f - colorTweenStartPoint);
        StartAnimation();
    }

    void Update()
    {
        if (isPlaying)
        {
            animationLerpValue += Time.deltaTime * animationSpeed;
            // The colorLerpValue < 1 test stops rewriting colors once they are transparent.
            // Color.Lerp clamps t, so overshoot on the last frame still gives alpha 0.
            if (useColorTween && colorLerpValue < 1f && animationLerpValue >= colorTweenStartPoint)
            {
                colorLerpValue += Time.deltaTime * changeColorSpeed;
                for (int i = 0; i < spriteRenderers.Length; i++)
                {
                    spriteRenderers[i].color = Color.Lerp(visibleColor[i], hiddenColor[i], colorLerpValue);
                }
            }
            // Vector3.Lerp clamps progress at 1, so the last frame lands exactly on endPosition
            // before the object is destroyed.
            myTransform.position = Vector3.Lerp(startPosition, endPosition, animationLerpValue);
            if (animationLerpValue >= 1f)
            {
                Destroy(gameObject);
            }
        }
    }

    public void StartAnimation()
    {
        isPlaying = true;
        animationLerpValue = 0f;
        colorLerpValue = 0f;
        // Start and end are taken in world space. SetParent(null) keeps the world position by
        // default, so the rise starts where the object was and no longer follows its former
        // parent.
        startPosition = myTransform.position;
        endPosition = myTransform.position + moveToOffset;
        
        myTransform.SetParent(null);
    }
}
