/*
 * Builds and drives a scrolling list of ten achievement slots, with a header showing the total
 * claimed count and a claim button for the next total prize. SetupMenu creates the slots once.
 * Each DoVisualRefresh then reorders them, redraws the header and slots from the player's
 * achievement state, and scrolls to a requested or first unclaimed achievement.
 * SetupAchievementsUI stores static values for the return menu and the scroll target, so it must
 * run before the menu opens for them to apply. AnimateStar flies a star from a slot to the header,
 * then pumps the header star or the claim button and redraws the UI.
 */
using Prime31.ZestKit;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class AchievementsUI : BaseMenuUI
{
    /// <summary>
    /// Shared hidden scale; AchievementsUIAnimation compares its target against this to decide
    /// whether the alpha tween fades out.
    /// </summary>
    private static readonly Vector3 hiddenScale = BaseMenuUI.globalHiddenScaleVector3;
    /// <summary>
    /// Static, and overwritten in SetupMenu with the global menu scale factor; the show animation
    /// scales to it.
    /// </summary>
    private static Vector3 visibleScale = Vector3.one;
    public GameObject achievementsSlotButtonPrefab;
    public Sprite buttonBorderSprite;
    public Sprite totalClaimButtonSprite;
    /// <summary>
    /// The current show or hide tween, kept so that an instant show or hide can stop it before
    /// snapping the scale.
    /// </summary>
    private ITween<Vector3> achievementsUITween;
    /// <summary>
    /// Static so the static UseAlphaTweens can reach it; it stays null until SetupMenu runs, and
    /// UseAlphaTweens checks for that.
    /// </summary>
    private static AlphaTweenableMenu alphaTweens = null;
    /// <summary>
    /// Menu to return to on Close. It is cleared after every Close, so opening without
    /// SetupAchievementsUI makes Close simply toggle this menu off.
    /// </summary>
    private static BaseMenuUI callerMenu = null;
    /// <summary>
    /// Total means there is no explicit target, which lets DoVisualRefresh fall back to the first
    /// unclaimed achievement.
    /// </summary>
    private static PlayerData.Achievement scrollToOnOpen = PlayerData.Achievement.Total;
    public static readonly string defaultVIPPrizeText = TextManager.GetText("{0} Day VIP");
    public static readonly string defaultVIPPrizePluralText = TextManager.GetText("{0} Days VIP");
    public static readonly string defaultXPPrizeText = TextManager.GetText("{0} XP");
    public static readonly string defaultGemPrizeText = TextManager.GetText("{0} Gems");
    public static readonly string defaultItemPrizeText = TextManager.GetText("{0}");
    public static readonly string defaultItemPrizePluralText = TextManager.GetText("{0} {1}s");
    public static readonly string youtubeLink = "https://www.youtube.com/channel/example-channel";
    public static readonly string instagramLink = "https://www.instagram.com/examplegame/";
    /// <summary>
    /// Arc offset, weighted by sin(pi*t) so it is zero at both ends of the flight and full at t =
    /// 0.5. At t = 0.5 the star sits at the midpoint plus (350, 150, 0) times the global scale
    /// factor.
    /// </summary>
    private readonly Vector3 starAnimBend = new Vector3(350f, 150f, 0f) * BaseMenuUI.globalScaleFactor;
    private const float starAnimDuration = 1f;
    private readonly string defaultTitleProgressText = TextManager.GetText("total completed {0}/{1}");
    private readonly string defaultNextTotalAchievementsText = TextManager.GetText("Achievement prize progress: {0}/{1}");
    private readonly string defaultClaimButtonText = TextManager.GetText("CLAIM ACHIEVEMENT LEVEL {0} PRIZE");
    private readonly string defaultAllCompletedText = TextManager.GetText("ALL {0} ACHIEVEMENTS COMPLETED!");
    /// <summary>
    /// Set by SetupClaimTotalArea when a total prize can be claimed, and cleared at the start of
    /// every UpdateWholeUI, so it reflects only the latest redraw.
    /// </summary>
    private static bool unclaimedAchievements = false;
    /// <summary>
    /// Looping ping-pong tween started when the star lands, on either the header star or the claim
    /// button image.
    /// </summary>
    private ITween<Vector3> nextStarPump;
    private const float starPumpScaleAfterAnim = 1.5f;
    private const float buttonPumpScaleAfterAnim = 1.05f;
    /// <summary>
    /// Landing effect, destroyed half a second later or by StopStarAnimation; any earlier effect is
    /// destroyed before a new one spawns.
    /// </summary>
    private GameObject particles;
    private RectTransform scrollContent;
    /// <summary>
    /// Slot for achievement value n is stored at index n - 1.
    /// </summary>
    private AchievementSlot[] achievements;

    // Smaller screens
    private const float smallScreenScrollScale = 1.15f;

    // UI items
    private Image flyingStar;
    private Image nextStar;
    private Button claimTotalButton;
    private TMPro.TextMeshProUGUI totalCompletedText;
    private TMPro.TextMeshProUGUI claimTotalText;
    private TMPro.TextMeshProUGUI nextTotalAchievementsText;
    /// <summary>
    /// True from the start of MoveStarCurved until its redraw after landing; StopStarAnimation uses
    /// it to redraw when it cuts a flight short.
    /// </summary>
    private bool starAnimationRunning;
    private Coroutine starAnimationCoroutine;

    public AchievementsUI()
    {
    }

    /// <summary>
    /// Resolves children by fixed hierarchy paths, so these must match the prefab layout; SetupMenu
    /// and every later method use these references.
    /// </summary>
    protected override void FindOwnComponents()
    {
        this.flyingStar = FindComponent<Image>(this.transform, "FlyingStar");
        this.scrollContent = FindComponent<RectTransform>(this.transform, "MiddleItems/Scroll View/Viewport/Content");
        this.totalCompletedText = FindComponent<TMPro.TextMeshProUGUI>(this.transform, "TopItems/TotalCompletedText");
        this.claimTotalButton = FindComponent<Button>(this.transform, "TopItems/ClaimTotalButton");
        this.claimTotalText = FindComponent<TMPro.TextMeshProUGUI>(this.transform, "TopItems/ClaimTotalButton/ClaimTotalText");
        this.nextTotalAchievementsText = FindComponent<TMPro.TextMeshProUGUI>(this.transform, "TopItems/ClaimTotalButton/NextTotalAchievementsText");
        this.nextStar = FindComponent<Image>(this.transform, "TopItems/ClaimTotalButton/NextTotalAchievementsText/NextStar");
    }

    /// <summary>
    /// Needs scrollContent from FindOwnComponents. The menu starts at the hidden scale, so the
    /// first show grows from it.
    /// </summary>
    protected override void SetupMenu(int width, int height)
    {
        visibleScale = new Vector3(BaseMenuUI.globalScaleFactorForMenus, BaseMenuUI.globalScaleFactorForMenus, 1f);
        if (IsSmallScreen())
        {
            Vector2 scrollScale = Vector2.one * AchievementsUI.smallScreenScrollScale;
            RectTransform childTopScroll = FindComponent<RectTransform>(transform, "MiddleItems/Scroll View/TopFade");
            RectTransform childBottomScroll = FindComponent<RectTransform>(transform, "MiddleItems/Scroll View/BottomFade");
            childTopScroll.localScale = scrollScale;
            childBottomScroll.localScale = scrollScale;
            scrollContent.localScale = scrollScale;
        }

        this.transform.localScale = AchievementsUI.hiddenScale;

        AchievementsUI.alphaTweens = AlphaTweenableMenu.SetupGenericAlphaTweenableMenuComponent(transform, 0.35f);

        // Ten entries, matching PopulateAchievementList, which fills achievement values 1 through
        // 10.
        this.achievements = new AchievementSlot[10];

        this.PopulateAchievementList();

        this.starAnimationRunning = false;
    }

    public override bool DoesMenuNeedBlackVeil()
    {
        return true;
    }

    public override void DoVisualRefresh()
    {
        // Sorting comes first because ScrollToAchievement computes offsets from the sibling
        // indices the sort sets.
        this.SortCompletedAsLast();
        this.UpdateWholeUI();

        // An explicit target wins. Otherwise the unclaimed flag, just recomputed by UpdateWholeUI,
        // triggers a scroll to the first unclaimed slot; a Total result from that search leaves
        // the scroll unchanged.
        if (AchievementsUI.scrollToOnOpen != PlayerData.Achievement.Total)
        {
            this.ScrollToAchievement(AchievementsUI.scrollToOnOpen);
        }
        else if (!AchievementsUI.HaveAchievementsBeenClaimed())
        {
            this.ScrollToAchievement(GetFirstUnclaimedAchievement());
        }
    }

    /// <summary>
    /// The instant path snaps the scale and sets the final state directly, without calling doAfter.
    /// The tweened path fades alpha out only when hiding, and holds the Tweening state until
    /// doAfter runs.
    /// </summary>
    private void AchievementsUIAnimation(Vector3 scale, MenuTweenState tweenState, bool doInstant, Action<ITween<Vector3>> doAfter)
    {
        if (doInstant)
        {
            this.tweenState = tweenState;
            if (this.achievementsUITween != null)
            {
                // A tween still running would keep changing the scale after the snap, so it is
                // stopped first.
                this.achievementsUITween.stop(true);
            }
            this.transform.localScale = scale;
        }
        else
        {
            alphaTweens.TweenIfRequired(scale == hiddenScale);

            this.tweenState = MenuTweenState.Tweening;
            // The context is set to this menu so the completion lambdas can cast tween.context
            // back to it.
            this.achievementsUITween = this.transform.ZKlocalScaleTo(scale, tweenTimeForElements).setContext(this).setCompletionHandler(doAfter);
            this.achievementsUITween.start();
        }
    }

    /// <summary>
    /// Do the hide animation
    /// </summary>
    protected override IEnumerator DoHideAnimation(bool doInstant = false)
    {
        yield return null;
        Action<ITween<Vector3>> doAfter = (tween) =>
        {
            AchievementsUI tweenComponent = (AchievementsUI)tween.context;
            tweenComponent.HideCompleted();
        };
        AchievementsUIAnimation(hiddenScale, MenuTweenState.Hidden, doInstant, doAfter);
    }

    /// <summary>
    /// Do the show animation
    /// </summary>
    protected override IEnumerator DoShowAnimation(bool doInstant = false)
    {
        yield return null;
        Action<ITween<Vector3>> doAfter = (tween) =>
        {
            AchievementsUI tweenComponent = (AchievementsUI)tween.context;
            tweenComponent.ShowCompleted();
        };

        AchievementsUIAnimation(visibleScale, MenuTweenState.Visible, doInstant, doAfter);
    }

    /// <summary>
    /// Forwards to the shared alpha component and does nothing before SetupMenu has run.
    /// </summary>
    public static void UseAlphaTweens()
    {
        if (alphaTweens != null)
        {
            alphaTweens.UseAlphaTween();
        }
    }

    private void HideCompleted()
    {
        tweenState = MenuTweenState.Hidden;
        // Deactivated only once the hide tween completes, so the shrink stays visible.
        gameObject.SetActive(false);
    }

    private void ShowCompleted()
    {
        tweenState = MenuTweenState.Visible;
    }

    public void AnimateStar(PlayerData.Achievement achievement, int lvl)
    {
        // For an achievement outside the slot range, the star keeps its old position and is not
        // activated here, but the flight below still runs.
        int achievementIndex = ((int)achievement) - 1;

        if (achievementIndex >= 0 && achievementIndex < achievements.Length)
        {
            this.flyingStar.gameObject.SetActive(true);
            this.flyingStar.rectTransform.position = this.achievements[achievementIndex].GetStarPositionAtLevel(lvl);
        }

        this.flyingStar.rectTransform.localRotation = Quaternion.Euler(Vector3.zero);
        // Clears any earlier flight, pump and particles before starting the new one.
        this.StopStarAnimation();


        this.starAnimationCoroutine = StartCoroutine(MoveStarCurved());
    }

    /// <summary>
    /// After 0.25 s, t = 1 - timer/duration runs from 0 toward 1. The star lerps with the arc,
    /// turns one full rotation, and scales from 1 to the width ratio of the two stars. With widths
    /// 40 and 80 it ends at 0.5, landing at the header star's size.
    /// </summary>
    private IEnumerator MoveStarCurved()
    {
        this.starAnimationRunning = true;
        yield return new WaitForSeconds(0.25f);

        this.flyingStar.gameObject.SetActive(true);

        Vector3 startPos = this.flyingStar.rectTransform.position;
        Vector3 endPos = this.nextStar.rectTransform.position;

        float startScale = 1f;
        float endScale = (this.nextStar.rectTransform.sizeDelta.x / this.flyingStar.rectTransform.sizeDelta.x);

        float timer = AchievementsUI.starAnimDuration;
        // The loop exits once timer reaches zero, so the last drawn frame has t just under 1; the
        // star is then hidden.
        while (timer > 0f)
        {
            float distance = 1f - (timer / AchievementsUI.starAnimDuration);
            Vector3 currentPos = Vector3.Lerp(startPos, endPos, distance);
            currentPos.x += this.starAnimBend.x * Mathf.Sin(Mathf.Clamp01(distance) * Mathf.PI);
            currentPos.y += this.starAnimBend.y * Mathf.Sin(Mathf.Clamp01(distance) * Mathf.PI);
            currentPos.z += this.starAnimBend.z * Mathf.Sin(Mathf.Clamp01(distance) * Mathf.PI);

            this.flyingStar.rectTransform.localEulerAngles = new Vector3(0, 0, distance * 360);
            this.flyingStar.rectTransform.position = currentPos;
            this.flyingStar.rectTransform.localScale = Vector2.one * (1f - distance) * startScale + Vector2.one * endScale * distance;

            yield return null;
            timer -= Time.deltaTime;
        }
        this.flyingStar.gameObject.SetActive(false);

        // This is the same threshold SetupClaimTotalArea uses: the requirement for the level after
        // the last claimed total reward. Below it, the header star pumps with particles; otherwise
        // the claim button pumps.
        int lastRewardClaimedIndex = StaticPlayer.playerData.achievementState.GetLastRewardLevelClaimed(PlayerData.Achievement.Total);
        int nextTotalUnlockLimit = StaticPlayer.playerData.achievementState.GetAmountRequirementForLevel(PlayerData.Achievement.Total, (byte)(lastRewardClaimedIndex + 1));

        int achievementsUnlocked = StaticPlayer.playerData.achievementState.GetTotalAchievementsClaimed();

        if (achievementsUnlocked < nextTotalUnlockLimit)
        {
            this.nextStarPump = this.nextStar.rectTransform.ZKlocalScaleTo(Vector3.one * AchievementsUI.starPumpScaleAfterAnim, 0.3f).setLoops(LoopType.PingPong).setEaseType(EaseType.CircleOut);
            this.nextStarPump.start();

            if (this.particles != null)
            {
                GameObject.Destroy(this.particles);
                this.particles = null;
            }

            this.particles = ControllerHelper.particleManager.DoAchievementStarEffect(this.nextStar.transform, Vector3.zero);
            this.particles.transform.localScale *= BaseMenuUI.globalScaleFactorForMenus;

            Canvas canvasParent = FindObjectOfType<Canvas>();
            if (canvasParent != null)
            {
                this.particles.transform.SetParent(canvasParent.transform);
                this.particles.transform.SetAsLastSibling(); //Otherwise works but doesn't show in constant OpenGL mode
            }
        }
        else
        {
            this.nextStarPump = this.claimTotalButton.image.rectTransform.ZKlocalScaleTo(Vector3.one * AchievementsUI.buttonPumpScaleAfterAnim, 0.3f).setLoops(LoopType.PingPong).setEaseType(EaseType.QuintOut);
            this.nextStarPump.start();
        }

        // The sound and redraw happen on landing, so the counts change when the star arrives.
        ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.StarHit);

        this.UpdateWholeUI();

        // Cleared before the half-second wait, so stopping during the wait does not redraw a
        // second time.
        this.starAnimationRunning = false;
        yield return new WaitForSeconds(0.5f);

        if (this.particles != null)
        {
            GameObject.Destroy(this.particles);
            this.particles = null;
        }
    }

    /// <summary>
    /// Each part is guarded, so this can run with nothing in progress. It also resets the header
    /// star's scale that the pump changed.
    /// </summary>
    public void StopStarAnimation()
    {
        if (this.starAnimationCoroutine != null)
        {
            StopCoroutine(this.starAnimationCoroutine);
            this.starAnimationCoroutine = null;
        }

        this.flyingStar.gameObject.SetActive(false);

        if (this.nextStarPump != null)
        {
            if (this.nextStarPump.isRunning())
            {
                this.nextStarPump.stop(true);
            }
        }
        this.nextStarPump = null;
        this.nextStar.rectTransform.localScale = Vector2.one;

        if (this.particles != null)
        {
            GameObject.Destroy(this.particles);
            this.particles = null;
        }

        // Redraws only when a flight was cut off before reaching its own redraw.
        if (this.starAnimationRunning)
        {
            this.UpdateWholeUI();
        }
        this.starAnimationRunning = false;
    }

    /// <summary>
    /// Static, so it can be called before the menu instance is shown. The defaults mean no return
    /// menu and no scroll target.
    /// </summary>
    public static void SetupAchievementsUI(BaseMenuUI openedFrom = null, PlayerData.Achievement scrollTo = PlayerData.Achievement.Total)
    {
        callerMenu = openedFrom;
        scrollToOnOpen = scrollTo;
    }

    public static void MarkAchievementsUnclaimed()
    {
        unclaimedAchievements = true;
    }

    public static bool HaveAchievementsBeenClaimed()
    {
        return !unclaimedAchievements;
    }

    /// <summary>
    /// Chooses one of three states. If every total level is claimed, the button is disabled and
    /// shows the all-completed text. If the count is below the next threshold, the button is
    /// disabled and shows progress; for example, 12 claimed against 15 needed reads 12/15.
    /// Otherwise the button is enabled, shows the claim text and marks rewards unclaimed.
    /// </summary>
    private void SetupClaimTotalArea(int achievementsUnlocked)
    {
        int lastRewardClaimedIndex = StaticPlayer.playerData.achievementState.GetLastRewardLevelClaimed(PlayerData.Achievement.Total);
        int nextTotalUnlockLimit = StaticPlayer.playerData.achievementState.GetAmountRequirementForLevel(PlayerData.Achievement.Total, (byte)(lastRewardClaimedIndex + 1));

        PlayerData.AchievementState achievementState = StaticPlayer.playerData.achievementState;
        bool totalAchievementCompleted = achievementState.HasCompletedAchievement(PlayerData.Achievement.Total);
        int achievementMaxLevel = achievementState.GetAchievementMaxLevel(PlayerData.Achievement.Total);

        if (totalAchievementCompleted && lastRewardClaimedIndex == achievementMaxLevel)
        {
            this.claimTotalButton.GetComponent<Image>().sprite = this.buttonBorderSprite;
            this.claimTotalButton.enabled = false;
            this.claimTotalText.gameObject.SetActive(false);
            this.nextTotalAchievementsText.gameObject.SetActive(true);
            this.nextTotalAchievementsText.text = string.Format(this.defaultAllCompletedText, achievementsUnlocked);
        }
        else if (achievementsUnlocked < nextTotalUnlockLimit)
        {
            this.claimTotalButton.GetComponent<Image>().sprite = this.buttonBorderSprite;
            this.claimTotalButton.enabled = false;
            this.claimTotalText.gameObject.SetActive(false);
            this.nextTotalAchievementsText.gameObject.SetActive(true);
            this.nextTotalAchievementsText.text = string.Format(this.defaultNextTotalAchievementsText, achievementsUnlocked, nextTotalUnlockLimit);
        }
        else
        {
            int nextClaimLevel = StaticPlayer.playerData.achievementState.GetAmountRequirementForLevel(PlayerData.Achievement.Total, (byte)(lastRewardClaimedIndex+1));

            this.nextTotalAchievementsText.gameObject.SetActive(false);
            this.claimTotalButton.GetComponent<Image>().sprite = this.totalClaimButtonSprite;
            this.claimTotalButton.enabled = true;
            this.claimTotalText.gameObject.SetActive(true);

            this.claimTotalText.text = string.Format(this.defaultClaimButtonText, nextClaimLevel);
            AchievementsUI.MarkAchievementsUnclaimed();
        }
    }

    /// <summary>
    /// Picks a format by reward type. VIP rewards use the plural text when the amount is above 1;
    /// item rewards name the block, append " Seed" for seeds, and also switch formats above 1.
    /// Unknown types return "ERROR".
    /// </summary>
    public static string GetPrizeText(PlayerData.AchievementState.AchievementReward reward)
    {
        switch (reward.type)
        {
            case PlayerData.AchievementState.AchievementReward.AchievementRewardType.Gem:
                return string.Format(AchievementsUI.defaultGemPrizeText, reward.amount);
            case PlayerData.AchievementState.AchievementReward.AchievementRewardType.VIP:
                if (reward.amount > 1)
                {
                    return string.Format(AchievementsUI.defaultVIPPrizePluralText, reward.amount);
                }

                return string.Format(AchievementsUI.defaultVIPPrizeText, reward.amount);
            case PlayerData.AchievementState.AchievementReward.AchievementRewardType.XP:
                return string.Format(AchievementsUI.defaultXPPrizeText, reward.amount);
            case PlayerData.AchievementState.AchievementReward.AchievementRewardType.Item:
            {
                string blockName = TextManager.GetBlockTypeName(reward.itemRewardType.blockType);
                if (reward.itemRewardType.itemType == PlayerData.InventoryItemType.Seed)
                {
                    blockName += " Seed";
                }

                if (reward.amount > 1)
                {
                    return string.Format(AchievementsUI.defaultItemPrizePluralText, blockName, reward.amount);
                }
                return string.Format(AchievementsUI.defaultItemPrizeText, blockName);
            }
            default:
                return "ERROR";
        }
    }

    private void PopulateAchievementList()
    {
        // Achievement values 1 through 10 are created in order, so their initial sibling order
        // follows the enum.
        for (int i = 1; i < 11; i++)
        {
            GameObject achievementPiece = GameObject.Instantiate<GameObject>(this.achievementsSlotButtonPrefab);
            achievementPiece.transform.SetParent(this.scrollContent);
            // Position and scale are reset after parenting so each slot sits at unit scale inside
            // the scroll content.
            achievementPiece.transform.localPosition = Vector3.zero;
            achievementPiece.transform.localScale = Vector3.one;

            PlayerData.Achievement achievementID = (PlayerData.Achievement)i;
            AchievementSlot achievementSlot = achievementPiece.GetComponent<AchievementSlot>();
            achievementSlot.Setup(achievementID, ControllerHelper.uiSpriteStorage.GetAchievementIcon(achievementID));
            this.achievements[i - 1] = achievementSlot;
        }
    }

    public void UpdateAchievementList()
    {
        // Assumes PopulateAchievementList has filled every entry; a null slot would throw here.
        for (int i = 0; i < this.achievements.Length; i++)
        {
            achievements[i].UpdateInfo();
        }
    }

    public void UpdateWholeUI()
    {
        // Cleared first so that only the SetupClaimTotalArea call below decides the flag.
        AchievementsUI.unclaimedAchievements = false;

        int achievementsUnlocked = StaticPlayer.playerData.achievementState.GetTotalAchievementsClaimed();
        int maxAchievementRewards = StaticPlayer.playerData.achievementState.GetTotalAchievementsCount();
        this.totalCompletedText.text = string.Format(this.defaultTitleProgressText, achievementsUnlocked, maxAchievementRewards);

        this.SetupClaimTotalArea(achievementsUnlocked);

        this.UpdateAchievementList();
    }

    /// <summary>
    /// Walks slots from last to first, tracking the highest sibling index seen on an incomplete
    /// slot. A completed slot below that index is moved to it, and the index drops by one. Trace
    /// with A, B, C at indices 0, 1, 2 and B completed: C sets the index to 2, B moves to 2 giving
    /// A, C, B, and A leaves the order as it is.
    /// </summary>
    private void SortCompletedAsLast()
    {
        int lastIncompleteIdx = 0;

        for (int i = achievements.Length; i != 0; i--)
        {
            bool achievementCompleted = achievements[i - 1].IsCompleted();
            int achievementDefaultSibling = achievements[i - 1].transform.GetSiblingIndex();
            if (achievementCompleted)
            {
                if (lastIncompleteIdx > achievementDefaultSibling)
                {
                    achievements[i - 1].transform.SetSiblingIndex(lastIncompleteIdx);
                    lastIncompleteIdx--;
                }
            }
            else
            {
                if (achievementDefaultSibling > lastIncompleteIdx)
                {
                    lastIncompleteIdx = achievementDefaultSibling;
                }
            }
        }

        // Runs after the first pass, so incomplete YouTube and Instagram slots end up at the top
        // whatever the sort did; whichever comes later in the array takes index 0.
        for (int i = 0; i < achievements.Length; i++)
        {
            if (achievements[i].GetAchievement() == PlayerData.Achievement.Youtube || achievements[i].GetAchievement() == PlayerData.Achievement.Instagram)
            {
                if (!achievements[i].IsCompleted())
                {
                    achievements[i].transform.SetSiblingIndex(0);
                }
            }
        }
    }

    /// <summary>
    /// Searches in array order, not display order, for a slot whose last claimed reward level is
    /// below its current completion level. Returns Total when there is none.
    /// </summary>
    private PlayerData.Achievement GetFirstUnclaimedAchievement()
    {
        for (int i = 0; i < this.achievements.Length; i++)
        {
            PlayerData.Achievement checkedAchievement = achievements[i].GetAchievement();
            int lastClaimedReward = StaticPlayer.playerData.achievementState.GetLastRewardLevelClaimed(checkedAchievement);
            if (lastClaimedReward < StaticPlayer.playerData.achievementState.GetCurrentAchievementCompletionLevel(checkedAchievement))
            {
                return checkedAchievement;
            }
        }

        return PlayerData.Achievement.Total;
    }

    /// <summary>
    /// The offset is slot height × sibling index × content y scale, treating slots as equal-height
    /// and gapless. With height 200, index 3 and small-screen scale 1.15, it comes to 690.
    /// </summary>
    private void ScrollToAchievement(PlayerData.Achievement achievement)
    {
        if (achievement == PlayerData.Achievement.Total)
        {
            return;
        }

        for (int i = 0; i < this.achievements.Length; i++)
        {
            PlayerData.Achievement checkedAchievement = achievements[i].GetAchievement();
            if (checkedAchievement == achievement)
            {
                float positionY = this.achievements[i].GetComponent<RectTransform>().sizeDelta.y * this.achievements[i].transform.GetSiblingIndex() * this.scrollContent.localScale.y;

                this.scrollContent.anchoredPosition = new Vector3(this.scrollContent.anchoredPosition.x, positionY);
                break;
            }
        }
    }

    /// <summary>
    /// When opened from another menu, it swaps back to that menu, enabling alpha tweens on both if
    /// it was PlayerInfoUI. Otherwise it toggles this menu off. Either way the return menu is
    /// cleared.
    /// </summary>
    public void Close()
    {
        ControllerHelper.audioManager.PlayButtonClick();
        // Stops the flight so no coroutine or particles outlive the closing menu.
        StopStarAnimation();
        if (callerMenu != null)
        {
            if (callerMenu.GetType() == typeof(PlayerInfoUI))
            {
                PlayerInfoUI.UseAlphaTweens();
                AchievementsUI.UseAlphaTweens();
            }

            ControllerHelper.rootUI.SwapToMenu(typeof(AchievementsUI), callerMenu.GetType());
        }
        else
        {
            ControllerHelper.rootUI.OnOrOffMenu(typeof(AchievementsUI));
        }
        callerMenu = null;
    }

    public override void HardwareBackButtonPressed()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        this.Close();
    }

    /// <summary>
    /// Requests the level after the last claimed total reward. It shows a loading screen and sends
    /// the request but does not redraw; nothing here hides the loading screen.
    /// </summary>
    public void ClaimTotalButtonPressed()
    {
        ControllerHelper.audioManager.PlayButtonClick();
        int claimableTotalLevel = StaticPlayer.playerData.achievementState.GetLastRewardLevelClaimed(PlayerData.Achievement.Total) + 1;

        LoadingScreenController.ShowLoading("Fetching Prize", false);
        OutgoingMessages.SendClaimAchievementReward(PlayerData.Achievement.Total, claimableTotalLevel);
    }

    public void BackButtonPressed()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        this.Close();
    }
}
