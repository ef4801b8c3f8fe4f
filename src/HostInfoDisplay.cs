/*
 * Shows one discovered host in the multiplayer menu and lets the player join it. Init caches the
 * manager singletons and applies the current language font, and must run before
 * UpdateHostInfoDisplay, which fills the texts from a HostInfo and stores its address, map index
 * and player cap. JoinGameButtonIsClicked later reads those stored values to configure and start
 * the lobby client.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

/// <summary>
/// Display host info in multiplayer menu.
/// </summary>
public class HostInfoDisplay : MonoBehaviour
{
	public Text mapNameText;
	public Text hostPlayerNameText;
	public Text playerNumberText;

	public Button joinGameButton;

	private MapDataManager _myMapDataManager;
	private NorvinixNetworkLobbyManager _myNetworkLobbyManager;

	private ModalPanelDisplay _myModalPanelDisplay;
	private UISFXManager _myUISFXManager;
	private LanguageManager _myLanguageManager;

	/// <summary>
	/// Address, player cap and map index are kept from the last UpdateHostInfoDisplay call so the
	/// join handler can use them later.
	/// </summary>
	private string _myIpAddress;
	private int _maxPlayersNumber;
	private int _mapIndex;

	public string myIpAddress {
		get {
			return _myIpAddress;
		}
	}

	/// <summary>
	/// Init display text font.
	/// </summary>
	public void Init ()
	{
		_myMapDataManager = MapDataManager.singleton;
		_myNetworkLobbyManager = (NorvinixNetworkLobbyManager)NetworkManager.singleton;
		_myModalPanelDisplay = ModalPanelDisplay.singleton;
		_myUISFXManager = UISFXManager.singleton;

		_myLanguageManager = LanguageManager.singleton;
		mapNameText.font = _myLanguageManager.currentFont;
		hostPlayerNameText.font = _myLanguageManager.currentFont;
		playerNumberText.font = _myLanguageManager.currentFont;
	}

	/// <summary>
	/// Updates the host info display.
	/// </summary>
	/// <param name="newHostInfo">New host info.</param>
	public void UpdateHostInfoDisplay (HostInfo newHostInfo)
	{
		mapNameText.text = _myMapDataManager.GetMapInfo (newHostInfo.mapIndex).mapDisplayName;
		_mapIndex = newHostInfo.mapIndex;
		hostPlayerNameText.text = newHostInfo.hostPlayerName;
		playerNumberText.text = newHostInfo.playerNumberString;
		_myIpAddress = newHostInfo.ipAddress;

		// playerNumberString is "in lobby/max". For example, "2/4" gives 2 and 4 and leaves the
		// button enabled, while "4/4" disables it. On a malformed string the texts above are
		// already set, but the cap and button state keep their previous values.
		string[] array = newHostInfo.playerNumberString.Split ('/');
		int playersInLobby;
		int maxPlayers;
		if (array.Length != 2
		    || !int.TryParse (array [0], out playersInLobby)
		    || !int.TryParse (array [1], out maxPlayers)) {
			Debug.LogError ("Wrong received message from broadcast.");
			return;
		}
		_maxPlayersNumber = maxPlayers;
		if (playersInLobby == _maxPlayersNumber) {
			joinGameButton.interactable = false;	
		} else {
			joinGameButton.interactable = true;	
		}
	}

	/// <summary>
	/// Called when join game button pressed.
	/// </summary>
	public void JoinGameButtonIsClicked ()
	{
		// Player become client
		_myNetworkLobbyManager.networkAddress = _myIpAddress;
		// Address, cap and play scene are written to the lobby manager before StartClient, so the
		// client connects with them. The selected map is also recorded in MapDataManager.
		_myNetworkLobbyManager.maxPlayers = _maxPlayersNumber;
		_myNetworkLobbyManager.playScene = _myMapDataManager.GetMapInfo (_mapIndex).mapSceneName;
		_myMapDataManager.SetSelectedMapInfo (_mapIndex);
		_myNetworkLobbyManager.StartClient ();

		// Tell player reconnecting
		_myModalPanelDisplay.PopUpModalPanel (new ModalPanelDetails () {
			question = _myLanguageManager.GetString ("HostInfo_001"),
			cancelAction = CloseModalPanel
		});

		_myUISFXManager.AButtonIsClicked ();
	}

	/// <summary>
	/// Closes the modal panel.
	/// Used by OnClick method in modal panel.
	/// </summary>
	private void CloseModalPanel ()
	{
		_myModalPanelDisplay.modalPanelController.ClosePanel ();
	}
}
