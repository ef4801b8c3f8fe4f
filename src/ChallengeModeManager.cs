/*
 * Tracks the player's challenge-mode rank on a singleton that survives scene changes. The rank
 * index comes from the current profile's net challenge wins, checked against each level's
 * threshold in the data array from SinglePlayerDataManager. StartChallenge draws a map by weighted
 * random choice, takes the loss penalty up front and loads that map's scene. WinAChallenge,
 * TieAChallenge and LoseAChallenge then settle the result and recompute the rank. Because the
 * penalty is paid before play, a loss needs no further change to net wins.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ChallengeModeManager : MonoBehaviour {

    // Singleton instance.
    public static ChallengeModeManager singleton = null;

    private GameDataManager _myGameDataManager;
    private ChallengeModeData[] _myChallengeModeDataArray;
    private ChallengeModeData _currentChallengeModeData;

    private int _difficultyLevel;
    private int _winsRequiredToBePromoted;
    private int _mapIndex;

    [HideInInspector]
    public bool openChallengeModePanel;
    [HideInInspector]
    public bool justBePromoted;

    public int difficultyLevel { get { return _difficultyLevel; } }
    public int winsRequiredToBePromoted { get { return _winsRequiredToBePromoted; } }
    public int moonlightStoneBaseAward { get { return _currentChallengeModeData.moonlightStoneBaseAward; } }

    void Awake()
    {
        // Check if instance already exists.
        if (singleton == null)
        {
            // If not, set instance to this.
            singleton = this;
            // Keeping this object alive lets the rank, the cached level data and the two public
            // flags outlast the scene load that StartChallenge triggers.
            DontDestroyOnLoad(gameObject);
            Init();
        }
        // Destroy other ChallengeModeManager objects.
        else if (singleton != this)
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        // These singletons are read here rather than in Awake. Unity runs Start after the Awake of
        // objects loaded with the scene, so singletons assigned in their Awake are already set.
        _myGameDataManager = GameDataManager.singleton;
        _myChallengeModeDataArray = SinglePlayerDataManager.singleton.challengeModeDataArray;
        UpdateDifficultyLevel();
    }

    private void Init()
    {
        _difficultyLevel = 0;
        _winsRequiredToBePromoted = 0;
        openChallengeModePanel = false;
        justBePromoted = false;
    }

    private void PreDeductNetWins()
    {
        // Taking the current level's per-loss drop now means a lost match already carries its
        // penalty. Win and tie hand it back using this same level data, because the rank is not
        // recomputed in between.
        _myGameDataManager.currentPlayerProfile.UpdateChallengeNetWins(-_currentChallengeModeData.challengeNetWinsDropPerLose);
    }
        
    private int GetARandomMapIndex()
    {
        int totalWeight = 0;
        int numOfMapWeights = _currentChallengeModeData.mapRandomWeights.Length;
        for (int i = 0; i < numOfMapWeights; i++)
        {
            totalWeight += _currentChallengeModeData.mapRandomWeights[i];
        }

        // Worked example with weights [3, 1, 2]: the total is 6, and the int overload of
        // Random.Range returns 0 to 5. A roll of 3 gives 3-3=0, which is not below zero, then
        // 0-1=-1, so index 1 is chosen. Each index wins with chance weight/total.
        int randomValue = Random.Range(0, totalWeight);

        for (int i = 0; i < numOfMapWeights; i++)
        {
            randomValue -= _currentChallengeModeData.mapRandomWeights[i];
            if (randomValue < 0)
            {
                return i;
            }
        }

        // This is reached when no subtraction goes negative, as with all-zero weights, where
        // Random.Range(0, 0) yields 0. The call then falls back to map 0.
        Debug.LogError("There is something wrong!");
        return 0;
    }

    public void UpdateDifficultyLevel()
    {
        // The top level is the default. It stays when the player's net wins meet every threshold,
        // and in that case nothing is left to promote.
        _difficultyLevel = _myChallengeModeDataArray.Length - 1;
        _currentChallengeModeData = _myChallengeModeDataArray[_difficultyLevel];
        _winsRequiredToBePromoted = 0;
        for (int i = 0, count = _myChallengeModeDataArray.Length; i < count; i++)
        {
            if (_myGameDataManager.currentPlayerProfile.challengeNetWins < _myChallengeModeDataArray[i].challengeNetWinsRequired)
            {
                // The scan stops at the first level whose threshold is above the player's net
                // wins, and the rank is the level before it. Example: thresholds [0, 10, 25] and
                // 12 net wins stop at i=2, which gives level 1 with 25-12=13 wins still needed.
                _difficultyLevel = i - 1;
                _currentChallengeModeData = _myChallengeModeDataArray[_difficultyLevel];
                _winsRequiredToBePromoted = _myChallengeModeDataArray[i].challengeNetWinsRequired - _myGameDataManager.currentPlayerProfile.challengeNetWins;
                break;
            }
        }
    }

    public void StartChallenge()
    {
        _mapIndex = GetARandomMapIndex();
        PreDeductNetWins();
        openChallengeModePanel = true;

        // Only map indices 0 to 5 have scenes. A weights array with more entries can yield an
        // index that logs an error and loads nothing, after the penalty has already been taken.
        switch (_mapIndex)
        {
            case 0:
                SceneManager.LoadScene("Single_Challenge_Map_0_Arena");
                break;
            case 1:
                SceneManager.LoadScene("Single_Challenge_Map_1_Garden");
                break;
            case 2:
                SceneManager.LoadScene("Single_Challenge_Map_2_Maple_Forest");
                break;
            case 3:
                SceneManager.LoadScene("Single_Challenge_Map_3_Fire_Valley");
                break;
            case 4:
                SceneManager.LoadScene("Single_Challenge_Map_4_Volcano");
                break;
            case 5:
                SceneManager.LoadScene("Single_Challenge_Map_5_Sakura");
                break;
            default:
                Debug.LogError("There is something wrong!");
                break;
        }
    }

    public void WinAChallenge(bool isPerfect)
    {
        if (isPerfect)
        {
            // Each result adds back to the up-front deduction. A perfect win nets +2, a normal win
            // +1, a tie 0, and a loss keeps the -drop.
            _myGameDataManager.currentPlayerProfile.UpdateChallengeNetWins(_currentChallengeModeData.challengeNetWinsDropPerLose + 2);
        }
        else
        {
            _myGameDataManager.currentPlayerProfile.UpdateChallengeNetWins(_currentChallengeModeData.challengeNetWinsDropPerLose + 1);
        }
        

        int oldDifficultyLevel = _difficultyLevel;
        UpdateDifficultyLevel();
        // A promotion is detected by comparing the level from before the win with the recomputed
        // one. Only then is justBePromoted set and the profile's unlocks refreshed.
        if (_difficultyLevel > oldDifficultyLevel)
        {
            justBePromoted = true;
            _myGameDataManager.currentPlayerProfile.UpdateHeroesAndCharactersUnlock();
        }
    }

    public void TieAChallenge()
    {
        _myGameDataManager.currentPlayerProfile.UpdateChallengeNetWins(_currentChallengeModeData.challengeNetWinsDropPerLose);
        UpdateDifficultyLevel();
    }

    public void LoseAChallenge()
    {
        // Net wins were already reduced in StartChallenge, so a loss only recomputes the rank,
        // which may now drop.
        UpdateDifficultyLevel();
    }
}
