using UnityEngine;
using UnityEngine.Audio;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System;
using UnityEngine.SceneManagement;

/// <summary>
/// Persistent singleton that keeps the music and SFX toggles on disk and drives the audio mixer.
/// </summary>
public class GameAudioManager : MonoBehaviour
{
    // Singleton instance.
    public static GameAudioManager singleton = null;

    private AudioSettingData _myAudioSettingData;
    private StoryModeManager _myStoryModeManager;

    public AudioMixer masterMixer;
    public AudioMixerSnapshot musicMixerNormal;
    public AudioMixerSnapshot musicMixerMute;

    public AudioSettingData myAudioSettingData { get { return _myAudioSettingData; } }

    void Awake()
    {
        // Check if instance already exists.
        if (singleton == null)
        {
            // If not, set instance to this.
            singleton = this;
            // Keep this audio manager alive when changing scenes.
            DontDestroyOnLoad(gameObject);
            Init();
        }
        // Destroy this game object if an instance already exists since it is a duplicate and no longer needed.
        else if (singleton != this)
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        // Read in Start so StoryModeManager has assigned itself in its own Awake.
        _myStoryModeManager = StoryModeManager.singleton;
    }

    void Init()
    {
        if (!LoadAudioSettingData())
        {
            // Create a new instance of AudioSettingData.
            _myAudioSettingData = new AudioSettingData();
            // Save it into Persistent Data with BinaryFormatter.
            SaveAudioSettingData();
        }

        // Avoid setting so fast.
        Invoke("UpdateMusicVol", 0.5f);
        // Invoke finds these methods by name string, so renaming either method stops the call
        // without a compile error.
        Invoke("UpdateSFXVol", 0.5f);
    }

    public void SaveAudioSettingData()
    {
        BinaryFormatter binaryFormatter = new BinaryFormatter();
        FileStream audioSettingData = File.Create(Application.persistentDataPath + "/Logo.png");
        binaryFormatter.Serialize(audioSettingData, _myAudioSettingData);
        audioSettingData.Close();
    }

    bool LoadAudioSettingData()
    {
        // Check if SettingData File exits already.
        if (File.Exists(Application.persistentDataPath + "/Logo.png"))
        {
            // Load SettingData File.
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            FileStream audioSettingData = File.Open(Application.persistentDataPath + "/Logo.png", FileMode.Open);
            try
            {
                _myAudioSettingData = (AudioSettingData)binaryFormatter.Deserialize(audioSettingData);
            }
            catch (SerializationException)
            {
                // A corrupt file is replaced as a missing one is.
                return false;
            }
            finally
            {
                audioSettingData.Close();
            }
            return true;
        }
        else
        {
            return false;
        }
    }

    public void UpdateMusicVol()
    {
        if (_myAudioSettingData.musicOn)
        {
            // "MusicVol" and "SFXVol" must match exposed mixer parameters. 0 dB is unity and -80
            // dB is the mixer floor, which is silent.
            masterMixer.SetFloat("MusicVol", 0f);
        }
        else
        {
            masterMixer.SetFloat("MusicVol", -80f);
        }
    }

    public void UpdateSFXVol()
    {
        if (_myAudioSettingData.sfxOn)
        {
            masterMixer.SetFloat("SFXVol", 0f);
        }
        else
        {
            masterMixer.SetFloat("SFXVol", -80f);
        }
    }

    public void TurnOffMusic(float duration)
    {
        // Duration is in seconds.
        musicMixerMute.TransitionTo(duration);
    }

    public void TurnOnMusic(float duration)
    {
        musicMixerNormal.TransitionTo(duration);
    }

    public void PlayBackgroundMusic(float delayTime)
    {
        // Needs an object tagged BackgroundMusic with an AudioSource in a loaded scene.
        // FindGameObjectWithTag returns null when none exists.
        GameObject.FindGameObjectWithTag("BackgroundMusic").GetComponent<AudioSource>().PlayDelayed(delayTime);
    }

    public void StopBackgroundMusic()
    {
        GameObject.FindGameObjectWithTag("BackgroundMusic").GetComponent<AudioSource>().Stop();
    }

    // After scene loading canvas fade out, if the new scene is the menu single player scene and needs to show post game manga, don't turn on music.
    public void OnSceneLoadingCanvasFadeOut()
    {
        // Short-circuit: _myStoryModeManager is only consulted in the single player menu scene.
        if (SceneManager.GetActiveScene().name == "Menu_Single_Player" && _myStoryModeManager.ShowPostGameManga())
        {
            return;
        }

        // The snapshot returns immediately and the track starts 0.7 s later.
        TurnOnMusic(0.0f);
        PlayBackgroundMusic(0.7f);
    }
}

[Serializable]
public class AudioSettingData
{
    private bool _musicOn;
    private bool _sfxOn;

    public AudioSettingData()
    {
        _musicOn = true;
        _sfxOn = true;
    }

    public bool musicOn { get { return _musicOn; } }
    public bool sfxOn { get { return _sfxOn; } }

    /// <summary>
    /// Each toggle writes to disk first and is then applied to the mixer.
    /// </summary>
    public void ToggleMusic(bool newbool)
    {
        _musicOn = newbool;
        SaveChange();

        GameAudioManager.singleton.UpdateMusicVol();
    }

    public void ToggleSFX(bool newbool)
    {
        _sfxOn = newbool;
        SaveChange();

        GameAudioManager.singleton.UpdateSFXVol();
    }

    private void SaveChange()
    {
        if (GameAudioManager.singleton != null)
        {
            GameAudioManager.singleton.SaveAudioSettingData();
        }
        else
        {
            Debug.LogError("AudioSettingInstance is Null.");
        }
    }
}
