/*
 * Wraps the analytics SDK, the ads SDK and the attribution tracker in one persistent singleton
 * that the rest of the game reaches through Instance. Init starts the analytics SDK once,
 * registers for ads and configures the attribution tracker, and the Record methods then turn
 * gameplay moments into named GameEvents. Most of them do nothing until the SDK has started.
 * ShowEngagement asks the service whether a rewarded ad may be shown, plays it, and on close runs
 * GiveShopReward or GiveDailyBonusRoll, which raise the public reward events. isWatchingAd and
 * currentRewardedAd are shared across that whole ad flow.
 */
using UnityEngine;
using DeltaDNA;
using DeltaDNAAds;
using System.Collections.Generic;
using System;

public class DeltaDNAHelper : MonoBehaviour {



    #region Delegates

    /// <summary>
    /// Raised from GiveShopReward when a shop rewarded ad closes with the reward granted.
    /// </summary>
    public delegate void GemRewardDelegate();

    /// <summary>
    /// Subscribers are dropped after every shop ad close, so they must subscribe again before each
    /// ad.
    /// </summary>
    public event GemRewardDelegate OnGemReward;

    public delegate void BonusRollDelegate();

    /// <summary>
    /// Raised from GiveDailyBonusRoll when a daily-bonus ad closes with the reward granted; unlike
    /// OnGemReward it is not cleared after firing.
    /// </summary>
    public event BonusRollDelegate OnBonusRollReward;

    public delegate void AdStartedDelegate();

    public delegate void EventPrizeDelegate();

    /// <summary>
    /// Raised right after rewardedAd.Show() is called.
    /// </summary>
    public event AdStartedDelegate OnAdStart;

    #endregion

    #region DeltaDNA Constants

    /// <summary>
    /// Item and currency type labels written into transaction products: GEMS as a premium currency,
    /// and VIP as the type for VIP purchases.
    /// </summary>
    public const string PREMIUM = "PREMIUM";

    public const string GEMS = "GEMS";

    public const string VIP = "VIP";

    /// <summary>
    /// Holds the ad most recently created in ShowEngagement, so that the close and failure handlers
    /// can unsubscribe from it later.
    /// </summary>
    private RewardedAd currentRewardedAd = null;

    #endregion

    private static DeltaDNAHelper mInstance = null;

    /// <summary>
    /// Set in OnDestroy; once true, Instance returns null instead of creating a new helper.
    /// </summary>
    private static bool applicationIsQuitting;

    /// <summary>
    /// True from the moment an ad is shown until the close handler or ShowAdErrorMessage clears it.
    /// </summary>
    private bool isWatchingAd = false;

    /// <summary>
    /// Set by other code; RecordExitFromWorldToMainmenu reports it as the location, and it is an
    /// empty string if it was never set.
    /// </summary>
    public string lastUIAction = string.Empty;

    /// <summary>
    /// Sent as transactionServer in both real-money purchase events.
    /// </summary>
    private string server = "GOOGLE";

    #region DeltaDNA SDK API Method Initializer

    /// <summary>
    /// Keeps one helper alive across scene loads; a second copy destroys its own GameObject at
    /// once, before DontDestroyOnLoad or the mInstance assignment can run.
    /// </summary>
    void Awake()
    {
        if (mInstance != null && mInstance != this)
        {
            DestroyImmediate(this.gameObject);
            return;
        } 

        DontDestroyOnLoad(this.gameObject);
        mInstance = this;
    }

    /// <summary>
    /// Resets ad state and removes reward subscribers and the ad's close and failure handlers, so a
    /// later close of the old ad grants nothing here.
    /// </summary>
    public void CleanUpInstance()
    {
        isWatchingAd = false;
        OnGemReward = null;
        OnBonusRollReward = null;

        if (currentRewardedAd != null)
        {
            currentRewardedAd.OnRewardedAdClosed -= GiveDailyBonusRoll;
            currentRewardedAd.OnRewardedAdClosed -= GiveShopReward;
            currentRewardedAd.OnRewardedAdFailedToOpen -= RewardedAd_OnRewardedAdFailedToOpen;
        }
    }

    public void RecordRateUsPopup(int timesAsked, bool didRateUs)
    {
        if (!DDNA.Instance.HasStarted)
            return;

        GameEvent gameEvent = new GameEvent("rateUs");

        gameEvent.AddParam("timesAsked", timesAsked);
        gameEvent.AddParam("didRateUs", didRateUs);

        DDNA.Instance.RecordEvent(gameEvent);
    }

    /// <summary>
    /// Runs only after the SDK has started and unhooks itself from OnNewSession, so it acts at most
    /// once per subscription.
    /// </summary>
    private void InitAds()
    {
        if (!DDNA.Instance.HasStarted)
            return;

        DDNA.Instance.OnNewSession -= InitAds;
    }

    /// <summary>
    /// A second call after the SDK has started returns at once, so the SDK, ads registration and
    /// tracker setup happen only once.
    /// </summary>
    public void Init(string userID)
    {
        if (DDNA.Instance.HasStarted)
            return;

        DDNA.Instance.SetLoggingLevel(DeltaDNA.Logger.Level.INFO);

        // Tags every analytics event with the app version.
        DDNA.Instance.ClientVersion = Application.version;

        // Production
        DDNA.Instance.StartSDK(BuildHelper.deltaDnaKey, "http://collectYOUR_ENVIRONMENT.deltadna.net/collect/api", "http://engageYOUR_ENVIRONMENT.deltadna.net");

        // Reads the user ID only after StartSDK, so the logged value comes from the running SDK.
        Debug.Log("DeltaDNA UserID " + DDNA.Instance.UserID);

        // Initialize Smart Ads
        DDNASmartAds.Instance.RegisterForAds();


        // Sets the tracker's customer ID to the analytics user ID, so purchase reports in both
        // services point to the same player.
        AppsFlyer.setCustomerUserID(DDNA.Instance.UserID);

        AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");

        AppsFlyer.setAppID(Application.bundleIdentifier);

        AppsFlyer.setGCMProjectNumber("YOUR_GCM_PROJECT_NUMBER");

        // Conversion results come back as messages to a GameObject with the first name, calling
        // the success or the error method named in the next two arguments.
        AppsFlyer.loadConversionData("AppsFlyerTrackerCallbacks", "didReceiveConversionData", "didReceiveConversionDataWithError");
    }
    #endregion

    #region Local Notifications

    private void HandleDidReceivePushNotification(string jsonMessage)
    {
        Debug.Log("Push Notification Received " + jsonMessage);
    }

    /// <summary>
    /// Removes itself from the failure event, so it handles only the first failure after
    /// subscribing.
    /// </summary>
    private void HandleNotificationRegisterFailed(string message)
    {
        DDNA.Instance.AndroidNotifications.OnDidFailToRegisterForPushNotifications -= HandleNotificationRegisterFailed;
        Debug.LogError(" Notification Register Failed " + message);
    }

    /// <summary>
    /// Removes itself from the success event, so it logs registration only once.
    /// </summary>
    private void HandlePushNotificationRegister(string message)
    {
        DDNA.Instance.AndroidNotifications.OnDidRegisterForPushNotifications -= HandlePushNotificationRegister;
        Debug.Log("Notification Registered successfully " + message);
    }

    #endregion

    /// <summary>
    /// Lazily creates a GameObject holding the helper on first access; its Awake then makes that
    /// the singleton, and after OnDestroy this getter returns null.
    /// </summary>
    public static DeltaDNAHelper Instance {
        get
        {
            if (applicationIsQuitting)
                return null;

            if (mInstance == null)
            {
                GameObject obj = new GameObject("deltaDNAHelper");
                mInstance = obj.AddComponent<DeltaDNAHelper>();
            }
            return mInstance;
        }
    }

    public bool IsWatchingAd()
    {
        return isWatchingAd;
    }

    /// <summary>
    /// Detaches from the current ad so its callbacks do not reach this object, then, if this is the
    /// singleton, marks the application as quitting.
    /// </summary>
    void OnDestroy()
    {
        if (currentRewardedAd != null)
        {
            currentRewardedAd.OnRewardedAdFailedToOpen -= RewardedAd_OnRewardedAdFailedToOpen;
            currentRewardedAd.OnRewardedAdClosed -= GiveDailyBonusRoll;
            currentRewardedAd.OnRewardedAdClosed -= GiveShopReward;
        }

        if (mInstance == this)
            applicationIsQuitting = true;
    }

    /// <summary>
    /// Wraps the decision point name in a new Engagement and asks the ads SDK whether a rewarded ad
    /// is allowed there, without a network request.
    /// </summary>
    public bool IsRewardedAdsAvailable(string decisionPoint)
    {
        return DDNASmartAds.Instance.IsRewardedAdAllowed(new Engagement(decisionPoint));
    }

    /// <summary>
    /// Hides the loading screen and shows the out-of-ads popup. Instance may be null while the
    /// application is quitting, so the popup is skipped then.
    /// </summary>
    static void HideLoadingAndShowAdErrorMessage()
    {
        LoadingScreenController.HideLoading();

        if (DeltaDNAHelper.Instance != null)
            DeltaDNAHelper.Instance.ShowAdErrorMessage();
    }

    /// <summary>
    /// The loading screen is shown before the request, and every branch that shows an ad or an
    /// error hides it again.
    /// </summary>
    public void ShowEngagement(string decisionPoint)
    {
        LoadingScreenController.ShowLoading("Loading Ad");

        Engagement engagement = new Engagement(decisionPoint);

        DDNA.Instance.RequestEngagement(engagement,
            (Engagement response) =>
            {
                // The response has to carry a parameters object; an empty one counts as no ad and
                // shows the out-of-ads popup.
                if (response != null && response.JSON.ContainsKey("parameters"))
                {
                    Dictionary<string, object> parameters = (Dictionary<string, object>)response.JSON["parameters"];

                    if (parameters == null || parameters.Count == 0)
                    {
                        HideLoadingAndShowAdErrorMessage();
                    }
                    else
                    {
                        // The cast assumes adShowPoint is present as a bool whenever parameters is
                        // non-empty; a missing key throws inside the callback.
                        bool adShowPoint = (bool)parameters["adShowPoint"];

                        if (adShowPoint)
                        {
                            // Show ads
                            RewardedAd rewardedAd = RewardedAd.Create(response);

                            if (rewardedAd != null)
                            {
                                // Stored before any handler is attached, because the close and
                                // failure handlers unsubscribe through this field.
                                currentRewardedAd = rewardedAd;

                                if (parameters.ContainsKey("rewardType"))
                                {
                                    string rewardType = (string)parameters["rewardType"];

                                    // The engagement's rewardType chooses the close handler: GEMS
                                    // pays out through GiveShopReward and EXTRA_ROLL through
                                    // GiveDailyBonusRoll.
                                    if (rewardType.CompareTo(DeltaDNAHelper.REWARD_TYPES.GEMS) == 0)
                                    {
                                        // Offer is for shop diamonds
                                        rewardedAd.OnRewardedAdClosed += GiveShopReward;
                                    }
                                    else if (rewardType.CompareTo(DeltaDNAHelper.REWARD_TYPES.EXTRA_ROLL) == 0)
                                    {
                                        // Offer is for daily bonus extra roll
                                        rewardedAd.OnRewardedAdClosed += GiveDailyBonusRoll;
                                    }
                                    else
                                    {
                                        HideLoadingAndShowAdErrorMessage();
                                        return;
                                    }

                                    // Attached for either known reward type.
                                    rewardedAd.OnRewardedAdFailedToOpen += RewardedAd_OnRewardedAdFailedToOpen;

                                    // Data API Object has valid data, show Ad
                                    LoadingScreenController.HideLoading();

                                    // Set before Show so that IsWatchingAd already reports true
                                    // while the ad is opening.
                                    isWatchingAd = true;

                                    rewardedAd.Show();

                                    if (OnAdStart != null)
                                        OnAdStart();
                                }
                                else
                                {
                                    HideLoadingAndShowAdErrorMessage();
                                }
                            }
                            else
                            {
                                HideLoadingAndShowAdErrorMessage();
                            }
                        }
                        else
                        {
                            HideLoadingAndShowAdErrorMessage();
                        }
                    }
                }
            },
            (Exception exception) =>
            {
                // A failed request is logged and reported with the out-of-ads popup.
                Debug.LogError("Engangement encountered error: " + exception.Message);

                HideLoadingAndShowAdErrorMessage();
            });
    }

    /// <summary>
    /// Clears the watching flag, then shows the out-of-ads popup through the root UI controller
    /// when one exists (on the given black veil layer), and otherwise through the main menu popup
    /// anchored on the shop.
    /// </summary>
    public void ShowAdErrorMessage(int blackVeilLayer = 0)
    {
        isWatchingAd = false;

        if (ControllerHelper.rootUI != null)
        {
            BluePopupUI.SetPopupValue(
                PopupMode.JustAction,
                MainMenuShopLogic.outOfAdsTitle,
                MainMenuShopLogic.outOfAdsBody,
                TextManager.GetText("Close"),
                "Cancel",
                null,
                null,
                0f,
                blackVeilLayer);

            ControllerHelper.rootUI.OnOrOffMenu(typeof(BluePopupUI));
        }
        else
        {
            MainMenuLogic mainmenu = GameObject.FindObjectOfType<MainMenuLogic>();

            if (mainmenu != null)
            {
                MainMenuShop mainmenuShop = GameObject.FindObjectOfType<MainMenuShop>();

                mainmenu.ShowGeneralPopup(mainmenuShop.transform, MainMenuShopLogic.outOfAdsTitle, MainMenuShopLogic.outOfAdsBody, TextManager.GetText("Close"), string.Empty, PopupMode.JustClose, null);
            }
        }
    }

    /// <summary>
    /// Shows the out-of-ads popup, clears isWatchingAd, and unhooks itself from the current ad so
    /// that ad's failure reports once.
    /// </summary>
    void RewardedAd_OnRewardedAdFailedToOpen(string mesg)
    {
        ShowAdErrorMessage();

        isWatchingAd = false;
        currentRewardedAd.OnRewardedAdFailedToOpen -= RewardedAd_OnRewardedAdFailedToOpen;
    }

    /// <summary>
    /// On a granted reward marks the daily-bonus ad as ready on the player data and raises
    /// OnBonusRollReward; in every case detaches from the ad and clears isWatchingAd.
    /// </summary>
    void GiveDailyBonusRoll(bool canGiveReward)
    {
        if (canGiveReward)
        {
            StaticPlayer.playerData.isReadyToWatchDailyBonusAd = true;

            if (OnBonusRollReward != null)
                OnBonusRollReward();
        }

		if (currentRewardedAd != null) {
			currentRewardedAd.OnRewardedAdClosed -= GiveDailyBonusRoll;
			currentRewardedAd.OnRewardedAdFailedToOpen -= RewardedAd_OnRewardedAdFailedToOpen;
		}

        isWatchingAd = false;
    }

    /// <summary>
    /// On a granted reward stamps the last shop ad time, sends the server message and raises
    /// OnGemReward; then detaches from the ad and clears isWatchingAd.
    /// </summary>
    void GiveShopReward(bool canGiveReward)
    {
        if (canGiveReward)
        {
            if (StaticPlayer.playerData != null)
            {
                // Player data can be null here, and then the time stamp and the server message are
                // skipped, but OnGemReward is still raised.
                StaticPlayer.playerData.lastShopAdWatchTime = JalvovikTime.Get(); OutgoingMessages.AdWatchedFromShop();
            }


            if (OnGemReward != null)
                OnGemReward();
        }

		if (currentRewardedAd != null) {
			currentRewardedAd.OnRewardedAdClosed -= GiveShopReward;
			currentRewardedAd.OnRewardedAdFailedToOpen -= RewardedAd_OnRewardedAdFailedToOpen;
		}

        isWatchingAd = false;

        // Cleared so gem listeners registered for this ad cannot fire for a later one.
        OnGemReward = null;
    }

    #region DDNA Analytics Method
    public struct DecisionPoints
    {
        public const string InGameShop = "InGameShop";
        public const string dailyBonus = "dailyBonus";
    }

    public struct PARAMS
    {
        public const string rewardType = "rewardType";
        public const string parameters = "parameters";
        public const string adShowPoint = "adShowPoint";
        public const string tutorialStep = "tutorialStep";
        public const string gemsAmount = "gemsAmount";
        public const string gender = "gender";
        public const string userLevel = "userLevel";
        public const string action = "action";
    }

    /// <summary>
    /// Values matched against the engagement's rewardType in ShowEngagement.
    /// </summary>
    public struct REWARD_TYPES
    {
        public const string GEMS = "GEMS";
        public const string EXTRA_ROLL = "EXTRA_ROLL";
    }

    /// <summary>
    /// This event can use when the player entering any world from mainmenu
    /// </summary>
    /// Custom

    public void SetupWorld(string worldState)
    {
        if (!DDNA.Instance.HasStarted) return;

        // Records the world entry as a button click, so for worldState "Forest" the UIName is
        // "Enter/Forest".
        GameEvent gameEvent = new GameEvent("uiInteraction")
            .AddParam("UIAction", "Click")
            .AddParam("UILocation", "Mainmenu/Worlds")
            .AddParam("UIType", "button")
            .AddParam("UIName", "Enter/" + worldState);

        DDNA.Instance.RecordEvent(gameEvent);
    }

    /// <summary>
    /// This event can use while helping the player about the game
    /// Unity UI
    /// </summary>
    ///

    public void HelpEvent()
    {
        if (!DDNA.Instance.HasStarted) return;

        GameEvent gameEvent = new GameEvent("helpInteraction");

        DDNA.Instance.RecordEvent(gameEvent);
    }

    /// <summary>
    /// This event can use when the user provides the required data and completes registeration
    /// </summary>
    /// Custom

    public void RecordRegisterComplete()
    {
        if (!DDNA.Instance.HasStarted) return;

        GameEvent gameEvent = new GameEvent("registeration")
                    .AddParam("action", "Complete");

        DDNA.Instance.RecordEvent(gameEvent);
    }

    /// <summary>
    /// This event can use when the user failed to provide some info and can't resume the registeration
    /// </summary>
    /// Custom
    /// 
    public void RecordRegisterFailed()
    {
        if (!DDNA.Instance.HasStarted) return;

        GameEvent gameEvent = new GameEvent("registeration")
                    .AddParam("action", "Failed");

        DDNA.Instance.RecordEvent(gameEvent);
    }

    /// <summary>
    /// Records a gem-paid item pack as a PURCHASE transaction: the received items, typed Itempack,
    /// against gemsUsed spent as the GEMS premium virtual currency.
    /// </summary>
    public void RecordItemPackPayment(string itempackName, string[] itemList, int[] itemAmount, int gemsUsed)
    {
        GameEvent gameEvent = new GameEvent("transaction");

        Product itemReceived = new Product();

        // itemAmount is read at the same index as itemList, so it needs at least as many entries;
        // an empty itemList gives an empty received product.
        for (int i = 0; i < itemList.Length; i++)
        {
            itemReceived.AddItem(itemList[i], "Itempack", itemAmount[i]);
        }

        gameEvent.AddParam("transactionType", "PURCHASE");
        gameEvent.AddParam("transactionName", itempackName);
        gameEvent.AddParam("productsReceived", itemReceived);
        gameEvent.AddParam("productsSpent", new Product()
                            .AddVirtualCurrency(GEMS, PREMIUM, gemsUsed));

        DDNA.Instance.RecordEvent(gameEvent);
    }
    #endregion






    #region AWS Connection Server
    /// <summary>
    /// This event can use to record the error pattern while playing on IRC XMPP server
    /// </summary>
    /// Unity UI

    public void RecordIRCConnectionError(string msg)
    {
        if (!DDNA.Instance.HasStarted) return;

        GameEvent gameEvent = new GameEvent("ircConnectError")
                    .AddParam("message", msg);

        DDNA.Instance.RecordEvent(gameEvent);
    }
    #endregion


    #region DDNA In Game Shop Payment
    /***
     * Below functions are use to track Global IAP Payment 
     * 
     ***/

    /// <summary>
    /// This event can use to track the IAP (GEMS) payment that the user made
    /// </summary>
    public void RecordIGEMAPPurchase(string isoCurrencyCode, decimal price, int prize, string title, string transactionID, string productID, string receipt)
    {
        // Records the gem purchase with prize gems received as a premium item, and the price
        // converted by the SDK for the real-currency amount spent; transactionReceiptSignature
        // carries the transactionID argument.
        GameEvent transactionEvent = new GameEvent("transaction")
                            .AddParam("transactionName", title)
                            .AddParam("productID", productID)
                            .AddParam("transactionServer", server)
                            .AddParam("transactionReceipt", receipt)
                            .AddParam("transactionReceiptSignature", transactionID)
                            .AddParam("transactionType", "PURCHASE")
                            .AddParam("productsReceived", new Product()
                                .AddItem(GEMS, PREMIUM, prize))
                            .AddParam("productsSpent", new Product()
                                .SetRealCurrency(isoCurrencyCode, Product.ConvertCurrency(isoCurrencyCode, price)));

        DDNA.Instance.RecordEvent(transactionEvent);

        // Reports the same purchase to the attribution tracker as af_purchase, with the revenue as
        // the decimal price's string form and a fixed quantity of one.
        Dictionary<string, string> eventValues = new Dictionary<string, string>();
        eventValues.Add("af_currency", isoCurrencyCode);
        eventValues.Add("af_revenue", price.ToString());
        eventValues.Add("af_quantity", "1");

        AppsFlyer.trackRichEvent("af_purchase", eventValues);
    }

    /// <summary>
    /// This event can use to track the IAP (VIP) payment that the user made
    /// </summary>
    public void RecordIVIPAPPurchase(string isoCurrencyCode, decimal price, int prize, string title, string transactionID, string productID, string receipt)
    {
        // Same flow as the gem purchase, except that the received item is named by the product
        // title and typed VIP.
        GameEvent transactionEvent = new GameEvent("transaction")
                            .AddParam("transactionName", title)
                            .AddParam("productID", productID)
                            .AddParam("transactionServer", server)
                            .AddParam("transactionReceipt", receipt)
                            .AddParam("transactionReceiptSignature", transactionID)
                            .AddParam("transactionType", "PURCHASE")
                            .AddParam("productsReceived", new Product()
                                .AddItem(title, VIP, prize))
                            .AddParam("productsSpent", new Product()
                                .SetRealCurrency(isoCurrencyCode, Product.ConvertCurrency(isoCurrencyCode, price)));

        DDNA.Instance.RecordEvent(transactionEvent);

        Dictionary<string, string> eventValues = new Dictionary<string, string>();
        eventValues.Add("af_currency", isoCurrencyCode);
        eventValues.Add("af_revenue", price.ToString());
        eventValues.Add("af_quantity", "1");

        AppsFlyer.trackRichEvent("af_purchase", eventValues);
    }
    #endregion


    #region DDNA Gameplay

    /// <summary>
    /// This event can use when the player's level-up happens and Cloud Code functions can use the event to
    /// send message to its activity server
    /// </summary>
    public void RecordLevelup(int level)
    {
        if (!DDNA.Instance.HasStarted) return;

        GameEvent gameEvent = new GameEvent("levelUp").AddParam("userLevel", level);

        DDNA.Instance.RecordEvent(gameEvent);
    }

    #endregion

    #region DDNA Character

    /// <summary>
    /// This event can use when the user completes the character selection process (when they are in login scene 1)
    /// Can be used to keep track about the character gender that the user selected, so that we can analysis their gameplay data 
    /// based on their character gender selection
    /// </summary>

    public void RecordCharacterSelection(string gender)
    {
        if (!DDNA.Instance.HasStarted) return;

        // The gender is sent in upper case, so "female" is recorded as "FEMALE".
        GameEvent gameEvent = new GameEvent("characterSelectionCompleted").AddParam("gender", gender.ToUpper());

        DDNA.Instance.RecordEvent(gameEvent);

        // Upload sends queued events at once instead of waiting for the SDK's own upload.
        DDNA.Instance.Upload();
    }

    #endregion

    #region Daily Bonus
    /// <summary>
    /// This event can use when the user opens a daily bonus chest
    /// </summary>
    /// <param name="location"></param>

    public void RecordOpenDailyBonusBox(string location)
    {
        if (!DDNA.Instance.HasStarted) return;

        GameEvent gameEvent = new GameEvent("openDailyBonusBox").AddParam("location", location);

        DDNA.Instance.RecordEvent(gameEvent);
    }

    /// <summary>
    /// This event can use when the user receives something from his daily bonus
    /// </summary>
    /// <param name="location"></param>
    /// <param name="item"></param>
    public void RecordItemReceivedFromDailyBonus(string location, string item)
    {
        if (!DDNA.Instance.HasStarted) return;

        GameEvent gameEvent = new GameEvent("dailyBonus_item_Received")
                    .AddParam("location", location)
                    .AddParam("itemName", item);

        DDNA.Instance.RecordEvent(gameEvent);
    }

    #endregion
    #region CHAT

    /// <summary>
    /// This event can use when the user performs chat actions (send request, got request, accepted, declined, blocked)
    /// </summary>
    /// 
    public void RecordFriendAction(string actionName)
    {
        if (!DDNA.Instance.HasStarted) return;

        GameEvent gameEvent = new GameEvent("friend_Request")
                        .AddParam("action", actionName);

        DDNA.Instance.RecordEvent(gameEvent);
    }

    public void RecordMassMessage()
    {
        if (!DDNA.Instance.HasStarted) return;

        GameEvent gameEvent = new GameEvent("mass_message");

        DDNA.Instance.RecordEvent(gameEvent);
    }

    #endregion

    #region DDNA Gems

    public void SendLoginGems(int gemsAmount)
    {
        if (!DDNA.Instance.HasStarted) return;

        GameEvent gameEvent = new GameEvent("loginGems")
                    .AddParam("gemsAmount", gemsAmount);

        DDNA.Instance.RecordEvent(gameEvent);
    }

    #endregion

    #region DDNA Tutorial

    public void RecordTutorialComplete()
    {
        if (!DDNA.Instance.HasStarted) return;

        // A saved PlayerPrefs flag makes this event go out at most once per device storage; the
        // flag is saved before the event is recorded.
        if (PlayerPrefs.HasKey("tutorialCompleted")) return;

        PlayerPrefs.SetInt("tutorialCompleted", 1);
        PlayerPrefs.Save();

        GameEvent gameEvent = new GameEvent("tutorialCompleted");

        DDNA.Instance.RecordEvent(gameEvent);

        DDNA.Instance.Upload();
    }

    public void RecordTutorialStep(string tutorialStep)
    {
        if (!DDNA.Instance.HasStarted) return;

        // Each step has its own PlayerPrefs key, so step "3" uses "TutorialStep3" and is reported
        // once, while other steps are still sent.
        if (PlayerPrefs.HasKey("TutorialStep" + tutorialStep)) return;

        PlayerPrefs.SetInt("TutorialStep" + tutorialStep, 1);
        PlayerPrefs.Save();

        GameEvent gameEvent = new GameEvent("tutorialStep")
                    .AddParam("tutorialStep", tutorialStep);

        DDNA.Instance.RecordEvent(gameEvent);
        DDNA.Instance.Upload();
    }
    #endregion

    #region DDNA Quests

    public void RecordQuestPhaseComplete(string questID, int questPhase)
    {
        if (!DDNA.Instance.HasStarted) return;

        GameEvent gameEvent = new GameEvent("questPhaseCompleted")
                    .AddParam("questID", questID)
                    .AddParam("questPhase", questPhase);

        DDNA.Instance.RecordEvent(gameEvent);
    }

    #endregion

    public void RecordExitFromWorldToMainmenu(string worldName)
    {
        if (!DDNA.Instance.HasStarted) return;

        // Uses the lastUIAction value as it stands when called, so it needs to be set before this
        // runs.
        GameEvent gameEvent = new GameEvent("exitToMainmenu")
                            .AddParam("location", lastUIAction)
                            .AddParam("worldName", worldName);

        DDNA.Instance.RecordEvent(gameEvent);

        Debug.Log("Exit To mainmenu Event Recorded UILocation " + lastUIAction + " From World " + worldName);

        DDNA.Instance.Upload();
    }

    /// <summary>
    /// Location labels for the daily bonus events, separating VIP from regular chests.
    /// </summary>
    public struct DailyBonusLocation
    {
        public const string VIP = "VIP";
        public const string Regular = "REGULAR";
    }

    #region DDNA Ads Life Cycle

    /// <summary>
    /// Stops the analytics SDK and destroys this GameObject, which runs OnDestroy, so Instance
    /// returns null from then on.
    /// </summary>
    public void StopDelta()
    {
        if (DDNA.Instance != null)
            DDNA.Instance.StopSDK();

        DestroyImmediate(this.gameObject);
    }

    #endregion
}
