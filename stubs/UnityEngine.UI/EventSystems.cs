// Stand-in for UnityEngine.EventSystems (Unity UI event system): the event system, event data,
// EventTrigger and the handler interfaces; the host's fingers on UI objects (InputHost) press them, nothing is raycast.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position;
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    /// <summary>The scene's event system: holds the selected object and presses the UI objects the host's fingers are on
    /// (InputHost); nothing is raycast.</summary>
    public class EventSystem : UIBehaviour
    {
        private static EventSystem s_current;
        public static EventSystem current
        {
            get { return s_current != null ? s_current : (s_current = FindObjectOfType<EventSystem>()); }
        }

        public GameObject currentSelectedGameObject { get; private set; }
        public bool alreadySelecting { get; private set; }
        public int pixelDragThreshold = 10;

        protected virtual void OnEnable() { s_current = this; }

        protected virtual void OnDisable() { if (s_current == this) s_current = null; }

        public void SetSelectedGameObject(GameObject selected)
        {
            if (alreadySelecting || currentSelectedGameObject == selected) return;
            alreadySelecting = true;
            GameObject previous = currentSelectedGameObject;
            currentSelectedGameObject = selected;
            if (previous != null)
                foreach (IDeselectHandler h in previous.GetComponents<IDeselectHandler>()) h.OnDeselect(new BaseEventData(this));
            if (selected != null)
                foreach (ISelectHandler h in selected.GetComponents<ISelectHandler>()) h.OnSelect(new BaseEventData(this));
            alreadySelecting = false;
        }

        // A finger the host put on a UI object (InputHost) is over the UI.
        public bool IsPointerOverGameObject(int pointerId) { return InputHost.GetTarget(pointerId) != null; }

        // The fingers on UI objects press them: pointer down when the finger comes, pointer up and click when it goes,
        // each sent to the handlers on the nearest object up the hierarchy that handles it.
        protected virtual void Update()
        {
            if (s_current != this) return;
            foreach (Touch touch in Input.touches)
            {
                GameObject target = InputHost.GetTarget(touch.fingerId);
                if (target == null) continue;
                var data = new PointerEventData(this) { position = touch.position };
                if (touch.phase == TouchPhase.Began)
                {
                    foreach (var h in Handlers<IPointerDownHandler>(target)) h.OnPointerDown(data);
                }
                else if (touch.phase == TouchPhase.Ended)
                {
                    foreach (var h in Handlers<IPointerUpHandler>(target)) h.OnPointerUp(data);
                    foreach (var h in Handlers<IPointerClickHandler>(target)) h.OnPointerClick(data);
                }
            }
        }

        // The handlers of the nearest object up the hierarchy that has any.
        static List<T> Handlers<T>(GameObject target) where T : class
        {
            var handlers = new List<T>();
            for (Transform t = target.transform; t != null && handlers.Count == 0; t = t.parent)
                foreach (Component c in t.GetComponents<Component>())
                    if (c is T handler && (!(c is Behaviour b) || b.isActiveAndEnabled)) handlers.Add(handler);
            return handlers;
        }

        // Under a host's finger at the position (InputHost) lies the UI object it is on, what that lies on (its parents)
        // and what is drawn behind it there (the siblings before it, and before each parent); nothing is drawn, so
        // nothing else is hit.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            GameObject target = null;
            foreach (Touch touch in Input.touches)
                if (touch.position == eventData.position) target = InputHost.GetTarget(touch.fingerId);
            for (Transform t = target != null ? target.transform : null; t != null; t = t.parent)
            {
                raycastResults.Add(new RaycastResult { gameObject = t.gameObject });
                if (t.parent == null) break;
                for (int i = t.GetSiblingIndex() - 1; i >= 0; i--)
                    raycastResults.Add(new RaycastResult { gameObject = t.parent.GetChild(i).gameObject });
            }
        }
    }

    public enum EventTriggerType
    {
        PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll,
        UpdateSelected, Select, Deselect, Move, InitializePotentialDrag, BeginDrag, EndDrag, Submit, Cancel
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

    /// <summary>Holds entries (event type + callback); each On* handler runs the entries of its type.</summary>
    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler,
        IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        private List<Entry> m_Delegates;
        public List<Entry> triggers
        {
            get { return m_Delegates ?? (m_Delegates = new List<Entry>()); }
            set { m_Delegates = value; }
        }

        private void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry entry in triggers.ToArray())
                if (entry.eventID == id && entry.callback != null) entry.callback.Invoke(eventData);
        }

        public virtual void OnPointerDown(PointerEventData eventData) { Execute(EventTriggerType.PointerDown, eventData); }
        public virtual void OnPointerUp(PointerEventData eventData) { Execute(EventTriggerType.PointerUp, eventData); }
        public virtual void OnPointerClick(PointerEventData eventData) { Execute(EventTriggerType.PointerClick, eventData); }
        public virtual void OnBeginDrag(PointerEventData eventData) { Execute(EventTriggerType.BeginDrag, eventData); }
        public virtual void OnDrag(PointerEventData eventData) { Execute(EventTriggerType.Drag, eventData); }
        public virtual void OnEndDrag(PointerEventData eventData) { Execute(EventTriggerType.EndDrag, eventData); }
    }
}
