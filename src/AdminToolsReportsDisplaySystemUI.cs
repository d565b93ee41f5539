/*
 * Drives an admin menu that asks the server for player reports and lists them in a scroll view.
 * Nine reason checkboxes set flags in reasonsSelected, and a slider sets a time window in minutes.
 * GetReportsButtonClicked sends both to the server and registers
 * CreateReportElementsAfterServerResponse as the network reply callback. The reply string is then
 * parsed by PopulateScrollList into cloned rows. Each row keeps its raw report text in its
 * GameObject name, so a click can hand that report to AdminToolsReportExtraInfoUI. Show and hide
 * work by tweening the local scale between hiddenScale and visibleScale.
 */
using Prime31.ZestKit;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AdminToolsReportsDisplaySystemUI : BaseMenuUI
{
    private static readonly Vector3 hiddenScale = globalHiddenScaleVector3;
    private static readonly string elementName = "Element";
    private const int MINS_IN_AN_HOUR = 60;

    /// <summary>
    /// Replaced in SetupMenu by the global menu scale factor on x and y, with z kept at 1; the show
    /// tween scales towards this value.
    /// </summary>
    private Vector3 visibleScale = Vector3.one;

    /// <summary>
    /// Hidden template row whose parent is the scroll content. Its name does not start with
    /// elementName, so ClearScrollList never destroys it.
    /// </summary>
    private GameObject cloneableScrollElement;
    private UISpriteStorage uiSpriteStorage;
    private ITween<Vector3> itemAdminGetReportsUITween;

    private RectTransform checkBoxScamming;
    private RectTransform checkBoxOffensiveLanguage;
    private RectTransform checkBoxBullying;
    private RectTransform checkBoxSpamming;
    private RectTransform checkBoxTradingNon;
    private RectTransform checkBoxGambling;
    private RectTransform checkBoxSexualContent;
    private RectTransform checkBoxBreakingGameRules;
    private RectTransform checkBoxHackingSuspicion;

    private TextMeshProUGUI timeHeaderText;
    /// <summary>
    /// Length of the report query window, always held in minutes; GetTimeFromSlider multiplies hour
    /// values by 60 before storing them.
    /// </summary>
    private int timeForReports = 5;
    /// <summary>
    /// One 0/1 flag per reason checkbox. The index order must match MakeReasonsString, the
    /// *ButtonPressed handlers and ClearStaticDataAfterButtonPress.
    /// </summary>
    private int[] reasonsSelected = new int[9];
    /// <summary>
    /// Set while a query is in flight, so repeated clicks do not send a second request or overwrite
    /// the callback.
    /// </summary>
    private bool loading;
    
    private GameObject loadingRingObj;
    private GameObject moreTab;
    /// <summary>
    /// Highlight shown over the chosen row. It is parented to that row, so ClearScrollList moves it
    /// away before rows are destroyed.
    /// </summary>
    private GameObject selectedReportImage;

    protected override void SetupMenu(int width, int height)
    {
        visibleScale = new Vector3(globalScaleFactorForMenus, globalScaleFactorForMenus, 1);
        transform.localScale = hiddenScale;
        selectedReportImage.SetActive(false);
        cloneableScrollElement.SetActive(false);
        loadingRingObj.SetActive(false);

        // Rebuilds the list from the cached report string when one is kept;
        // CreateReportElementsAfterServerResponse empties that cache once a fresh reply arrives.
        if (StaticPlayer.reportToKeep != string.Empty)
        {
            PopulateScrollList(StaticPlayer.reportToKeep);
        }

        loading = false;
    }

    public override void DoVisualRefresh()
    {
        // Starts hidden so that the show tween scales up from hiddenScale; clearing loading lets a
        // new query be sent after a refresh.
        transform.localScale = hiddenScale;
        loading = false;
    }

    public override bool DoesMenuNeedBlackVeil()
    {
        return true;
    }

    public override int GetBlackVeilLayer()
    {
        return 1;
    }

    private void ClosePopup()
    {
        // Clearing the network callback after toggling the menu means a reply that arrives late
        // cannot fill the closed list. Hiding the ring also ends the RotatingThingy loop.
        ControllerHelper.rootUI.OnOrOffMenu(typeof(AdminToolsReportsDisplaySystemUI));
        ControllerHelper.networkClient.playerReportsUpdate = null;
        loading = false;
        loadingRingObj.SetActive(false);
        ClearScrollList();
    }

    protected override void FindOwnComponents()
    {
        cloneableScrollElement   = FindGameObject("ReportsTab/Scroll View/Viewport/Content/CloneableElement");
        uiSpriteStorage          = ControllerHelper.uiSpriteStorage;
        loadingRingObj           = FindGameObject("LoadingRingObject");

        checkBoxScamming         = FindComponent<RectTransform>("MoreTab/Viewport/Content/CheckBoxScamming");
        checkBoxOffensiveLanguage = FindComponent<RectTransform>("MoreTab/Viewport/Content/CheckBoxOffensiveLanguage");
        checkBoxBullying         = FindComponent<RectTransform>("MoreTab/Viewport/Content/CheckBoxBullying");
        checkBoxSpamming         = FindComponent<RectTransform>("MoreTab/Viewport/Content/CheckBoxSpamming");
        checkBoxTradingNon       = FindComponent<RectTransform>("MoreTab/Viewport/Content/CheckBoxTradingNon");
        checkBoxGambling         = FindComponent<RectTransform>("MoreTab/Viewport/Content/CheckBoxGambling");
        checkBoxSexualContent    = FindComponent<RectTransform>("MoreTab/Viewport/Content/CheckBoxSexualContent");
        checkBoxBreakingGameRules = FindComponent<RectTransform>("MoreTab/Viewport/Content/CheckBoxBreakingRules");
        checkBoxHackingSuspicion = FindComponent<RectTransform>("MoreTab/Viewport/Content/CheckBoxHacking");

        timeHeaderText           = FindComponent<TextMeshProUGUI>("TimeHeaderText");
        moreTab                  = FindGameObject("MoreTab");
        selectedReportImage      = FindGameObject("ReportsTab/ElementSelectedImage");
    }

    //§Type#   ;Reason#        ;Message#   ;Leader#   ;Reported.Leaders#  ;Date#      ;Hidden#  ;Logged#    ;Reported
    private void PopulateScrollList(string reportsString)
    {
        // Old rows go first. The template is switched on so that Instantiate produces active
        // clones, and it is switched off again at the end.
        ClearScrollList();
        cloneableScrollElement.SetActive(true);
        Transform contentObj = cloneableScrollElement.transform.parent;
        bool oddNumber = true;

        if (reportsString != string.Empty)
        {
            string[] stringSeparators = new string[] { "~" };
            // Reports are separated by "~". The loop starts at Length - 2, so the last piece is
            // skipped and rows are built newest-last-first. Example: "a~b~" splits into
            // ["a","b",""], so i runs 1 then 0 and the rows show b, then a.
            string[] reportsArray = reportsString.Split(stringSeparators, System.StringSplitOptions.None);
            string[] segregatedReport;

            for (int i = reportsArray.Length - 2; 0 <= i; i--)
            {
                GameObject reportScrollElement = Instantiate(cloneableScrollElement);
                // SetParent keeps the world transform by default, which can change localScale;
                // copying the template's localScale afterwards restores the row size.
                reportScrollElement.transform.SetParent(contentObj);
                reportScrollElement.transform.localScale = cloneableScrollElement.transform.localScale;

                string singleReport = reportsArray[i];
                string[] stringSeparator = new string[] { ";" };
                // Fields are ";"-separated. Index 1 is shown as the reason, 2 as the message and 8
                // as the name, while 7 only decides the name colour.
                segregatedReport = singleReport.Split(stringSeparator, System.StringSplitOptions.None);

                TextMeshProUGUI additionalInfoReason = reportScrollElement.transform.Find("AdditionalInfoReason").GetComponent<TextMeshProUGUI>();
                TextMeshProUGUI additionalInfoReportedName = reportScrollElement.transform.Find("AdditionalInfoReportedName").GetComponent<TextMeshProUGUI>();
                TextMeshProUGUI additionalInfoMessage = reportScrollElement.transform.Find("AdditionalInfoMessage").GetComponent<TextMeshProUGUI>();

                if (segregatedReport[2] != string.Empty)
                {
                    // Messages longer than 44 characters are cut to exactly 44.
                    if (segregatedReport[2].Length > 44)
                    {
                        segregatedReport[2] = segregatedReport[2].Substring(0, 44);
                    }
                    additionalInfoMessage.text = segregatedReport[2];
                }
                else
                {
                    additionalInfoMessage.text = "No message.";
                }

                if (segregatedReport[7] != string.Empty)
                {
                    // When field 7 is non-empty, the name is wrapped in a TextMeshPro rich-text
                    // colour tag.
                    additionalInfoReportedName.text = "<#62FF4DFF>" + segregatedReport[8] + "</color>";
                }
                else
                {
                    additionalInfoReportedName.text = segregatedReport[8];
                }
                additionalInfoReason.text = segregatedReport[1];
                // Reasons over 19 characters become their first 16 plus "...", which keeps them at
                // 19. Example: a 25-character reason shows as 16 characters and "...".
                if (additionalInfoReason.text.Length > 19)
                {
                    additionalInfoReason.text = additionalInfoReason.text.Substring(0, 16);
                    additionalInfoReason.text += "...";
                }

                Image imageBack = reportScrollElement.transform.GetComponent<Image>();
                // Every second row, starting with the second, gets its background alpha set to 0.5
                // to stripe the list; oddNumber flips after each row.
                if (imageBack != null && !oddNumber)
                {
                    Color tempColor = imageBack.color;
                    reportScrollElement.transform.GetComponent<Image>().color = new Color(tempColor.r, tempColor.g, tempColor.b, 0.5f);
                }
                // Stores "Element~" plus the raw report in the name. ReportElementClicked splits
                // on "~" and reads index 1, and ClearScrollList matches the "Element" prefix.
                reportScrollElement.transform.name = elementName + "~"+reportsArray[i];
                oddNumber = !oddNumber;
            }
        }
        else
        {
            // With an empty reply, one placeholder row is named exactly elementName.
            // ReportElementClicked ignores it, and ClearScrollList still removes it.
            GameObject reportScrollElement = Instantiate(cloneableScrollElement);
            reportScrollElement.transform.SetParent(contentObj);
            reportScrollElement.transform.localScale = cloneableScrollElement.transform.localScale;

            TextMeshProUGUI additionalInfoReason = reportScrollElement.transform.Find("AdditionalInfoReason").GetComponent<TextMeshProUGUI>();
            TextMeshProUGUI additionalInfoReportedName = reportScrollElement.transform.Find("AdditionalInfoReportedName").GetComponent<TextMeshProUGUI>();
            TextMeshProUGUI additionalInfoMessage = reportScrollElement.transform.Find("AdditionalInfoMessage").GetComponent<TextMeshProUGUI>();

            additionalInfoReason.text = string.Empty;
            additionalInfoReportedName.text = string.Empty;
            additionalInfoMessage.text = "No reports found." ;
            reportScrollElement.transform.name = elementName;
        }
        selectedReportImage.SetActive(false);
        cloneableScrollElement.SetActive(false);
    }

    private void ClearScrollList()
    {
        // The highlight may be a child of a row about to be destroyed, so it is moved under the
        // MoreTab's parent to survive.
        selectedReportImage.transform.SetParent(moreTab.transform.parent);
        Transform contentObj = cloneableScrollElement.transform.parent;
        int childCount = contentObj.childCount;
        // Destroy is deferred to the end of the frame, so childCount and the indices stay stable
        // while this loop runs.
        for (int i = 0; i < childCount; i++)
        {
            Transform child = contentObj.GetChild(i);
            if (child.name.StartsWith(elementName))
            {
                Destroy(child.gameObject);
            }
        }
    }

    public void GetReportsButtonClicked() 
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }
        ControllerHelper.audioManager.PlayButtonClick();
        // Only one query at a time. A click while one is pending shows a CanNotAccessNow
        // notification anchored at the loading ring.
        if (!loading)
        {
            loading = true;
            // The callback is set before the query is sent, so the reply has a handler; ClosePopup
            // clears it again.
            ControllerHelper.networkClient.playerReportsUpdate = CreateReportElementsAfterServerResponse;
            // The reasons string may be empty when no checkbox is set.
            OutgoingMessages.QueryReportsByAdmin(timeForReports, MakeReasonsString());
            loadingRingObj.SetActive(true);
            StartCoroutine(RotatingThingy());
        }
        else
        {
            ControllerHelper.notificationController.MakeUINotification(NotificationController.NotificationType.CanNotAccessNow, this.loadingRingObj.transform);
        }
    }

    private IEnumerator RotatingThingy()
    {
        // Spins the ring at 190 degrees per second clockwise, one step per frame, until something
        // deactivates it: the server reply or ClosePopup.
        while (loadingRingObj.activeSelf)
        {
            loadingRingObj.transform.Rotate(0f, 0f, -190f * Time.deltaTime);
            yield return null;
        }
    }

    public void ReportElementClicked(GameObject reportInfo)
    {
        // The placeholder row is named exactly elementName and has no report to show, so it only
        // plays the click sound.
        if (reportInfo.name != elementName)
        {
            if (!selectedReportImage.activeSelf)
            {
                selectedReportImage.SetActive(true);
            }
            selectedReportImage.transform.position = reportInfo.transform.position;
            // Parenting the highlight to the row makes it scroll with that row; ClearScrollList
            // detaches it again.
            selectedReportImage.transform.SetParent(reportInfo.transform);

            string[] reportOnly = reportInfo.name.Split(new string[] { "~" }, System.StringSplitOptions.None);

            // Index 1 holds the whole raw report, because report text has already been split on
            // "~" and cannot contain it.
            AdminToolsReportExtraInfoUI.SetReportInfoUIValues(reportOnly[1]);
            ControllerHelper.rootUI.OnOrOffMenu(typeof(AdminToolsReportExtraInfoUI));
        }
        ControllerHelper.audioManager.PlayButtonClick();
    }

    void CreateReportElementsAfterServerResponse(string reportString) 
    {
        // Clearing loading first lets the admin query again as soon as a reply lands, even an
        // empty one.
        loading = false;
        string serverReportString = reportString;

        if (StaticPlayer.reportToKeep != string.Empty)
        {
            StaticPlayer.reportToKeep = string.Empty;
        }

        loadingRingObj.SetActive(false);
        PopulateScrollList(serverReportString);
    }

    public void SetTimeButtonClicked()
    {
        // Hands this menu's GameObject to the slider menu; the slider reports back through
        // GetTimeFromSlider.
        SliderUIForReportTime.SetReportSliderValues(gameObject, 1);
        ControllerHelper.rootUI.OnOrOffMenu(typeof(SliderUIForReportTime));
    }

    public void GetTimeFromSlider(int duration, bool inMinutes)
    {
        string timeType = " mins";
        timeForReports = duration;

        if (!inMinutes)
        {
            timeForReports *= MINS_IN_AN_HOUR;
            timeType = " hours";
        }

        timeHeaderText.text = "Time:\n" + duration + timeType;
        // Changing the time also starts a new query at once, unless one is already loading.
        GetReportsButtonClicked();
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
        // Closing also resets every reason flag and checkbox sprite, so the next opening starts
        // with no reasons selected.
        ClearStaticDataAfterButtonPress();
    }

    private void ClearStaticDataAfterButtonPress()
    {
        for (int i = 0; i < reasonsSelected.Length; i++)
        {
            reasonsSelected[i] = 0;
        }
        SwapBreakingRulesButtonToOnOrOff(false);
        SwapBullyingButtonToOnOrOff(false);
        SwapGamblingButtonToOnOrOff(false);
        SwapHackingSuspicionButtonToOnOrOff(false);
        SwapOffensiveLanguageButtonToOnOrOff(false);
        SwapScammingButtonToOnOrOff(false);
        SwapSexualContentButtonToOnOrOff(false);
        SwapSpammingButtonToOnOrOff(false);
        SwapTradingNonButtonToOnOrOff(false);
        selectedReportImage.SetActive(false);
    }

    public override void HardwareBackButtonPressed()
    {
        // The hardware back button goes through the same guarded path as the close button.
        NegativeButtonClicked();
    }

    private string MakeReasonsString()
    {
        // Builds a list of selected reason labels, each ending in ";", in index order. Example:
        // flags 0 and 5 set give "Scamming;Gambling;".
        string reasonsString = string.Empty;

       if(reasonsSelected[0] == 1)
        {
            reasonsString += "Scamming;";
        }
        if (reasonsSelected[1] == 1)
        {
           reasonsString += "Offensive Language;";
        }
        if (reasonsSelected[2] == 1)
        {
            reasonsString += "Harassment/Bullying;";
        }
        if (reasonsSelected[3] == 1)
        {
            reasonsString += "Spamming;";
        }
        if (reasonsSelected[4] == 1)
        {
            reasonsString += "Trading non-game Items;";
        }
        if (reasonsSelected[5] == 1)
        {
            reasonsString += "Gambling;";
        }
        if (reasonsSelected[6] == 1)
        {
            reasonsString += "Sexual Content;";
        }
        if (reasonsSelected[7] == 1)
        {
            reasonsString += "Breaking the Game Rules;";
        }
        if (reasonsSelected[8] == 1)
        {
            reasonsString += "Hacking Suspicion;";
        }
        return reasonsString;
    }

    public void ScammingButtonPressed()
    {
        // isOn holds the state before the press, so !isOn is the new state passed to the sprite
        // swap. Example: a flag of 0 becomes 1, isOn stays false, and the checked sprite is shown.
        bool isOn = false;
        if (reasonsSelected[0] == 0)
        {
            reasonsSelected[0] = 1;
        }
        else
        {
            isOn = true;
            reasonsSelected[0] = 0;
        }
        SwapScammingButtonToOnOrOff(!isOn);
        Debug.Log("ScammingButtonPressed");
    }

    public void OffensiveLanguageButtonPressed()
    {
        bool isOn = false;
        if (reasonsSelected[1] == 0)
        {
            reasonsSelected[1] = 1;
        }
        else
        {
            isOn = true;
            reasonsSelected[1] = 0;
        }
        SwapOffensiveLanguageButtonToOnOrOff(!isOn);
        Debug.Log("OffensiveLanguageButtonPressed");
    }

    public void BullyingButtonPressed()
    {
        bool isOn = false;
        if (reasonsSelected[2] == 0)
        {
            reasonsSelected[2] = 1;
        }
        else
        {
            isOn = true;
            reasonsSelected[2] = 0;
        }
        SwapBullyingButtonToOnOrOff(!isOn);
        Debug.Log("BullyingButtonPressed");
    }

    public void SpammingButtonPressed()
    {
        bool isOn = false;
        if (reasonsSelected[3] == 0)
        {
            reasonsSelected[3] = 1;
        }
        else
        {
            isOn = true;
            reasonsSelected[3] = 0;
        }
        SwapSpammingButtonToOnOrOff(!isOn);
        Debug.Log("SpammingButtonPressed");
    }

    public void TradingNonGameItemsButtonPressed()
    {
        bool isOn = false;
        if (reasonsSelected[4] == 0)
        {
            reasonsSelected[4] = 1;
        }
        else
        {
            isOn = true;
            reasonsSelected[4] = 0;
        }
        SwapTradingNonButtonToOnOrOff(!isOn);
        Debug.Log("TradingNonGameItemsButtonPressed");
    }

    public void GamblingButtonPressed()
    {
        bool isOn = false;
        if (reasonsSelected[5] == 0)
        {
            reasonsSelected[5] = 1;
        }
        else
        {
            isOn = true;
            reasonsSelected[5] = 0;
        }
        SwapGamblingButtonToOnOrOff(!isOn);
        Debug.Log("GamblingButtonPressed");
    }

    public void SexualContentButtonPressed()
    {
        bool isOn = false;
        if (reasonsSelected[6] == 0)
        {
            reasonsSelected[6] = 1;
        }
        else
        {
            isOn = true;
            reasonsSelected[6] = 0;
        }
        SwapSexualContentButtonToOnOrOff(!isOn);
        Debug.Log("SexualContentButtonPress");
    }

    public void BreakingRulesButtonPressed()
    {
        bool isOn = false;
        if (reasonsSelected[7] == 0)
        {
            reasonsSelected[7] = 1;
        }
        else
        {
            isOn = true;
            reasonsSelected[7] = 0;
        }
        SwapBreakingRulesButtonToOnOrOff(!isOn);
        Debug.Log("BreakingRulesButtonPressed");
    }

    public void HackingSuspButtonPressed()
    {
        bool isOn = false;
        if (reasonsSelected[8] == 0)
        {
            reasonsSelected[8] = 1;
        }
        else
        {
            isOn = true;
            reasonsSelected[8] = 0;
        }
        SwapHackingSuspicionButtonToOnOrOff(!isOn);
        Debug.Log("HackingSuspButtonPressed");
    }

    private void SwapScammingButtonToOnOrOff(bool isOn)
    {
        // Without sprite storage, the flag still changes but the checkbox picture does not; the
        // same holds for each Swap method below.
        if (uiSpriteStorage != null)
        {
            checkBoxScamming.GetComponent<Image>().sprite = uiSpriteStorage.GetToggleIcon(isOn);
        }
    }

    private void SwapOffensiveLanguageButtonToOnOrOff(bool isOn)
    {
        if (uiSpriteStorage != null)
        {
            checkBoxOffensiveLanguage.GetComponent<Image>().sprite = uiSpriteStorage.GetToggleIcon(isOn);
        }
    }

    private void SwapBullyingButtonToOnOrOff(bool isOn)
    {
        if (uiSpriteStorage != null)
        {
            checkBoxBullying.GetComponent<Image>().sprite = uiSpriteStorage.GetToggleIcon(isOn);
        }
    }

    private void SwapSpammingButtonToOnOrOff(bool isOn)
    {
        if (uiSpriteStorage != null)
        {
            checkBoxSpamming.GetComponent<Image>().sprite = uiSpriteStorage.GetToggleIcon(isOn);
        }
    }
    private void SwapTradingNonButtonToOnOrOff(bool isOn)
    {
        if (uiSpriteStorage != null)
        {
            checkBoxTradingNon.GetComponent<Image>().sprite = uiSpriteStorage.GetToggleIcon(isOn);
        }
    }

    private void SwapGamblingButtonToOnOrOff(bool isOn)
    {
        if (uiSpriteStorage != null)
        {
            checkBoxGambling.GetComponent<Image>().sprite = uiSpriteStorage.GetToggleIcon(isOn);
        }
    }

    private void SwapSexualContentButtonToOnOrOff(bool isOn)
    {
        if (uiSpriteStorage != null)
        {
            checkBoxSexualContent.GetComponent<Image>().sprite = uiSpriteStorage.GetToggleIcon(isOn);
        }
    }

    private void SwapBreakingRulesButtonToOnOrOff(bool isOn)
    {
        if (uiSpriteStorage != null)
        {
            checkBoxBreakingGameRules.GetComponent<Image>().sprite = uiSpriteStorage.GetToggleIcon(isOn);
        }
    }

    private void SwapHackingSuspicionButtonToOnOrOff(bool isOn)
    {
        if (uiSpriteStorage != null)
        {
            checkBoxHackingSuspicion.GetComponent<Image>().sprite = uiSpriteStorage.GetToggleIcon(isOn);
        }
    }

    protected override IEnumerator DoHideAnimation(bool doInstant = false)
    {
        // Waits one frame before tweening. The completion handler gets this instance back through
        // the tween context instead of capturing it.
        yield return null;
        System.Action<ITween<Vector3>> doAfterTween = delegate (ITween<Vector3> tween)
        {
            AdminToolsReportsDisplaySystemUI aTReportsUI = (AdminToolsReportsDisplaySystemUI)tween.context;
            aTReportsUI.HideCompleted();
        };

        AdminToolsReportsUIAnimation(hiddenScale, MenuTweenState.Hidden, doInstant, doAfterTween);
    }

    protected override IEnumerator DoShowAnimation(bool doInstant = false)
    {
        yield return null;
        System.Action<ITween<Vector3>> doAfterTween = delegate (ITween<Vector3> tween)
        {
            AdminToolsReportsDisplaySystemUI aTReportsUI = (AdminToolsReportsDisplaySystemUI)tween.context;
            aTReportsUI.ShowCompleted();
        };

        AdminToolsReportsUIAnimation(visibleScale, MenuTweenState.Visible, doInstant, doAfterTween);
    }

    void AdminToolsReportsUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, System.Action<ITween<Vector3>> doAfterTween)
    {
        // A forced change stops any running tween, sets the scale and state at once, and never
        // runs doAfterTween, so ShowCompleted or HideCompleted are not called on this path.
        if (forced)
        {
            tweenState = newState;
            if (itemAdminGetReportsUITween != null)
            {
                itemAdminGetReportsUITween.stop(true, false);
            }

            transform.localScale = newLocalScale;
        }
        else
        {
            tweenState = MenuTweenState.Tweening;
            // Tween state stays Tweening until the completion handler sets Visible or Hidden.
            itemAdminGetReportsUITween = transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).setContext(this).setCompletionHandler(doAfterTween);
            itemAdminGetReportsUITween.start();
        }
    }

    private void ShowCompleted()
    {
        tweenState = MenuTweenState.Visible;
    }

    private void HideCompleted()
    {
        tweenState = MenuTweenState.Hidden;
        // The menu is only deactivated once a non-forced hide tween has finished.
        gameObject.SetActive(false);
    }
}
