/*
 * Edits a portal world item through a scaled popup. SetupPortalMenu stores the item, its map point
 * and its current portal values in static fields, and DoVisualRefresh copies them into the input
 * fields and the lock toggle. OkButtonClicked reads the trimmed field text back, writes it to the
 * item through IPortal and sends an item update message. While the menu is active, each frame
 * checks the player's values against the map point and toggles the menu off if needed. The target
 * world field and both entry point ID fields are validated as they are edited, and the accept
 * button is disabled while any of them is flagged invalid.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Prime31.ZestKit;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PortalMenuUI : BaseMenuUI
{
	/// <summary>
	/// Set only by SetupPortalMenu, and Update, OkButtonClicked and the update message all read it,
	/// so SetupPortalMenu must run before the menu is shown.
	/// </summary>
	private static BasicTypes.Vector2i mapPoint;

	private static WorldItemBase worldItemBase = null;
	private static readonly Vector3 hiddenScale = globalHiddenScaleVector3;
	private static Vector3 visibleScale = Vector3.one;
	private static float scaleFactor = 1;
	private static string targetWorldText = string.Empty;
	private static string targetEntryPointIDText = string.Empty;
	private static string nameFieldText = string.Empty;
	private static bool isLockedToggleState = false;
	private static string entryIDText = string.Empty;

	private ITween<Vector3> portalMenuUITween;

	private static TMP_InputField nameInputfield, targetWorldInputfield, thisEntryPointIDInputfield,
		targetEntryPointIDInputfield;

	private static TextMeshProUGUI lockedToggleText;

	private static Button lockedToggleButton;
	/// <summary>
	/// Validity flags for the three validated fields; the name field has no entry, so it never
	/// blocks the accept button.
	/// </summary>
	private Dictionary<TMP_InputField, bool> fieldValidity;
	private static Button acceptButton;
	private const int minPortalInputChars = 2;
	private const int maxPortalInputChars = 15;
	private const int maxPortalIDInputChars = 15;

	/// <summary>
	/// Runs every frame while the object is active; ShouldCloseMenuByPlayerValues receives the
	/// stored map point and decides whether the menu must close.
	/// </summary>
	private void Update()
	{
		if (ShouldCloseMenuByPlayerValues(mapPoint))
		{
			CloseByNegative();
		}
	}

	protected override void FindOwnComponents()
	{
		targetWorldInputfield = FindComponent<TMP_InputField>("TargetWorldInputfield").GetComponent<TMP_InputField>();
		nameInputfield = FindComponent<TMP_InputField>("PortalNameInputfield").GetComponent<TMP_InputField>();
		lockedToggleText = FindComponent<TextMeshProUGUI>("OpenText").GetComponent<TextMeshProUGUI>();
		thisEntryPointIDInputfield = FindComponent<TMP_InputField>("ThisIDInputField").GetComponent<TMP_InputField>();
		targetEntryPointIDInputfield = FindComponent<TMP_InputField>("TargetIDInputField").GetComponent<TMP_InputField>();
		lockedToggleButton = FindComponent<Button>("OpenToggleButton").GetComponent<Button>();
		acceptButton = FindComponent<Button>("PositiveButton").GetComponent<Button>();
	}

	protected override void SetupMenu(int width, int height)
	{
		scaleFactor = globalScaleFactor;
		visibleScale = new Vector3(scaleFactor, scaleFactor, 1);
		transform.localScale = hiddenScale;
		// Every field starts out valid, so nothing blocks the accept button until a validation
		// marks a field invalid.
		fieldValidity = new Dictionary<TMP_InputField, bool>();
		fieldValidity.Add(targetWorldInputfield, true);
		fieldValidity.Add(thisEntryPointIDInputfield, true);
		fieldValidity.Add(targetEntryPointIDInputfield, true);
	}

	public override void DoVisualRefresh()
	{
		targetWorldInputfield.text = targetWorldText;
		nameInputfield.text = nameFieldText;
		thisEntryPointIDInputfield.text = entryIDText;
		targetEntryPointIDInputfield.text = targetEntryPointIDText;

		ChangeLockedToggleState();
	}

	protected override System.Collections.IEnumerator DoHideAnimation(bool doInstant = false)
	{
		yield return null;
		SettingsUIAnimation(hiddenScale, MenuTweenState.Hidden, false, (tween) =>
		{
			var settingsUI = (PortalMenuUI)tween.context;
			settingsUI.HideCompleted();
		});
	}

	protected override System.Collections.IEnumerator DoShowAnimation(bool doInstant = false)
	{
		yield return null;
		SettingsUIAnimation(visibleScale, MenuTweenState.Visible, false, (tween) =>
		{
			var settingsUI = (PortalMenuUI)tween.context;
			settingsUI.ShowCompleted();
		});
	}

	private void SettingsUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced,
		System.Action<ITween<Vector3>> doAfterTween)
	{
		// Both show and hide pass false here, so the state stays Tweening until the completion
		// handler calls ShowCompleted or HideCompleted.
		if (forced)
		{
			tweenState = newState;

			if (portalMenuUITween != null)
			{
				portalMenuUITween.stop(true);
			}

			transform.localScale = newLocalScale;
		}
		else
		{
			tweenState = MenuTweenState.Tweening;

			portalMenuUITween = transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).
				setContext(this).
				setCompletionHandler(doAfterTween);

			portalMenuUITween.start();
		}
	}

	private void HideCompleted()
	{
		tweenState = MenuTweenState.Hidden;
		gameObject.SetActive(false);
	}

	private void ShowCompleted()
	{
		tweenState = MenuTweenState.Visible;
	}

	public override bool DoesMenuNeedBlackVeil()
	{
		return true;
	}

	private static void ModifyLockedInfoText(TextMeshProUGUI text, bool isLocked)
	{
		if (isLocked)
		{
			text.text = TextManager.GetText("Locked");
		}
		else
		{
			text.text = TextManager.GetText("Open");
		}
	}

	private static void ChangeToggleState(TextMeshProUGUI toggleText, Image toggleImage, bool toggleState)
	{
		SetToggleGraphic(toggleImage, toggleState);
	}

	private static void ChangeLockedToggleState()
	{
		ModifyLockedInfoText(lockedToggleText, isLockedToggleState);
		ChangeToggleState(lockedToggleText, lockedToggleButton.GetComponent<Image>(), isLockedToggleState);
	}

	private static void SetToggleGraphic(Image targetImage, bool onState)
	{
		targetImage.sprite = ControllerHelper.uiSpriteStorage.GetToggleIcon(!onState);
	}

	/* Button methods */

	public void LockedButtonClicked()
	{
		if (!ShouldWeHandleButtonPress())
		{
			return;
		}

		ControllerHelper.audioManager.PlayButtonClick();
		isLockedToggleState = !isLockedToggleState;
		ChangeLockedToggleState();
	}

	public void OkButtonClicked()
	{
		if (!ShouldWeHandleButtonPress())
		{
			return;
		}

		ControllerHelper.audioManager.PlayButtonClick();
		// The field text is copied into the statics first, so the IPortal setters below and any
		// later DoVisualRefresh use the edited values.
		SetPortalValuesBeforeSaving();
		((IPortal)worldItemBase).SetTargetWorldID(targetWorldText);
		((IPortal)worldItemBase).SetTargetEntryPointID(targetEntryPointIDText);
		((IPortal)worldItemBase).SetEntryPointID(entryIDText);
		((IPortal)worldItemBase).SetName(nameFieldText);
		((IPortal)worldItemBase).SetIsLocked(isLockedToggleState);
		// The change is sent with the wrench tool for the stored map point, and then the helper
		// bubble is closed before the menu is toggled off.
		OutgoingMessages.SendWorldItemUpdateMessage(mapPoint, worldItemBase, PlayerTool.WrenchTool);
		WorldHelperBubble.Close();
		ControllerHelper.rootUI.OnOrOffMenu(typeof(PortalMenuUI));
	}

	public override void HardwareBackButtonPressed()
	{
		CancelButtonClicked();
	}

	public void CancelButtonClicked()
	{
		if (!ShouldWeHandleButtonPress())
		{
			return;
		}

		ControllerHelper.audioManager.PlayButtonClick();
		WorldHelperBubble.Close();
		CloseByNegative();
	}
	
	private void CloseByNegative()
	{
		ControllerHelper.rootUI.OnOrOffMenu(typeof(PortalMenuUI));
	}

	/// <summary>
	/// The item is cast to IPortal for every read, so it must implement that interface; the values
	/// read here are what DoVisualRefresh shows.
	/// </summary>
	internal static void SetupPortalMenu(WorldItemBase worldItemBase, BasicTypes.Vector2i mapPoint)
	{
		PortalMenuUI.mapPoint = mapPoint;
		PortalMenuUI.worldItemBase = worldItemBase;
		targetWorldText = ((IPortal)PortalMenuUI.worldItemBase).GetTargetWorldID();
		targetEntryPointIDText = ((IPortal)PortalMenuUI.worldItemBase).GetTargetEntryPointID();
		nameFieldText = ((IPortal)PortalMenuUI.worldItemBase).GetName();
		isLockedToggleState = ((IPortal)PortalMenuUI.worldItemBase).GetIsLocked();
		entryIDText = ((IPortal)PortalMenuUI.worldItemBase).GetEntryPointID();
	}

	private void SetPortalValuesBeforeSaving()
	{
		// Zero-width spaces (U+200B) are stripped from both ends of each field, and any inside the
		// text are kept.
		targetWorldText = (targetWorldInputfield.text.Trim('\u200B'));
		targetEntryPointIDText = (targetEntryPointIDInputfield.text.Trim('\u200B'));
		entryIDText = (thisEntryPointIDInputfield.text.Trim('\u200B'));
		nameFieldText = nameInputfield.text.Trim('\u200B');
	}

	public void ParseEmojisAndSetText()
	{
		// Converts typed symbols to sprite tags, censors the result and writes it back to the
		// field, so the field shows the filtered name; ConvertSpriteTagsToNativeEmojis reverses
		// the tag conversion.
		nameFieldText = ProfanityFilter.Censor(SymbolConverter.ConvertSymbolsToSpriteTags(nameInputfield.text));
		nameInputfield.text = nameFieldText;
	}

	public void ConvertSpriteTagsToNativeEmojis()
	{
		nameInputfield.text = SymbolConverter.ConvertSpriteTagsToSymbols(nameInputfield.text);
	}

	/// <summary>
	/// Walks the flags and stops at the first field flagged invalid. It re-runs that field's
	/// validator, then leaves the accept button inactive and disabled and returns. The button gets
	/// the accept sprite and is enabled only when every flag is true.
	/// </summary>
	public void ValidateRemainingFields()
	{
		foreach (TMP_InputField field in fieldValidity.Keys)
		{
			if (fieldValidity[field] == false)
			{
				// The target world field has its own check that adds world name rules; both entry
				// point ID fields share ValidatePortalID.
				if (field == targetWorldInputfield)
				{
					ValidateTargetWorld(field);
				}
				else
				{
					ValidatePortalID(field);
				}

				acceptButton.image.sprite =
					ControllerHelper.uiSpriteStorage.GetGenericButtonSprite(UISpriteStorage.ButtonSprites.InactiveButton);
				acceptButton.enabled = false;
				return;
			}
		}

		acceptButton.image.sprite =
			ControllerHelper.uiSpriteStorage.GetGenericButtonSprite(UISpriteStorage.ButtonSprites.AcceptButton);
		acceptButton.enabled = true;
	}

	public void ValidateTargetWorld(TMP_InputField field)
	{
		NameValidity validity;

		// An empty target world is accepted without asking the world name checker, and
		// ValidateInputFieldText also treats empty text as Ok.
		if (field.text.Equals(string.Empty))
		{
			validity = NameValidity.Ok;
		}
		else
		{
			validity = WorldNameChecker.Validate(field.text);
		}

		// A failure disables the accept button at once. A pass marks the field valid and rechecks
		// the other fields.
		if (!ValidateInputFieldText(field, minPortalInputChars, maxPortalInputChars, validity))
		{
			acceptButton.image.sprite = ControllerHelper.uiSpriteStorage.GetGenericButtonSprite(UISpriteStorage.ButtonSprites.InactiveButton);
			acceptButton.enabled = false;
			fieldValidity[field] = false;
		}
		else
		{
			fieldValidity[field] = true; 
			ValidateRemainingFields();
		}
	}
	
	public void ValidatePortalID(TMP_InputField field)
	{
		if (!ValidateInputFieldText(field, minPortalInputChars, maxPortalInputChars))
		{
			acceptButton.image.sprite = ControllerHelper.uiSpriteStorage.GetGenericButtonSprite(UISpriteStorage.ButtonSprites.InactiveButton);
			acceptButton.enabled = false;
			fieldValidity[field] = false;
		}
		else
		{
			fieldValidity[field] = true;
			ValidateRemainingFields();
		}
	}

	private bool ValidateInputFieldText(TMP_InputField field, int minChars, int maxChars, NameValidity existingValidity = NameValidity.Ok)
	{
		NameValidity validity;

		// A failing result passed in by the caller takes priority; only an Ok result leads to the
		// local length, character and profanity checks.
		if (existingValidity != NameValidity.Ok)
		{
			validity = existingValidity;
		}
		else
		{
			validity = Validate(field.text, minChars, maxChars);
		}

		if (validity != NameValidity.Ok)
		{
			// The message bubble is anchored to the field and shifted right by 40% of its width,
			// so a field 200 units wide gives an offset of 80.
			WorldHelperBubble.ModifyBubble(field.transform, GetValidityText(validity, minChars, maxChars),
				new Vector2(field.GetComponent<RectTransform>().sizeDelta.x * 0.4f, 0));
			return false;
		}
		else
		{
			return true;
		}
	}

	private static NameValidity Validate(string text, int minLength, int maxLength)
	{
		if (text.Equals(string.Empty))
		{
			return NameValidity.Ok;
		}
		else if (text == null)
		{
			return NameValidity.IsNull;
		}
		else if (text.Length < minLength)
		{
			// The limits are inclusive: with 2 and 15, "A" is too short, "AB" passes this step,
			// and a 16-character text is too long.
			return NameValidity.TooShort;
		}
		else if (text.Length > maxLength)
		{
			return NameValidity.TooLong;
		}
		else if (!Regex.IsMatch(text.ToUpper(), @"^([][A-Z_^{}][][A-Z_0-9^{}-]+)$"))
		{
			// Reached when the upper-cased text fails the pattern. The first character must be a
			// letter, an underscore or one of a few symbols, and later characters may also be
			// digits or hyphens, so "portal-1" passes and "1portal" fails.
			return NameValidity.ContainsIllegalChars;
		}
		else if (!ProfanityFilter.Validate(text))
		{
			return NameValidity.Banned;
		}
		else
		{
			return NameValidity.Ok;
		}
	}

	private static string GetValidityText(NameValidity validity, int minChars, int maxChars)
	{
		string validityText = string.Empty;

		// Ok and IsNull leave the text empty; the other cases build a message from the limits, so
		// TooShort with 2 gives "At least 2 characters required."
		switch (validity)
		{
			case NameValidity.Ok:
				break;
			case NameValidity.IsNull:
				break;
			case NameValidity.TooShort:
				validityText = "At least " + minChars + " characters required.";
				break;
			case NameValidity.TooLong:
				validityText = "Character limit: " + maxChars + ".";
				break;
			case NameValidity.ContainsIllegalChars:
				validityText = "Illegal characters.";
				break;
			case NameValidity.Banned:
				validityText = "Banned word.";
				break;
		}

		return validityText;
	}
}
