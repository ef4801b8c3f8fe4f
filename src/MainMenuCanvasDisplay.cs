/*
 * Runs the main menu: it opens one panel at a time (start, player profiles, profile creation,
 * configuration, credits), moves between them and starts the single-player or multiplayer scene.
 * Button handlers call a panel's ClosePanel and, only when it reports success, schedule the next
 * panel's open method with Invoke after PanelController.longClosePanelAnimationDuration, so one
 * panel finishes closing before the next opens. Profile and settings changes go to the shared
 * manager singletons. Confirmations and errors appear in the shared ModalPanelDisplay. Toggle
 * handlers share the _didClickToggle flag, which stays false while the configuration panel writes
 * the stored values into its toggles.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;

public class MainMenuCanvasDisplay : MonoBehaviour 
{
	/// <summary>
	/// Each panel has an Animator and CanvasGroup pair, and Awake wraps each pair in a
	/// PanelController.
	/// </summary>
	public Animator startPanelAnimator;
	public CanvasGroup startPanelCanvasGroup;
	public Animator playerProfilesPanelAnimator;
	public CanvasGroup playerProfilesPanelCanvasGroup;
	public Animator createPlayerProfilePanelAnimator;
	public CanvasGroup createPlayerProfilePanelCanvasGroup;
	public Animator configurationPanelAnimator;
	public CanvasGroup configurationPanelCanvasGroup;
	public Animator creditsPanelAnimator;
	public CanvasGroup creditsPanelCanvasGroup;

	PanelController _startPanelController;
	PanelController _playerProfilesPanelController;
	PanelController _createPlayerProfilePanelController;
	PanelController _configurationPanelController;
	PanelController _creditsPanelController;

	GameDataManager _myGameDataManager;
	GameAudioManager _myGameAudioManager;
	OtherSettingsManager _myOtherSettingsManager;
	ModalPanelDisplay _myModalPanelDisplay;
	SceneLoadingCanvasDisplay _mySceneLoadingCanvasDisplay;
	UISFXManager _myUISFXManager;
	LanguageManager _myLanguageManager;


	public PlayerProfilePanelDisplay[] playerProfilePanelDisplayArray;

	public InputField createPlayerNameInputField;
	public Toggle musicToggle;
	public Toggle soundEffectsToggle;
	public Toggle performanceToggle;
	public Toggle[] gameDifficultyToggles;

	public GameObject logoChineseGameObject;
	public GameObject logoEnglishGameObject;

	/// <summary>
	/// Holds the difficulty picked on the profile-creation panel until Confirm uses it. Reopening
	/// that panel clears only the name field, so the previous pick carries over.
	/// </summary>
	GameDifficulty _tempGameDifficulty = GameDifficulty.normal;

	/// <summary>
	/// Toggle handlers act only while this is true. UpdateConfigurationPanelDisplays clears it
	/// because setting Toggle.isOn raises the toggle's change event, which would otherwise write
	/// the value back and play a click sound.
	/// </summary>
	bool _didClickToggle = true;


	void Awake()
	{
		// Built in Awake so the controllers exist before Start opens the first panel.
		_startPanelController = new PanelController (startPanelAnimator, startPanelCanvasGroup);
		_playerProfilesPanelController = new PanelController (playerProfilesPanelAnimator, playerProfilesPanelCanvasGroup);
		_createPlayerProfilePanelController = new PanelController (createPlayerProfilePanelAnimator, createPlayerProfilePanelCanvasGroup);
		_configurationPanelController = new PanelController (configurationPanelAnimator, configurationPanelCanvasGroup);
		_creditsPanelController = new PanelController (creditsPanelAnimator, creditsPanelCanvasGroup);
	}

	void Start()
	{
		// Read in Start rather than Awake. ModalPanelDisplay sets its singleton in its own Awake,
		// and Unity runs every Awake in the scene before any Start.
		_myGameDataManager = GameDataManager.singleton;
		_myGameAudioManager = GameAudioManager.singleton;
		_myOtherSettingsManager = OtherSettingsManager.singleton;
		_myModalPanelDisplay = ModalPanelDisplay.singleton;
		_mySceneLoadingCanvasDisplay = SceneLoadingCanvasDisplay.singleton;
		_myUISFXManager = UISFXManager.singleton;
		_myLanguageManager = LanguageManager.singleton;

		if(_myLanguageManager.currentLanguage == Language.Chinese)
		{
			logoChineseGameObject.SetActive(true);
			logoEnglishGameObject.SetActive(false);
		}
		else
		{
			logoChineseGameObject.SetActive(false);
			logoEnglishGameObject.SetActive(true);
		}

		// Fades out the loading cover left from the scene transition.
		_mySceneLoadingCanvasDisplay.DelayedFadeOut ();

		// A player with no default profile goes straight to profile creation.
		// ConfirmButtonOnCPPPIsClicked then sets the flag and routes to the start panel.
		if (_myGameDataManager.hasDefaultCurrentPlayerProfile) 
		{
			OpenStartPanel ();
		}
		else 
		{
			OpenCreatePlayerProfilePanel ();
		}
	}


	//Called when player clicks switch player profile
	public void ChangePlayerProfileButtonIsClicked()
	{
		if (_startPanelController.ClosePanel ()) 
		{
			// Invoke looks the method up by its name string, so renaming OpenPlayerProfilePanel
			// would silently stop this call.
			Invoke ("OpenPlayerProfilePanel", PanelController.longClosePanelAnimationDuration);

			_myUISFXManager.AButtonIsClicked ();
		}
	}

	//Called when player clicks Single Player Mode
	public void SinglePlayerModeButtonIsClicked()
	{
		if (_startPanelController.PanelIsOpen ()) 
		{
			// Loading waits for fadeInDuration so the screen is covered before the scene switches.
			// The start panel stays open, so a second click before then schedules a second load.
			_mySceneLoadingCanvasDisplay.FadeIn ();
			Invoke ("LaunchSinglePlayerScene", _mySceneLoadingCanvasDisplay.fadeInDuration);

			_myUISFXManager.AButtonIsClicked ();
		}
	}

	//Called when player clicks Multiplayer Mode
	public void MultiplayerModeButtonIsClicked()
	{
		if (_startPanelController.PanelIsOpen ()) 
		{
			_mySceneLoadingCanvasDisplay.FadeIn ();
			Invoke ("LaunchMultiplayerScene", _mySceneLoadingCanvasDisplay.fadeInDuration);

			_myUISFXManager.AButtonIsClicked ();
		}
	}
		
	//Called when player clicks Adjust Configuration
	public void AdjustConfigurationButtonIsClicked()
	{
		if (_startPanelController.ClosePanel ()) 
		{
			Invoke ("OpenConfigurationPanel", PanelController.longClosePanelAnimationDuration);

			_myUISFXManager.AButtonIsClicked ();
		}
	}

	//Called when player clicks Check Credits
	public void CheckCreditsButtonIsClicked()
	{
		if (_startPanelController.ClosePanel ()) 
		{
			Invoke ("OpenCreditsPanel", PanelController.longClosePanelAnimationDuration);

			_myUISFXManager.AButtonIsClicked ();
		}
	}

	void OpenStartPanel()
	{
		_startPanelController.OpenPanel ();
	}

	void LaunchSinglePlayerScene()
	{
		SceneManager.LoadScene ("Menu_Single_Player");
	}

	void LaunchMultiplayerScene()
	{
		SceneManager.LoadScene ("Menu_Multiplayer");
	}


	//Called when player clicks Return on PPP
	public void ReturnToSPButtonOnPPPIsClicked()
	{
		if (_playerProfilesPanelController.ClosePanel ()) 
		{
			Invoke ("OpenStartPanel", PanelController.longClosePanelAnimationDuration);

			_myUISFXManager.AButtonIsClicked ();
		}
	}
		
	//Called when player clicks Create Player Profile Button on PP Panel
	public void ACreatePlayerProfileButtonIsClicked(int playerProfileIndex)
	{
		if (_playerProfilesPanelController.ClosePanel ()) 
		{
			// The current profile switches to the chosen slot first, so the later
			// CreateNewPlayerProfile call writes into that slot.
			_myGameDataManager.SwitchCurrentPlayerProfile (playerProfileIndex);

			Invoke ("OpenCreatePlayerProfilePanel", PanelController.longClosePanelAnimationDuration);

			_myUISFXManager.AButtonIsClicked ();
		}
	}

	//Called when player clicks Switch Button on PP Panel
	public void ASwitchButtonIsClicked(int playerProfileIndex)
	{
		// No panel gate: the profiles panel stays open and refreshes to show the new current
		// profile.
		_myGameDataManager.SwitchCurrentPlayerProfile (playerProfileIndex);

		UpdatePlayerProfilePanelDisplays ();

		_myUISFXManager.AButtonIsClicked ();
	}


	//Called when player clicks Delete Profile Button on PP Panel
	public void ADeleteButtonIsClicked(int playerProfileIndex)
	{
		// The profile is only deleted after the modal's confirm button is clicked; cancel just
		// closes the modal.
		_myModalPanelDisplay.PopUpModalPanel
		(
			new ModalPanelDetails
			{
				question = _myLanguageManager.GetString ("MainMenuCanvas_001"),
				confirmAction = () =>
				{
					// The lambda captures playerProfileIndex, so confirm deletes the slot whose
					// button opened this modal.
					ConfirmDeletingPlayerProfile(playerProfileIndex);
				},
				cancelAction = CloseModalPanel
			}
		);

		_myUISFXManager.AButtonIsClicked ();
	}

	void OpenPlayerProfilePanel()
	{
		_playerProfilesPanelController.OpenPanel ();

		UpdatePlayerProfilePanelDisplays ();
	}

	void ConfirmDeletingPlayerProfile(int index)
	{
		// Deletion happens only if the modal actually closes, so a click during its animation
		// deletes nothing.
		if (_myModalPanelDisplay.modalPanelController.ClosePanel ()) 
		{
			_myGameDataManager.myGameData.DeletePlayerProfile (index);

			UpdatePlayerProfilePanelDisplays ();
		}
	}

	void UpdatePlayerProfilePanelDisplays()
	{
		// Exactly three slots are refreshed, so playerProfilePanelDisplayArray needs at least
		// three entries or this throws.
		for (int x = 0; x < 3; x++) 
		{
			playerProfilePanelDisplayArray [x].UpdateDisplay ();
		}
	}

	//Called when player clicks Any DifficultyToggle
	public void SetGameDifficulty(int gameDifficultyInt)
	{
		if (_didClickToggle) 
		{
			// The int is cast with no range check. Only the pending choice is stored, and nothing
			// is saved until Confirm.
			_tempGameDifficulty = (GameDifficulty)gameDifficultyInt;

			_myUISFXManager.AToggleIsClicked ();
		}
	}

	//Called when player clicks Confirm on CPP
	public void ConfirmButtonOnCPPPIsClicked()
	{
		// An empty name shows a modal with only a confirm button, which closes it. Nothing is
		// created.
		if (createPlayerNameInputField.text != string.Empty) 
		{
			if (_createPlayerProfilePanelController.ClosePanel ()) 
			{
				_myGameDataManager.currentPlayerProfile.CreateNewPlayerProfile (createPlayerNameInputField.text, _tempGameDifficulty);

				// A set flag means a profile already existed and the player came from the profiles
				// panel, so they go back there. Otherwise this is the first profile, created at
				// startup: the player goes to the start panel and the flag is set.
				if (_myGameDataManager.hasDefaultCurrentPlayerProfile) 
				{
					Invoke ("OpenPlayerProfilePanel", PanelController.longClosePanelAnimationDuration);
				}
				else 
				{
					Invoke ("OpenStartPanel", PanelController.longClosePanelAnimationDuration);

					_myGameDataManager.hasDefaultCurrentPlayerProfile = true;
				}

				_myUISFXManager.AButtonIsClicked ();
			}
		}
		else 
		{
			_myModalPanelDisplay.PopUpModalPanel
			(
				new ModalPanelDetails 
				{
					question = _myLanguageManager.GetString ("MainMenuCanvas_002"),
					confirmAction = CloseModalPanel
				}
			);

			_myUISFXManager.AButtonIsClicked ();
		}
	}

	//Open CPP
	void OpenCreatePlayerProfilePanel()
	{
		_createPlayerProfilePanelController.OpenPanel ();

		// Cleared after opening so every visit starts with an empty name.
		createPlayerNameInputField.text = string.Empty;
	}


	//Close Modal Panel
	void CloseModalPanel()
	{
		_myModalPanelDisplay.modalPanelController.ClosePanel ();
	}

	//Called when player clicks Music Toggle
	public void MusicToggleIsClicked(bool newbool)
	{
		if (_didClickToggle) 
		{
			_myGameAudioManager.myAudioSettingData.ToggleMusic (newbool);

			_myUISFXManager.AToggleIsClicked ();
		}
	}

	//Called when player clicks Sound Effects Toggle
	public void SoundEffectsToggleIsClicked(bool newbool)
	{
		if (_didClickToggle) 
		{
			_myGameAudioManager.myAudioSettingData.ToggleSFX (newbool);

			_myUISFXManager.AToggleIsClicked ();
		}
	}

	//Called when player clicks Performance Toggle
	public void PerformanceToggleIsClicked(bool newbool)
	{
		if (_didClickToggle) 
		{
			_myOtherSettingsManager.myOtherSettingsData.ToggleFixedDeltaTime (newbool);

			_myUISFXManager.AToggleIsClicked ();
		}
	}

	//Called when player clicks Any Game Difficulty Toggle
	public void ChangeGameDifficulty(int gameDifficultyInt)
	{
		if (_didClickToggle) 
		{
			// Unlike SetGameDifficulty, this writes straight to the current profile as soon as the
			// toggle changes.
			_myGameDataManager.currentPlayerProfile.ChangeGameDifficulty ((GameDifficulty)gameDifficultyInt);

			_myUISFXManager.AToggleIsClicked ();
		}
	}

	//Called when player clicks Confirm on CP
	public void ConfirmButtonOnCPIsClicked()
	{
		if (_configurationPanelController.ClosePanel ()) 
		{
			Invoke ("OpenStartPanel", PanelController.longClosePanelAnimationDuration);

			_myUISFXManager.AButtonIsClicked ();
		}
	}

	//Open CP
	void OpenConfigurationPanel()
	{
		_configurationPanelController.OpenPanel ();

		UpdateConfigurationPanelDisplays ();
	}

	void UpdateConfigurationPanelDisplays()
	{
		// Suppresses the toggle handlers while stored values are copied into the toggles, then
		// re-enables them.
		_didClickToggle = false;

		musicToggle.isOn = _myGameAudioManager.myAudioSettingData.musicOn;
		soundEffectsToggle.isOn = _myGameAudioManager.myAudioSettingData.sfxOn;

		performanceToggle.isOn = _myOtherSettingsManager.myOtherSettingsData.useHigherFixedDeltaTime;

		// The difficulty enum's int value indexes gameDifficultyToggles, so each enum value needs
		// a matching toggle at that position. Only the matching toggle is set on here.
		gameDifficultyToggles [(int)_myGameDataManager.currentPlayerProfile.gameDifficulty].isOn = true;

		_didClickToggle = true;
	}

	//Called when player clicks Return on CrP
	public void ReturnToSPButtonOnCrPIsClicked()
	{
		if (_creditsPanelController.ClosePanel ()) 
		{
			Invoke ("OpenStartPanel", PanelController.longClosePanelAnimationDuration);

			_myUISFXManager.AButtonIsClicked ();
		}
	}

	//Open CrP
	void OpenCreditsPanel()
	{
		_creditsPanelController.OpenPanel ();
	}
}
