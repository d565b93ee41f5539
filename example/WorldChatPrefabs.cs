// The chat's share of the world HUD prefab: the chat drawer's message field (TMP_InputField_Custom)
// with its events as the prefab's persistent calls hold them — an edit reaches ChatUI.TextFieldEdited,
// the end of an edit (enter, or the field losing focus) ChatUI.TextFieldEndEdit, which sends the line.
// The chat window behind the drawer passes a finger held on it to ChatUI.OnHoldClick, which
// highlights the line under it (the tap-and-hold ring) and, once lifted, offers the line's player.
// The ChatUI itself sits on the chat drawer (WorldSocialPrefabs puts it there with the chat window).
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public static class WorldChatPrefabs
{
    // The message field under the talk background: its text and placeholder, and its events.
    public static TMP_InputField_Custom InputField(Transform talk)
    {
        var field = WorldUiPrefabs.Ui<TMP_InputField_Custom>(talk, "ChatInputField");
        field.placeholder = WorldUiPrefabs.Ui<TextMeshProUGUI>(talk, "ChatInputField/Placeholder");
        field.textComponent = WorldUiPrefabs.Ui<TextMeshProUGUI>(talk, "ChatInputField/Placeholder/Text");
        var calls = field.gameObject.AddComponent<ChatFieldCalls>();
        field.onValueChanged.AddListener(calls.Edited);
        field.onEndEdit.AddListener(calls.EndEdit);
        return field;
    }

    // The chat window hangs from the top of the screen down to the drawer, its lines from its top;
    // the highlight behind a held line is hidden until a line is held. A finger on the window goes
    // to the chat.
    public static void Window(Transform window)
    {
        foreach (var path in new[] { "", "ViewportX", "ViewportX/ContentX" })
        {
            ((RectTransform)window.Find(path)).pivot = new Vector2(0.5f, 1f);
        }
        window.Find("ViewportX/SpeechBGX").gameObject.SetActive(false);
        var calls = window.gameObject.AddComponent<ChatWindowCalls>();
        var trigger = window.gameObject.AddComponent<EventTrigger>();
        var down = new EventTrigger.Entry { eventID = EventTriggerType.PointerDown };
        down.callback.AddListener(calls.PointerDown);
        var up = new EventTrigger.Entry { eventID = EventTriggerType.PointerUp };
        up.callback.AddListener(calls.PointerUp);
        trigger.triggers.Add(down);
        trigger.triggers.Add(up);
    }
}

// The message field's persistent calls: the chat drawer's ChatUI methods, called without the text.
public class ChatFieldCalls : MonoBehaviour
{
    public void Edited(string text) => GetComponentInParent<ChatUI>().TextFieldEdited();

    public void EndEdit(string text) => GetComponentInParent<ChatUI>().TextFieldEndEdit();
}

// The chat window's persistent calls: the chat drawer's ChatUI (the window's container is the
// drawer's sibling).
public class ChatWindowCalls : MonoBehaviour
{
    ChatUI Chat => transform.parent.parent.Find("ChatDrawer").GetComponent<ChatUI>();

    public void PointerDown(BaseEventData eventData) => Chat.OnHoldClick(true);

    public void PointerUp(BaseEventData eventData) => Chat.OnHoldClick(false);
}
