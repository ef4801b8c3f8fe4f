/*
 * Persistent singleton that runs a story stage from start to finish. It shows the stage's pre-game
 * manga, loads the stage scene, records a win in the player profile and shows the post-game manga.
 * StoryStageStart picks the stage. OnMangaFinished, called when a manga ends, uses _isPreGameManga
 * to choose what happens next. The manga panel must be assigned through myMangaPanelDisplay before
 * any manga opens. _stageWin and _showPostGameManga are one-shot flags, each cleared when it is
 * used.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class StoryModeManager : MonoBehaviour {
	public static StoryModeManager singleton;

	private SceneLoadingCanvasDisplay _mySceneLoadingCanvasDisplay;
	private GameDataManager _myGameDataManager;
	private StoryModeData[] _storyModeDataArray;
	private GameAudioManager _myGameAudioManager;

	private StoryModeData _currentStoryModeData;
	private MangaPanelDisplay _myMangaPanelDisplay;

	private string _storyModeSceneString;

	private bool _isPreGameManga;

	[HideInInspector]
	public bool openStoryModePanel;

	private bool _stageWin;

	private bool _showPostGameManga;

	/// <summary>
	/// While this is unset, the manga methods log an error instead of opening anything.
	/// </summary>
	public MangaPanelDisplay myMangaPanelDisplay{
		set{ _myMangaPanelDisplay = value; }
	}

	/// <summary>
	/// Valid only after StoryStageStart has chosen a stage.
	/// </summary>
	public int stageInt{
		get{ return _currentStoryModeData.stageInt; }
	}

	//Preparation at creation
	private void Awake()
	{
		// Only the first instance survives scene loads and runs Init, so its flags persist between
		// stage scenes. Later copies destroy themselves.
		if (singleton == null) {
			singleton = this;
			DontDestroyOnLoad (gameObject);
			Init ();
		} else if (singleton != this) {
			Destroy (gameObject);
		}
	}

	//Start Preparation
	private void Start()
	{
		_mySceneLoadingCanvasDisplay = SceneLoadingCanvasDisplay.singleton;
		_myGameDataManager = GameDataManager.singleton;
		_storyModeDataArray = SinglePlayerDataManager.singleton.storyModeDataArray;
		_myGameAudioManager = GameAudioManager.singleton;
	}

	public void StoryStageStart(int stageIndex)
	{
		_currentStoryModeData = _storyModeDataArray [stageIndex];

		if (_currentStoryModeData.hasGame) {
			// determin scene string
			switch (stageIndex) {
			case 0:
				_storyModeSceneString = "Single_Story_Stage_0";
				break;
			case 1:
				_storyModeSceneString = "Single_Story_Stage_1";
				break;
			case 2:
				_storyModeSceneString = "Single_Story_Stage_2";
				break;
			case 3:
				_storyModeSceneString = "Single_Story_Stage_3";
				break;
			case 4:
				_storyModeSceneString = "Single_Story_Stage_4";
				break;
			case 5:
				_storyModeSceneString = "Single_Story_Stage_5";
				break;
			default:
				Debug.LogError ("there is something wrong!");
				_storyModeSceneString = string.Empty;
				break;
			}

			// open story mode level panel
			openStoryModePanel = true;

			// A game stage with no pre-game pages loads its scene at once. A stage without a game
			// always opens the manga.
			if (_currentStoryModeData.preGameMangaPageIndexArray.Length == 0) {
				StartGame ();
			} else {
				StartPreGameManga ();
			}
		}
		else {
			StartPreGameManga ();
		}


	}

	public void OnMangaFinished()
	{
		if (_isPreGameManga) {
			if (_currentStoryModeData.hasGame) {
				StartGame();
			}
			else{
				//No Game will be played, this is for story manga only
				WinAStage();

				// The stage was already recorded as won above. Music stops now and restarts after
				// 2 s.
				_myMangaPanelDisplay.CloseMangaPanel ();

				// Resume the music
				_myGameAudioManager.StopBackgroundMusic();
				// Called by method name, so renaming PlayBackgroundMusic silently breaks this
				// delay.
				Invoke("PlayBackgroundMusic", 2f);
			}
		}
		else{
			// The post-game manga ended, so only close the panel and restart the music.
			_myMangaPanelDisplay.CloseMangaPanel ();
			Invoke("PlayBackgroundMusic", 2f);
		}
	}

	/// <summary>
	/// Progress only rises. For stageInt 2, the profile becomes 3 only if it is below 3, so
	/// replaying an earlier stage never lowers it.
	/// </summary>
	public void WinAStage()
	{
		// mark flag
		_stageWin = true;

		// do update
		if (_myGameDataManager.currentPlayerProfile.singlePlayerProgress < _currentStoryModeData.stageInt + 1) {
			_myGameDataManager.currentPlayerProfile.UpdateSinglePlayerProgress (_currentStoryModeData.stageInt + 1);
		}
	}

	public void StartPostGameManga()
	{
		// Runs only after a win recorded since the last StartGame, and clears the flag so one win
		// opens at most one post-game manga.
		if (_stageWin) {
			// reset flag
			_stageWin = false;
			if (_myMangaPanelDisplay == null) {
				Debug.LogError ("There is something wrong");
			}
			else {
				// if there is manga for this stage it will be played
				if (_currentStoryModeData.postGameMangaPageIndexArray.Length > 0) {
					_isPreGameManga = false;
					_myMangaPanelDisplay.OpenMangaPanel (_currentStoryModeData.postGameMangaPageIndexArray);

					_showPostGameManga = true;
				}
			}
		}
	}

	/// <summary>
	/// Read-once: true only for the first call after a post-game manga opened.
	/// </summary>
	public bool ShowPostGameManga()
	{
		if (_showPostGameManga) {
			// reset it directly
			_showPostGameManga = false;
			return true;
		}
		return false;
	}

	private void Init()
	{
		_isPreGameManga = true;
		openStoryModePanel = false;
		_stageWin = false;
		_showPostGameManga = false;
	}

	/// <summary>
	/// Clears any win left over from an earlier stage so it cannot trigger post-game manga.
	/// </summary>
	private void StartGame()
	{
		// reset flag
		_stageWin = false;

		// fade in
		_mySceneLoadingCanvasDisplay.FadeIn ();
		// The scene loads once the fade-in has finished, behind the loading screen.
		Invoke ("DelayedStartGame", _mySceneLoadingCanvasDisplay.fadeInDuration);
	}

	private void DelayedStartGame()
	{
		SceneManager.LoadScene (_storyModeSceneString);
	}

	private void StartPreGameManga()
	{
		if (_myMangaPanelDisplay == null) {
			Debug.LogError ("There is something wrong");
		}
		else {
			// load the level manga(it is after level pop-up window)
			_isPreGameManga = true;
			_myMangaPanelDisplay.OpenMangaPanel (_currentStoryModeData.preGameMangaPageIndexArray);

			// Turn Off the Music gradually
			_myGameAudioManager.TurnOffMusic(5f);
		}
	}

	private void PlayBackgroundMusic()
	{
		_myGameAudioManager.TurnOnMusic (0f);
		_myGameAudioManager.PlayBackgroundMusic (0f);
	}
}
