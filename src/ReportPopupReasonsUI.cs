/*
 * Shows a popup that lists report reasons as buttons. A caller first stores the reported player's
 * details and the veil layer in static fields through SetReasonsUIValues, and DoVisualRefresh then
 * builds one row per reason by cloning a template row. Picking a reason adds it to the stored
 * info, hands that info to ReportPopupUI and swaps to that menu. The back and negative buttons
 * close the popup instead. Both paths remove the cloned rows and clear the shared info, and show
 * and hide run a scale tween or an instant snap.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;
using TMPro;

public class ReportPopupReasonsUI : BaseMenuUI
{
	private static readonly Vector3 hiddenScale = globalHiddenScaleVector3;
	private Vector3 visibleScale = Vector3.one;
	private Button backButton;
	private static int screenWidth = 0;
	private static int screenHeight = 0;
	private RectTransform popupBG;
	private RectTransform bodyBG;
	private RectTransform scrollView;
	private TextMeshProUGUI topicText;
	private GameObject cloneableScrollElement;
	/// <summary>
	/// Static so SetReasonsUIValues can set it before the menu is shown; it is returned for this
	/// popup's veil and passed on to ReportPopupUI.
	/// </summary>
	private static int blackVeilLayer = 0;
	private static readonly string elementName = "Element";
	public Sprite bgSpriteDark;
	public Sprite bgSpriteLight;
	private UISpriteStorage uiSpriteStorage;
	private ITween<Vector3> reportReasonTween;
	/// <summary>
	/// Static struct shared by all instances: filled by SetReasonsUIValues, given a reason on
	/// click, and cleared on every exit path.
	/// </summary>
	private static ReportPopupUI.ReportInfo info;

	/// <summary>
	/// Each instance translates these when it is created; their order sets the row order and the
	/// dark/light alternation.
	/// </summary>
	private string[] reportReasons = {  TextManager.GetText("Scamming"),
										TextManager.GetText("Offensive Language"),
                                        TextManager.GetText("Harrasment/Bullying"),
										TextManager.GetText("Spamming"),
                                        TextManager.GetText("Trading non-game Items"),
										TextManager.GetText("Gambling"),
                                        TextManager.GetText("Sexual Content"),
                                        TextManager.GetText("Breaking the Game Rules"),
										TextManager.GetText("Hacking Suspicion")};

	#region Setup

	protected override void SetupMenu(int width, int height)
	{
		screenWidth = width;
		screenHeight = height;
		visibleScale = new Vector3(globalScaleFactor, globalScaleFactor, 1f);
		transform.localScale = hiddenScale;
	}

	public override void DoVisualRefresh()
	{
		// Reset to hidden so the show animation always grows from the hidden scale.
		transform.localScale = hiddenScale;
		topicText.text = TextManager.GetText("Report Reason");
		// Adds new rows on every refresh; the close and reason paths remove them, so reopening
		// does not stack duplicates.
		PopulateScrollList();
	}

	public override bool DoesMenuNeedBlackVeil()
	{
		return true;
	}

	public override int GetBlackVeilLayer()
	{
		return blackVeilLayer;
	}

	public override void SetPlayerMenuStatusIcon(bool iconOn)
	{
		return;
	}

	private void ClosePopup()
	{
		ControllerHelper.rootUI.OnOrOffMenu(typeof(ReportPopupReasonsUI));
		ClearScrollList();
		info.Clear();
	}

	protected override void FindOwnComponents()
	{
		backButton = this.FindComponent<Button>("BackButton");
		topicText = this.FindComponent<TextMeshProUGUI>("HeaderText");

		cloneableScrollElement = this.FindGameObject("BodyBG/ReportReasonsList/Scroll View/Viewport/Content/CloneableElement");

		popupBG = this.FindComponent<RectTransform>("ReasonsBG");
		bodyBG = this.FindComponent<RectTransform>("BodyBG");

		scrollView = this.FindComponent<RectTransform>("BodyBG/ReportReasonsList");


	}

	public static void SetReasonsUIValues(string playerID, string playerName, string message, string world, bool fromChat, int blackVeilLayer = 0)
	{
		info.playerID = playerID;
		info.playerName = playerName;
		info.message = message;
		info.worldOrGlobal = world;
		info.fromChat = fromChat;
		// Qualified with the class name because the parameter has the same name as the static
		// field.
		ReportPopupReasonsUI.blackVeilLayer = blackVeilLayer;
	}

	#endregion
	#region Scroll List

	private void PopulateScrollList()
	{
		// The template is active during cloning so the clones are active too, then it is
		// deactivated so it never shows as a row.
		cloneableScrollElement.SetActive(true);

		Transform parentTrans = cloneableScrollElement.transform.parent;
		// Alternates starting with dark: with the nine reasons, rows 0, 2, 4, 6 and 8 are dark and
		// the rest are light.
		bool nextElementIsDark = true;


		for (int i = 0; i < reportReasons.Length; i++)
		{
			GameObject newMessageElement = Instantiate(cloneableScrollElement);
			newMessageElement.transform.SetParent(parentTrans);
			// Reparenting keeps the world transform, so the template's local scale is copied back
			// to match the other rows.
			newMessageElement.transform.localScale = cloneableScrollElement.transform.localScale;
			UpdateScrollElementData(newMessageElement.transform, reportReasons[i], nextElementIsDark);
			nextElementIsDark = !nextElementIsDark;
		}
		cloneableScrollElement.SetActive(false);
	}
	private void UpdateScrollElementData(Transform elementParent, string reasonString, bool nextElementIsDark)
	{

		string reason = reasonString;
		elementParent.FindChild("Button").GetComponentInChildren<TextMeshProUGUI>().text = reason;

		Image thisImage = elementParent.GetComponent<Image>();
		if (thisImage != null)
		{
			elementParent.GetComponent<Image>().sprite = nextElementIsDark ? bgSpriteDark : bgSpriteLight;
		}

		// The "Element;" prefix is what ClearScrollList matches; the template's own name does not
		// start with it, so the template survives clearing.
		elementParent.name = elementName + ";" + reason;
	}

	private void ClearScrollList()
	{
		Transform parentTrans = cloneableScrollElement.transform.parent;
		int childCount = parentTrans.childCount;
		// Destroy is deferred to the end of the frame, so child indices stay valid while this loop
		// runs.
		for (int i = 0; i < childCount; i++)
		{
			Transform child = parentTrans.GetChild(i);
			if (child.name.StartsWith(elementName))
			{
				Destroy(child.gameObject);
			}
		}
	}

	public void ReasonButtonClicked(TextMeshProUGUI reason)
	{
		if (!ShouldWeHandleButtonPress())
		{
			return;
		}
		ControllerHelper.audioManager.PlayButtonClick();
		// The reason is the button label's text, so the translated string is what gets stored.
		info.reason = reason.text;
		// ReportInfo is a struct passed by value, so clearing info below leaves ReportPopupUI's
		// copy intact.
		ReportPopupUI.SetReportedPlayerInfo(info, blackVeilLayer);
		ClearScrollList();
		info.Clear();
		ControllerHelper.rootUI.SwapToMenu(typeof(ReportPopupReasonsUI), typeof(ReportPopupUI), false);
    }
	#endregion

	#region Button Clicks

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

	#endregion
	#region Animations

	protected override IEnumerator DoHideAnimation(bool doInstant = false)
	{
		yield return null;

		System.Action<ITween<Vector3>> example1 = delegate (ITween<Vector3> tween)
		{
			ReportPopupReasonsUI rpp = (ReportPopupReasonsUI)tween.context;
			rpp.HideCompleted();
		};

		ReportPopupReasonsUIAnimation(hiddenScale, MenuTweenState.Hidden, doInstant, example1);
	}

	protected override IEnumerator DoShowAnimation(bool doInstant = false)
	{
		yield return null;

		System.Action<ITween<Vector3>> example1 = delegate (ITween<Vector3> tween)
		{
			ReportPopupReasonsUI rpp = (ReportPopupReasonsUI)tween.context;
			rpp.ShowCompleted();
		};

		ReportPopupReasonsUIAnimation(visibleScale, MenuTweenState.Visible, doInstant, example1);
	}

	/// <summary>
	/// When forced, any running tween is stopped and the scale is set at once. Otherwise it tweens
	/// over tweenTimeForElements with this popup as context, so the handler can call back into it.
	/// </summary>
	private void ReportPopupReasonsUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, System.Action<ITween<Vector3>> doAfterTween)
	{
		if (forced)
		{
			tweenState = newState;
			if (reportReasonTween != null)
			{
				reportReasonTween.stop(true);
			}
			transform.localScale = newLocalScale;
		}
		else
		{
			tweenState = MenuTweenState.Tweening;
			reportReasonTween = transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).setContext(this).setCompletionHandler(doAfterTween);
			reportReasonTween.start();
		}
	}
	private void ShowCompleted()
	{
		tweenState = MenuTweenState.Visible;
	}

	private void HideCompleted()
	{
		tweenState = MenuTweenState.Hidden;
		// The popup is deactivated only after the hide tween finishes, so the shrink stays
		// visible.
		gameObject.SetActive(false);
	}


	#endregion

}
