/*
 * Finds LAN games through NetworkTransport broadcasts. A hosting player calls StartAsServer, which
 * opens a transport host on the broadcast port and advertises "mapIndex:playerName:inLobby/max". A
 * browsing player calls StartAsClient, after which Update drains incoming events every frame and
 * feeds each broadcast to OnReceivedBroadcast, which keeps myHostInfoList and the menu display in
 * step. _hostID, _running, _isServer and _isClient are shared state: a start call is refused while
 * a host exists, and StopBroadcast resets them so either role can start again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Custom network discovery and handles the broadcast.
/// </summary>
public class NorvinixNetworkDiscovery : MonoBehaviour
{
	/// <summary>
	/// Set by the first instance in Awake; any later instance destroys its own game object.
	/// </summary>
	public static NorvinixNetworkDiscovery singleton;

	private PlayerProfile _myPlayerProfile;
	private MapDataManager _myMapDataManager;
	private NorvinixNetworkLobbyManager _myNetworkLobbyManager;

	public List<HostInfo> myHostInfoList;
	private bool _isExistingHost;
	private bool _isSameHostInfo;

	[HideInInspector] public int 
		_connectionId, 
		_channelId, 
		_receivedSize;
	public MultiplayerMenuCanvasDisplay myMultiplayerMenuDisplay;

	const int MAX_BROADCAST_MSG_SIZE = 1024;
	private byte[] _msgOutBuffer;
	private byte[] _msgInBuffer;
	private HostTopology _defaultTopology;
	private int _broadcastPort = 31800;
	private int _broadcastKey = 114;
	private int _broadcastVersion = 1;
	private int _broadcastSubVersion = 1;
	private string _broadcastData = "dyy";

	private int _hostID = -1;
	private bool _running;
	private bool _isServer;
	private bool _isClient;
	private byte _error;
	private NetworkEventType _networkEvent;

	private string _senderAddr;
	[HideInInspector] public int _senderPort;

	private bool _broadcastHasStarted;

	void Awake ()
	{
		// Set up singleton.
		if (singleton == null) {
			singleton = this;
			Init ();
		} else if (singleton != this) {
			Destroy (gameObject);
		}
	}

	void Start ()
	{
		_myPlayerProfile = GameDataManager.singleton.currentPlayerProfile;
		_myMapDataManager = MapDataManager.singleton;
		_myNetworkLobbyManager = (NorvinixNetworkLobbyManager)NetworkManager.singleton;	
	}

	void Update ()
	{
		// Only the client role reads events. The do/while calls ReceiveFromHost until it reports
		// Nothing, so every event queued since the last frame is handled in one Update.
		if (!_isClient) {
			return;
		}

		// Client receive messages from a broadcast host.
		do {
			_networkEvent = NetworkTransport.ReceiveFromHost (_hostID, out _connectionId, out _channelId, _msgInBuffer, MAX_BROADCAST_MSG_SIZE, out _receivedSize, out _error);
			if (_networkEvent == NetworkEventType.BroadcastEvent) {
				// A fresh buffer receives the broadcast payload. The payload is decoded as UTF-16
				// and passed to OnReceivedBroadcast together with the sender's address.
				_msgInBuffer = new byte[MAX_BROADCAST_MSG_SIZE];
				NetworkTransport.GetBroadcastConnectionMessage (_hostID, _msgInBuffer, MAX_BROADCAST_MSG_SIZE, out _receivedSize, out _error);	

				NetworkTransport.GetBroadcastConnectionInfo (_hostID, out _senderAddr, out _senderPort, out _error);
				OnReceivedBroadcast (_senderAddr, BytesToString (_msgInBuffer));
			}
		} while(_networkEvent != NetworkEventType.Nothing);
	}

	/// <summary>
	/// Start broadcast as a server.
	/// </summary>
	public void StartAsServer ()
	{
		if (_hostID != -1 || _running) {
			Debug.LogWarning ("NetworkDiscovery StartAsServer already started");
			return;
		}

		// Create host as a server and start doing broadcast updates.
		_hostID = NetworkTransport.AddHost (_defaultTopology, _broadcastPort);
		if (_hostID == -1) {
			Debug.LogError ("NetworkDiscovery StartAsServer - addHost failed");
			return;
		}

		UpdateBroadcastData ();

		if (!NetworkTransport.StartBroadcastDiscovery (_hostID, _broadcastPort, _broadcastKey, _broadcastVersion, _broadcastSubVersion, _msgOutBuffer, _msgOutBuffer.Length, 600, out _error)) {
			Debug.LogError ("NetworkDiscovery StartBroadcast failed err: " + _error);
			return;
		}
		// Marks the broadcast as active. From one second on, BroadcastUpToDateMessage toggles it
		// every second to refresh the payload.
		_broadcastHasStarted = true;

		// Try update messages.
		InvokeRepeating ("BroadcastUpToDateMessage", 1f, 1f);

		_running = true;
		_isServer = true;
	}
	
	/// <summary>
	/// Start broadcast as a client.
	/// </summary>
	public void StartAsClient ()
	{
		if (_hostID != -1 || _running) {
			Debug.LogWarning ("NetworkDiscovery StartAsClient already started");
			return;
		}
		_hostID = NetworkTransport.AddHost (_defaultTopology, _broadcastPort);
		if (_hostID == -1) {
			Debug.LogError ("NetworkDiscovery StartAsClient - addHost failed");
			return;
		}

		// Start receive host info.
		myHostInfoList = new List<HostInfo> ();
		// The input buffer and the empty host list must exist before Update starts reading, which
		// begins once _isClient is set below.
		_msgInBuffer = new byte[MAX_BROADCAST_MSG_SIZE];
		// Uses the same key, version and subversion as StartAsServer, so this client accepts that
		// server's broadcasts.
		NetworkTransport.SetBroadcastCredentials (_hostID, _broadcastKey, _broadcastVersion, _broadcastSubVersion, out _error);

		_running = true;
		_isClient = true;
	}

	/// <summary>
	/// Stop the broadcast.
	/// </summary>
	public void StopBroadcast ()
	{
		if (_hostID == -1) {
			Debug.LogError ("NetworkDiscovery StopBroadcast not initialized");
			return;
		}
		if (!_running) {
			Debug.LogWarning ("NetworkDiscovery StopBroadcast not started");
			return;
		}
		// The server role cancels the refresh timer and stops any active broadcast, and the client
		// role drops its host list. The host is then removed and every flag is reset, so a later
		// start call passes its guard.
		if (_isServer) {
			CancelInvoke ();
			if (_broadcastHasStarted) {
				NetworkTransport.StopBroadcastDiscovery ();
				_broadcastHasStarted = false;
			}
		}
		if (_isClient) {
			myHostInfoList = null;
		}
		NetworkTransport.RemoveHost (_hostID);
		_hostID = -1;
		_running = false; 
		_isServer = false;
		_isClient = false;
		_msgInBuffer = null;
	}

	/// <summary>
	/// Parses received broadcast messages and updates current host info.
	/// Called by a client.
	/// </summary>
	public void OnReceivedBroadcast (string fromAddress, string data)
	{
		// Format of received broadcast: mapIndex:playerName:numberInLobby/maxNumber
		string[] messageParts = data.Split (':');
		// For example, "2:Ann:1/4" splits into map 2, host name "Ann" and count "1/4". A name
		// containing ':' yields more than three parts, so the message is dropped.
		if (messageParts.Length != 3) {
			Debug.LogError ("Wrong received message from broadcast.");
			return;
		}

		int mapIndex;
		// Non-numeric or negative map indices and player counts are rejected before any HostInfo
		// is built.
		if (!int.TryParse (messageParts [0], out mapIndex) || mapIndex < 0) {
			Debug.LogError ("Wrong received message from broadcast.");
			return;
		}

		string[] lobbyCountParts = messageParts [2].Split ('/');
		int playersInLobby;
		int maxPlayers;
		if (lobbyCountParts.Length != 2
		    || !int.TryParse (lobbyCountParts [0], out playersInLobby)
		    || !int.TryParse (lobbyCountParts [1], out maxPlayers)
		    || playersInLobby < 0
		    || maxPlayers < 0) {
			Debug.LogError ("Wrong received message from broadcast.");
			return;
		}

		HostInfo newHostInfo = new HostInfo {
			ipAddress = fromAddress,
			mapIndex = mapIndex,
			hostPlayerName = messageParts [1],
			playerNumberString = messageParts [2]
		};

		// Each entry with the sender's address is compared with the new data. Identical entries
		// are left in place, and changed ones are removed so the new entry can be appended below.
		_isExistingHost = false;
		for (int i = 0; i < myHostInfoList.Count; i++) {
			if (myHostInfoList [i].ipAddress == fromAddress) {
				_isExistingHost = true;

				if (newHostInfo.IsSameHostInfo (myHostInfoList [i])) {
					_isSameHostInfo = true;
				} else {
					_isSameHostInfo = false;
					myHostInfoList.RemoveAt (i);	
				}
			}
		}

		// A new address refreshes every display. A changed known host refreshes only its own
		// display. Unchanged data adds nothing and refreshes nothing.
		if (!_isExistingHost) {
			myHostInfoList.Add (newHostInfo);
			myMultiplayerMenuDisplay.UpdateAllHostInfoDisplays ();
		} else if (!_isSameHostInfo) {
			myHostInfoList.Add (newHostInfo);
			myMultiplayerMenuDisplay.UpdateSingleHostInfoDisplay (newHostInfo);
		}
	}

	/// <summary>
	/// Clears my host info list.
	/// Just a temporary fix for new host info not cleared by a bug in UNet.
	/// </summary>
	public void ClearMyHostInfoList ()
	{
		myHostInfoList = new List<HostInfo> ();
	}

	/// <summary>
	/// Init Broadcast topology.
	/// </summary>
	private void Init ()
	{
		// Transport is initialised only if not yet started. Both roles share a topology with one
		// unreliable channel and a single connection.
		if (!NetworkTransport.IsStarted) {
			NetworkTransport.Init ();
		}

		ConnectionConfig connectionConfig = new ConnectionConfig ();
		connectionConfig.AddChannel (QosType.Unreliable);
		_defaultTopology = new HostTopology (connectionConfig, 1);
	}

	/// <summary>
	/// Updates the broadcast data.
	/// </summary>
	private void UpdateBroadcastData ()
	{
		// For example, map 3, player "Ann" and 2 of 4 slots give "3:Ann:2/4", which is 9 chars or
		// 18 bytes, since each char takes two bytes. A string of 512 or more chars would fill the
		// 1024-byte limit, so it is replaced by an empty payload.
		_broadcastData = string.Format ("{0}:{1}:{2}/{3}",
			                 _myMapDataManager.selectedMapInfo.mapIndex,
			                 _myPlayerProfile.playerName,
			                 _myNetworkLobbyManager.numberOfLobbyPlayers,
			                 _myNetworkLobbyManager.maxPlayers);

		if (_broadcastData.Length >= MAX_BROADCAST_MSG_SIZE / 2) {	
			Debug.LogError ("NetworkDiscovery Initialize - data too large. max is " + MAX_BROADCAST_MSG_SIZE);
			_broadcastData = string.Empty;
		}
		_msgOutBuffer = StringToBytes (_broadcastData);
	}

	/// <summary>
	/// Broadcasts newer message if a change in host info is detected.
	/// Called by the host.
	/// </summary>
	private void BroadcastUpToDateMessage ()
	{
		// Alternates on each repeated call: one call stops the running broadcast, and the next
		// rebuilds the payload from the current lobby state and restarts it, so listeners see
		// fresh data about every two seconds. If the restart fails, _broadcastHasStarted stays
		// false and the next call tries again.
		if (_broadcastHasStarted) {
			NetworkTransport.StopBroadcastDiscovery ();		
			_broadcastHasStarted = false; 	
		} else {
			UpdateBroadcastData ();

			if (!NetworkTransport.StartBroadcastDiscovery (_hostID, _broadcastPort, _broadcastKey, _broadcastVersion, _broadcastSubVersion, _msgOutBuffer, _msgOutBuffer.Length, 600, out _error)) {
				Debug.LogError ("NetworkDiscovery StartBroadcast failed err: " + _error);
				return;
			}
			_broadcastHasStarted = true;
		}
	}
	
	/// <summary>
	/// Convert the string to byte array.
	/// </summary>
	private static byte[] StringToBytes (string str)
	{
		// Copies the raw UTF-16 chars at two bytes each, so "ab" becomes 4 bytes.
		byte[] bytes = new byte[str.Length * sizeof(char)];
		Buffer.BlockCopy (str.ToCharArray (), 0, bytes, 0, bytes.Length);
		return bytes;
	}
	
	/// <summary>
	/// Convert the byte array back to a string.
	/// </summary>
	private static string BytesToString (byte[] bytes)
	{
		char[] chars = new char[bytes.Length / sizeof(char)];
		Buffer.BlockCopy (bytes, 0, chars, 0, bytes.Length);
		return new string (chars);
	}
}
