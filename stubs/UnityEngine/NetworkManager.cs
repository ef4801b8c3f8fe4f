// Part of the plain stand-in of the Unity engine (UNet), not Unity's code: NetworkManager,
// NetworkLobbyManager and NetworkLobbyPlayer, written from UNet's documented behaviour, with their
// hooks called in UNet's order. StartHost: OnLobbyStartHost, the server starts, OnLobbyStartClient,
// then the host's lobby player in the lowest free slot (OnStartServer, OnStartClient,
// OnClientEnterLobby, OnStartLocalPlayer). ServerChangeScene loads the scene through
// SceneManager.LoadScene (end of the frame); once it is built, the scene's NetworkIdentity
// objects are spawned, then one game player per lobby player is made and passed to
// OnLobbyServerSceneLoadedForPlayer before it is spawned. StopHost and StopClient destroy the
// spawned objects and load offlineScene. A client that leaves the server calls
// OnLobbyServerDisconnect; a server that goes away calls OnLobbyClientDisconnect, then StopClient.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine.Networking
{
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;

        public bool dontDestroyOnLoad = true;
        public string networkAddress = "localhost";
        public string offlineScene = string.Empty;
        public string onlineScene = string.Empty;
        public GameObject playerPrefab;
        public bool autoCreatePlayer = true;
        public List<GameObject> spawnPrefabs = new List<GameObject>();
        public NetworkClient client;

        public bool isNetworkActive
        {
            get { return NetworkState.serverActive || NetworkState.client != null; }
        }

        // The first manager becomes the singleton and outlives scene loads; a later one (the same
        // scene loaded again) destroys its own GameObject.
        private void Awake()
        {
            if (singleton == this)
            {
                return;
            }
            if (dontDestroyOnLoad)
            {
                if (singleton != null)
                {
                    Debug.Log("Multiple NetworkManagers detected in the scene. Only one NetworkManager can exist at a time. The duplicate NetworkManager will not be used.");
                    Destroy(gameObject);
                    return;
                }
                singleton = this;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                singleton = this;
            }
        }

        public NetworkClient StartHost()
        {
            if (isNetworkActive)
            {
                Debug.LogWarning("NetworkManager StartHost: the network is already active.");
                return client;
            }
            CommandWeaver.PatchCommands();
            HostStarting();
            NetworkState.serverActive = true;
            ServerStarted();
            NetworkConnection local = new NetworkConnection(0, false);
            NetworkState.localConnection = local;
            client = new NetworkClient(local);
            NetworkState.client = client;

            bool changing = !string.IsNullOrEmpty(onlineScene) && onlineScene != SceneManager.GetActiveScene().name;
            if (changing)
            {
                ServerChangeScene(onlineScene);
            }
            else
            {
                NetworkState.SpawnSceneObjects(true);
            }
            ClientStarted(client);
            if (!changing && autoCreatePlayer && NetworkState.serverActive)
            {
                ServerAddPlayer(local);
            }
            return client;
        }

        // Joins the host at networkAddress: the stand-in remote host (see Host.RemoteHost*).
        public NetworkClient StartClient()
        {
            if (isNetworkActive)
            {
                Debug.LogWarning("NetworkManager StartClient: the network is already active.");
                return client;
            }
            CommandWeaver.PatchCommands();
            NetworkConnection connection = new NetworkConnection(1, false);
            NetworkState.localConnection = connection;
            client = new NetworkClient(connection);
            NetworkState.client = client;
            ClientStarted(client);
            return client;
        }

        public void StopHost()
        {
            bool wasActive = isNetworkActive;
            NetworkState.Shutdown();
            client = null;
            if (wasActive && !string.IsNullOrEmpty(offlineScene))
            {
                SceneManager.LoadScene(offlineScene);
            }
        }

        // In host mode the local client can't leave its own server here: this stops the host.
        public void StopClient()
        {
            StopHost();
        }

        public virtual void ServerChangeScene(string newSceneName)
        {
            if (string.IsNullOrEmpty(newSceneName))
            {
                Debug.LogError("ServerChangeScene empty scene name");
                return;
            }
            if (!NetworkState.serverActive)
            {
                Debug.LogError("ServerChangeScene " + newSceneName + " called while the server is not active.");
                return;
            }
            SceneManager.LoadScene(newSceneName);
            if (Engine.pendingScene == newSceneName)
            {
                NetworkState.serverScenePending = newSceneName;
            }
        }

        // The stand-in's own steps of the manager, overridden by the lobby manager.
        internal virtual void HostStarting()
        {
        }

        internal virtual void ServerStarted()
        {
        }

        internal virtual void ClientStarted(NetworkClient startedClient)
        {
        }

        internal virtual bool ServerAccepts(NetworkConnection conn)
        {
            return true;
        }

        internal virtual void ServerAddPlayer(NetworkConnection conn)
        {
            if (playerPrefab == null)
            {
                Debug.LogError("The PlayerPrefab is empty on the NetworkManager. Please setup a PlayerPrefab object.");
                return;
            }
            if (playerPrefab.GetComponent<NetworkIdentity>() == null)
            {
                Debug.LogError("The PlayerPrefab does not have a NetworkIdentity. Please add a NetworkIdentity to the player prefab.");
                return;
            }
            GameObject player = Instantiate(playerPrefab, Vector3.zero, Quaternion.identity);
            NetworkState.ServerSpawn(player, conn, true, false);
        }

        // After a server scene change every connection without a player gets one.
        internal virtual void ServerSceneChanged(string sceneName)
        {
            if (!autoCreatePlayer)
            {
                return;
            }
            foreach (NetworkConnection conn in Connections())
            {
                if (conn.connected && conn.playerObject == null)
                {
                    ServerAddPlayer(conn);
                }
            }
        }

        // A remote client left: its player and the objects it had authority over are destroyed.
        internal virtual void ServerDisconnect(NetworkConnection conn)
        {
            foreach (NetworkIdentity identity in new List<NetworkIdentity>(NetworkState.spawned.Values))
            {
                if (identity != null && identity.owner == conn)
                {
                    NetworkServer.Destroy(identity.gameObject);
                }
            }
        }

        // The server went away from this client.
        internal virtual void ClientDisconnect(NetworkConnection conn)
        {
            StopClient();
        }

        internal static List<NetworkConnection> Connections()
        {
            List<NetworkConnection> result = new List<NetworkConnection>();
            if (NetworkState.serverActive && NetworkState.localConnection != null)
            {
                result.Add(NetworkState.localConnection);
            }
            result.AddRange(NetworkState.remoteConnections);
            return result;
        }
    }

    public class NetworkLobbyManager : NetworkManager
    {
        public string lobbyScene = string.Empty;
        public string playScene = string.Empty;
        public NetworkLobbyPlayer lobbyPlayerPrefab;
        public GameObject gamePlayerPrefab;
        public int maxPlayers = 4;
        public NetworkLobbyPlayer[] lobbySlots = new NetworkLobbyPlayer[0];

        public virtual void OnLobbyStartHost()
        {
        }

        public virtual void OnLobbyStartClient(NetworkClient lobbyClient)
        {
        }

        public virtual void OnLobbyServerDisconnect(NetworkConnection conn)
        {
        }

        public virtual void OnLobbyClientDisconnect(NetworkConnection conn)
        {
        }

        // Return false to keep the game player from being spawned.
        public virtual bool OnLobbyServerSceneLoadedForPlayer(GameObject lobbyPlayer, GameObject gamePlayer)
        {
            return true;
        }

        private bool InLobbyScene(string sceneName)
        {
            return string.IsNullOrEmpty(lobbyScene) || sceneName == lobbyScene;
        }

        private int PlayersInLobby()
        {
            int count = 0;
            foreach (NetworkLobbyPlayer player in lobbySlots)
            {
                if (player != null)
                {
                    count++;
                }
            }
            return count;
        }

        private void CallOnClientEnterLobby()
        {
            foreach (NetworkLobbyPlayer player in lobbySlots)
            {
                if (player != null)
                {
                    NetworkState.Each(new NetworkBehaviour[] { player }, b => ((NetworkLobbyPlayer)b).OnClientEnterLobby());
                }
            }
        }

        internal override void HostStarting()
        {
            OnLobbyStartHost();
        }

        internal override void ServerStarted()
        {
            if (string.IsNullOrEmpty(lobbyScene))
            {
                Debug.LogWarning("NetworkLobbyManager LobbyScene is empty. Set the LobbyScene in the inspector for the NetworkLobbyMangaer");
            }
            lobbySlots = new NetworkLobbyPlayer[Math.Max(0, maxPlayers)];
        }

        internal override void ClientStarted(NetworkClient startedClient)
        {
            if (!NetworkState.serverActive)
            {
                lobbySlots = new NetworkLobbyPlayer[Math.Max(0, maxPlayers)];
            }
            OnLobbyStartClient(startedClient);
        }

        // A client may join only while the lobby scene is shown and a slot is free.
        internal override bool ServerAccepts(NetworkConnection conn)
        {
            if (PlayersInLobby() >= maxPlayers)
            {
                return false;
            }
            return InLobbyScene(SceneManager.GetActiveScene().name);
        }

        // The lobby player, made from lobbyPlayerPrefab, takes the lowest free slot.
        internal override void ServerAddPlayer(NetworkConnection conn)
        {
            if (!InLobbyScene(SceneManager.GetActiveScene().name))
            {
                return;
            }
            if (lobbyPlayerPrefab == null)
            {
                Debug.LogError("NetworkLobbyManager no LobbyPlayer prefab is registered. Please add a LobbyPlayer prefab.");
                return;
            }
            int slot = -1;
            for (int i = 0; i < lobbySlots.Length; i++)
            {
                if (lobbySlots[i] == null)
                {
                    slot = i;
                    break;
                }
            }
            if (slot < 0)
            {
                Debug.LogWarning("NetworkLobbyManager: no free lobby slot for connection " + conn.connectionId);
                return;
            }
            NetworkLobbyPlayer lobbyPlayer = Instantiate(lobbyPlayerPrefab, Vector3.zero, Quaternion.identity);
            lobbyPlayer.slot = (byte)slot;
            lobbySlots[slot] = lobbyPlayer;
            NetworkState.ServerSpawn(lobbyPlayer.gameObject, conn, true, false);
        }

        // Back in the lobby scene the lobby players are the players again; in any other scene each
        // lobby player's connection gets a game player.
        internal override void ServerSceneChanged(string sceneName)
        {
            if (InLobbyScene(sceneName))
            {
                foreach (NetworkLobbyPlayer lobbyPlayer in lobbySlots)
                {
                    NetworkConnection owner = OwnerOf(lobbyPlayer);
                    if (owner != null)
                    {
                        owner.playerObject = lobbyPlayer.gameObject;
                    }
                }
                CallOnClientEnterLobby();
                base.ServerSceneChanged(sceneName);
                return;
            }
            for (int i = 0; i < lobbySlots.Length; i++)
            {
                NetworkLobbyPlayer lobbyPlayer = lobbySlots[i];
                NetworkConnection owner = OwnerOf(lobbyPlayer);
                if (owner == null || !owner.connected)
                {
                    continue;
                }
                if (gamePlayerPrefab == null)
                {
                    Debug.LogError("NetworkLobbyManager: gamePlayerPrefab is not set.");
                    return;
                }
                GameObject gamePlayer = Instantiate(gamePlayerPrefab, Vector3.zero, Quaternion.identity);
                bool accepted;
                try
                {
                    accepted = OnLobbyServerSceneLoadedForPlayer(lobbyPlayer.gameObject, gamePlayer);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    accepted = false;
                }
                if (accepted)
                {
                    NetworkState.ServerSpawn(gamePlayer, owner, true, false);
                }
            }
        }

        internal override void ServerDisconnect(NetworkConnection conn)
        {
            for (int i = 0; i < lobbySlots.Length; i++)
            {
                if (lobbySlots[i] != null && OwnerOf(lobbySlots[i]) == conn)
                {
                    lobbySlots[i] = null;
                }
            }
            base.ServerDisconnect(conn);
            OnLobbyServerDisconnect(conn);
        }

        internal override void ClientDisconnect(NetworkConnection conn)
        {
            OnLobbyClientDisconnect(conn);
            base.ClientDisconnect(conn);
        }

        private static NetworkConnection OwnerOf(NetworkLobbyPlayer lobbyPlayer)
        {
            if (lobbyPlayer == null)
            {
                return null;
            }
            NetworkIdentity identity = lobbyPlayer.GetComponent<NetworkIdentity>();
            return identity == null ? null : identity.owner;
        }
    }

    public class NetworkLobbyPlayer : NetworkBehaviour
    {
        private byte _slot;

        // The player's index in NetworkLobbyManager.lobbySlots.
        public byte slot
        {
            get { return _slot; }
            set { _slot = value; }
        }

        // Called on every client when this lobby player enters the lobby (when it is spawned
        // there, and when the lobby scene is loaded again).
        public virtual void OnClientEnterLobby()
        {
        }
    }
}
