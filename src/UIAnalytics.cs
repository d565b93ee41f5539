/*
 * Sends a uiInteraction analytics event each time the Button on the same GameObject is clicked,
 * filled from four strings set in the Inspector.
 */
using UnityEngine;
using UnityEngine.UI;
using DeltaDNA;

public class UIAnalytics : MonoBehaviour {
    Button targetButton;

    public string uiLocation = string.Empty;

    public string uiAction = string.Empty;

    public string uiName = string.Empty;

    public string uiType = string.Empty;

    // Use this for initialization
    void Awake ()
    {
        // Needs a Button on the same GameObject to register the click listener.
        targetButton = GetComponent<Button>();

        targetButton.onClick.AddListener(SendAnalyticsMessage);
    }

    public void SendAnalyticsMessage()
    {
        GameEvent gameEvent = new GameEvent("uiInteraction");

        gameEvent.AddParam("UILocation", uiLocation)
                    .AddParam("UIAction", uiAction)
                    .AddParam("UIName", uiName)
                    .AddParam("UIType", uiType);



        DDNA.Instance.RecordEvent(gameEvent);
    }
}
