/*
 * Registers Steam callbacks for overlay open/close and microtransaction authorization, and drives
 * the gem-pack purchase flow. StartIapPurchase shows a loading screen and sends the user's Steam
 * ID, game language and item id through OutgoingMessages. When Steam authorizes the order,
 * OnMicroTransactionAuthorized appends the order ID to a comma-separated "PendingSteamOrders"
 * string in PlayerPrefs before sending a purchase confirmation. FinalizePossiblePendingIAPs
 * re-sends a confirmation for every order ID still stored in that string. Callbacks are registered
 * only if SteamManager is initialized when the component is enabled.
 */
using UnityEngine;
using Steamworks;

/* Manages all the Steam events we will be interested in.
 * We want to know when we need to show the Overlay (we click on the Shop button), when the Microtransaction Returns and so on.
 * We will also register the Callbacks for Microtransactions here. 
 * */

public class SteamGameManager : MonoBehaviour
{
    /// <summary>
    /// Held in a field so the Steamworks.NET registration stays referenced for as long as this
    /// component lives.
    /// </summary>
    protected Callback<GameOverlayActivated_t> m_GameOverlayActivated;

    protected Callback<MicroTxnAuthorizationResponse_t> m_MicroTransactionAuthorization;

    void OnEnable()
    {
        // If Steam is not ready at enable time, no callbacks are registered, so authorization
        // responses for purchases are never handled here.
        if (SteamManager.Initialized)
        {
            // Callback for the activation of the Overlay window
            m_GameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);

            // Callback for Microtransactions
            m_MicroTransactionAuthorization = Callback<MicroTxnAuthorizationResponse_t>.Create(OnMicroTransactionAuthorized);

            // Send the Notifications to the Top Left Corner
            SteamUtils.SetOverlayNotificationPosition(ENotificationPosition.k_EPositionTopLeft);
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void OnGameOverlayActivated(GameOverlayActivated_t pCallback)
    {
        // m_bActive is a byte flag, so any non-zero value means the overlay opened.
        if (pCallback.m_bActive != 0)
        {
            Debug.Log("Steam Overlay has been activated");
        }
        else
        {
            Debug.Log("Steam Overlay has been closed");
        }
    }

    /// <summary>
    /// Static, so shop code can call it without an instance. The purchase completes asynchronously
    /// through OnMicroTransactionAuthorized.
    /// </summary>
    public static void StartIapPurchase(int itemId)
    {
        if (SteamManager.Initialized)
        {
            LoadingScreenController.ShowLoading ("Making purchase...", false, string.Empty, 0f, true);
            Debug.Log ("Sending IAP purchase request");
            CSteamID steamID = SteamUser.GetSteamID();
            string currentGameLanguage = SteamApps.GetCurrentGameLanguage();
            OutgoingMessages.SendSteamInAppRequest (steamID.m_SteamID, currentGameLanguage, itemId);
        }
        else
        {
            Debug.Log("Cannot send purchase request, Steam not initalized");
        }
    }

    /// <summary>
    /// Retries confirmations for orders that OnMicroTransactionAuthorized recorded. Empty segments
    /// and non-numeric entries are skipped, so "123,,abc,456" sends confirmations only for 123 and
    /// 456.
    /// </summary>
    public static void FinalizePossiblePendingIAPs()
    {
        string pendingSteamOrders = PlayerPrefs.GetString("PendingSteamOrders", string.Empty);
        if (pendingSteamOrders.Length > 0)
        {
            string[] pendingSteamOrdersArray = pendingSteamOrders.Split(',');
            if (pendingSteamOrdersArray != null && pendingSteamOrdersArray.Length > 0)
            {
                for (int i = 0; i < pendingSteamOrdersArray.Length; i += 1)
                {
                    if (pendingSteamOrdersArray[i] != null && pendingSteamOrdersArray[i].Length > 0)
                    {
                        ulong result = 0;
                        if (ulong.TryParse(pendingSteamOrdersArray[i], out result))
                        {
                            OutgoingMessages.SendSteamPurchaseConfirmation(SteamUser.GetSteamID().m_SteamID, result);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Persisting the order ID and saving before sending the confirmation means an exit before the
    /// confirmation is handled still leaves the ID for FinalizePossiblePendingIAPs.
    /// </summary>
    private void OnMicroTransactionAuthorized(MicroTxnAuthorizationResponse_t pCallback)
    {
        if (SteamManager.Initialized)
        {
            Debug.Log("Got purchase authorized response");
            if (pCallback.m_bAuthorized != 0)
            {
                Debug.Log("Valid purchase");
                string pendingSteamOrders = PlayerPrefs.GetString("PendingSteamOrders", string.Empty);
                if (pendingSteamOrders.Length > 0)
                {
                    // Example: stored "111" and new order 222 give "111,222"; an empty store gives
                    // just "222".
                    pendingSteamOrders = pendingSteamOrders + "," + pCallback.m_ulOrderID.ToString();
                }
                else
                {
                    pendingSteamOrders = pCallback.m_ulOrderID.ToString();
                }
                PlayerPrefs.SetString("PendingSteamOrders", pendingSteamOrders);
                // Writes PlayerPrefs to disk immediately rather than waiting for a normal
                // application quit.
                PlayerPrefs.Save();
                OutgoingMessages.SendSteamPurchaseConfirmation(SteamUser.GetSteamID().m_SteamID, pCallback.m_ulOrderID);
            }
            else
            {
                // A denied purchase stores nothing and only clears the loading screen opened by
                // StartIapPurchase.
                LoadingScreenController.HideLoading();
                Debug.Log ("Invalid steam purchase!");
            }
        }
    }
}
