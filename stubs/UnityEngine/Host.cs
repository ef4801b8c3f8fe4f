// Plain stand-in of the Unity engine (not Unity's code): the calls that Unity has no public form
// for, made by the host program (the example) and the tests: register scene builders and
// assets, mark prefabs, step frames on the one clock, click a control, reset between tests.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine.StandIn
{
    public static partial class Host
    {
        // The length of one frame in unscaled seconds.
        public static float frameTime = 1f / 30f;

        public static IReadOnlyList<string> errors { get { return Debug.errors; } }

        public static void RegisterScene(string name, Action builder)
        {
            SceneManager.builders[name] = builder;
        }

        public static void RegisterAssetBundle(string bundleName, params Object[] assets)
        {
            AssetBundle.registered[bundleName] = assets;
        }

        // A prefab is an asset: it is never awake, never updated and outlives scene loads.
        public static T MakePrefab<T>(T root) where T : Object
        {
            GameObject go = root as GameObject ?? ((Component)(Object)root).gameObject;
            go.isPrefab = true;
            return root;
        }

        // Builds objects as a scene or Instantiate does: Awake and OnEnable run once it is done.
        public static IDisposable Building()
        {
            return Engine.Loading();
        }

        // Loads a scene at once, as the player does for the first scene.
        public static void LoadFirstScene(string name)
        {
            SceneManager.Load(name);
        }

        public static void Step()
        {
            Engine.Step(frameTime);
        }

        public static void Advance(float seconds)
        {
            double end = Engine.unscaledTime + seconds - frameTime / 2f;
            while (Engine.unscaledTime < end)
            {
                Engine.Step(frameTime);
            }
        }

        // Steps frames until the condition holds; false when it still fails after the seconds given.
        public static bool RunUntil(Func<bool> condition, float seconds)
        {
            double end = Engine.unscaledTime + seconds;
            while (!condition())
            {
                if (Engine.unscaledTime >= end)
                {
                    return false;
                }
                Engine.Step(frameTime);
            }
            return true;
        }

        // A click as the event system makes it: only on a shown, interactable control.
        public static bool Click(Selectable control)
        {
            if (control == null || !control.IsClickable())
            {
                return false;
            }
            Button button = control as Button;
            if (button != null)
            {
                button.onClick.Invoke();
                return true;
            }
            Toggle toggle = control as Toggle;
            if (toggle != null)
            {
                toggle.isOn = toggle.group == null ? !toggle.isOn : true;
                return true;
            }
            return false;
        }

        public static bool Type(InputField field, string text)
        {
            if (field == null || !field.IsClickable())
            {
                return false;
            }
            field.text = text;
            return true;
        }

        // Finds a scene object by its path from a root object, active or not.
        public static GameObject Find(string path)
        {
            string rootName = path.Split('/')[0];
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (go.transform.parent == null && go.name == rootName)
                {
                    if (rootName == path)
                    {
                        return go;
                    }
                    Transform found = go.transform.Find(path.Substring(rootName.Length + 1));
                    if (found != null)
                    {
                        return found.gameObject;
                    }
                }
            }
            return null;
        }

        public static T Find<T>(string path) where T : Component
        {
            GameObject go = Find(path);
            return go == null ? null : go.GetComponent<T>();
        }

        public static void Reset()
        {
            Engine.Reset();
            Debug.errors.Clear();
            AssetBundle.registered.Clear();
            SceneManager.builders.Clear();
            SceneManager.activeScene = string.Empty;
            Time.timeScale = 1f;
            Time.fixedDeltaTime = 0.02f;
            Random.InitState(Random.DefaultSeed);
            ResetStore();
            ResetNetworking();
        }
    }
}
