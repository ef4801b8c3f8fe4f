// Part of the plain stand-in of the Unity engine (UNet), not Unity's code: the high-level API that
// the scripts call (attributes, NetworkInstanceId, connections, NetworkIdentity, NetworkBehaviour,
// NetworkServer, ClientScene), written from UNet's documented behaviour. One peer a process. In
// host mode the server and the local client share the same objects, so a Command or a ClientRpc
// called in code just runs on that object and a SyncVar is a plain field. The other machine is a
// stand-in remote peer that a test drives through UnityEngine.StandIn.Host (HostNetworking.cs).
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CommandAttribute : Attribute
    {
        public int channel = 0;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ClientRpcAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SyncVarAttribute : Attribute
    {
    }

    // UNet's weaver makes such a method return at once off the server; here it is a marker only.
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ServerAttribute : Attribute
    {
    }

    [Serializable]
    public struct NetworkInstanceId
    {
        private readonly uint _value;

        public NetworkInstanceId(uint value)
        {
            _value = value;
        }

        public uint Value { get { return _value; } }
    }

    // One end of a link between this process and a peer: on the server, a client's connection
    // (0 is the host's own local client, remote clients get 1, 2, ...); on a client that joined
    // with StartClient, its connection to the server.
    public class NetworkConnection
    {
        public int connectionId;

        internal bool connected;
        internal bool remote;
        internal GameObject playerObject;

        internal NetworkConnection(int connectionId, bool remote)
        {
            this.connectionId = connectionId;
            this.remote = remote;
            connected = true;
        }
    }

    public class NetworkClient
    {
        private readonly NetworkConnection _connection;

        internal NetworkClient(NetworkConnection connection)
        {
            _connection = connection;
        }

        public NetworkConnection connection { get { return _connection; } }
        public bool isConnected { get { return _connection != null && _connection.connected; } }
    }

    // Left in the scripts by UNet's weaver (OnSerialize/OnDeserialize overrides); the stand-in
    // never serializes, SyncVars being shared fields.
    public class NetworkWriter
    {
    }

    public class NetworkReader
    {
    }

    public sealed class NetworkIdentity : MonoBehaviour
    {
        public bool localPlayerAuthority;

        internal uint netIdValue;
        internal bool onServer;
        internal bool localPlayer;
        internal bool authority;
        internal bool player;
        internal bool clientAuthority;
        internal bool sceneObject;
        internal NetworkConnection owner;

        public NetworkInstanceId netId { get { return new NetworkInstanceId(netIdValue); } }
        public bool isServer { get { return onServer && netIdValue != 0 && NetworkState.serverActive; } }
        public bool isLocalPlayer { get { return localPlayer; } }
        public bool hasAuthority { get { return authority; } }

        // Valid on the server for a player object: the connection of the client that owns it.
        public NetworkConnection connectionToClient { get { return onServer && player ? owner : null; } }

        // Valid on the server for an object spawned with client authority.
        public NetworkConnection clientAuthorityOwner { get { return onServer && clientAuthority ? owner : null; } }

        internal void ResetState()
        {
            netIdValue = 0;
            onServer = false;
            localPlayer = false;
            authority = false;
            player = false;
            clientAuthority = false;
            sceneObject = false;
            owner = null;
        }

        // A clone made by Instantiate is a new, unspawned object.
        internal override void OnCloned()
        {
            ResetState();
        }

        internal override void OnDestroyed()
        {
            NetworkState.Unspawn(this);
        }
    }

    [RequireComponent(typeof(NetworkIdentity))]
    public class NetworkBehaviour : MonoBehaviour
    {
        private NetworkIdentity identity
        {
            get { return gameObject == null ? null : gameObject.GetComponent<NetworkIdentity>(); }
        }

        public bool isServer
        {
            get { NetworkIdentity id = identity; return id != null && id.isServer; }
        }

        public bool isLocalPlayer
        {
            get { NetworkIdentity id = identity; return id != null && id.isLocalPlayer; }
        }

        public bool hasAuthority
        {
            get { NetworkIdentity id = identity; return id != null && id.hasAuthority; }
        }

        public NetworkInstanceId netId
        {
            get { NetworkIdentity id = identity; return id == null ? new NetworkInstanceId(0) : id.netId; }
        }

        public NetworkConnection connectionToClient
        {
            get { NetworkIdentity id = identity; return id == null ? null : id.connectionToClient; }
        }

        // Called on the server when the object is spawned there.
        public virtual void OnStartServer()
        {
        }

        // Called on every client when the object is spawned there (in host mode, once, on the
        // shared object, after OnStartServer).
        public virtual void OnStartClient()
        {
        }

        // Called after OnStartClient on the client whose player object this is.
        public virtual void OnStartLocalPlayer()
        {
        }

        // Called where this process holds authority over the object: on the server for objects
        // without client authority (before OnStartClient), on the owning client for player
        // objects with localPlayerAuthority and objects spawned with client authority (after
        // OnStartClient and OnStartLocalPlayer).
        public virtual void OnStartAuthority()
        {
        }

        public virtual bool OnSerialize(NetworkWriter writer, bool initialState)
        {
            return false;
        }

        public virtual void OnDeserialize(NetworkReader reader, bool initialState)
        {
        }
    }

    public static class NetworkServer
    {
        public static bool active { get { return NetworkState.serverActive; } }

        public static void Spawn(GameObject obj)
        {
            NetworkState.ServerSpawn(obj, null, false, false);
        }

        public static bool SpawnWithClientAuthority(GameObject obj, NetworkConnection conn)
        {
            if (conn == null || !conn.connected)
            {
                Debug.LogError("SpawnWithClientAuthority NetworkConnection is not ready!");
                return false;
            }
            return NetworkState.ServerSpawn(obj, conn, false, true);
        }

        // Destroys the object on the server and every client: it leaves the spawned objects at
        // once and is destroyed at the end of the frame.
        public static void Destroy(GameObject obj)
        {
            if (obj == null)
            {
                return;
            }
            if (!NetworkState.serverActive)
            {
                Debug.LogWarning("NetworkServer.Destroy called for " + obj.name + " while the server is not active.");
                return;
            }
            NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
            if (identity == null || identity.netIdValue == 0)
            {
                Debug.LogWarning("NetworkServer.Destroy: " + obj.name + " is not spawned.");
                return;
            }
            NetworkState.Unspawn(identity);
            Object.Destroy(obj);
        }
    }

    public static class ClientScene
    {
        public static GameObject FindLocalObject(NetworkInstanceId netId)
        {
            NetworkIdentity identity;
            if (NetworkState.spawned.TryGetValue(netId.Value, out identity) && identity != null)
            {
                return identity.gameObject;
            }
            return null;
        }
    }

    // The process's networking state: whether the server runs, this process's client, the
    // connections, and the spawned objects by netId (one table, shared by server and client).
    internal static class NetworkState
    {
        internal static bool serverActive;
        internal static NetworkClient client;
        internal static NetworkConnection localConnection;
        internal static readonly List<NetworkConnection> remoteConnections = new List<NetworkConnection>();
        internal static int nextConnectionId = 1;
        internal static uint nextNetId = 1;
        internal static readonly Dictionary<uint, NetworkIdentity> spawned = new Dictionary<uint, NetworkIdentity>();
        internal static readonly List<StandIn.SentCommand> sentCommands = new List<StandIn.SentCommand>();
        internal static string serverScenePending;

        // This process joined a remote host with StartClient.
        internal static bool clientOnly { get { return client != null && !serverActive; } }

        internal static bool ServerSpawn(GameObject obj, NetworkConnection owner, bool asPlayer, bool clientAuthority)
        {
            if (obj == null)
            {
                Debug.LogError("NetworkServer.Spawn: the object is null.");
                return false;
            }
            if (!serverActive)
            {
                Debug.LogError("SpawnObject for " + obj.name + ", NetworkServer is not active. Cannot spawn objects without an active server.");
                return false;
            }
            NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
            if (identity == null)
            {
                Debug.LogError("SpawnObject " + obj.name + " has no NetworkIdentity. Please add a NetworkIdentity to " + obj.name);
                return false;
            }
            if (Engine.InPrefab(obj))
            {
                Debug.LogError("SpawnObject " + obj.name + " is a prefab: instantiate it before spawning.");
                return false;
            }
            if (identity.netIdValue != 0)
            {
                Debug.LogWarning("SpawnObject " + obj.name + " is already spawned (netId " + identity.netIdValue + ").");
                return false;
            }
            Spawn(identity, true, owner, asPlayer, clientAuthority);
            return true;
        }

        // Gives the object its netId and calls the start callbacks in UNet's order for what this
        // process is: OnStartServer (server), OnStartAuthority (server authority), OnStartClient
        // (with a lobby player's entry into the lobby), OnStartLocalPlayer, OnStartAuthority
        // (client authority).
        internal static void Spawn(NetworkIdentity identity, bool onServer, NetworkConnection owner, bool asPlayer, bool clientAuthority)
        {
            identity.netIdValue = nextNetId++;
            spawned[identity.netIdValue] = identity;
            identity.onServer = onServer;
            identity.owner = owner;
            identity.player = asPlayer;
            identity.clientAuthority = clientAuthority;
            if (asPlayer && owner != null)
            {
                owner.playerObject = identity.gameObject;
            }
            bool ownedHere = owner != null && owner == localConnection;
            bool clientHolds = owner != null && (clientAuthority || (asPlayer && identity.localPlayerAuthority));

            NetworkBehaviour[] behaviours = identity.GetComponents<NetworkBehaviour>();
            if (onServer)
            {
                Each(behaviours, b => b.OnStartServer());
                if (!clientHolds)
                {
                    identity.authority = true;
                    Each(behaviours, b => b.OnStartAuthority());
                }
            }
            if (client == null)
            {
                return;
            }
            foreach (NetworkBehaviour behaviour in behaviours)
            {
                Each(new NetworkBehaviour[] { behaviour }, b => b.OnStartClient());
                NetworkLobbyPlayer lobbyPlayer = behaviour as NetworkLobbyPlayer;
                if (lobbyPlayer != null)
                {
                    EnterLobby(lobbyPlayer);
                }
            }
            if (asPlayer && ownedHere)
            {
                identity.localPlayer = true;
                Each(behaviours, b => b.OnStartLocalPlayer());
            }
            if (clientHolds && ownedHere && !identity.authority)
            {
                identity.authority = true;
                Each(behaviours, b => b.OnStartAuthority());
            }
        }

        // What a lobby player does when it starts on a client: it outlives scene loads, takes its
        // slot in the lobby manager and enters the lobby.
        private static void EnterLobby(NetworkLobbyPlayer lobbyPlayer)
        {
            Object.DontDestroyOnLoad(lobbyPlayer.gameObject);
            NetworkLobbyManager lobby = NetworkManager.singleton as NetworkLobbyManager;
            if (lobby == null)
            {
                Debug.LogError("NetworkLobbyPlayer could not find a NetworkLobbyManager. The LobbyPlayer requires a NetworkLobbyManager object to function. Make sure that there is one in the scene.");
                return;
            }
            if (lobbyPlayer.slot < lobby.lobbySlots.Length)
            {
                lobby.lobbySlots[lobbyPlayer.slot] = lobbyPlayer;
            }
            Each(new NetworkBehaviour[] { lobbyPlayer }, b => ((NetworkLobbyPlayer)b).OnClientEnterLobby());
        }

        // Runs one callback on each behaviour; an exception is logged as Unity logs one from a
        // message, and the others still run.
        internal static void Each(NetworkBehaviour[] behaviours, Action<NetworkBehaviour> callback)
        {
            foreach (NetworkBehaviour behaviour in behaviours)
            {
                if (behaviour == null)
                {
                    continue;
                }
                try
                {
                    callback(behaviour);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        internal static void Unspawn(NetworkIdentity identity)
        {
            NetworkIdentity registered;
            if (identity.netIdValue != 0 && spawned.TryGetValue(identity.netIdValue, out registered) && ReferenceEquals(registered, identity))
            {
                spawned.Remove(identity.netIdValue);
            }
            if (identity.owner != null && ReferenceEquals(identity.owner.playerObject, identity.gameObject))
            {
                identity.owner.playerObject = null;
            }
        }

        // Spawns the NetworkIdentity objects that the scene holds, activating them as UNet does.
        internal static void SpawnSceneObjects(bool onServer)
        {
            List<NetworkIdentity> found = new List<NetworkIdentity>();
            foreach (GameObject go in Engine.SceneObjects())
            {
                foreach (NetworkIdentity identity in go.GetComponents<NetworkIdentity>())
                {
                    if (identity.netIdValue == 0)
                    {
                        found.Add(identity);
                    }
                }
            }
            foreach (NetworkIdentity identity in found)
            {
                identity.sceneObject = true;
                identity.gameObject.SetActive(true);
            }
            foreach (NetworkIdentity identity in found)
            {
                if (identity != null && identity.netIdValue == 0 && identity.gameObject.activeInHierarchy)
                {
                    Spawn(identity, onServer, null, false, false);
                }
            }
        }

        // Called by SceneManager once a scene is built and awake: finishes a scene change that the
        // server asked for (ServerChangeScene).
        internal static void SceneLoaded(string sceneName)
        {
            NetworkManager manager = NetworkManager.singleton;
            if (serverScenePending != null)
            {
                bool match = serverScenePending == sceneName;
                serverScenePending = null;
                if (match && serverActive)
                {
                    SpawnSceneObjects(true);
                    if (manager != null)
                    {
                        manager.ServerSceneChanged(sceneName);
                    }
                }
            }
        }

        // Stops the server and this process's client: connections close, spawned objects are
        // destroyed (scene objects are only unspawned; the scene load that follows removes them).
        internal static void Shutdown()
        {
            serverActive = false;
            foreach (NetworkConnection connection in remoteConnections)
            {
                connection.connected = false;
            }
            remoteConnections.Clear();
            if (localConnection != null)
            {
                localConnection.connected = false;
            }
            localConnection = null;
            client = null;
            serverScenePending = null;
            foreach (NetworkIdentity identity in new List<NetworkIdentity>(spawned.Values))
            {
                Unspawn(identity);
                if (identity == null)
                {
                    continue;
                }
                if (identity.sceneObject)
                {
                    identity.ResetState();
                }
                else
                {
                    Object.Destroy(identity.gameObject);
                }
            }
            spawned.Clear();
        }

        internal static void Reset()
        {
            serverActive = false;
            client = null;
            localConnection = null;
            remoteConnections.Clear();
            nextConnectionId = 1;
            nextNetId = 1;
            spawned.Clear();
            sentCommands.Clear();
            serverScenePending = null;
        }
    }
}

namespace UnityEngine.Networking.Match
{
    // Unity's matchmaker is not used by the game; the type is here so `using` of the namespace
    // compiles.
    public class MatchInfo
    {
    }
}
