/*
 * Drives a press-and-hold indicator: a progress ring on this object's Image and a child circle
 * grow and fill while the pointer stays down, then spin once the hold time is reached. A caller
 * starts a gesture with Triggered(true) and ends it with Triggered(false), and Update advances the
 * state every frame in between. Holding becomes Highlighting when the timer reaches
 * tapAndHoldThreshold, and movement past a threshold or a second touch drops it back to Scrolling.
 * Init must run first, because it finds the Image components the other methods use.
 */
using System;
using UnityEngine;
using UnityEngine.UI;



    public class TapAndHoldGesture : MonoBehaviour
    {
        public float tapAndHoldThreshold = 0.6f;
        public float scrollThreshold = 25f;
        public float rotationSpeed = 100f;
        public float minShowTime = 0.4f;

        Image circle;
        Image progressRing;
        Vector2 lastInputPos = Vector2.zero;

        /// <summary>
        /// Static, so every instance shares it and each Init recomputes it. For example, a menu
        /// scale factor of 1 and a dpiFactorRaw of 2 give (1, 1).
        /// </summary>
        static Vector2 maxScale = Vector2.zero;
        float tapAndHoldTimer = 0f;

        bool wasCanceledByMovement = false;
        bool wasTriggered = false;
        bool allowMovement = false;
        bool activated = false;
        /// <summary>
        /// Null means no extra offset check: CheckAllowedMovementOffset returns early, and Update
        /// skips the instant trigger while highlighting.
        /// </summary>
        float? allowedMovementOffset = null;

        GameObject caller;
        Action instantTriggerAction;

        /// <summary>
        /// Selected has the same value as Scrolling, so the two cannot be told apart. Update's
        /// state &lt; Holding test matches Unknown and Scrolling.
        /// </summary>
        public enum GestureState { Unknown, Scrolling, Holding, Highlighting, Selected = Scrolling }
        GestureState state = GestureState.Unknown;

        private void FindOwnComponents()
        {
            progressRing = GetComponent<Image>();
            circle = gameObject.transform.FindChild("Circle").GetComponent<Image>();
        }

        public void Init()
        {
            FindOwnComponents();
            maxScale = Vector2.one * BaseMenuUI.globalScaleFactorForMenus * (BaseMenuUI.dpiFactorRaw / 2);
            progressRing.rectTransform.localScale = Vector2.one * BaseMenuUI.globalHiddenScale;
            circle.rectTransform.localScale = Vector2.one * BaseMenuUI.globalHiddenScale;

            // The pixel distance that cancels a hold grows with the menu scale and the screen
            // density.
            scrollThreshold *= BaseMenuUI.globalScaleFactorForMenus * BaseMenuUI.dpiFactorRaw;

            wasCanceledByMovement = false;
            wasTriggered = false;
            allowMovement = false;
            allowedMovementOffset = null;

            caller = null;
            instantTriggerAction = null;

            Activate(false);
        }
        private void Activate(bool activate)
        {
            progressRing.enabled = activate;
            circle.gameObject.SetActive(activate);
            activated = activate;
        }

        /// <summary>
        /// direction scales the time step: 1 while holding, and -2 to shrink back twice as fast
        /// after a reset. Nothing shows for the first minShowTime seconds. With the defaults 0.4
        /// and 0.6, a timer of 0.45 gives 0.25, so the ring is at 83% of maxScale and the circle at
        /// about 0.42. A timer of 0.5 gives 0.5, so the ring is at full size and the circle at
        /// about 0.83.
        /// </summary>
        private void Animate(float direction)
        {
            tapAndHoldTimer += Time.deltaTime * direction;
            float trueRingValue = 0f;
            if (tapAndHoldTimer > minShowTime)
            {
                trueRingValue = (tapAndHoldTimer - minShowTime) / (tapAndHoldThreshold - minShowTime);
            }
            progressRing.fillAmount = trueRingValue;
            if (trueRingValue < 0.3f)
            {
                progressRing.rectTransform.localScale = maxScale * (trueRingValue / 0.3f);
                circle.rectTransform.localScale = Vector3.one * (trueRingValue / 0.6f);
            }
            else if (trueRingValue < 0.6f)
            {
                progressRing.rectTransform.localScale = maxScale;
                circle.rectTransform.localScale = Vector3.one * (trueRingValue / 0.6f);
            }
            else
            {
                progressRing.rectTransform.localScale = maxScale;
                circle.rectTransform.localScale = Vector3.one;

            }
        }
        internal bool CheckTapAndHold()
        {
            Animate(1f);
            return tapAndHoldTimer >= tapAndHoldThreshold;
        }

        /// <summary>
        /// Runs while Holding. It measures from the press point, not from the previous frame, so
        /// the hold cancels once total drift passes scrollThreshold. With allowMovement set, the
        /// gesture still resets but is not reported as canceled by movement.
        /// </summary>
        internal void CheckVelocityTreshold()
        {
            float distance = Vector2.Distance(lastInputPos, Input.mousePosition);
            if (distance > scrollThreshold)
            {
                if (!allowMovement)
                    wasCanceledByMovement = true;
                Reset();
            }
        }

        internal void CheckAllowedMovementOffset()
        {
            if (!allowedMovementOffset.HasValue)
            {
                return;
            }
            float distance = Vector2.Distance(lastInputPos, Input.mousePosition);
            if (distance > allowedMovementOffset.Value)
            {
                if (!allowMovement)
                    wasCanceledByMovement = true;
                Reset();
            }
        }

        internal bool WasCanceledByMovement()
        {
            return wasCanceledByMovement;
        }

        /// <summary>
        /// Read-and-clear: it reports each trigger only once.
        /// </summary>
        internal bool WasTriggered()
        {
            bool toReturn = wasTriggered;
            if (wasTriggered)
                wasTriggered = false;
            return toReturn;
        }

        internal GestureState GetState()
        {
            return state;
        }

        /// <summary>
        /// Only the object passed as caller to the last Triggered(true) sees the real state; any
        /// other object gets Unknown.
        /// </summary>
        internal GestureState GetMyState(GameObject queryingObject)
        {
            if (caller == queryingObject)
                return state;
            else
                return GestureState.Unknown;
        }

        private void UpdateState()
        {
            if (state == GestureState.Holding)
            {
                if (allowMovement)
                    transform.position = Input.mousePosition;
                // Moving the indicator to the end of its parent's child list makes it draw above
                // its siblings.
                transform.SetAsLastSibling();
                if (CheckTapAndHold())
                {
                    state = GestureState.Highlighting;
                }
            }
            else if (state == GestureState.Highlighting)
            {
                if (allowMovement)
                    transform.position = Input.mousePosition;
                progressRing.rectTransform.Rotate(Vector3.forward, rotationSpeed * Time.deltaTime);
            }

            else if (Input.GetMouseButtonDown(0))
            {
                wasCanceledByMovement = false;
            }
        }

        internal bool Triggered(bool pointerDown, bool allowMovement = false, GameObject caller = null, float? allowedMovementOffset = null, Action instantTriggerAction=null)
        {
            if (pointerDown)
            {
                this.caller = caller;
                this.instantTriggerAction = instantTriggerAction;

                Activate(true);
                transform.position = Input.mousePosition;
                lastInputPos = transform.position;
                this.allowMovement = allowMovement;
                // Divides by the same factors that Init multiplies into scrollThreshold; a null
                // argument stays null.
                this.allowedMovementOffset = allowedMovementOffset / BaseMenuUI.globalScaleFactorForMenus / BaseMenuUI.dpiFactorRaw;
                wasCanceledByMovement = false;
                wasTriggered = false;
                // tapAndHoldTimer is not reset here, so a press during the shrink-back resumes
                // from the time that is left.
                state = GestureState.Holding;
                return false;
            }
            else
            {
                if (state == GestureState.Highlighting)
                {
                    Reset();
                    // Set after Reset, because Reset clears wasTriggered.
                    wasTriggered = true;
                    return true;
                }
                else
                {
                    Reset();
                    return false;
                }
            }
        }

        /// <summary>
        /// Leaves the indicator visible: Update then shrinks it with Animate(-2) and deactivates it
        /// once the timer reaches zero.
        /// </summary>
        private void Reset()
        {
            progressRing.rectTransform.localRotation = Quaternion.Euler(Vector3.zero);
            state = GestureState.Scrolling;
            allowMovement = false;
            wasTriggered = false;
        }
        void Update()
        {
            UpdateState();
            if (!activated)
                return;

            if (state < GestureState.Holding)
            {
                if (tapAndHoldTimer > 0f)
                {
                    Animate(-2f);
                }
                else
                {
                    tapAndHoldTimer = 0f;
                    Activate(false);
                }
            }

            else if (state == GestureState.Highlighting)
            {
                if (allowedMovementOffset == null)
                    return;
                CheckAllowedMovementOffset();
                // State is checked again because CheckAllowedMovementOffset may have reset it. The
                // action fires on the first frame of Highlighting, before the pointer is released.
                if (instantTriggerAction != null && state == GestureState.Highlighting)
                {
                    Reset();
                    wasTriggered = true;
                    instantTriggerAction();
                }
            }

            else
            {
                // A second touch cancels the hold without marking it as a movement cancel.
                if (Input.touchCount > 1)
                {
                    Reset();
                    return;
                }
                wasTriggered = false;
                CheckVelocityTreshold();
            }


        }
    }
