// Plain stand-in of the Unity engine (not Unity's code): the frame loop that the host drives.
// Start before the first Update, FixedUpdate steps, Update, Invoke, coroutines, animators,
// LateUpdate, end-of-frame coroutines, then Destroy and scene loads at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        private class InvokeEntry
        {
            public MonoBehaviour target;
            public string methodName;
            public double fireTime;
            public float repeatRate;
            public bool cancelled;
        }

        private class Scope : IDisposable
        {
            public void Dispose()
            {
                _loadingDepth--;
                if (_loadingDepth == 0)
                {
                    FlushPending();
                }
            }
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Behaviour> ticking = new List<Behaviour>();
        private static readonly List<InvokeEntry> _invokes = new List<InvokeEntry>();
        private static readonly List<KeyValuePair<Object, double>> _destroyQueue = new List<KeyValuePair<Object, double>>();
        private static readonly List<Component> _pending = new List<Component>();
        private static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        private static int _loadingDepth;

        internal static double time;
        internal static double unscaledTime;
        internal static double fixedTime;
        internal static int frameCount;
        internal static float deltaTime;
        internal static float unscaledDeltaTime;
        internal static bool inFixedStep;
        internal static string pendingScene;
        internal static Action physicsStep;

        internal static IDisposable Loading()
        {
            _loadingDepth++;
            return new Scope();
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        // By index, not over a copy: no caller makes or destroys objects while it goes through.
        internal static IEnumerable<GameObject> SceneObjects()
        {
            for (int i = 0; i < objects.Count; i++)
            {
                GameObject go = objects[i];
                if (!go.destroyed && !InPrefab(go))
                {
                    yield return go;
                }
            }
        }

        internal static bool InPrefab(GameObject go)
        {
            return go.transform.root.gameObject.isPrefab;
        }

        internal static bool Live(Component component)
        {
            return !component.destroyed && component.gameObject.activeInHierarchy && !InPrefab(component.gameObject);
        }

        internal static void ComponentAdded(Component component)
        {
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour != null)
            {
                behaviours.Add(behaviour);
            }
            if (_loadingDepth > 0)
            {
                _pending.Add(component);
            }
            else if (Live(component))
            {
                Wake(component);
            }
        }

        private static void FlushPending()
        {
            List<Component> pending = new List<Component>(_pending);
            _pending.Clear();
            foreach (Component component in pending)
            {
                if (Live(component))
                {
                    Wake(component);
                }
            }
        }

        private static void Wake(Component component)
        {
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour == null)
            {
                Behaviour plain = component as Behaviour;
                if (plain != null && !ticking.Contains(plain))
                {
                    ticking.Add(plain);
                }
                return;
            }
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Call(behaviour, "Awake");
            }
            if (behaviour.enabled && Live(behaviour))
            {
                Call(behaviour, "OnEnable");
            }
        }

        internal static void ActiveChanged(GameObject go, bool isActive)
        {
            if (_loadingDepth > 0 && isActive)
            {
                foreach (Component component in ComponentsBelow(go))
                {
                    _pending.Add(component);
                }
                return;
            }
            foreach (Component component in ComponentsBelow(go))
            {
                if (InPrefab(component.gameObject))
                {
                    continue;
                }
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (isActive)
                {
                    if (component.gameObject.activeInHierarchy)
                    {
                        Wake(component);
                    }
                }
                else if (behaviour != null && behaviour.awoken)
                {
                    if (behaviour.enabled)
                    {
                        Call(behaviour, "OnDisable");
                    }
                    StopCoroutines(behaviour);
                }
            }
        }

        private static List<Component> ComponentsBelow(GameObject go)
        {
            List<Component> result = new List<Component>();
            CollectComponents(go, result);
            return result;
        }

        private static void CollectComponents(GameObject go, List<Component> result)
        {
            if (!go.activeSelf)
            {
                return;
            }
            foreach (Component component in go.ComponentsWithoutTransform())
            {
                result.Add(component);
            }
            foreach (Transform child in go.transform.Children())
            {
                CollectComponents(child.gameObject, result);
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            MonoBehaviour mono = behaviour as MonoBehaviour;
            if (mono == null || !mono.awoken || !Live(mono))
            {
                return;
            }
            Call(mono, behaviour.enabled ? "OnEnable" : "OnDisable");
        }

        // Methods by name, private ones too, as Unity's messages, Invoke and animation events find them.
        internal static MethodInfo FindMethod(Type type, string name)
        {
            (Type, string) key = (type, name);
            MethodInfo found;
            if (_methods.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.Name == name && method.GetParameters().Length <= 1)
                    {
                        found = method;
                        break;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            _methods[key] = found;
            return found;
        }

        internal static bool Call(MonoBehaviour target, string name)
        {
            return Call(target, name, null);
        }

        internal static bool Call(MonoBehaviour target, string name, object argument)
        {
            MethodInfo method = FindMethod(target.GetType(), name);
            if (method == null)
            {
                return false;
            }
            Invoke(target, method, argument);
            return true;
        }

        internal static object CallMethod(MonoBehaviour target, string name, object argument, bool required)
        {
            MethodInfo method = FindMethod(target.GetType(), name);
            if (method == null)
            {
                if (required)
                {
                    Debug.LogError("Method " + target.GetType().Name + "." + name + " couldn't be called.");
                }
                return null;
            }
            return Invoke(target, method, argument);
        }

        private static object Invoke(MonoBehaviour target, MethodInfo method, object argument)
        {
            object[] arguments = method.GetParameters().Length == 0 ? null : new object[] { argument };
            try
            {
                return method.Invoke(target, arguments);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static bool SendMessage(GameObject go, string name, object argument)
        {
            bool received = false;
            foreach (MonoBehaviour behaviour in go.GetComponents<MonoBehaviour>())
            {
                received |= Call(behaviour, name, argument);
            }
            return received;
        }

        internal static void AddInvoke(MonoBehaviour target, string methodName, float delay, float repeatRate)
        {
            InvokeEntry entry = new InvokeEntry();
            entry.target = target;
            entry.methodName = methodName;
            entry.fireTime = time + delay;
            entry.repeatRate = repeatRate;
            _invokes.Add(entry);
        }

        internal static void CancelInvoke(MonoBehaviour target, string methodName)
        {
            foreach (InvokeEntry entry in _invokes)
            {
                if (ReferenceEquals(entry.target, target) && (methodName == null || entry.methodName == methodName))
                {
                    entry.cancelled = true;
                }
            }
            _invokes.RemoveAll(e => e.cancelled);
        }

        private static void RunInvokes()
        {
            for (int i = 0, count = StartPass(_invokes, ref _invokePass); i < count; i++)
            {
                InvokeEntry entry = _invokePass[i];
                if (entry.cancelled)
                {
                    continue;
                }
                if (entry.target.destroyed)
                {
                    entry.cancelled = true;
                    continue;
                }
                if (entry.fireTime > time)
                {
                    continue;
                }
                if (entry.repeatRate > 0f)
                {
                    entry.fireTime += entry.repeatRate;
                }
                else
                {
                    entry.cancelled = true;
                }
                // A method with one parameter matches too, through FindMethod, and is called with
                // a null argument; Unity's Invoke calls only methods that take no parameters.
                CallMethod(entry.target, entry.methodName, null, true);
            }
            _invokes.RemoveAll(e => e.cancelled);
        }

        // Runs a coroutine until its next yield, descending into nested IEnumerators.
        internal static void StepCoroutine(Coroutine coroutine)
        {
            if (!coroutines.Contains(coroutine))
            {
                coroutines.Add(coroutine);
            }
            coroutine.waitingOn = null;
            coroutine.lastStep = frameCount;
            while (!coroutine.finished)
            {
                if (coroutine.stack.Count == 0)
                {
                    FinishCoroutine(coroutine);
                    return;
                }
                IEnumerator top = coroutine.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    FinishCoroutine(coroutine);
                    return;
                }
                if (coroutine.finished)
                {
                    return;
                }
                if (!moved)
                {
                    coroutine.stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator)
                {
                    coroutine.stack.Push((IEnumerator)current);
                    continue;
                }
                Coroutine other = current as Coroutine;
                if (other != null && other.finished)
                {
                    continue;
                }
                WaitForSeconds wait = current as WaitForSeconds;
                if (wait != null)
                {
                    coroutine.resumeTime = time + wait.seconds;
                }
                coroutine.waitingOn = current;
                return;
            }
        }

        internal static void FinishCoroutine(Coroutine coroutine)
        {
            coroutine.finished = true;
            coroutine.stack.Clear();
            coroutines.Remove(coroutine);
            coroutine.owner.coroutines.Remove(coroutine);
        }

        private static void StopCoroutines(MonoBehaviour behaviour)
        {
            foreach (Coroutine coroutine in behaviour.coroutines.ToArray())
            {
                FinishCoroutine(coroutine);
            }
        }

        private static void RunCoroutines(Type phase)
        {
            for (int i = 0, count = StartPass(coroutines, ref _coroutinePass); i < count; i++)
            {
                Coroutine coroutine = _coroutinePass[i];
                if (coroutine.finished)
                {
                    continue;
                }
                if (coroutine.owner.destroyed)
                {
                    FinishCoroutine(coroutine);
                    continue;
                }
                object waiting = coroutine.waitingOn;
                bool ready;
                if (phase == typeof(WaitForEndOfFrame) || phase == typeof(WaitForFixedUpdate))
                {
                    ready = waiting != null && waiting.GetType() == phase;
                }
                else if (coroutine.lastStep == frameCount)
                {
                    ready = false;
                }
                else if (waiting == null)
                {
                    ready = true;
                }
                else if (waiting is WaitForSeconds)
                {
                    ready = time >= coroutine.resumeTime;
                }
                else if (waiting is Coroutine)
                {
                    ready = ((Coroutine)waiting).finished;
                }
                else
                {
                    ready = !(waiting is YieldInstruction);
                }
                if (ready)
                {
                    StepCoroutine(coroutine);
                }
            }
        }

        internal static void ScheduleDestroy(Object obj, double at)
        {
            _destroyQueue.Add(new KeyValuePair<Object, double>(obj, at));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform.Children())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component component in go.ComponentsWithoutTransform())
                {
                    DestroyNow(component);
                }
                go.transform.destroyed = true;
                if (go.transform.parent != null)
                {
                    go.transform.SetParent(null, false);
                }
                go.destroyed = true;
                objects.Remove(go);
                return;
            }
            Component comp = obj as Component;
            if (comp == null)
            {
                obj.destroyed = true;
                return;
            }
            MonoBehaviour behaviour = comp as MonoBehaviour;
            if (behaviour != null && behaviour.awoken)
            {
                if (behaviour.enabled && Live(behaviour))
                {
                    Call(behaviour, "OnDisable");
                }
                Call(behaviour, "OnDestroy");
                StopCoroutines(behaviour);
                CancelInvoke(behaviour, null);
            }
            comp.destroyed = true;
            comp.OnDestroyed();
            behaviours.Remove(behaviour);
            ticking.Remove(comp as Behaviour);
            comp.gameObject.RemoveComponent(comp);
        }

        private static void RunDestroyQueue()
        {
            List<KeyValuePair<Object, double>> due = _destroyQueue.FindAll(p => p.Value <= time);
            _destroyQueue.RemoveAll(p => p.Value <= time);
            foreach (KeyValuePair<Object, double> pair in due)
            {
                DestroyNow(pair.Key);
            }
        }

        // The invokes and coroutines as they are when a pass over them starts (what is added
        // during the pass waits for the next), copied into a buffer that the pass keeps, as
        // CancelInvoke and a coroutine's end take entries out at once. The passes over the
        // behaviours need no copy: they go by index up to the count at the start, as only a
        // destroy takes them out, at the frame's end.
        private static InvokeEntry[] _invokePass = new InvokeEntry[0];
        private static Coroutine[] _coroutinePass = new Coroutine[0];

        private static int StartPass<T>(List<T> list, ref T[] buffer)
        {
            if (buffer.Length < list.Count)
            {
                buffer = new T[list.Count * 2];
            }
            list.CopyTo(buffer);
            return list.Count;
        }

        private static void CallEach(string message)
        {
            for (int i = 0, count = behaviours.Count; i < count && i < behaviours.Count; i++)
            {
                MonoBehaviour behaviour = behaviours[i];
                if (behaviour.started && behaviour.enabled && Live(behaviour))
                {
                    Call(behaviour, message);
                }
            }
        }

        private static void RunStarts()
        {
            for (int i = 0, count = behaviours.Count; i < count && i < behaviours.Count; i++)
            {
                MonoBehaviour behaviour = behaviours[i];
                if (!behaviour.started && behaviour.awoken && behaviour.enabled && Live(behaviour))
                {
                    behaviour.started = true;
                    // A Start that returns IEnumerator is called, but its result is dropped, so
                    // the body of such an iterator never runs in this stub; Unity runs a Start
                    // like that as a coroutine.
                    Call(behaviour, "Start");
                }
            }
        }

        internal static void Step(float frameTime)
        {
            frameCount++;
            unscaledDeltaTime = frameTime;
            unscaledTime += frameTime;
            deltaTime = frameTime * Time.timeScale;
            time += deltaTime;

            RunStarts();
            // The frame's time is not capped, so one long frame runs every fixed step it covers;
            // for example, 1 second at a fixedDeltaTime of 0.02 gives 50 FixedUpdate rounds in
            // this one Step. Unity caps a frame's time by Time.maximumDeltaTime.
            while (fixedTime + Time.fixedDeltaTime <= time && Time.fixedDeltaTime > 0f)
            {
                fixedTime += Time.fixedDeltaTime;
                inFixedStep = true;
                CallEach("FixedUpdate");
                if (physicsStep != null)
                {
                    physicsStep();
                }
                inFixedStep = false;
                RunCoroutines(typeof(WaitForFixedUpdate));
            }
            RunStarts();
            CallEach("Update");
            RunInvokes();
            RunCoroutines(null);
            for (int i = 0, count = ticking.Count; i < count && i < ticking.Count; i++)
            {
                Behaviour behaviour = ticking[i];
                if (behaviour.enabled && Live(behaviour))
                {
                    behaviour.Tick(deltaTime);
                }
            }
            CallEach("LateUpdate");
            RunCoroutines(typeof(WaitForEndOfFrame));
            RunDestroyQueue();
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                SceneManagement.SceneManager.Load(scene);
            }
        }

        internal static void UnloadScene()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null && !go.keptOnLoad && !go.isPrefab)
                {
                    DestroyNow(go);
                }
            }
            _destroyQueue.RemoveAll(p => p.Key.destroyed);
        }

        internal static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            objects.Clear();
            behaviours.Clear();
            _invokePass = new InvokeEntry[0];
            _coroutinePass = new Coroutine[0];
            coroutines.Clear();
            ticking.Clear();
            _invokes.Clear();
            _destroyQueue.Clear();
            _pending.Clear();
            _loadingDepth = 0;
            time = 0;
            unscaledTime = 0;
            fixedTime = 0;
            frameCount = 0;
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            pendingScene = null;
        }
    }
}
