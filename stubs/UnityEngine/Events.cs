// Stand-in for UnityEngine.Events (UnityAction, UnityEvent) and UnityEngine.EventSystems (the
// pointer handler interfaces, event data and EventTrigger). The player's press/release reach
// them through Stubs.Runtime.PointerDown/PointerUp; each listener's exception is caught and
// recorded like any game exception.
using System.Collections.Generic;
using Stubs;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            calls.Add(call);
        }

        /// <summary>
        /// This is internal here, so game code cannot raise the event itself; Unity's
        /// UnityEvent.Invoke is public.
        /// </summary>
        internal void Invoke()
        {
            foreach (var call in calls.ToArray()) Runtime.Guard(() => call());
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            calls.Add(call);
        }

        internal void Invoke(T0 arg0)
        {
            foreach (var call in calls.ToArray()) Runtime.Guard(() => call(arg0));
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }

    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    /// <summary>
    /// Only pointer down and up exist here; Unity's EventTriggerType also covers enter, exit,
    /// click, drag, drop, scroll, select and other events.
    /// </summary>
    public enum EventTriggerType
    {
        PointerDown,
        PointerUp
    }

    /// <summary>Passes pointer down/up to its entries of that type, in list order.</summary>
    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        readonly List<Entry> entries = new List<Entry>();

        public List<Entry> triggers { get { return entries; } }

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (var e in entries.ToArray())
            {
                if (e.eventID == id && e.callback != null) e.callback.Invoke(eventData);
            }
        }

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            Execute(EventTriggerType.PointerDown, eventData);
        }

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            Execute(EventTriggerType.PointerUp, eventData);
        }
    }
}
