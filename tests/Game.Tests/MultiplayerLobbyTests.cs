/*
 * Plays the multiplayer menu against other LAN machines made in the test: each remote machine is a
 * NetworkTransport host that broadcasts or listens, and Host's RemoteHost and RemoteClient calls
 * play the far end of a lobby. The helpers build on each other. OpenMultiplayerMenu reaches the
 * start panel; HostGame and GoToLobby open this player's own lobby; FindRemoteHost,
 * EnterRemoteLobby and JoinRemoteHost join another lobby; JoinAsRemotePlayer brings a peer into
 * this one. Broadcasts use the form map index:host name:players/maximum, which is what the search
 * rows show and what the host sends.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MultiplayerMode;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

// The other machines of the LAN are played with the networking stand-in: remote hosts broadcast
// and listen with NetworkTransport on the game's discovery port, key and versions, a remote
// host's lobby arrives through Host.RemoteHost*, and a remote player joins through
// Host.ConnectRemoteClient.
public class MultiplayerLobbyTests : GameTest
{
    const string Menu = "MultiplayerMenuCanvas/";
    const string Start = Menu + "StartPanel";
    const string Search = Menu + "SearchGamePanel";
    const string Lobby = Menu + "LobbyPanel";
    const string HostPanel = Menu + "HostGamePanel";
    const string ModalPanel = "ModalPanelCanvas/ModalPanel";
    const string Modal = ModalPanel + "/Dialogue/";
    const int Port = 31800, Key = 114, Version = 1, SubVersion = 1;

    // From the first scene, with a new profile, to the multiplayer start panel.
    void OpenMultiplayerMenu()
    {
        StartAtMainMenu();
        CreateProfile();
        Click("MainMenuCanvas/StartPanel/MultiplayerButton");
        // The wait covers both the scene and its open start panel, so a test's first Click finds
        // the panel shown.
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "Menu_Multiplayer" && IsOpen(Start), 5f));
    }

    static void HostGame(int map)
    {
        Click(Start + "/HostGameButton");
        GoToLobby(map);
    }

    static void GoToLobby(int map)
    {
        // The map must be chosen first, because GoToLobbyButton is not interactable until then.
        // The extra second lets the lobby start before the caller checks it.
        Click(HostPanel + "/SelectMapButton");
        Click(Menu + "SelectMapPanel/MapButton" + map);
        Click(HostPanel + "/GoToLobbyButton");
        Host.Advance(1f);
    }

    static void ReturnToMainMenu()
    {
        Click(Start + "/ReturnButton");
        Assert.True(Host.RunUntil(Program.MainMenuIsShown, 5f));
        // Leaving for the main menu must also remove the NetworkManager, so a later visit does not
        // find one left over.
        Assert.True(NetworkManager.singleton == null);
    }

    static int RemoteMachine(int port = 0)
    {
        // The transport is started once and then kept across calls. Each call adds a separate host
        // with one connection, and port 0 lets the transport choose a free port.
        if (!NetworkTransport.IsStarted)
        {
            NetworkTransport.Init();
        }
        return NetworkTransport.AddHost(new HostTopology(new ConnectionConfig(), 1), port);
    }

    // A remote host broadcasts its game (the stand-in runs one broadcast at a time).
    static void Broadcast(int remoteHost, string message)
    {
        // UTF-16 bytes, decoded the same way in Receive.
        byte[] data = Encoding.Unicode.GetBytes(message);
        byte error;
        // The previous broadcast is stopped first, so only the latest one is ever running.
        // Host.Step then lets the game's discovery see it.
        NetworkTransport.StopBroadcastDiscovery();
        Assert.True(NetworkTransport.StartBroadcastDiscovery(remoteHost, Port, Key, Version, SubVersion, data, data.Length, 600, out error));
        Host.Step();
    }

    // A remote machine that listens for games on the LAN.
    static int Listen()
    {
        // Only the listener binds the discovery port and sets the matching credentials, so it
        // hears the game's broadcasts.
        int listener = RemoteMachine(Port);
        byte error;
        NetworkTransport.SetBroadcastCredentials(listener, Key, Version, SubVersion, out error);
        return listener;
    }

    // The next broadcast that the listener gets, polling each frame for up to 2.5 s (the game
    // stops and restarts its broadcast every second), and its sender's address; null if none.
    static string Receive(int listener, out string address)
    {
        int connection, channel, size, port;
        byte error;
        string message = null, sender = null;
        Host.RunUntil(() =>
        {
            // A null buffer of length zero only learns the event type and the size. Events other
            // than broadcasts are dropped, and polling goes on.
            if (NetworkTransport.ReceiveFromHost(listener, out connection, out channel, null, 0, out size, out error) != NetworkEventType.BroadcastEvent)
            {
                return false;
            }
            // The message is then copied into a buffer of exactly that size, and the sender's
            // address is read with it.
            byte[] buffer = new byte[size];
            NetworkTransport.GetBroadcastConnectionMessage(listener, buffer, size, out size, out error);
            NetworkTransport.GetBroadcastConnectionInfo(listener, out sender, out port, out error);
            message = Encoding.Unicode.GetString(buffer);
            return true;
        }, 2.5f);
        // If no broadcast arrives before the time runs out, message and address stay null. The
        // leaving test relies on this to show that broadcasting stopped.
        address = sender;
        return message;
    }

    static List<HostInfoDisplay> Rows()
    {
        List<HostInfoDisplay> rows = new List<HostInfoDisplay>();
        foreach (Transform row in Host.Find(Search + "/AvailableGamePanel").transform)
        {
            // Inactive children are skipped, so only rows now shown are returned, in child order.
            if (row.gameObject.activeSelf)
            {
                rows.Add(row.GetComponent<HostInfoDisplay>());
            }
        }
        return rows;
    }

    // What each row shows (the broadcast's count keeps the zero chars of the message buffer).
    static string[] Listed()
    {
        // E.g. the broadcast "2:Dave:1/2" is listed as the MapDataManager_003 text followed by "
        // Dave 1/2".
        return Rows().Select(r => r.mapNameText.text + " " + r.hostPlayerNameText.text + " " + r.playerNumberText.text.TrimEnd('\0')).ToArray();
    }

    // Searches, and finds the row of a remote host that broadcasts its lobby on map 2.
    static HostInfoDisplay FindRemoteHost(string hostName)
    {
        Click(Start + "/SearchGameButton");
        // A fresh remote machine is used on each call. Single fails if the name appears in no row
        // or in more than one.
        Broadcast(RemoteMachine(), "2:" + hostName + ":1/2");
        return Rows().Single(r => r.hostPlayerNameText.text == hostName);
    }

    // The remote host's lobby players arrive, this player's last: the remote host runs the
    // CmdSetPlayerName that this client sent, and the name comes back as the SyncVar.
    static void EnterRemoteLobby(string hostName)
    {
        // Slot 0 is the remote host's own player, named at once. The player returned in slot 1 is
        // this client's, and it gets the first argument of the last command this client sent, so
        // the lobby shows the name the game itself passed.
        Host.RemoteHostAddLobbyPlayer(0, false, new Dictionary<string, object> { { "playerName", hostName } });
        NetworkLobbyPlayer me = Host.RemoteHostAddLobbyPlayer(1, true);
        Host.RemoteHostSetSyncVar(me, "playerName", Host.sentCommands.Last().args[0]);
        Host.Advance(1.2f);
    }

    static void JoinRemoteHost(string hostName)
    {
        Assert.True(Host.Click(FindRemoteHost(hostName).joinGameButton));
        EnterRemoteLobby(hostName);
    }

    // A remote player joins this host's lobby and sends its name.
    static NetworkConnection JoinAsRemotePlayer(string name)
    {
        // RemoteCommand runs CmdSetPlayerName on this host for that peer's lobby player. The
        // assert requires the command to be accepted.
        NetworkConnection connection = Host.ConnectRemoteClient();
        Assert.True(Host.RemoteCommand(Host.RemotePlayer(connection).GetComponent<NorvinixNetworkLobbyPlayer>(), "CmdSetPlayerName", name));
        Host.Advance(1f);
        return connection;
    }

    [Fact]
    public void StartPanelShowsTheProfileNameWinsAndWinRate()
    {
        OpenMultiplayerMenu();
        Assert.Equal("Alice", TextOf(Start + "/PlayerName"));
        Assert.Equal("0", TextOf(Start + "/Wins"));
        Assert.Equal("-", TextOf(Start + "/WinRate"));

        // The stats are redrawn when the start panel opens again, hence the trip to the host panel
        // and back. One win and one loss give 1 win and a rate of 0.5, shown with P1 in the
        // current culture (e.g. "50.0%").
        GameDataManager.singleton.currentPlayerProfile.WinAMultiplayerGame();
        GameDataManager.singleton.currentPlayerProfile.LoseAMultiplayerGame();
        Click(Start + "/HostGameButton");
        Click(HostPanel + "/ReturnButton");
        Assert.Equal("1", TextOf(Start + "/Wins"));
        Assert.Equal(string.Format("{0:P1}", 0.5f), TextOf(Start + "/WinRate"));
    }

    [Fact]
    public void HostingOpensTheLobbyAndBroadcastsTheGame()
    {
        OpenMultiplayerMenu();
        // The listener exists before hosting begins, so it can hear the lobby's broadcast.
        int listener = Listen();
        Click(Start + "/HostGameButton");
        Assert.Equal(Say("MultiplayerMenuCanvas_001"), TextOf(HostPanel + "/SelectMapButton/Text"));
        Assert.False(Host.Find<Button>(HostPanel + "/GoToLobbyButton").interactable);

        GoToLobby(1);
        Assert.True(NetworkServer.active);
        Assert.True(IsOpen(Lobby));
        Assert.Equal("Alice", TextOf(Lobby + "/HostPlayer"));
        Assert.Equal(Say("MapDataManager_002"), TextOf(Lobby + "/MapDisplayName"));
        Assert.Equal("1/2", TextOf(Lobby + "/PlayerNumber"));
        // With only the host present (1/2), the game cannot be started.
        Assert.False(Host.Find<Button>(Lobby + "/StartGameButton").interactable);
        string address;
        // Map 1, the profile name, and one player of two.
        Assert.Equal("1:Alice:1/2", Receive(listener, out address));
    }

    [Fact]
    public void SearchListsEveryBroadcastGameInItsRowAndRefreshRebuildsTheList()
    {
        OpenMultiplayerMenu();
        Click(Start + "/SearchGameButton");
        Assert.True(IsOpen(Search));
        // Four remote hosts broadcast in turn. Bob's second broadcast comes from the same host, so
        // it changes his row in place instead of adding a fifth.
        int bob = RemoteMachine();
        Broadcast(bob, "0:Bob:1/2");
        Broadcast(RemoteMachine(), "1:Carol:2/2");
        Broadcast(RemoteMachine(), "2:Dave:1/2");
        Broadcast(RemoteMachine(), "5:Eve:0/2");
        // Bob's lobby fills: his row changes in place.
        Broadcast(bob, "0:Bob:2/2");
        Assert.Equal(new[]
        {
            Say("MapDataManager_001") + " Bob 2/2",
            Say("MapDataManager_002") + " Carol 2/2",
            Say("MapDataManager_003") + " Dave 1/2",
            Say("MapDataManager_006") + " Eve 0/2",
        }, Listed());
        // Only lobbies with room can be joined: the two at 2/2 are full, while Dave's 1/2 and
        // Eve's 0/2 are not.
        Assert.Equal(new[] { false, false, true, true }, Rows().Select(r => r.joinGameButton.interactable));

        // Refresh empties the list at once. Since each Broadcast stops the previous one, Bob's
        // refilled lobby is the only game still broadcasting, so it alone comes back within 0.7 s.
        Assert.True(Host.Click(Host.Find<Button>(Search + "/RefreshButton")));
        Assert.Empty(Rows());
        Host.Advance(0.7f);
        Assert.Equal(new[] { Say("MapDataManager_001") + " Bob 2/2" }, Listed());
    }

    [Fact]
    public void JoinSendsThePlayerNameAndOpensTheRemoteHostsLobby()
    {
        OpenMultiplayerMenu();
        int listener = Listen();
        HostInfoDisplay row = FindRemoteHost("Bob");
        string address;
        // The listener hears the same broadcast to learn the remote host's address, which the join
        // must copy into networkAddress.
        Receive(listener, out address);
        Assert.True(Host.Click(row.joinGameButton));
        Assert.Equal(address, NetworkManager.singleton.networkAddress);
        Assert.True(NetworkManager.singleton.isNetworkActive);
        Assert.False(NetworkServer.active);
        // Right after the click, this player is an active client but not a server, and the
        // HostInfo_001 dialog stays up until the remote lobby arrives.
        Assert.Equal(Say("HostInfo_001"), TextOf(Modal + "QuestionBackground/QuestionText"));

        EnterRemoteLobby("Bob");
        // Exactly one command goes out, and it carries the profile name.
        SentCommand sent = Assert.Single(Host.sentCommands);
        Assert.Equal("CmdSetPlayerName", sent.commandName);
        Assert.Equal(new object[] { "Alice" }, sent.args);
        Assert.False(IsOpen(ModalPanel));
        Assert.True(IsOpen(Lobby));
        Assert.Equal("Bob", TextOf(Lobby + "/HostPlayer"));
        // Joined players are listed one per line, each ending in a newline.
        Assert.Equal("Alice\n", TextOf(Lobby + "/JoinPlayers"));
        Assert.Equal("2/2", TextOf(Lobby + "/PlayerNumber"));
        Assert.Equal(Say("MapDataManager_003"), TextOf(Lobby + "/MapDisplayName"));
        Assert.False(Host.Find<Button>(Lobby + "/StartGameButton").interactable);
        // A client cannot start the game, and the discovery's host list is null once this player
        // is in a lobby.
        Assert.Null(NorvinixNetworkDiscovery.singleton.myHostInfoList);
    }

    [Fact]
    public void RemotePlayerFillsTheLobbyAndStartChangesToTheMap()
    {
        OpenMultiplayerMenu();
        HostGame(0);
        NetworkConnection bob = JoinAsRemotePlayer("Bob");
        Assert.Equal("2/2", TextOf(Lobby + "/PlayerNumber"));
        Assert.Equal("Bob\n", TextOf(Lobby + "/JoinPlayers"));
        // With the peer in, the lobby is full at 2/2 and the host can start.
        Assert.True(Host.Find<Button>(Lobby + "/StartGameButton").interactable);

        // A remote player leaving the lobby is no fault: the host stays, with no notice.
        Host.DisconnectRemoteClient(bob);
        Host.Advance(1f);
        Assert.True(NetworkServer.active);
        Assert.False(IsOpen(ModalPanel));
        Assert.Equal("1/2", TextOf(Lobby + "/PlayerNumber"));
        Assert.Equal(string.Empty, TextOf(Lobby + "/JoinPlayers"));
        Assert.False(Host.Find<Button>(Lobby + "/StartGameButton").interactable);
        // Bob rejoins, and the start loads map 0's arena scene.
        bob = JoinAsRemotePlayer("Bob");
        Click(Lobby + "/StartGameButton");
        Assert.True(Host.Find<Animator>("SceneLoadingCanvas/LoadingScreen").GetBool("Visible"));
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "Multi_Map_0_Arena", 2f));
        // The joined peer's controller takes slot 1.
        Assert.Equal(1, Host.RemotePlayer(bob).GetComponent<BaseController>().slot);
    }

    [Fact]
    public void HostLeavingTheLobbyStopsBroadcastingAndHosting()
    {
        OpenMultiplayerMenu();
        int listener = Listen();
        HostGame(0);
        string address;
        // A broadcast is heard first, so the null Receive below shows that broadcasting stopped
        // rather than never started.
        Assert.NotNull(Receive(listener, out address));

        Click(Lobby + "/ReturnButton");
        Assert.True(Host.RunUntil(() => IsOpen(Start), 3f));
        Assert.False(NetworkManager.singleton.isNetworkActive);
        Assert.Null(Receive(listener, out address));
        ReturnToMainMenu();
    }

    [Fact]
    public void ClientLeavesQuietlyButIsToldWhenTheHostLeaves()
    {
        OpenMultiplayerMenu();
        // A client that leaves on its own sees no dialog, even a second later.
        JoinRemoteHost("Bob");
        Click(Lobby + "/ReturnButton");
        Assert.True(Host.RunUntil(() => IsOpen(Start), 3f));
        Assert.False(NetworkManager.singleton.isNetworkActive);
        Host.Advance(1f);
        Assert.False(IsOpen(ModalPanel));

        // When the remote host drops, the client is sent back to Menu_Multiplayer with the
        // NorvinixNetworkLobbyManager_001 message, and confirming it leaves the start panel open.
        JoinRemoteHost("Carol");
        Host.RemoteHostDisconnect();
        Assert.True(Host.RunUntil(() => IsOpen(ModalPanel), 3f));
        Assert.Equal("Menu_Multiplayer", SceneManager.GetActiveScene().name);
        Assert.Equal(Say("NorvinixNetworkLobbyManager_001"), TextOf(Modal + "QuestionBackground/QuestionText"));
        Click(Modal + "ConfirmButton");
        Assert.True(IsOpen(Start));
        ReturnToMainMenu();
    }
}
