// The engine's part for the multiplayer menu: the Menu_Multiplayer scene (the menu canvas and its
// panels, the map table, the LAN discovery and the lobby manager) and the prefabs it uses (the
// host-info row and the lobby player; the game player and the prefabs that the match spawns are
// the map scenes', ScenesMultiplayerBattle.cs). Objects, components, children paths and inspector
// fields are the ones the scripts look up and read; buttons are wired to the handlers they name.
// Art is a blank placeholder.
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.StandIn;
using UnityEngine.UI;

public static partial class Scenes
{
    const string MultiplayerMenuScene = "Menu_Multiplayer";

    // The maps of MapDataManager, in its order.
    const int MultiplayerMapCount = 6;

    static void RegisterMultiplayerMenu()
    {
        Host.RegisterScene(MultiplayerMenuScene, BuildMultiplayerMenu);
    }

    static void BuildMultiplayerMenu()
    {
        Common();

        MapDataManager maps = Node("MapDataManager", null, false).AddComponent<MapDataManager>();
        maps.mapThumbnailSprites = new Sprite[MultiplayerMapCount];
        for (int i = 0; i < MultiplayerMapCount; i++)
        {
            maps.mapThumbnailSprites[i] = Blank<Sprite>("MapThumbnail" + i);
        }

        GameObject canvas = Node("MultiplayerMenuCanvas", null);
        MultiplayerMenuCanvasDisplay menu = canvas.AddComponent<MultiplayerMenuCanvasDisplay>();

        GameObject start = Panel("StartPanel", canvas.transform, out menu.startPanelAnimator, out menu.startPanelCanvasGroup);
        menu.playerNameContentText = Label("PlayerName", start.transform);
        menu.winsContentText = Label("Wins", start.transform);
        menu.winRateContentText = Label("WinRate", start.transform);
        NewButton("HostGameButton", start.transform, menu.HostGameButtonIsClicked);
        NewButton("SearchGameButton", start.transform, menu.SearchGameButtonIsClicked);
        NewButton("ReturnButton", start.transform, menu.ReturnToMainMenuButtonIsClicked);

        GameObject hostGame = Panel("HostGamePanel", canvas.transform, out menu.hostGamePanelAnimator, out menu.hostGamePanelCanvasGroup);
        Button selectMap = NewButton("SelectMapButton", hostGame.transform, menu.SelectMapButtonIsClicked);
        menu.selectMapButtonText = Label("Text", selectMap.transform);
        menu.goToLobbyButton = NewButton("GoToLobbyButton", hostGame.transform, menu.GoToLobbyButtonIsClicked);
        NewButton("ReturnButton", hostGame.transform, menu.ReturnToSPButtonOnHGPIsClicked);

        GameObject selectMapPanel = Panel("SelectMapPanel", canvas.transform, out menu.selectMapPanelAnimator, out menu.selectMapPanelCanvasGroup);
        for (int i = 0; i < MultiplayerMapCount; i++)
        {
            int index = i;
            NewButton("MapButton" + i, selectMapPanel.transform, () => menu.AMapButtonIsClicked(index));
        }

        GameObject search = Panel("SearchGamePanel", canvas.transform, out menu.searchGamePanelAnimator, out menu.searchGamePanelCanvasGroup);
        menu.availableGamePanelRectTransform = (RectTransform)Node("AvailableGamePanel", search.transform).transform;
        NewButton("RefreshButton", search.transform, menu.RefreshButtonIsClicked);
        NewButton("ReturnButton", search.transform, menu.ReturnToSPButtonOnSGPIsClicked);

        GameObject lobby = Panel("LobbyPanel", canvas.transform, out menu.lobbyPanelAnimator, out menu.lobbyPanelCanvasGroup);
        menu.playerNumberContentText = Label("PlayerNumber", lobby.transform);
        menu.hostPlayerContentText = Label("HostPlayer", lobby.transform);
        menu.joinPlayersContentText = Label("JoinPlayers", lobby.transform);
        menu.mapThumbnailImage = Node("MapThumbnail", lobby.transform).AddComponent<Image>();
        menu.mapDisplayNameText = Label("MapDisplayName", lobby.transform);
        menu.startGameButton = NewButton("StartGameButton", lobby.transform, menu.StartGameButtonIsClicked);
        NewButton("ReturnButton", lobby.transform, menu.ReturnToSPButtonOnLPIsClicked);

        NorvinixNetworkDiscovery discovery = Node("NetworkDiscovery", null, false).AddComponent<NorvinixNetworkDiscovery>();
        discovery.myMultiplayerMenuDisplay = menu;

        // Made before the manager: the prefabs are assets, and the manager outlives this scene.
        NorvinixNetworkLobbyPlayer lobbyPlayerPrefab;
        using (Host.Building())
        {
            menu.hostInfoPrefab = Host.MakePrefab(NewHostInfoRow());
            lobbyPlayerPrefab = Host.MakePrefab(NetworkPlayer("LobbyPlayer").AddComponent<NorvinixNetworkLobbyPlayer>());
        }
        MultiplayerBattlePrefabs match = GetMultiplayerBattlePrefabs();

        NorvinixNetworkLobbyManager manager = Node("NetworkLobbyManager", null, false).AddComponent<NorvinixNetworkLobbyManager>();
        manager.lobbyScene = MultiplayerMenuScene;
        manager.offlineScene = MultiplayerMenuScene;
        manager.lobbyPlayerPrefab = lobbyPlayerPrefab;
        manager.gamePlayerPrefab = match.playerController.gameObject;
        manager.spawnPrefabs.AddRange(match.spawned);
        manager.maxPlayers = 2;
    }

    // A row of the search panel: the map, the host's name, the players and its Join button.
    static HostInfoDisplay NewHostInfoRow()
    {
        GameObject row = Node("HostInfo", null);
        HostInfoDisplay display = row.AddComponent<HostInfoDisplay>();
        display.mapNameText = Label("MapName", row.transform);
        display.hostPlayerNameText = Label("HostPlayerName", row.transform);
        display.playerNumberText = Label("PlayerNumber", row.transform);
        display.joinGameButton = NewButton("JoinGameButton", row.transform, display.JoinGameButtonIsClicked);
        return display;
    }

    // A player object as UNet spawns it: its client has authority over it.
    static GameObject NetworkPlayer(string name)
    {
        GameObject go = Node(name, null, false);
        go.AddComponent<NetworkIdentity>().localPlayerAuthority = true;
        return go;
    }
}
