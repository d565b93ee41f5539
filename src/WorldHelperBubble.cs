/*
 * Shows one shared help bubble, created on first use from the pool manager's prefab and reused
 * after that. Each request moves it under the asking transform with new text. Any left mouse click
 * closes it, except in the frame it was opened, so the click that opened it does not close it
 * again.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class WorldHelperBubble : MonoBehaviour
{
    /// <summary>
    /// Cleared in OnDestroy so GetInstance builds a new bubble after the old one is destroyed.
    /// </summary>
    static WorldHelperBubble bubbleInstance = null;
    TextMeshProUGUI labelText;
    bool wasActivatedThisFrame = false;

    void OnDestroy()
    {
        bubbleInstance = null;
    }

    public static WorldHelperBubble GetInstance()
    {
        if (bubbleInstance == null)
        {
            bubbleInstance = Instantiate(GameObject.Find("ObjectPool").GetComponent<MainMenuPoolManager>().prefabHelperBubble).GetComponent<WorldHelperBubble>();
            bubbleInstance.labelText = bubbleInstance.transform.Find("Label").GetComponent<TextMeshProUGUI>();
        }
        return bubbleInstance;
    }

    void Setup(string _text, Vector3 _localPosition)
    {
        if (labelText != null)
        {
            labelText.text = _text;
        }
        transform.localPosition = _localPosition;
    }

    public static void ModifyBubble(Transform newParent, string _text, Vector3 _localPosition)
    {
        WorldHelperBubble tempBubble = GetInstance();

        if (tempBubble != null)
        {
            tempBubble.wasActivatedThisFrame = true;
            tempBubble.gameObject.SetActive(true);
            tempBubble.transform.SetParent(newParent);
            tempBubble.transform.localScale = Vector3.one;
            tempBubble.Setup(_text, _localPosition);
        }
    }

    public static void Close()
    {
        if (bubbleInstance != null)
        {
            bubbleInstance.gameObject.SetActive(false);
            bubbleInstance.wasActivatedThisFrame = false;
        }
    }

    void Update()
    {
        if (bubbleInstance != null)
        {
            if (Input.GetMouseButtonDown(0) && !bubbleInstance.wasActivatedThisFrame)
            {
                ControllerHelper.audioManager.PlayButtonClick();
                bubbleInstance.gameObject.SetActive(false);
            }
            // Cleared after the check, so the protection set by ModifyBubble lasts for one Update.
            bubbleInstance.wasActivatedThisFrame = false;
        }
    }
}
