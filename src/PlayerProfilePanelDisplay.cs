/*
 * Shows one save slot of the profile menu, chosen by playerProfileIndex. Awake applies the current
 * language font to the texts. UpdateDisplay reads the profile at that index and shows either the
 * create button for an empty slot or a details panel with the name, single player progress and
 * multiplayer stats. The button handlers forward the slot index to the main menu display.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Display information of a player profile.
/// </summary>
public class PlayerProfilePanelDisplay : MonoBehaviour
{
	/// <summary>
	/// Index into the game data's playerProfiles array; it is also compared with
	/// currentPlayerProfileIndex to detect the active profile.
	/// </summary>
	public int playerProfileIndex;

	public GameObject existingPlayerProfilePanelGameObject;
	public GameObject createPlayerProfileButtonGameObject;

	public GameObject switchButtonGameObject;
	public GameObject deleteButtonGameObject;
	/// <summary>
	/// The current profile label game object.
	/// </summary>
	public GameObject currentProfileLabelGameObject;
	/// <summary>
	/// The player name text.
	/// </summary>
	public Text playerNameText;
	/// <summary>
	/// The single player progress level text.
	/// </summary>
	public Text singlePlayerProgressText;
	/// <summary>
	/// The multiplayer wins number text.
	/// </summary>
	public Text multiplayerWinsText;
	/// <summary>
	/// The multiplayer win rate text.
	/// </summary>
	public Text multiplayerWinRateText;

	public MainMenuCanvasDisplay mainMenuCanvasDisplayScript;
	public Image playerInfoBackgroundImage;
	public Sprite activeLabelSprite;
	public Sprite inactiveLabelSprite;

	private PlayerProfile _myPlayerProfile;
	private LanguageManager _myLanguageManager;

	void Awake ()
	{
		_myLanguageManager = LanguageManager.singleton;
		playerNameText.font = _myLanguageManager.currentFont;
		singlePlayerProgressText.font = _myLanguageManager.currentFont;
		multiplayerWinsText.font = _myLanguageManager.currentFont;
		multiplayerWinRateText.font = _myLanguageManager.currentFont;
	}

	/// <summary>
	/// Updates the display.
	/// </summary>
	public void UpdateDisplay ()
	{
		// The index must lie within the profiles array. The profile is read again on every call,
		// so changes in the game data appear on the next update.
		_myPlayerProfile = GameDataManager.singleton.myGameData.playerProfiles [playerProfileIndex];

		// An empty player name marks an unused slot, which shows only the create button.
		if (_myPlayerProfile.playerName == string.Empty) {
			createPlayerProfileButtonGameObject.SetActive (true);
			existingPlayerProfilePanelGameObject.SetActive (false);
		} else {
			createPlayerProfileButtonGameObject.SetActive (false);
			existingPlayerProfilePanelGameObject.SetActive (true);

			// The active profile hides both the switch and delete buttons, and shows the
			// current-profile label with the active background sprite.
			if (playerProfileIndex == GameDataManager.singleton.myGameData.currentPlayerProfileIndex) {
				switchButtonGameObject.SetActive (false);
				deleteButtonGameObject.SetActive (false);	
				currentProfileLabelGameObject.SetActive (true);
				playerInfoBackgroundImage.sprite = activeLabelSprite;
			} else {
				switchButtonGameObject.SetActive (true);
				deleteButtonGameObject.SetActive (true);	
				currentProfileLabelGameObject.SetActive (false);
				playerInfoBackgroundImage.sprite = inactiveLabelSprite;
			}

			playerNameText.text = _myLanguageManager.GetString ("PlayerProfilePanel_101") + _myPlayerProfile.playerName;
			singlePlayerProgressText.text = _myLanguageManager.GetString ("PlayerProfilePanel_102");
			// Progress values 0 to 7 each append their own text after the label. Any other value
			// logs an error and leaves only the label.
			switch (_myPlayerProfile.singlePlayerProgress) {
			case 0:			
				singlePlayerProgressText.text += _myLanguageManager.GetString ("PlayerProfilePanel_201");
				break;
			case 1:			
				singlePlayerProgressText.text += _myLanguageManager.GetString ("PlayerProfilePanel_202");
				break;
			case 2:
				singlePlayerProgressText.text += _myLanguageManager.GetString ("PlayerProfilePanel_203");
				break;
			case 3:
				singlePlayerProgressText.text += _myLanguageManager.GetString ("PlayerProfilePanel_204");
				break;
			case 4:
				singlePlayerProgressText.text += _myLanguageManager.GetString ("PlayerProfilePanel_205");
				break;
			case 5:
				singlePlayerProgressText.text += _myLanguageManager.GetString ("PlayerProfilePanel_206");
				break;
			case 6:
				singlePlayerProgressText.text += _myLanguageManager.GetString ("PlayerProfilePanel_207");
				break;
			case 7:
				singlePlayerProgressText.text += _myLanguageManager.GetString ("PlayerProfilePanel_208");
				break;
			default:
				Debug.LogError ("Single player progress is wrong!");
				break;
			}
	
			multiplayerWinsText.text = string.Format ("{0}{1}", _myLanguageManager.GetString ("PlayerProfilePanel_103"), _myPlayerProfile.multiplayerWins);
			// -1 is treated as having no win rate and is shown as "-". Otherwise the P1 format
			// shows the fraction as a percentage with one decimal; for example, 0.625 becomes 62.5
			// with the culture's percent sign.
			if (_myPlayerProfile.multiplayerWinRate != -1f) {
				multiplayerWinRateText.text = string.Format ("{0}{1:P1}", _myLanguageManager.GetString ("PlayerProfilePanel_104"), _myPlayerProfile.multiplayerWinRate);
			} else {
				multiplayerWinRateText.text = _myLanguageManager.GetString ("PlayerProfilePanel_104") + "-";
			}
		}
	}

	/// <summary>
	/// Creates the player profile.
	/// </summary>
	public void CreatePlayerProfileButtonIsClicked ()
	{
		// Each button handler only forwards this slot's index to the main menu display.
		mainMenuCanvasDisplayScript.ACreatePlayerProfileButtonIsClicked (playerProfileIndex);
	}

	/// <summary>
	/// Switch the player profile.
	/// Used by OnClick method in primary menu profile panel.
	/// </summary>
	public void SwitchButtonIsClicked ()
	{
		mainMenuCanvasDisplayScript.ASwitchButtonIsClicked (playerProfileIndex);
	}
	
	/// <summary>
	/// Delete the player profile.
	/// Used by OnClick method in primary menu profile panel.
	/// </summary>
	public void DeleteButtonIsClicked ()
	{
		mainMenuCanvasDisplayScript.ADeleteButtonIsClicked (playerProfileIndex);
	}
}
