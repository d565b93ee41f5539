/*
 * Shows a scrollable list of ban or warning records in a window with a black veil. A caller stores
 * the records and two flags with SetBanAndWarnInfoUIValues. DoVisualRefresh then picks the header
 * and clones a template row for each record. Closing with the negative or back button toggles the
 * menu off, destroys the cloned rows and clears the stored list. Show and hide scale the window in
 * a ZestKit tween, or snap at once when doInstant is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;


public class AdminToolsBanAndWarningInfoUI : BaseMenuUI
{
    private Button backButton;
	private TMPro.TextMeshProUGUI topicText;
	private GameObject cloneableScrollElement;
	private Prime31.ZestKit.ITween<Vector3> itemAdminBanInfoUITween;


	private static int screenWidth = 0;
	private static int screenHeight = 0;
	private static readonly Vector3 hiddenScale = BaseMenuUI.globalHiddenScaleVector3;
	private Vector3 visibleScale = Vector3.one;


    private static readonly string elementName = "Element";
    /// <summary>
    /// Held by reference: SetBanAndWarnInfoUIValues stores the caller's list itself, so the Clear
    /// on close empties that list too.
    /// </summary>
    private static List<BanAndWarningInfo> banAndWarningInfoList = new List<BanAndWarningInfo>();
	private static bool isBanInfo = false;
	/// <summary>
	/// When true, each row's name is prefixed with "By: "; when false, with "To: ".
	/// </summary>
	private static bool isReceived = false;

	//-----------------------------------------------------------------------
	// SETUP
	//-----------------------------------------------------------------------

	protected override void SetupMenu(int width, int height)
	{
		screenWidth = width;
		screenHeight = height;
		visibleScale = new Vector3(globalScaleFactorForMenus, globalScaleFactorForMenus, 1f);
		transform.localScale = hiddenScale;
	}


	public override void DoVisualRefresh()
	{
		// Starts hidden so DoShowAnimation can tween it up. isBanInfo chooses the header text.
		transform.localScale = hiddenScale;

		if (isBanInfo == true)
		{
			topicText.text = TextManager.GetText("Ban Details");
		}
		else
		{
			topicText.text = TextManager.GetText("Warning Details");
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
		ControllerHelper.rootUI.OnOrOffMenu(typeof(AdminToolsBanAndWarningInfoUI));
        ClearScrollList();
	}

	protected override void FindOwnComponents()
	{
        backButton = FindComponent<Button>("BackButton");
		topicText = FindComponent<TMPro.TextMeshProUGUI>("HeaderText");
		// Template row. It is kept inactive and cloned once per record.
		cloneableScrollElement = FindGameObject("BanAndWarningInfoTab/Scroll View/Viewport/Content/CloneableElement");
	}

	public static void SetBanAndWarnInfoUIValues(bool callerWantsBans, List<BanAndWarningInfo> banAndWarningInfoList, bool received)
	{
		AdminToolsBanAndWarningInfoUI.banAndWarningInfoList = banAndWarningInfoList;
		isBanInfo = callerWantsBans;
		isReceived = received;
	}


	private void PopulateScrollList()
	{
		// The template is enabled only while cloning so each clone starts active, then it is
		// disabled again.
		cloneableScrollElement.SetActive(true);
		Transform cloneablesParent = cloneableScrollElement.transform.parent;

		bool nextElementIsDark = true;

		for (int i = 0; i < banAndWarningInfoList.Count; i++)
		{
			GameObject entryOption = Instantiate(cloneableScrollElement);
			entryOption.transform.SetParent(cloneablesParent);
			// SetParent keeps the world transform by default, so the local scale is reset to the
			// template's.
			entryOption.transform.localScale = cloneableScrollElement.transform.localScale;

			UpdateScrollElementData(entryOption.transform, banAndWarningInfoList[i].reason, banAndWarningInfoList[i].byWho, banAndWarningInfoList[i].howLongAgo, nextElementIsDark);

			// Rows alternate starting dark. For three records, the first and third keep their
			// colour and the second gets alpha 0.5.
			nextElementIsDark = !nextElementIsDark;
		}

		cloneableScrollElement.SetActive(false);
	}

	private void UpdateScrollElementData(Transform elementParent, string reason, string byWho, string dateAgo, bool nextElementIsDark)
	{
		elementParent.Find("ReasonText").GetComponent<TMPro.TextMeshProUGUI>().text = reason;
		elementParent.Find("DaysAgoText").GetComponent<TMPro.TextMeshProUGUI>().text = dateAgo;
		string wording = "By: ";
		if (isReceived == false)
		{
			wording = "To: ";
		}
		// The label is wrapped in a TextMeshPro white colour tag, and the name that follows keeps
		// the row's own colour.
		elementParent.Find("ByWhoNameText").GetComponent<TMPro.TextMeshProUGUI>().text = "<#ffffff>" + wording +  "</color>" + byWho;

		Image bg = elementParent.GetComponent<Image>();
		if (bg != null && nextElementIsDark == false)
		{
			Color oldColor = bg.color;
			elementParent.GetComponent<Image>().color = new Color(oldColor.r, oldColor.g, oldColor.b, 0.5f);
		}

		// The "Element;" prefix lets ClearScrollList find the clones. The template's own name does
		// not start with it, so the template survives.
		elementParent.name = elementName + ";" + dateAgo;
	}


    private void ClearScrollList()
    {
        Transform cloneablesParent = cloneableScrollElement.transform.parent;
        int childCount = cloneablesParent.childCount;

        // Unity's Destroy takes effect at the end of the frame, so child indices stay stable while
        // looping over the original count.
        for (int i = 0; i < childCount; i++)
        {
            Transform child = cloneablesParent.GetChild(i);
            if (child.name.StartsWith(elementName) == true)
            {
                Destroy(child.gameObject);
            }
        }
    }

    public void NegativeButtonClicked()
	{
		if (ShouldWeHandleButtonPress() == false)
		{
			return;
		}

		ControllerHelper.audioManager.PlayButtonClick();

		CloseByNegative();
	}

	private void CloseByNegative()
    {
		ClosePopup();
		ClearStaticDataAfterButtonPress();
    }

    public override void HardwareBackButtonPressed()
	{
		NegativeButtonClicked();
	}

	private void ClearStaticDataAfterButtonPress()
	{
		banAndWarningInfoList.Clear();
	}




	//-----------------------------------------------------------------------
	// ANIMATION AND TWEEN
	//-----------------------------------------------------------------------

	protected override IEnumerator DoHideAnimation(bool doInstant = false)
	{
		yield return null;

		Action<Prime31.ZestKit.ITween<Vector3>> doAfterTween = (tween) =>
		{
			AdminToolsBanAndWarningInfoUI thisMenu = (AdminToolsBanAndWarningInfoUI)tween.context;
			thisMenu.HideCompleted();
		};

		AdminToolsBanAndWarnInfoAnimation(hiddenScale, MenuTweenState.Hidden, doInstant, doAfterTween);

	}

	protected override IEnumerator DoShowAnimation(bool doInstant = false)
	{
		yield return null;

		Action<Prime31.ZestKit.ITween<Vector3>> doAfterTween = (tween) =>
		{
			AdminToolsBanAndWarningInfoUI thisMenu = (AdminToolsBanAndWarningInfoUI)tween.context;
			thisMenu.ShowCompleted();
		};

		AdminToolsBanAndWarnInfoAnimation(visibleScale, MenuTweenState.Visible, doInstant, doAfterTween);
	}


	/// <summary>
	/// When forced, scale and state are set at once with no completion call. Otherwise the state
	/// stays Tweening until the handler runs.
	/// </summary>
	private void AdminToolsBanAndWarnInfoAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<Prime31.ZestKit.ITween<Vector3>> doAfterTween)
	{
		if (forced)
		{
			tweenState = newState;
			if (itemAdminBanInfoUITween != null)
			{
				itemAdminBanInfoUITween.stop(true);
			}
			transform.localScale = newLocalScale;
		}
		else
		{
			tweenState = MenuTweenState.Tweening;

			itemAdminBanInfoUITween = transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).setContext(this).setCompletionHandler(doAfterTween);
			itemAdminBanInfoUITween.start();
		}
	}
		
	private void ShowCompleted()
	{
		tweenState = MenuTweenState.Visible;
	}

	private void HideCompleted()
	{
		tweenState = MenuTweenState.Hidden;
		// Deactivates the menu once the scale-down tween has finished.
		gameObject.SetActive(false);
	}
}
