// Plain stand-in of the Unity engine (not Unity's code): UnityEvent, CanvasGroup and the UI
// components. Nothing is drawn; a click is the handler call that the event system would make.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        protected readonly List<Delegate> _listeners = new List<Delegate>();

        public void RemoveAllListeners()
        {
            // Unlike Unity, which removes only runtime listeners and keeps persistent ones, this
            // stub also clears those added through AddVoidListener.
            _listeners.Clear();
        }

        // A method without parameters wired to an event that passes one, as the inspector allows.
        internal void AddVoidListener(UnityAction call)
        {
            _listeners.Add(call);
        }

        // Instantiate points listeners that target objects inside the prefab at their clones.
        internal UnityEventBase CloneRemapped(Dictionary<Object, Object> map)
        {
            UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (Delegate listener in _listeners)
            {
                Object target = listener.Target as Object;
                Object mapped;
                if (!ReferenceEquals(target, null) && map.TryGetValue(target, out mapped))
                {
                    copy._listeners.Add(Delegate.CreateDelegate(listener.GetType(), mapped, listener.Method));
                }
                else
                {
                    copy._listeners.Add(listener);
                }
            }
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            _listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (Delegate listener in _listeners.ToArray())
            {
                ((UnityAction)listener)();
            }
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            _listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate listener in _listeners.ToArray())
            {
                UnityAction<T0> call = listener as UnityAction<T0>;
                if (call != null)
                {
                    call(arg0);
                }
                else
                {
                    ((UnityAction)listener)();
                }
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
    }
}

namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple
        }

        public Sprite sprite;
        public Type type;
        public bool preserveAspect;
        public float fillAmount = 1f;
    }

    public class Text : MaskableGraphic
    {
        public string text = string.Empty;
        public Font font;
        public TextAnchor alignment;
    }

    public class Shadow : Behaviour
    {
        public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
    }

    public class Outline : Shadow
    {
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;

        // Whether the event system would pass a click to this control: it must be shown,
        // enabled and interactable, under canvas groups that let clicks through.
        public bool IsClickable()
        {
            if (!isActiveAndEnabled || !interactable)
            {
                return false;
            }
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && (!group.interactable || !group.blocksRaycasts))
                {
                    return false;
                }
            }
            return true;
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool _isOn;

        public ToggleEvent onValueChanged = new ToggleEvent();
        public ToggleGroup group;

        // Setting isOn fires onValueChanged, as in Unity; a toggle group turns the others off first.
        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn == value)
                {
                    return;
                }
                // Unlike Unity, this stub has no allowSwitchOff. Unity keeps the last toggle of a
                // group on when switching off is not allowed; here turning it off always succeeds.
                _isOn = value;
                if (group != null && value)
                {
                    group.NotifyToggleOn(this);
                }
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ToggleGroup : Behaviour
    {
        private readonly List<Toggle> _toggles = new List<Toggle>();

        public void RegisterToggle(Toggle toggle)
        {
            // Unlike Unity, which skips a toggle that is already registered, this stub adds
            // duplicates.
            _toggles.Add(toggle);
            toggle.group = this;
        }

        /// <summary>
        /// Unity throws an ArgumentException for a toggle that is not in the group; this stub has
        /// no such check.
        /// </summary>
        public void NotifyToggleOn(Toggle on)
        {
            foreach (Toggle toggle in _toggles)
            {
                if (toggle != on)
                {
                    toggle.isOn = false;
                }
            }
        }
    }

    public class InputField : Selectable
    {
        public string text = string.Empty;
    }
}
