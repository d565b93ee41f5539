/*
 * Base behaviour for a sliding drawer: a panel element is tweened between eight stored local
 * positions indexed by UIDrawerVisibilityState, and a draw button's arrow and hitbox reflect the
 * current state. SetupDrawers must run first because it fills the statics every drawer shares;
 * SetupMenu then calls the subclass hooks in a fixed order. Button clicks switch between Quick and
 * Hidden. Drags move the panel directly and end in the subclass's CheckElementPositions.
 * Full-screen menus park the drawer at Invisible and save its position and state so they can be
 * restored.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class UIDrawer : MonoBehaviour
{
    // reference to parent gameplayUI
    [System.NonSerialized]
    [HideInInspector] public static GameplayUI parentUi;

    // static values
    protected static float screenWidth;
    protected static float screenHeight;
    protected const float drawerGap = 400;
    /// <summary>
    /// Multipliers applied to the draw button's size to get the hitbox size while a single arrow
    /// shows; a 100 by 60 button gets a 175 by 75 hitbox.
    /// </summary>
    protected Vector2 enlargedDrawButtonSize = new Vector2(1.75f, 1.25f);

    // state saving vars
    protected Vector3[] drawerStateLocalPos = new Vector3[8];

    // element vars
    protected UIDrawerLayoutElement<Vector3> drawerParent;
    protected UIDrawerLayoutElement<Vector3> drawButton;
    private RectTransform drawButtonHitbox;
    protected GameObject oneArrow, doubleArrow;

    // drawer state state vars
    protected Vector3 drawerStateSavedLocalPos;
    /// <summary>
    /// Written by MoveByFullScreen(false) and read back by MoveByFullScreen(true); it is only
    /// written while drawerHiddenByUI is false, so repeated hides keep the first saved value.
    /// </summary>
    protected UIDrawerVisibilityState drawerVisibilitySavedState;
    protected bool drawerHiddenByUI;
    protected UIDrawerVisibilityState drawerVisibilityState;

    // internal logic vars
    protected bool isDragging;
    /// <summary>
    /// Vertical offset between the pointer and the drawer's world position, captured at drag start
    /// so the panel keeps its grip point instead of jumping its pivot to the pointer.
    /// </summary>
    protected float dragStartYPos;

    #region ABSTRACT FUNCTIONS
    // abstract functions
    protected abstract void FindComponents(); // find and save comps
    protected abstract Transform ProvideDrawButtonParent(); // right now we deter moining the paretn of the draw button based on screen space
    protected abstract void Setup(); // setup the drawer, every drawer has a similar base setup, but we will type it out seperately for direct comprehension
    protected abstract void SetVisibilityStates();
    public abstract void CheckElementPositions(); // check what state is closest to our final drag position and draw to it
    public abstract void HideWithAnimationIfVisible(bool instant = false); // used when opening // hides this drawer with an appropriate animation, if visible
    protected abstract float GetDrawerYLerpValue(); // returns a number between 0 and 1 based on how much of the drawer is offscreen ny percentage
    #endregion

    #region STATIC FUNCTIONS
    // static setup
    public static void SetupDrawers(int width, int height, GameplayUI parentScript)
    {
        parentUi = parentScript;
        screenWidth = width;
        screenHeight = height;
    }
    #endregion

    #region SETUP
    /// <summary>
    /// Order matters: FindComponents must assign drawerParent and the other elements before the
    /// draw button is built, and SetButtonArrow can only work once SetupDrawButton has found the
    /// hitbox.
    /// </summary>
    public virtual void SetupMenu()
    {
        drawerHiddenByUI = false;
        FindComponents();
        SetupDrawButton(ProvideDrawButtonParent());
        Setup();
        SetVisibilityStates();
    }
    private void SetupDrawButton(Transform drawButtonParent)
    {
        // The button is tweened on local position with Vector2.down as its offscreen direction;
        // the arrow children and hitbox are looked up by exact name, so a renamed child makes Find
        // return null and setup throws.
        drawButton = new UIDrawerLayoutElement<Vector3>(BaseMenuUI.FindComponent<RectTransform>(drawButtonParent, "UIDrawerButtonX"),
            Prime31.ZestKit.ZestKitExtensions.ZKlocalPositionTo, Vector2.down);
        oneArrow = drawButton.GetBaseElement().Find("ArrowOne").gameObject;
        doubleArrow = drawButton.GetBaseElement().Find("ArrowBoth").gameObject;

        drawButtonHitbox = drawButton.GetBaseElement().Find("ButtonHitbox").GetComponent<RectTransform>();
    }

    protected void SetButtonArrow(bool? up = null)
    {
        // Only Hidden and FullScreen show the single arrow with the enlarged hitbox; every other
        // state, including Free while dragging, shows the double arrow at the button's own size.
        bool showOneArrow = (drawerVisibilityState == UIDrawerVisibilityState.Hidden || drawerVisibilityState == UIDrawerVisibilityState.FullScreen);
        if (showOneArrow)
        {
            // enlarge
            drawButtonHitbox.sizeDelta = new Vector2(drawButton.GetBaseElement().sizeDelta.x * enlargedDrawButtonSize.x, drawButton.GetBaseElement().sizeDelta.y * enlargedDrawButtonSize.y);
            // With no direction given, the arrow is turned 180 degrees when the drawer sits below
            // the stored Hidden y, and left upright otherwise.
            if (up == null)
            {
                if (drawerParent.GetLocalPos().y < drawerStateLocalPos[(int)UIDrawerVisibilityState.Hidden].y)
                {
                    oneArrow.transform.eulerAngles = new Vector3(0, 0, 180);
                }
                else
                {
                    oneArrow.transform.eulerAngles = Vector3.zero;
                }
            }
            else
            {
                // its like this because its smoother on the phone, one millisecond delay
                if ((bool)up)
                {
                    oneArrow.transform.eulerAngles = new Vector3(0, 0, 180);
                }
                else
                {
                    oneArrow.transform.eulerAngles = Vector3.zero;
                }
            }
        }
        else
        {
            // un enlarge
            drawButtonHitbox.sizeDelta = drawButton.GetBaseElement().sizeDelta;
        }
        oneArrow.SetActive(showOneArrow);
        doubleArrow.SetActive(!showOneArrow);
    }
    #endregion

    #region GETTERS
    public UIDrawerLayoutElement<Vector3> GetDrawerParent()
    {
        return drawerParent;
    }
    public Vector3[] GetUIDrawerStateLocalPositions()
    {
        return drawerStateLocalPos;
    }
    public Vector3 GetUIDrawerStateLocalPosition(int index)
    {
        // Indices past the eight stored states give Vector3.zero instead of throwing.
        if (drawerStateLocalPos.Length > index)
        {
            return drawerStateLocalPos[index];
        }
        return Vector3.zero;
    }
    public UIDrawerLayoutElement<Vector3> GetDrawButton()
    {
        return drawButton;
    }
    #endregion

    #region STATE SETTERS
    // set what state the drawer is currently in
    internal void SetDrawerVisibilityState(UIDrawerVisibilityState state)
    {
        drawerVisibilityState = state;
    }
    // return the current state the drawer is in
    internal UIDrawerVisibilityState GetVisibilityState()
    {
        return drawerVisibilityState;
    }
    // sometimes we have to drag between individual values,
    // thus we need to override the inspector values with whatever we want
    internal void SetCustomVisibilityStateValue(float yValue)
    {
        // Only y is kept and x and z are forced to zero; the Free slot then also takes part in the
        // closest-state search with this y.
        drawerStateLocalPos[(int)UIDrawerVisibilityState.Free] = new Vector3(0, yValue, 0);
    }
    #endregion

    #region INPUT
    public virtual void FullHide()
    {
        // Passing false means the end of the tween only marks the element Visible, without running
        // its completion callback.
        drawerParent.TweenTo(drawerStateLocalPos[(int)UIDrawerVisibilityState.Invisible], false);
        drawerVisibilityState = UIDrawerVisibilityState.Invisible;
        // Must follow TweenTo, which switches the objects on; in the other order the contents
        // would stay active while hidden.
        drawerParent.ActivateObjects(false);
    }

    public virtual void MoveByFullScreen(bool show)
    {
        if (show)
        {
            drawerHiddenByUI = false;
            // Restores the saved position with the full completion path, which also runs the
            // element's completion callback.
            drawerParent.TweenTo(drawerStateSavedLocalPos, true);
            drawerVisibilityState = drawerVisibilitySavedState;

        }
        else
        {
            // Keeps a second hide request from overwriting the saved position and state with the
            // Invisible values.
            if (!drawerHiddenByUI)
            {
                drawerHiddenByUI = true;
                drawerStateSavedLocalPos = drawerParent.GetLocalPos();
                drawerVisibilitySavedState = drawerVisibilityState;
                drawerParent.TweenTo(drawerStateLocalPos[(int)UIDrawerVisibilityState.Invisible], false);
                drawerVisibilityState = UIDrawerVisibilityState.Invisible;
            }
        }

    }

    public bool ShouldWeHandleButtonPress()
    {
        return parentUi.GetShouldWeHandleButtonPress();
    }

    // occurs if the draw button is pressed
    public virtual void DrawerButtonClicked()
    {
        if (!ShouldWeHandleButtonPress())
        {
            return;
        }

        // return of we currently ar etweening
        if (drawerParent.IsTweening())
        {
            return;
        }
        // return if we are dragign around
        if (isDragging)
        {
            return;
        }
        ControllerHelper.audioManager.PlayButtonClick();

        // Hidden and FullScreen both open to Quick, Quick closes to Hidden, and any other state,
        // such as Free, snaps to Quick.
        if (drawerVisibilityState == UIDrawerVisibilityState.Hidden || drawerVisibilityState == UIDrawerVisibilityState.FullScreen)
        {
            drawerParent.TweenTo(drawerStateLocalPos[(int)UIDrawerVisibilityState.Quick], true);
            drawerVisibilityState = UIDrawerVisibilityState.Quick;
            SetButtonArrow();
            return;
        }
        if (drawerVisibilityState == UIDrawerVisibilityState.Quick)
        {
            // Hide tweens to the element's own hiddenState captured when it was built, not to the
            // Hidden slot of drawerStateLocalPos.
            drawerParent.Hide();
            drawerVisibilityState = UIDrawerVisibilityState.Hidden;
            SetButtonArrow();
            return;
        }
        // default tween it
        drawerParent.TweenTo(drawerStateLocalPos[(int)UIDrawerVisibilityState.Quick], true);
        drawerVisibilityState = UIDrawerVisibilityState.Quick;
        SetButtonArrow();
    }
    #endregion

    // dragging of the drawers
    #region DRAGGING LOGIC
    public virtual void OnDrawerBeginDrag(BaseEventData eventData)
    {
        // Contents are switched on so they stay visible while the panel is pulled out of a hidden
        // or invisible spot.
        drawerParent.ActivateObjects();
        isDragging = true;
        // Example: a pointer at y 500 and a drawer at y 300 give an offset of 200, so when the
        // pointer reaches 450 OnDrawerDrag places the drawer at 250.
        dragStartYPos = ((PointerEventData)eventData).position.y - drawerParent.GetPos().y;
        // Entering Free makes SetButtonArrow show the double arrow and shrink the hitbox back to
        // the button size.
        drawerVisibilityState = UIDrawerVisibilityState.Free;
        SetButtonArrow();
    }

    public virtual bool OnDrawerDrag(BaseEventData eventData)
    {
        PointerEventData cur = eventData as PointerEventData;

        Vector3 newPosition = new Vector3(drawerParent.GetPos().x, cur.position.y - dragStartYPos, 0);
        // Compared before the new position is written, so the result says whether this step moved
        // the drawer down; x is kept from the current position so the drawer only slides
        // vertically.
        bool directionDown = (newPosition.y < drawerParent.GetPos().y);

        // drag stuff
        drawerParent.GetBaseElement().position = newPosition;
        return directionDown;
    }

    public virtual void OnDrawerEndDrag(BaseEventData eventData)
    {
        // Cleared first so the snap logic and later button clicks no longer see a drag in
        // progress.
        isDragging = false;
        CheckElementPositions();
    }

    // check what state is next
    protected UIDrawerVisibilityState GetClosestStateFromCurrentDragPosition(Vector3 currentDrawerLocalPosition)
    {
        int closestIndex = 0;
        // Only y distances count, and ties keep the earlier index. With y values 0 and -400 at
        // indices 0 and 1 and the drawer at -150, the distances are 150 and 250, so index 0 wins
        // unless another slot is nearer.
        float closest = Mathf.Abs(drawerStateLocalPos[closestIndex].y - currentDrawerLocalPosition.y);
        for (int i = 1; i < 8; ++i)
        {
            float dist = Mathf.Abs(drawerStateLocalPos[i].y - currentDrawerLocalPosition.y);
            if (dist < closest)
            {
                closest = dist;
                closestIndex = i;
            }
        }
        return (UIDrawerVisibilityState)closestIndex;
    }
    #endregion
}
