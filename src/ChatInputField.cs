/*
 * Wraps the chat drawer's message entry box and styles it for the selected channel. The
 * constructor finds the background, the input field, the bullet and the channel button by path,
 * then formats them for the starting channel. Selected and Edited share two flags, so a draft the
 * player has typed survives reselection until Reset clears it. Callers read the message through
 * Empty and GetText.
 */
using System.Linq;
using TMPro;
using Prime31.ZestKit;
using UnityEngine;
using UnityEngine.UI;

public class ChatInputField
{

    private TMP_InputField_Custom messageBox;
    private Text channelBullet;
    private Image talkBG;
    private Button channelButton;

    private bool editing;
    private bool enabled;

    public Text debugLabel;

    public ChatInputField(RectTransform chatDrawer, Channel selectedChannel)
    {

        // Each lookup searches under the object found just before it, so this order must stay, and
        // Format can run only once all four are set.
        talkBG = BaseMenuUI.FindComponent<Image>(chatDrawer, "InputAnimationMask/TalkBGX");
        messageBox = BaseMenuUI.FindComponent<TMP_InputField_Custom>(talkBG.transform, "ChatInputField");
        channelBullet = BaseMenuUI.FindComponent<Text>(messageBox.transform, "Bullet");
        channelButton = BaseMenuUI.FindComponent<Button>(talkBG.transform, "ChannelButton");

        Format(selectedChannel);
    }

    internal void Reset()
    {
        editing = false;
        enabled = false;
        messageBox.text = string.Empty;
    }

    /// <summary>
    /// On the first selection, before any edit, leftover text is wiped; once Edited has set
    /// editing, selecting again keeps the draft.
    /// </summary>
    internal void Selected()
    {
        messageBox.Select();
        messageBox.ActivateInputField();
        enabled = true;
        if (!editing)
            messageBox.text = string.Empty;
    }

    internal void Edited()
    {
        // Edits count only after Selected has run, so a text change made in code before selection
        // never marks the field as being edited.
        if (enabled)
            editing = true;
    }

    internal void Clear()
    {
        messageBox.text = string.Empty;
    }

    internal void Format(Channel chn)
    {
        // The new margins go to every TextMeshPro child of the field. The left margin is 60 when
        // the bullet shows and 20 when it is hidden, which keeps the text clear of the bullet.
        TextMeshProUGUI[] inputTexts = messageBox.GetComponentsInChildren<TextMeshProUGUI>();

        if (chn.UsesInputFieldBullet())
        {
            channelBullet.color = chn.GetTextColor();
            channelBullet.gameObject.SetActive(true);
            for (int i = 0; i < inputTexts.Length; i++)
            {
                inputTexts[i].margin = new Vector4(60, 0, 20, 0);
            }
            
        }
        else
        {
            channelBullet.gameObject.SetActive(false);
            for (int i = 0; i < inputTexts.Length; i++)
            {
                inputTexts[i].margin = new Vector4(20, 0, 20, 0);
            }
        }

        talkBG.sprite = chn.GetBGSprite();
        messageBox.GetComponent<Image>().sprite = chn.GetFieldSprite();

    }

    internal bool Empty()
    {
        return messageBox.text == string.Empty;
    }

    internal string GetText()
    {
        return messageBox.text;
    }

    internal Vector3 GetButtonCenterPosition()
    {
        // Moves the button's position right by half its world width. For example, a width of 80 at
        // lossyScale.x 0.5 adds 20, which lands on the centre when the pivot sits on the left
        // edge.
        return channelButton.transform.position + new Vector3(BaseMenuUI.GetWidthInPixels(channelButton.GetComponent<RectTransform>()) * channelButton.transform.lossyScale.x / 2f, 0, 0);

    }
}
