/*
 * Runs the popup in which a player edits the message of a sign item at a map point. The static
 * SetItemSignUIValues stores the sign, its map point and an action to run after an accepted edit,
 * and the refresh fills the input field from that sign. ParseEmojisAndSetText turns symbols into
 * sprite tags, censors the text, removes listed rich-text tags and clamps size tags, while
 * ConvertSpriteTagsToNativeEmojis turns the tags back for editing. Accept writes the text into the
 * sign, runs the stored action and sends the item to other players when the player has rights.
 * Cancel discards the edit and clears the stored sign and action.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Prime31.ZestKit;
using System.Collections;


public class ItemSignUI : BaseMenuUI
{
	#region Variables
	// UI References
	Button positiveButton = null;
	Button negativeButton = null;
	TextMeshProUGUI topicText = null;
	TextMeshProUGUI bodyText = null;
	TextMeshProUGUI limitText = null;
	TextMeshProUGUI positiveText = null;
	TextMeshProUGUI negativeText = null;
	TMP_InputField textField = null;
	TextMeshProUGUI textComponent = null;
	// Cached variables
	static BasicTypes.Vector2i currentMapPoint = new BasicTypes.Vector2i();
	static int screenWidth = 0;
	static int screenHeight = 0;
	static readonly Vector3 hiddenScale = BaseMenuUI.globalHiddenScaleVector3;
	static Vector3 visibleScale = Vector3.one;
	/// <summary>
	/// The sign being edited; it is set by SetItemSignUIValues and reset to null by
	/// ClearStaticDataAfterButtonPress.
	/// </summary>
	static ISign currentSignData = null;
	static System.Action positiveAction = null;
	// Animations
	ITween<Vector3> itemSignUITween;
	#endregion Variables


	#region Updates
	void Update()
	{
		if(ShouldCloseMenuByPlayerValues(currentMapPoint) == true)
		{
			CloseByNegative();
		}
	}
	#endregion Updates


	#region Menu
	protected override void FindOwnComponents()
	{
		positiveButton = this.FindComponent<Button>("PositiveButton");
		negativeButton = this.FindComponent<Button>("NegativeButton");
		topicText = this.FindComponent<TextMeshProUGUI>("HeaderText");
		bodyText = this.FindComponent<TextMeshProUGUI>("BodyText");
		limitText = this.FindComponent<TextMeshProUGUI>("LimitText");
		positiveText = this.FindComponent<TextMeshProUGUI>("PositiveText");
		negativeText = this.FindComponent<TextMeshProUGUI>("NegativeText");
		textField = this.FindComponent<TMP_InputField>("MessageInputField");
		textComponent = this.FindComponent<TextMeshProUGUI>("MessageInputField/Text");
	}
	
	
	
	protected override void SetupMenu(int width, int height)
	{
		screenWidth = width;
		screenHeight = height;
		
		float basicScaleFactor = globalScaleFactor;
		visibleScale = new Vector3(basicScaleFactor, basicScaleFactor, 1f);

		topicText.text = TextManager.GetText("Sign Message");
		bodyText.text = TextManager.GetText("Insert the message you want the sign to say here. When players walk close to the sign they will see the message.");
		limitText.text = string.Format(TextManager.GetText("Max. {0} characters for the message."), ConfigData.maxCharsPerSign);
		positiveText.text = TextManager.GetText("Accept");
		negativeText.text = TextManager.GetText("Cancel");

		// The input limit matches the count shown in the limit text.
		textField.characterLimit = ConfigData.maxCharsPerSign;
		// The allowed size-tag range runs from the field's authored font size down to half of it.
		// For example, an authored size of 36 gives 18 to 36, which LimitFontSize clamps to.
		textComponent.fontSizeMax = textComponent.fontSize;
		textComponent.fontSizeMin = textComponent.fontSizeMax / 2f;
	}



	public override void DoVisualRefresh()
	{
		base.transform.localScale = hiddenScale;
		// The field is loaded from the sign only when one was set; otherwise it keeps its current
		// text.
		if(currentSignData != null)
		{
			textField.text = currentSignData.GetText();
		}
	}



	protected override IEnumerator DoHideAnimation(bool doInstant=false)
	{
		yield return null;
		ItemSignUIAnimation(
			hiddenScale,
			MenuTweenState.Hidden,
			false,
			delegate(ITween<Vector3> tween)
			{
				ItemSignUI uiElement = (ItemSignUI)(tween.context);
				uiElement.HideCompleted();
			}
		);
	}



	protected override IEnumerator DoShowAnimation(bool doInstant=false)
	{
		yield return null;
		ItemSignUIAnimation(
			visibleScale,
			MenuTweenState.Visible,
			doInstant,
			delegate(ITween<Vector3> tween)
			{
				ItemSignUI uiElement = (ItemSignUI)(tween.context);
				uiElement.ShowCompleted();
			}
		);
	}



	public override bool DoesMenuNeedBlackVeil()
	{
		return true;
	}



	void ItemSignUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, System.Action<ITween<Vector3>> doAfterTween)
	{
		if(forced == true)
		{
			tweenState = newState;
			if(this.itemSignUITween != null)
			{
				this.itemSignUITween.stop(true);
			}
			this.transform.localScale = newLocalScale;
		}
		else
		{
			tweenState = MenuTweenState.Tweening;
			this.itemSignUITween = this.transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).setContext(this).setCompletionHandler(doAfterTween);
			this.itemSignUITween.start();
		}
	}



	void HideCompleted()
	{
		tweenState = MenuTweenState.Hidden;
		this.gameObject.SetActive(false);
	}



	void ShowCompleted()
	{
		tweenState = MenuTweenState.Visible;
	}
	#endregion Menu


	#region Public functions
	public static void SetItemSignUIValues(WorldItemBase wib, BasicTypes.Vector2i mapPoint, System.Action doAfterPositive)
	{
		// The cast throws if the item does not implement ISign.
		currentSignData = (ISign)wib;
		positiveAction = doAfterPositive;
		currentMapPoint = mapPoint;
	}
	#endregion Public functions


	#region Button events
	void ClosePopup()
	{
		ControllerHelper.rootUI.OnOrOffMenu(typeof(ItemSignUI));
	}



	public void ParseEmojisAndSetText()
	{
		// Symbols become sprite tags before censoring and tag cleanup, so those later steps see
		// the converted text; the result replaces the field's text.
		string newText = SymbolConverter.ConvertSymbolsToSpriteTags(textField.text);
		newText = ProfanityFilter.Censor(newText);
		StripTags(ref newText);
		LimitFontSize(ref newText);
		textField.text = newText;
	}



	public void ConvertSpriteTagsToNativeEmojis()
	{
		textField.text = SymbolConverter.ConvertSpriteTagsToSymbols(textField.text);
		// The caret goes to the end because the converted text can differ in length from the old
		// one.
		textField.caretPosition = textField.text.Length;
	}



	void StripTags(ref string text)
	{
		// Only these tag names are removed; other rich-text tags, size tags included, stay in the
		// text.
		string[] tags = { "cspace", "font", "ident", "line-height", "line-indent", "link", "margin", "mspace", "noparse", "page", "pos", "space", "style", "voffset", "width" };
		for(int i = 0; i < tags.Length; i++)
		{
			string potentialTag = "<" + tags[i];
			int nextPointer = text.IndexOf(potentialTag);
			while(nextPointer != -1)
			{
				// Check all char after the tag until finding a closing ">"
				int finalStrIndex = potentialTag.Length;
				bool invalidTag = false;
				// Scans forward to the first '>'; finalStrIndex ends one past it, giving the whole
				// tag's length from its '<'. For example, in "a<font=x>b" the tag at 1 has length
				// 8, and removing it leaves "ab".
				while(nextPointer + finalStrIndex < text.Length && !invalidTag)
				{
					if(text[nextPointer + finalStrIndex].Equals('>'))
					{
						invalidTag = true;
					}
					finalStrIndex++;
				}
				// If invalid tag, then remove it from the text
				if(invalidTag)
				{
					text = text.Remove(nextPointer, finalStrIndex);
				}
				// After a removal the search restarts from the beginning because the text shifted.
				// With no closing '>', the fragment stays and the search moves one character on.
				nextPointer = invalidTag ? text.IndexOf(potentialTag) : text.IndexOf(potentialTag, nextPointer + 1);
			}
		}
	}



	void LimitFontSize(ref string text)
	{
		int nextPointer = text.IndexOf("<size=");
		while(nextPointer < text.Length && nextPointer != -1)
		{
			int finalStrIndex = "<size=".Length;
			bool invalidTag = false;
			bool anyImpurity = false;
			string finalNumString = string.Empty;
			// Collects the characters up to the first '>'. Any '%', '-' or '+' marks the value as
			// not a plain number, and finalStrIndex ends one past the '>' so it is the whole tag's
			// length.
			while(nextPointer + finalStrIndex < text.Length && !invalidTag)
			{
				char isCurrent = text[nextPointer + finalStrIndex];
				if(isCurrent.Equals('>'))
				{
					invalidTag = true;
				}
				else if(isCurrent.Equals('%') || isCurrent.Equals('-') || isCurrent.Equals('+'))
				{
					anyImpurity = true;
				}
				else
				{
					finalNumString += isCurrent;
				}
				finalStrIndex++;
			}
			// Parse size to int and clamp it
			int finalSize;
			if(!anyImpurity && int.TryParse(finalNumString, out finalSize))
			{
				// For example, with a range of 18 to 36, "<size=200>" becomes "<size=36>";
				// Mathf.Clamp works on floats and the cast drops any fraction.
				finalSize = (int)Mathf.Clamp(finalSize, textComponent.fontSizeMin, textComponent.fontSizeMax);
				// Remove old tag
				text = text.Remove(nextPointer, finalStrIndex);
				// Add new tag
				text = text.Insert(nextPointer, "<size=" + finalSize + ">");
				// To avoid infinite looping as real size tag is not removed, only overwritten
				nextPointer = nextPointer + "<size=".Length + finalSize.ToString().Length;
			}
			else
			{
				anyImpurity = true;
			}
			// If invalid tag, then remove it from the text
			if(invalidTag && anyImpurity)
			{
				// A tag closed by '>' whose value has a sign, a percent or no number, such as
				// "<size=big>", is removed whole; an unclosed one is skipped past its prefix.
				text = text.Remove(nextPointer, finalStrIndex);
			}
			else if(anyImpurity)
			{
				nextPointer += "<size=".Length;
			}
			nextPointer = text.IndexOf("<size=", nextPointer);
		}
	}



	public override void HardwareBackButtonPressed()
	{
		NegativeButtonClicked();
	}



	public void PositiveButtonClicked()
	{
		if(!ShouldWeHandleButtonPress())
		{ return; }
		ControllerHelper.audioManager.PlayButtonClick();

		// The popup closes before the rights check, and the edit is then applied from the static
		// fields.
		ClosePopup();

		if(ControllerHelper.worldController.world.DoesPlayerHaveRightToModifyItemData(currentMapPoint, StaticPlayer.playerData))
		{
			if(currentSignData != null)
			{
				// The sign is updated locally first, then the stored action runs, then the changed
				// item is sent to other players with the wrench as tool.
				currentSignData.SetText(textField.text);
				// Do any stuff related to the item to apply new data
				positiveAction();
				
				// Inform the rest of players
				OutgoingMessages.SendWorldItemUpdateMessage(currentMapPoint, (WorldItemBase)currentSignData, PlayerTool.WrenchTool);

				ClearStaticDataAfterButtonPress();
			}
		}
		else
		{
			ClearStaticDataAfterButtonPress();
		}
		return;
	}

	public void NegativeButtonClicked()
	{
		if(!ShouldWeHandleButtonPress())
		{ return; }

		ControllerHelper.audioManager.PlayButtonClick();
	
		CloseByNegative();
	}



	void CloseByNegative()
	{
		ClosePopup();
		ClearStaticDataAfterButtonPress();
	}



	void ClearStaticDataAfterButtonPress()
	{
		// Nulling both means a later accept without a new SetItemSignUIValues call applies
		// nothing, and DoVisualRefresh leaves the field as it was.
		currentSignData = null;
		positiveAction = null;
	}
	#endregion Button events
}
