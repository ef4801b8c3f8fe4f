using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

/// <summary>
/// Tiny modification to existing network lobbu manager class.
/// </summary>
public class NorvinixNetworkLobbyManager : NetworkLobbyManager
{
	private ModalPanelDisplay _myModalPanelDisplay;
	private int _numberOfLobbyPlayers;
	public bool isNormalDisconnectFromServer;
	public bool isNormalDisconnectFromClient;

	public int numberOfLobbyPlayers {
		get {
			// Only filled lobby slots are counted, so empty slots do not raise the number
			// broadcast to clients.
			_numberOfLobbyPlayers = 0;
			for (int i = 0; i < lobbySlots.Length; i++) {
				if (lobbySlots [i] != null) {
					_numberOfLobbyPlayers++;
				}
			}
			return _numberOfLobbyPlayers;
		}
	}

	public override void OnLobbyStartHost ()
	{
		isNormalDisconnectFromClient = true;
	}

	public override void OnLobbyStartClient (UnityEngine.Networking.NetworkClient client)
	{
		isNormalDisconnectFromServer = false;
	}

	public override void OnLobbyServerDisconnect (UnityEngine.Networking.NetworkConnection conn)
	{
		// Unless flagged as a normal disconnect, losing a client stops the host and tells the
		// player.
		if (!isNormalDisconnectFromClient) {
			StopHost ();
			StartCoroutine (PopUpDisconnectInfo ());
		}
	}

	public override void OnLobbyClientDisconnect (UnityEngine.Networking.NetworkConnection conn)
	{
		if (!isNormalDisconnectFromServer) {
			StartCoroutine (PopUpDisconnectInfo ());
		}
	}

	public override bool OnLobbyServerSceneLoadedForPlayer (UnityEngine.GameObject lobbyPlayer, UnityEngine.GameObject gamePlayer)
	{
		NorvinixNetworkLobbyPlayer lobbyPlayerScript = lobbyPlayer.GetComponent<NorvinixNetworkLobbyPlayer> ();
		MultiplayerMode.BaseController gamePlayerScript = gamePlayer.GetComponent<MultiplayerMode.BaseController> ();
		// The game player takes the lobby slot so each player keeps the same index in the play
		// scene.
		gamePlayerScript.slot = lobbyPlayerScript.slot;
		return true;	
	}


	/// <summary>
	/// Pop up a window indicates disconnected. A native UnityEngine.GUI.Label object was not working.
	/// </summary>
	/// <returns>The disconnect info.</returns>
	private IEnumerator PopUpDisconnectInfo ()
	{
		// Wait for unfinished network operation
		yield return new WaitForSeconds (StaticVariables.networkDelayTime);

		// The notice waits until the offline scene is active so the modal panel exists and is not
		// lost in a scene change.
		while (SceneManager.GetActiveScene ().name != offlineScene) {
			yield return new WaitForSeconds (StaticVariables.networkDelayTime);
		}

		if (!_myModalPanelDisplay) {
			_myModalPanelDisplay = ModalPanelDisplay.singleton;	
		}

		_myModalPanelDisplay.PopUpModalPanel (new ModalPanelDetails () {
			question = LanguageManager.singleton.GetString ("NorvinixNetworkLobbyManager_001"),
			confirmAction = CloseModalPanel
		});

		// Play back main menu music
		PlayBackgroundMusic ();
	}

	/// <summary>
	/// Closes the modal panel.
	/// </summary>
	private void CloseModalPanel ()
	{
		_myModalPanelDisplay.modalPanelController.ClosePanel ();
	}
	
	/// <summary>
	/// Plays back ground music with a delay.
	/// </summary>
	public void DelayedPlayBackgroundMusic ()
	{
		Invoke ("PlayBackgroundMusic", StaticVariables.networkDelayTime);
	}

	/// <summary>
	/// Plays the background music.
	/// </summary>
	private void PlayBackgroundMusic ()
	{
		GameAudioManager.singleton.PlayBackgroundMusic (0f);
	}
}
