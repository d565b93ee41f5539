/*
 * Shows a message bubble by activating, scaling and placing it and writing text into the
 * InfoMessage label under MessageBG; hiding only deactivates it.
 */
using UnityEngine;
using TMPro;

public class BotPopupUI : MonoBehaviour
{
    public void Show(Vector3 localScale, Vector3 localPos, string textToShow)
    {
        this.gameObject.SetActive(true);
        this.transform.localScale = localScale;
        this.transform.localPosition = localPos;
        SetText(textToShow);
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    public void SetText(string message)
    {
        BaseMenuUI.FindComponent<TextMeshProUGUI>(this.transform, "MessageBG/InfoMessage").text = message;
    }
}
