// Plain stand-in of the Unity engine (not Unity's code): assets. TextAssets are read from the
// output's Resources folder; sprites, clips, fonts, prefabs and asset bundles are blank placeholders
// that the host makes. Texture2D.ReadPixels samples the stand-in screen.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.UI;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly string _text;

        public TextAsset(string text)
        {
            _text = text;
        }

        public string text { get { return _text; } }
    }

    public class Sprite : Object
    {
    }

    public class Font : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public static class Resources
    {
        // Only text assets are loaded from the Resources folder (path plus .xml).
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(Application.dataPath, "Resources", path + ".xml");
            // Any other type gives null; Unity loads any asset type kept under a Resources folder,
            // by path without extension.
            return typeof(T) == typeof(TextAsset) && File.Exists(file) ? new TextAsset(File.ReadAllText(file)) as T : null;
        }
    }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public class Texture2D : Texture
    {
        private readonly Color[] _pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color[width * height];
        }

        // Reads the stand-in screen: every pixel is the colour of the topmost active full-screen
        // Image, else the main camera's background colour.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            Color screen = ScreenColor();
            for (int y = destY; y < Math.Min(height, destY + (int)source.height); y++)
            {
                for (int x = destX; x < Math.Min(width, destX + (int)source.width); x++)
                {
                    _pixels[y * width + x] = screen;
                }
            }
        }

        /// <summary>
        /// Does nothing here; Unity uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply()
        {
        }

        public Color GetPixel(int x, int y)
        {
            return _pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        }

        internal static Color ScreenColor()
        {
            Image top = null;
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                Image image = go.GetComponent<Image>();
                if (image != null && image.enabled && image.color.a > 0f && IsFullScreen(go.transform as RectTransform) && Visible(go.transform))
                {
                    top = image;
                }
            }
            if (top != null)
            {
                return top.color;
            }
            Camera camera = Camera.main;
            return camera != null ? camera.backgroundColor : Color.black;
        }

        private static bool IsFullScreen(RectTransform rect)
        {
            return rect != null && rect.anchorMin == Vector2.zero && rect.anchorMax == Vector2.one;
        }

        private static bool Visible(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.alpha <= 0f)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public class Camera : Behaviour
    {
        public Color backgroundColor = Color.black;

        public static Camera main
        {
            get
            {
                GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
                return go == null ? null : go.GetComponent<Camera>();
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly string _name;

        internal Scene(string name)
        {
            _name = name;
        }

        public string name { get { return _name; } }
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static string activeScene = string.Empty;

        public static event Action<Scene> sceneUnloaded;

        public static Scene GetActiveScene()
        {
            return new Scene(activeScene);
        }

        // As in Unity, the scene changes at the end of the frame.
        public static void LoadScene(string sceneName)
        {
            if (!builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            Engine.pendingScene = sceneName;
        }

        internal static void Load(string sceneName)
        {
            string old = activeScene;
            Engine.UnloadScene();
            if (sceneUnloaded != null)
            {
                sceneUnloaded(new Scene(old));
            }
            activeScene = sceneName;
            using (Engine.Loading())
            {
                builders[sceneName]();
            }
            Networking.NetworkState.SceneLoaded(sceneName);
        }
    }
}

namespace UnityEngine
{
    // Asset bundles are registered by the host under their path below streamingAssetsPath.
    public class AssetBundle : Object
    {
        internal static readonly Dictionary<string, Object[]> registered = new Dictionary<string, Object[]>();

        private Object[] _assets;

        public static AssetBundle LoadFromFile(string path)
        {
            string key = Path.GetRelativePath(Application.streamingAssetsPath, path).Replace('\\', '/');
            Object[] assets;
            if (!registered.TryGetValue(key, out assets))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            AssetBundle bundle = new AssetBundle();
            bundle.name = key;
            bundle._assets = assets;
            return bundle;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            foreach (Object asset in _assets)
            {
                if (asset.name == name && asset is T)
                {
                    return (T)asset;
                }
            }
            return null;
        }

        /// <summary>
        /// The flag is ignored: objects already loaded from the bundle stay alive either way,
        /// whereas Unity's Unload(true) also destroys them.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            _assets = new Object[0];
            destroyed = true;
        }
    }
}
