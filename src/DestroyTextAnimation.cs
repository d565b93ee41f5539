/*
 * Fades a TextMeshPro or TextMeshProUGUI label in, holds it, fades it out while sliding its local
 * position by moveToOffset, and finally destroys or deactivates the object. Start resolves
 * whichever text component exists, stores its color as the visible color and makes the text
 * transparent. Playback waits for StartAnimation unless startAtStart is set. Update maps one 0–1
 * progress value onto three phases split at colorTweenStopVisiblePoint and
 * colorTweenStartHiddenPoint. SetText resolves the components itself, so it does not depend on
 * Start having run.
 */
using UnityEngine;
using TMPro;

public class DestroyTextAnimation : MonoBehaviour
{
    private Transform myTransform;
    private TextMeshPro textMeshPro;
    private TextMeshProUGUI textMeshProUGUI;
    private float animationLerpValue;
    private bool isPlaying;
    private float colorLerpValue;
    private float changeColorSpeedToVisible;
    private float changeColorSpeedToHidden;
    private Color visibleColor;
    private Color hiddenColor;
    private Vector3 startPosition;
    private Vector3 endPosition;

    /// <summary>
    /// Settings read in Start: setParent moves the object to its grandparent, startAtStart plays
    /// without an external call, and doNotDestroyAtEnd deactivates instead of destroying.
    /// </summary>
    public bool setParent = false;
    public bool startAtStart = false;
    public bool doNotDestroyAtEnd = false;
    public float animationSpeed = 2.5f;
    public float colorTweenStopVisiblePoint = 0.25f;
    public float colorTweenStartHiddenPoint = 0.75f;
    public Vector3 moveToOffset = new Vector3(0f, 0.5f, 0f);
    
    void Awake()
    {
        myTransform = transform;
    }

    void Start()
    {
        // This requires the object to have a parent, since parent.parent is read directly. If the
        // grandparent is null, the object is detached.
        if (setParent)
        {
            myTransform.SetParent(myTransform.parent.parent);
        }
        if (textMeshPro == null)
        {
            textMeshPro = myTransform.GetComponent<TextMeshPro>();
        }
        if (textMeshProUGUI == null)
        {
            textMeshProUGUI = myTransform.GetComponent<TextMeshProUGUI>();
        }
        // If both components exist, TextMeshPro wins. The UGUI variant is used only when no
        // TextMeshPro is found.
        if (textMeshPro != null)
        {
            visibleColor = textMeshPro.color;
        }
        else if (textMeshProUGUI != null)
        {
            visibleColor = textMeshProUGUI.color;
        }
        // The hidden color is transparent white, not a transparent visibleColor, so during both
        // fades the RGB also blends with white.
        hiddenColor = Color.white;
        hiddenColor.a = 0f;
        // Each fade must finish inside its slice of progress. With speed 2.5 and the default
        // points, both speeds are 2.5 / 0.25 = 10, so each fade takes 0.1 s of a 0.4 s animation.
        changeColorSpeedToVisible = animationSpeed * (1f / colorTweenStopVisiblePoint);
        changeColorSpeedToHidden = animationSpeed * (1f / (1f - colorTweenStartHiddenPoint));
        if (textMeshPro != null)
        {
            // The text starts transparent, so it stays invisible until StartAnimation is called.
            textMeshPro.color = hiddenColor;
        }
        else if (textMeshProUGUI != null)
        {
            textMeshProUGUI.color = hiddenColor;
        }
        if (startAtStart)
        {
            StartAnimation();
        }
    }

    void Update()
    {
        if (isPlaying)
        {
            animationLerpValue += Time.deltaTime * animationSpeed;
            // Fade-in phase: progress runs from 0 up to the stop-visible point.
            if (animationLerpValue <= colorTweenStopVisiblePoint)
            {
                colorLerpValue += Time.deltaTime * changeColorSpeedToVisible;
                if (textMeshPro != null)
                {
                    textMeshPro.color = Color.Lerp(hiddenColor, visibleColor, colorLerpValue);
                }
                else if (textMeshProUGUI != null)
                {
                    textMeshProUGUI.color = Color.Lerp(hiddenColor, visibleColor, colorLerpValue);
                }
            }
            else if (animationLerpValue >= colorTweenStartHiddenPoint)
            {
                colorLerpValue += Time.deltaTime * changeColorSpeedToHidden;
                if (textMeshPro != null)
                {
                    textMeshPro.color = Color.Lerp(visibleColor, hiddenColor, colorLerpValue);
                }
                else if (textMeshProUGUI != null)
                {
                    textMeshProUGUI.color = Color.Lerp(visibleColor, hiddenColor, colorLerpValue);
                }
            }
            else
            {
                // Middle phase: the color holds at visible. Resetting colorLerpValue here lets the
                // fade-out start again from 0 once the hidden point is reached.
                colorLerpValue = 0f;
                if (textMeshPro != null)
                {
                    textMeshPro.color = visibleColor;
                }
                else if (textMeshProUGUI != null)
                {
                    textMeshProUGUI.color = visibleColor;
                }
            }
            // Local position is used, so the drift is relative to the parent and moves with it.
            myTransform.localPosition = Vector3.Lerp(startPosition, endPosition, animationLerpValue);
            if (animationLerpValue >= 1f)
            {
                // Deactivating leaves isPlaying true and progress at or above 1. StartAnimation
                // must therefore be called after reactivating, or the next Update hides the object
                // again at once.
                if (doNotDestroyAtEnd)
                {
                    gameObject.SetActive(false);
                }
                else
                {
                    Destroy(gameObject);
                }
            }
        }
    }

    public void StartAnimation()
    {
        isPlaying = true;
        animationLerpValue = 0f;
        colorLerpValue = 0f;
        // Both ends are captured from the current local position, so calling this mid-animation
        // restarts the rise from wherever the text has drifted to.
        startPosition = myTransform.localPosition;
        endPosition = myTransform.localPosition + moveToOffset;
    }

    public void SetText(string text)
    {
        if (textMeshPro == null)
        {
            textMeshPro = myTransform.GetComponent<TextMeshPro>();
        }
        if (textMeshProUGUI == null)
        {
            textMeshProUGUI = myTransform.GetComponent<TextMeshProUGUI>();
        }
        if (textMeshPro != null)
        {
            textMeshPro.SetText(text);
        }
        else if (textMeshProUGUI != null)
        {
            textMeshProUGUI.SetText(text);
        }
    }
}
