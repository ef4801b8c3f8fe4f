using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.SceneManagement;

/// <summary>
/// Tiny modification to existing lobby player class.
/// A player's name updating is added.
/// </summary>
public class NorvinixNetworkLobbyPlayer : NetworkLobbyPlayer
{
	[SyncVar]
	public string
		playerName;

	private PlayerProfile _myPlayerProfile;
	private MultiplayerMenuCanvasDisplay _myMultiplayerMenuDisplay;
	private ModalPanelDisplay _myModalPanelDisplay;

	public override void OnStartLocalPlayer ()
	{
		// Retrieve local player profile info and send it to every other players.
		_myPlayerProfile = GameDataManager.singleton.currentPlayerProfile;
		// The name is set through a command so the server assigns the SyncVar and it reaches every
		// client.
		CmdSetPlayerName (_myPlayerProfile.playerName);

		if (!_myModalPanelDisplay) {
			_myModalPanelDisplay = ModalPanelDisplay.singleton;	
		}

		// A joining client directly closes its connecting modal panel and stops listening for broadcasts.
		if (!isServer) {
			_myModalPanelDisplay.modalPanelController.ForceClosePanel ();
			NorvinixNetworkDiscovery.singleton.StopBroadcast ();
		}
	}

	public override void OnClientEnterLobby ()
	{
		if (!_myMultiplayerMenuDisplay) {
			if (MultiplayerMenuCanvasDisplay.singleton) {
				_myMultiplayerMenuDisplay = MultiplayerMenuCanvasDisplay.singleton;
			} else {
				// Without the multiplayer menu, as in a play scene, the lobby display update is
				// skipped.
				return;
			}
		}
		
		_myMultiplayerMenuDisplay.EnterLobbyFromSGP ();
		_myMultiplayerMenuDisplay.UpdateLobbyDisplay ();
	}

	/// <summary>
	/// Some how this method is called at the beginning of each play scene! So have to check some states.
	/// It also updates reversely the removed player's name from each other(i don't know why having to do)
	/// </summary>
	void OnDestroy ()
	{
		if (!_myMultiplayerMenuDisplay) {
			if (MultiplayerMenuCanvasDisplay.singleton) {
				_myMultiplayerMenuDisplay = MultiplayerMenuCanvasDisplay.singleton;
			} else {
				return;
			}
		}
		
		_myMultiplayerMenuDisplay.UpdateLobbyDisplay ();
	}

	/// <summary>
	/// Commands for each player in lobby to update player name of this player.
	/// </summary>
	/// <param name="name">Name.</param>
	[Command]
	private void CmdSetPlayerName (string name)
	{
		playerName = name;
	}

	/// <summary>
	/// Fades in the scene loading screen upon server command. Used in multiplayer.
	/// </summary>
	[ClientRpc]
	public void RpcFadeInSceneLoadingScreen ()
	{
		SceneLoadingCanvasDisplay.singleton.FadeIn ();
	}
}
