using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

public class FacialExpressionButton : MonoBehaviour
{
    public Image buttonImage;
    public Image selectedImage;
    public Image expressionImage;
    public Image lockedImage;
    public Image favoriteImage;
    public Image[] bgGlow;
    public Color selectedColor;

    private static bool isDoubleClickEnabled = false;
    private static FacialExpressionButton lastSelectedButton;
    private AnimationNames myAnimation = AnimationNames.END_OF_THE_ENUM;
    private static AnimationNames lastSelectedAnimation = AnimationNames.END_OF_THE_ENUM;
    private static FacialExpressionButton lastActiveButton;
    private Coroutine updateGlowRoutine;
    private Coroutine doubleClickEnumerator;
    private Coroutine normalizeTimerEnumerator;
    private Color startColor;
    public Action<FacialExpressionButton> facialButtonClicked;
    private CanvasGroup notification;
    private bool isLocked;
    private int levelRequired;

    public void SetLockState(bool isLocked = false)
    {
        if (lockedImage == null)
        {
            return;
        }
        this.isLocked = isLocked;
        lockedImage.gameObject.SetActive(isLocked);
    }

    public bool IsLocked()
    {
        return isLocked;
    }

    void OnEnable()
    {
        if (ControllerHelper.worldController && ControllerHelper.worldController.player)
        {
            var curEmo = ControllerHelper.worldController.player.GetHeadAnimation();

            if (curEmo == myAnimation)
            {
                // Selected a facial expression button.
                IsSelected = true;
            }
            else
            {
                IsSelected = false;
            }

            SetFavorite(false);
        }
    }

    private void Awake()
    {
        startColor = bgGlow[0].color;
    }

    public void SetLevelInfo(int info)
    {
        levelRequired = info;
    }

    public int GetLevelValue()
    {
        return levelRequired;
    }

    void OnDisable()
    {
        isDoubleClickEnabled = false;
    }

    /// <summary>
    /// Sets the facial expression name and changes the icon.
    /// </summary>
    /// <param name="animationName">What animation should this button trigger when clicked</param>
    /// <param name="isLocked">Is this expression locked at the moment</param>
    public void SetFacialExpression(AnimationNames animationName, bool isLocked = false)
    {
        if (ControllerHelper.uiSpriteStorage != null)
        {
            // Get the expression image from the dictionary.
            expressionImage.sprite = ControllerHelper.uiSpriteStorage.GetExpression(animationName, isLocked);

            SetLockState(isLocked);

            // Get the data from the emotion show dictionary.
            myAnimation = animationName;
            name = "Expression_" + animationName.ToString();
        }
    }

    /// <summary>
    /// Normalize button timer for body expressions and facial expressions that don't have a time limit.
    /// </summary>
    /// <param name="t">Time to wait</param>
    /// <returns>Null</returns>
    IEnumerator NormalizeButtonTimer(float t)
    {
        yield return new WaitForSeconds(t);
        if (!IsSelected)
        {
            Normalize();
        }
    }

    /// <summary>
    /// Double Click Timer, for double click in timed facial expressions.
    /// </summary>
    /// <returns>The Timer</returns>
    IEnumerator CheckDoubleClickTimer()
    {
        isDoubleClickEnabled = true;
        yield return new WaitForSeconds(2f);
        isDoubleClickEnabled = false;
    }

    public void StopNormalizeTimer()
    {
        if (normalizeTimerEnumerator != null)
        {
            StopCoroutine(normalizeTimerEnumerator);
        }
        if (!IsSelected)
        {
            Normalize();
        }
    }

    // Called from the button.onClick event trigger.
    public void ShowFaceExpression()
    {
        ControllerHelper.audioManager.PlaySelectionClick();

        if (!isLocked)
        {
            var isAFaceAnimation = myAnimation.ToString().StartsWith("Face");

            if (myAnimation != lastSelectedAnimation && lastSelectedButton != null && lastSelectedButton != this)
            {
                // Current click is on a different expression and a different button and the current expression is on a timer
                //  We need to change the button icon back to normal for the old selection and also stop any timers or double click events.
                lastSelectedButton.StopDoubleClickCheck();
                lastSelectedButton.StopNormalizeTimer();

            }

            if (myAnimation == lastSelectedAnimation && isAFaceAnimation && isDoubleClickEnabled)
            {
                if (isAFaceAnimation)
                {
                    if (lastActiveButton != null && lastActiveButton != this)
                    {
                        lastActiveButton.IsSelected = false;
                    }

                    if (lastActiveButton != null && lastActiveButton == this)
                    {
                        IsSelected = false;
                        OutgoingMessages.SendChangeDefaultFaceMessage(AnimationNames.FaceContent);
                        ControllerHelper.worldController.player.ChangeDefaultFaceAnimation(ConfigData.GetIndexOfFaceAnimation(AnimationNames.FaceContent));
                        lastActiveButton = null;
                    }
                    else
                    {
                        // Make this button selected.
                        IsSelected = true;
                        
                        // Send the message to other players.
                        OutgoingMessages.SendChangeDefaultFaceMessage(myAnimation);

                        // Change player's own facial expression.
                        ControllerHelper.worldController.player.ChangeDefaultFaceAnimation(ConfigData.GetIndexOfFaceAnimation(myAnimation));
                    }

                    StopDoubleClickCheck();
                }
            }
            else
            {
                if (isAFaceAnimation)
                {
                    // Change player's own facial expression.
                    ControllerHelper.worldController.player.DoFaceExpression(myAnimation);

                    // Send the message to other players.
                    OutgoingMessages.SendShowFaceAnimationMessage(myAnimation);

                    if (!isDoubleClickEnabled)
                    {
                        doubleClickEnumerator = StartCoroutine(CheckDoubleClickTimer());
                    }

                    normalizeTimerEnumerator = StartCoroutine(NormalizeButtonTimer(ConfigData.keepFaceExpressionOnTime));
                }
                else
                {
                    ControllerHelper.worldController.player.DoBodyExpression(ConfigData.GetIndexOfBodyExpression(myAnimation));
                    normalizeTimerEnumerator = StartCoroutine(NormalizeButtonTimer(ControllerHelper.worldController.player.GetTorsoAnimator().GetAnimationLength(myAnimation)));
                }

                buttonImage.GetComponent<Image>().color = selectedColor;
            }

            // This button is now "active"
            lastSelectedButton = this;
            lastSelectedAnimation = myAnimation;
        }

        if (facialButtonClicked != null)
        {
            facialButtonClicked(this);
        }
    }

    public void StopDoubleClickCheck()
    {
        if (doubleClickEnumerator != null)
        {
            StopCoroutine(doubleClickEnumerator);
        }
        isDoubleClickEnabled = false;
    }

    /// <summary>
    /// Normalizes the face button. (sets the color back to normal).
    /// </summary>
    public void Normalize()
    {
        buttonImage.GetComponent<Image>().color = Color.white;
    }

    public void SetFavorite(bool isFavorite)
    {
        if (favoriteImage == null)
        {
            return;
        }
        favoriteImage.gameObject.SetActive(isFavorite);
    }

    /// <summary>
    /// Updates the glow behind the active facial expression button.
    /// </summary>
    /// <returns>WaitForEndOfFrame()</returns>
    IEnumerator UpdateGlow()
    {
        var time = 1 / 1.4f;
        var t = 0f;
        float direction = 1;

        var endColor = startColor;
        endColor.a = 0.5f;

        while (IsSelected)
        {
            t += time * Time.deltaTime * direction;

            for (int i = 0; i < bgGlow.Length; i++)
            {
                bgGlow[i].color = Color.Lerp(startColor, endColor, t);
            }

            if (t > 1)
            {
                t = 1;
                direction = -1;
            }
            else if (t < 0)
            {
                t = 0;
                direction = 1;
            }

            yield return null;
        }
    }

    // Checks if this facial expression button is the last one that was clicked.
    public bool IsSelected
    {
        get
        {
            if (lastActiveButton != null && lastActiveButton == this)
            {
                return true;
            }
            return false;
        }
        set
        {
            for (int i = 0; i < bgGlow.Length; i++)
            {
                bgGlow[i].gameObject.SetActive(value);
            }

            if (value)
            {
                buttonImage.GetComponent<Image>().color = selectedColor;
                lastActiveButton = this;
                updateGlowRoutine = StartCoroutine(UpdateGlow());
            }
            else
            {
                if (updateGlowRoutine != null)
                {
                    StopCoroutine(updateGlowRoutine);
                }
                buttonImage.GetComponent<Image>().color = buttonImage.GetComponent<Button>().colors.normalColor;
            }
        }
    }
}
