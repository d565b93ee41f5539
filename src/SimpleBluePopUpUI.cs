/*
 * Shows one shared modal popup with a header, body, two bottom lines, an optional ribbon and
 * image, and either one button or a positive/negative pair, opening and closing it with scale
 * tweens. Static setup methods write the texts and image into static fields, get the popup
 * instance from the root UI or from the scene's MainMenuLogic, and attach its callbacks;
 * DoVisualRefresh then copies the static fields onto the labels. Tween overrides and the custom
 * image size and position are static one-shot values, cleared once used. Button callbacks run once
 * and are cleared on click or when the hide tween ends. A prepared prize animation hides the popup
 * on the positive click and flies prize images to a target, firing prizeAnimationCompleted after
 * the last one lands.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Collections.Generic;
using Prime31.ZestKit;
using TMPro;

public class SimpleBluePopupUI : BaseMenuUI {

  //Variables to be set from scene
  public GameObject positiveNegativeButtonGroup;
  public GameObject singleButtonGroup;

  /// <summary>
  /// Shared by every instance: SetInfo and SetRibbonText write these, and DoVisualRefresh reads
  /// them, so a new setup call overwrites what an earlier one stored.
  /// </summary>
  private static string topic = string.Empty;
  private static string body = string.Empty;
  private static string bottom1 = string.Empty;
  private static string bottom2 = string.Empty;
  private static string ribbon = string.Empty;

  /// <summary>
  /// Loaded from Resources by SetInfo and released with Resources.UnloadAsset in HideCompleted.
  /// </summary>
  private static Sprite popupSprite = null;
  private static string popupImageName = string.Empty;
  private static readonly Vector3 hiddenScale = BaseMenuUI.globalHiddenScaleVector3;
  /// <summary>
  /// Recomputed by SetupMenu from the global scale factor, and by SetupForMainMenu from the screen
  /// size.
  /// </summary>
  public static Vector3 visibleScale = Vector3.one;
  private static float scaleFactor = 1f;

  //Overriden by static methods
  private ITween<Vector3> popupTween;
  /// <summary>
  /// Vector3.zero means "not set"; DoVisualRefresh applies a non-zero value once and then resets it
  /// to zero.
  /// </summary>
  private static Vector3 customAnchoredPosition = Vector3.zero;
  private static Vector3 customDeltaSize = Vector3.zero;
  /// <summary>
  /// One-shot replacements for the default scale tween; each is cleared right after it runs.
  /// </summary>
  private static System.Action<SimpleBluePopupUI> showTweenOverride = null;
  private static System.Action<SimpleBluePopupUI> hideTweenOverride = null;
  public static System.Action<SimpleBluePopupUI> prizeAnimationCompleted = null;
  /// <summary>
  /// Prize settings stored by PrepareForPrizeAnimation and read by DoGemPaymentAnimation and
  /// HandleDiamondReceived.
  /// </summary>
  private static int howManyPrizeImages = 0;
  private static UISpriteStorage.StoreSprites prizeSprite = UISpriteStorage.StoreSprites.Gem;
  private static AudioManager.SoundType prizeReceivedSound = AudioManager.SoundType.ClaimMainPrize;

  //created by init
  private System.Action screenTappedEvent;
  private RectTransform window;
  private TextMeshProUGUI topicText;
  private TextMeshProUGUI bodyText;
  private TextMeshProUGUI bottomText1;
  private TextMeshProUGUI bottomText2;
  private TextMeshProUGUI ribbonText;
  private Image ribbonImage;
  private Image popupImage;
  private Image popupAnimationImage;
  private Button positiveButton;
  private static bool isInMainMenu = false;

  private const float windowMargin = 80f;

  //This event will fire after the menu animates completely shut
  private System.Action<SimpleBluePopupUI> closedEvent;
  /// <summary>
  /// A multicast delegate: PrepareForPrizeAnimation appends a handler with +=, so one click can run
  /// the caller's action and the prize animation.
  /// </summary>
  public System.Action<SimpleBluePopupUI> positiveButtonClicked = null;
  private System.Action<SimpleBluePopupUI> negativeButtonClicked = null;
  private static RectTransform targetTransform;
  /// <summary>
  /// Counts fly-in tweens that have finished; compared with diamondForAnim.Count to find the last
  /// one.
  /// </summary>
  private int diamondCompleted = 0;
  /// <summary>
  /// Starts at -1 and is overwritten by SetCustomImageHeight; the setup methods pass 0 unless told
  /// otherwise.
  /// </summary>
  private float customPictureHeight = -1f;
  private List<Image> diamondForAnim = new List<Image>();

  /// <summary>
  /// The positive button is the first child of singleButtonGroup, so that scene field must be
  /// assigned before this runs. A UISpriteAnimation is added to the popup image if missing, so
  /// AddAnimationSprites and the Copy methods can call GetComponent without getting null.
  /// </summary>
  protected override void FindOwnComponents() {
    this.window = this.FindComponent<RectTransform>("MessageBG");
    this.topicText = this.FindComponent<TextMeshProUGUI>("MessageBG/HeaderText");
    this.bodyText = this.FindComponent<TextMeshProUGUI>("MessageBG/PopupImage/BodyText");
    this.bottomText1 = this.FindComponent<TextMeshProUGUI>("MessageBG/BottomText1");
    this.bottomText2 = this.FindComponent<TextMeshProUGUI>("MessageBG/BottomText2");
    this.ribbonImage = this.FindComponent<Image>("MessageBG/RibbonBG");
    this.ribbonText = this.FindComponent<TextMeshProUGUI>("MessageBG/RibbonText");
    this.positiveButton = this.singleButtonGroup.transform.GetChild(0).GetComponent<Button>();
    this.popupImage = this.FindComponent<Image>("MessageBG/PopupImage");
    var spriteAnimation = popupImage.GetComponent<UISpriteAnimation>();
    if (spriteAnimation == null) {
      spriteAnimation = popupImage.gameObject.AddComponent<UISpriteAnimation>();
      spriteAnimation.enabled = true;
    }
  }

  public Button GetPositiveButton() {
    return this.positiveButton;
  }

  /// <summary>
  /// Sets visibleScale from the global factor (for example 0.75 gives (0.75, 0.75, 1)), starts
  /// hidden, and sends taps outside the popup to ScreenTapped.
  /// </summary>
  protected override void SetupMenu(int width, int height) {
    scaleFactor = BaseMenuUI.globalScaleFactor;
    visibleScale = new Vector3(scaleFactor, scaleFactor, 1);
    this.transform.localScale = hiddenScale;
    this.screenTappedEvent = new System.Action(this.ScreenTapped);
    isInMainMenu = false;
  }

  /// <summary>
  /// Closes through both hosts; each close step does nothing when its host is absent. The positive
  /// callback fires at most once because it is cleared right after, and the negative one is dropped
  /// so it cannot fire later.
  /// </summary>
  public void PositiveButtonClicked() {
    this.ClosePopup();
    this.ClosePopupInMainMenu();
    //  Postive is called first as may be the last one waiting for the Queue to clear.
    if (positiveButtonClicked != null) {
      positiveButtonClicked(this);
      positiveButtonClicked = null;
    }
    this.negativeButtonClicked = null;
  }

  /// <summary>
  /// Mirror of PositiveButtonClicked: the negative callback fires once and the positive one is
  /// dropped.
  /// </summary>
  public void NegativeButtonClicked() {
    this.ClosePopup();
    this.ClosePopupInMainMenu();
    //  Negative is called first as may be the last one waiting for the Queue to clear.
    if (negativeButtonClicked != null) {
      negativeButtonClicked(this);
      negativeButtonClicked = null;
    }
    this.positiveButtonClicked = null;
  }

  /// <summary>
  /// Prepares the popup for the main menu scene: hidden, centred, inactive, and with taps closing
  /// it through ClosePopupInMainMenu.
  /// </summary>
  public void SetupForMainMenu() {
    this.transform.localScale = hiddenScale;
    this.transform.localPosition = Vector3.zero;
    this.screenTappedEvent = new System.Action(this.ClosePopupInMainMenu);
    this.gameObject.SetActive(false);

    // Unity's bool conversion treats a destroyed or unassigned object as false.
    if ((bool)popupAnimationImage) {
      popupAnimationImage.gameObject.SetActive(false);
    }

    // On small screens the scale is the inverse of globalScaleFactor times dpiFactor, capped at
    // 1.5: 0.5 and 2 give 1/1 = 1, while 0.4 and 1 give 2.5, capped to 1.5. The Vector2 result
    // becomes a Vector3 with z of 0.
    if (IsSmallScreen()) {
      visibleScale = Vector2.Min(Vector2.one / (BaseMenuUI.globalScaleFactor * dpiFactor), Vector2.one * 1.5f);
    } else {
      visibleScale = Vector3.one;
    }

    isInMainMenu = true;
  }

  /// <summary>
  /// Resets the scale to hidden first, so the show tween always grows the popup from the hidden
  /// size.
  /// </summary>
  public override void DoVisualRefresh() {
    this.transform.localScale = hiddenScale;
    this.topicText.text = topic;
    this.bodyText.text = body;
    this.bottomText1.text = bottom1;
    this.bottomText2.text = bottom2;

    if (!string.IsNullOrEmpty(ribbon)) {
      this.ribbonImage.gameObject.SetActive(true);
      this.ribbonText.text = ribbon;
    } else {
      this.ribbonImage.gameObject.SetActive(false);
      this.ribbonText.text = string.Empty;
    }

    // A null sprite leaves whatever sprite the image already has.
    if (popupSprite != null) {
      this.popupImage.sprite = popupSprite;
    }

    if (popupImage != null) {
      // One-shot overrides from SetImageCustomSize: applied once, then reset so the next popup
      // keeps the layout set in the scene.
      if (customDeltaSize != Vector3.zero) {
        popupImage.rectTransform.sizeDelta = customDeltaSize;
        customDeltaSize = Vector3.zero;
      }
      if (customAnchoredPosition != Vector3.zero) {
        popupImage.rectTransform.anchoredPosition = customAnchoredPosition;
        customAnchoredPosition = Vector3.zero;
      }
    }

    //  Toggle between single button and positive negative button
    if (positiveButtonClicked != null && negativeButtonClicked != null) {
      this.singleButtonGroup.SetActive(false);
      this.positiveNegativeButtonGroup.SetActive(true);
    } else if (negativeButtonClicked == null && positiveButtonClicked != null) {
      this.positiveNegativeButtonGroup.SetActive(false);
      this.singleButtonGroup.SetActive(true);
    }
  }

  /// <summary>
  /// Only fills a slot that is still zero, so the first call before the next refresh wins. A zero
  /// argument cannot set a value, because zero means "unset".
  /// </summary>
  public static void SetImageCustomSize(Vector3 deltaSize, Vector3 anchoredPosition) {
    if (customAnchoredPosition == Vector3.zero) {
      customAnchoredPosition = anchoredPosition;
    }
    if (customDeltaSize == Vector3.zero) {
      customDeltaSize = deltaSize;
    }
  }

  public override bool DoesMenuNeedBlackVeil() {
    return true;
  }

  /// <summary>
  /// Waits one frame, then runs the one-shot override if one is set. Otherwise it tweens down to
  /// hiddenScale, and HideCompleted finishes the close.
  /// </summary>
  protected override IEnumerator DoHideAnimation(bool doInstant = false) {
    yield return null;

    if (hideTweenOverride != null) {
      hideTweenOverride(this);
      hideTweenOverride = null;
    } else {
      System.Action<ITween<Vector3>> completionHandler = delegate(ITween<Vector3> tween) {
        // PopupAnimation set the tween context to this popup, so the cast recovers the instance.
        var popup = (SimpleBluePopupUI)tween.context;
        popup.HideCompleted();
      };
      this.PopupAnimation(hiddenScale, MenuTweenState.Hidden, false, completionHandler);
    }
  }

  public static void PrizeAnimationCompletedHandler(System.Action<SimpleBluePopupUI> cb) {
    prizeAnimationCompleted = cb;
  }

  public static void OverrideShowAnimation(System.Action<SimpleBluePopupUI> overrideAnimation) {
    showTweenOverride = overrideAnimation;
  }

  public static void OverrideHideAnimation(System.Action<SimpleBluePopupUI> overrideAnimation) {
    hideTweenOverride = overrideAnimation;
  }

  /// <summary>
  /// The sound plays before either the override or the default scale-up tween.
  /// </summary>
  protected override IEnumerator DoShowAnimation(bool doInstant = false) {
    yield return null;
    ControllerHelper.audioManager.PlaySFX(AudioManager.SoundType.ActivateBlock, World.BlockType.TutorialBot);

    if (showTweenOverride != null) {
      showTweenOverride(this);
      showTweenOverride = null;
    } else {
      System.Action<ITween<Vector3>> completionHandler = delegate(ITween<Vector3> tween) {
        var popup = (SimpleBluePopupUI)tween.context;
        popup.ShowCompleted();
      };

      this.PopupAnimation(visibleScale, MenuTweenState.Visible, false, completionHandler);
    }
  }

  /// <summary>
  /// Called here only with forced set to false. The tweened path sets the state to Tweening until
  /// the completion handler sets the final state. The forced path stops a running tween and snaps
  /// the scale at once.
  /// </summary>
  void PopupAnimation(Vector3 newLocalScale, MenuTweenState newState,
                      bool forced, System.Action<ITween<Vector3>> doAfterTween) {
    if (forced) {
      tweenState = newState;
      if (this.popupTween != null) {
        this.popupTween.stop(true);
      }
      this.transform.localScale = newLocalScale;
    } else {
      // start our tween
      this.tweenState = MenuTweenState.Tweening;
      this.popupTween = this.transform.ZKlocalScaleTo(newLocalScale, tweenTimeForElements)
                        .setContext(this)
                        .setCompletionHandler(doAfterTween);
      (this.popupTween as ITweenable).start();
    }
  }

  /// <summary>
  /// Clears the image's sprite before unloading it. Then it fires closedEvent once, drops both
  /// button callbacks and deactivates the object.
  /// </summary>
  private void HideCompleted() {
    this.tweenState = MenuTweenState.Hidden;
    popupImage.sprite = null;
    Resources.UnloadAsset(popupSprite);
    //Event to tell us the UI finished any animations
    if (this.closedEvent != null) {
      this.closedEvent(this);
      this.closedEvent = null;
    }
    this.negativeButtonClicked = null;
    this.positiveButtonClicked = null;
    this.gameObject.SetActive(false);
  }

  private void ShowCompleted() {
    this.tweenState = MenuTweenState.Visible;
  }

  public void SetClosedEvent(System.Action<SimpleBluePopupUI> _closeEvent) {
    closedEvent = _closeEvent;
  }

  /// <summary>
  /// Takes the popup from the root UI's cache when a root UI exists; that result may be null, which
  /// the Unity bool check handles. Otherwise it finds MainMenuLogic by object name, shows the popup
  /// and calls ShowBlackVeil with the sibling index one below the popup's (popup at 5 gives 4). The
  /// single button is hidden, so Update lets a tap close the popup.
  /// </summary>
  public static SimpleBluePopupUI SetupAndShow(string topicText, string bodyText, string bottomText1, string bottomText2,
      string popupImageName = "", System.Action<SimpleBluePopupUI> closedEvent = null) {
    //Since the UI is static we wipe whatever information currently exists in it.
    SetInfo(topicText, bodyText, bottomText1, bottomText2, popupImageName);
    SetRibbonText(string.Empty);

    if (ControllerHelper.rootUI != null) {
      ControllerHelper.rootUI.OnOrOffMenu(typeof(SimpleBluePopupUI));
      var popup = (SimpleBluePopupUI)ControllerHelper.rootUI.GetMenufromCache(typeof(SimpleBluePopupUI));
      if (popup) {
        popup.SetClosedEvent(closedEvent);
        popup.ShowPositiveButton(false);
      }
      return popup;
    } else {
      var mainMenuLogic = GameObject.Find("MainMenuLogic").GetComponent<MainMenuLogic>();
      var popup = mainMenuLogic.GetUIElementOfType<SimpleBluePopupUI>();
      popup.ShowMenu(false);
      popup.SetClosedEvent(closedEvent);
      mainMenuLogic.ShowBlackVeil(false, popup.transform.GetSiblingIndex() - 1);
      popup.ShowPositiveButton(false);
      return popup;
    }
  }

  /// <summary>
  /// Returns the instance without touching the static texts; the root-UI path still calls
  /// OnOrOffMenu first.
  /// </summary>
  public SimpleBluePopupUI CreateInstance() {
    if (ControllerHelper.rootUI != null) {
      ControllerHelper.rootUI.OnOrOffMenu(typeof(SimpleBluePopupUI));
      var popup = (SimpleBluePopupUI)ControllerHelper.rootUI.GetMenufromCache(typeof(SimpleBluePopupUI));

      return popup;
    } else {
      var mainMenuLogic = GameObject.Find("MainMenuLogic").GetComponent<MainMenuLogic>();
      var popup = mainMenuLogic.GetUIElementOfType<SimpleBluePopupUI>();
      return popup;
    }
  }

  /// <summary>
  /// Also hides the two-button group. Hiding the button's own child object is what Update checks
  /// for tap-to-close.
  /// </summary>
  public void ShowPositiveButton(bool b) {
    singleButtonGroup.SetActive(b);
    singleButtonGroup.transform.GetChild(0).gameObject.SetActive(b);
    positiveNegativeButtonGroup.SetActive(false);
  }

  public void SetCustomImageHeight(float h) {
    customPictureHeight = h;
  }

  /// <summary>
  /// frames with one entry becomes a static image from Textures/. With two or more entries they
  /// become animation frames from Textures/Frames/, and popupImageName is empty. Null or empty
  /// gives no image. For example {"a","b","c"} loads three frames. Returns null when the root UI
  /// has no cached popup.
  /// </summary>
  public static SimpleBluePopupUI SetupAndShowButtonAndRibbon(string topicText, string bodyText, string ribbonText, string[] frames,
      string positiveActionText = "Ok", float customPicHeight = 0f, System.Action<SimpleBluePopupUI> closedEvent = null, System.Action<SimpleBluePopupUI> positiveClicked = null) {
    if (frames != null && frames.Length == 1) {
      popupImageName = frames[0];
    } else {
      popupImageName = string.Empty;
    }

    //Since the UI is static we wipe whatever information currently exists in it.
    SetInfo(topicText, bodyText, string.Empty, string.Empty, popupImageName);
    SetRibbonText(ribbonText);

    if (ControllerHelper.rootUI != null) {
      ControllerHelper.rootUI.OnOrOffMenu(typeof(SimpleBluePopupUI));
      var popup = (SimpleBluePopupUI)ControllerHelper.rootUI.GetMenufromCache(typeof(SimpleBluePopupUI));
      if (popup) {
        popup.SetClosedEvent(closedEvent);
        popup.ShowPositiveButton(true);
        popup.positiveButtonClicked = positiveClicked;
        popup.SetCustomImageHeight(customPicHeight);
        if (frames != null && frames.Length > 1) popup.AddAnimationSprites(frames);
        return popup;
      }
    } else {
      var mainMenuLogic = GameObject.Find("MainMenuLogic").GetComponent<MainMenuLogic>();
      var popup = mainMenuLogic.GetUIElementOfType<SimpleBluePopupUI>();
      popup.ShowMenu(false);
      popup.SetClosedEvent(closedEvent);
      mainMenuLogic.ShowBlackVeil(false, popup.transform.GetSiblingIndex() - 1);
      popup.ShowPositiveButton(true);
      popup.positiveButtonClicked = positiveClicked;
      // Only this main-menu path writes positiveActionText onto the button label.
      popup.positiveButton.GetComponentInChildren<TextMeshProUGUI>().text = positiveActionText;
      popup.SetCustomImageHeight(customPicHeight);
      if (frames != null && frames.Length > 1) popup.AddAnimationSprites(frames);
      return popup;
    }
    return null;
  }

  /// <summary>
  /// A negative count is clamped to 0, so -3 becomes 0. StartPrizeAnimation is appended to any
  /// existing positive handler, and both run on the click.
  /// </summary>
  public void PrepareForPrizeAnimation(UISpriteStorage.StoreSprites sprite, AudioManager.SoundType itemReceivedSFX, int prizeItemCount, RectTransform _targetEndPoint) {
    targetTransform = _targetEndPoint;
    howManyPrizeImages = Mathf.Max(0, prizeItemCount);
    prizeSprite = sprite;
    prizeReceivedSound = itemReceivedSFX;
    this.positiveButtonClicked += StartPrizeAnimation;
  }

  /// <summary>
  /// Hides the popup, spawns the prize images, then removes itself from the positive delegate.
  /// </summary>
  private void StartPrizeAnimation(SimpleBluePopupUI popup) {
    RectTransform popupUI = GetComponent<RectTransform>();
    this.HideMenu(false);
    DoGemPaymentAnimation();

    this.positiveButtonClicked -= StartPrizeAnimation;
  }

  /// <summary>
  /// Each prize image is created under the window's first child, at its centre or, when there is
  /// more than one, at a random point within 200 units. It is then moved under targetTransform;
  /// SetParent keeps world position by default, so it stays where it spawned. It starts
  /// transparent, fades in over 0.3 s, and is recorded in diamondForAnim.
  /// </summary>
  private void DoGemPaymentAnimation() {
    Vector3 t = AccountInfoLabel.Instance.transform.position;
    for (int i = 0; i < howManyPrizeImages; i++) {
      var diamond = (Instantiate(ControllerHelper.uiSpriteStorage.GetStoreImages(prizeSprite))) as Image;
      var s = positiveButton;
      diamond.transform.SetParent(transform.GetChild(0));
      diamond.rectTransform.localPosition = Vector3.zero;
      if (howManyPrizeImages > 1) {
        diamond.rectTransform.localPosition = UnityEngine.Random.insideUnitSphere * 200f;
      }
      diamond.transform.SetParent(targetTransform);
      diamond.color = new Color(diamond.color.r, diamond.color.g, diamond.color.b, 0);
      (diamond.ImageAlphaTo(1, 0.30f) as ITweenable).start();
      diamondForAnim.Add(diamond);
    }

    StartCoroutine(DoDiamonAnim(diamondForAnim));
  }


  /// <summary>
  /// After 0.8 s each image moves to the target's anchor point and shrinks to 0.2 over 0.4 s, one
  /// started per frame. With more than one image, the delay is 0.1 × 0.15 × i / 2: image 2 waits
  /// 0.015 s and image 10 waits 0.075 s.
  /// </summary>
  IEnumerator DoDiamonAnim(List<Image> imagesToAnim) {
    yield return new WaitForSeconds(0.8f);
    for (int i = 0; i < imagesToAnim.Count; ++i) {
      var tween = imagesToAnim[i].rectTransform.ZKanchoredPositionTo(Vector3.zero, 0.4f);
      var scaleTween = imagesToAnim[i].rectTransform.ZKlocalScaleTo(Vector3.one * 0.2f, 0.4f);
      if (imagesToAnim.Count > 1) {
        var r = (0.15f * (i / 2.0f));
        tween.setDelay(0.1f * r);
        scaleTween.setDelay(0.1f * r);
      }
      tween.setEaseType(EaseType.Linear);
      scaleTween.setEaseType(EaseType.Linear);
      // Keeps ZestKit from recycling these tweens once they finish.
      scaleTween.setRecycleTween(false);
      (scaleTween as ITweenable).start();
      tween.setRecycleTween(false);

      tween.setTimeScale(1.0f);
      // Only the position tween reports completion, once per image.
      tween.setCompletionHandler(HandleDiamondReceived);

      (tween as ITweenable).start();
      yield return null;
    }
  }

  void HandlePrizeReceived(ITween<float> chain) {

  }

  /// <summary>
  /// Hides each arriving image and plays the prize sound. When the count reaches the list size, it
  /// destroys all the images, fires prizeAnimationCompleted once and resets the counter and list.
  /// With a count of 0 no tween starts, so this never runs.
  /// </summary>
  void HandleDiamondReceived(ITween<Vector2> tween) {
    RectTransform gem = tween.getTargetObject() as RectTransform;
    gem.gameObject.SetActive(false);
    diamondCompleted++;
    ControllerHelper.audioManager.PlaySFX(prizeReceivedSound);
    if (diamondCompleted >= diamondForAnim.Count) {
      for (int i = diamondForAnim.Count - 1; i >= 0; --i) {
        DestroyImmediate(diamondForAnim[i].gameObject);
      }
      if (prizeAnimationCompleted != null) {
        prizeAnimationCompleted(this);
      }
      diamondCompleted = 0;
      prizeAnimationCompleted = null;
      diamondForAnim.Clear();
    }
  }


  /// <summary>
  /// With both callbacks set, the pair's labels are matched by the object names PositiveText and
  /// NegativeText. Otherwise only the first label in the single group gets positiveBtnText, and
  /// negativeButtonText is ignored. Which group is visible is decided later by DoVisualRefresh.
  /// </summary>
  public void SetupButtons(System.Action<SimpleBluePopupUI> positiveAction, string positiveBtnText, System.Action<SimpleBluePopupUI> negativeAction, string negativeButtonText) {
    this.positiveButtonClicked = positiveAction;
    this.negativeButtonClicked = negativeAction;
    if (positiveButtonClicked != null && negativeButtonClicked != null) {
      var texts = positiveNegativeButtonGroup.GetComponentsInChildren<TMPro.TextMeshProUGUI>();
      for (int i = 0; i < texts.Length; i++) {
        if (texts[i].name.CompareTo("PositiveText") == 0) {
          texts[i].text = positiveBtnText;
        } else if (texts[i].name.CompareTo("NegativeText") == 0) {
          texts[i].text = negativeButtonText;
        }
      }
    } else {
      var text = singleButtonGroup.GetComponentInChildren<TMPro.TextMeshProUGUI>();
      text.text = positiveBtnText;
    }
  }

  /// <summary>
  /// Has no static image; the popup image plays the copied shop animation config. DoVisualRefresh
  /// runs at once so the new texts appear. In the main-menu path everything is configured before
  /// ShowMenu.
  /// </summary>
  public static SimpleBluePopupUI SetupShowButtonAndAnimatedImage(string topicText, string bodyText,
      MainMenuShopLogic.StoreImageAnimation.StoreImageAnimationConf frames, string positiveActionText = "Ok",
      float customPicHeight = 0f, System.Action<SimpleBluePopupUI> closedEvent = null,
      System.Action<SimpleBluePopupUI> positiveClicked = null) {
    popupImageName = string.Empty;

    //Since the UI is static we wipe whatever information currently exists in it.
    SetInfo(topicText, bodyText, string.Empty, string.Empty, popupImageName);
    SetRibbonText(string.Empty);

    if (ControllerHelper.rootUI != null) {
      ControllerHelper.rootUI.OnOrOffMenu(typeof(SimpleBluePopupUI));
      var popup = (SimpleBluePopupUI)ControllerHelper.rootUI.GetMenufromCache(typeof(SimpleBluePopupUI));

      if (popup) {
        popup.SetClosedEvent(closedEvent);
        popup.ShowPositiveButton(true);
        popup.positiveButtonClicked = positiveClicked;
        popup.SetCustomImageHeight(customPicHeight);
        popup.CopyStoreSpriteAnimation(frames);
        popup.DoVisualRefresh();
        return popup;
      }
    } else {
      var mainMenuLogic = GameObject.Find("MainMenuLogic").GetComponent<MainMenuLogic>();
      var popup = mainMenuLogic.GetUIElementOfType<SimpleBluePopupUI>();
      popup.positiveButtonClicked = positiveClicked;
      popup.SetClosedEvent(closedEvent);
      popup.ShowPositiveButton(true);
      popup.positiveButton.GetComponentInChildren<TextMeshProUGUI>().text = positiveActionText;
      popup.SetCustomImageHeight(customPicHeight);
      popup.CopyStoreSpriteAnimation(frames);
      popup.ShowMenu(false);
      mainMenuLogic.ShowBlackVeil(false, popup.transform.GetSiblingIndex() - 1);
      popup.DoVisualRefresh();

      return popup;
    }
    return null;
  }

  /// <summary>
  /// Same frame rules as SetupAndShowButtonAndRibbon, but with no ribbon and no return value, and
  /// it refreshes the labels at once.
  /// </summary>
  public static void SetupShowButtonAndAnimatedImage(string topicText, string bodyText, string[] frames, string positiveActionText = "Ok", float customPicHeight = 0f, System.Action<SimpleBluePopupUI> closedEvent = null, System.Action<SimpleBluePopupUI> positiveClicked = null) {
    if (frames != null && frames.Length == 1) {
      popupImageName = frames[0];
    } else {
      popupImageName = string.Empty;
    }

    //Since the UI is static we wipe whatever information currently exists in it.
    SetInfo(topicText, bodyText, string.Empty, string.Empty, popupImageName);
    SetRibbonText(string.Empty);

    if (ControllerHelper.rootUI != null) {
      ControllerHelper.rootUI.OnOrOffMenu(typeof(SimpleBluePopupUI));
      var popup = (SimpleBluePopupUI)ControllerHelper.rootUI.GetMenufromCache(typeof(SimpleBluePopupUI));

      if (popup) {
        popup.SetClosedEvent(closedEvent);
        popup.ShowPositiveButton(true);
        popup.positiveButtonClicked = positiveClicked;
        popup.SetCustomImageHeight(customPicHeight);
        if (frames != null && frames.Length > 1) popup.AddAnimationSprites(frames);
        popup.DoVisualRefresh();
      }
    } else {
      var mainMenuLogic = GameObject.Find("MainMenuLogic").GetComponent<MainMenuLogic>();
      var popup = mainMenuLogic.GetUIElementOfType<SimpleBluePopupUI>();
      popup.ShowMenu(false);
      popup.SetClosedEvent(closedEvent);
      mainMenuLogic.ShowBlackVeil(false, popup.transform.GetSiblingIndex() - 1);
      popup.ShowPositiveButton(true);
      popup.positiveButtonClicked = positiveClicked;
      popup.positiveButton.GetComponentInChildren<TextMeshProUGUI>().text = positiveActionText;
      popup.SetCustomImageHeight(customPicHeight);
      if (frames != null && frames.Length > 1) popup.AddAnimationSprites(frames);
      popup.DoVisualRefresh();
    }
  }

  /// <summary>
  /// Loads each name from Textures/Frames/; Resources.Load returns null for a missing asset, so
  /// that slot stays null. useNativeSize is turned off so the frames keep the image's rect size.
  /// </summary>
  public void AddAnimationSprites(string[] images) {
    var sprites = new Sprite[images.Length];
    var spriteAnimation = popupImage.GetComponent<UISpriteAnimation>();

    if (images != null && images.Length > 0) {
      for (int i = 0; i < images.Length; ++i) {
        var path = "Textures/Frames/" + images[i];
        sprites[i] = Resources.Load<Sprite>(path);
      }
    }
    spriteAnimation.useNativeSize = false;
    spriteAnimation.enabled = true;
    spriteAnimation.AddAnimationFrames(sprites, true);
  }

  /// <summary>
  /// Copies the source animation config onto the popup image's animator, keeping the image's rect
  /// size.
  /// </summary>
  public void CopySpriteAnimation(UISpriteAnimation from) {
    var spriteAnimation = popupImage.GetComponent<UISpriteAnimation>();
    spriteAnimation.useNativeSize = false;
    spriteAnimation.CopyConfig(from.animationConf);
  }

  public void CopyStoreSpriteAnimation(MainMenuShopLogic.StoreImageAnimation.StoreImageAnimationConf from) {
    var spriteAnimation = popupImage.GetComponent<UISpriteAnimation>();
    spriteAnimation.useNativeSize = false;
    spriteAnimation.CopyStoreConfig(from);
  }

  /// <summary>
  /// Resets the sprite first, so an empty name removes the previous popup's image; a non-empty name
  /// loads Textures/&lt;name&gt;.
  /// </summary>
  public static void SetInfo(string topicText, string bodyText, string bottomText1, string bottomText2,
                             string popupImageName = "") {
    SimpleBluePopupUI.popupImageName = popupImageName;
    popupSprite = null;
    if (!popupImageName.Equals(string.Empty)) {
      var path = "Textures/" + popupImageName;
      var sprite = Resources.Load<Sprite>(path);
      popupSprite = sprite;
    }

    topic = topicText;
    body = bodyText;
    bottom1 = bottomText1;
    bottom2 = bottomText2;
  }

  private static void SetRibbonText(string ribbonText) {
    ribbon = ribbonText;
  }

  /// <summary>
  /// Closes through the root UI only; it does nothing when there is none.
  /// </summary>
  void ClosePopup() {
    if (ControllerHelper.rootUI != null) {
      ControllerHelper.rootUI.OnOrOffMenu(typeof(SimpleBluePopupUI));
    }
  }

  /// <summary>
  /// Acts only when a MainMenuLogic exists in the scene, hiding both the popup and the black veil.
  /// </summary>
  public void ClosePopupInMainMenu() {
    MainMenuLogic mainMenu = FindObjectOfType<MainMenuLogic>();
    if (mainMenu != null) {
      HideMenu(false);
      mainMenu.HideBlackVeil(false);
    }
  }

  //  Close the menu when tapping outside if we have only the single OK button (this not for Ads or countdown to wheel purchase)
  void Update() {
    // Tap-to-close needs the single button's own object hidden and the popup fully visible, so
    // taps during a tween are ignored. screenTappedEvent is ScreenTapped or ClosePopupInMainMenu,
    // depending on which setup ran last.
    if (!this.positiveButton.gameObject.activeSelf) {
      if (Input.GetMouseButtonDown(0) && tweenState == MenuTweenState.Visible) {
        screenTappedEvent();
        return;
      }
    }
  }

  /// <summary>
  /// Treated the same as a tap outside the popup.
  /// </summary>
  public override void HardwareBackButtonPressed() {
    ScreenTapped();
  }

  /// <summary>
  /// Returns early when the base class's ShouldWeHandleButtonPress rejects the press; otherwise it
  /// closes through the root UI.
  /// </summary>
  public void ScreenTapped() {
    if (!this.ShouldWeHandleButtonPress()) {
      return;
    }

    ClosePopup();
  }
}
