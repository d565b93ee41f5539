/*
 * Shows a popup listing reasons for warning or banning a player, and hands the chosen reason back
 * to the menu that opened it. SetReasonsUIValues is called first and stores, in static fields,
 * whether warnings or bans are listed and which menu object receives the result. DoVisualRefresh
 * sets the header and clones a template row once per reason, and each clone's name carries its
 * reason text. ReasonSelected reads that text back when a row is pressed. Confirm closes the
 * popup, destroys the clones and forwards the reason to the warn menu, or to the ban menu together
 * with a recommended duration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Rendering;
using UnityEngine.Networking;
using Prime31.ZestKit;
using TMPro;

public class AdminToolsReasonForWarningsAndBansUI : BaseMenuUI
{


#region handled Variables

    private static int screenWidth = 0;
    private static int screenHeight = 0;

    /// <summary>
    /// Copied from the base class's global hidden scale; used as the start scale on refresh and as
    /// the tween target when hiding.
    /// </summary>
    private static readonly Vector3 hiddenScale = globalHiddenScaleVector3;
    /// <summary>
    /// Prefix given to every cloned row's name; ClearScrollList uses it to tell clones from the
    /// template, whose name 'CloneableElement' does not start with it.
    /// </summary>
    private static readonly String elementName = "Element";


    private Button confirmButton;
    private Button backButton;
    private RectTransform popupBG;
    private RectTransform bodyBG;

    private RectTransform scrollView;
    private TextMeshProUGUI topicText;
    private GameObject cloneableScrollElement;

    private UISpriteStorage uiSpriteStorage;

    /// <summary>
    /// Replaced in SetupMenu with the global menu scale factor; this is the tween target when
    /// showing.
    /// </summary>
    Vector3 visibleScale = Vector3.one;

    private ITween<Vector3> itemWarnAndBanReasonUITween;

    /// <summary>
    /// Static so SetReasonsUIValues can set it without a reference to this instance; it is the
    /// object whose warn or ban component receives the confirmed reason.
    /// </summary>
    private static GameObject callerMenu;

    /// <summary>
    /// True lists warningReasons and false lists banReasons; it also decides which caller component
    /// Confirm talks to.
    /// </summary>
    private static bool displayWarnings = false;

    /// <summary>
    /// Localized reason of the pressed row, taken from the row's name. Null means nothing is picked
    /// yet, and Confirm then does nothing.
    /// </summary>
    private string selectedReasonInfo;

    /// <summary>
    /// Highlight that is moved onto, and parented under, whichever row was pressed.
    /// </summary>
    private GameObject selectedPlayerImage;

    private GameObject moreTab;

    private static Dictionary<String, int> abp;

    private string[] warningReasons = { TextManager.GetText("Scamming"), TextManager.GetText("Offensive Language"), TextManager.GetText("Harrasment/Bullying"), TextManager.GetText("Spamming"),
    TextManager.GetText("Trading non-game Items"), TextManager.GetText("Gambling"), TextManager.GetText("Sexual Content"), TextManager.GetText("Breaking the Game Rules"), TextManager.GetText("Hacking Suspicion") };

    /// <summary>
    /// Must stay in the same order as reasonKeys in GetRecommendedBanTimeBasedOnReason, because an
    /// index found here is used to look up the untranslated key there.
    /// </summary>
    private string[] banReasons = { TextManager.GetText("Scamming"), TextManager.GetText("Offensive Language"), TextManager.GetText("Harrasment/Bullying"), TextManager.GetText("Spamming"),
    TextManager.GetText("Trading non-game Items"), TextManager.GetText("Gambling"), TextManager.GetText("Sexual Content"), TextManager.GetText("Breaking the Game Rules"), TextManager.GetText("Hacking") };
#endregion

#region Overwritten and Inherited Methods
    protected override void SetupMenu(int width, int height)
    {
        screenWidth = width;
        screenHeight = height;
        visibleScale = new Vector3(globalScaleFactorForMenus, globalScaleFactorForMenus, 1.0f);

        transform.localScale = hiddenScale;

        selectedPlayerImage.SetActive(false);
    }
    public override void DoVisualRefresh()
    {
        transform.localScale = hiddenScale;
        // Clears the earlier selection so Confirm can't forward a reason left over from a previous
        // opening.
        selectedReasonInfo = null;

        if (displayWarnings)
        {
            topicText.text = TextManager.GetText("Reason for the Warning");
        }
        else
        {
            topicText.text = TextManager.GetText("Reason for the Ban");
        }
        PopulateScrollList();
    }
    public override bool DoesMenuNeedBlackVeil()
    {
        return true;
    }
    public override int GetBlackVeilLayer()
    {
        return 1;
    }
    public override void SetPlayerMenuStatusIcon(bool iconOn)
    {
    }

    /// <summary>
    /// Toggles this menu off through the root UI, moves the highlight out of the rows, then
    /// destroys the rows. The highlight must be moved first: it may be parented under a clone, and
    /// destroying that clone would destroy it too.
    /// </summary>
    private void ClosePopup()
    {
        ControllerHelper.rootUI.OnOrOffMenu(typeof(AdminToolsReasonForWarningsAndBansUI));

        selectedPlayerImage.SetActive(false);
        selectedPlayerImage.transform.SetParent(moreTab.transform.parent);

        ClearScrollList();
    }

    protected override void FindOwnComponents()
    {
        confirmButton = FindComponent<Button>("ConfirmButton");
        backButton = FindComponent<Button>("BackButton");
        topicText = FindComponent<TextMeshProUGUI>("HeaderText");

        // Template row. It is inactive between openings and is only activated while clones are
        // made.
        cloneableScrollElement = FindGameObject("ReasonForWarningsAndBansTab/Scroll View/Viewport/Content/CloneableElement");

        popupBG = FindComponent<RectTransform>("SettingsBG");
        bodyBG = FindComponent<RectTransform>("BodyBG");
        scrollView = FindComponent<RectTransform>("ReasonForWarningsAndBansTab");
        uiSpriteStorage = ControllerHelper.uiSpriteStorage;

        moreTab = FindGameObject("ReasonForWarningsAndBansTab");
        selectedPlayerImage = FindGameObject("ReasonForWarningsAndBansTab/ElementSelectedImage");
    }

    /// <summary>
    /// Must be called before the popup is shown. DoVisualRefresh reads displayWarnings to pick the
    /// list, and ConfirmButtonClicked uses caller to deliver the result.
    /// </summary>
    public static void SetReasonsUIValues(bool callerIsWarnings, GameObject caller)
    {
        displayWarnings = callerIsWarnings;
        callerMenu = caller;
    }


    private void PopulateScrollList()
    {
        // Activated so that the clones start active; it is deactivated again after the loop so the
        // template itself stays hidden.
        cloneableScrollElement.SetActive(true);

        Transform cloneableElementParent = cloneableScrollElement.transform.parent;
        // Rows alternate: the first keeps the template's colour, the second gets half alpha, and
        // so on. With nine reasons, rows 2, 4, 6 and 8 are faded.
        bool nextElementIsDark = true;

        string[] reasons;

        if (displayWarnings)
        {
            reasons = new string[warningReasons.Length];
            Array.Copy(warningReasons, reasons, warningReasons.Length);
        }
        else
        {
            reasons = new string[banReasons.Length];
            Array.Copy(banReasons, reasons, banReasons.Length);
        }
        for (int i = 0; i < reasons.Length; i++)
        {
            GameObject g = Instantiate(cloneableScrollElement);

            g.transform.SetParent(cloneableElementParent);
            // SetParent keeps world position by default, which can alter local scale; resetting to
            // the template's scale keeps every clone the same size.
            g.transform.localScale = cloneableScrollElement.transform.localScale;

            UpdateScrollElementData(g.transform, reasons[i], nextElementIsDark);

            nextElementIsDark = !nextElementIsDark;
        }
        cloneableScrollElement.SetActive(false);
    }

    /// <summary>
    /// Fills one cloned row. Its ReasonText child gets the reason, its Image alpha drops to 0.5
    /// when nextElementIsDark is false, and its name becomes 'Element;' plus the reason. A row
    /// without an Image keeps its colour.
    /// </summary>
    private void UpdateScrollElementData(Transform elementParent, string reasonString, bool nextElementIsDark)
    {
        elementParent.Find("ReasonText").GetComponent<TextMeshProUGUI>().text = reasonString;

        Image bg = elementParent.GetComponent<Image>();
        if (bg != null)
        {
            if (!nextElementIsDark)
            {
                Color c = bg.color;
                elementParent.GetComponent<Image>().color = new Color(c.r, c.g, c.b, 0.5f);
            }
        }

        //name the object for the callback
        elementParent.name = elementName + ";" + reasonString;
    }
    /// <summary>
    /// Destroys every child of the rows' parent whose name starts with 'Element'. Unity's Destroy
    /// takes effect after the current frame, so the child count and indices stay valid while the
    /// loop runs.
    /// </summary>
    private void ClearScrollList()
    {
        Transform cloneableElementParent = cloneableScrollElement.transform.parent;

        int childCount = cloneableElementParent.childCount;
        for (int i = 0; i < childCount; i++)
        {
            Transform child = cloneableElementParent.GetChild(i);
            if (child.name.StartsWith(elementName))
            {
                Destroy(child.gameObject);
            }
        }
    }

#endregion

#region Button Callbacks and Results
    public void ConfirmButtonClicked()
    {
        // Ignored while button presses aren't being handled, or before a row has been picked.
        if (!ShouldWeHandleButtonPress() || selectedReasonInfo == null)
        {
            return;
        }
        ControllerHelper.audioManager.PlayButtonClick();

        // Closing clears the rows but not selectedReasonInfo, which is still read below.
        ClosePopup();

        // With no caller stored, the popup just closes and the reason is dropped.
        if (callerMenu != null)
        {
            if (displayWarnings)
            {
                callerMenu.GetComponent<AdminToolsWarnPlayerUI>().WarnPlayersAndClosePopup(selectedReasonInfo);
            }
            else
            {
                // The ban path also passes a recommended duration text derived from the reason.
                callerMenu.GetComponent<AdminToolsBanPlayerFromGameUI>().SaveBanReasonAndShowTimeSlider(selectedReasonInfo, GetRecommendedBanTimeBasedOnReason(selectedReasonInfo));
            }
        }
    }
    public void NegativeButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }
        ControllerHelper.audioManager.PlayButtonClick();

        CloseByNegative();
    }
    private void CloseByNegative()
    {
        ClosePopup();
    }

    public override void HardwareBackButtonPressed()
    {
        NegativeButtonClicked();
    }

    /// <summary>
    /// Called by a row's button with the row itself as the argument. It shows the highlight, moves
    /// it onto the row and parents it there so it follows the row. It then takes the reason from
    /// the text after ';' in the name that UpdateScrollElementData set.
    /// </summary>
    public void ReasonSelected(GameObject reasonButton)
    {
        if (!selectedPlayerImage.activeSelf)
        {
            selectedPlayerImage.SetActive(true);
        }

        selectedPlayerImage.transform.position = reasonButton.transform.position;
        selectedPlayerImage.transform.SetParent(reasonButton.transform);

        string[] parts = reasonButton.name.Split(new char[] { ';' });

        // For example, a row named 'Element;Spamming' yields 'Spamming'.
        selectedReasonInfo = parts[1];
    }

    /// <summary>
    /// Maps a localized ban reason back to its untranslated key by its position in banReasons, then
    /// maps that key to a duration text. For example, banReasons[8] is the localized 'Hacking', so
    /// reasonKeys[8] picks '1 - 365 days'. Text not found in banReasons is compared raw with the
    /// keys, and anything unmatched gets '0 - 7 days'.
    /// </summary>
    private string GetRecommendedBanTimeBasedOnReason(string selectedReasonInfo)
    {
        string timeDuration = "0 - 7 days";

        string[] reasonKeys = { "Scamming", "Offensive Language", "Harrasment/Bullying", "Spamming",
        "Trading non-game Items", "Gambling", "Sexual Content", "Breaking the Game Rules", "Hacking" };
        int reasonIndex = Array.IndexOf(banReasons, selectedReasonInfo);

        switch (reasonIndex >= 0 ? reasonKeys[reasonIndex] : selectedReasonInfo)
        {
            case "Scamming":

                timeDuration = "3 - 24 hours";

                break;

            case "Offensive Language":

                timeDuration = "1 - 3 hours";

                break;

            case "Harrasment/Bullying":

                timeDuration = "6 - 24 hours";

                break;

            case "Spamming":

                timeDuration = "1 hour";

                break;

            case "Trading non-game Items":

                timeDuration = "3 - 24 hours";

                break;

            case "Gambling":

                timeDuration = "6 hours - 14 days";

                break;

            case "Sexual Content":

                timeDuration = "6 hours - 14 days";

                break;

            case "Breaking the Game Rules":

                timeDuration = "1 - 24 hours";

                break;

            case "Hacking":

                timeDuration = "1 - 365 days";

                break;

            default:

                timeDuration = "0 - 7 days";

                break;
        }
        return timeDuration;
    }

#endregion
#region Tweening

    protected override IEnumerator DoHideAnimation(bool doInstant = false)
    {
        // Waits one frame before starting the tween.
        yield return null;
        // The completion handler reaches this menu through the tween's context, which the
        // animation helper sets to this.
        Action<ITween<Vector3>> animDone = (tween) =>
        {
            // You need to cast context to proper component in order to access all of it's features.
            AdminToolsReasonForWarningsAndBansUI self = (AdminToolsReasonForWarningsAndBansUI)tween.context;
            self.HideCompleted();
        };
        AdminToolsWarnAndBanDetailsUIAnimation(hiddenScale, MenuTweenState.Hidden, doInstant, animDone);
    }

    protected override IEnumerator DoShowAnimation(bool doInstant = false)
    {
        yield return null;
        Action<ITween<Vector3>> animDone = (tween) =>
        {
            // You need to cast context to proper component in order to access all of it's features.
            AdminToolsReasonForWarningsAndBansUI self = (AdminToolsReasonForWarningsAndBansUI)tween.context;
            self.ShowCompleted();
        };
        AdminToolsWarnAndBanDetailsUIAnimation(visibleScale, MenuTweenState.Visible, doInstant, animDone);
    }

    /// <summary>
    /// With forced, stops any running tween and sets the scale and state at once, without calling
    /// doAfterTween. Otherwise it marks the menu as Tweening and starts a scale tween whose handler
    /// sets the final state.
    /// </summary>
    private void AdminToolsWarnAndBanDetailsUIAnimation(Vector3 newLocalScale, MenuTweenState newState,
                                     bool forced, Action<ITween<Vector3>> doAfterTween)
    {
        if (forced)
        {
            //just set it
            tweenState = newState;
            if (itemWarnAndBanReasonUITween != null)
            {
                itemWarnAndBanReasonUITween.stop(true);
            }
            transform.localScale = newLocalScale;
        }
        else
        {
            //start a tween to the new location
            tweenState = MenuTweenState.Tweening;
            itemWarnAndBanReasonUITween = transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements)
                .setContext(this)
                .setCompletionHandler(doAfterTween);

            itemWarnAndBanReasonUITween.start();
        }
    }
    private void ShowCompleted()
    {
        tweenState = MenuTweenState.Visible;
    }

    private void HideCompleted()
    {
        tweenState = MenuTweenState.Hidden;

        // Deactivated only after the shrink tween finishes, so the hide animation stays visible.
        gameObject.SetActive(false);
    }
#endregion
}
