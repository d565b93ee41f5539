/*
 * Shows a modal popup that scales in and out, with a header, a body and either one action button
 * or positive and negative buttons. Callers set its content through the static SetPopupValue
 * before opening it. DoVisualRefresh then copies that static state into the buttons and texts, and
 * the tweens scale the popup between hiddenScale and visibleScale. Update runs an optional
 * countdown that keeps the positive button disabled. Each button press runs its stored action once
 * and closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TMPro;
using Prime31.ZestKit;

public class BluePopupUI : BaseMenuUI {

	/// <summary>
	/// Popup settings are static: every instance shares them, and they last until the next
	/// SetPopupValue call.
	/// </summary>
	private static PopupMode popupMode = PopupMode.OkAndCancel;


	private static PopupEvent positiveButtonAction = null;
	private static PopupEvent negativeButtonAction = null;

	private static readonly Vector3 hiddenScale = globalHiddenScaleVector3;
	private static Vector3 visibleScale = Vector3.one;
	private static float scaleFactor = 1.0f;

	//tweeening componenty things
	private ITween<Vector3> popupTween;

	////////UI componenty things
	//default button sprite
	public Sprite disabledButtonSprite;

	//default text...
	private static string positiveButtonText;
	private static string negativeButtonText;
	private static string headerTextString;
	private static string bodyTextString;

	/// <summary>
	/// Seconds left before the positive button works; zero means no countdown.
	/// </summary>
	private static float okTimer = 0.0f;

	private static int blackVeilLayer = 0;

	//components
	private Button positiveButton;
	private Button negativeButton;
	private Button actionButton;
	private TextMeshProUGUI positiveText;
	private TextMeshProUGUI negativeText;
	private TextMeshProUGUI actionText;
	private TextMeshProUGUI headerText;
	private TextMeshProUGUI bodyText;



	protected override void FindOwnComponents ()
	{
		headerText = FindComponent<TextMeshProUGUI> ("HeaderText");
		bodyText = FindComponent<TextMeshProUGUI> ("BodyText");

		positiveButton = FindComponent<Button> ("PositiveButton");
		negativeButton = FindComponent<Button> ("NegativeButton");
		actionButton = FindComponent<Button> ("ActionButton");

		positiveText = FindComponent<TextMeshProUGUI> ("PositiveText");
		negativeText = FindComponent<TextMeshProUGUI> ("NegativeText");
		actionText = FindComponent<TextMeshProUGUI> ("ActionButtonText");
	}

	public void SetupForMainMenu()
	{
		visibleScale = Vector3.one;

		transform.localScale = hiddenScale;
		transform.localPosition = Vector3.zero;

		gameObject.SetActive (false);
	}

	protected override void SetupMenu (int width, int height)
	{
		// Factor 1.5 gives a visible scale of (1.5, 1.5, 1).
		scaleFactor = globalScaleFactor;
		visibleScale = new Vector3 (scaleFactor, scaleFactor, 1.0f);
	}

	private void Update()
	{
		// Counts down only while fully visible. For example, 2.3 seconds shows 3, then 2 and 1. At
		// zero the button is enabled, its sprite is swapped back and its label is restored.
		if (tweenState == MenuTweenState.Visible && okTimer > 0f) {
			if (positiveButton.enabled) {
				positiveButton.enabled = false;
				ToggleButtonSprite (positiveButton.image);
			}

			positiveText.text = Mathf.CeilToInt (okTimer).ToString ();
			okTimer -= Time.deltaTime;


			if (okTimer <= 0f) {

				if (!positiveButton.enabled) {
					positiveButton.enabled = true;
					ToggleButtonSprite (positiveButton.image);
				}

				okTimer = 0f;

				positiveText.text = positiveButtonText;
			}
		}
		
	}

	/// <summary>
	/// Swaps the sprites, so the field then holds the normal sprite. Calls must come in pairs for
	/// the button to look right.
	/// </summary>
	private void ToggleButtonSprite(Image currentImage)
	{
		Sprite tempSprite = disabledButtonSprite;
		disabledButtonSprite = currentImage.sprite;
		currentImage.sprite = tempSprite;
	}
		
	public override void DoVisualRefresh ()
	{
		transform.localScale = hiddenScale;

		// JustAction shows only the action button, labelled with the positive text. Both OK modes
		// show the positive and negative pair.
		if (popupMode == PopupMode.JustAction) {
			DisableButtons (new Button[]{ negativeButton, positiveButton });
			DisableTexts (new TextMeshProUGUI[]{ negativeText, positiveText });

			EnableButton (actionButton);
			EnableText (actionText);

			actionText.text = positiveButtonText;
		}
		else if (popupMode == PopupMode.OkAndCancel) {
			DisableButton (actionButton);
			DisableText (actionText);

			EnableButtons (new Button[]{ negativeButton, positiveButton });
			EnableTexts (new TextMeshProUGUI[]{ negativeText, positiveText });
			positiveText.text = positiveButtonText;
			negativeText.text = negativeButtonText;

		}else if(popupMode == PopupMode.OkAndCancelAndClose){
			DisableButton (actionButton);
			DisableText (actionText);

			EnableButtons (new Button[]{ negativeButton, positiveButton });
			EnableTexts (new TextMeshProUGUI[]{ negativeText, positiveText });
			positiveText.text = positiveButtonText;
			negativeText.text = negativeButtonText;
		}

		// A popup hidden mid-countdown leaves the button disabled. If the new settings have no
		// timer, the button is re-enabled here.
		if (okTimer <= 0f && !positiveButton.enabled) {
			positiveButton.enabled = true;
			ToggleButtonSprite (positiveButton.image);
		}

		bodyText.text = bodyTextString;
		headerText.text = headerTextString;
	}

	public override void SetPlayerMenuStatusIcon (bool iconOn)
	{
		base.SetPlayerMenuStatusIcon (iconOn);
	}

	public override bool DoesMenuNeedBlackVeil ()
	{
		return true;
	}

	public override int GetBlackVeilLayer ()
	{
		return blackVeilLayer;
	}

	/// <summary>
	/// Waits a frame, then tweens to hiddenScale. The completion handler gets the popup back from
	/// the tween context and deactivates it.
	/// </summary>
	protected override IEnumerator DoHideAnimation (bool doInstant = false)
	{
		yield return null;

		System.Action<ITween<Vector3>> lambda = ( tween ) => {
			BluePopupUI bpui = (BluePopupUI)tween.context;

			bpui.HideCompleted ();
		};

		PopupAnimation (hiddenScale, MenuTweenState.Hidden, false, lambda);
	}

	protected override IEnumerator DoShowAnimation (bool doInstant = false)
	{
		yield return null;

		System.Action<ITween<Vector3>> lambda = ( tween ) => {
			BluePopupUI bpui = (BluePopupUI)tween.context;

			bpui.ShowCompleted ();
		};

		PopupAnimation (visibleScale, MenuTweenState.Visible, false, lambda);
	}

	/// <summary>
	/// The forced branch stops any tween and snaps to the new scale; both callers here pass false
	/// and run a 0.25 second tween.
	/// </summary>
	private void PopupAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced,
		System.Action<ITween<Vector3>> doAfterTween)
	{
		if (forced) {
			tweenState = newState;
			if (popupTween != null)
				popupTween.stop (true);
			transform.localScale = newLocalScale;
		} else {
			tweenState = MenuTweenState.Tweening;
			popupTween = transform.ZKlocalScaleTo (newLocalScale, 0.25f)
				.setContext (this)
				.setCompletionHandler (doAfterTween);
			popupTween.start ();
		}
	}

	private void HideCompleted()
	{
		tweenState = MenuTweenState.Hidden;
		gameObject.SetActive (false); //save processing power
	}

	// Hides at once, ending a running tween first
	public void ForceHideMenu()
	{
		if (popupTween != null && popupTween.isRunning ()) {
			popupTween.stop (true, true);
		}
		HideCompleted ();
	}

	private void ShowCompleted()
	{
		tweenState = MenuTweenState.Visible;
	}

	/// <summary>
	/// JustClose is stored as JustAction, so only one button appears. A negative okTimer is
	/// clamped, e.g. -1 gives no countdown.
	/// </summary>
	public static void SetPopupValue(PopupMode mode, string topicText = "placeholder",
		string bodyText = "more placeholder", string positiveOrActionButtonText = "Ok",
		string negativeButtonText = "Cancel", PopupEvent positiveAction = null,
		PopupEvent negativeAction = null, float okTimer = 0.0f, int blackVeilLayer = 0)
	{
		popupMode = mode;

		//disable cancel if jsut close
		if (mode == PopupMode.JustClose) {
			popupMode = PopupMode.JustAction;
		}

		headerTextString = topicText;
		bodyTextString = bodyText;

		positiveButtonAction = positiveAction;
		negativeButtonAction = negativeAction;

		positiveButtonText = positiveOrActionButtonText;
		BluePopupUI.negativeButtonText = negativeButtonText;

		BluePopupUI.okTimer = Mathf.Max (0f, okTimer);

		BluePopupUI.blackVeilLayer = blackVeilLayer;
	}

	private void ClosePopup()
	{
		// Without an in-game root UI, closes through the main menu's general popup.
		if (ControllerHelper.rootUI != null) {
			ControllerHelper.rootUI.OnOrOffMenu (typeof(BluePopupUI));
		} else {
			MainMenuLogic mainMenu = FindObjectOfType<MainMenuLogic>();
			if (mainMenu != null) {
				mainMenu.HideGeneralPopup ();
			}
		}
	}

	public override void HardwareBackButtonPressed ()
	{
		//cancel
		if (negativeButtonAction != null || popupMode != PopupMode.JustAction) {
			NegativeButtonClicked ();
		} else {
			PositiveButtonClicked ();
		}
	}

	public void PositiveButtonClicked()
	{
		if (!ShouldWeHandleButtonPress()) {
			return;
		}

		ControllerHelper.audioManager.PlayButtonClick ();

		// Cleared after it runs, so it fires once; the popup closes either way.
		if (positiveButtonAction != null) {
			positiveButtonAction ();
			positiveButtonAction = null;
		}

		ClosePopup ();
	}

	public void NegativeButtonClicked()
	{
		if (!ShouldWeHandleButtonPress()) {
			return;
		}

		ControllerHelper.audioManager.PlayButtonClick ();

		if (negativeButtonAction != null) {
			negativeButtonAction ();

			negativeButtonAction = null;
		}

		ClosePopup ();
	}
}
