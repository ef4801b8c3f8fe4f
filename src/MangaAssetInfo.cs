/*
 * Pairs an asset bundle name with an asset name. The parameterless constructor sets both to empty
 * strings rather than null.
 */
using UnityEngine;

public class MangaAssetInfo
{
    public string assetBundleName;

    public string assetName;

    public MangaAssetInfo()
    {
        assetBundleName = string.Empty;
        assetName = string.Empty;
    }

    public MangaAssetInfo(string newAssetBundleName , string newAssetName)
    {
        assetBundleName = newAssetBundleName;
        assetName = newAssetName;
    }
}
