/*
 * Shows an admin popup with the details of one player report and offers actions to mark it
 * resolved or warp to where it happened or where the reported player is now. A caller first passes
 * the raw report string to SetReportInfoUIValues, which reorders its fields into a shared static
 * list; DoVisualRefresh then builds one scroll row per shown field from a hidden template. The
 * button handlers read that list and, on closing, clear it together with the kept raw string. Show
 * and hide are animated by scaling the transform between a hidden scale and the global menu scale.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;

public class AdminToolsReportExtraInfoUI : BaseMenuUI
{
    private static readonly Vector3 hiddenScale = globalHiddenScaleVector3;
    /// <summary>
    /// Replaced in SetupMenu by the global menu scale factor on X and Y; Z stays 1.
    /// </summary>
    private Vector3 visibleScale = Vector3.one;

    private static readonly string elementName = "Element";
    private static List<string> reportInfoList = new List<string>(); // Static cause we need to keep the reportInfoList in case the report UI is opened again
    private static string reportDataToKeep = String.Empty; // same reason as reportInfoList

    private GameObject cloneableScrollElement;
    private GameObject markResolvedButtonsImage, markResolvedButtonsText;

    /// <summary>
    /// Kept so an instant show or hide can stop a scale tween that is still running.
    /// </summary>
    private ITween<Vector3> itemAdminReportInfoUITween;

    protected override void SetupMenu(int width, int height)
    {
        visibleScale = new Vector3(globalScaleFactorForMenus, globalScaleFactorForMenus, 1f);
        transform.localScale = hiddenScale;
    }

    public override void DoVisualRefresh()
    {
        transform.localScale = hiddenScale;
        // Slot 8 holds the resolver text, so a non-empty value means the report is already
        // resolved and the resolve button is hidden; ClosePopup turns it back on for the next
        // report.
        if (reportInfoList[8] != String.Empty)
        {
            markResolvedButtonsImage.SetActive(false);
            markResolvedButtonsText.SetActive(false);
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

    private void ClosePopup()
    {
        markResolvedButtonsImage.SetActive(true);
        markResolvedButtonsText.SetActive(true);
        ControllerHelper.rootUI.OnOrOffMenu(typeof(AdminToolsReportExtraInfoUI));
        // Clearing after the menu toggle removes the rows built in PopulateScrollList, so
        // reopening does not stack a second set.
        ClearScrollList();
    }

    #region Setup

    protected override void FindOwnComponents()
    {
        markResolvedButtonsImage = this.FindGameObject("MarkResolvedButton");
        markResolvedButtonsText = this.FindGameObject("MarkResolvedButtonText");
        cloneableScrollElement = this.FindGameObject("ReportInfoTab/Scroll View/Viewport/Content/CloneableElement");
    }

    /// <summary>
    /// The input must hold at least nine ';'-separated fields or the indexing throws. Slots are
    /// filled by appending, so the list must be empty first, which ClearStaticDataAfterButtonPress
    /// ensures. Example of the mapping: raw field 8 becomes slot 0 (reported player), raw field 0
    /// becomes slot 3 (location) and raw field 7 becomes slot 8 (resolver).
    /// </summary>
    public static void SetReportInfoUIValues(string value)
    {
        reportDataToKeep = value;

        string[] currentReportInfo = value.Split(';');
        reportInfoList.Add(currentReportInfo[8]);
        reportInfoList.Add(currentReportInfo[1]);
        reportInfoList.Add(currentReportInfo[2]);
        reportInfoList.Add(currentReportInfo[0]);
        reportInfoList.Add(currentReportInfo[4]);
        reportInfoList.Add(currentReportInfo[3]);
        reportInfoList.Add(currentReportInfo[5]);
        reportInfoList.Add(currentReportInfo[6]);
        reportInfoList.Add(currentReportInfo[7]);
        
        // An empty reported message is shown as "No message" rather than a blank row.
        if (reportInfoList[2] == String.Empty)
        {
            reportInfoList[2] = "No message";
        }

        // Both message slots are cut to their first 44 characters, so a 60-character message shows
        // only characters 0 to 43.
        if (reportInfoList[2].Length > 44)
        {
            reportInfoList[2] = reportInfoList[2].Substring(0, 44);
        }
        
        if (reportInfoList[5].Length > 44)
        {
            reportInfoList[5] = reportInfoList[5].Substring(0, 44);
        }
    }
    #endregion

    /// <summary>
    /// The template is switched on only while cloning so each copy starts active, and is switched
    /// off again at the end so the template itself never shows.
    /// </summary>
    private void PopulateScrollList()
    {
        cloneableScrollElement.SetActive(true);
        Transform scrollContentTransform = cloneableScrollElement.transform.parent;

        GameObject go = Instantiate(cloneableScrollElement);
        go.transform.SetParent(scrollContentTransform);
        go.transform.localScale = cloneableScrollElement.transform.localScale;

        string infoTextToSet = reportInfoList[8]; // Resolved by
        if (infoTextToSet == String.Empty)
        {
            infoTextToSet = "Open";
        }
        else
        {
            // A resolved entry must contain a '*'; the part before it goes on the first line after
            // "Resolved: " and the part after it on the second line.
            string[] yikesLol = infoTextToSet.Split('*');
            infoTextToSet = "Resolved: " + yikesLol[0] + "\n" + yikesLol[1];
        }
        
        // The status row is built first and passed true, so it keeps its full alpha.
        UpdateScrollElementData(go.transform, 8, infoTextToSet, true);       
        
        
        bool nextElementIsDark = false;
        // With nine slots this loop runs for i from 0 to 5, showing six rows. Slots 6 and 7 are
        // used only as arguments when marking the report resolved, and slot 8 is already shown as
        // the status row.
        for (int i = 0; i < reportInfoList.Count - 3; i++)
        {
            GameObject goElement = Instantiate(cloneableScrollElement);
            goElement.transform.SetParent(scrollContentTransform);
            goElement.transform.localScale = cloneableScrollElement.transform.localScale;

            UpdateScrollElementData(goElement.transform, i, reportInfoList[i], nextElementIsDark);

            // Rows alternate starting with false: i = 0 gets half alpha, i = 1 keeps full alpha, i
            // = 2 half again, and so on.
            nextElementIsDark = !nextElementIsDark;
        }
        cloneableScrollElement.SetActive(false);
    }

    private void UpdateScrollElementData(Transform elementParent, int headerIndex, string infoText, bool nextElementIsDark)
    {
        // Indices 6 and 7 have no label, so such a row would keep the template's header text.
        if (headerIndex == 0)
        {
            elementParent.Find("HeaderText").GetComponent<TextMeshProUGUI>().text = "Reported:";
        }
        else if (headerIndex == 1)
        {
            elementParent.Find("HeaderText").GetComponent<TextMeshProUGUI>().text = "Reason:";
        }
        else if (headerIndex == 2)
        {
            elementParent.Find("HeaderText").GetComponent<TextMeshProUGUI>().text = "Reported's Message:";
        }
        else if (headerIndex == 3)
        {
            elementParent.Find("HeaderText").GetComponent<TextMeshProUGUI>().text = "Location:";
        }
        else if (headerIndex == 4)
        {
            elementParent.Find("HeaderText").GetComponent<TextMeshProUGUI>().text = "Reporter:";
        }
        else if (headerIndex == 5)
        {
            elementParent.Find("HeaderText").GetComponent<TextMeshProUGUI>().text = "Reporter's Message:";
        }
        else if(headerIndex == 8)
        {
            elementParent.Find("HeaderText").GetComponent<TextMeshProUGUI>().text = "Status:";
        }

        elementParent.Find("InfoText").GetComponent<TextMeshProUGUI>().text = infoText;

        Image image = elementParent.GetComponent<Image>();
        // A row that is not marked dark gets its own colour with alpha 0.5, giving the striped
        // look.
        if (image != null && !nextElementIsDark)
        {
            Color colorToSet = image.color;
            elementParent.GetComponent<Image>().color = new Color(colorToSet.r, colorToSet.g, colorToSet.b, 0.5f);
        }
        // The "Element" prefix is what ClearScrollList uses to recognise rows to destroy, and the
        // template's own name lacks that prefix.
        elementParent.name = elementName + ";" + infoText;
    }

    private void ClearScrollList()
    {
        Transform scrollContentTransform = cloneableScrollElement.transform.parent;
        int childCount = scrollContentTransform.childCount;
        // The count is read once up front; Unity's Destroy takes effect later, so the children
        // stay in place and the indexes stay valid during the loop.
        for (int i = 0; i < childCount; i++)
        {
            Transform child = scrollContentTransform.GetChild(i);
            if (child.name.StartsWith(elementName))
            {
                Destroy(child.gameObject);
            }
        }
    }

    #region ButtonClicked

    public void MarkAsResolvedButtonClicked()
    {
        // An already resolved report ignores the click before any sound or message is sent.
        if (reportInfoList[8] != String.Empty)
        {
            return;
        }

        if (!ShouldWeHandleButtonPress()) return;

        ControllerHelper.audioManager.PlayButtonClick();
        // Slots 6 and 7 hold raw fields 5 and 6 of the report string.
        OutgoingMessages.MarkReportAsResolvedByAdmin(reportInfoList[6],  reportInfoList[7]);
        CloseByNegative();
    }

    public void WarpToReportLocation()
    {
        // Slot 3 is the report's location. If it equals the current world, no warp happens and a
        // notice is anchored to this popup, which is found by its clone name.
        if (reportInfoList[3].Equals(NetworkClient.currentWorld))
        {
            // Warning notification about it begin the same world only if the admin panel is open
            GameObject adminPanelToAcceessTransform = GameObject.Find("AdminToolsReportExtraInfoUI(Clone)");
            if (adminPanelToAcceessTransform != null)
            {
                ControllerHelper.notificationController.MakeUINotification(NotificationController.NotificationType.ReportLocationIsInSameWorld, adminPanelToAcceessTransform.transform);
            }
            return;
        }
        
        // Check if the report location is in the menu or unknown
        if (reportInfoList[3].Equals(NetStrings.LocationMenu) || 
            reportInfoList[3].Equals(NetStrings.LocationNone) || 
            reportInfoList[3].Equals(String.Empty)) return;

        // The raw report with a trailing "~" is copied out before CloseByNegative empties
        // reportDataToKeep, so it is still available after the world change.
        StaticPlayer.reportToKeep = reportDataToKeep + "~";
        SceneLoader.CheckIfWeCanGoFromWorldToWorld(reportInfoList[3], String.Empty, JoiningTheOtherPlayerFailed, false, null);
        CloseByNegative();
    }
    
    public void WarpToReportedPlayerLocation()
    {
        StaticPlayer.reportToKeep = reportDataToKeep + "~";
        // The answer to the query arrives through this callback. CloseByNegative sets it back to
        // null, so closing the popup drops it.
        ControllerHelper.networkClient.playerLocationUpdate = ActualWarpNowThatWeHavePlayerLocation;
        OutgoingMessages.QueryPlayerLocationByAdmin(reportInfoList[0]);
    }

    private void ActualWarpNowThatWeHavePlayerLocation (string pLocation)
    {
        // Error is used here only as the "no blocking case" value: if no branch below replaces it,
        // the warp goes ahead.
        NotificationController.NotificationType notificationType = NotificationController.NotificationType.Error;
        // Check if the reported player is in the menu or shop
        if (pLocation.Equals(NetStrings.LocationMenu) || pLocation.Equals(NetStrings.LocationShop))
        {
            notificationType = NotificationController.NotificationType.ReportedPlayerIsInMenus;
        }
        else if (pLocation.Equals(NetStrings.LocationNone) || pLocation.Equals(String.Empty))
        {
            notificationType = NotificationController.NotificationType.ReportedPlayerIsOffline;
        }
        else if (pLocation.Equals(NetworkClient.currentWorld))
        {
            notificationType = NotificationController.NotificationType.ReportedPlayerIsInSameWorld;
        }
        
        GameObject adminPanelToAcceessTransform = GameObject.Find("AdminToolsReportExtraInfoUI(Clone)");
        if (notificationType != NotificationController.NotificationType.Error)
        {
            if (adminPanelToAcceessTransform != null)
            {
                ControllerHelper.notificationController.MakeUINotification(notificationType, adminPanelToAcceessTransform.transform);
            }
            return;
        }
        
        // Warp to the fleeing players world
        SceneLoader.CheckIfWeCanGoFromWorldToWorld(pLocation, String.Empty, JoiningTheOtherPlayerFailed, false, null);
        CloseByNegative();
    }

    private void JoiningTheOtherPlayerFailed(WorldJoinResult worldJoinResult)
    {
        // Resets the player, hides the loading screen and reports the join result at the player's
        // current map point.
        ControllerHelper.worldController.player.ResetPlayer();
        LoadingScreenController.HideLoading();
        ControllerHelper.notificationController.MakeNotification(worldJoinResult, ControllerHelper.worldController.player.currentPlayerMapPoint);
    }

    public void NegativeButtonClicked()
    {
        if (!ShouldWeHandleButtonPress()) return;

        ControllerHelper.audioManager.PlayButtonClick();
        CloseByNegative();
    }

    private void CloseByNegative()
    {
        ClosePopup();
        // Clears any location callback still pending from WarpToReportedPlayerLocation.
        ControllerHelper.networkClient.playerLocationUpdate = null;
        ClearStaticDataAfterButtonPress();
    }
    #endregion
    public override void HardwareBackButtonPressed()
    {
        NegativeButtonClicked();
    }

    private void ClearStaticDataAfterButtonPress()
    {
        // Emptying the list lets the next SetReportInfoUIValues call fill slots 0 to 8 again from
        // scratch.
        reportInfoList.Clear();
        reportDataToKeep = String.Empty;
    }

    #region Tweening

    protected override IEnumerator DoHideAnimation(bool doInstant = false)
    {
        // Each animation waits one frame before it starts.
        yield return null;
        Action<ITween<Vector3>> hideComplete = tween =>
        {
            // The tween's context is this popup, set in AdminToolsReportInfoAnimation, so the cast
            // gets back the instance that started the hide.
            var self = (AdminToolsReportExtraInfoUI) tween.context;
            self.HideCompleted();
        };
        AdminToolsReportInfoAnimation(hiddenScale, MenuTweenState.Hidden, doInstant, hideComplete);
    }
    
    protected override IEnumerator DoShowAnimation(bool doInstant = false)
    {
        yield return null;
        Action<ITween<Vector3>> showComplete = tween =>
        {
            var self = (AdminToolsReportExtraInfoUI) tween.context;
            self.ShowCompleted();
        };
        AdminToolsReportInfoAnimation(visibleScale, MenuTweenState.Visible, doInstant, showComplete);
    }
    
    private void AdminToolsReportInfoAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced,
        Action<ITween<Vector3>> doAfterTween)
    {
        // On the instant path the state and scale are set directly, and the completion handler
        // passed in is not called, so HideCompleted does not run here.
        if (forced)
        {
            tweenState = newState;

            if (itemAdminReportInfoUITween != null) itemAdminReportInfoUITween.stop(true, false);

            transform.localScale = newLocalScale;
        }
        else
        {
            tweenState = MenuTweenState.Tweening;

            // On the animated path the state stays Tweening until the completion handler calls
            // ShowCompleted or HideCompleted.
            itemAdminReportInfoUITween = transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements)
                .setContext(this)
                .setCompletionHandler(doAfterTween);
            itemAdminReportInfoUITween.start();
        }
    }
    
    private void ShowCompleted()
    {
        tweenState = MenuTweenState.Visible;
    }
    
    private void HideCompleted()
    {
        tweenState = MenuTweenState.Hidden;
        // The popup is switched off only after the hide animation has finished.
        this.gameObject.SetActive(false);
    }

    #endregion
    
}
