/*
 * Shows the world-of-the-week submenu: a planet, the world's name, owner, age and visitor-count
 * groups, and an enter button. When the show completes, a coroutine downloads a JSON description
 * of the world and fills the labels. It then asks the server for the live visitor count through
 * OutgoingMessages and a network client callback, and grows the menu to full scale. Layout scaling
 * from DisplayMetricsUtil is applied only while initialized is false, because it multiplies
 * existing positions. showWorldOfTheWeekData ties the show completion to the end of the download,
 * so a hide before the download finishes skips the final grow tween.
 */
using System;
using System.Collections;

using Prime31.ZestKit;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

public class MainMenuWorldsSubMenuWorldOfTheWeek : BaseMenuUI
{
    [Serializable]
    public class WorldJsonInfo
    {
        /// <summary>
        /// JsonUtility fills these fields by matching JSON keys to field names. LoadWorldOfTheWeek
        /// treats creationDate as DateTime ticks (100-nanosecond units).
        /// </summary>
        public long creationDate;
        public string owner;
        /// <summary>
        /// JsonUtility.FromJson builds a fresh object, so a missing worldName key leaves this empty
        /// default in place. An empty name leaves the name label and selectedWorldName unchanged.
        /// </summary>
        public string worldName = string.Empty;
    }

    private GameObject   contents;

    [Header("Groups")]
    public GameObject   groupOwner;
    public GameObject   groupCurrentVisitors;
    public GameObject   groupWorldAge;
    public GameObject   groupRating;

    [Header("Buttons")]
    public GameObject   buttonEnterWorld;

    [Header("Planet")]
    public GameObject   planet;

    [Header("Labels")]
    public TextMeshProUGUI   textmeshLabelName;
    public TextMeshProUGUI   textmeshLabelOwner;
    public TextMeshProUGUI   textmeshLabelAge;
    public TextMeshProUGUI   textmeshLabelCurrentVisitors;

    private MainMenuLogic                   ourMainMenuLogic;
    private ITween<Vector3>         mainMenuWorldsSubMenuWorldOfTheWeekUITween;
    private static readonly Vector3         hiddenScale         = globalHiddenScaleVector3;
    /// <summary>
    /// Set by the first ShowButtonUIAnimation. It guards the one-time position scaling in
    /// DoVisualRefresh and ShowButtonUIAnimation, which multiply positions and would compound if
    /// they ran again.
    /// </summary>
    private bool    initialized         = false;
    /// <summary>
    /// Set true by ShowCompleted and cleared by a hide. LoadWorldOfTheWeek only grows the menu at
    /// the end of its download if this is still true, and it clears the flag after doing so.
    /// </summary>
    private bool    showWorldOfTheWeekData = false;

    /// <summary>
    /// The groups appear in two waves. Owner and visitors start after the pre-delay; age and rating
    /// start after the pre-delay plus the spacing. With the defaults these are 0.1 s and 0.25 s,
    /// and each pop lasts 0.15 s.
    /// </summary>
    public float    timeButtonsAppearPreDelay       = 0.1f;
    public float    timeButtonsAppearSpacing        = 0.15f;
    public float    timeButtonsAppearDuration       = 0.15f;

    [Header("Animations")]
    public EaseType animCurveButtonsAppear;

    private string urlWorldOfTheWeek = "https://news.example/worldoftheweek.json";
    private Vector3         visibleScale        = Vector3.one;
    private string selectedWorldName = string.Empty;

    void Awake()
    {
    }

    protected override void FindOwnComponents()
    {
        contents = transform.Find("Contents").gameObject;
    }

    /// <summary>
    /// The menu starts in the Visible state.
    /// </summary>
    protected override void SetupMenu(int width, int height)
    {
        tweenState = MenuTweenState.Visible;
    }

    public void SetOurMainMenuLogic(MainMenuLogic newMainMenuLogic)
    {
        ourMainMenuLogic = newMainMenuLogic;
    }

    /// <summary>
    /// Hides the four info groups so ShowButtonUIAnimation can pop them in after the show
    /// completes.
    /// </summary>
    public override void DoVisualRefresh()
    {
        //Set scale
        transform.localScale = hiddenScale;

        groupOwner.SetActive(false);
        groupCurrentVisitors.SetActive(false);
        groupRating.SetActive(false);
        groupWorldAge.SetActive(false);

        if (!initialized)
        {
            // The planet scale has to be set first, because the next lines use it. The enter
            // button's Y and the name label's Y are multiplied by the planet's Y scale. For
            // example, a button at y = −300 with a planet Y scale of 0.8 moves to −240.
            planet.transform.localScale = DisplayMetricsUtil.GetScale(UIElement.WorldDetails);

            buttonEnterWorld.transform.localScale = DisplayMetricsUtil.GetScale(UIElement.ButtonOrange);
            buttonEnterWorld.transform.localPosition = new Vector2(buttonEnterWorld.transform.localPosition.x, buttonEnterWorld.transform.localPosition.y * planet.transform.localScale.y);

            textmeshLabelName.transform.localPosition = new Vector2(textmeshLabelName.transform.localPosition.x, textmeshLabelName.transform.localPosition.y * planet.transform.localScale.y);
        }

        // Show contents
        contents.SetActive(true);
    }

    /// <summary>
    /// With doInstant, the scale snaps and HideCompleted runs before the one-frame wait; otherwise
    /// the tween starts after the wait. In both cases loading is hidden and showWorldOfTheWeekData
    /// is cleared first, so a download still in progress won't grow the menu back.
    /// </summary>
    protected override IEnumerator DoHideAnimation( bool doInstant = false )
    {
        if (doInstant)
        {
            MainMenuWorldsUIAnimation(hiddenScale, MenuTweenState.Hidden, true, null);
        }

        ourMainMenuLogic.HideLoading();
        showWorldOfTheWeekData = false;
        yield return null;

        if (!doInstant)
        {
            Action<ITween<Vector3>> doAfterTween = delegate(ITween<Vector3> tween)
            {
                MainMenuWorldsSubMenuWorldOfTheWeek UI = (MainMenuWorldsSubMenuWorldOfTheWeek)tween.context;
                UI.HideCompleted();
            };
     
            MainMenuWorldsUIAnimation(hiddenScale, MenuTweenState.Hidden, false, doAfterTween);
        }
    }

    /// <summary>
    /// With doInstant, the scale snaps to one and ShowCompleted runs at once, which starts the
    /// download. Otherwise the tween path runs after the wait.
    /// </summary>
    protected override IEnumerator DoShowAnimation( bool doInstant = false )
    {
        if (doInstant)
        {
            MainMenuWorldsUIAnimation(Vector3.one, MenuTweenState.Visible, true, null);
        }

        yield return null;

        if (!doInstant)
        {
            Action<ITween<Vector3>> doAfterTween = delegate(ITween<Vector3> tween)
            {
                MainMenuWorldsSubMenuWorldOfTheWeek UI = (MainMenuWorldsSubMenuWorldOfTheWeek)tween.context;
                UI.ShowCompleted();
            };

            MainMenuWorldsUIAnimation(Vector3.one, MenuTweenState.Visible, false, doAfterTween);
        }

        yield return null;
    }

    /// <summary>
    /// Unlike the tweened path, the forced path calls HideCompleted or ShowCompleted itself,
    /// depending on newState. The tweened path ignores newLocalScale and always shrinks to zero
    /// using the main menu's transition time and ease. A tweened show therefore leaves the menu
    /// collapsed when ShowCompleted fires, and LoadWorldOfTheWeek later grows it to Vector3.one.
    /// </summary>
    private void MainMenuWorldsUIAnimation( Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween )
    {
        if (forced)
        {
            tweenState = newState;

            if (mainMenuWorldsSubMenuWorldOfTheWeekUITween != null)
            {
                mainMenuWorldsSubMenuWorldOfTheWeekUITween.stop( true );
            }

            transform.localScale = newLocalScale;

            if (tweenState == MenuTweenState.Hidden)
            {
                HideCompleted();
            }
            else if (tweenState == MenuTweenState.Visible)
            {
                ShowCompleted();
            }
        }
        else
        {
            // Start tween
            tweenState = MenuTweenState.Tweening;
            // Always targets zero scale; see the note on this method.
            mainMenuWorldsSubMenuWorldOfTheWeekUITween = transform.ZKlocalScaleTo(new Vector3(0f, 0f, 0f), ourMainMenuLogic.timeMenuTransition).
                                                                        setEaseType(ourMainMenuLogic.animMenuTransition).
                                                                        setContext(this).setCompletionHandler(doAfterTween);
            mainMenuWorldsSubMenuWorldOfTheWeekUITween.start();
        }
    }

    /// <summary>
    /// Tells the main menu that the animation has ended and deactivates only the contents child.
    /// The submenu object itself stays active.
    /// </summary>
    private void HideCompleted()
    {
        tweenState = MenuTweenState.Hidden;
        ourMainMenuLogic.SetMenuAnimating(false);
        contents.SetActive(false);
    }

    /// <summary>
    /// The flag is set before the coroutine starts so the coroutine can check it when the download
    /// ends. The loading indicator stays up until then.
    /// </summary>
    private void ShowCompleted()
    {
        tweenState = MenuTweenState.Visible;
        ourMainMenuLogic.ShowBackButton();
        showWorldOfTheWeekData = true;
        ourMainMenuLogic.ShowLoading("Loading", false, string.Empty, false);

        StartCoroutine(LoadWorldOfTheWeek());

        //Buttons appear animation
        ShowButtonUIAnimation();
    }

    /// <summary>
    /// On the first run only, the groups are placed 600 units times the planet's X scale to the
    /// left (owner, age) or right (visitors, rating) of the planet, and their Y is multiplied by
    /// the WorldDetails scale. For example, with a planet at x 0 and X scale 0.5, they land at −300
    /// and +300. After that, each group pops from the hidden scale to the WorldDetails scale.
    /// </summary>
    private void ShowButtonUIAnimation()
    {
        Vector2 scale = DisplayMetricsUtil.GetScale(UIElement.WorldDetails);
        if(!initialized)
        {
            float distance = 600.0f;
            groupOwner.transform.localPosition = new Vector2(planet.transform.localPosition.x - distance * planet.transform.localScale.x, groupOwner.transform.localPosition.y * scale.y);
            groupCurrentVisitors.transform.localPosition = new Vector2(planet.transform.localPosition.x + distance * planet.transform.localScale.x,groupCurrentVisitors.transform.localPosition.y * scale.y);
            groupWorldAge.transform.localPosition = new Vector2(planet.transform.localPosition.x - distance * planet.transform.localScale.x,groupWorldAge.transform.localPosition.y * scale.y);
            groupRating.transform.localPosition = new Vector2(planet.transform.localPosition.x + distance * planet.transform.localScale.x,groupRating.transform.localPosition.y * scale.y);
        }
        initialized = true;
        
        groupOwner.transform.localScale = hiddenScale;
        groupOwner.SetActive(true);
        groupOwner.transform.ZKlocalScaleTo(scale, timeButtonsAppearDuration).setDelay(timeButtonsAppearPreDelay).setEaseType(animCurveButtonsAppear).start();
        
        groupCurrentVisitors.transform.localScale = hiddenScale;
        groupCurrentVisitors.SetActive(true);
        groupCurrentVisitors.transform.ZKlocalScaleTo(scale, timeButtonsAppearDuration).setDelay(timeButtonsAppearPreDelay).setEaseType(animCurveButtonsAppear).start();

        groupWorldAge.transform.localScale = hiddenScale;
        groupWorldAge.SetActive(true);
        groupWorldAge.transform.ZKlocalScaleTo(scale, timeButtonsAppearDuration).setDelay(timeButtonsAppearPreDelay + timeButtonsAppearSpacing).setEaseType(animCurveButtonsAppear).start();

        groupRating.transform.localScale = hiddenScale;
        groupRating.SetActive(true);
        groupRating.transform.ZKlocalScaleTo(scale, timeButtonsAppearDuration).setDelay(timeButtonsAppearPreDelay + timeButtonsAppearSpacing).setEaseType(animCurveButtonsAppear).start();

        groupRating.transform.localScale = hiddenScale;
        groupRating.SetActive(true);
    }

    /// <summary>
    /// This is the server reply callback registered by LoadWorldOfTheWeek. It unregisters itself
    /// first, so it handles only one reply. The visitor label becomes the count followed by a fixed
    /// rich-text font tag.
    /// </summary>
    public void UpdateUserCount(Kernys.Bson.BSONObject worldInfo)
    {
        ControllerHelper.networkClient.actionMainMenuUpdateLoadWorldInfo = null;
        int userCount = (int)(worldInfo[NetStrings.Count]);
        textmeshLabelCurrentVisitors.text = userCount.ToString() + "<font=\"Font-Icons SDF\" material=\"Font-Icons SDF - Orange Planet Text\">i</font>";
    }

    /// <summary>
    /// Yielding the WWW waits until the request finishes. On success, the bytes are read before
    /// Dispose. Age is the whole days between JalvovikTime.Get() and the creation ticks; for
    /// example, a gap of 10 days and 20 hours gives "10". players stays empty, so the visitor label
    /// is left for UpdateUserCount. On error, no label is touched.
    /// </summary>
    private IEnumerator LoadWorldOfTheWeek(bool showMenuInstantlyAfter = false)
    {
        WWW www = new WWW(urlWorldOfTheWeek);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            byte[] wwwData = www.bytes;
            www.Dispose();
            var jsonInfo = JsonUtility.FromJson<WorldJsonInfo>(System.Text.Encoding.UTF8.GetString(wwwData));

            string planetName = string.Empty;
            string age = string.Empty;
            string players = string.Empty;
            string owner = string.Empty;

            planetName = jsonInfo.worldName;
            age = string.Empty + (JalvovikTime.Get() - new DateTime(jsonInfo.creationDate)).Days;
            players = string.Empty;
            owner = jsonInfo.owner;


            //Getting planet population from the server
            OutgoingMessages.MenuWorldLoadInfo(planetName.ToUpper());
            // The count request above is sent with the upper-cased name even when the name is
            // empty. The reply handler is registered right after it.
            ControllerHelper.networkClient.actionMainMenuUpdateLoadWorldInfo = UpdateUserCount;

            // An empty name keeps the previous selectedWorldName. EnterWorldButtonClicked then
            // joins the last loaded world, or does nothing if no world has loaded yet.
            if (planetName != string.Empty)
            {
                selectedWorldName = planetName;
                textmeshLabelName.text = planetName;
            }

            if (age != string.Empty)
            {
                textmeshLabelAge.text = age + " days";
            }

            if (players != string.Empty)
            {
                textmeshLabelCurrentVisitors.text = players + "<font=\"Font-Icons SDF\" material=\"Font-Icons SDF - Orange Planet Text\">i</font>"; ;
            }

            if (owner != string.Empty)
            {
                textmeshLabelOwner.text = owner;
            }
            
            yield return null;
        }
        else
        {
            www.Dispose();
        }
        // Reached on both success and failure. The menu grows to full scale only if the show
        // completed and no hide has happened since.
        if (showWorldOfTheWeekData)
        {
            ourMainMenuLogic.HideLoading();
            mainMenuWorldsSubMenuWorldOfTheWeekUITween = transform.ZKlocalScaleTo(Vector3.one, ourMainMenuLogic.timeMenuTransition).
            setEaseType(ourMainMenuLogic.animMenuTransition).
            setContext(this);

            mainMenuWorldsSubMenuWorldOfTheWeekUITween.start();

            showWorldOfTheWeekData = false;
        }
    }

    /// <summary>
    /// The click sound always plays. The join only happens once a world name has been loaded.
    /// </summary>
    public void EnterWorldButtonClicked()
    {
        ControllerHelper.audioManager.PlayButtonClick();

        if (selectedWorldName != string.Empty)
        {
            ourMainMenuLogic.HideBackButton();
            ourMainMenuLogic.ClickJoinWorldFromMainMenu( selectedWorldName, string.Empty );
        }
            
    }
}
