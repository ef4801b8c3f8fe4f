/*
 * Holds the fixed list of six multiplayer maps and the one currently chosen. Awake keeps the first
 * instance as the shared singleton and builds the list, while any later instance destroys itself.
 * Callers pick a map by index with SetSelectedMapInfo and read it back through selectedMapInfo,
 * which holds an empty MapInfo whenever no valid map is chosen.
 */
using UnityEngine;

public class MapDataManager : MonoBehaviour {

    // Singleton
    public static MapDataManager singleton;

    /// <summary>
    /// Indexed by MapInfo.mapIndex, so its order must match the entries built in Init.
    /// </summary>
    public Sprite[] mapThumbnailSprites;

    private MapInfo[] _mapInfoArray;
    private MapInfo _selectedMapInfo;

    private LanguageManager _myLanguageManager;

    private void Awake()
    {
        if (singleton == null) {
            singleton = this;
            Init();
        } else if (singleton != this) {
            Destroy(gameObject);
        }
    }

    private void Init()
    {
        // LanguageManager.singleton must already be set when this Awake runs, because every
        // display name is looked up here once.
        _myLanguageManager = LanguageManager.singleton;
        _mapInfoArray = new MapInfo[6];
        _mapInfoArray[0] = new MapInfo { mapSceneName = "Multi_Map_0_Arena", mapDisplayName = _myLanguageManager.GetString("MapDataManager_001"), maxPlayers = 2, mapIndex = 0 };
        _mapInfoArray[1] = new MapInfo { mapSceneName = "Multi_Map_1_Garden", mapDisplayName = _myLanguageManager.GetString("MapDataManager_002"), maxPlayers = 2, mapIndex = 1 };
        _mapInfoArray[2] = new MapInfo { mapSceneName = "Multi_Map_2_Maple_Forest", mapDisplayName = _myLanguageManager.GetString("MapDataManager_003"), maxPlayers = 2, mapIndex = 2 };
        _mapInfoArray[3] = new MapInfo { mapSceneName = "Multi_Map_3_Fire_Valley", mapDisplayName = _myLanguageManager.GetString("MapDataManager_004"), maxPlayers = 2, mapIndex = 3 };
        _mapInfoArray[4] = new MapInfo { mapSceneName = "Multi_Map_4_Volcano", mapDisplayName = _myLanguageManager.GetString("MapDataManager_005"), maxPlayers = 2, mapIndex = 4 };
        _mapInfoArray[5] = new MapInfo { mapSceneName = "Multi_Map_5_Sakura", mapDisplayName = _myLanguageManager.GetString("MapDataManager_006"), maxPlayers = 2, mapIndex = 5 };
        _selectedMapInfo = new MapInfo();
    }

    public void SetSelectedMapInfo(int index)
    {
        // Any index outside 0 to 5, such as -1, falls back to an empty MapInfo rather than
        // throwing.
        if (index < 0 || index >= _mapInfoArray.Length) {
            _selectedMapInfo = new MapInfo();
        } else {
            _selectedMapInfo = _mapInfoArray[index];
        }
        
    }

    public MapInfo GetMapInfo(int index)
    {
        // There is no range check here, so an index outside 0 to 5 throws.
        return _mapInfoArray[index];
    }

    public MapInfo selectedMapInfo
    {
        get {
            return _selectedMapInfo;
        }
    }
}

[System.Serializable]
public class MapInfo {

    public string mapSceneName;
    public string mapDisplayName;
    public int mapIndex;
    public int maxPlayers;

    public MapInfo()
    {
        mapSceneName = string.Empty;
        mapDisplayName = string.Empty;
        mapIndex = 0;
        maxPlayers = 0;
    }

}
