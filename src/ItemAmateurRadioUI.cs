using BasicTypes;
using Prime31.ZestKit;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemAmateurRadioUI : BaseMenuUI
{
    private static readonly Vector3 hiddenScale = BaseMenuUI.globalHiddenScaleVector3;
    private static Vector3 visibleScale = Vector3.one;
    private static string frequencyText = "{0} MHz";

    // UI Components
    private TextMeshProUGUI headerLabel;
    private TextMeshProUGUI frequencyLabel;
    private TMP_InputField messageField;
    private TextMeshProUGUI messageFieldText;

    // For Setting Calls
    private static Vector2i mapPoint;
    private static AmateurRadioData itemBase;

    // TweenList
    private ITween<Vector3> scaleUITween;

    protected override void FindOwnComponents()
    {
        headerLabel = FindComponent<TextMeshProUGUI>(transform, "HeaderLabel");
        frequencyLabel = FindComponent<TextMeshProUGUI>(transform, "FrequencyLabel");
        messageField = FindComponent<TMP_InputField>(transform, "MessageInputField");
        messageFieldText = FindComponent<TextMeshProUGUI>(transform, "MessageInputField/Text");
    }

    protected override void SetupMenu(int width, int height)
    {
        float globalFactor = BaseMenuUI.globalScaleFactor;
        visibleScale = new Vector3(globalFactor, globalFactor, 1f);

        // Font size limits for input field
        messageField.characterLimit = ConfigData.chatCharacterLimit;
        messageFieldText.fontSizeMax = messageFieldText.fontSize;
        messageFieldText.fontSizeMin = messageFieldText.fontSizeMax / 4f;
    }

    public override void DoVisualRefresh()
    {
        gameObject.SetActive(true);
        transform.localScale = hiddenScale;

        headerLabel.text = TextManager.GetBlockTypeName(World.BlockType.AmateurRadio);

        // Set default frequency if not yet set
        int freq = itemBase.frequency;
        if (freq == 0)
        {
            System.Random RNG = new System.Random();
            freq = RNG.Next(itemBase.GetMinFrequency(), itemBase.GetMaxFrequency() + 1); // Random range is inclusive of first index but exclusive of last index, so +1 
            SetNewFrequency(PlayerData.InventoryKey.GetNoneBlockKey(), (short)freq); // Use None Block Key, since the Amateur Radio doesn't have an inventory stack
        }
        SetFrequencyText(freq);
    }

    public override bool DoesMenuNeedBlackVeil()
    {
        return true;
    }

    protected override IEnumerator DoHideAnimation(bool doInstant = false)
    {
        yield return null;

        Action<ITween<Vector3>> hidden = (ITween<Vector3> tween) =>
        {
            ItemAmateurRadioUI thisMenu = (ItemAmateurRadioUI)tween.context;
            thisMenu.HideCompleted();
        };
        DefaultUIAnimation(hiddenScale, MenuTweenState.Hidden, false, hidden);
    }

    protected override IEnumerator DoShowAnimation(bool doInstant = false)
    {
        yield return null;

        Action<ITween<Vector3>> shown = (ITween<Vector3> tween) =>
        {
            ItemAmateurRadioUI thisMenu = (ItemAmateurRadioUI)tween.context;
            thisMenu.ShowCompleted();
        };
        DefaultUIAnimation(visibleScale, MenuTweenState.Visible, false, shown);
    }

    private void DefaultUIAnimation(Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween)
    {
        if (forced)
        {
            tweenState = newState;

            if (scaleUITween != null && scaleUITween.isRunning())
            {
                scaleUITween.stop(true, true);
            }

            transform.localScale = newLocalScale;
        }
        else
        {
            tweenState = MenuTweenState.Tweening;
            scaleUITween = transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements).setContext(this).setCompletionHandler(doAfterTween);
            scaleUITween.start();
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

    public static void SetAmateurRadioUIValues(Vector2i mapPoint, WorldItemBase wib)
    {
        ItemAmateurRadioUI.mapPoint = mapPoint;
        itemBase = wib as AmateurRadioData;
    }

    private void SetNewFrequency(PlayerData.InventoryKey nullIk, short newValue)
    {
        itemBase.SetFrequency(newValue);
        SetFrequencyText(newValue);
        OutgoingMessages.SendWorldItemUpdateMessage(mapPoint, itemBase, PlayerTool.WrenchTool);
    }

    private void SetFrequencyText(int frequency)
    {
        string freqString = itemBase.GetFrequency().ToString();
        freqString = (freqString.Length > 1) ? freqString.Substring(0, freqString.Length - 1) + "." + freqString.Substring(freqString.Length - 1) : freqString;
        frequencyLabel.text = string.Format(frequencyText, freqString);
    }

    /*
     * This method handles the automatic changing of the input field text to include native emoji symbols.
     * This is handled separately from the translation/decoding code because the input field text is not the shared model object (i.e. your message) & need to be able to update as you type.
     */
    public void ParseEmojisAndSetText()
    {
        // Strip out all custom user-inputted tags before we make any system-generated ones
        string sanitizedText;
 
        sanitizedText = ProfanityFilter.Censor(SymbolConverter.ConvertSymbolsToSpriteTags(messageField.text));;
        StripTags(ref sanitizedText);

        // sanitizedText is an emojiTag-icon conversion +  system-generated tag stripped version...
        LimitFontSize(messageFieldText, ref sanitizedText);

        messageField.text = sanitizedText;
    }

    /* 
     * Given a string which may or may not contain sprite tags, swap out any sprite tags with their matching emoji icons. 
     * If one is found, this method will perform a caret refresh, to put the carat at the end of the last character in the string. 
     * This refresh is required, since Native emojis are counted 2x the length size of other characters.
     * NOTE: If you move the carat around (arrow keys, left click in the middle of the input) the carat will jump to the end of the string. This is a minor bug we believe is caused by the
     * visual string shifting lengths (width) mid textArea input, and causing the input to refresh and move the carat to keep everything in view.
     */
    public void ConvertSpriteTagsToNativeEmojis()
    {
        messageField.text = SymbolConverter.ConvertSpriteTagsToSymbols(messageField.text);
        // This refresh is kind of key, since the native emojis are double the length size of sprite tags...
        messageField.caretPosition = messageField.text.Length;
    }

    public static void StripTags(ref string text)
    {
        if (text.Length > 0)
        {
            if (text[text.Length - 1].Equals('>'))
            {
                for (int i = text.Length - 1; i != 0; i--)
                {
                    if (text[i - 1].Equals('<'))
                    {
                        if (!text[i].Equals('/') && text.LastIndexOf("<sprite=\"emj\" name=\"") != i - 1)
                        {
                            text = string.Empty;
                            return;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
        }

        string tagSearch;
        string[] codeTags = { "cspace", "font", "indent", "line-height", "line-indent", "link", "margin", "mspace", "noparse", "page", "pos", "space", "style", "voffset", "width" };

        for (int i = 0; i < codeTags.Length; i++)
        {
            tagSearch = '<' + codeTags[i];
            int tagIndex = text.IndexOf(tagSearch);

            while (tagIndex != -1)
            {
                int tagLength = tagSearch.Length;
                bool closingTagFound = false;

                for (; tagIndex + tagLength < text.Length && !closingTagFound; tagLength++)
                {
                    if (text[tagIndex + tagLength].Equals('>'))
                    {
                        closingTagFound = true;
                    }
                }

                if (closingTagFound)
                {
                    text = text.Remove(tagIndex, tagLength);
                }

                tagIndex = closingTagFound ? text.IndexOf(tagSearch) : -1;
            }
        }
    }


    public static void LimitFontSize(TextMeshProUGUI textComponent, ref string text)
    {
        int tagIndex;
        string tagSearch = "<size=";

        for (tagIndex = text.IndexOf(tagSearch); tagIndex < text.Length && tagIndex != -1; tagIndex = text.IndexOf(tagSearch, tagIndex))
        {
            // 1 to include '='
            int tagLength = tagSearch.Length;

            bool closingTagFound = false;
            bool tagValueIsLegitimate = false;
            string tagValue = string.Empty;

            for (; tagIndex + tagLength < text.Length && !closingTagFound; tagLength++)
            {
                char c = text[tagIndex + tagLength];

                if (c.Equals('>'))
                {
                    closingTagFound = true;
                }
                else if (c.Equals('%') || c.Equals('-') || c.Equals('+'))
                {
                    // Em and Percent sizing is not allowed
                    tagValueIsLegitimate = true;
                }
                else
                {
                    tagValue += c;
                }
            }

            int tagValueInt;

            // If it is an integer, then clamp it or remove it
            if (!tagValueIsLegitimate && int.TryParse(tagValue, out tagValueInt))
            {
                // Clamp the value, and compose the new tag
                tagValueInt = (int)Mathf.Clamp(tagValueInt, textComponent.fontSizeMin, textComponent.fontSizeMax);

                text = text.Remove(tagIndex, tagLength);
                text = text.Insert(tagIndex, "<size=" + tagValueInt + ">");

                // Move the index forward and continue, in case there is another nested tag within
                tagIndex += "<size=".Length + tagValueInt.ToString().Length;
            }
            else
            {
                // This was not a legit font size tag. Strip out the whole thing, if the closing tag was found
                tagValueIsLegitimate = true;
                tagIndex += closingTagFound ? 0 : 1;
            }

            if (closingTagFound && tagValueIsLegitimate)
            {
                text = text.Remove(tagIndex, tagLength);
            }
        }

    }

    /*  
     *  Button and Hardware related functions below
     *  These only exists to help keep each menu coherent and cycle-free.
     */

    private void ClosePopup()
    {
        // Clear the field for next time
        messageField.text = string.Empty;
        itemBase = null;
        mapPoint = Vector2i.GetZero();
        ControllerHelper.rootUI.OnOrOffMenu(GetType());
    }

    public void TuneButtonPressed()
    {
        SliderUI.SetSliderForCustom(PlayerData.InventoryKey.GetNoneBlockKey(), (short)itemBase.GetMinFrequency(), (short)itemBase.GetMaxFrequency(), World.BlockType.None, TextManager.GetText("FREQUENCY"), TextManager.GetText("Set the Frequency the " + TextManager.GetBlockTypeName(World.BlockType.AmateurRadio) + " listens and broadcasts at."),
                                    string.Empty, string.Empty, SetNewFrequency, null, false, typeof(ItemAmateurRadioUI), (short)itemBase.GetFrequency(), 0, SliderUI.SliderNumberFormatting.IntToFrequency);
        ControllerHelper.rootUI.SwapToMenu(typeof(ItemAmateurRadioUI), typeof(SliderUI), false);
    }

    public void SendButtonPressed()
    {
        // Make sure the message is not just the frequency
        string message = ProfanityFilter.Censor(messageFieldText.text);

        if (message.Length > 1)
        {
            if (message.Contains("\n"))
            {
                //disallow user from pressing return button to close the stream of radio data...causes unreadable stream...
                message = message.Replace("\n", "-");   
            }

            if (ControllerHelper.rootUI != null && ControllerHelper.chatUI != null && ControllerHelper.networkClient != null && ControllerHelper.networkClient.currentChatClient != null && message.Length > 0)
            {
                //Since the chat is never going to mirror back the same message we sent, we need to enqueue a false message locally, pointing to the frequency destination. This should not happen if we are a relay source.
                ChatMessage fMessage = new ChatMessage(message, System.DateTime.UtcNow, ChatMessage.ChannelTypes.FRQ_MESSAGE, string.Empty, StaticPlayer.playerData.playerId, itemBase.GetFrequency().ToString());
                ControllerHelper.networkClient.currentChatClient.incomingChatMessages.Enqueue(fMessage);
            }

            OutgoingMessages.SubmitMessageAtFrequency(itemBase.GetFrequency(), message);
        }

        ControllerHelper.audioManager.PlayButtonClick();
        ClosePopup();
    }

    public override void HardwareBackButtonPressed()
    {
        NegativeButtonPressed();
    }

    public void NegativeButtonPressed()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        ControllerHelper.audioManager.PlayButtonClick();
        ClosePopup();
    }
}
