/*
 * Keeps one instance alive across scene loads; it opens asset bundles from the streaming assets
 * folder, caches each by name, loads a page prefab from one and hands it to the panel set through
 * myMangaPanelDisplay, which must be assigned before any page is loaded. The first page is
 * instantiated at once, while any other is only stored as the panel's next page prefab. Unloading
 * closes a cached bundle and drops it from the cache.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Loads the variant assets (manga pages) from their asset bundles and hands them to the panel
/// that shows them.
/// </summary>
public class AssetVariantsManager : MonoBehaviour
{
    // Singleton instance.
    public static AssetVariantsManager singleton = null;

    private MangaPanelDisplay _myMangaPanelDisplay;

    private Dictionary<string, AssetBundle> _loadedAssetBundles = new Dictionary<string, AssetBundle>();

    public MangaPanelDisplay myMangaPanelDisplay
    {
        set
        {
            _myMangaPanelDisplay = value;
        }
    }

    void Awake()
    {
        if (singleton == null)
        {
            singleton = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (singleton != this)
        {
            Destroy(gameObject);
        }
    }

    public void LoadMangaSinglePageFromAssetBundle(string bundleName, string assetName, bool isFirst)
    {
        AssetBundle assetBundle;
        if (!_loadedAssetBundles.TryGetValue(bundleName, out assetBundle))
        {
            assetBundle = AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, bundleName));
            _loadedAssetBundles[bundleName] = assetBundle;
        }

        GameObject mangaPagePrefab = assetBundle.LoadAsset<GameObject>(assetName);
        if (isFirst)
        {
            _myMangaPanelDisplay.InstantiateMangaPage(mangaPagePrefab);
        }
        else
        {
            _myMangaPanelDisplay.nextPagePrefab = mangaPagePrefab;
        }
    }

    public void UnloadAssetBundle(string bundleName)
    {
        AssetBundle assetBundle;
        if (_loadedAssetBundles.TryGetValue(bundleName, out assetBundle))
        {
            // false keeps objects already loaded from the bundle, so a page on screen and the
            // stored next prefab survive the unload.
            assetBundle.Unload(false);
            _loadedAssetBundles.Remove(bundleName);
        }
    }
}
