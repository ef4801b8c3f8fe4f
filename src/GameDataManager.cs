/*
 * Persists all save data in one binary file owned by a GameDataManager singleton that survives
 * scene changes. The data holds three player profile slots, the active slot index and a game-wide
 * tally of moonlight stones passed to GetMoonlightStoneFromChallenge. At startup the manager loads
 * the file or builds a fresh GameData. It then caches the active profile and sets
 * hasDefaultCurrentPlayerProfile from whether that profile has a name. GameData changes itself and
 * saves through the manager's singleton after each change. Switching profiles also makes
 * ChallengeModeManager recompute its rank and the profile refresh its unlocks.
 */
using UnityEngine;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System;

public class GameDataManager : MonoBehaviour {
    // Singleton instance.
    public static GameDataManager singleton = null;

    private GameData _myGameData;
    private PlayerProfile _currentPlayerProfile;

    public bool hasDefaultCurrentPlayerProfile;

    public GameData myGameData { get { return _myGameData; } }
    public PlayerProfile currentPlayerProfile { get { return _currentPlayerProfile; } }

    void Awake()
    {
        // Check if instance already exists.
        if(singleton == null)
        {
            // If not, set instance to this.
            singleton = this;
            DontDestroyOnLoad(gameObject);
            Init();
        }
        // Destroy this game object if an instance already exists since it is a duplicate and no longer needed.
        else if(singleton != this)
        {
            Destroy(gameObject);
        }
    }

    void Init()
    {
        // Load GameData.
        if (LoadGameData())
        {
            // Data from another device model is discarded. The cached profile must be picked again
            // here because LoadGameData cached one from the discarded data.
            if (_myGameData.dui != SystemInfo.deviceModel)
            {
                _myGameData = new GameData();
                _myGameData.InitDUI();
                _currentPlayerProfile = _myGameData.playerProfiles[_myGameData.currentPlayerProfileIndex];
                hasDefaultCurrentPlayerProfile = false;
                SaveGameData();
            }
            else
            {
                // _currentPlayerProfile was already cached by LoadGameData. A profile with an
                // empty name counts as not yet set up.
                if (_currentPlayerProfile.playerName == string.Empty)
                {
                    hasDefaultCurrentPlayerProfile = false;
                }
                else
                {
                    hasDefaultCurrentPlayerProfile = true;
                }
            }
        }
        else
        {
            // Create a new instance of GameData.
            _myGameData = new GameData();
            _myGameData.InitDUI();
            _currentPlayerProfile = _myGameData.playerProfiles[_myGameData.currentPlayerProfileIndex];
            hasDefaultCurrentPlayerProfile = false;
            // Save it into Persistent Data with BinaryFormatter.
            SaveGameData();
        }
    }

    public void SwitchCurrentPlayerProfile(int playerProfileIndex)
    {
        // The index is stored and saved first, then the cache is repointed. UpdateDifficultyLevel
        // reads net wins through currentPlayerProfile, so it must run only after the cache is
        // repointed, or the rank would belong to the old profile.
        _myGameData.SwitchPlayerProfile(playerProfileIndex);
        _currentPlayerProfile = _myGameData.playerProfiles[playerProfileIndex];

        _currentPlayerProfile.UpdatePlayerProfile();
        ChallengeModeManager.singleton.UpdateDifficultyLevel();
        _currentPlayerProfile.UpdateHeroesAndCharactersUnlock();
    }

    public void SaveGameData()
    {
        BinaryFormatter binaryFormatter = new BinaryFormatter();
        // The same path is read by LoadGameData, so the two must change together. File.Create
        // truncates the earlier save.
        FileStream gameData = File.Create(Application.persistentDataPath + "/AppIcon.png");
        binaryFormatter.Serialize(gameData, _myGameData);
        gameData.Close();
    }

    bool LoadGameData()
    {
        // Check if GameData File exits already.
        if (File.Exists(Application.persistentDataPath + "/AppIcon.png"))
        {
            // Load GameData File.
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            FileStream gameData = File.Open(Application.persistentDataPath + "/AppIcon.png", FileMode.Open);
            try
            {
                _myGameData = (GameData)binaryFormatter.Deserialize(gameData);
                // The active profile is cached inside the try, so a successful load leaves both
                // the data and the profile cache in step for Init.
                _currentPlayerProfile = _myGameData.playerProfiles[_myGameData.currentPlayerProfileIndex];
            }
            catch (SerializationException)
            {
                // A corrupt file is replaced as a missing one is.
                return false;
            }
            finally
            {
                gameData.Close();
            }
            return true;
        }
        else
        {
            return false;
        }
    }
}

[Serializable]
public class GameData
{
    // Each user has 3 slots.
    public PlayerProfile[] playerProfiles;
    private int _currentPlayerProfileIndex;
    private const int MAX_PLAYER_PROFILE = 3;
    private int _moonlightStoneEarnedFromChallenge;
    private string _dui;

    public GameData()
    {
        playerProfiles = new PlayerProfile[MAX_PLAYER_PROFILE];
        // For first launch, every player profile will be a new player profile.
        for (int i = 0; i < MAX_PLAYER_PROFILE; i++)
        {
            playerProfiles[i] = new PlayerProfile();
        }

        _currentPlayerProfileIndex = 0;
        _moonlightStoneEarnedFromChallenge = 0;
    }

    public int currentPlayerProfileIndex { get { return _currentPlayerProfileIndex; } }
    public int moonlightStoneEarnedFromChallenge { get { return _moonlightStoneEarnedFromChallenge; } }
    public string dui { get { return _dui; } }

    public void InitDUI()
    {
        _dui = SystemInfo.deviceModel;
    }

    public void SwitchPlayerProfile(int index)
    {
        // An out-of-range index only logs, and leaves the stored index and the file unchanged.
        if (index < 0 || index >= MAX_PLAYER_PROFILE)
        {
            Debug.LogError("Switch Player Profile Index is out of range");
        }
        else
        {
            _currentPlayerProfileIndex = index;
            SaveChange();
        }
    }

    public void DeletePlayerProfile(int index)
    {
        // The slot is reset to a new profile and saved. The active index is not changed.
        playerProfiles[index] = new PlayerProfile();
        SaveChange();
    }

    public void GetMoonlightStoneFromChallenge(int amount)
    {
        // The tally is kept on GameData, shared by all slots, rather than on a profile. The active
        // profile is then asked to recalculate before the save.
        _moonlightStoneEarnedFromChallenge += amount;
        playerProfiles[_currentPlayerProfileIndex].CalculateMoonlightStone();

        SaveChange();
    }

    private void SaveChange()
    {
        if (GameDataManager.singleton != null)
        {
            GameDataManager.singleton.SaveGameData();
        }
        else
        {
            Debug.LogError("GameDataInstance is Null.");
        }
    }
}
