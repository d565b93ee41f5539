/*
 * Shows a popup for one familiar from the player's inventory: its name, race, age, level pips,
 * food progress and a feed button. SetFamiliarInfoUIValues stores the familiar's key and item in
 * static fields before the menu is shown. DoVisualRefresh fills every label through UpdateAllInfo.
 * A feed press sends a message, and FamiliarFed later passes in the updated item and starts a
 * small state machine driven by animationCyclePlaying, which Update advances. The stages run from
 * a progress bar fill, to a pip flying along a curved path on level-up, to a pulsing pip whose
 * tween completion refreshes the screen. Hiding clears the static data again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TMPro;
using Prime31.ZestKit;

public class FamiliarInfoUI : BaseMenuUI
{
	private static string headerText = "Familiar Info";

	/// <summary>
	/// Format strings filled by string.Format; the extra spaces in the race and age strings line
	/// their values up with each other.
	/// </summary>
	private static string defaultNameText = "Name: {0}";
	private static string defaultRaceText = "Race:   {0}";
	private static string defaultAgeText = "Age:    {0}";
	private static string defaultEatsText = "Eats: {0}";
	private static string defaultProgressText = "{0} / {1}";
	private static string defaultYouHaveText = "(you have: {0})";

	public Sprite emptyLevelIndicatorSprite;
	public Sprite filledLevelIndicatorSprite;
	public Sprite feedButtonEnabledSprite;
	public Sprite feedButtonDisabledSprite;

	private TextMeshProUGUI headerLabel;
	private Image familiarMainImage;
	private Image plusIcon;
	private TMP_InputField nameInput;
	private TextMeshProUGUI nameLabel;
	private TextMeshProUGUI raceLabel;
	private TextMeshProUGUI ageLabel;

	private TextMeshProUGUI eatsLabel;
	private Progressbar foodProgressBar;
	private TextMeshProUGUI foodProgressLabel;
	private Button feedButton;
	private Image foodTypeImage;
	private TextMeshProUGUI youHaveLabel;
	private TextMeshProUGUI additionalInfoLabel;

	private Image[] levelIndicators;
	private Image flyingLevelIndicator;

	/// <summary>
	/// Static so they can be set before the menu instance shows; ClearData resets them when the
	/// hide animation finishes.
	/// </summary>
	private static PlayerData.InventoryKey familiarIk;
	private static InventoryIFamiliar familiarDataClass;

	private ITween<Vector3> scaleUITween;

	private static readonly Vector3 hiddenScale = globalHiddenScaleVector3;
	/// <summary>
	/// Overwritten in SetupMenu with globalScaleFactor on x and y, so the show animation grows the
	/// menu to the scaled size.
	/// </summary>
	private static Vector3 visibleScale = Vector3.one;

	private Familiars.FamiliarData familiarData;
	private FamiliarRenderingForUI familiarRendererForUI;

	private ITween<Vector3> levelUpAnimationTween;
	private const float progressBarAnimationDuration = 0.25f;
	private const float levelUpAnimationDuration = 0.25f;
	private const float levelUpAnimationScale = 1.35f;

	/// <summary>
	/// Progress fill state set by FamiliarFed: the timer counts down from
	/// progressBarAnimationDuration, OldMaxFoodEaten is the food needed for the level before
	/// feeding, and NextValue is the food eaten after this feeding.
	/// </summary>
	private float progressBarAnimationTimer;
	private float progressBarAnimationOldMaxFoodEaten;
	private float progressBarAnimationNextValue;

	private const float flyAnimationDuration = 0.75f;
	private float flyAnimTimer;
	private Image levelUpIndicatorToFlyTo;
	private Vector3 flyAnimStartPos;
	private Vector3 flyAnimEndPos;
	/// <summary>
	/// Peak sideways and upward offset of the flying pip, reached halfway through the flight and
	/// scaled like the rest of the UI.
	/// </summary>
	private readonly Vector3 flyAnimBend = new Vector3(170f, 100f, 0f) * globalScaleFactor;

	/// <summary>
	/// Animation stage: 0 idle, 3 just fed (bar filling), 2 pip flying, 1 level-up pulse running.
	/// Update only acts on 3 and 2, and stage 1 ends in the pulse tween's completion handler.
	/// </summary>
	private byte animationCyclePlaying;

	protected override void FindOwnComponents ()
	{
		headerLabel = FindComponent<TextMeshProUGUI> (transform, "HeaderLabel");

		familiarMainImage = FindComponent<Image> (transform, "FamiliarMainImageBG/FamiliarMainImage");
		plusIcon = FindComponent<Image> (transform, "FamiliarMainImageBG/PlusIcon");
		nameInput = FindComponent<TMP_InputField> (transform, "NameInput");
		nameLabel = FindComponent<TextMeshProUGUI> (transform, "NameLabel");
		raceLabel = FindComponent<TextMeshProUGUI> (transform, "RaceLabel");
		ageLabel = FindComponent<TextMeshProUGUI> (transform, "AgeLabel");

		eatsLabel = FindComponent<TextMeshProUGUI> (transform, "EatsLabel");

		// One pip per familiar level, and the container must have at least that many children,
		// since GetChild throws on an out-of-range index.
		levelIndicators = new Image[ConfigData.familiarMaxLevel];

		RectTransform levelIndicatorContainerTransform = FindComponent<RectTransform> (transform, "LevelTextBG/LevelIndicatorContainer");
		for (int i = 0; i < levelIndicators.Length; i++) {
			levelIndicators [i] = levelIndicatorContainerTransform.GetChild (i).GetComponent<Image> ();
		}

		flyingLevelIndicator = FindComponent<Image> (transform, "FlyingLevelIndicator");

		foodProgressBar = FindComponent<Progressbar> (transform, "Progress");
		foodProgressLabel = FindComponent<TextMeshProUGUI> (transform, "FoodProgressLabel");
		feedButton = FindComponent<Button> (transform, "FeedButton");
		foodTypeImage = FindComponent<Image> (transform, "FeedButton/FoodTypeImage");
		youHaveLabel = FindComponent<TextMeshProUGUI> (transform, "YouHaveLabel");
		additionalInfoLabel = FindComponent<TextMeshProUGUI> (transform, "AdditionalInfoLabel");
	}

	protected override void SetupMenu (int width, int height)
	{
		float localScaleFactor = globalScaleFactor;
		visibleScale = new Vector3 (localScaleFactor, localScaleFactor, 1f);

		// Setup the Familiar rendering class to display an animated familiar.
		if (ControllerHelper.worldController != null) {
			// The renderer sits far off-screen at (-1000, -1000) and draws into familiarMainImage;
			// PlayFamiliarAnimationForUI later reinitialises its animations with the real familiar
			// type.
			familiarRendererForUI = ControllerHelper.worldController.CreateFamiliarRenderingForUI (FamiliarType.Gremlin1A, new Vector3(-1000f, -1000f, 0f));

			if (familiarRendererForUI != null) {
				familiarRendererForUI.image = familiarMainImage;
				familiarRendererForUI.Activate ();
			}
		}

		// Cancels the menu's own scale, then doubles once if the result is under half the maximum,
		// or halves until it is at most the maximum. Example with a maximum of 1: a factor of 0.5
		// gives 2, which halves to 1, while a factor of 4 gives 0.25, which doubles to 0.5.
		familiarMainImage.rectTransform.localScale = (Vector3.one / localScaleFactor);

		if (familiarMainImage.rectTransform.localScale.x < (maxFamiliarAnimatedImageScale / 2f)) {
			familiarMainImage.rectTransform.localScale *= 2f;
		} else {
			while (familiarMainImage.rectTransform.localScale.x > maxFamiliarAnimatedImageScale) {
				familiarMainImage.rectTransform.localScale /= 2f;
			}
		}
	}

	// Draw the UI.
	public override void DoVisualRefresh ()
	{
		gameObject.SetActive (true);
		// The menu starts at the hidden scale so that the show tween grows it from there.
		transform.localScale = hiddenScale;

		headerLabel.text = headerText;
		nameInput.text = string.Empty;
		nameLabel.text = string.Format (defaultNameText, string.Empty);

		UpdateAllInfo ();

		if(familiarRendererForUI != null)
			familiarRendererForUI.Activate ();
		
		// Drops any animation stage left over from a previous display.
		animationCyclePlaying = 0;
	}

	private void Update()
	{
		if (animationCyclePlaying > 1) {
			progressBarAnimationTimer -= Time.deltaTime;

			if (progressBarAnimationTimer > 0f) {
				// Moves the bar from NextValue - 1 up to NextValue over the duration. Example:
				// NextValue 3, max 5, timer 0.125 gives (3 - 1 + 0.5) / 5 = 0.5.
				foodProgressBar.SetProgress (
					(progressBarAnimationNextValue - 1f + 1f * ((progressBarAnimationDuration - progressBarAnimationTimer) / progressBarAnimationDuration))
					/ progressBarAnimationOldMaxFoodEaten
				);
			} else {
				foodProgressBar.SetProgress (progressBarAnimationNextValue / progressBarAnimationOldMaxFoodEaten);

				// Both values come from integers, so equality reliably means this feeding filled
				// the level; otherwise the cycle ends at 0.
				if (progressBarAnimationNextValue == progressBarAnimationOldMaxFoodEaten) {
					// Runs only on the first frame after the bar fill (stage 3), then drops to
					// stage 2 so the flight is not set up again.
					if (animationCyclePlaying > 2) {
						// familiarDataClass is the item stored by FamiliarFed, so its level is
						// read after the feeding and the index points at the newly earned pip.
						levelUpIndicatorToFlyTo = levelIndicators [familiarDataClass.GetLevel () - 1];
						// The flight starts at the right end of the bar: half its width, scaled by
						// globalScaleFactor, to the right of its centre.
						flyingLevelIndicator.rectTransform.position = foodProgressBar.transform.position + (new Vector3 (foodProgressBar.GetComponent<RectTransform> ().sizeDelta.x / 2f * globalScaleFactor, 0f));
						flyingLevelIndicator.rectTransform.localRotation = Quaternion.Euler (Vector3.zero);
						flyingLevelIndicator.gameObject.SetActive (true);

						flyAnimStartPos = flyingLevelIndicator.rectTransform.position;
						flyAnimEndPos = levelUpIndicatorToFlyTo.rectTransform.position;
						flyAnimTimer = flyAnimationDuration;

						animationCyclePlaying = 2;
					}

					if (flyAnimTimer > 0f) {
						float flyPercentNormalized = 1f - (flyAnimTimer / flyAnimationDuration);
						Vector3 lerped = Vector3.Lerp (flyAnimStartPos, flyAnimEndPos, flyPercentNormalized);

						// The sine is 0 at both ends and 1 halfway, so the path leaves and lands
						// exactly on the lerp endpoints. At 0.5 the full flyAnimBend offset is
						// added.
						lerped.x += flyAnimBend.x * Mathf.Sin (Mathf.Clamp01 (flyPercentNormalized) * Mathf.PI);
						lerped.y += flyAnimBend.y * Mathf.Sin (Mathf.Clamp01 (flyPercentNormalized) * Mathf.PI);
						lerped.z += flyAnimBend.z * Mathf.Sin (Mathf.Clamp01 (flyPercentNormalized) * Mathf.PI);

						// The pip spins one full turn over the flight.
						flyingLevelIndicator.rectTransform.localEulerAngles = new Vector3 (0f, 0f, flyPercentNormalized * 360f);
						flyingLevelIndicator.rectTransform.position = lerped;

						flyAnimTimer -= Time.deltaTime;
					} else {
						// Flight done: the target pip is filled and pulses once. The cycle waits
						// in stage 1 until the pulse completes.
						animationCyclePlaying = 1;
						flyingLevelIndicator.gameObject.SetActive (false);
							
						Image levelUpIndicator = levelIndicators [familiarDataClass.GetLevel () - 1];
						levelUpIndicator.sprite = filledLevelIndicatorSprite;

						// Stops any earlier pulse so that two tweens don't drive the same scale.
						if (levelUpAnimationTween != null) {
							if (levelUpAnimationTween.isRunning ()) {
								levelUpAnimationTween.stop (true, true);
							}

							levelUpAnimationTween = null;
						}

						// Scales to 1.35 and back with PingPong. On completion the stage returns
						// to 0 and UpdateAllInfo(true) refreshes the labels without restarting the
						// idle animation or resetting the pips.
						levelUpAnimationTween = levelUpIndicator.transform.ZKlocalScaleTo (Vector3.one * levelUpAnimationScale, levelUpAnimationDuration)
							.setLoops (LoopType.PingPong)
							.setEaseType (EaseType.ExpoOut)
							.setTimeScale (1.5f)
							.setContext (this)
							.setCompletionHandler ((tween) => {
								if (tween != null && tween.context != null) {
									FamiliarInfoUI familiarInfoUI = (FamiliarInfoUI)tween.context;

									if (familiarInfoUI != null) {
										animationCyclePlaying = 0;
										familiarInfoUI.UpdateAllInfo (true);
									}
								}
							});

						levelUpAnimationTween.start ();

						ControllerHelper.audioManager.PlaySFX (AudioManager.SoundType.LevelUpPlayer);
					}
				} else {
					animationCyclePlaying = 0;
				}
			}
		}
	}

	public override bool DoesMenuNeedBlackVeil()
	{
		return true;
	}

	protected override IEnumerator DoHideAnimation(bool doInstant = false)
	{
		// Waits one frame before starting the tween. The completion handler finds this menu
		// through the tween context set in DefaultUIAnimation.
		yield return null;
		Action<ITween<Vector3>> doAfterTween = (tween) => {FamiliarInfoUI familiarInfoUi = (FamiliarInfoUI)tween.context;                                       familiarInfoUi.HideCompleted();};
		DefaultUIAnimation(hiddenScale, MenuTweenState.Hidden, false, doAfterTween);
	}

	protected override IEnumerator DoShowAnimation(bool doInstant = false)
	{
		yield return null;
		Action<ITween<Vector3>> doAfterTween = (tween) => {FamiliarInfoUI familiarInfoUi = (FamiliarInfoUI)tween.context;                                       familiarInfoUi.ShowCompleted();};
		DefaultUIAnimation(visibleScale, MenuTweenState.Visible, false, doAfterTween);
	}

	/// <summary>
	/// With forced set, stops a running scale tween and snaps both scale and state. Otherwise it
	/// tweens for 0.25 s, leaving the state Tweening until the completion handler sets Hidden or
	/// Visible.
	/// </summary>
	private void DefaultUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween)
	{
		if (forced) 
		{
			tweenState = newState;

			if (scaleUITween != null) 
			{
				if (scaleUITween.isRunning()) 
				{
					scaleUITween.stop(true, true);
				}
			}
			
			transform.localScale = newLocalScale;
		} 
		else 
		{
			tweenState = MenuTweenState.Tweening;
			scaleUITween = transform.ZKlocalScaleTo (newLocalScale, 0.25f)                                                                    .setContext(this)                                                                                                .setCompletionHandler (doAfterTween);
			scaleUITween.start ();
		}
	}

	/// <summary>
	/// Clears the static familiar data, so SetFamiliarInfoUIValues must run again before the next
	/// display; UpdateAllInfo dereferences familiarDataClass.
	/// </summary>
	private void HideCompleted()
	{
		if(familiarRendererForUI != null)
			familiarRendererForUI.Deactivate ();

		ClearData ();

		tweenState = MenuTweenState.Hidden;
		gameObject.SetActive(false);
	}

	private void ShowCompleted()
	{
		tweenState = MenuTweenState.Visible;
	}

	private void PlayFamiliarAnimationForUI (FamiliarType familiarType, FamiliarAnimationNames familiarAnimation)
	{
		if (familiarRendererForUI != null && familiarRendererForUI.GetFamiliarScript () != null) {
			familiarRendererForUI.GetFamiliarScript().InitAnimationsArray (familiarType, string.Empty, false);
			familiarRendererForUI.GetFamiliarScript().Play (familiarAnimation);
		}
	}

	public static void SetFamiliarInfoUIValues(PlayerData.InventoryKey familiarIk, InventoryItemBase familiarDataClass)
	{
		FamiliarInfoUI.familiarIk = familiarIk;
		// The 'as' cast yields null if the item is not an InventoryIFamiliar.
		FamiliarInfoUI.familiarDataClass = familiarDataClass as InventoryIFamiliar;
	}

	/// <summary>
	/// Resets the flight and enters stage 3 with a full progress timer; FamiliarFed must set the
	/// progress values before this runs.
	/// </summary>
	private void StartAnimationCycle ()
	{
		flyingLevelIndicator.gameObject.SetActive (false);
		flyAnimTimer = 0f;
		flyAnimEndPos = flyAnimStartPos = Vector2.zero;
		levelUpIndicatorToFlyTo = null;
		animationCyclePlaying = 3;
		progressBarAnimationTimer = progressBarAnimationDuration;
	}

	/// <summary>
	/// Returns to stage 0 and cancels the pulse tween, so Update stops animating.
	/// </summary>
	private void StopAnimationCycle ()
	{
		flyingLevelIndicator.gameObject.SetActive (false);
		flyAnimTimer = 0f;
		flyAnimEndPos = flyAnimStartPos = Vector2.zero;
		levelUpIndicatorToFlyTo = null;
		animationCyclePlaying = 0;
		
		if (levelUpAnimationTween != null) {
			if (levelUpAnimationTween.isRunning ()) {
				levelUpAnimationTween.stop (true, true);
			}

			levelUpAnimationTween = null;
		}
	}

	/// <summary>
	/// Rebuilds every label from the static item and the familiar's FamiliarData. With
	/// afterAnimationUpdate set, it skips restarting the idle animation and repainting the pips,
	/// which the level-up animation has already filled.
	/// </summary>
	private void UpdateAllInfo(bool afterAnimationUpdate = false)
	{
		familiarData = Familiars.GetFamiliarData (familiarIk.blockType);

		if (!afterAnimationUpdate) {
			PlayFamiliarAnimationForUI (ConfigData.GetFamiliarTypeFromBlockType (familiarIk.blockType), FamiliarAnimationNames.Idle);
		}

		if (familiarDataClass.GetIsNameChanged ()) {
			nameLabel.text = string.Format (defaultNameText, familiarDataClass.GetName ());
			nameInput.gameObject.SetActive (false);
		}
		else {
			nameLabel.text = string.Format (defaultNameText, string.Empty);
			nameInput.gameObject.SetActive (true);
		}

		raceLabel.text = string.Format (defaultRaceText, TextManager.GetBlockTypeName (familiarIk.blockType));
		// Age is the current time's ticks minus the familiar's birth ticks, formatted by
		// TextManager.
		ageLabel.text = string.Format (defaultAgeText, TextManager.ParseTimespan (System.TimeSpan.FromTicks (JalvovikTime.Get().Ticks - familiarDataClass.GetDateOfBirthTicks()), 1, true, true, true, true));

		if (!afterAnimationUpdate) {
			for (int i = 0; i < levelIndicators.Length; i++) {
				if (i < familiarDataClass.GetLevel ()) {
					levelIndicators [i].sprite = filledLevelIndicatorSprite;
				} else {
					levelIndicators [i].sprite = emptyLevelIndicatorSprite;
				}
			}
		}

		// The food is the standard seed item of the block type this familiar eats.
		PlayerData.InventoryKey foodType = new PlayerData.InventoryKey (familiarData.GetEatsType (), PlayerData.InventoryItemType.BlockStandardSeed);

		foodTypeImage.sprite = ControllerHelper.genericStorage.GetSpriteForUI (foodType, BlockDirection.None);
		Functions.SetImageHSL (foodType.itemType, foodType.blockType, foodTypeImage);
		foodTypeImage.SetNativeSize ();

		eatsLabel.text = string.Format (defaultEatsText, TextManager.GetBlockTypeName (foodType.blockType));

		// Below max level the bar shows the food eaten this level over the food needed; for
		// example, 3 of 5 gives 0.6 and "3 / 5".
		if (familiarDataClass.GetLevel() != ConfigData.familiarMaxLevel) {
			foodProgressBar.SetProgress ((float)familiarDataClass.GetFoodEatenThisLevel() / (float)familiarData.GetEatsAmountAtLevel(familiarDataClass.GetLevel()));
			foodProgressLabel.text = string.Format (defaultProgressText, familiarDataClass.GetFoodEatenThisLevel (), familiarData.GetEatsAmountAtLevel(familiarDataClass.GetLevel()));
			plusIcon.gameObject.SetActive (false);
			feedButton.gameObject.SetActive (true);
			youHaveLabel.gameObject.SetActive (true);
			additionalInfoLabel.gameObject.SetActive (false);
		} else {
			foodProgressBar.SetProgress (1f);

			// At max level the bar is full and the label repeats the amount needed at the level
			// below max, for example level 4's amount when the max is 5.
			int foodEaten = familiarData.GetEatsAmountAtLevel (ConfigData.familiarMaxLevel - 1);
			foodProgressLabel.text = string.Format (defaultProgressText, foodEaten, foodEaten);

			feedButton.gameObject.SetActive (false);
			youHaveLabel.gameObject.SetActive (false);
			additionalInfoLabel.gameObject.SetActive (true);
			if (familiarData.CanBeEvolved ()) {
				plusIcon.gameObject.SetActive (true);
				additionalInfoLabel.text = "Take this Familiar to an <#BD0ADEFF>Evolverator</color> to Evolve it to its next Form.";
			} else {
				plusIcon.gameObject.SetActive (false);
				additionalInfoLabel.text = "You have evolved this Familiar to its maximum Form and Level.";
			}
		}

		int playerFamiliarFoodCount = StaticPlayer.playerData.GetCount (foodType);
		youHaveLabel.text = string.Format (defaultYouHaveText, playerFamiliarFoodCount);

		// The feed button is only enabled while the player holds at least one of the food item.
		if (playerFamiliarFoodCount > 0) {
			feedButton.enabled = true;
			feedButton.image.sprite = feedButtonEnabledSprite;
		} else {
			feedButton.enabled = false;
			feedButton.image.sprite = feedButtonDisabledSprite;
		}
    }

	/// <summary>
	/// Callback from the confirmation dialog; it only sends the rename while the familiar is
	/// unnamed, and the display updates later in FamiliarRenamed.
	/// </summary>
	private void RenameFamiliar(string newName)
	{
		if (!familiarDataClass.GetIsNameChanged ()) {
			OutgoingMessages.SendFamiliarRename (familiarIk, familiarDataClass, newName);
		}
    }

	public void FamiliarRenamed(PlayerData.InventoryKey familiarIk, InventoryItemBase familiarData)
	{
		FamiliarInfoUI.familiarIk = familiarIk;
		familiarDataClass = familiarData as InventoryIFamiliar;

		UpdateAllInfo ();
	}

	/// <summary>
	/// Receives the updated familiar after a feeding and starts the animation cycle.
	/// </summary>
	public void FamiliarFed(PlayerData.InventoryKey familiarIk, InventoryItemBase familiarData)
	{
		PlayerData.InventoryKey foodType = new PlayerData.InventoryKey (this.familiarData.GetEatsType (), PlayerData.InventoryItemType.BlockStandardSeed);

		int playerFamiliarFoodCount = StaticPlayer.playerData.GetCount (foodType);
		youHaveLabel.text = string.Format (defaultYouHaveText, playerFamiliarFoodCount);

		if (playerFamiliarFoodCount > 0) {
			feedButton.enabled = true;
			feedButton.image.sprite = feedButtonEnabledSprite;
		} else {
			feedButton.enabled = false;
			feedButton.image.sprite = feedButtonDisabledSprite;
		}

		// These must be read from the old item before it is replaced below, so that the level-up
		// is detected against the level before feeding. Example: level 2 needs 5 and 4 were eaten,
		// so NextValue is 5, equal to the max, which leads to the level-up path.
		progressBarAnimationOldMaxFoodEaten = this.familiarData.GetEatsAmountAtLevel (familiarDataClass.GetLevel());
		progressBarAnimationNextValue = familiarDataClass.GetFoodEatenThisLevel () + 1;
		
		// The label jumps to the new count at once, while the bar animates towards it in Update.
		foodProgressLabel.text = string.Format (defaultProgressText, progressBarAnimationNextValue, progressBarAnimationOldMaxFoodEaten);

		FamiliarInfoUI.familiarIk = familiarIk;
		familiarDataClass = familiarData as InventoryIFamiliar;

		StartAnimationCycle ();
	}

	/// <summary>
	/// Checks the typed name and, if valid, opens a confirmation dialog whose accept calls
	/// RenameFamiliar. An invalid name clears the field and shows a notification. The method
	/// returns true in every case.
	/// </summary>
	public bool UpdateEnterNameInputFieldOnDeselect(GameObject inputField, string text = "")
	{
		if (inputField != null && !familiarDataClass.GetIsNameChanged ()) {
			TMP_InputField inputFieldComp = inputField.GetComponent<TMP_InputField> ();
            if (inputFieldComp != null)
            {
                inputFieldComp.text = text;
                // Only whitespace is trimmed; an empty or all-space entry does nothing.
                string trimmedString = inputFieldComp.text.Trim().TrimStart(new char[0]).TrimEnd(new char[0]);

                if (trimmedString.Length > 0)
                {
                    if (WorldNameChecker.Validate(trimmedString) != NameValidity.Ok)
                    {
                        nameInput.text = string.Empty;
                        ControllerHelper.notificationController.MakeUINotification(NotificationController.NotificationType.InvalidName, inputField.transform);
                    }
                    else
                    {
                        SimpleInputUI.SetSimpleInputUIValues("Are You sure?", "Sure you want to name this Familiar:", inputField.GetComponent<TMP_InputField>().text, RenameFamiliar, "Accept", "Cancel", "This name can not be changed later.", true, 1);
                        ControllerHelper.rootUI.OnOrOffMenu(typeof(SimpleInputUI));
                    }
                }
            }
        }

		return true;
	}

	private void ClearData()
	{
		StopAnimationCycle ();

		// Replaces the key with the none-block key and drops the item reference.
		familiarIk = PlayerData.InventoryKey.GetNoneBlockKey ();
		familiarDataClass = null;
	}

	public void OnNameInputEnded(GameObject inputField)
	{
		// Clears the UI selection so the field loses focus, unless the event system is already in
		// the middle of a selection.
		if (inputField != null && !familiarDataClass.GetIsNameChanged () && !ControllerHelper.eventSystem.alreadySelecting) {
			ControllerHelper.eventSystem.SetSelectedGameObject (null);
		}
	}

	public void OnNameInputSelect(GameObject inputField)
	{
		if (!familiarDataClass.GetIsNameChanged ()) 
		{
			// Routes both completion and closing of the text input through name validation, with a
			// 15-character limit.
			JalvovikInputField.ClearCallbacks();
			JalvovikInputField.SetOnComplete((text, wasSubmit) => {return UpdateEnterNameInputFieldOnDeselect (inputField, text);});                                                               JalvovikInputField.SetOnClose((text) => {UpdateEnterNameInputFieldOnDeselect (inputField, text);});
			JalvovikInputField.SetCharacterLimit (15);
			JalvovikInputField.Open ();
		}
	}

	public void OnNameInputDeselect(GameObject inputField)
	{
	}

	public void FeedButtonPressed ()
	{
		if (ShouldWeHandleButtonPress () == false) {
			return;
		}

		ControllerHelper.audioManager.PlayButtonClick ();

		// An animation still running is cut short and the labels are refreshed from the current
		// data before the next feeding is sent.
		if (animationCyclePlaying > 0) {
			StopAnimationCycle ();
			UpdateAllInfo ();
		}

		PlayerData.InventoryKey foodType = new PlayerData.InventoryKey (familiarData.GetEatsType (), PlayerData.InventoryItemType.BlockStandardSeed);

		// The feed is only sent while the player has food and the familiar is below max level; the
		// result arrives through FamiliarFed.
		if (StaticPlayer.playerData.GetCount (foodType) > 0 && familiarDataClass.GetLevel () < ConfigData.familiarMaxLevel) {
			ControllerHelper.audioManager.PlaySFX (AudioManager.SoundType.PrizeAcquired);
			PlayFamiliarAnimationForUI (ConfigData.GetFamiliarTypeFromBlockType (familiarIk.blockType), FamiliarAnimationNames.Expression);
			OutgoingMessages.SendFamiliarFeed (foodType, familiarIk, familiarDataClass);
		}
	}

	public override void HardwareBackButtonPressed ()
	{
		NegativeButtonPressed ();
	}

	public void NegativeButtonPressed ()
	{
		if (ShouldWeHandleButtonPress () == false) {
			return;
		}

		ControllerHelper.audioManager.PlayButtonClick ();
		// Toggling this menu's own type closes it.
		ControllerHelper.rootUI.OnOrOffMenu (this.GetType ());
	}
}
