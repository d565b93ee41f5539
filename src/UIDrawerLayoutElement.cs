/*
 * Wraps a RectTransform and animates either its local position or its size, depending on whether T
 * is Vector3 or Vector2, through a ZestKit tween function supplied at construction. The value the
 * element holds when it is constructed becomes its hidden value. Show targets that value moved
 * along the offscreen direction by the element's height, Hide returns to it, and TweenTo goes to
 * any given value. One tracked tween, plus tweenState and visible, describe what the element is
 * doing. ActivateObjects switches the listed objects and the element's own components on or off as
 * it shows and hides.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31.ZestKit;

public class UIDrawerLayoutElement<T> where T : struct
{
    /// <summary>
    /// Same shape as ZestKit's extension helpers such as ZKlocalPositionTo, so those can be passed
    /// in directly.
    /// </summary>
    public delegate ITween<T> TweenFunction(RectTransform targetElement, T targetValue, float duration);

    protected readonly float tweenDuration = 0.25f;     // how long we take to tween to a layout state

    protected RectTransform element;                    // base transform
    protected bool visible;                             // visibility state
    protected ITween<T> tween;                          // active zestkit tween
    /// <summary>
    /// Set to Tweening whenever a tween starts; only the completion handlers or an instant hide
    /// change it to Hidden or Visible.
    /// </summary>
    private MenuTweenState tweenState;                  // what kind of state we find ourselves in
    private T currentTargetValue;                       // the current value we want the tween to reach
    /// <summary>
    /// Captured from the element's value in the constructor, so the element must already sit in its
    /// offscreen spot when wrapped, or SetHiddenStateToCurrent must be called afterwards.
    /// </summary>
    protected T hiddenState;                            // the value indicating we are offscreen
    /// <summary>
    /// Axis along which Show offsets from hiddenState; GetOffset also uses its components as
    /// per-axis weights.
    /// </summary>
    private Vector2 direction;                          // direction of our offscreen state
    TweenFunction tweenFunction;                        // function used for tweening the layout state
    protected System.Action onTweenCompleteCallback;     // delegate for adding additional logic to the complete functions

    private List<GameObject> toggledObjects;
    private List<System.Type> toggledOwnComponentsObjects;

    #region SETUP
    public UIDrawerLayoutElement(RectTransform element, TweenFunction tweenFunction, Vector2 direction)
    {
        // init objects
        this.tweenState = MenuTweenState.Hidden;
        this.element = element;

        // save hidden value
        hiddenState = GetTweenStateValues();

        // save the direction this is moving towards
        this.direction = direction;

        // save the tween function
        this.tweenFunction = new TweenFunction(tweenFunction);
    }
    // adds component types to our toggle list, which will be toggled by the activate function
    public void SetOwnComponentsToToggle(params System.Type[] componentTypes)
    {
        // Each call replaces the earlier list instead of adding to it.
        toggledOwnComponentsObjects = new List<System.Type>();
        toggledOwnComponentsObjects.Clear();
        foreach (System.Type c in componentTypes)
        {
            toggledOwnComponentsObjects.Add(c);
        }
    }

    // adds game objects to our toggle list, which will be toggled by the activate function
    public void SetObjectsToToggle(params string[] exactObjectNames)
    {
        // Names are looked up under the element itself; each call replaces the previous list.
        toggledObjects = new List<GameObject>();
        toggledObjects.Clear();
        foreach (string s in exactObjectNames)
        {
            toggledObjects.Add(BaseMenuUI.FindGameObject(element, s));
        }
    }
    // if we pass in another parent to search from use this function instead
    public void SetObjectsToToggle(Transform otherParent, params string[] exactObjectNames)
    {
        toggledObjects = new List<GameObject>();
        toggledObjects.Clear();
        foreach (string s in exactObjectNames)
        {
            toggledObjects.Add(BaseMenuUI.FindGameObject(otherParent, s));
        }
    }
    #endregion

    #region OBJECT ACTIVATION
    // sets all objects to be active or unactive
    public virtual void ActivateObjects(bool activate = true)
    {
        // visible follows the request even when nothing is listed to toggle.
        visible = activate;
        // activate our own things
        if (toggledOwnComponentsObjects != null)
        {
            foreach (System.Type t in toggledOwnComponentsObjects)
            {
                // Every component of the listed type on the element's own GameObject has its
                // enabled flag set, so several components of one type all follow.
                foreach (Component c in element.gameObject.GetComponents(t))
                {
                    (c as MonoBehaviour).enabled = activate;
                }
            }
        }

        // activate the toggled objects
        if (toggledObjects != null)
        {
            foreach (GameObject go in toggledObjects)
            {
                go.SetActive(activate);
            }
        }
    }
    #endregion

    #region TWEENS & STATES
    // get the current tween state
    public MenuTweenState GetTweenState()
    {
        return tweenState;
    }

    // set a callback function to fire once the tweenstate is changed
    public void SetOnTweenCompleteCallback(System.Action onTweenComplete)
    {
        onTweenCompleteCallback = onTweenComplete;
    }
    #endregion

    #region GETTERS

    // get the transform which holds our layout element
    public RectTransform GetBaseElement()
    {
        return element;
    }

    // get the height for the layout element from our baseElement
    public float GetHeight()
    {
        return BaseMenuUI.GetHeightInPixels(element);
    }

    // get the local position
    public Vector3 GetLocalPos()
    {
        return element.localPosition;
    }

    // get the world position
    public Vector3 GetPos()
    {
        return element.position;
    }

    // get the scale
    public Vector3 GetLocalScale()
    {
        return element.localScale;
    }

    // is the element visible?
    internal bool IsVisible()
    {
        // An element in the middle of a tween reports not visible, even though Show or TweenTo has
        // already set visible to true.
        return visible && !(tweenState == MenuTweenState.Tweening);
    }

    public float GetOffset()
    {
        // Each axis of the local position is weighted by direction, then the vector length is
        // taken and scaled by inventoryScale over the element's y scale. With direction (0, -1),
        // local position (30, -120) and a y scale equal to inventoryScale, the result is 120.
        return ((new Vector3(this.element.localPosition.x * direction.x, this.element.localPosition.y * direction.y, 0).magnitude) * (InventoryControl.inventoryScale / element.localScale.y));
    }

    // set the hidden state to the current layout state
    public virtual void SetHiddenStateToCurrent()
    {
        // Needed once layout has moved the element; otherwise the constructor snapshot stays the
        // hide target.
        hiddenState = GetTweenStateValues();
    }

    // Cast the correct state value from the element over to the hiddenstate value
    public T GetTweenStateValues()
    {
        // Vector2 elements are driven through sizeDelta, and any other T through localPosition.
        if (typeof(T) == typeof(Vector2))
        {
            return CastToT((element).sizeDelta);
        }
        else
        {
            return CastToT((element).localPosition);
        }
    }
    T CastToT(Vector2 vec2)
    {
        // Convert.ChangeType returns the boxed vector unchanged when it already has type T, which
        // is how the struct reaches T without a compile-time conversion.
        return (T)System.Convert.ChangeType(vec2, typeof(T));
    }
    T CastToT(Vector3 vec3)
    {
        return (T)System.Convert.ChangeType(vec3, typeof(T));
    }
    #endregion

    #region TWEENING

    // sets the current layout value to the tweentarget value
    void SetToTargetValue()
    {
        if (typeof(T) == typeof(Vector2))
        {
            element.sizeDelta = (Vector2)System.Convert.ChangeType(currentTargetValue, typeof(Vector2));
        }
        else
        {
            element.localPosition = (Vector3)System.Convert.ChangeType(currentTargetValue, typeof(Vector3));
        }
    }
    T AddToDirection(float addition, T startPoint)
    {
        // In the Vector3 case the offset gets a zero z. Example: hidden (0, -500, 0), direction
        // (0, -1) and height 200 give (0, -700, 0). Types other than Vector2 and Vector3 get
        // startPoint back unchanged.
        Vector2 val = direction * addition;
        if (typeof(T) == typeof(Vector2))
        {
            Vector2 temp = (Vector2)System.Convert.ChangeType(startPoint, typeof(Vector2));
            temp += val;
            return CastToT(temp);
        }
        else if (typeof(T) == typeof(Vector3))
        {
            Vector3 temp = (Vector3)System.Convert.ChangeType(startPoint, typeof(Vector3));
            Vector3 dir = new Vector3(val.x, val.y, 0);
            return CastToT((dir) + temp);
        }
        return startPoint;
    }
    // toggle the visibility of the layout element
    public bool ToggleVisibility(bool forceClose = false)
    {
        // toggle visibility
        if (forceClose)
        {
            // forceClose always ends hidden, whatever visible was before.
            visible = false;
        }
        else
        {
            visible = !visible;
        }

        // hide or show?
        if (visible)
        {
            Show();
        }
        else
        {
            Hide();
        }

        return visible;
    }

    // hide the element if the tweening if finished
    void OnHideComplete()
    {
        visible = false;
        ActivateObjects(false);
        tweenState = MenuTweenState.Hidden;
        // Unlike OnShowComplete, this runs the completion callback itself; after a show, the
        // caller's handler runs the callback instead.
        OnTweenComplete();
    }

    // show the element if the tweening is finished
    void OnShowComplete()
    {
        ActivateObjects();
        visible = true;
        tweenState = MenuTweenState.Visible;
    }

    // use the optional tween complete action
    protected virtual void OnTweenComplete()
    {
        if (onTweenCompleteCallback != null)
        {
            onTweenCompleteCallback();
        }
    }

    // sets up a hiding tween which is done through zestKit
    public virtual void Hide(bool instant = false)
    {
        // A running tween is stopped without completing, so its handler does not fire afterwards.
        if (tween != null && tween.isRunning())
        {
            tween.stop();
        }

        // Recorded for SetToTargetValue, which the instant path uses to jump straight to the
        // hidden value.
        currentTargetValue = hiddenState;

        if (!instant)
        {
            // The handler reads the element back from the tween's context, which is set below,
            // instead of closing over it.
            System.Action<ITween<T>> hide = (tweenLambda) =>
            {
                ((UIDrawerLayoutElement<T>)tweenLambda.context).OnHideComplete();
            };

            tween = tweenFunction(element, hiddenState, tweenDuration).setContext(this).setCompletionHandler(hide);
            tween.start();
            tweenState = MenuTweenState.Tweening;
        }
        else
        {
            SetToTargetValue();
            // On the instant path the completion work, including the callback, runs before Hide
            // returns, and tweenState ends at Hidden.
            OnHideComplete();
        }
    }

    // sets up a tween from the hidden value to the current value of the element which is done through zestKit
    public virtual void Show()
    {
        if (tween != null)
        {
            // A running tween is stopped first so it does not keep driving the same property
            // against the new one.
            if (tweenState == MenuTweenState.Tweening)
            {
                tween.stop(true);
            }
        }

        System.Action<ITween<T>> show = (tweenLambda) =>
        {
            UIDrawerLayoutElement<T> le = (UIDrawerLayoutElement<T>)tweenLambda.context;

            le.OnShowComplete();
            le.OnTweenComplete();
        };

        // targetPos
        currentTargetValue = AddToDirection(GetHeight(), hiddenState);

        // tween
        tween = tweenFunction(element, currentTargetValue, tweenDuration).setContext(this).setCompletionHandler(show);
        tween.start();
        // Objects are switched on at the start so they can be seen sliding in; tweenState stays
        // Tweening until the handler sets Visible.
        ActivateObjects();
        visible = true;
        tweenState = MenuTweenState.Tweening;
    }

    // sets up a tween to the given target value which is done through zestKit
    public virtual void TweenTo(T targetValue, bool callOnComplete = true, bool doInstant = false)
    {
        // The element is activated up front in both modes, even when the target is an offscreen
        // spot.
        ActivateObjects();
        visible = true;
        if (tween != null)
        {
            if (tweenState == MenuTweenState.Tweening)
            {
                tween.stop(true);
            }
        }

        currentTargetValue = targetValue;


        // used for our drawer
        if (callOnComplete)
        {
            System.Action<ITween<T>> complete = (tweenLambda) =>
            {
                UIDrawerLayoutElement<T> le = (UIDrawerLayoutElement<T>)tweenLambda.context;
                le.OnShowComplete();
                le.OnTweenComplete();
            };
            tween = tweenFunction(element, currentTargetValue, tweenDuration).setContext(this).setCompletionHandler(complete);
        }
        // otherwise we want to just add stuff without actually changing the state for the inventory functionality
        else
        {
            System.Action<ITween<T>> show = (tweenLambda) =>
            {
                UIDrawerLayoutElement<T> le = (UIDrawerLayoutElement<T>)tweenLambda.context;
                le.tweenState = MenuTweenState.Visible;
            };
            tween = tweenFunction(element, currentTargetValue, tweenDuration).setContext(this).setCompletionHandler(show);
        }
        tween.start();

        if(doInstant)
        {
            // Advances the new tween to its full duration at once, so the element lands on the
            // target straight away.
            tween.jumpToElapsedTime(tweenDuration);
        }

        tweenState = MenuTweenState.Tweening;
    }

    // check if the element is currently tweening
    // ideally we will only need one tween at a time, for now
    internal bool IsTweening()
    {
        // UIDrawer reads this to ignore button clicks while a move is under way.
        return (tweenState == MenuTweenState.Tweening);
    }

    // stop any currently running tweens
    public void StopTweens()
    {
        // Only a running tween is stopped; tweenState is left untouched here.
        if (tween != null && tween.isRunning())
        {
            tween.stop(true);
        }
    }
    #endregion
}
