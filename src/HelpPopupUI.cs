/*
 * Shows a modal help popup with a header, scrollable body text, an optional instruction image and
 * an optional pointing arrow. The popup is grown from and shrunk to a hidden scale with a ZestKit
 * tween. Content travels through static fields: SetInfo stores topic, body, sprite and arrow, and
 * DoVisualRefresh copies them into the child widgets, so SetInfo has to run before the refresh.
 * SetupAndShow chains SetInfo, ShowMenu and the black veil from MainMenuLogic, and ClosePopup
 * hides both again. Show and hide wait one frame, then tween the scale for 0.25 seconds and finish
 * through the tween's context.
 */
using System;
using System.Collections;

using Prime31.ZestKit;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

public class HelpPopupUI : BaseMenuUI
{
    /// <summary>
    /// Serializable arrow description. type picks which of the two arrow images is shown,
    /// arrowPosition is where SetArrow places the shared marker in local space, and direction is
    /// turned into a Z rotation.
    /// </summary>
    [Serializable]
    public class ArrowInfo
    {
        public enum ArrowType
        {
            None,
            Basic,
            Arc
        }
        /// <summary>
        /// The numeric order matters (Up=0, Right=1, Down=2, Left=3). SetArrow multiplies it by 90
        /// degrees, so reordering these values changes every arrow's rotation.
        /// </summary>
        public enum ArrowDirection
        {
            Up,
            Right,
            Down,
            Left
        }
        public string spriteName;
        public Vector3 arrowPosition;
        public ArrowDirection direction;
        public ArrowType type;
    }

    private MainMenuLogic               ourMainMenuLogic;

    /// <summary>
    /// These scale and content fields are static. They are shared by every HelpPopupUI and keep
    /// their values between showings; SetupMenu and SetupForMainMenu both overwrite visibleScale.
    /// </summary>
    private static readonly Vector3     hiddenScale         = globalHiddenScaleVector3;
    private static Vector3              visibleScale        = Vector3.one;
    private static float                scaleFactor         = 1.0f;

    /// <summary>
    /// Pending content for DoVisualRefresh. Only SetInfo writes these, and they keep their last
    /// values until the next SetInfo call.
    /// </summary>
    private static string               topic               = string.Empty;
    private static string               body                = string.Empty;
    private static Sprite               instructionSprite   = null;
    private static ArrowInfo            arrowInfo;

    private ITween<Vector3>             popupTween;

    private RectTransform               content;
    private TextMeshProUGUI             topicText;
    private TextMeshProUGUI             bodyText;
    private Image                       instructionImage;
    private RectTransform               arrowPositionMarker;
    private Image                       basicArrow;
    private Image                       arcArrow;


    private const float                 windowMargin        = 40.0f;

    /// <summary>
    /// Looks up child widgets by hierarchy path, so these paths must match the popup's prefab
    /// layout.
    /// </summary>
    protected override void FindOwnComponents()
    {
        topicText = FindComponent<TextMeshProUGUI>( "MessageBG/HeaderText" );
        content = FindComponent<RectTransform>( "MessageBG/Scroll View/Viewport/Content" );
        bodyText = FindComponent<TextMeshProUGUI>( "MessageBG/Scroll View/Viewport/Content/BodyText" );
        instructionImage = FindComponent<Image>( "MessageBG/InstructionImage" );
        arrowPositionMarker = FindComponent<RectTransform>( "MessageBG/ArrowPosition" );
        basicArrow = FindComponent<Image>( "MessageBG/ArrowPosition/BasicArrow" );
        arcArrow = FindComponent<Image>( "MessageBG/ArrowPosition/ArcArrow" );
    }

    /// <summary>
    /// Takes the shared global scale factor for X and Y and keeps Z at 1. For example, a factor of
    /// 0.8 gives a visible scale of (0.8, 0.8, 1). The popup starts at the hidden scale so the show
    /// tween grows it from there.
    /// </summary>
    protected override void SetupMenu( int width, int height )
    {
        scaleFactor = globalScaleFactor;
        visibleScale = new Vector3( scaleFactor, scaleFactor, 1.0f );
        transform.localScale = hiddenScale;
    }

    public void SetOurMainMenuLogic( MainMenuLogic newMainMenuLogic )
    {
        ourMainMenuLogic = newMainMenuLogic;
    }

    /// <summary>
    /// Main menu variant. It fixes the visible scale at 1 whatever the global factor is, centres
    /// the popup in its parent and deactivates it until it is shown.
    /// </summary>
    public void SetupForMainMenu()
    {
        scaleFactor = 1.0f;
        visibleScale = new Vector3( scaleFactor, scaleFactor, 1.0f );
        transform.localScale = hiddenScale;

        transform.localPosition = Vector3.zero;

        this.gameObject.SetActive( false );
    }

    /// <summary>
    /// Resets to the hidden scale first so the show tween always starts from hidden, then applies
    /// the stored static content.
    /// </summary>
    public override void DoVisualRefresh()
    {
        transform.localScale = hiddenScale;

        topicText.text = topic;
        bodyText.text = body;
        SetArrow( arrowInfo );

        // With a null sprite the image keeps whatever sprite it already has, which is null after
        // HideCompleted.
        if(instructionSprite != null)
        {
            instructionImage.sprite = instructionSprite;
            // Resizes the image to the sprite's own pixel size so instruction sprites of different
            // sizes aren't stretched to one rectangle.
            instructionImage.SetNativeSize();
        }

        // Scrolls the body back to the top by zeroing the content's Y position and keeping its X.
        content.localPosition = new Vector2( content.localPosition.x, 0.0f );

        // Sets the content height to the text's preferred height so the scroll range covers the
        // whole body. This has to come after bodyText.text is assigned above, or it would measure
        // the old text.
        content.sizeDelta = new Vector2( content.sizeDelta.x, bodyText.GetPreferredValues().y );
    }

    public override bool DoesMenuNeedBlackVeil()
    {
        return true;
    }

    /// <summary>
    /// Always tweens, whatever doInstant is. The one-frame wait delays the start of the shrink.
    /// </summary>
    protected override IEnumerator DoHideAnimation( bool doInstant = false )
    {
        yield return null;

        // Recovers the popup from the tween's context, which PopupAnimation sets to this, and
        // finishes the hide.
        Action<ITween<Vector3>> doAfterTween = delegate ( ITween<Vector3> tween )
        {
            HelpPopupUI UI = (HelpPopupUI)tween.context;
            UI.HideCompleted();
        };

        PopupAnimation( hiddenScale, MenuTweenState.Hidden, false, doAfterTween );
    }

    protected override IEnumerator DoShowAnimation( bool doInstant = false )
    {
        yield return null;

        // The click sound plays at the start of the show, after the one-frame wait.
        ControllerHelper.audioManager.PlayButtonClick();

        Action<ITween<Vector3>> doAfterTween = delegate ( ITween<Vector3> tween )
        {
            HelpPopupUI UI = (HelpPopupUI)tween.context;
            UI.ShowCompleted();
        };

        PopupAnimation( visibleScale, MenuTweenState.Visible, false, doAfterTween );
    }

    /// <summary>
    /// When forced, the method snaps straight to the target: it sets tweenState, stops any running
    /// tween and assigns the scale, and it never calls doAfterTween. When not forced, it marks the
    /// state as Tweening and leaves the final state to the completion handler. Both callers in this
    /// class pass false.
    /// </summary>
    private void PopupAnimation( Vector3 newLocalScale, MenuTweenState newState, bool forced, Action<ITween<Vector3>> doAfterTween )
    {
        if (forced)
        {
            // Force state and scale to new values
            tweenState = newState;

            if (popupTween != null)
            {
                popupTween.stop( true );
            }

            transform.localScale = newLocalScale;
        }
        else
        {
            // Start tween
            tweenState = MenuTweenState.Tweening;
            // Tweens the scale over a fixed 0.25 seconds. The context lets the completion handler
            // cast back to this popup.
            popupTween = transform.ZKlocalScaleTo( newLocalScale, 0.25f ).
                                         setContext( this ).setCompletionHandler( doAfterTween );
            popupTween.start();
        }
    }

    /// <summary>
    /// Clears the instruction sprite so a later popup shown without one doesn't reuse the old
    /// image, then deactivates the whole object.
    /// </summary>
    private void HideCompleted()
    {
        tweenState = MenuTweenState.Hidden;
        instructionImage.sprite = null;
        this.gameObject.SetActive( false );
    }

    private void ShowCompleted()
    {
        tweenState = MenuTweenState.Visible;
    }

    /// <summary>
    /// Order matters here: content is stored before ShowMenu so the refresh sees it. The veil gets
    /// the popup's sibling index minus one, for example 5 when the popup is at 6.
    /// SetOurMainMenuLogic must have been called first.
    /// </summary>
    public void SetupAndShow(string topicText, string bodyText, Sprite popupSprite, ArrowInfo arrow)
    {
        SetInfo( topicText, bodyText, popupSprite, arrow );
        ShowMenu(false);
        ourMainMenuLogic.ShowBlackVeil( false, transform.GetSiblingIndex() - 1 );
    }

    /// <summary>
    /// Because it is static, it can run without a popup instance. It only stores values, and
    /// nothing changes on screen until the next DoVisualRefresh.
    /// </summary>
    public static void SetInfo(string topicText, string bodyText, Sprite popupSprite, ArrowInfo arrow)
    {
        instructionSprite = popupSprite;

        topic = topicText;
        body = bodyText;
        arrowInfo = arrow;
    }

    /// <summary>
    /// The Basic rotation is 180 − 90·direction: Up gives 180°, Right 90°, Down 0° and Left −90°.
    /// The Arc rotation is 90° less: Up 90°, Right 0°, Down −90° and Left −180°. A null info hides
    /// both arrows and returns before the marker moves. Any non-null info, including type None,
    /// moves the marker to arrowPosition.
    /// </summary>
    private void SetArrow(ArrowInfo info)
    {
        if(info == null)
        {
            basicArrow.gameObject.SetActive(false);
            arcArrow.gameObject.SetActive(false);
            return;
        }
        else if(info.type == ArrowInfo.ArrowType.Basic)
        {
            basicArrow.gameObject.SetActive(true);
            basicArrow.rectTransform.localEulerAngles = new Vector3(0,0, (180.0f - (90.0f * (int)info.direction)));
            arcArrow.gameObject.SetActive(false);
        }
        else if (info.type == ArrowInfo.ArrowType.Arc)
        {
            arcArrow.gameObject.SetActive(true);
            arcArrow.rectTransform.localEulerAngles = new Vector3(0,0, (90.0f - (90.0f * (int)info.direction)));
            basicArrow.gameObject.SetActive(false);
        }
        else if(info.type == ArrowInfo.ArrowType.None)
        {
            basicArrow.gameObject.SetActive(false);
            arcArrow.gameObject.SetActive(false);
        }

        arrowPositionMarker.localPosition = info.arrowPosition;
    }

    /// <summary>
    /// Overrides the marker position set by SetArrow. The next DoVisualRefresh calls SetArrow again
    /// and restores arrowInfo's position.
    /// </summary>
    public void ForceArrowLocalPosition(Vector3 forcedLocalPosition)
    {
        arrowPositionMarker.localPosition = forcedLocalPosition;
    }

    public override void HardwareBackButtonPressed()
    {
        ClosePopup();
    }

    /// <summary>
    /// Does nothing, not even the click sound, when ShouldWeHandleButtonPress returns false.
    /// Otherwise it hides the popup and then the veil.
    /// </summary>
    public void ClosePopup()
    {
        if ( !ShouldWeHandleButtonPress() )
        {
            return;
        }

        ControllerHelper.audioManager.PlayButtonClick();
        HideMenu(false);
        ourMainMenuLogic.HideBlackVeil( false );
    }
}
