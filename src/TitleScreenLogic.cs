/*
 * Drives the title screen's startup. A coroutine finds the network client, opens its connection,
 * waits for player data, then picks and loads the next scene while a progress bar advances through
 * a fixed fraction per stage. Update polls the client's connection and version flags and raises
 * native Android alert dialogs, each at most once per five seconds; their buttons call back
 * through the static instance to retry or open an update link. Loading status only moves forward
 * and the bar width never shrinks. The static AllowSceneChange fades out and destroys the title UI
 * and merges the title scene into a newly loaded one.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using Prime31.ZestKit;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Handles building the network client, TCP connections and Player data
/// </summary>
public class TitleScreenLogic : MonoBehaviour
{
    public GameObject loadingScreenPrefab;
    public Canvas canvas;
    public Image progressBar;
    public TextMeshProUGUI tipsText;
    public GameObject popupPrefab;
    public GameObject instructionEventListenerPrefab;

    /// <summary>
    /// Prefix for localized tip keys; ShowRandomLoadingScreenTip appends a random index, so index 3
    /// gives TITLE_LOADING_TIP_3.
    /// </summary>
    private const string loadingTipString = "TITLE_LOADING_TIP_";
    /// <summary>
    /// Counts down from minWaitTime in Update. It is static so the static AllowSceneChange can wait
    /// on it, and while it is above zero Single scene activation and the bar width are held back.
    /// </summary>
    private static float waitTimeTimer = 0;
    /// <summary>
    /// Full bar width at fill 1, measured in Start before the bar is collapsed to zero width.
    /// </summary>
    private float progressBarMaxWidth;
    private const float minWaitTime = 2.0f;

    /// <summary>
    /// Fill fraction reached at each Status, indexed by the enum's integer value, so GotPlayerData
    /// (4) maps to 0.4. With ten entries, index loadingStatus + 1 stays in range up to
    /// CharacterImagesLoaded (8).
    /// </summary>
    private float[] statusBarPercentages = { 0, 0, 0.1f, 0.15f, 0.4f, 0.6f, 0.95f, 1f, 1f, 1f};
    /// <summary>
    /// Share of the gap to the next stage added per frame by AnimateProgressBar; from
    /// GotTCPConnection (0.15) toward 0.4 it adds 0.25 * 0.03 = 0.0075 per frame.
    /// </summary>
    private const float progressBarSpeed = 0.03f;
    /// <summary>
    /// Stages in loading order; the &gt;= and &lt; comparisons on loadingStatus depend on these
    /// increasing values.
    /// </summary>
    private enum Status
    {
        None = 0,
        Start = 1,
        GotNetworkClient = 2,
        GotTCPConnection = 3,
        GotPlayerData = 4,
        StartSceneLoad = 5,
        StartNextSceneAwake = 6,
        NextSceneLoaded = 7,
        CharacterImagesLoaded = 8
    }

    /// <summary>
    /// Earliest time the connection-failed dialog may be raised again, set five seconds ahead
    /// whenever it is shown.
    /// </summary>
    private float lastConnectionIssueComplainTime = 0;
    /// <summary>
    /// True while the retry dialog is open, so Update and the maintenance and already-connected
    /// handlers never stack a second one; cleared by RetryConnection.
    /// </summary>
    private bool isConnectionRetryVisible = false;

    /// <summary>
    /// Same throttle pair for the update-required dialog; the flag is cleared when that dialog's
    /// button is clicked.
    /// </summary>
    private float lastUpdateAvailableComplainTime = 0;
    private bool isUpdateAvailableVisible = false;

    /// <summary>
    /// Same throttle pair for the client-newer-than-server dialog; cleared by RetryConnection.
    /// </summary>
    private float lastClientTooNewComplainTime = 0;
    private bool isClientTooNewVisible = false;

    /// <summary>
    /// Static so the static AllowSceneChange can refuse to merge twice; reset by ResetForConnect.
    /// </summary>
    private static bool sceneIsMerging = false;
    /// <summary>
    /// Set once an async load starts so a second AsyncLoad call exits immediately.
    /// </summary>
    private static bool sceneIsLoading = false;

    /// <summary>
    /// Since SetProgressBarState only moves forward, the calls with Status.Start in Awake, Start
    /// and ResetForConnect leave this value unchanged.
    /// </summary>
    private Status loadingStatus = Status.Start;

    /// <summary>
    /// Duration of the title UI fade in AllowSceneChange, read from the instance found in the
    /// scene.
    /// </summary>
    public float fadeOutDuration = 0.5f;

    /// <summary>
    /// The title screen's own view of the connection, separate from the client's status. TimedOut
    /// ends WaitForConnection and WaitForPlayerData and freezes AnimateProgressBar.
    /// </summary>
    private enum ConnectionStatus
    {
        NotConnected = 0,
        TCPConnection = 1,
        GotPlayerData = 2,
        TimedOut = 3
    }
    private ConnectionStatus titleScreenConnectionStatus = ConnectionStatus.NotConnected;
    /// <summary>
    /// Kept so RetryConnection can stop the running connection sequence before starting a fresh
    /// one.
    /// </summary>
    private Coroutine waitForConnectionCoroutine;

    /// <summary>
    /// Creates the persistent loading screen only when none exists yet, so coming back to this
    /// scene does not duplicate it, then clears player state for a new connect.
    /// </summary>
    private void Awake()
    {
        if(LoadingScreenController.GetInstance() == null)
        {
            GameObject loadingGO = Instantiate(loadingScreenPrefab) as GameObject;
            // Survives scene loads because AsyncLoad shows it as the next scene activates.
            DontDestroyOnLoad(loadingGO);
            LoadingScreenController.HideLoading();
        }
        ResetForConnect();
    }

    // Use this for initialization
    private void Start()
    {
        // The static instance is how the Android dialog button listeners reach this component.
        instance = GameObject.Find("TitleScreenLogic").GetComponent<TitleScreenLogic>();
        // Width must be read before the bar is collapsed, because later widths are computed as
        // this width times the fill.
        progressBarMaxWidth = progressBar.rectTransform.rect.width;
        progressBar.rectTransform.sizeDelta = new Vector3(0, progressBar.rectTransform.sizeDelta.y, 1);
        SetProgressBarState(Status.Start);
        StartCoroutine(AnimateProgressBar());
        waitForConnectionCoroutine = StartCoroutine(WaitForConnection());
        // Starts the minimum display time that Update counts down.
        waitTimeTimer = minWaitTime;
        DisplayMetricsUtil.CalculatePhysicalScreen();
        ItemPacks.SaveDefaultItemPackInfo();
        ItemPacks.CheckNewItems();
    }

    private void Update()
    {
        // Clamped at zero so the elapsed-wait fraction used for the bar never exceeds 1.
        if (waitTimeTimer > 0)
        {
            waitTimeTimer -= Time.deltaTime;
            if (waitTimeTimer < 0)
            {
                waitTimeTimer = 0;
            }
        }

        // Raises the connection-failed dialog at most once every five seconds, and only if no
        // retry dialog is already open.
        if(ControllerHelper.networkClient != null)
        if (ControllerHelper.networkClient.playerConnectionStatus == PlayerConnectionStatus.ConnectionFailed)
            {
                if (Time.realtimeSinceStartup > lastConnectionIssueComplainTime)
                {
                    if (!isConnectionRetryVisible)
                    {
                        lastConnectionIssueComplainTime = Time.realtimeSinceStartup + 5.0f;
                        isConnectionRetryVisible = true;
                        HandleTimeout();
                    }
                }
            }

        // When connected but the server requires a newer client, the update dialog is raised under
        // the same throttle.
        if(ControllerHelper.networkClient != null)
        if (ControllerHelper.networkClient.playerConnectionStatus == PlayerConnectionStatus.Connected)
        {
            if (ControllerHelper.networkClient.clientUpdateIsRequired)
            {
                if (Time.realtimeSinceStartup > lastUpdateAvailableComplainTime)
                {
                    if (!isUpdateAvailableVisible)
                    {
                        lastUpdateAvailableComplainTime = Time.realtimeSinceStartup + 5.0f;
                        isUpdateAvailableVisible = true;
                        HandleUpdateAvailable();
                    }
                }
            }
        }

        // When connected but the client is newer than the server, a retry dialog is raised under
        // the same throttle.
        if (ControllerHelper.networkClient != null)
        if (ControllerHelper.networkClient.playerConnectionStatus == PlayerConnectionStatus.Connected)
        {
            if (ControllerHelper.networkClient.clientIsNewerThanServer)
            {
                if (Time.realtimeSinceStartup > lastClientTooNewComplainTime)
                {
                    if (!isClientTooNewVisible)
                    {
                        lastClientTooNewComplainTime = Time.realtimeSinceStartup + 5.0f;
                        isClientTooNewVisible = true;
                        HandleClientVersionHigherThanServer();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Marks the connection as timed out unless player data already arrived; that ends the waiting
    /// coroutines and pauses the bar animation until a retry.
    /// </summary>
    private void HandleTimeout()
    {
        if (titleScreenConnectionStatus !=ConnectionStatus.GotPlayerData)
        {
            titleScreenConnectionStatus = ConnectionStatus.TimedOut;
        }
        ShowRetryWindow(TextManager.GetText("No connection"), TextManager.GetText("Could not connect to server."), TextManager.GetText("Retry"));
    }

    /// <summary>
    /// Assigned to the client's maintenance callback in WaitForConnection; it shares the retry flag
    /// so only one retry dialog is open at a time.
    /// </summary>
    private void HandleMaintenance()
    {
        if(!isConnectionRetryVisible)
        {
            isConnectionRetryVisible = true;

            Debug.Log("Maintenance break.");

            ShowRetryWindow(TextManager.GetText("Maintenance break"), TextManager.GetText("Try again later."), TextManager.GetText("Retry"));
        }
    }

    private void HandleAlreadyConnected()
    {
        if (!isConnectionRetryVisible)
        {
            isConnectionRetryVisible = true;

            Debug.Log("Already connected.");

            ShowRetryWindow(TextManager.GetText("Already Connected"), TextManager.GetText("You are already connected. Please try again later."), TextManager.GetText("Retry"));
        }
    }

    /// <summary>
    /// The button on this dialog opens the update link and clears isUpdateAvailableVisible, so the
    /// dialog can reappear after the five-second throttle.
    /// </summary>
    private void HandleUpdateAvailable()
    {
        ShowUpdateWindow(TextManager.GetText("New update available!"), TextManager.GetText("It can take some time for Google Play to show the update."), TextManager.GetText("Update"));
    }

    private void HandleClientVersionHigherThanServer()
    {
        ShowRetryWindow(TextManager.GetText("Too new client"), TextManager.GetText("Your client has higher version number than server!"), TextManager.GetText("Retry"));
    }

    /// <summary>
    /// Moves the bar to a later stage and ignores any status at or before the current one. Drawn
    /// width is full width times fill times the elapsed share of the minimum wait, and never
    /// shrinks; for example, 1 second into the 2-second wait at fill 0.4, a 400-wide bar becomes 80
    /// wide.
    /// </summary>
    private void SetProgressBarState(Status status, float stateBasedOnSceneLoad = -1.0f)
    {
        if (loadingStatus >= status)
        {
            return;
        }

        loadingStatus = status;

        // Share of minWaitTime already passed: 0 when the timer is full, 1 once it reaches zero.
        float waitTimePercentage = (float)(minWaitTime - waitTimeTimer) / minWaitTime;
        if (loadingStatus == Status.StartSceneLoad && stateBasedOnSceneLoad != -1)
        {
            float value = stateBasedOnSceneLoad / 0.9f;
            progressBar.fillAmount = statusBarPercentages[(int)Status.GotPlayerData + 1] + (
                statusBarPercentages[(int)Status.StartNextSceneAwake] - statusBarPercentages[(int)Status.GotPlayerData + 1]) * value;
        }
        else
        {
            // Fill jumps to the stage's fixed fraction, e.g. GotTCPConnection gives 0.15.
            progressBar.fillAmount = statusBarPercentages[(int)loadingStatus];
        }

        float width = progressBarMaxWidth * progressBar.fillAmount * waitTimePercentage;

        // Keeps the bar from shrinking, since AnimateProgressBar may already have drawn it wider.
        if (width < progressBar.rectTransform.sizeDelta.x)
        {
            return;
        }

        progressBar.rectTransform.sizeDelta = new Vector2(width, progressBar.rectTransform.sizeDelta.y);
    }

    /// <summary>
    /// Until the next scene has loaded, eases the fill toward the next stage's fraction each frame
    /// so the bar keeps moving between real events. It is paused during the scene load stage and
    /// after a timeout.
    /// </summary>
    IEnumerator AnimateProgressBar()
    {
        while (loadingStatus < Status.NextSceneLoaded)
        {
            if (loadingStatus != Status.StartSceneLoad
                && titleScreenConnectionStatus != ConnectionStatus.TimedOut)
            {
                // Both sides of the test below are scaled by this, so the test is false while it
                // is zero; otherwise it is just fill below the next stage.
                float waitTimePercentage = (float)(minWaitTime - waitTimeTimer) / minWaitTime;

                if (progressBar.fillAmount * waitTimePercentage < statusBarPercentages[(int)loadingStatus + 1] * waitTimePercentage)
                {
                    progressBar.fillAmount += (statusBarPercentages[(int)loadingStatus + 1] - statusBarPercentages[(int)loadingStatus])
                        * progressBarSpeed;
                    // Unlike SetProgressBarState, this width ignores the wait fraction; it still
                    // only ever grows the bar.
                    float width = progressBarMaxWidth * progressBar.fillAmount;
                    if (width >= progressBar.rectTransform.sizeDelta.x)
                    {
                        progressBar.rectTransform.sizeDelta = new Vector2(width, progressBar.rectTransform.sizeDelta.y);
                    }
                }
            }
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Reads the tip count from localized text and blanks the tip if it is not an integer. With a
    /// count of 5 the suffix is 0 to 4, because the integer Random.Range excludes its upper bound.
    /// </summary>
    private void ShowRandomLoadingScreenTip()
    {
        int loadingTipCount;
        if (int.TryParse(TextManager.GetText("TITLE_LOADING_TIP_COUNT"), out loadingTipCount))
        {
            int loadingTipId = Random.Range(0, loadingTipCount);
            tipsText.text = TextManager.GetText(loadingTipString + loadingTipId);
        }
        else
        {
            tipsText.text = string.Empty;
        }
    }

    /// <summary>
    /// Clears player data and scene flags and sets the connection back to NotConnected, which makes
    /// WaitForConnection run the client's Init again.
    /// </summary>
    private void ResetForConnect()
    {
        StaticPlayer.ClearStaticPlayer();

        sceneIsMerging = false;
        sceneIsLoading = false;

        SetProgressBarState(Status.Start, -1);
        titleScreenConnectionStatus = ConnectionStatus.NotConnected;

        ConfigData.Init();
    }

    /// <summary>
    /// Called by the retry dialog's button. It clears the dialog flags so new dialogs can open,
    /// then restarts the connection sequence from the beginning.
    /// </summary>
    private void RetryConnection()
    {
        ResetForConnect();
        isConnectionRetryVisible = false;
        isClientTooNewVisible = false;

        StopCoroutine(waitForConnectionCoroutine);
        waitForConnectionCoroutine = StartCoroutine(WaitForConnection());
    }

    /// <summary>
    /// waits for the client to connect to sever
    /// </summary>
    IEnumerator WaitForConnection()
    {
        ShowRandomLoadingScreenTip();
        
        DeltaDNAHelper.Instance.CleanUpInstance();

        //PlayerPrefs is a local storage used by unity, it stores data in key and value pairs
        if (!PlayerPrefs.HasKey("StartupCount"))
        {
            PlayerPrefs.SetInt("StartupCount", 0);
        }
        // The rating flags are stored as 1 for true; the startup count only grows while the player
        // has neither rated nor opted out of being asked.
        bool stopAsking = false;
        bool hasRatedUs = false;

        if (PlayerPrefs.HasKey("HasRatedUs"))
        {
            hasRatedUs = PlayerPrefs.GetInt("HasRatedUs") == 1 ? true : false;
        }

        if (PlayerPrefs.HasKey("StopAskRating"))
        {
            stopAsking = PlayerPrefs.GetInt("StopAskRating") == 1 ? true : false;
        }

        if (!stopAsking && !hasRatedUs)
        {
            int count = PlayerPrefs.GetInt("StartupCount");
            count++;
            PlayerPrefs.SetInt("StartupCount", count);
            Debug.Log("Startup Count is " + count);
        }

        // WaitForNetworkClient looks for the tagged client object; this loop waits until it fills
        // ControllerHelper.networkClient.
        StartCoroutine(WaitForNetworkClient());
        while (ControllerHelper.networkClient == null)
        {
            yield return new WaitForFixedUpdate();
        }

        if (ControllerHelper.networkClient != null)
        {
            SetProgressBarState(Status.GotNetworkClient);

            // Routes the client's maintenance and already-connected notices to retry dialogs;
            // OnDestroy unhooks them.
            ControllerHelper.networkClient.actionShowMaintenanceBreak = HandleMaintenance;
            ControllerHelper.networkClient.actionAlreadyConnected = HandleAlreadyConnected;
        }

        //initializes the network client if the connection failed or has not been made yet
        if (ControllerHelper.networkClient != null 
            && (ControllerHelper.networkClient.playerConnectionStatus == PlayerConnectionStatus.ConnectionFailed 
            || titleScreenConnectionStatus == ConnectionStatus.NotConnected))
        {
            // A false Init leaves the status at NotConnected; the wait below then holds until
            // StaticPlayer reports the network as usable.
            if ( ControllerHelper.networkClient.Init())
            {
                SetProgressBarState(Status.GotTCPConnection);
            }
            else
            {
                titleScreenConnectionStatus = ConnectionStatus.NotConnected;
            }
        }

        while (!StaticPlayer.NetworkIsOk())
        {
            yield return 0;
        }

        // A logged-out user is sent to the login menu and the rest of startup is skipped.
        if(UserIdent.IsIdReady() == UserIdentState.LoggedOut)
        {
            SceneLoader.GoToLoginMenu();
            yield break;
        }


        // WaitForPlayerData sets GotPlayerData when data arrives; a timeout from HandleTimeout
        // ends this coroutine instead, leaving the retry dialog to start it again.
        StartCoroutine(WaitForPlayerData());
        while (titleScreenConnectionStatus != ConnectionStatus.GotPlayerData)
        {
            if (titleScreenConnectionStatus == ConnectionStatus.TimedOut)
            {
                yield break;
            }
            yield return new WaitForEndOfFrame();
        }

        SetProgressBarState(Status.GotPlayerData);

        InitInstructionEventListener();

        if (titleScreenConnectionStatus != ConnectionStatus.TimedOut)
        {
            LoadSceneBasedOnPlayerData();
        }
    }

    private void InitInstructionEventListener()
    {
        // don't spawn new one if test support listener or any
        // listener exists
        if (InstructionEventListener.IsNeeded()
            && GameObject.Find("InstructionEventListener") == null)
        {
            GameObject eventListener = Instantiate(instructionEventListenerPrefab);
            eventListener.name = "InstructionEventListener";
            InstructionEventListener.UpdateState();
            DontDestroyOnLoad(eventListener);
        }
    }

    /// <summary>
    /// Polls every physics step for an object tagged NetworkClient and caches its NetworkClient
    /// component in the shared ControllerHelper field; it also stops once that field is set
    /// elsewhere.
    /// </summary>
    IEnumerator WaitForNetworkClient()
    {
        while (ControllerHelper.networkClient == null)
        {
            GameObject tempGO = GameObject.FindGameObjectWithTag("NetworkClient");
            if (tempGO != null)
            {
                ControllerHelper.networkClient = tempGO.GetComponent<NetworkClient>();
                yield break;
            }
            yield return new WaitForFixedUpdate();
        }
    }

    /// <summary>
    /// Polls until StaticPlayer.playerData is filled in, then marks GotPlayerData, which releases
    /// the wait in WaitForConnection. A timeout ends it early without changing the status.
    /// </summary>
    IEnumerator WaitForPlayerData()
    {
        while (StaticPlayer.playerData == null)
        {
            if (titleScreenConnectionStatus == ConnectionStatus.TimedOut)
            {
                yield break;
            }

            yield return new WaitForFixedUpdate();
        }
        titleScreenConnectionStatus = ConnectionStatus.GotPlayerData;
    }

    /// <summary>
    /// Picks the next scene from the tutorial state: no tutorial or character creation adds
    /// CharacterCreation, the tutorial world loads World with the configured tutorial world, and
    /// otherwise a pending joinWorldOnConnect world is entered, else MainMenu is added.
    /// </summary>
    private void LoadSceneBasedOnPlayerData()
    {
        if (StaticPlayer.playerData.GetTutorialState() == PlayerData.TutorialState.CharacterCreation || StaticPlayer.playerData.GetTutorialState() == PlayerData.TutorialState.NONE)
        {
            StaticPlayer.playerData.ChangeTutorialState(PlayerData.TutorialState.CharacterCreation);
            StartCoroutine(AsyncLoad("CharacterCreation", LoadSceneMode.Additive));
        }
        else if (StaticPlayer.playerData.GetTutorialState() == PlayerData.TutorialState.TutorialWorld)
        {
            StartCoroutine(AsyncLoad("World", LoadSceneMode.Single, ConfigData.tutorialWorldName));
            // Clears the pending join target and reconnect address so they do not carry over to a
            // later connect.
            NetworkClient.joinWorldOnConnect = null;
            AsynchronousClient.serverReconnectAddress = null;
        }
        else
        {
            if (NetworkClient.joinWorldOnConnect != null)
            {
                StartCoroutine(AsyncLoad("World", LoadSceneMode.Single, NetworkClient.joinWorldOnConnect));
                NetworkClient.joinWorldOnConnect = null;
                AsynchronousClient.serverReconnectAddress = null;
            }
            else
            {
                NetworkClient.joinWorldOnConnect = null;
                StartCoroutine(AsyncLoad("MainMenu", LoadSceneMode.Additive));
            }
        }
    }

    /// <summary>
    /// Loads the chosen scene. A Single load is held at 0.9 progress with activation off until the
    /// minimum wait ends, then activated, while an additive load activates as soon as it is ready.
    /// A non-empty world name becomes the current world with its entry point cleared.
    /// </summary>
    IEnumerator AsyncLoad(string next, LoadSceneMode mode, string worldName = "")
    {
        if (sceneIsLoading)
        {
            yield break;
        }

        if (!worldName.Equals(string.Empty))
        {
            NetworkClient.currentWorld = worldName;
            NetworkClient.currentWorldEntryPointID = string.Empty;
        }

        // Devices reporting 512 MB of memory or less skip async loading: the bar is filled, a
        // frame is drawn, the loading screen is shown and the scene is loaded synchronously in
        // Single mode.
        if(SystemInfo.systemMemorySize <= 512)
        {
            progressBar.rectTransform.sizeDelta = new Vector2(progressBarMaxWidth, progressBar.rectTransform.sizeDelta.y);
            yield return new WaitForEndOfFrame();
            LoadingScreenController.ShowLoading("Loading", true, string.Empty, 0, true);
            SceneManager.LoadScene(next, LoadSceneMode.Single);
            yield break;
        }

        AsyncOperation op = SceneManager.LoadSceneAsync(next, mode);
        sceneIsLoading = true;

        // Single mode unloads the current scenes on activation, so activation waits until the
        // minimum display time is over.
        if (mode == LoadSceneMode.Single)
        {
            op.allowSceneActivation = false;
        }

        SetProgressBarState(Status.StartSceneLoad);

        while (!op.isDone)
        {
            // Unity's load progress stops at 0.9 while activation is held back, so 0.9 means the
            // scene is ready to activate.
            if (op.progress < 0.9f)
            {
                SetProgressBarState(Status.StartSceneLoad, op.progress);
            }
            else
            {
                if (mode == LoadSceneMode.Single)
                {
                    // The minimum display time has not run out, so activation is postponed.
                    if (waitTimeTimer > 0)
                    {
                        yield return new WaitForFixedUpdate();
                    }
                    else
                    {
                        op.allowSceneActivation = true;
                        // World loads cover the switch with the persistent loading screen.
                        if(!worldName.Equals(string.Empty))
                            LoadingScreenController.ShowLoading("Loading", true, string.Empty, 0, true);
                    }
                }

                SetProgressBarState(Status.StartNextSceneAwake);
            }
            yield return new WaitForFixedUpdate();
        }

        // Zeroed so AllowSceneChange, which waits on the same timer, proceeds without delay.
        waitTimeTimer = 0;
        SetProgressBarState(Status.NextSceneLoaded);
    }

    /// <summary>
    /// Waits for the minimum display time, then returns early if the title scene is gone or a merge
    /// already started. Otherwise it fades every Image under the title canvas and its first text to
    /// transparent, destroys the title camera, event system, updater, canvas and logic object, and
    /// merges the title scene into newSceneName.
    /// </summary>
    public static IEnumerator AllowSceneChange(string newSceneName, string newCameraName, string newEventSystemName)
    {
        while (waitTimeTimer > 0)
        {
            yield return new WaitForFixedUpdate();
        }

        Scene titleScene = SceneManager.GetSceneByName("TitleScreen");

        if (!titleScene.isLoaded || sceneIsMerging)
        {
            yield break;
        }

        sceneIsMerging = true;

        Canvas canvas = GameObject.Find("TitleCanvas").GetComponent<Canvas>();
        TitleScreenLogic logic = GameObject.Find("TitleScreenLogic").GetComponent<TitleScreenLogic>();
        Image[] children = canvas.GetComponentsInChildren<Image>();

        float fadeDuration = logic.fadeOutDuration;

        // The party runs for fadeOutDuration, while each tween in it fades over 0.3 seconds.
        TweenParty tp = new TweenParty(fadeDuration);

        for (int i = 0; i < children.Length; i++)
        {
            tp.addTween(children[i].ImageAlphaTo(0, 0.3f));
        }
        tp.addTween(canvas.GetComponentInChildren<TextMeshProUGUI>().TMPalphaTo(0, 0.3f));
        tp.start();

        yield return new WaitForSeconds(fadeDuration);

        //This line just stopped the ZestKit tween from trying to modify the text that's about to get destroyed, which made Unity protest
        tp.stop(false);

        tp = null;

        Destroy(GameObject.Find("Title Main Camera"));
        Destroy(GameObject.Find("TitleEventSystem"));
        Destroy(GameObject.Find("TitleUpdater"));
        Destroy(canvas.gameObject);
        Destroy(logic.gameObject);
        // MergeScenes moves the title scene's remaining objects into the new scene and removes the
        // title scene.
        SceneManager.MergeScenes(titleScene, SceneManager.GetSceneByName(newSceneName));

        // The new scene's AudioListener and EventSystem are enabled only after the title ones are
        // destroyed; each step is skipped if the object or component is not found.
        if (GameObject.Find(newCameraName) != null && GameObject.Find(newCameraName).GetComponent<AudioListener>() != null)
        {
            GameObject.Find(newCameraName).GetComponent<AudioListener>().enabled = true;
        }
        if (GameObject.Find(newEventSystemName) != null && GameObject.Find(newEventSystemName).GetComponent<UnityEngine.EventSystems.EventSystem>() != null)
        {
            GameObject.Find(newEventSystemName).GetComponent<UnityEngine.EventSystems.EventSystem>().enabled = true;
        }

    }

    //Android Java -stuff
    private class RetryButtonAndroidListener : AndroidJavaProxy
    {
        /// <summary>
        /// Implements the Java DialogInterface.OnClickListener interface so the native dialog's
        /// button can call back into C#.
        /// </summary>
        public RetryButtonAndroidListener() : base("android.content.DialogInterface$OnClickListener")
        {
        }
        public void onClick(AndroidJavaObject obj, int value)
        {
            // Reaches the component through the static instance set in Start.
            instance.RetryConnection();
        }
    }

    /// <summary>
    /// Same proxy for the update dialog; its click clears the visible flag and opens the update
    /// link, so the dialog can be raised again after the throttle.
    /// </summary>
    private class UpdateButtonAndroidListener : AndroidJavaProxy
    {
        public UpdateButtonAndroidListener() : base("android.content.DialogInterface$OnClickListener")
        {
        }

        public void onClick(AndroidJavaObject obj, int value)
        {
            instance.isUpdateAvailableVisible = false;
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.jalvovik.wizworld");
        }
    }

    private static TitleScreenLogic GetInstance()
    {
        return instance;
    }

    /// <summary>
    /// The Unity player's current Android activity, fetched once and reused for every dialog.
    /// </summary>
    private static AndroidJavaObject activity = null;
    /// <summary>
    /// Set in Start; the dialog listeners have no other path to this component.
    /// </summary>
    private static TitleScreenLogic instance = null;

    private static void CreateActivity()
    {
        if (activity == null)
        {
            AndroidJavaClass unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            activity = unityClass.GetStatic<AndroidJavaObject>("currentActivity");
        }
    }

    /// <summary>
    /// Builds and shows a non-cancelable AlertDialog on the Android UI thread with one neutral
    /// button that restarts the connection. The calls chain because each builder setter returns the
    /// builder.
    /// </summary>
    private static void ShowRetryWindow(string title, string message, string buttonText)
    {
        CreateActivity();
        activity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
        {
            AndroidJavaObject alert = new AndroidJavaObject("android.app.AlertDialog$Builder", activity);
            alert.Call<AndroidJavaObject>("setMessage", message)
            .Call<AndroidJavaObject>("setTitle", title)
            .Call<AndroidJavaObject>("setCancelable", false)
            .Call<AndroidJavaObject>("setNeutralButton", buttonText, new RetryButtonAndroidListener())
            .Call<AndroidJavaObject>("create")
            .Call("show");
        }));
    }

    /// <summary>
    /// Same dialog as ShowRetryWindow, but its button opens the update link instead of retrying.
    /// </summary>
    private static void ShowUpdateWindow(string title, string message, string buttonText)
    {
        CreateActivity();
        activity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
        {
            AndroidJavaObject alert = new AndroidJavaObject("android.app.AlertDialog$Builder", activity);
            alert.Call<AndroidJavaObject>("setMessage", message)
            .Call<AndroidJavaObject>("setTitle", title)
            .Call<AndroidJavaObject>("setCancelable", false)
            .Call<AndroidJavaObject>("setNeutralButton", buttonText, new UpdateButtonAndroidListener())
            .Call<AndroidJavaObject>("create")
            .Call("show");
        }));
    }

    /// <summary>
    /// Unhooks the callbacks set in WaitForConnection so the client no longer calls into this
    /// destroyed component.
    /// </summary>
    private void OnDestroy()
    {
        if (ControllerHelper.networkClient != null)
        {
            ControllerHelper.networkClient.actionShowMaintenanceBreak = null;
            ControllerHelper.networkClient.actionAlreadyConnected = null;
        }
    }
}
