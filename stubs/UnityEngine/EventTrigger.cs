// Plain stand-in of the Unity engine (not Unity's code): pointer events on scene objects. An
// EventTrigger holds entries (event type, callback) that the scene wires to the handlers the
// scripts name; the host's Tap sends pointer down, up and click to the tapped object, as the
// event system does for a touch that the raycaster put on it.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        // The object that received the press.
        public GameObject pointerPress;

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }

    public enum EventTriggerType
    {
        PointerDown = 2,
        PointerUp = 3,
        PointerClick = 4
    }

    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();

            // Instantiate gives the clone its own entries, with listeners inside the prefab
            // pointed at their clones.
            internal Entry CloneRemapped(Dictionary<Object, Object> map)
            {
                Entry copy = new Entry();
                copy.eventID = eventID;
                copy.callback = (TriggerEvent)RemapValue(callback, map);
                return copy;
            }
        }

        private List<Entry> m_Delegates;

        public List<Entry> triggers
        {
            get
            {
                if (m_Delegates == null)
                {
                    m_Delegates = new List<Entry>();
                }
                return m_Delegates;
            }
            set { m_Delegates = value; }
        }

        private void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry entry in triggers.ToArray())
            {
                if (entry.eventID == id && entry.callback != null)
                {
                    entry.callback.Invoke(eventData);
                }
            }
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            Execute(EventTriggerType.PointerDown, eventData);
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            Execute(EventTriggerType.PointerUp, eventData);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            Execute(EventTriggerType.PointerClick, eventData);
        }

        private static object RemapValue(object value, Dictionary<Object, Object> map)
        {
            return Object.RemapValue(value, map);
        }
    }
}

namespace UnityEngine.StandIn
{
    public static partial class Host
    {
        // A tap on a scene object, as the event system makes it when its raycaster hits the object:
        // pointer down, up and click, each to the nearest object from the tapped one up through its
        // parents that has an active and enabled handler for it. False when the object isn't
        // shown or nothing handled the tap.
        public static bool Tap(GameObject target)
        {
            if (target == null || !target.activeInHierarchy)
            {
                return false;
            }
            PointerEventData eventData = new PointerEventData(null);
            bool handled = false;
            eventData.pointerPress = ExecuteUpward<IPointerDownHandler>(target, h => h.OnPointerDown(eventData));
            handled |= eventData.pointerPress != null;
            if (eventData.pointerPress == null)
            {
                eventData.pointerPress = HandlerUpward<IPointerClickHandler>(target);
            }
            handled |= ExecuteUpward<IPointerUpHandler>(target, h => h.OnPointerUp(eventData)) != null;
            handled |= ExecuteUpward<IPointerClickHandler>(target, h => h.OnPointerClick(eventData)) != null;
            return handled;
        }

        // Wires a method without parameters to an event that passes one (an EventTrigger's
        // callback), as the inspector does for such a method.
        public static void AddVoidListener<T0>(UnityEvent<T0> unityEvent, UnityAction call)
        {
            unityEvent.AddVoidListener(call);
        }

        private static GameObject HandlerUpward<T>(GameObject target) where T : class, IEventSystemHandler
        {
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                if (Handlers<T>(t.gameObject).Count > 0)
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        private static GameObject ExecuteUpward<T>(GameObject target, Action<T> call) where T : class, IEventSystemHandler
        {
            GameObject handler = HandlerUpward<T>(target);
            if (handler != null)
            {
                foreach (T component in Handlers<T>(handler))
                {
                    call(component);
                }
            }
            return handler;
        }

        private static List<T> Handlers<T>(GameObject go) where T : class, IEventSystemHandler
        {
            List<T> result = new List<T>();
            foreach (Component component in go.GetComponents<Component>())
            {
                T handler = component as T;
                Behaviour behaviour = component as Behaviour;
                if (handler != null && (behaviour == null || behaviour.isActiveAndEnabled))
                {
                    result.Add(handler);
                }
            }
            return result;
        }
    }
}
