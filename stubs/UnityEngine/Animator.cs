// Plain stand-in of the Unity engine (not Unity's code): Animator with parameters and a state
// machine that the host builds (StandIn.AnimatorStates). A state plays a clip with a length,
// float curves on a component's field or property, and events that call a method by name on
// the GameObject's behaviours, as Unity's animation events do.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }

        public float Evaluate(float time)
        {
            if (keys.Length == 0)
            {
                return 0f;
            }
            if (time <= keys[0].time)
            {
                return keys[0].value;
            }
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    float span = keys[i].time - keys[i - 1].time;
                    float t = span <= 0f ? 1f : (time - keys[i - 1].time) / span;
                    // Keys are joined by straight lines; Unity interpolates with each key's
                    // tangents, and a Keyframe built from time and value alone has flat ones, so
                    // only AnimationCurve.Linear curves give the same values.
                    return Mathf.Lerp(keys[i - 1].value, keys[i].value, t);
                }
            }
            return keys[keys.Length - 1].value;
        }
    }

    public sealed class AnimationEvent
    {
        public float time;
        public string functionName;
        public int intParameter;
        public string stringParameter;
    }

    public sealed class AnimationClip : Object
    {
        internal class Curve
        {
            public string path;
            public Type type;
            public string property;
            public AnimationCurve curve;
        }

        internal readonly List<Curve> curves = new List<Curve>();
        internal readonly List<AnimationEvent> events = new List<AnimationEvent>();

        public float length;

        /// <summary>
        /// A second call for the same path, type and property adds another curve, applied after the
        /// first, where Unity replaces the existing curve.
        /// </summary>
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            Curve entry = new Curve();
            entry.path = relativePath;
            entry.type = type;
            entry.property = propertyName;
            entry.curve = curve;
            curves.Add(entry);
            foreach (Keyframe key in curve.keys)
            {
                length = Mathf.Max(length, key.time);
            }
        }

        public void AddEvent(AnimationEvent evt)
        {
            events.Add(evt);
            length = Mathf.Max(length, evt.time);
        }
    }

    /// <summary>
    /// Unity's AnimatePhysics mode (1) is missing, so only normal and unscaled time exist here.
    /// </summary>
    public enum AnimatorUpdateMode
    {
        Normal = 0,
        UnscaledTime = 2
    }

    public class Animator : Behaviour
    {
        /// <summary>
        /// Bools, ints and floats share one table by name, and any name is accepted; Unity keeps
        /// typed parameters declared on the controller and warns on an unknown name.
        /// </summary>
        private Dictionary<string, float> _values = new Dictionary<string, float>();
        private HashSet<string> _triggers = new HashSet<string>();
        private AnimatorStates.State _state;
        private float _stateTime;

        public float speed = 1f;
        public RuntimeAnimatorController runtimeAnimatorController;
        // UnscaledTime plays on while the game is paused (Time.timeScale 0), as a pause menu's does.
        public AnimatorUpdateMode updateMode;

        internal override void OnCloned()
        {
            _values = new Dictionary<string, float>(_values);
            _triggers = new HashSet<string>(_triggers);
            _state = null;
            _stateTime = 0f;
        }

        public string currentStateName { get { return _state == null ? null : _state.name; } }

        public void SetTrigger(string name)
        {
            _triggers.Add(name);
        }

        public void ResetTrigger(string name)
        {
            _triggers.Remove(name);
        }

        public void SetBool(string name, bool value)
        {
            _values[name] = value ? 1f : 0f;
        }

        public bool GetBool(string name)
        {
            return GetFloat(name) != 0f;
        }

        public void SetInteger(string name, int value)
        {
            _values[name] = value;
        }

        public void SetFloat(string name, float value)
        {
            _values[name] = value;
        }

        /// <summary>
        /// dampTime and deltaTime are ignored and the value is set at once, where Unity moves it
        /// toward the value over dampTime.
        /// </summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime)
        {
            _values[name] = value;
        }

        public float GetFloat(string name)
        {
            float value;
            return _values.TryGetValue(name, out value) ? value : 0f;
        }

        internal bool IsTriggerSet(string name)
        {
            return _triggers.Contains(name);
        }

        internal override void Tick(float deltaTime)
        {
            AnimatorStates states = runtimeAnimatorController as AnimatorStates;
            if (states == null)
            {
                return;
            }
            if (_state == null)
            {
                Enter(states.Get(states.defaultState));
            }
            AnimatorStates.Transition transition = states.FindTransition(this, _state);
            if (transition != null)
            {
                foreach (AnimatorStates.Condition condition in transition.conditions)
                {
                    _triggers.Remove(condition.parameter);
                }
                // The state changes at once, with no blend or exit time, unlike a Unity
                // transition.
                Enter(states.Get(transition.to));
            }
            Advance((updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : deltaTime) * speed);
        }

        private void Enter(AnimatorStates.State state)
        {
            _state = state;
            _stateTime = 0f;
            Apply(0f);
            Fire(-1f, 0f);
        }

        private void Advance(float delta)
        {
            if (_state == null || _state.clip == null || delta <= 0f)
            {
                return;
            }
            float length = _state.clip.length;
            float previous = _stateTime;
            _stateTime += delta;
            if (_stateTime >= length && _state.loop && length > 0f)
            {
                Fire(previous, length);
                _stateTime -= length;
                previous = -1f;
            }
            float now = Mathf.Min(_stateTime, length);
            Apply(now);
            Fire(previous, now);
            if (_stateTime >= length && !_state.loop && _state.next != null)
            {
                AnimatorStates states = (AnimatorStates)runtimeAnimatorController;
                Enter(states.Get(_state.next));
            }
        }

        private void Apply(float time)
        {
            if (_state == null || _state.clip == null)
            {
                return;
            }
            foreach (AnimationClip.Curve curve in _state.clip.curves)
            {
                Transform target = string.IsNullOrEmpty(curve.path) ? transform : transform.Find(curve.path);
                Component component = target == null ? null : target.GetComponent(curve.type);
                if (component != null)
                {
                    SetMember(component, curve.property, curve.curve.Evaluate(time));
                }
            }
        }

        private static void SetMember(Component component, string member, float value)
        {
            Type type = component.GetType();
            FieldInfo field = type.GetField(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (field != null)
            {
                field.SetValue(component, field.FieldType == typeof(bool) ? (object)(value > 0.5f) : value);
                return;
            }
            PropertyInfo property = type.GetProperty(member);
            if (property != null)
            {
                property.SetValue(component, property.PropertyType == typeof(bool) ? (object)(value > 0.5f) : value);
            }
        }

        private void Fire(float after, float upTo)
        {
            if (_state == null || _state.clip == null)
            {
                return;
            }
            AnimatorStates.State state = _state;
            foreach (AnimationEvent evt in state.clip.events)
            {
                if (evt.time > after && evt.time <= upTo && _state == state && !destroyed)
                {
                    object argument = evt.stringParameter != null ? (object)evt.stringParameter : evt.intParameter;
                    if (!Engine.SendMessage(gameObject, evt.functionName, argument))
                    {
                        Debug.LogError("AnimationEvent '" + evt.functionName + "' on animation '" + state.clip.name + "' has no receiver!");
                    }
                }
            }
        }
    }
}

namespace UnityEngine.StandIn
{
    // The state machine that the host builds for an Animator: states with clips, transitions on
    // triggers, bools, ints and floats (from a state or from any state), and a next state that
    // follows when a clip that does not loop ends.
    public class AnimatorStates : RuntimeAnimatorController
    {
        public enum Mode
        {
            If,
            IfNot,
            Equals
        }

        public class Condition
        {
            public string parameter;
            public Mode mode;
            public float threshold;
        }

        public class State
        {
            public string name;
            public AnimationClip clip;
            public bool loop;
            public string next;
        }

        public class Transition
        {
            public string from;
            public string to;
            public List<Condition> conditions = new List<Condition>();
        }

        private readonly Dictionary<string, State> _states = new Dictionary<string, State>();
        private readonly List<Transition> _transitions = new List<Transition>();

        public string defaultState;

        public State AddState(string name, AnimationClip clip, bool loop = false, string next = null)
        {
            State state = new State();
            state.name = name;
            state.clip = clip;
            state.loop = loop;
            state.next = next;
            _states[name] = state;
            if (defaultState == null)
            {
                defaultState = name;
            }
            return state;
        }

        // from == null is Unity's Any State.
        public Transition AddTransition(string from, string to, string parameter, Mode mode = Mode.If, float threshold = 0f)
        {
            Transition transition = new Transition();
            transition.from = from;
            transition.to = to;
            Condition condition = new Condition();
            condition.parameter = parameter;
            condition.mode = mode;
            condition.threshold = threshold;
            transition.conditions.Add(condition);
            _transitions.Add(transition);
            return transition;
        }

        internal State Get(string name)
        {
            return _states[name];
        }

        internal Transition FindTransition(Animator animator, State current)
        {
            foreach (Transition transition in _transitions)
            {
                if (transition.from != null && transition.from != current.name)
                {
                    continue;
                }
                bool usesTrigger = false;
                bool passes = true;
                foreach (Condition condition in transition.conditions)
                {
                    if (condition.mode == Mode.If && animator.IsTriggerSet(condition.parameter))
                    {
                        usesTrigger = true;
                        continue;
                    }
                    passes &= Passes(animator.GetFloat(condition.parameter), condition);
                }
                if (passes && (usesTrigger || transition.to != current.name))
                {
                    return transition;
                }
            }
            return null;
        }

        private static bool Passes(float value, Condition condition)
        {
            switch (condition.mode)
            {
                case Mode.If:
                    return value != 0f;
                case Mode.IfNot:
                    return value == 0f;
                default:
                    return value == condition.threshold;
            }
        }
    }
}
