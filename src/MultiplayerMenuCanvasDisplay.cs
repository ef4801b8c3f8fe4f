using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MultiplayerMenuCanvasDisplay : MonoBehaviour {

    // Singleton
    public static MultiplayerMenuCanvasDisplay singleton;

    // Parts cached in Editor
    public Animator startPanelAnimator;
    public CanvasGroup startPanelCanvasGroup;
    public Animator hostGamePanelAnimator;
    public CanvasGroup hostGamePanelCanvasGroup;
    public Animator searchGamePanelAnimator;
    public CanvasGroup searchGamePanelCanvasGroup;
    public Animator selectMapPanelAnimator;
    public CanvasGroup selectMapPanelCanvasGroup;
    public Animator lobbyPanelAnimator;
    public CanvasGroup lobbyPanelCanvasGroup;
    private PanelController _startPanelController;
    private PanelController _hostGamePanelController;
    private PanelController _searchGamePanelController;
    private PanelController _selectMapPanelController;
    private PanelController _lobbyPanelController;

    // Data Managers cached in Start()
    private PlayerProfile _myPlayerProfile;
    private MapDataManager _myMapDataManager;

    // Network Managers cached in Start()
    private NorvinixNetworkLobbyManager _myNetworkLobbyManager;
    private NorvinixNetworkDiscovery _myNetworkDiscovery;

    // Other Canvas Displays cached in Start()
    private SceneLoadingCanvasDisplay _mySceneLoadingCanvasDisplay;

    // Audio Sources and UI SFX Manager cached in Start()
    private UISFXManager _myUISFXManager;

    // Language Manager cached in Start()
    private LanguageManager _myLanguageManager;

    // Player Profile Part
    public Text playerNameContentText;                      // Editor assigned in Inspector
    public Text winsContentText;                            // Editor assigned in Inspector
    public Text winRateContentText;                         // Editor assigned in Inspector

    // Select Map Panel
    public Text selectMapButtonText;                        // Editor assigned in Inspector
    public Button goToLobbyButton;                          // Editor assigned in Inspector

    // Search Game Panel Part
    public RectTransform availableGamePanelRectTransform;   // Editor assigned in Editor
    public HostInfoDisplay hostInfoPrefab;                  // Editor assigned in Editor
    public List<HostInfoDisplay> _pooledHostInfoDisplays;
    private HostInfoDisplay[] _currentHostInfoDisplayArray;

    public int pooledAmountOfHostInfoProfab = 3;

    // Lobby Panel Part
    public Text playerNumberContentText;                    // Editor assigned in Editor
    public Text hostPlayerContentText;                      // Editor assigned in Editor
    public Text joinPlayersContentText;                     // Editor assigned in Editor
    public Image mapThumbnailImage;                         // Editor assigned in Editor
    public Text mapDisplayNameText;                         // Editor assigned in Editor
    public Button startGameButton;                          // Editor assigned in Inspector
    private int _numberOfLobbyPlayers;
    private string _joinPlayersString;

    private void Awake()
    {
        if (singleton == null) {
            singleton = this;
            Init();
        } else if (singleton != this) {
            Destroy(gameObject);
        }
    }

    // Cache Panel Controllers
    private void Init()
    {
        // Built in Awake so the controllers already exist when Start opens the first panel.
        _startPanelController = new PanelController(startPanelAnimator, startPanelCanvasGroup);
        _hostGamePanelController = new PanelController(hostGamePanelAnimator, hostGamePanelCanvasGroup);
        _searchGamePanelController = new PanelController(searchGamePanelAnimator, searchGamePanelCanvasGroup);
        _selectMapPanelController = new PanelController(selectMapPanelAnimator, selectMapPanelCanvasGroup);
        _lobbyPanelController = new PanelController(lobbyPanelAnimator, lobbyPanelCanvasGroup);
    }

    // Cache Managers and assign resources of UI elements
    private void Start()
    {
        // Cache Data Managers
        _myPlayerProfile = GameDataManager.singleton.currentPlayerProfile;
        _myMapDataManager = MapDataManager.singleton;
        // Cache Network Managers
        _myNetworkLobbyManager = (NorvinixNetworkLobbyManager)NetworkManager.singleton;
        _myNetworkDiscovery = NorvinixNetworkDiscovery.singleton;
        // Cache other Canvases
        _mySceneLoadingCanvasDisplay = SceneLoadingCanvasDisplay.singleton;
        // UI SFX Manager
        _myUISFXManager = UISFXManager.singleton;
        // Language Manager
        _myLanguageManager = LanguageManager.singleton;

        // Assign resources
        // Assign font
        playerNameContentText.font = _myLanguageManager.currentFont;
        winsContentText.font = _myLanguageManager.currentFont;
        winRateContentText.font = _myLanguageManager.currentFont;
        selectMapButtonText.font = _myLanguageManager.currentFont;
        playerNumberContentText.font = _myLanguageManager.currentFont;
        hostPlayerContentText.font = _myLanguageManager.currentFont;
        joinPlayersContentText.font = _myLanguageManager.currentFont;
        // Fonts come from the current language, so every text set by this script shows the
        // localized glyphs.
        mapDisplayNameText.font = _myLanguageManager.currentFont;

        // Init components unique to this scene
        _mySceneLoadingCanvasDisplay.DelayedFadeOut();

        // Init pooled objects
        _pooledHostInfoDisplays = new List<HostInfoDisplay>();
        for (int i = 0; i <  pooledAmountOfHostInfoProfab; i++) {
            HostInfoDisplay go = Instantiate(hostInfoPrefab);
            go.Init();
            go.transform.SetParent(availableGamePanelRectTransform, false);
            go.gameObject.SetActive(false);
            _pooledHostInfoDisplays.Add(go);
        }
        _currentHostInfoDisplayArray = new HostInfoDisplay[pooledAmountOfHostInfoProfab];

        OpenStartPanel();
        
    }

    // HostGameButton is clicked
    public void HostGameButtonIsClicked()
    {
        // ClosePanel returning false blocks the action, so a second click during the animation
        // does nothing. The next panel opens only after the close animation has had time to play.
        if (_startPanelController.ClosePanel()) {
            Invoke("OpenHostGamePanel", PanelController.longClosePanelAnimationDuration);
            _myUISFXManager.AButtonIsClicked();
        }
    }

    // Search Game Button is clicked
    public void SearchGameButtonIsClicked()
    {
        if (_startPanelController.ClosePanel()) {
            Invoke("OpenSearchGamePanel", PanelController.longClosePanelAnimationDuration);
            // Discovery starts listening as a client at once, while the search panel opens after
            // the close delay.
            _myNetworkDiscovery.StartAsClient();
            _myUISFXManager.AButtonIsClicked();
        }
    }

    // Return to Main Menu Button is clicked
    public void ReturnToMainMenuButtonIsClicked()
    {
        if (_startPanelController.PanelIsOpen()) {
            _mySceneLoadingCanvasDisplay.FadeIn();
            // The scene is switched only after the loading screen has faded in fully, so the cut
            // is hidden.
            Invoke("LaunchMainMenuScene", _mySceneLoadingCanvasDisplay.fadeInDuration);
            _myUISFXManager.AButtonIsClicked();
        }
    }

    // Open Start Panel
    private void OpenStartPanel()
    {
        _startPanelController.OpenPanel();
        UpdateStartPanel();
        // Leaving for the start panel always clears the map choice, so hosting again needs a new
        // selection.
        _myMapDataManager.SetSelectedMapInfo(-1);
    }

    // Update Start Panel content
    private void UpdateStartPanel()
    {
        playerNameContentText.text = _myPlayerProfile.playerName;
        winsContentText.text = _myPlayerProfile.multiplayerWins.ToString();
        // A win rate of -1 marks "no games played" and shows "-". Otherwise P1 formats the rate as
        // a percentage, e.g. 0.625 becomes 62.5 %.
        if (_myPlayerProfile.multiplayerWinRate != -1f)
        {
            winRateContentText.text = string.Format("{0:P1}", _myPlayerProfile.multiplayerWinRate);
        } else
        {
            winRateContentText.text = "-";
        }
    }

    // Launch Main Menu Scene
    private void LaunchMainMenuScene()
    {
        // The lobby manager object is destroyed before leaving, so the main menu does not carry
        // over this network manager.
        Destroy(_myNetworkLobbyManager.gameObject);
        SceneManager.LoadScene("Menu_Main");
    }

    // Select Map Button is clicked from Host Game Panel
    public void SelectMapButtonIsClicked()
    {
        if (_hostGamePanelController.ClosePanel()) {
            Invoke("OpenSelectMapPanel", PanelController.longClosePanelAnimationDuration);
            _myUISFXManager.AButtonIsClicked();
        }
    }

    // Go To Lobby Button is clicked
    public void GoToLobbyButtonIsClicked()
    {
        if (_hostGamePanelController.ClosePanel()) {
            // maxPlayers and playScene must be set before StartHost, because the host starts with
            // these values.
            _myNetworkLobbyManager.maxPlayers = _myMapDataManager.selectedMapInfo.maxPlayers;
            _myNetworkLobbyManager.playScene = _myMapDataManager.selectedMapInfo.mapSceneName;
            _myNetworkLobbyManager.StartHost();
            Invoke("OpenLobbyPanel", PanelController.longClosePanelAnimationDuration);
            // Broadcasting begins only after networkDelayTime, giving the host time to start
            // before discovery announces it.
            Invoke("StartBroadcasting", StaticVariables.networkDelayTime);
            _myUISFXManager.AButtonIsClicked();
        }
    }

    // Return To SP Button is clicked from Host Game Panel
    public void ReturnToSPButtonOnHGPIsClicked()
    {
        if (_hostGamePanelController.ClosePanel()) {
            Invoke("OpenStartPanel", PanelController.longClosePanelAnimationDuration);
            _myUISFXManager.AButtonIsClicked();
        }
    }

    // Open Host Game Panel
    private void OpenHostGamePanel()
    {
        _hostGamePanelController.OpenPanel();
        // An empty display name means no map is chosen, so the lobby button stays disabled until
        // one is picked.
        if (_myMapDataManager.selectedMapInfo.mapDisplayName != string.Empty) {
            selectMapButtonText.text = _myMapDataManager.selectedMapInfo.mapDisplayName;
            goToLobbyButton.interactable = true;
        } else {
            selectMapButtonText.text = _myLanguageManager.GetString("MultiplayerMenuCanvas_001"); // "Please select map"
            goToLobbyButton.interactable = false;
        }
    }

    // Return To SP Button is clicked from Search Game Panel
    public void ReturnToSPButtonOnSGPIsClicked()
    {
        if (_searchGamePanelController.ClosePanel()) {
            Invoke("OpenStartPanel", PanelController.longClosePanelAnimationDuration);
            _myNetworkDiscovery.StopBroadcast();
            _myUISFXManager.AButtonIsClicked();
        }
    }

    // Refresh Button is clicked
    public void RefreshButtonIsClicked()
    {
        _myNetworkDiscovery.ClearMyHostInfoList();
        UpdateAllHostInfoDisplays();
        _myUISFXManager.AButtonIsClicked();
    }

    // This method is invoked when this local client enter the lobby
    public void EnterLobbyFromSGP()
    {
        if (_searchGamePanelController.ClosePanel()) {
            Invoke("OpenLobbyPanel", PanelController.longClosePanelAnimationDuration);
        }
    }

    // Update all HostInfo Displays
    public void UpdateAllHostInfoDisplays()
    {
        // Set all displays currently active inactive
        for (int i = 0; i < _currentHostInfoDisplayArray.Length; i++) {
            if (_currentHostInfoDisplayArray[i]) {
                _currentHostInfoDisplayArray[i].gameObject.SetActive(false);
            }
        }
        // Update display content
        _currentHostInfoDisplayArray = new HostInfoDisplay[_myNetworkDiscovery.myHostInfoList.Count];
        for (int j = 0; j < _myNetworkDiscovery.myHostInfoList.Count; j++) {
            _currentHostInfoDisplayArray[j] = GetPooledHostInfoDisplay();
            _currentHostInfoDisplayArray[j].UpdateHostInfoDisplay(_myNetworkDiscovery.myHostInfoList[j]);
        }
    }

    // Update single HostInfoDisplay
    public void UpdateSingleHostInfoDisplay(HostInfo hostInfo)
    {
        for (int i = 0; i < _currentHostInfoDisplayArray.Length; i++) {
            // A host is matched by IP address, and only the first matching row is updated. If no
            // row matches, nothing changes.
            if (_currentHostInfoDisplayArray[i] && _currentHostInfoDisplayArray[i].myIpAddress == hostInfo.ipAddress) {
                _currentHostInfoDisplayArray[i].UpdateHostInfoDisplay(hostInfo);
                break;
            }
        }
    }

    // Get a pooled HostInfo Display
    private HostInfoDisplay GetPooledHostInfoDisplay()
    {
        for (int i = 0; i < _pooledHostInfoDisplays.Count; i++) {
            if (_pooledHostInfoDisplays[i].gameObject.activeInHierarchy == false) {
                _pooledHostInfoDisplays[i].gameObject.SetActive(true);
                return _pooledHostInfoDisplays[i];
            }
        }
        HostInfoDisplay go = Instantiate(hostInfoPrefab);
        go.Init();
        go.transform.SetParent(availableGamePanelRectTransform, false);
        _pooledHostInfoDisplays.Add(go);
        return go;
    }

    // Open Search Game Panel
    private void OpenSearchGamePanel()
    {
        _searchGamePanelController.OpenPanel();
        _myNetworkDiscovery.ClearMyHostInfoList();
        UpdateAllHostInfoDisplays();
    }

    // A select map button is clicked
    public void AMapButtonIsClicked(int index)
    {
        if (_selectMapPanelController.ClosePanel()) {
            _myMapDataManager.SetSelectedMapInfo(index);
            Invoke("OpenHostGamePanel", PanelController.longClosePanelAnimationDuration);
            _myUISFXManager.AButtonIsClicked();
        }
    }


    // Open Select Map Panel
    private void OpenSelectMapPanel()
    {
        _selectMapPanelController.OpenPanel();
    }

    // Return To SP Button is clicked from LobbyPanel
    public void ReturnToSPButtonOnLPIsClicked()
    {
        if (_lobbyPanelController.ClosePanel()) {
            // The host stops broadcasting first and stops the host after networkDelayTime. A
            // client disconnects at once and reopens the start panel after the close animation.
            if (NetworkServer.active) {
                _myNetworkDiscovery.StopBroadcast();
                Invoke("DelayedStopHost", StaticVariables.networkDelayTime);
            } else {
                _myNetworkLobbyManager.StopClient();
                _myNetworkLobbyManager.DelayedPlayBackgroundMusic();
                Invoke("OpenStartPanel", PanelController.longClosePanelAnimationDuration);
            }
            _myUISFXManager.AButtonIsClicked();
        }
    }

    // Start Game Button is clicked
    public void StartGameButtonIsClicked()
    {
        // Uses slot 0 as the host's lobby player to tell all clients to fade in. The scene change
        // waits for the fade-in duration.
        _myNetworkDiscovery.StopBroadcast();
        (_myNetworkLobbyManager.lobbySlots[0] as NorvinixNetworkLobbyPlayer).RpcFadeInSceneLoadingScreen();
        Invoke("DelayedStartGame", _mySceneLoadingCanvasDisplay.fadeInDuration);
        _myUISFXManager.AButtonIsClicked();
    }

    // Start Broadcasting this host info as a server
    private void StartBroadcasting()
    {
        _myNetworkDiscovery.StartAsServer();
    }

    // Open Lobby Panel
    private void OpenLobbyPanel()
    {
        _lobbyPanelController.OpenPanel();
    }

    // Update lobby display as LobbyPlayer slot changes
    public void UpdateLobbyDisplay()
    {
        // Refreshes twice, after networkDelayTime and after 1 s, so late changes to slot or player
        // name still appear.
        Invoke("DelayedUpdateLobbyDisplay", StaticVariables.networkDelayTime);
        Invoke("DelayedUpdateLobbyDisplay", 1f);
    }

    // Update lobby display after server is setup
    private void DelayedUpdateLobbyDisplay()
    {
        // Update Player name
        hostPlayerContentText.text = (_myNetworkLobbyManager.lobbySlots[0] as NorvinixNetworkLobbyPlayer).playerName;

        // Update map information
        mapThumbnailImage.sprite = _myMapDataManager.mapThumbnailSprites[_myMapDataManager.selectedMapInfo.mapIndex];
        mapThumbnailImage.preserveAspect = true;
        mapThumbnailImage.color = Color.white;
        mapThumbnailImage.type = Image.Type.Simple;
        mapDisplayNameText.text = _myMapDataManager.selectedMapInfo.mapDisplayName;

        _numberOfLobbyPlayers = _myNetworkLobbyManager.numberOfLobbyPlayers;
        playerNumberContentText.text = string.Format("{0}/{1}", _numberOfLobbyPlayers, _myNetworkLobbyManager.maxPlayers);

        // Update players in the lobby
        _joinPlayersString = string.Empty;
        // Slot 0 is the host and is shown on its own line. The other non-empty slots are listed
        // one name per line.
        for (int i = 1; i < _myNetworkLobbyManager.lobbySlots.Length; i++) {
            if (_myNetworkLobbyManager.lobbySlots[i] != null) {
                _joinPlayersString += string.Format("{0}\n", (_myNetworkLobbyManager.lobbySlots[i] as NorvinixNetworkLobbyPlayer).playerName);
            }
        }
        joinPlayersContentText.text = _joinPlayersString;

        // Interactable StartGameButton works only in the server
        if (NetworkServer.active) {
            if (_numberOfLobbyPlayers == _myNetworkLobbyManager.maxPlayers) {
                startGameButton.interactable = true;
            } else {
                startGameButton.interactable = false;
            }
        } else {
            startGameButton.interactable = false;
        }
            
    }

    // Start game logically
    private void DelayedStartGame()
    {
        _myNetworkLobbyManager.ServerChangeScene(_myNetworkLobbyManager.playScene);
    }

    // Stop Host and resume background music when everything are set
    private void DelayedStopHost()
    {
        _myNetworkLobbyManager.StopHost();
        _myNetworkLobbyManager.DelayedPlayBackgroundMusic();
    }

}
