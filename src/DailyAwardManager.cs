/*
 * Keeps a once-per-day challenge reward in a binary file under the persistent data path. Each
 * challenge win, up to three, adds its moonlight award to a running total, and claiming pays half
 * of that total into GameData. A claim locks the award until the next calendar day.
 * DailyAwardManager loads or creates the record at startup and owns the file. DailyAwardData
 * changes itself and saves through the manager's singleton after each change, and a loaded record
 * whose stored device model differs from this device is replaced by a fresh one.
 */
using UnityEngine;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

public class DailyAwardManager : MonoBehaviour
{
    // Singleton instance.
    public static DailyAwardManager singleton = null;

    private DailyAwardData _myDailyAwardData;

    public DailyAwardData myDailyAwardData { get { return _myDailyAwardData; } }

    void Awake()
    {
        // Check if instance already exists.
        if (singleton == null)
        {
            // If not, set instance to this.
            singleton = this;
            // Keep this manager alive when changing scenes.
            DontDestroyOnLoad(gameObject);
            Init();
        }
        // Destroy this game object if an instance already exists since it is a duplicate and no longer needed.
        else if (singleton != this)
        {
            Destroy(gameObject);
        }
    }

    private void Init()
    {
        if (LoadDailyAwardData())
        {
            // A record saved on another device model is not kept. A new record is built, stamped
            // with this model and written over the file.
            if (_myDailyAwardData.dui != SystemInfo.deviceModel)
            {
                _myDailyAwardData = new DailyAwardData();
                _myDailyAwardData.InitDUI();
                SaveDailyAwardData();
            }
            else
            {
                return;
            }
        }
        else
        {
            // Create a new instance of DailyAwardData.
            _myDailyAwardData = new DailyAwardData();
            _myDailyAwardData.InitDUI();
            // Save it into Persistent Data with BinaryFormatter.
            SaveDailyAwardData();
        }
    }

    public void SaveDailyAwardData()
    {
        BinaryFormatter binaryFormatter = new BinaryFormatter();
        // The same file path is used in LoadDailyAwardData, so the two must change together.
        // File.Create truncates any earlier contents.
        FileStream dailyAwardData = File.Create(Application.persistentDataPath + "/UI_Background.png");
        binaryFormatter.Serialize(dailyAwardData, _myDailyAwardData);
        dailyAwardData.Close();
    }

    public bool LoadDailyAwardData()
    {
        // Check if DailyAwardData File exits already.
        if (File.Exists(Application.persistentDataPath + "/UI_Background.png"))
        {
            // Load DailyAwardData File.
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            FileStream dailyAwardData = File.Open(Application.persistentDataPath + "/UI_Background.png", FileMode.Open);
            // The finally block closes the stream on every path, including the early false return.
            // Only a SerializationException is caught, which makes Init treat a corrupt file as a
            // missing one.
            try
            {
                _myDailyAwardData = (DailyAwardData)binaryFormatter.Deserialize(dailyAwardData);
            }
            catch (SerializationException)
            {
                // A corrupt file is replaced as a missing one is.
                return false;
            }
            finally
            {
                dailyAwardData.Close();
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
public class DailyAwardData
{
    private int _year;
    private int _dayOfYear;
    private int _totalChallengeWinRequired;
    private int _challengeWinCounter;
    private int _awardRawAmount;
    private string _dui;

    public DailyAwardData()
    {
        _year = DateTime.Today.Year;
        // Stamping yesterday's day makes AwardClaimed false on a new record's first day. On 1
        // January the stored day is 0 and today is 1, so the award is open.
        _dayOfYear = DateTime.Today.DayOfYear - 1;
        _totalChallengeWinRequired = 3;
        _challengeWinCounter = 0;
        _awardRawAmount = 0;
    }

    public string dui { get { return _dui; } }

    public void InitDUI()
    {
        _dui = SystemInfo.deviceModel;
    }

    public int ChallengeWinRequired()
    {
        return _totalChallengeWinRequired - _challengeWinCounter;
    }

    public int AwardAmount()
    {
        // Integer division halves the total and drops any remainder. Raw awards of 5, 5 and 4 sum
        // to 14 and pay 7, while 15 would also pay 7.
        return _awardRawAmount / 2;
    }

    public bool AwardClaimed()
    {
        // In the same year, the award counts as claimed while today's day is not past the stored
        // day. A stored year later than today also counts as claimed, and any later calendar year
        // counts as unclaimed.
        if (DateTime.Today.Year == _year)
        {
            if (DateTime.Today.DayOfYear > _dayOfYear)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        else if (DateTime.Today.Year < _year)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public void WinAChallenge(int moonlightAward)
    {
        // The counter and raw total are reset only by ClaimAward. Three unclaimed wins from an
        // earlier day therefore keep blocking new wins until the reward is claimed.
        if (AwardClaimed() || _challengeWinCounter >= _totalChallengeWinRequired)
        {
            return;
        }

        _challengeWinCounter++;
        _awardRawAmount += moonlightAward;

        SaveChange();
    }

    public void ClaimAward()
    {
        // Without GameDataManager the claim is refused before any state changes, so the wins and
        // total stay in place for a later claim.
        if (GameDataManager.singleton == null)
        {
            Debug.LogError("GameDataManager is Null.");
            return;
        }

        GameDataManager.singleton.myGameData.GetMoonlightStoneFromChallenge(AwardAmount());
        _year = DateTime.Today.Year;
        // Stamping today's day makes AwardClaimed return true for the rest of the day.
        _dayOfYear = DateTime.Today.DayOfYear;
        _challengeWinCounter = 0;
        _awardRawAmount = 0;

        SaveChange();
    }

    private void SaveChange()
    {
        if (DailyAwardManager.singleton != null)
        {
            DailyAwardManager.singleton.SaveDailyAwardData();
        }
        else
        {
            Debug.LogError("GameDataInstance is Null.");
        }
    }
}
