/*
 * Runs the main menu scene. It sizes the canvas layout and builds the cached menus and popups,
 * then switches between them while tweening planet and news buttons in from and back to their
 * pools. Awake computes canvas scale and layout heights first. Start registers each menu in
 * ourCachedMenus by type, instantiates the popup prefabs, shows the start menu, then runs the
 * legal notice, VIP reward or rate-us check. ChangeToMenu first shrinks and returns pooled
 * planets, news items or shop items, waits the longest recorded animation time, then hides the old
 * menu and shows the new one. One dimming black veil serves all popups and is moved behind
 * whichever is shown, and world joins come back here through the network client's callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31.ZestKit;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using System.Collections.Generic;
using Kernys.Bson;
using Random = UnityEngine.Random;

public class MainMenuLogic : MonoBehaviour
{
    /// <summary>
    /// Ratio of the scaler's reference resolution to the real screen, per axis; for example a
    /// 1920x1080 reference on a 960x540 screen gives (2, 2). Set in Awake before
    /// SetPixelSpriteMultiplier reads it.
    /// </summary>
    public static Vector2 canvasScale = Vector2.one;
    /// <summary>
    /// Smaller of the two rounded canvasScale axes, computed in SetPixelSpriteMultiplier and added
    /// into pixelSpriteMultiplier there.
    /// </summary>
    public static int canvasScaleFlooredToInt = 1;

    // Pixel sizes
    public static int pixelSpriteMultiplier = 1;

    // Flag For those who dont Want to see info on Game Start
    private static bool dontShowInfoPopups = false;


    #region "Lifecycle and standard methods"


    /// <summary>
    /// Set true when a menu switch or login animation starts and set false by InitPlanets and
    /// InitNews once they have laid out their buttons; read through MenuIsAnimating.
    /// </summary>
    private bool menuAnimating;

    /// <summary>
    /// Scale planets and news items start from and shrink back to before they go back to their
    /// pools.
    /// </summary>
    private Vector3 hiddenScale = BaseMenuUI.globalHiddenScaleVector3;
    private Vector3 visibleScale = Vector3.one;

    // Only used for title screen/main menu transition
    private static string previousSceneName;

    /// <summary>
    /// Whichever instance ran Awake last; GetInstance hands it out and nothing here clears it.
    /// </summary>
    private static MainMenuLogic instance;

    public GameObject playerRenderingForUIPrefab;

    public GameObject loadingScreenPrefab;

    /// <summary>
    /// Created lazily by DoPlayerRenderingForUI on the first menu change and reused for every later
    /// one.
    /// </summary>
    private PlayerRenderingForUI playerRenderingForUI;

    [Header("Canvas")] public Transform canvas;
    /// <summary>
    /// Static so other code can read the canvas size; InitPlanets uses its width to spread planets
    /// and to size the scrolling content.
    /// </summary>
    public static RectTransform recttransformCanvas;
    /// <summary>
    /// Slot size in pixels divided by 32 with integer division, so a 70 pixel slot gives 2 and a 31
    /// pixel slot gives 0.
    /// </summary>
    private int ourBlockSizeMultiplier;

    public static CanvasScaler canvasScaler;

    [Header("Content area")] public MainMenuContent mainMenuContent;

    [Header("Bottom bar")] public MainMenuBottomBar mainMenuBottomBar;
    
    [Header("Popups")] public Transform transformPopups;

    [Header("Helper Bubbles")]
    public Transform transformHelperBubbles;

    public BluePopupUI bluePopupUI;
    public BluePopupUIForWarnings bluePopupUIForWarnings;

    [Header("Menus")] public MainMenuNews mainMenuNews;
    public MainMenuPersonal mainMenuPersonal;
    public MainMenuWorlds mainMenuWorlds;
    public MainMenuWorldsSubMenuActiveWorlds mainMenuWorldsSubMenuActiveWorlds;
    public MainMenuWorldsSubMenuRecentlyVisited mainMenuWorldsSubMenuRecentlyVisited;
    public MainMenuWorldsSubMenuWorldOfTheWeek mainMenuWorldsSubMenuWorldOfTheWeek;
    public MainMenuWorldsSubMenuMyWorlds mainMenuWorldsSubMenuMyWorlds;
    public MainMenuWorldsSubMenuHelp mainMenuWorldsSubMenuHelp;
    public MainMenuSocial mainMenuSocial;
    public MainMenuShop mainMenuShop;

    public InstructionPopupUI instructionPopups;

    public HelpPopupUI helpPopups;

    public SimpleBluePopupUI simplePopups;

    // World screens the main menu shows too (prefabs, set up like the popups above)
    public OpenItemPackUI openItemPackUI;
    public PopupChangePasswordUI popupChangePasswordUI;

    private float screenSizeInches;

    /// <summary>
    /// Every menu and popup this class can show, keyed by its concrete type. ChangeToMenu, the
    /// coroutines that finish a switch, the hardware back routing and GetUIElementOfType all look
    /// menus up here, so a type missing from it cannot be shown, switched to or queried.
    /// </summary>
    private Dictionary<Type, BaseMenuUI> ourCachedMenus = new Dictionary<Type, BaseMenuUI>();
    /// <summary>
    /// Menu that Start shows first.
    /// </summary>
    private readonly Type startUi = typeof(MainMenuWorlds);

    /// <summary>
    /// Type of the menu on screen; it is the key used to hide that menu when the next switch runs.
    /// </summary>
    private Type ourCurrentUi;

    [Header("Account infobar")] public GameObject accountInfoBar;
    private TextMeshProUGUI textmeshLabelAccountDetails;
    private TextMeshProUGUI textmeshLabelAccountMoney;

    /// <summary>
    /// Anchored positions ShowBackButton picks from: the shop one while the shop is current, the
    /// standard one for every other menu.
    /// </summary>
    private Vector2 backButtonPositionStandard = new Vector2(50f, -20f);
    private Vector2 backButtonPositionShop = new Vector2(15f, 15f);

    private Vector2 accountInfoBarPositionOffScreen;
    private Vector2 accountInfoBarPositionOnScreen;
    private ITween<Vector3> accountBarUITween = null;
    public float accountBarBottomY;

    [Header("Other UI items")] public GameObject blackVeilPrefab;
    public MainMenuShopLogic mainMenuShopLogic;

    public GameObject backButton;
    private RectTransform recttransformBackButton;

    public GameObject[] itemSlots;
    private GameObject ourItemSlot;

    public GameObject[] ourItemSlots;

    public Transform parentItemSlots;

    // Pools
    [Header("Prefabs")] public GameObject prefabPlanetLarge;

    public GameObject prefabPlanetMedium;
    public GameObject prefabPlanetSmall;
    public GameObject prefabPopupWithScrollGroup;
    public GameObject prefabPopupWithOneButtonAndClose;
    public GameObject prefabPopupWithRandomItems;
    public GameObject prefabPopupWithDescriptionAndClose;
    public GameObject prefabPopupAccount;
    public GameObject prefabPopupWithDescriptionAndAccept;

    /// <summary>
    /// Pooled popups opened through CreatePopup, newest last; RemoveLastPopup and RemoveAllPopups
    /// work from this list, and the first CreatePopup creates it.
    /// </summary>
    private List<GameObject> popupGameObjects;
    public GameObject prefabNewsItem1x3;
    public GameObject prefabNewsItem2x3;
    public GameObject prefabNewsItem3x3;

    public GameObject prefabHelperBubble;
    
    [Header("Materials")] public Material materialPlanetBlue;
    public Material materialPlanetTextBlue;
    public Material materialPlanetGreen;
    public Material materialPlanetTextGreen;
    public Material materialPlanetOrange;
    public Material materialPlanetTextOrange;
    public Material materialPlanetPurple;
    public Material materialPlanetTextPurple;
    public Material materialPlanetRed;
    public Material materialPlanetTextRed;


    /// <summary>
    /// Planet buttons on screen, split by size so ClearPlanets can hand each back to the pool it
    /// came from; InitPlanets replaces the lists and ClearPlanets nulls them.
    /// </summary>
    [Header("Planets")]
    private List<GameObject> planetGameObjectsSM;
    private List<GameObject> planetGameObjectsMD;
    private List<GameObject> planetGameObjectsLG;
    /// <summary>
    /// Looping pulse tweens started as each planet finishes growing; ClearPlanets stops any still
    /// running.
    /// </summary>
    private List<ITween<Vector3>> planetTweens;
    /// <summary>
    /// Latest finish time, delay plus duration, among the current planets' grow tweens.
    /// ClearPlanets reuses each planet's delay and duration for its shrink, so waiting this long
    /// covers every shrink before the menus swap.
    /// </summary>
    private float planetTweenMaxDuration;
    public float scalePlanetPulsingMin = 1.0f;
    public float scalePlanetPulsingMax = 1.2f;

    [Header("Popup sprite icons")] public Sprite spriteNotEnoughInventorySpace;
    public Sprite spriteNotEnoughDiamonds;
    public Sprite spriteRandomItem;
    public Sprite spriteBigRandomItem;

    /// <summary>
    /// News buttons on screen, split by their size field so ClearNews returns each to the matching
    /// pool and CheckForPreviousNewMenusAndDeleteThem can destroy them.
    /// </summary>
    [Header("News buttons")]
    private List<GameObject> newsGameObjects1X3;
    private List<GameObject> newsGameObjects2X3;
    private List<GameObject> newsGameObjects3X3;
    /// <summary>
    /// Grow tweens of the news items, one slot per news entry; ClearNews stops any still running.
    /// </summary>
    private ITween<Vector3>[] newsTweens;
    /// <summary>
    /// Latest delay plus duration among the news grow tweens, used by ClearNews as its wait before
    /// swapping menus.
    /// </summary>
    private float newsTweenMaxDuration;



    /// <summary>
    /// Scale a planet has right at the screen edge; GetPlanetScaleForPosition blends from this up
    /// to 1 across the edge band. Start forces it to 0.7 on small screens up to 480 pixels high.
    /// </summary>
    [Header("Planet scaling")] public float planetScaleOnEdge;
    public float planetPercentFromEdge;
    /// <summary>
    /// Width of the edge band in screen pixels, set by InitPlanets; the left and right values below
    /// are the inner borders of the two bands.
    /// </summary>
    private float percentFromEdgeInPixels;
    private float planetScaleEdgeLeft;
    private float planetScaleEdgeRight;
    private float planetScalePerPixel;

    // Animation curves, menus
    [Header("Animations, Menus")] 
    public EaseType animMenuTransition;
    public float timeMenuTransition;

    // Animation curves, planets
    [Header("Animations, Planet")]
    public EaseType animCurvePlanetAppear;
    public float timePlanetAppearDelayMin;
    public float timePlanetAppearDelayMax;
    public float timePlanetAppearDurationMin;
    public float timePlanetAppearDurationMax;
    public EaseType animCurvePlanetPulsing;
    public float timePlanetPulsingDurationMin;
    public float timePlanetPulsingDurationMax;


    // Animation curves, news
    [Header("Animations, News")] 
    public EaseType animCurveNewsAppear;
    public float timeNewsAppearDelayMin;
    public float timeNewsAppearDelayMax;
    public float timeNewsAppearDurationMin;
    public float timeNewsAppearDurationMax;


    // Animation curves, account infobar
    [Header("Animations, Account infobar")]
    public EaseType animAccountInfoTransition;
    public float timeAccountInfoTransition;

    private Image blackVeilGraphic;
    private ITween<float> blackVeilUITween;

    /// <summary>
    /// Alpha the veil fades to when hidden; the shown alpha is taken from the prefab colour in
    /// Start.
    /// </summary>
    private readonly float blackVeilMinAlpha = 0;
    private float blackVeilMaxAlpha = 1f;

    /// <summary>
    /// Canvas transform the veil normally lives under; BringElementInFrontOfBlackVeil moves the
    /// veil elsewhere and DisableBlackVeilGameObject moves it back here.
    /// </summary>
    private Transform originalBlackVeilParent;
    /// <summary>
    /// Element lifted above the veil and its former sibling index, kept so
    /// DisableBlackVeilGameObject can put it back where it was.
    /// </summary>
    private Transform blackVeilFrontElement;
    private int originalBlackVeilFrontElementIndex;
    
    /// <summary>
    /// World name and state chosen in ClickJoinWorldFromMainMenu and read by ActualEnterWorld once
    /// the join reply arrives.
    /// </summary>
    private string selectedWorldName = string.Empty;
    private string selectedWorldState = string.Empty;
    
    private bool isLoadingFavoriteWorldList;
    /// <summary>
    /// Visitor count bounds for planet sizes: up to 4 is small, 5 to 10 medium, above 10 large.
    /// </summary>
    private int limitSMPlanetMax = 4;
    private int limitMDPlanetMax = 10;

    /// <summary>
    /// Time.time of the last accepted back press, for the one second throttle in BackButtonClicked.
    /// </summary>
    private float lastTimeClickedBackButton = 0f;

    /// <summary>
    /// Subscribes to the account popup's static events; OnDisable removes the same handlers so a
    /// disabled or destroyed menu is no longer called through them.
    /// </summary>
    void OnEnable()
    {
        MainMenuAccountPopup.OnUserNameUpdated += OnUserNameUpdated;
        MainMenuAccountPopup.OnUserRecoveryEmailUpdated += OnUserRecoveryEmailUpdated;
    }

    void OnDisable()
    {
        MainMenuAccountPopup.OnUserNameUpdated -= OnUserNameUpdated;
        MainMenuAccountPopup.OnUserRecoveryEmailUpdated -= OnUserRecoveryEmailUpdated;
    }

    /// <summary>
    /// Returns the instance that ran Awake last, or null before any has.
    /// </summary>
    public static MainMenuLogic GetInstance()
    {
        return instance;
    }

    /// <summary>
    /// Sets the instance, initialises the shared helpers and config, then lays out the bottom bar
    /// and content area. Awake runs before Start, so every menu's Init in Start already sees these
    /// sizes.
    /// </summary>
    void Awake()
    {
        instance = this;
        ControllerHelper.Init();
        ConfigData.Init();

        if (canvas != null)
        {
            recttransformCanvas = canvas.GetComponent<RectTransform>();

            canvasScaler = canvas.GetComponent<CanvasScaler>();
            // Reference size divided by real screen size per axis; SetPixelSpriteMultiplier on the
            // next line depends on it.
            canvasScale = new Vector2(canvasScaler.referenceResolution.x / Screen.width, canvasScaler.referenceResolution.y / Screen.height);

            SetPixelSpriteMultiplier();

            // Setup content area
            int topBarHeight = 0;
            int mainContentHeight = 0;
            // The bar takes 20 percent of the reference height on small screens and 15 percent
            // otherwise, floored; with a reference height of 1080 that is 216 or 162, leaving 864
            // or 918 for the content area.
            if (DisplayMetricsUtil.IsSmallScreen())
               topBarHeight = (int)Math.Floor(canvasScaler.referenceResolution.y * 0.20f);
            else
               topBarHeight = (int)Math.Floor(canvasScaler.referenceResolution.y * 0.15f);

            mainContentHeight = (int)Math.Floor(canvasScaler.referenceResolution.y - topBarHeight);

            mainMenuBottomBar.SetHeight(topBarHeight);
            mainMenuContent.SetHeightAndPosition(mainContentHeight, topBarHeight);

        }



        // Creates the loading screen only if none exists; DontDestroyOnLoad keeps it across scene
        // loads, so later visits reuse the same one.
        if (LoadingScreenController.GetInstance() == null)
        {
            GameObject loader = Instantiate(loadingScreenPrefab);
            DontDestroyOnLoad(loader);
            LoadingScreenController.HideLoading();
        }

        mainMenuShopLogic.SetMainMenuLogic(this);
        if (backButton != null)
        {
            recttransformBackButton = backButton.GetComponent<RectTransform>();
        }

        // Setup some things when coming from Title screen
        previousSceneName = SceneManager.GetActiveScene().name;
        // When that scene is the title screen, TitleScreenLogic's coroutine completes the switch
        // using the named camera and event system; otherwise the block below enables the camera's
        // audio listener and the event system directly.
        if (previousSceneName.Equals("TitleScreen"))
        {
            StartCoroutine(TitleScreenLogic.AllowSceneChange("MainMenu", "Main Camera", "EventSystem"));
        }

        if (!previousSceneName.Equals("TitleScreen"))
        {
            if (GameObject.Find("Main Camera") != null)
            {
                if (GameObject.Find("Main Camera").GetComponent<AudioListener>() != null)
                {
                    GameObject.Find("Main Camera").GetComponent<AudioListener>().enabled = true;
                }
            }
            
            if (GameObject.Find("EventSystem") != null)
            {
                if (GameObject.Find("EventSystem").GetComponent<EventSystem>() != null)
                {
                    GameObject.Find("EventSystem").GetComponent<EventSystem>().enabled = true;
                }
            }
        }
    }
    /// <summary>
    /// Debug helper: after five seconds it sets a custom image size on the simple popup and starts
    /// a prize animator, adding that component to this object first if missing.
    /// </summary>
    IEnumerator DebugShowVIPWindow()
    {
        Debug.Log("We will show the Debug window in 5 sec ....");
        yield return new WaitForSeconds(5);
        SimpleBluePopupUI.SetImageCustomSize(
            new Vector3(445.0f, 230.0f,0.0f)  ,
            new Vector3(0.0f, -128.0f, 0.0f));
        

        SimpleBluePopupPrizeAnimator prizeAnimator = this.GetComponent<SimpleBluePopupPrizeAnimator>();
        if (prizeAnimator == null)
        {
            prizeAnimator = this.gameObject.AddComponent<SimpleBluePopupPrizeAnimator>();
        }

        prizeAnimator.StartAnimator("VIP Packs", "com.jalvovik.portalworlds.vip_diamond");
    }

    public int GetSmallPlanetLimit()
    {
        return this.limitSMPlanetMax;
    }
    #endregion

    #region "User login"

    /// <summary>
    /// Runs the logged-in path with an empty id, so the menu appears without a real login.
    /// </summary>
    public void DebugSkipLogin()
    {
        OnUserLoggedIn(string.Empty);
    }

    /// <summary>
    /// On login success hides loading and starts AnimateLogin by its name.
    /// </summary>
    void OnUserLoggedIn(string _id)
    {
        HideLoading();
        StartCoroutine("AnimateLogin");
    }

    /// <summary>
    /// Hides the current menu, waits half a second for it to leave, then shows the worlds menu and
    /// brings back the bottom bar with the worlds button highlighted; the animating flag set here
    /// is not cleared by this coroutine.
    /// </summary>
    IEnumerator AnimateLogin()
    {
        SetMenuAnimating(true);

        ourCachedMenus[ourCurrentUi].HideMenu();
        yield return new WaitForSeconds(0.5f);
        ourCurrentUi = typeof(MainMenuWorlds);
        ourCachedMenus[ourCurrentUi].ShowMenu();
        mainMenuBottomBar.EnableButtonObjects();
        mainMenuBottomBar.HighlightButtonAsSelected(typeof(MainMenuWorlds));
        mainMenuBottomBar.AnimateShowBottomBar();
    }



    void OnUserLogInFailed(string _error)
    {
        HideLoading();
    }

    /// <summary>
    /// Keeps both player name fields in step with the new name, then refreshes the account bar
    /// text.
    /// </summary>
    void OnUserNameUpdated(string _value)
    {
        StaticPlayer.playerName = _value;
        StaticPlayer.theRealPlayername = _value;

        UpdateAccountBar();
    }

    void OnUserRecoveryEmailUpdated(string _value)
    {
        StaticPlayer.email = _value;
    }

    #endregion

    #region "Utility functionality"

    public bool MenuIsAnimating()
    {
        return menuAnimating;
    }

    public void SetMenuAnimating(bool _value)
    {
        menuAnimating = _value;
    }

    /// <summary>
    /// pixelSpriteMultiplier is the slot multiplier plus the smaller rounded canvas scale. Example:
    /// a 64 pixel slot gives 2, a canvasScale of (1.6, 1.4) rounds to 2 and 1, so
    /// canvasScaleFlooredToInt is 1 and the multiplier 3. Midpoints round away from zero, so 1.5
    /// becomes 2. canvasScale must be set first, as Awake does.
    /// </summary>
    void SetPixelSpriteMultiplier()
    {
        int sizeOfSlotInPixels = BaseMenuUI.GetSizeOfSlotInPixels(Screen.width, Screen.height);
         
        ourBlockSizeMultiplier = sizeOfSlotInPixels/32;
        int scalerX = (int)Math.Round(canvasScale.x, 0, System.MidpointRounding.AwayFromZero);
        int scalerY = (int)Math.Round(canvasScale.y, 0, System.MidpointRounding.AwayFromZero);

        canvasScaleFlooredToInt = scalerX < scalerY ? scalerX : scalerY;

        // An 800 by 480 screen always gets 2, whatever the rounding gave.
        if (Screen.width == 800 && Screen.height == 480)
        {
            canvasScaleFlooredToInt = 2;
        }

        pixelSpriteMultiplier = ourBlockSizeMultiplier + canvasScaleFlooredToInt;
    }
    #endregion

    #region "UI helper functions"

    /// <summary>
    /// Registers the menus by type, wires each menu and popup to this class, hides all of them
    /// instantly, then shows the start menu. After that it runs the one-time legal notice or the
    /// info popup triggers, and the VIP reward claim or the rate-us check. The registrations must
    /// come first because every show, switch and lookup goes through ourCachedMenus.
    /// </summary>
    private void Start()
    {
        ourCachedMenus[typeof(MainMenuNews)] = mainMenuNews;
        ourCachedMenus[typeof(MainMenuPersonal)] = mainMenuPersonal;
        ourCachedMenus[typeof(MainMenuWorlds)] = mainMenuWorlds;

        ourCachedMenus[typeof(MainMenuWorldsSubMenuActiveWorlds)] = mainMenuWorldsSubMenuActiveWorlds;
        ourCachedMenus[typeof(MainMenuWorldsSubMenuRecentlyVisited)] = mainMenuWorldsSubMenuRecentlyVisited;
        ourCachedMenus[typeof(MainMenuWorldsSubMenuWorldOfTheWeek)] = mainMenuWorldsSubMenuWorldOfTheWeek;
        ourCachedMenus[typeof(MainMenuWorldsSubMenuMyWorlds)] = mainMenuWorldsSubMenuMyWorlds;
        ourCachedMenus[typeof(MainMenuWorldsSubMenuHelp)] = mainMenuWorldsSubMenuHelp;

        ourCachedMenus[typeof(MainMenuSocial)] = mainMenuSocial;
        ourCachedMenus[typeof(MainMenuShop)] = mainMenuShop;


        // Bottom bar
        mainMenuBottomBar.Init(mainMenuContent.transform, Screen.width, Screen.height);
        mainMenuBottomBar.SetOurMainMenuLogic(this);

        mainMenuBottomBar.SetOurMainMenuShopLogic(mainMenuShopLogic);

        // Regular menus
        mainMenuNews.Init(mainMenuContent.transform, Screen.width, Screen.height);
        mainMenuNews.SetOurMainMenuLogic(this);


        mainMenuPersonal.Init(mainMenuContent.transform, Screen.width, Screen.height);
        mainMenuPersonal.SetOurMainMenuLogic(this);


        mainMenuWorlds.Init(mainMenuContent.transform, Screen.width, Screen.height);
        mainMenuWorlds.SetOurMainMenuLogic(this);

        mainMenuWorldsSubMenuActiveWorlds.Init(mainMenuContent.transform, Screen.width, Screen.height);
        mainMenuWorldsSubMenuActiveWorlds.SetOurMainMenuLogic(this);

        mainMenuWorldsSubMenuRecentlyVisited.Init(mainMenuContent.transform, Screen.width, Screen.height);
        mainMenuWorldsSubMenuRecentlyVisited.SetOurMainMenuLogic(this);

        mainMenuWorldsSubMenuWorldOfTheWeek.Init(mainMenuContent.transform, Screen.width, Screen.height);
        mainMenuWorldsSubMenuWorldOfTheWeek.SetOurMainMenuLogic(this);

        mainMenuWorldsSubMenuMyWorlds.Init(mainMenuContent.transform, Screen.width, Screen.height);
        mainMenuWorldsSubMenuMyWorlds.SetOurMainMenuLogic(this);

        mainMenuWorldsSubMenuHelp.Init(mainMenuContent.transform, Screen.width, Screen.height);
        mainMenuWorldsSubMenuHelp.SetOurMainMenuLogic(this);

        mainMenuSocial.Init(mainMenuContent.transform, Screen.width, Screen.height);
        mainMenuSocial.SetOurMainMenuLogic(this);

        mainMenuShop.Init(mainMenuContent.transform, Screen.width, Screen.height);
        mainMenuShop.SetOurMainMenuLogic(this);
        mainMenuShop.SetOurMainMenuShopLogic(mainMenuShopLogic);

        // Popups
        ourCachedMenus[typeof(HelpPopupUI)] = GameObject.Instantiate(helpPopups);
        helpPopups = ourCachedMenus[typeof(HelpPopupUI)].GetComponent<HelpPopupUI>();
        helpPopups.Init(canvas, Screen.width, Screen.height);
        helpPopups.SetOurMainMenuLogic(this);  
        helpPopups.SetupForMainMenu();
        helpPopups.HideMenu(true);

        // Instruction popups are built only when an InstructionEventListener exists; otherwise the
        // field is cleared and no instruction popup is registered.
        if (InstructionEventListener.GetInstance() != null)
        {
            ourCachedMenus[typeof(InstructionPopupUI)] = GameObject.Instantiate(instructionPopups);

            InstructionPopupUI ourInstructionPopup = ourCachedMenus[typeof(InstructionPopupUI)].GetComponent<InstructionPopupUI>();
            ourInstructionPopup.Init(canvas, Screen.width, Screen.height);
            ourInstructionPopup.SetupForMainMenu();
            ourInstructionPopup.HideMenu(true);
        }
        else
        {
            instructionPopups = null;
        }



        if (bluePopupUI != null)
        {
            ourCachedMenus[typeof(BluePopupUI)] = GameObject.Instantiate(bluePopupUI);

            BluePopupUI ourBluePopupUI = ourCachedMenus[typeof(BluePopupUI)].GetComponent<BluePopupUI>();
            ourBluePopupUI.Init(canvas, Screen.width, Screen.height);
            ourBluePopupUI.SetupForMainMenu();
            ourBluePopupUI.HideMenu(true);
        }


        if (bluePopupUIForWarnings != null)
        {
            ourCachedMenus[typeof(BluePopupUIForWarnings)] = GameObject.Instantiate(bluePopupUIForWarnings);

            BluePopupUIForWarnings ourBluePopupUI = ourCachedMenus[typeof(BluePopupUIForWarnings)].GetComponent<BluePopupUIForWarnings>();
            ourBluePopupUI.Init(canvas, Screen.width, Screen.height);
            ourBluePopupUI.SetupForMainMenu();
            ourBluePopupUI.HideMenu(true);
        }
        

        if (simplePopups != null)
        {
            ourCachedMenus[typeof(SimpleBluePopupUI)] = GameObject.Instantiate(simplePopups);

            SimpleBluePopupUI ourBluePopupUI = ourCachedMenus[typeof(SimpleBluePopupUI)].GetComponent<SimpleBluePopupUI>();
            ourBluePopupUI.Init(canvas, Screen.width, Screen.height);
            ourBluePopupUI.SetupForMainMenu();
            ourBluePopupUI.HideMenu(true);
        }

        // openItemPackUI and popupChangePasswordUI are replaced by their copies, so the Show and
        // Hide methods below act on the live instances.
        if (openItemPackUI != null)
        {
            openItemPackUI = GameObject.Instantiate(openItemPackUI);
            ourCachedMenus[typeof(OpenItemPackUI)] = openItemPackUI;
            openItemPackUI.Init(canvas, Screen.width, Screen.height);
            openItemPackUI.SetupForMainMenu();
            openItemPackUI.HideMenu(true);
        }

        if (popupChangePasswordUI != null)
        {
            popupChangePasswordUI = GameObject.Instantiate(popupChangePasswordUI);
            ourCachedMenus[typeof(PopupChangePasswordUI)] = popupChangePasswordUI;
            popupChangePasswordUI.Init(canvas, Screen.width, Screen.height);
            popupChangePasswordUI.SetupForMainMenu();
            popupChangePasswordUI.HideMenu(true);
        }
        
        // Spawns the veil under the canvas and takes its prefab alpha as the alpha used whenever
        // it is shown.
        blackVeilGraphic = SpawnAndBlackVeil(blackVeilPrefab).GetComponent<Image>();
        blackVeilMaxAlpha = blackVeilGraphic.color.a;
        
        
        RectTransform r1 = blackVeilGraphic.GetComponent<RectTransform>();
        // Zero offsets stretch the veil to fill its anchor rectangle; it is then hidden at once
        // without a fade.
        r1.offsetMax = r1.offsetMin = Vector2.zero;
        HideBlackVeil(true);
        
        backButton.gameObject.SetActive(false);

        // Every menu is hidden instantly, so only the start menu shown below appears.
        mainMenuNews.HideMenu(true);
        mainMenuPersonal.HideMenu(true);
        mainMenuWorlds.HideMenu(true);
        mainMenuWorldsSubMenuActiveWorlds.HideMenu(true);
        mainMenuWorldsSubMenuRecentlyVisited.HideMenu(true);
        mainMenuWorldsSubMenuWorldOfTheWeek.HideMenu(true);
        mainMenuWorldsSubMenuMyWorlds.HideMenu(true);
        mainMenuWorldsSubMenuHelp.HideMenu(true);
        mainMenuSocial.HideMenu(true);
        mainMenuShop.HideMenu(true);

        HideLoading();

        ourCurrentUi = startUi;
        mainMenuBottomBar.AnimateShowBottomBar();
        ourCachedMenus[ourCurrentUi].ShowMenu();
        mainMenuBottomBar.EnableButtonObjects();
        mainMenuBottomBar.HighlightButtonAsSelected(startUi);

        // A stored 1 means the legal text was accepted earlier; any other value, including a
        // missing key, shows the accept popup.
        ConfigData.legalTextsShown = PlayerPrefs.GetInt(ConfigData.legalTextsShownKey, 0) == 1 ? true : false;

        if (!ConfigData.legalTextsShown)
        {
            // Accepting stores 1 and saves right away; the two other buttons open the terms and
            // the privacy pages in the browser. The info popup triggers do not run on this path.
            CreatePopup(
                Popup.ButtonPopup,
                null,
                string.Empty,
                TextManager.GetText(
                    "By tapping \"Accept\" I confirm I have read and accept the Jalvovik Terms of Service and Privacy Policy"),
                () =>
                {
                    ControllerHelper.audioManager.PlayButtonClick();
                    ConfigData.legalTextsShown = true;
                    PlayerPrefs.SetInt(ConfigData.legalTextsShownKey, ConfigData.legalTextsShown ? 1 : 0);
                    PlayerPrefs.Save();
                },
                () => { Application.OpenURL("http://www.game.example/tos_2016.html"); },
                TextManager.GetText("Terms of Service"),
                () => { Application.OpenURL("http://www.game.example/privacypolicy.html"); },
                TextManager.GetText("Privacy Policy"));
        }
        else
        {
            // Triggers the Instruction Event only if the Instruction Popup is available
            if (InstructionEventListener.GetInstance() != null)
            {
                // The info popups are skipped once after DisableInfoPopupsThisTime; the flag is
                // reset just below, so the skip lasts for a single Start.
                if (dontShowInfoPopups == false)
                {
                    InstructionEventListener.TriggerVisitedMainMenuForFirstTime();
                    InstructionEventListener.TriggerVisitedMainMenuEvent();
   
                }
            }           
        }


        dontShowInfoPopups = false;

        // The two labels are found by path under the info bar; UpdateAccountBar writes into them,
        // so it needs this bar set.
        if (accountInfoBar != null)
        {
            textmeshLabelAccountDetails =
                accountInfoBar.transform.Find("Background/Text Account Details").GetComponent<TextMeshProUGUI>();
            textmeshLabelAccountMoney =
                accountInfoBar.transform.Find("Background/Text Diamond Count").GetComponent<TextMeshProUGUI>();
        }

        if (DisplayMetricsUtil.IsSmallScreen() && Screen.height <= 480)
        {
            planetScaleOnEdge = 0.7f;
        }


        if (ControllerHelper.audioManager != null)
        {
            ControllerHelper.audioManager.PlayMainMenuMusic();
        }

       // Is this a VIP have ready NextMonday RewardTime?

       if (StaticPlayer.playerData.IsPlayerCurrentlyVIP())
        {
            // A VIP whose next reward time has passed sends a claim instead of running the rate-us
            // check; a VIP not yet due and every non-VIP get the rate-us check.
            DateTime vipNextMondayRewardTime = StaticPlayer.playerData.nextDailyBonusGiveAwayClaimTime;

           
           if (vipNextMondayRewardTime <= JalvovikTime.Get())
            {
                OutgoingMessages.ClaimDailyBonusGiveAway();
            }
           else
           {
               CheckRateUsMessage();
           }

        }
        else
        {

            CheckRateUsMessage();
        }

      
    }
       
    /// <summary>
    /// Debug helper showing the rate-us popup with the same image size, texts and buttons as
    /// CheckRateUsMessage, without reading or changing any stored counters.
    /// </summary>
    public void Debug_Show_RateUs()
    {
        SimpleBluePopupUI.SetImageCustomSize(
            new Vector3(326.0f, 153.0f, 0.0f),
            new Vector3(0.0f, -197.0f, 0.0f));

        SimpleBluePopupUI ourPopup = GetUIElementOfType<SimpleBluePopupUI>();
        String okBtnLabel = "Not Now";

        SimpleBluePopupUI.SetupAndShow(
            TextManager.GetText("Support by rating!"),
            TextManager.GetText("Please support Pixel Worlds and its awesome community by Rating it. "),
            string.Empty,
            string.Empty,
            "rateStars");

        ourPopup.SetupButtons(
            DoRating, TextManager.GetText("Rate!"),
            RateLater, TextManager.GetText(okBtnLabel));

        ourPopup.DoVisualRefresh();
    }

    public void Debug_Show_BanMessage() 
    {
        ControllerHelper.networkClient.ShowUniversalBanMessage();
    }


    /// <summary>
    /// Creates any missing rate-us keys with defaults, then shows the prompt only when the player
    /// has not rated, the stored startup count is at least 30 and enough days have passed. The wait
    /// is 3 days before the first ask, 7 before the second and 12 before each later one. The first
    /// wait counts from the account age, later ones from the last ask. Example: at the second ask
    /// countAsked becomes 2, the next wait becomes 12 days and the decline button still reads Not
    /// Now.
    /// </summary>
    private void CheckRateUsMessage()
    {
        //check if the key HasRatedUs is available, if not create it 
        if (!PlayerPrefs.HasKey("HasRatedUs"))
        {
            PlayerPrefs.SetInt("HasRatedUs", 0);
        }

        //check if the key TimeToWaitRating , if not create it adn set it to 3
        if (!PlayerPrefs.HasKey("TimeToWaitRating"))
        {
            PlayerPrefs.SetInt("TimeToWaitRating", 3);
        }

        //check if the key TimesAskedToRate, if not create it 
        if (!PlayerPrefs.HasKey("TimesAskedToRate"))
        {
            PlayerPrefs.SetInt("TimesAskedToRate", 0);
        }

        //check if the key StopAskRating, if not create it 
        if (!PlayerPrefs.HasKey("StopAskRating"))
        {
            PlayerPrefs.SetInt("StopAskRating", 0);
        }

        //check if the key LastTimeAskedToRateUs, if not create it and set to now 
        if (!PlayerPrefs.HasKey("LastTimeAskedToRateUs"))
        {
            PlayerPrefs.SetString("LastTimeAskedToRateUs", JalvovikTime.Get().Ticks.ToString());
        }

        //get the time the rate us message was Reject 
        int stopAskRating = PlayerPrefs.GetInt("StopAskRating");

        // A non-zero stop flag, which RateLater sets on a decline after the third ask, ends the
        // check while that value stays stored.
        if (stopAskRating > 0)
        {
            //do not ask it again
            return;
        }


        // Get how many times the game was started
        int ourStartupCount = PlayerPrefs.GetInt("StartupCount");

        //Get how many times we asked for rateus
        int ourTimesAskedToRate = PlayerPrefs.GetInt("TimesAskedToRate");

        // Get when the last time we ask for the rate
        string lastTimeAskedToRateUs = PlayerPrefs.GetString("LastTimeAskedToRateUs");

        //deserialize the value from playerprefs from string back to long
        long ticks = Convert.ToInt64(lastTimeAskedToRateUs);
        // The ticks were stored as a string; the value must be a whole number, as this method
        // writes it, or Convert.ToInt64 throws.
        DateTime ourLastTimeAskedToRateUs = new DateTime(ticks);

        Debug.Log("Last Time asked to Rate " + ourLastTimeAskedToRateUs);

        TimeSpan timeDiff = new TimeSpan();

        // Before any ask the span runs from the account's creation date, afterwards from the last
        // ask; a negative count leaves the span at zero.
        if (ourTimesAskedToRate == 0)
        {
            timeDiff = JalvovikTime.Get() - StaticPlayer.playerData.accountAge;
        }
        else if (ourTimesAskedToRate > 0)
        {
            timeDiff = JalvovikTime.Get() - ourLastTimeAskedToRateUs;

        }


        if (PlayerPrefs.GetInt("HasRatedUs") == 0
            && ourStartupCount >= 30
            && (timeDiff.TotalDays) >= PlayerPrefs.GetInt("TimeToWaitRating"))
        {
            SimpleBluePopupUI.SetImageCustomSize(
                new Vector3(326.0f, 153.0f, 0.0f),
                new Vector3(0.0f, -197.0f, 0.0f));

            SimpleBluePopupUI ourPopup = GetUIElementOfType<SimpleBluePopupUI>();

            int countAsked = ourTimesAskedToRate;
            countAsked += 1;

            // An ask that brings the count to 1 sets the next wait to 7 days; 2 or more sets it to
            // 12.
            if (countAsked >= 1 && countAsked < 2)
            {
                PlayerPrefs.SetInt("TimeToWaitRating", 7);
                Debug.Log("Setting the TimeToWait 7 ");
            }
            else
            {
                if (countAsked >= 2)
                {
                    PlayerPrefs.SetInt("TimeToWaitRating", 12);
                    Debug.Log("Setting the timeToWait 12 ");
                }
            }

            String okBtnLabel = "Not Now";
            // From the third ask on the decline button reads No Thanks!, matching RateLater, which
            // stops all asking once the stored count is above 2.
            if (countAsked > 2)
            {
                okBtnLabel = "No Thanks!";
            }

            SimpleBluePopupUI.SetupAndShow(
                TextManager.GetText("Support by rating!"),
                TextManager.GetText("Please support Pixel Worlds and its awesome community by Rating it. "),
                string.Empty,
                string.Empty,
                "rateStars");

            ourPopup.SetupButtons(
                DoRating, TextManager.GetText("Rate!"),
                RateLater, TextManager.GetText(okBtnLabel));

            ourPopup.DoVisualRefresh();

            // Records this ask: raises the count, restarts the startup counter and stores the
            // current time as ticks; the Save below writes all keys, including defaults created
            // above.
            PlayerPrefs.SetInt("TimesAskedToRate", countAsked);
            PlayerPrefs.SetInt("StartupCount", 0);
            PlayerPrefs.SetString("LastTimeAskedToRateUs", JalvovikTime.Get().Ticks.ToString());

        }

        PlayerPrefs.Save();
    }



    /// <summary>
    /// Decline handler for the rate-us popup: after three or more asks it sets the stop flag so
    /// CheckRateUsMessage returns early from then on; either way it records the decline with the
    /// ask count.
    /// </summary>
    public void RateLater(SimpleBluePopupUI popup)
    {
        int ourCountAsked = PlayerPrefs.GetInt("TimesAskedToRate");

        if (ourCountAsked > 2)
        {
            PlayerPrefs.SetInt("StopAskRating", 1);
            Debug.Log("Will not Ask again until after uninstall");
        }

        DeltaDNAHelper.Instance.RecordRateUsPopup(ourCountAsked, false);
    }

    /// <summary>
    /// Marks the player as having rated, saves at once, records the choice with the ask count and
    /// opens the store page for this app's bundle identifier; HasRatedUs of 1 keeps the prompt from
    /// showing again.
    /// </summary>
    private void DoRating(SimpleBluePopupUI popup)
    {
        int ourCountAsked = PlayerPrefs.GetInt("TimesAskedToRate");

        PlayerPrefs.SetInt("HasRatedUs", 1);
        PlayerPrefs.Save();
        DeltaDNAHelper.Instance.RecordRateUsPopup(ourCountAsked, true);

        Application.OpenURL("http://play.google.com/store/apps/details?id=" + Application.bundleIdentifier);
    }

    /// <summary>
    /// Returns the cached menu registered under exactly T, or null if there is none; an object
    /// registered under a different type key is not found even if it derives from T.
    /// </summary>
    public T GetUIElementOfType<T>() where T: BaseMenuUI
    {
        if (ourCachedMenus.ContainsKey(typeof(T)))
        {
            return (T)ourCachedMenus[typeof(T)];
        }

        return null;
    }

    /// <summary>
    /// Logs the user out, drops the player data and loads the login scene.
    /// </summary>
    public void LogOut()
    {
        UserIdent.LogOut();
        StaticPlayer.playerData = null;

		SceneLoader.GoToLoginMenu();
    }

    /// <summary>
    /// Picks a pooled planet by visitor count: 0 to 4 small, 5 to 10 medium, more than 10 large;
    /// for example 7 gives a medium planet.
    /// </summary>
    public GameObject GetPlanetByVisitorCount(int count)
    {
        
        if (count <= limitSMPlanetMax)
        {
            return MainMenuPoolManager.GetButtonSmallPlanet();
        }
        else if (count > limitSMPlanetMax && count <= limitMDPlanetMax)
        {
            return MainMenuPoolManager.GetButtonMediumPlanet();
        }
        else
        {
           return MainMenuPoolManager.GetButtonLargePlanet();
        }
    }
    #endregion


    public float GetScreenSizeInInches()
    {
        return this.screenSizeInches;
    }



    #region Misc
    /// <summary>
    /// Collects the active canvas children that carry a BaseMenuUI, takes the one with the highest
    /// sibling index because it is drawn on top, and forwards the press to it; with none active the
    /// press goes to the current menu.
    /// </summary>
    void Update()
    {
        // Check if the back button on android has been pressed
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            List<BaseMenuUI> activeMenus = new List<BaseMenuUI>();
            for(int i = 0; i < this.canvas.childCount; i++)
            {
                if(this.canvas.GetChild(i).gameObject.activeSelf)
                {
                    BaseMenuUI uiElement = this.canvas.GetChild(i).GetComponent<BaseMenuUI>();
                    if(uiElement != null)
                    {
                        activeMenus.Add(uiElement);
                    }
                }
            }

            // Find the highest
            BaseMenuUI highestMenu = null;
            for(int i = 0; i < activeMenus.Count; i++)
            {
                if(highestMenu == null || highestMenu.transform.GetSiblingIndex() < activeMenus[i].transform.GetSiblingIndex())
                {
                    highestMenu = activeMenus[i];
                }
            }

            if(highestMenu != null)
            {
                SendHardwareBackButtonToMenu(highestMenu.GetType());
            }
            else
            {
                SendHardwareBackButtonToMenu(ourCurrentUi);
            }
            
        }
    }

    /// <summary>
    /// Sets the static flag that the next Start reads, so that visit skips the info popup triggers
    /// once.
    /// </summary>
    public static void DisableInfoPopupsThisTime()
    {
        MainMenuLogic.dontShowInfoPopups = true;
    }

    public Type GetCurrentMenu()
    {
        return ourCurrentUi;
    }

    /// <summary>
    /// Ignores a request for the menu already shown, or any request while a top-level menu is
    /// tweening. Otherwise it drops pending world-list callbacks when a worlds submenu is up,
    /// updates the player preview, and chooses a cleanup by the menu being left: the shop clears
    /// its items and waits their animation, the three world-list submenus shrink their planets back
    /// to the pools, news shrinks its items, and any other menu swaps at once.
    /// </summary>
    public void ChangeToMenu(Type menuToShow)
    {
        if (menuToShow == ourCurrentUi || CheckMenusTweeningState())
            return;

        // Clear World List menus results
        if(CheckSubWorldsMenuState())
        {
            ControllerHelper.networkClient.actionMainMenuActiveWorlds = null;
            ControllerHelper.networkClient.actionMainMenuFavoritedWorlds = null;
            ControllerHelper.networkClient.actionMainMenuRecentlyVisitedWorlds = null;
            LoadingScreenController.HideLoading();
        }


        SetMenuAnimating(true);
        DoPlayerRenderingForUI(menuToShow);
        // With no current menu nothing is hidden or shown.
        if (ourCurrentUi != null)
        {
            if (ourCurrentUi == typeof(MainMenuShop))
            {
                mainMenuShopLogic.ClearShopItems(false);
                StartCoroutine(WaitForShopItemsToDisappear(menuToShow));
            }
            else if (ourCurrentUi == typeof(MainMenuWorldsSubMenuActiveWorlds) || ourCurrentUi == typeof(MainMenuWorldsSubMenuMyWorlds) || ourCurrentUi == typeof(MainMenuWorldsSubMenuRecentlyVisited))
            {
                StartCoroutine(ClearPlanets(menuToShow));
            }
            else if (ourCurrentUi == typeof(MainMenuNews))
            {
                // Unused assets are unloaded when leaving the news menu, before its items are
                // shrunk away.
                Resources.UnloadUnusedAssets();
                StartCoroutine(ClearNews(menuToShow));
            }
            else
            {
                ourCachedMenus[ourCurrentUi].HideMenu();
                ourCurrentUi = menuToShow;
                ourCachedMenus[ourCurrentUi].ShowMenu();
            }
        }


    }

    /// <summary>
    /// True while any of the five top-level menus is mid tween; the worlds submenus and the popups
    /// are not checked.
    /// </summary>
    public bool CheckMenusTweeningState()
    {
        bool newsItems = this.mainMenuNews.GetTweenState() == MenuTweenState.Tweening ? true : false;
        bool personal = this.mainMenuPersonal.GetTweenState() == MenuTweenState.Tweening ? true : false;
        bool shop = this.mainMenuShop.GetTweenState() == MenuTweenState.Tweening ? true : false;
        bool societys = this.mainMenuSocial.GetTweenState() == MenuTweenState.Tweening ? true : false;
        bool worlds = this.mainMenuWorlds.GetTweenState() == MenuTweenState.Tweening ? true : false;

        if(newsItems || personal || shop || societys || worlds)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Creates the player renderer on first use, points it at the personal menu's image and
    /// activates it when that menu is next, and deactivates it for any other menu.
    /// </summary>
    private void DoPlayerRenderingForUI(System.Type menuToShow)
    {
        if (playerRenderingForUI == null)
        {
            playerRenderingForUI = CreatePlayerRenderingForUI();
        }

        if (playerRenderingForUI != null)
        {
            if (menuToShow == typeof(MainMenuPersonal))
            {
                playerRenderingForUI.image = mainMenuPersonal.playerImage;
                playerRenderingForUI.Activate();
                playerRenderingForUI.playerForUIScript.SetGender();
            }
            else
            {
                playerRenderingForUI.Deactivate();
            }
        }
    }

    /// <summary>
    /// Instantiates the renderer prefab at the given position or the prefab's own, finds the
    /// component in its children and runs its MyStart; returns null when the prefab is not set or
    /// carries no such component.
    /// </summary>
    private PlayerRenderingForUI CreatePlayerRenderingForUI(Vector3? position = null)
    {
        PlayerRenderingForUI playerRenderingForUI = null;

        if (playerRenderingForUIPrefab != null)
        {
            GameObject playerRenderingForUIGameObject = Instantiate(playerRenderingForUIPrefab, position ?? playerRenderingForUIPrefab.transform.position, Quaternion.identity);

            if (playerRenderingForUIGameObject != null)
            {
                playerRenderingForUI = playerRenderingForUIGameObject.GetComponentInChildren<PlayerRenderingForUI>();

                if (playerRenderingForUI != null)
                {
                    playerRenderingForUI.MyStart();
                }
            }
        }

        return playerRenderingForUI;
    }

    /// <summary>
    /// Waits the shop's item appear duration so the cleared items can finish animating out before
    /// the menus swap.
    /// </summary>
    IEnumerator WaitForShopItemsToDisappear(Type menuToShow)
    {
        float shopItemAnimationDuration = mainMenuShopLogic.timeShopItemAppearDuration;

        yield return new WaitForSeconds(shopItemAnimationDuration);

        ourCachedMenus[ourCurrentUi].HideMenu();
        ourCurrentUi = menuToShow;
        ourCachedMenus[ourCurrentUi].ShowMenu();
    }

    /// <summary>
    /// Fills the shared BluePopupUI through its static setter, passing all four texts through
    /// TextManager, centres the popup, puts the veil directly behind it and shows it. The blue
    /// popup prefab must be set, since Start only caches a copy when it is.
    /// </summary>
    public BluePopupUI ShowGeneralPopup(Transform _parent, string title, string message, string positiveButtonText, string negativeButtonText, PopupMode popupMode, PopupEvent positiveEvent, PopupEvent negativeEvent = null, float okTimer = 0.0f)
    {
        BluePopupUI popup = (BluePopupUI)ourCachedMenus[typeof(BluePopupUI)];
        BluePopupUI.SetPopupValue(popupMode, TextManager.GetText(title), TextManager.GetText(message), TextManager.GetText(positiveButtonText), TextManager.GetText(negativeButtonText), positiveEvent, negativeEvent, okTimer );

        popup.transform.localPosition = new Vector3(0, 0, 0);

        // Moving the veil to the popup's index minus one lands it directly behind the popup
        // whether the veil started before or after it.
        ShowBlackVeil(false, popup.transform.GetSiblingIndex());
        popup.gameObject.SetActive(true);

        popup.ShowMenu(false);

        return popup;
    }


    /// <summary>
    /// Cuts the text between the end of the first Game and the first " for" out of the ban reason.
    /// Example: for "Banned in Game Spamming for 3 days" the cut is " Spamming". If " for" is
    /// missing or comes before Game, Substring gets a negative length and throws.
    /// </summary>
    public BluePopupUIForWarnings ShowGeneralPopupForBans(Transform _parent, string title, string reasonForBan)
    {
        //THERE'S FOR SURE A WAY FOR THIS TO BE DONE BETTER!
        int finalGameIndex = reasonForBan.IndexOf("Game") + 4;
        int forIndex = reasonForBan.IndexOf(" for");

        string reasonWithoutPWA = reasonForBan.Substring(finalGameIndex, forIndex - finalGameIndex);

        BluePopupUIForWarnings popup = (BluePopupUIForWarnings)ourCachedMenus[typeof(BluePopupUIForWarnings)];
        BluePopupUIForWarnings.SetPopupValue(PopupMode.JustAction, TextManager.GetText(title), reasonWithoutPWA, "You have been banned from the Game.\nReason:", "For any concerns contact:<#88E2FEFF> support@game.example", "Okay", "Cancel");

        popup.transform.localPosition = new Vector3(0, 0, 0);

        ShowBlackVeil(false, popup.transform.GetSiblingIndex());
        popup.gameObject.SetActive(true);

        popup.ShowMenu(false);

        return popup;
    }


    /// <summary>
    /// Shows the warning popup with fixed title and texts around the given reason, centred and
    /// behind the veil like the other general popups.
    /// </summary>
    public BluePopupUIForWarnings ShowGeneralPopupForWarnings(Transform _parent, string reasonForWarning)
    {
        BluePopupUIForWarnings popup = (BluePopupUIForWarnings)ourCachedMenus[typeof(BluePopupUIForWarnings)];
        BluePopupUIForWarnings.SetPopupValue(PopupMode.JustAction, "You received a Warning", reasonForWarning, "Reason:", "Please pay attention to your behaviour or you might get banned from the Game.", "I'll Behave", "Cancel");

        popup.transform.localPosition = new Vector3(0, 0, 0);

        ShowBlackVeil(false, popup.transform.GetSiblingIndex());
        popup.gameObject.SetActive(true);

        popup.ShowMenu(false);

        return popup;
    }


    /// <summary>
    /// A popup with a message and a close button; closing it runs closeEvent. Without the black
    /// veil the popup shows over what is on screen as it is.
    /// </summary>
    public BluePopupUI ShowGeneralMessage(string title, string message, PopupEvent closeEvent, bool showBlackVeil = true)
    {
        // ShowGeneralPopup always raises the veil; when it is not wanted it is hidden again at
        // once with alpha set straight to 0.
        BluePopupUI popup = ShowGeneralPopup(transform, title, message, "Ok", string.Empty, PopupMode.JustClose, closeEvent);

        if (!showBlackVeil)
        {
            HideBlackVeil(true);
        }

        return popup;
    }

    /// <summary>
    /// Shows the open-item-pack window; with a shop node it first shows that node's pack items,
    /// else what it holds already.
    /// </summary>
    public void ShowOpenItemPackWindow(ShopNode shopNode)
    {
        // Does nothing when no item pack popup was configured.
        if (openItemPackUI != null)
        {
            if (shopNode != null)
            {
                openItemPackUI.SetupItemPackContent(shopNode.GetPackItems(), shopNode.GetItemPackItemCount(), shopNode);
            }

            ShowBlackVeil(false, openItemPackUI.transform.GetSiblingIndex());
            openItemPackUI.gameObject.SetActive(true);
            openItemPackUI.ShowMenu(false);
        }
    }

    public void HideOpenItemPackWindow()
    {
        if (openItemPackUI != null)
        {
            openItemPackUI.HideMenu();
        }
    }

    public void HideChangePasswordWindow()
    {
        if (popupChangePasswordUI != null)
        {
            popupChangePasswordUI.HideMenu();
        }
    }

    /// <summary>
    /// Hides the shared blue popup and fades the veil out, disabling it when the fade completes.
    /// </summary>
    public void HideGeneralPopup()
    {
        BluePopupUI popup = (BluePopupUI)ourCachedMenus[typeof(BluePopupUI)];
        popup.HideMenu();
        HideBlackVeil(false);
    }

    public void HideGeneralPopupForWarnings()
    {
        BluePopupUIForWarnings popup = (BluePopupUIForWarnings)ourCachedMenus[typeof(BluePopupUIForWarnings)];
        popup.HideMenu();
        HideBlackVeil(false);
    }
    

    /// <summary>
    /// Takes a pooled popup object for the type, records it in popupGameObjects and sets it up. The
    /// four account types use MainMenuAccountPopup with their type; the rest use MainMenuPopup,
    /// where only BuyGems, NotEnoughSpace, Message and ButtonPopup get a Setup call here. BuyGems
    /// and NotEnoughSpace read shopNode, so it must not be null for them. The veil is placed behind
    /// the whole popups container, and only for MainMenuPopup types.
    /// </summary>
    public void CreatePopup(Popup popupType, ShopNode shopNode = null, string _title = "", string _message = "", MainMenuPopupEvent okCallback = null, MainMenuPopupEvent negativeCallback = null, string negativeText = "", MainMenuPopupEvent customCallback = null, string customText = "")
    {
        GameObject popupGameObject = null;
        switch (popupType)
        {
            case Popup.BuyGems:
            case Popup.NotEnoughSpace:
                popupGameObject = MainMenuPoolManager.GetPopupWithOneButtonAndClose();
                break;
            case Popup.BuyPack:
                popupGameObject = MainMenuPoolManager.GetPopupWithScrollGroup();
                break;
            case Popup.RandomPack:
                popupGameObject = MainMenuPoolManager.GetPopupWithRandomBoxes();
                break;
            case Popup.Message:
                popupGameObject = MainMenuPoolManager.GetPopupWithDescriptionAndClose();
                break;
            case Popup.ButtonPopup:
                popupGameObject = MainMenuPoolManager.GetPopupWithTwoButtonsAndAccept();
                break;
            case Popup.PersonalLogin:
            case Popup.PersonalSelectName:
            case Popup.PersonalSendRecovery:
            case Popup.PersonalSetRecoveryEmail:
                popupGameObject = MainMenuPoolManager.GetPopupAccount();
                break;
        }

        // A type with no pool case, or a pool that returns null, leaves nothing recorded or shown.
        if (popupGameObject != null)
        {
            if (popupGameObjects == null)
            {
                popupGameObjects = new List<GameObject>();
            }

            popupGameObjects.Add(popupGameObject);

            if (popupType == Popup.PersonalLogin || popupType == Popup.PersonalSelectName || popupType == Popup.PersonalSendRecovery || popupType == Popup.PersonalSetRecoveryEmail)
            {
                MainMenuAccountPopup popup = popupGameObject.GetComponent<MainMenuAccountPopup>();
                if (popup != null)
                {
                    popup.Init(transformPopups, UnityEngine.Screen.width, UnityEngine.Screen.height);
                    popup.SetOurMainMenuLogic(this);
                    popup.Setup(popupType);
                    popup.ShowMenu();
                }
            }
            else
            {
                MainMenuPopup popup = popupGameObject.GetComponent<MainMenuPopup>();
                if (popup != null)
                {
                    popup.Init(transformPopups, Screen.width, Screen.height);
                    popup.transform.localScale = Vector3.one;
                    popup.SetOurMainMenuLogic(this);
                    popup.SetOurMainMenuShopLogic(mainMenuShopLogic);

                    if (popupType == Popup.BuyGems)
                    {
                        popup.Setup(popupType, 0, 0, shopNode.GetPackItems(), null, shopNode, "Not Enough Gems", "You don't have enough Gems to buy this Pack.", String.Empty, String.Empty, popup.GetMoreMoneyClicked, "Get more", null, String.Empty, null, string.Empty, spriteNotEnoughDiamonds);
                    }
                    else if (popupType == Popup.NotEnoughSpace)
                    {
                        // Missing slots cost 1000 each: a pack needing 5 with a slot count of 2
                        // gives 3 slots for 3000, and both numbers also go into the popup texts.
                        int slotsAvailable = StaticPlayer.playerData.GetCurrentSlotsCount();
                        int slotsNeeded = shopNode.GetInventoryCapacity();
                        float priceToPay = 1000f;
                        float total = priceToPay * (slotsNeeded - slotsAvailable);
                        popup.Setup(popupType, total, slotsNeeded - slotsAvailable, shopNode.GetPackItems(), null, shopNode, "Not Enough Inventory Space.", "This pack needs <#bcf910>" + slotsNeeded + " free slots</color> from your inventory. You only have " + slotsAvailable + " available.", "Get " + (slotsNeeded - slotsAvailable) + " more slots?", String.Empty, popup.GetMoreInventoryClicked, total.ToString(), null, string.Empty, null, string.Empty, spriteNotEnoughInventorySpace);
                    }
                    else if (popupType == Popup.Message)
                    {
                        popup.Setup(popupType, 0, 0, null, null, null, _title, String.Empty, String.Empty, _message, null, String.Empty, null, string.Empty, null, string.Empty, null);
                    }
                    else if (popupType == Popup.ButtonPopup)
                    {
                        // The callbacks are wrapped in lambdas that call them directly, so each
                        // one passed for a button that can be pressed must be non-null.
                        popup.Setup(popupType, 0, 0, null, null, null, _title, String.Empty, String.Empty, _message, () => { okCallback(); }, TextManager.GetText("Accept"), () => { negativeCallback(); }, negativeText, () => { customCallback(); }, customText, null);
                    }

                    popup.ShowMenu();
                    ShowBlackVeil(false, transformPopups.GetSiblingIndex());
                }
            }
        }
    }

    public Sprite GetRandomItemSprite()
    {
        return spriteRandomItem;
    }

    /// <summary>
    /// Hides each recorded popup instantly, newest first, then empties the list; each non-null
    /// entry needs a MainMenuPopup component, as HideMenu is called on it without a check.
    /// </summary>
    public void RemoveAllPopups()
    {
        if (popupGameObjects != null)
        {
            int ourCount = popupGameObjects.Count;

            for (int i = ourCount - 1; i >= 0; i--)
            {
                if (popupGameObjects[i] != null)
                {
                    MainMenuPopup popup = popupGameObjects[i].GetComponent<MainMenuPopup>();
                    popup.HideMenu(true);
                }
            }

            popupGameObjects.Clear();
        }
    }

    /// <summary>
    /// Drops every list entry equal to the given object without hiding it; walking backwards keeps
    /// the remaining indexes valid while removing.
    /// </summary>
    public void RemovePopup(GameObject _popup, bool doInstant = false)
    {
        if (popupGameObjects != null && _popup != null)
        {
            int ourCount = popupGameObjects.Count;

            for (int i = ourCount - 1; i >= 0; i--)
            {
                if (popupGameObjects[i] == _popup)
                {
                    popupGameObjects.Remove(popupGameObjects[i]);
                }
            }

            if (popupGameObjects.Count == 0)
            {
                popupGameObjects.Clear();
            }
        }
    }

    /// <summary>
    /// Hides the newest recorded popup and removes it from the list; when that entry is null it
    /// stays in the list.
    /// </summary>
    public void RemoveLastPopup(bool doInstant = false)
    {
        if (popupGameObjects != null)
        {
            int ourCount = popupGameObjects.Count;

            if (ourCount > 0)
            {
                if (popupGameObjects[ourCount - 1] != null)
                {
                    MainMenuPopup popup = popupGameObjects[ourCount - 1].GetComponent<MainMenuPopup>();
                    popup.HideMenu(doInstant);
                    popupGameObjects.Remove(popupGameObjects[ourCount - 1]);
                }
            }
        }
    }

    public void HideBackButton()
    {
        backButton.SetActive(false);
    }

    /// <summary>
    /// Places the back button for the current menu before showing it; without a RectTransform it
    /// keeps its last position.
    /// </summary>
    public void ShowBackButton()
    {
        if (recttransformBackButton != null)
        {
            if (ourCurrentUi == typeof(MainMenuShop))
            {
                recttransformBackButton.anchoredPosition = backButtonPositionShop;
            }
            else
            {
                recttransformBackButton.anchoredPosition = backButtonPositionStandard;
            }
        }

        backButton.SetActive(true);
    }

    /// <summary>
    /// Writes the name, the free and total slot counts and the gem amount into the bar; it does
    /// nothing before player data exists and needs the labels found in Start.
    /// </summary>
    public void UpdateAccountBar()
    {
        if (StaticPlayer.playerData != null)
        {
            textmeshLabelAccountDetails.text = "<#FFFFFF>Account:</color> " + StaticPlayer.playerName + " <#FFFFFF>| Inventory:</color> " + StaticPlayer.playerData.GetCurrentFreeSlotsCount() + "/" + StaticPlayer.playerData.GetCurrentSlotsCount() + " <#FFFFFF>|";
            textmeshLabelAccountMoney.text = StaticPlayer.playerData.GetGemAmount().ToString();
        }
    }

    public void HideLoading()
    {
        LoadingScreenController.HideLoading();
    }

    /// <summary>
    /// Hides the loading screen after the given delay through a coroutine on this object.
    /// </summary>
    public void HideLoading(float _delay)
    {
        StartCoroutine(WaitBeforeHideLoading(_delay));
    }

    IEnumerator WaitBeforeHideLoading(float _delay)
    {
        yield return new WaitForSeconds(_delay);
        HideLoading();
    }

    /// <summary>
    /// Without a world name the loading screen gets 140 and the caller's veil choice; with one it
    /// gets 0 and the veil is always on.
    /// </summary>
    public void ShowLoading(string text = "Loading", bool fullScreen = false, string worldName = "",  bool showBlackVeil = true)
    {
        if (worldName.Equals(String.Empty))
        {
            LoadingScreenController.ShowLoading(text, fullScreen, worldName, 140f, showBlackVeil);
        }
        else
        {
            LoadingScreenController.ShowLoading(text, fullScreen, worldName, 0, true);
        }
    }
    #endregion

    #region "UI calculation functions"

    /// <summary>
    /// Only RightMiddle is handled; any other pivot returns (0, 0). GetWorldCorners fills
    /// bottom-left, top-left, top-right, bottom-right, so corners 2 and 3 form the right edge; a
    /// top-right y of 100 and a bottom-right y of 40 give y 70.
    /// </summary>
    public static Vector2 GetRectPivot(RectTransform _rect, Pivot _pivot)
    {
        Vector3[] corners = new Vector3[4];
        _rect.GetWorldCorners(corners);

        Vector2 result = Vector2.zero;

        if (_pivot == Pivot.RightMiddle)
        {
            // Get the position at the top-right corner which will normally be the same as a rect-local mapping
            result.x = corners[2].x;

            // Get the position halfway between the bottom-right and top-right corners
            result.y = corners[2].y - (corners[2].y - corners[3].y) / 2;
        }

        return result;
    }

    #endregion

    #region "Hardware Back Button to Menus"

    /// <summary>
    /// Forwards the back press to the cached menu of that type; a null or unregistered type is
    /// ignored.
    /// </summary>
    void SendHardwareBackButtonToMenu(Type menuToSend)
    {
        if (menuToSend != null)
        {
            if (ourCachedMenus.ContainsKey(menuToSend))
            {
                ourCachedMenus[menuToSend].HardwareBackButtonPressed();
            }
        }
    }

    #endregion

    public Material GetPlanetTextMaterial(PlanetColor planetColor) 
    {
        Material material;

        switch (planetColor)
        {
            case PlanetColor.Blue://We need to Set a Default textMaterial for planets that aren't coloured
            default:
                material = materialPlanetTextBlue;
                break;
            case PlanetColor.Green:
                material = materialPlanetTextGreen;
                break;
            case PlanetColor.Orange:
                material = materialPlanetTextOrange;
                break;
            case PlanetColor.Purple:
                material = materialPlanetTextPurple;
                break;
            case PlanetColor.Red:
                material = materialPlanetTextRed;
                break;
        }

        return material;
    }


    /// <summary>
    /// Builds a string of the given length from characters drawn uniformly from the sample; the int
    /// form of Random.Range excludes its upper bound, so every index is valid. A length of zero or
    /// less gives an empty string.
    /// </summary>
    public string DebugGetRandomString(int length)
    {
        string textSample = "0123456789abcdefghijklmnopqrstuvwxABCDEFGHIJKLMNOPQRSTUVWXYZ";

        string randomText = string.Empty;

        for (int i = 0; i < length; i++)
        {
            randomText += textSample[UnityEngine.Random.Range(0, textSample.Length)];
        }

        return randomText;

    }
    /// <summary>
    /// Lays out one planet button per world entry under parentTransform and starts their grow
    /// tweens; each planet starts pulsing and is activated once grown. Up to nine planets are
    /// centred on the canvas width, while more widen the parent so it can scroll. It ends by hiding
    /// loading and clearing the animating flag, also for null or empty data.
    /// </summary>
    public void InitPlanets(BSONObject[] planetData, Transform parentTransform, ScrollRect scrollRect = null)
    {
        if (planetData != null)
        {
            // Nine planets fit on the canvas; with more, the content is widened instead of
            // centred.
            int planetListCount = 9;

            int planetDataCount = planetData.Length;

            if (planetDataCount > 0)
            {
                float anchoredY = 0f;
                float planetBottomAnchoredX = 200f;

                if (DisplayMetricsUtil.IsSmallScreen())
                {
                    planetBottomAnchoredX *= 1.2f;
                }

                float planetTopAnchoredX = 200;
                float planetTopAnchoredY = 50f;
                // Canvas width split into ten gaps for nine planets; a 1920 wide canvas gives 192.
                float distanceBetweenPlanets = recttransformCanvas.sizeDelta.x / (planetListCount + 1);

                // The edge band is Screen.width times planetPercentFromEdge over 400; a value of
                // 20 on a 1920 screen gives 96 pixels, so scaling starts inside x 96 and x 1824.
                percentFromEdgeInPixels = Screen.width * (planetPercentFromEdge / 400);
                planetScaleEdgeLeft = percentFromEdgeInPixels;
                planetScaleEdgeRight = Screen.width - percentFromEdgeInPixels;
                planetScalePerPixel = 1.0f / percentFromEdgeInPixels;

                // Init list of tweens (keeping track of them to destroy when a new list is loaded)
                planetTweens = new List<ITween<Vector3>>(planetDataCount);

                int planetSmallCount = 0;
                int planetMediumCount = 0;
                int planetBigCount = 0;

                // First pass only counts sizes to set the list capacities; the players field is
                // cast straight to int, and negative counts become 99, so they count as large.
                for (int i = 0; i < planetDataCount; i++)
                {
                    BSONObject ourCurrentPlanet = planetData[i];

                    int playerCount = 0;
                    playerCount = (int)ourCurrentPlanet["players"];
                    if (playerCount < 0)
                    {
                        playerCount = 99;
                    }

                    if (playerCount <= limitSMPlanetMax)
                    {
                        planetSmallCount++;
                    }
                    else if (playerCount > limitSMPlanetMax && playerCount <= limitMDPlanetMax)
                    {
                        planetMediumCount++;
                    }
                    else
                    {
                        planetBigCount++;
                    }
                }


                planetGameObjectsSM = new List<GameObject>(planetSmallCount);
                planetGameObjectsMD = new List<GameObject>(planetMediumCount);
                planetGameObjectsLG = new List<GameObject>(planetBigCount);

                RectTransform parentRect = parentTransform as RectTransform;


                // Wide layout width is 200 plus count times the step plus 50, where the step is
                // 200, or 240 on small screens; 12 planets give 2650 on a normal screen. The width
                // never drops below the canvas width.
                if (planetDataCount > planetListCount)
                {
                    parentRect.sizeDelta = new Vector2(planetTopAnchoredX + (planetDataCount * planetBottomAnchoredX) + planetTopAnchoredY, parentRect.sizeDelta.y);

                    if (parentRect.sizeDelta.x < recttransformCanvas.sizeDelta.x)
                    {
                        parentRect.sizeDelta = new Vector2(recttransformCanvas.sizeDelta.x, parentRect.sizeDelta.y);
                    }
                }
                else
                {
                    parentRect.sizeDelta = new Vector2(recttransformCanvas.sizeDelta.x, parentRect.sizeDelta.y);

                    // Centres up to nine planets: the first sits (count - 1) / 2 gaps left of
                    // centre, so three planets on a 1920 canvas land at -192, 0 and 192.
                    float centerOffsetAmount = -0.5f + (planetDataCount * 0.5f);
                    planetTopAnchoredX = -(distanceBetweenPlanets * centerOffsetAmount);
                }


                string name = string.Empty;
                int playerCountA = 0;
                // Colours are drawn by index from 0 to the number of PlanetColor values minus one
                // and cast, so the enum values must run from 0 without gaps.
                int colorCount = Enum.GetValues(typeof(PlanetColor)).Length;

                // Reset max tween time
                planetTweenMaxDuration = 0f;

                for (int i = 0; i < planetDataCount; i++)
                {
                    // Even indexes go to y 150 and odd ones to -275, zigzagging the row.
                    anchoredY = (i % 2 == 0) ? 150 : -275;

                    BSONObject ourCurrentPlanet = planetData[i];

                    name = (string)ourCurrentPlanet["name"];
                    playerCountA = (int)ourCurrentPlanet["players"];
                    if (playerCountA < 0)
                    {
                        playerCountA = 99;
                    }

                    // Entries with an empty name are skipped, but the index still advances, so
                    // their place in the row stays empty.
                    if (name != string.Empty)
                    {
                        GameObject ourPlanet = GetPlanetByVisitorCount(playerCountA);
                        if (ourPlanet != null)
                        {
                            if (parentTransform != null)
                            {
                                ourPlanet.transform.SetParent(parentTransform);
                            }

                            ourPlanet.transform.localScale = hiddenScale;

                            // Wide layouts set localPosition from the fixed step; centred layouts
                            // set anchoredPosition from the canvas gap.
                            if (planetDataCount > planetListCount)
                            {
                                ourPlanet.transform.localPosition = new Vector2(planetTopAnchoredX + (i * planetBottomAnchoredX), anchoredY);
                            }
                            else
                            {
                                RectTransform ourRTransform = ourPlanet.transform.GetComponent<RectTransform>();
                                if(ourRTransform != null)
                                {
                                    ourRTransform.anchoredPosition = new Vector2(planetTopAnchoredX + (i * distanceBetweenPlanets), anchoredY);
                                }
                            }

                            ourPlanet.transform.localRotation = Quaternion.identity;

                            MainMenuPlanetButtonScript buttonScript = ourPlanet.GetComponent<MainMenuPlanetButtonScript>();

                            if (buttonScript != null)
                            {
                                int randomColorId = Random.Range(0, colorCount);
                                buttonScript.InitPlanet(this, name, (PlanetColor)randomColorId, GetPlanetMaterial((PlanetColor)randomColorId), playerCountA);
                            }

                            // Sorted into the same size lists GetPlanetByVisitorCount used, so
                            // ClearPlanets returns each planet to the right pool.
                            if (playerCountA <= limitSMPlanetMax)
                            {
                                planetGameObjectsSM.Add(ourPlanet);
                            }
                            else if (playerCountA > limitSMPlanetMax
                                     && playerCountA <= limitMDPlanetMax)
                            {
                                planetGameObjectsMD.Add(ourPlanet);
                            }
                            else
                            {
                                planetGameObjectsLG.Add(ourPlanet);
                            }


                            ourPlanet.SetActive(true);

                            // Target scale comes from the planet's world x, compared with the edge
                            // band measured in screen pixels.
                            float targetScale = GetPlanetScaleForPosition(ourPlanet.transform.position.x);

                            float planetAppearDuration = Random.Range(timePlanetAppearDurationMin, timePlanetAppearDurationMax);
                            float planetAppearDelay = Random.Range(timePlanetAppearDelayMin, timePlanetAppearDelayMax);

                            // Keeps the latest finish time so ClearPlanets knows how long to wait.
                            if (planetAppearDuration + planetAppearDelay > planetTweenMaxDuration)
                            {
                                planetTweenMaxDuration = planetAppearDuration + planetAppearDelay;
                            }

                            buttonScript.animationDuration = planetAppearDuration;
                            buttonScript.animationDelay = planetAppearDelay;
                            
                            // Set initial scale before tween is complete to prevent it from showing at scale 1.0 for even a single frame due to delay.
                            ourPlanet.transform.localScale = hiddenScale;

                            // Grow tween with the button as context. Its completion handler starts
                            // a ping-pong pulse on the planet group between its grown scale and
                            // that scale times a random factor in [scalePlanetPulsingMin,
                            // scalePlanetPulsingMax], and only then activates the button.
                            ITween <Vector3> ourScaleATween =
                                ourPlanet.transform.ZKlocalScaleTo(new Vector3(targetScale, targetScale, 1.0f), planetAppearDuration)
                                    .setDelay(planetAppearDelay)
                                    .setEaseType(animCurvePlanetAppear)
                                    .setContext(buttonScript)
                                    .setRecycleTween(true)
                                    .setCompletionHandler(tween => {
                                        MainMenuPlanetButtonScript unityContext = tween.context as MainMenuPlanetButtonScript;
                                        float pulseScale = Random.Range(scalePlanetPulsingMin, scalePlanetPulsingMax);

                                        ITween <Vector3> ourScaleBTween =
                                            unityContext.planetGroup.ZKlocalScaleTo(new Vector3(unityContext.planetGroup.transform.localScale.x * pulseScale, unityContext.planetGroup.transform.localScale.y * pulseScale, 1.0f), Random.Range(timePlanetPulsingDurationMin, timePlanetPulsingDurationMax))
                                                .setLoops(LoopType.PingPong, 100000)
                                                .setEaseType(animCurvePlanetPulsing)
                                                .setRecycleTween(true);

                                        // The list can have been nulled by ClearPlanets before
                                        // this grow finishes, hence the check before adding.
                                        if (planetTweens != null)
                                        {
                                            planetTweens.Add(ourScaleBTween);
                                        }

                                        ourScaleBTween.start();

                                        unityContext.Activate();
                                    });

                            ourScaleATween.start();
                        }
                    }
                }
            }
        }

        HideLoading();
        SetMenuAnimating(false);
    }

    /// <summary>
    /// Returns 1 in the middle and blends linearly down to planetScaleOnEdge across each edge band,
    /// clamped to that range. Example with edge scale 0.7 and a 96 pixel band: x 48 gives 0.7 + 0.3
    /// * 0.5 = 0.85, as does x 1872 on a 1920 screen; x below 0 clamps to 0.7.
    /// </summary>
    public float GetPlanetScaleForPosition(float _xPosition)
    {
        float result = 1;

        if (_xPosition < planetScaleEdgeLeft)
        {
            float percentage = _xPosition / percentFromEdgeInPixels;
            result = planetScaleOnEdge + (1.0f - planetScaleOnEdge) * percentage;
        }
        else if (_xPosition > planetScaleEdgeRight)
        {
            float percentage = 1.0f - ((_xPosition - planetScaleEdgeRight) / percentFromEdgeInPixels);
            result = planetScaleOnEdge + (1.0f - planetScaleOnEdge) * percentage;
        }

        if (result > 1)
        {
            result = 1;
        }
        else if (result < planetScaleOnEdge)
        {
            result = planetScaleOnEdge;
        }


        return result;
    }

    /// <summary>
    /// Draws red spheres at the two band borders at height 500 in the scene view.
    /// </summary>
    void OnDrawGizmos() // Draw lane visualizer in editor
    {
        Gizmos.color = Color.red;
        Vector3 leftAnchorJuice = new Vector3(planetScaleEdgeLeft, 500.0f, 1.0f);
        Gizmos.DrawSphere(leftAnchorJuice, 10);

        Vector3 rightAnchorSmash = new Vector3(planetScaleEdgeRight, 500.0f, 1.0f);
        Gizmos.DrawSphere(rightAnchorSmash, 10);
    }

    /// <summary>
    /// Maps a colour to its planet material; any value not listed falls to blue.
    /// </summary>
    private Material GetPlanetMaterial(PlanetColor _color)
    {
        Material material;

        switch (_color)
        {
            default:
            case PlanetColor.Blue:
                material = materialPlanetBlue;
                break;
            case PlanetColor.Green:
                material = materialPlanetGreen;
                break;
            case PlanetColor.Orange:
                material = materialPlanetOrange;
                break;
            case PlanetColor.Purple:
                material = materialPlanetPurple;
                break;
            case PlanetColor.Red:
                material = materialPlanetRed;
                break;
        }

        return material;
    }

    /// <summary>
    /// Stops the pulse tweens, deactivates each planet and shrinks it with its own grow delay and
    /// duration. Each shrink's completion detaches the planet, resets its position and scale and
    /// returns it to the pool matching its size list. After waiting the longest grow time it swaps
    /// the menus.
    /// </summary>
    private IEnumerator ClearPlanets(Type menuToShow)
    {
        if (planetTweens != null)
        {
            if (planetTweens.Count > 0)
            {
                for (int i = 0; i < planetTweens.Count; i++)
                {
                    if (planetTweens[i].isRunning())
                    {
                        planetTweens[i].stop(true);
                    }
                }

                planetTweens = null;
            }
        }


        MainMenuPlanetButtonScript buttonScript = null;

        if (planetGameObjectsSM != null)
        {
            if (planetGameObjectsSM.Count > 0)
            {
                for (int i = 0; i < planetGameObjectsSM.Count; i++)
                {
                    if (planetGameObjectsSM[i] != null)
                    {
                        buttonScript = planetGameObjectsSM[i].GetComponent<MainMenuPlanetButtonScript>();
                        buttonScript.Deactivate();

                        planetGameObjectsSM[i].transform.ZKlocalScaleTo(hiddenScale, buttonScript.animationDuration)
                                    .setDelay(buttonScript.animationDelay)
                                    .setEaseType(animCurvePlanetAppear)
                                    .setContext(planetGameObjectsSM[i])
                                    .setCompletionHandler(tween => {
                                        GameObject planet = (GameObject) tween.context;
                                        planet.transform.SetParent(null);
                                        planet.transform.localPosition = Vector3.zero;
                                        planet.transform.localScale = hiddenScale;
                                        MainMenuPoolManager.ReturnButtonSmallPlanet(planet);
}                                   ).start();
                    }
                }

                planetGameObjectsSM = null;
            }
        }

        if (planetGameObjectsMD != null)
        {
            if (planetGameObjectsMD.Count > 0)
            {
                for (int i = 0; i < planetGameObjectsMD.Count; i++)
                {
                    if (planetGameObjectsMD[i] != null)
                    {
                        buttonScript = planetGameObjectsMD[i].GetComponent<MainMenuPlanetButtonScript>();
                        buttonScript.Deactivate();

                        planetGameObjectsMD[i].transform.ZKlocalScaleTo(hiddenScale, buttonScript.animationDuration)
                                    .setDelay(buttonScript.animationDelay)
                                    .setEaseType(animCurvePlanetAppear)
                                    .setContext(planetGameObjectsMD[i])
                                    .setCompletionHandler(tween => {
                                        GameObject planet = (GameObject)tween.context;
                                        planet.transform.SetParent(null);
                                        planet.transform.localPosition = Vector3.zero;
                                        planet.transform.localScale = hiddenScale;
                                        MainMenuPoolManager.ReturnButtonMediumPlanet(planet);
                                    }).start();
                    }
                }

                planetGameObjectsMD = null;
            }
        }

        if (planetGameObjectsLG != null)
        {
            if (planetGameObjectsLG.Count > 0)
            {
                for (int i = 0; i < planetGameObjectsLG.Count; i++)
                {
                    if (planetGameObjectsLG[i] != null)
                    {
                        buttonScript = planetGameObjectsLG[i].GetComponent<MainMenuPlanetButtonScript>();
                        buttonScript.Deactivate();

                        planetGameObjectsLG[i].transform.ZKlocalScaleTo(hiddenScale, buttonScript.animationDuration)
                                    .setDelay(buttonScript.animationDelay)
                                    .setEaseType(animCurvePlanetAppear)
                                    .setContext(planetGameObjectsLG[i])
                                    .setCompletionHandler(tween => {
                                        GameObject planet = (GameObject)tween.context;
                                        planet.transform.SetParent(null);
                                        planet.transform.localPosition = Vector3.zero;
                                        planet.transform.localScale = hiddenScale;
                                        MainMenuPoolManager.ReturnButtonLargePlanet(planet);
                                    }).start();
                    }
                }

                planetGameObjectsLG = null;
            }
        }



        // Uses the time recorded by InitPlanets, then zeroes it.
        yield return new WaitForSeconds(planetTweenMaxDuration);

        planetTweenMaxDuration = 0;
        ourCachedMenus[ourCurrentUi].HideMenu();
        ourCurrentUi = menuToShow;
        ourCachedMenus[ourCurrentUi].ShowMenu();


    }

    /// <summary>
    /// Shows the full-screen loading screen with the world name, then starts the scene load; an
    /// empty name does nothing.
    /// </summary>
    public void GoToPlanet(string _worldName)
    {
        if (_worldName != string.Empty)
        {
            string planetName = _worldName;
            ShowLoading("Loading", true, planetName, true);

            SceneLoader.GoFromMainMenuToWorld(_worldName);
        }
    }

    /// <summary>
    /// Hides the current menu at once, slides the bottom bar out and loads the world after 0.75
    /// seconds.
    /// </summary>
    IEnumerator AnimateLoadPlanet(string _worldName)
    {
        ourCachedMenus[ourCurrentUi].HideMenu(true);
        mainMenuBottomBar.AnimateHideBottomBar();

        yield return new WaitForSeconds(0.75f);

        SceneLoader.GoFromMainMenuToWorld(_worldName);
    }

    /// <summary>
    /// Lays out news items in columns from each entry's size and column fields. Items in one column
    /// stack from newsItemHeight upward, each placed by half its own height, and a new column value
    /// restarts the stack. Each item grows from hidden scale and is activated after its delay.
    /// </summary>
    public void InitNews(BSONObject[] newsData, Transform parentTransform)
    {
        // prevent animating anything if we are in the middle of connecting.
        if(mainMenuNews.GetTweenState() != MenuTweenState.Visible)
        {
            LoadingScreenController.HideLoading();
            return;
        }

        if (newsData != null)
        {
            int newsDataCount = newsData.Length;

            if (newsDataCount > 0)
            {
                newsTweens = new ITween<Vector3>[newsDataCount];

                int planetSmallCount = 0;
                int planetMediumCount = 0;
                int planetBigCount = 0;

                // Clear old items
                CheckForPreviousNewMenusAndDeleteThem();

                for (int i = 0; i < newsDataCount; i++)
                {
                    BSONObject ourCurrentPlanet = newsData[i];

                    int size = 0;
                    // Sizes that fail to parse become 0 and, like any value other than 2 or 3,
                    // count as small.
                    int.TryParse((string) ourCurrentPlanet["size"], out size);
                    switch (size)
                    {
                        default:
                        case 1:
                            planetSmallCount++;
                            break;
                        case 2:
                            planetMediumCount++;
                            break;
                        case 3:
                            planetBigCount++;
                            break;
                    }
                }

                newsGameObjects1X3 = new List<GameObject>(planetSmallCount);
                newsGameObjects2X3 = new List<GameObject>(planetMediumCount);
                newsGameObjects3X3 = new List<GameObject>(planetBigCount);

                float imageHeight = 800f;
                float imageWidth = 900f;

                float anchorX = 400f;
                float balanceMarginHorizontal = 100f;
                float balanceMarginVertical = 100f;

                int currentColumn = 0;
                float nextImageHeight = 0f;

                int size3 = 0;
                int column3 = 0;

                // Vertical base for the stacks; a content height of 918 gives 9.
                float newsItemHeight = (MainMenuContent.height - imageWidth) * 0.5f;


                newsTweenMaxDuration = 0f;

                for (int i = 0; i < newsDataCount; i++)
                {

                    BSONObject ourCurrentPlanet = newsData[i];

                    int.TryParse((string) ourCurrentPlanet["size"], out size3);
                    int.TryParse((string) ourCurrentPlanet["column"], out column3);

                    // The first item's column starts the first stack; a later change of column
                    // resets the stack height to 0.
                    if (currentColumn == 0)
                        currentColumn = column3;

                    if (column3 != currentColumn)
                    {
                        nextImageHeight = 0f;
                        currentColumn = column3;
                    }

                    GameObject ourPlanet = null;
                    switch (size3)
                    {
                        default:
                        case 1:

                            ourPlanet = MainMenuPoolManager.GetButtonNewsItem1x3();
                            break;
                        case 2:
                            ourPlanet = MainMenuPoolManager.GetButtonNewsItem2x3();
                            break;
                        case 3:
                            ourPlanet = MainMenuPoolManager.GetButtonNewsItem3x3();
                            break;
                    }

                    if (ourPlanet != null)
                    {
                        ourPlanet.transform.localScale = hiddenScale;

                        MainMenuNewsButtonScript newsButton = ourPlanet.GetComponent<MainMenuNewsButtonScript>();
                        newsButton.Init(this, ourCurrentPlanet);

                        if (parentTransform != null)
                        {
                            ourPlanet.transform.SetParent(parentTransform);
                        }

                        ourPlanet.transform.localRotation = Quaternion.identity;

                        RectTransform ourRTransform = ourPlanet.GetComponent<RectTransform>();

                        // x is 500 plus (column - 1) times the item width. Example with 300 high
                        // items in column 1: the first is placed at y 9 + 150 = 159, the second at
                        // 9 + 300 + 150 = 459, and the stack then measures 600.
                        if (nextImageHeight == 0)
                        {
                            ourRTransform.anchoredPosition = new Vector2(balanceMarginVertical + anchorX + ((column3 - 1) * ourRTransform.sizeDelta.x),
                                newsItemHeight + (ourRTransform.sizeDelta.y * 0.5f));
                            nextImageHeight = ourRTransform.sizeDelta.y;
                        }
                        else
                        {
                            ourRTransform.anchoredPosition = new Vector2(balanceMarginVertical + anchorX + ((column3 - 1) * ourRTransform.sizeDelta.x),
                                newsItemHeight + nextImageHeight + (ourRTransform.sizeDelta.y * 0.5f));
                            nextImageHeight += ourRTransform.sizeDelta.y;
                        }

                        switch (size3)
                        {
                            default:
                            case 1:
                                newsGameObjects1X3.Add(ourPlanet);
                                break;
                            case 2:
                                newsGameObjects2X3.Add(ourPlanet);
                                break;
                            case 3:
                                newsGameObjects3X3.Add(ourPlanet);
                                break;
                        }

                        float newsAppearDuration = Random.Range(timeNewsAppearDurationMin, timeNewsAppearDurationMax);
                        float newsAppearDelay = Random.Range(timeNewsAppearDelayMin, timeNewsAppearDelayMax);

                        // Since we dont want them to just show, instead, we want an animation, the menu needs to be disabled by default from the start and we work from there on.
                        StartCoroutine(WaitToActivateNewsButton(newsAppearDelay, ourPlanet));

                        if (newsAppearDuration + newsAppearDelay > newsTweenMaxDuration)
                        {
                            newsTweenMaxDuration = newsAppearDuration + newsAppearDelay;
                        }

                        newsButton.animationDuration = newsAppearDuration;
                        newsButton.animationDelay = newsAppearDelay;

                        ITween<Vector3> ourScaleBTween =
                            ourPlanet.transform.ZKlocalScaleTo(visibleScale, newsAppearDuration)
                                .setDelay(newsAppearDelay)
                                .setEaseType(animCurveNewsAppear)
                                .setContext(ourPlanet.transform)
                                .setRecycleTween(false);

                        newsTweens[i] = ourScaleBTween;

                        ourScaleBTween.start();
                    }
                }

                RectTransform parentRect = parentTransform as RectTransform;
                // Parent width is 200 plus 800 per column up to the last item's column, so ending
                // in column 3 gives 2600; the parent is scrolled back to x 0 and scaled for the
                // device.
                parentRect.sizeDelta = new Vector2(balanceMarginVertical + (currentColumn * imageHeight) + balanceMarginHorizontal, parentRect.sizeDelta.y);
                parentRect.anchoredPosition = new Vector2(0, parentRect.anchoredPosition.y);

                parentTransform.localScale = DisplayMetricsUtil.GetScale(UIElement.MenuContents);
            }
        }

        HideLoading();
        SetMenuAnimating(false);
    }

    /// <summary>
    /// Destroys, rather than pools, every object still held in the news lists from an earlier load;
    /// lists nulled by ClearNews are skipped.
    /// </summary>
    private void CheckForPreviousNewMenusAndDeleteThem()
    {
        if (newsGameObjects1X3 != null)
        {
            for (int i = 0; i < newsGameObjects1X3.Count; i++)
            {
                GameObject.Destroy(newsGameObjects1X3[i]);
            }
        }

        if (newsGameObjects2X3 != null)
        {
            for (int i = 0; i < newsGameObjects2X3.Count; i++)
            {
                GameObject.Destroy(newsGameObjects2X3[i]);
            }
        }

        if (newsGameObjects3X3 != null)
        {
            for (int i = 0; i < newsGameObjects3X3.Count; i++)
            {
                GameObject.Destroy(newsGameObjects3X3[i]);
            }
        }
    }

    /// <summary>
    /// Activates the news item after its delay; a null check covers an item destroyed in the
    /// meantime.
    /// </summary>
    IEnumerator WaitToActivateNewsButton(float seconds, GameObject newsGameObject)
    {
        yield return new WaitForSeconds(seconds);

        if (newsGameObject != null)
        {
            newsGameObject.SetActive(true);
        }
    }


    /// <summary>
    /// Takes a pooled bubble, parents it under the helper bubble container and sets its text and
    /// position; returns null when the pool gives none.
    /// </summary>
    public GameObject GetHelperBubble(string _text, Vector3 _position)
    {
        GameObject helperBubble = MainMenuPoolManager.GetHelperBubble();

        if (helperBubble != null)
        {
            ModifyBubble(helperBubble, transformHelperBubbles, _text, _position);
            return helperBubble;
        }

        return null;
    }

    /// <summary>
    /// Static so any parent can receive a bubble; scale comes from DisplayMetricsUtil for helper
    /// bubbles.
    /// </summary>
    public static void ModifyBubble(GameObject bubble, Transform newParent, string _text, Vector3 _position)
    {
        bubble.transform.SetParent(newParent);
        bubble.transform.localScale = DisplayMetricsUtil.GetScale(UIElement.HelperBubble);
        bubble.transform.localRotation = Quaternion.identity;

        MainMenuTextBubbleScript bubbleScript = bubble.GetComponent<MainMenuTextBubbleScript>();

        if (bubbleScript != null)
        {
            bubbleScript.Setup(_text, _position);
        }
    }
    /// <summary>
    /// Shrinks every news item with its own delay and duration; each completion detaches the item,
    /// resets it and returns it to its size pool. It then stops any grow tweens still running and,
    /// after the longest grow time, swaps the menus.
    /// </summary>
    private IEnumerator ClearNews(Type menuToShow)
    {
        MainMenuNewsButtonScript buttonScript = null;

        if (newsGameObjects1X3 != null)
        {
            if (newsGameObjects1X3.Count > 0)
            {
                for (int i = 0; i < newsGameObjects1X3.Count; i++)
                {
                    if (newsGameObjects1X3[i] != null)
                    {
                        buttonScript = newsGameObjects1X3[i].GetComponent<MainMenuNewsButtonScript>();

                        newsGameObjects1X3[i].transform.ZKlocalScaleTo(hiddenScale, buttonScript.animationDuration)
                                                                        .setDelay(buttonScript.animationDelay)
                                                                        .setEaseType(animCurveNewsAppear)
                                                                        .setContext(buttonScript)
                                                                        .setCompletionHandler(tween => {
                                                                            MainMenuNewsButtonScript newsButtonScript3 = (MainMenuNewsButtonScript)tween.context;
                                                                            newsButtonScript3.gameObject.transform.SetParent(null);
                                                                            newsButtonScript3.gameObject.transform.localPosition = Vector3.zero;

                                                                            newsButtonScript3.ResetRotation();

                                                                            MainMenuPoolManager.ReturnButtonNewsItem1x3(newsButtonScript3.gameObject);
                                                                        }
                        ).start();
                    }
                }

                newsGameObjects1X3 = null;
            }
        }

        if (newsGameObjects2X3 != null)
        {
            if (newsGameObjects2X3.Count > 0)
            {
                for (int i = 0; i < newsGameObjects2X3.Count; i++)
                {
                    if (newsGameObjects2X3[i] != null)
                    {
                        buttonScript = newsGameObjects2X3[i].GetComponent<MainMenuNewsButtonScript>();

                      newsGameObjects2X3[i].transform.ZKlocalScaleTo(hiddenScale, buttonScript.animationDuration)
                                                                      .setDelay(buttonScript.animationDelay)
                                                                      .setEaseType(animCurveNewsAppear)
                                                                      .setContext(buttonScript)
                                                                      .setCompletionHandler(tween => {
                                                                          MainMenuNewsButtonScript newsButtonScript2 = (MainMenuNewsButtonScript)tween.context;
                                                                          newsButtonScript2.gameObject.transform.SetParent(null);
                                                                          newsButtonScript2.gameObject.transform.localPosition = Vector3.zero;

                                                                          newsButtonScript2.ResetRotation();

                                                                          MainMenuPoolManager.ReturnButtonNewsItem2x3(newsButtonScript2.gameObject);
                                                                      }
                                                                      ).start();
                                }
                }

                newsGameObjects2X3 = null;
            }
        }

        if (newsGameObjects3X3 != null)
        {
            if (newsGameObjects3X3.Count > 0)
            {
                for (int i = 0; i < newsGameObjects3X3.Count; i++)
                {
                    if (newsGameObjects3X3[i] != null)
                    {
                        buttonScript = newsGameObjects3X3[i].GetComponent<MainMenuNewsButtonScript>();

                        newsGameObjects3X3[i].transform.ZKlocalScaleTo(hiddenScale, buttonScript.animationDuration)
                                                                       .setDelay(buttonScript.animationDelay)
                                                                       .setEaseType(animCurveNewsAppear)
                                                                       .setContext(buttonScript)
                                                                       .setCompletionHandler(tween => {
                                                                           MainMenuNewsButtonScript newsButtonScript1 = (MainMenuNewsButtonScript)tween.context;
                                                                           newsButtonScript1.gameObject.transform.SetParent(null);
                                                                           newsButtonScript1.gameObject.transform.localPosition = Vector3.zero;

                                                                           newsButtonScript1.ResetRotation();

                                                                           MainMenuPoolManager.ReturnButtonNewsItem3x3(newsButtonScript1.gameObject);
                                                                       }
                                                                       ).start();
                    }
                }

                newsGameObjects3X3 = null;
            }
        }

        if (newsTweens != null)
        {
            if (newsTweens.Length > 0)
            {
                for (int i = 0; i < newsTweens.Length; i++)
                {
                    if (newsTweens[i].isRunning())
                    {
                        newsTweens[i].stop(true);
                    }
                }

                newsTweens = null;
            }
        }

        yield return new WaitForSeconds(newsTweenMaxDuration);

        newsTweenMaxDuration = 0;
        ourCachedMenus[ourCurrentUi].HideMenu();
        ourCurrentUi = menuToShow;
        ourCachedMenus[ourCurrentUi].ShowMenu();
    }

    /// <summary>
    /// Activates the veil, moves it directly behind the element at siblingIndex and fades it to the
    /// prefab alpha; instantShow takes the forced path that stops any running veil tween.
    /// </summary>
    public void ShowBlackVeil(bool instantShow, int siblingIndex)
    {
        blackVeilGraphic.gameObject.SetActive(true);
        blackVeilGraphic.transform.SetSiblingIndex(siblingIndex - 1);

        BlackVeilAnimation(blackVeilMaxAlpha, instantShow, null);
    }

    /// <summary>
    /// Fades the veil to alpha 0 and disables it in the tween's completion handler; with
    /// instantHide the running tween is stopped, alpha is set to 0 at once and the veil disabled
    /// immediately.
    /// </summary>
    public void HideBlackVeil(bool instantHide = false)
    {
        Action<ITween<float>> tweenOperation = (tween) =>
        {
            MainMenuLogic unityTween = (MainMenuLogic)tween.context;
            unityTween.DisableBlackVeilGameObject();
        };

        BlackVeilAnimation(blackVeilMinAlpha, instantHide, tweenOperation);

        if (instantHide)
        {
            Color temp = blackVeilGraphic.color;
            temp.a = 0;
            blackVeilGraphic.color = temp;
            DisableBlackVeilGameObject();
        }
    }

    /// <summary>
    /// If BringElementInFrontOfBlackVeil moved the veil, puts it back under the canvas with a
    /// centred pivot and returns the lifted element to its former sibling index, then deactivates
    /// the veil.
    /// </summary>
    private void DisableBlackVeilGameObject()
    {
        RectTransform blackVeilGraphicTransform = blackVeilGraphic.GetComponent<RectTransform>();
        if (blackVeilGraphicTransform.parent != originalBlackVeilParent || blackVeilFrontElement != null)
        {
            blackVeilGraphicTransform.pivot = new Vector2(0.5f, 0.5f);
            blackVeilGraphicTransform.SetParent(originalBlackVeilParent);
            blackVeilGraphicTransform.localPosition = Vector3.zero;

            blackVeilFrontElement.SetSiblingIndex(originalBlackVeilFrontElementIndex);
            blackVeilFrontElement = null;
        }

        blackVeilGraphic.gameObject.SetActive(false);
    }

    /// <summary>
    /// Forced mode stops the stored veil tween and calls ImageAlphaTo without keeping or starting
    /// its result; normal mode stops a running tween, stores the new one, attaches the completion
    /// action with this object as context and starts it.
    /// </summary>
    private void BlackVeilAnimation(float newAlpha, bool forced, Action<ITween<float>> doAfterTween)
    {
        if (forced)
        {
            if (blackVeilUITween != null)
            {
                blackVeilUITween.stop(true);
            }

            AlphaTweenExtension.ImageAlphaTo(blackVeilGraphic, newAlpha, 0.3f);

        }
        else
        {
            if (blackVeilUITween != null && blackVeilUITween.isRunning())
            {
                blackVeilUITween.stop(false);
            }

            blackVeilUITween = AlphaTweenExtension.ImageAlphaTo(blackVeilGraphic, newAlpha, 0.3f);

            if (doAfterTween != null)
            {
                blackVeilUITween.setContext(this).setCompletionHandler(doAfterTween);
            }

            blackVeilUITween.start();
        }
    }

    /// <summary>
    /// Instantiates the veil, parents it to the canvas at the origin with unit scale, and records
    /// the canvas as the veil's home parent.
    /// </summary>
    private GameObject SpawnAndBlackVeil(GameObject veilPrefab)
    {
        GameObject blackVeil = Instantiate(veilPrefab, Vector3.zero, Quaternion.identity);

        originalBlackVeilParent = canvas.transform;
        blackVeil.transform.SetParent(originalBlackVeilParent);
        blackVeil.transform.localPosition = Vector3.zero;
        blackVeil.transform.localScale = Vector2.one;

        return blackVeil;
    }

    /// <summary>
    /// Moves the veil under the target's parent with that parent's pivot, then makes the veil and
    /// after it the target the last two siblings, so the target draws above the veil. Only one
    /// element can be lifted at a time; a second call logs an error and overwrites the stored
    /// element and index.
    /// </summary>
    public void BringElementInFrontOfBlackVeil(Transform targetElement)
    {
        if (blackVeilFrontElement != null)
        {
            Debug.LogError("Attempting to bring another element in front of blackVeil, unexpected UI behavior: Losing stored data.");
        }

        RectTransform blackVeilGraphicTransform = blackVeilGraphic.GetComponent<RectTransform>();

        blackVeilFrontElement = targetElement;

        blackVeilGraphicTransform.localPosition = Vector3.zero;
        RectTransform targetParent = blackVeilFrontElement.parent.GetComponent<RectTransform>();
        blackVeilGraphicTransform.SetParent(targetParent);
        blackVeilGraphicTransform.pivot = targetParent.pivot;
        blackVeilGraphicTransform.localPosition = Vector3.zero;

        originalBlackVeilFrontElementIndex = blackVeilFrontElement.GetSiblingIndex();

        blackVeilGraphicTransform.SetAsLastSibling();
        blackVeilFrontElement.SetAsLastSibling();
    }

    /// <summary>
    /// Ignores presses within one second of the last accepted one. From a worlds submenu it drops
    /// pending world-list callbacks and returns to the worlds menu; in the shop it opens the parent
    /// category without changing menus; other menus only get the click sound and the loading screen
    /// hidden.
    /// </summary>
    public void BackButtonClicked()
    {
        //Avoid too many Back Clicks
        if (Time.time < lastTimeClickedBackButton + 1.0f)
        {
            return;
        }

        lastTimeClickedBackButton = Time.time;

        if(CheckSubWorldsMenuState())
        {
            ControllerHelper.networkClient.actionMainMenuActiveWorlds = null;
            ControllerHelper.networkClient.actionMainMenuFavoritedWorlds = null;
            ControllerHelper.networkClient.actionMainMenuRecentlyVisitedWorlds = null;
        }

        ControllerHelper.audioManager.PlayButtonClick();
        Type menuToGoBackTo = null;

        if (ourCurrentUi == typeof(MainMenuWorldsSubMenuActiveWorlds)
               || ourCurrentUi == typeof(MainMenuWorldsSubMenuRecentlyVisited)
               || ourCurrentUi == typeof(MainMenuWorldsSubMenuWorldOfTheWeek)
               || ourCurrentUi == typeof(MainMenuWorldsSubMenuMyWorlds)
               || ourCurrentUi == typeof(MainMenuWorldsSubMenuHelp))
        {

            menuToGoBackTo = typeof(MainMenuWorlds);

        }
        else if (ourCurrentUi == typeof(MainMenuShop))
        {
            mainMenuShopLogic.OpenParentCategory();
        }

        if (menuToGoBackTo != null)
        {
            ChangeToMenu(menuToGoBackTo);
        }

        LoadingScreenController.HideLoading();
    }


    /// <summary>
    /// True when the active worlds, my worlds, recently visited or world of the week submenu is
    /// visible or tweening.
    /// </summary>
    bool CheckSubWorldsMenuState()
    {
        bool help = this.mainMenuWorldsSubMenuHelp.GetTweenState() == MenuTweenState.Tweening || this.mainMenuWorldsSubMenuHelp.GetTweenState() == MenuTweenState.Visible ? true : false;
        bool activeWorlds = this.mainMenuWorldsSubMenuActiveWorlds.GetTweenState() == MenuTweenState.Tweening || this.mainMenuWorldsSubMenuActiveWorlds.GetTweenState() == MenuTweenState.Visible ? true : false;
        bool myWorlds = this.mainMenuWorldsSubMenuMyWorlds.GetTweenState() == MenuTweenState.Tweening || this.mainMenuWorldsSubMenuMyWorlds.GetTweenState() == MenuTweenState.Visible ? true : false;
        bool recentlyVisited = this.mainMenuWorldsSubMenuRecentlyVisited.GetTweenState() == MenuTweenState.Tweening || this.mainMenuWorldsSubMenuRecentlyVisited.GetTweenState() == MenuTweenState.Visible ? true : false;
         bool worldOfTheWeek = this.mainMenuWorldsSubMenuWorldOfTheWeek.GetTweenState() == MenuTweenState.Tweening || this.mainMenuWorldsSubMenuWorldOfTheWeek.GetTweenState() == MenuTweenState.Visible ? true : false;
       
        if(activeWorlds || myWorlds || recentlyVisited || worldOfTheWeek)
        {
            return true;
        }

        return false;
    }


    /// <summary>
    /// Trims the name and rejects one the checker refuses with a local failure popup. Otherwise it
    /// stores the name, points the network client's join callbacks at this class, sends the join
    /// request and shows the loading screen. A non-empty worldState is kept for ActualEnterWorld.
    /// </summary>
    public void ClickJoinWorldFromMainMenu(string worldName, string worldState = "")
    {
        if (worldState != string.Empty)
        {
            selectedWorldState = worldState;
        }

        worldName = worldName.Trim();


        if (WorldNameChecker.Validate(worldName) != NameValidity.Ok)
        {
            TryToJoinFail(WorldJoinResult.NotValidWorldName);
        }
        else
        {
            selectedWorldName = worldName;
            ControllerHelper.networkClient.tryToJoinSuccess = ActualEnterWorld;
            ControllerHelper.networkClient.tryToJoinFailed = TryToJoinFail;
            OutgoingMessages.SendTryToJoinMessage(worldName);
            ShowLoading("Loading", true, worldName, true);
        }
    }



    /// <summary>
    /// Join success: hands any stored world state to SetupWorld once and clears it, hides loading
    /// and goes to the stored world with its name in upper case.
    /// </summary>
    private void ActualEnterWorld(WorldJoinResult worldJoinResult)
    {
        // Setup deltaDNA
        if (selectedWorldState != string.Empty)
        {
            DeltaDNAHelper.Instance.SetupWorld(selectedWorldState);
            selectedWorldState = string.Empty;
        }

        HideLoading();

        if (selectedWorldName != string.Empty)
        {
            GoToPlanet(selectedWorldName.ToUpper());
        }
    }

    /// <summary>
    /// Hides loading and maps the failure to a popup. Bans are split by the stored ban state:
    /// Universal and World each get their own message and any other state shows nothing. Warnings
    /// go to the network client, and unlisted results show the invalid name popup.
    /// </summary>
    private void TryToJoinFail(WorldJoinResult worldJoinResult)
    {

        HideLoading();

        switch(worldJoinResult)
        {
            case WorldJoinResult.MaintenanceStarting:
                ShowGeneralPopup(transform, MainMenuShopLogic.paymentFailedGenericTitle, TextManager.GetText("We are having a maintenance break. Please check back later."), "Ok", String.Empty, PopupMode.JustClose, null);
                break;
            case WorldJoinResult.NotValidWorldName:
                ShowGeneralPopup(transform, MainMenuShopLogic.paymentFailedGenericTitle, TextManager.GetText("The world name you entered is not valid."), "Ok", String.Empty, PopupMode.JustClose, null);
                break;
            case WorldJoinResult.TooManyPlayersInServer:
                ShowGeneralPopup(transform, MainMenuShopLogic.paymentFailedGenericTitle, TextManager.GetText("There´s too many players in the server. Please try again later."), "Ok", String.Empty, PopupMode.JustClose, null);
                break;
            case WorldJoinResult.TooManyPlayersInWorld:
                ShowGeneralPopup(transform, MainMenuShopLogic.paymentFailedGenericTitle, TextManager.GetText("There´s too many players in the target world. Please try again later."), "Ok", String.Empty, PopupMode.JustClose, null);
                break;
            case WorldJoinResult.UserIsBanned:
                if (StaticPlayer.playerData.banState.CompareTo("Universal") == 0)
                {
                    ControllerHelper.networkClient.ShowUniversalBanMessage();
                }
                else if (StaticPlayer.playerData.banState.CompareTo("World") == 0)
                {
                    ControllerHelper.networkClient.ShowWorldBanMessageAfterTryingToJoinWorld(this);
                }
                break;
            case WorldJoinResult.AdminLockedWorld:
                ShowGeneralPopup(transform, MainMenuShopLogic.paymentFailedGenericTitle, TextManager.GetText("World is currently Locked. \nPlease try again later."), "Ok", String.Empty, PopupMode.JustClose, null);
                break;
            case WorldJoinResult.UserHasWarning:
            ControllerHelper.networkClient.ShowWarningMessageAfterTryingToJoinWorld(this);
                break;
            default:
                ShowGeneralPopup(transform, MainMenuShopLogic.paymentFailedGenericTitle, TextManager.GetText("Invalid World Name!"), "Ok", String.Empty, PopupMode.JustClose, null);
                break;
        }
        
    }
    
}
