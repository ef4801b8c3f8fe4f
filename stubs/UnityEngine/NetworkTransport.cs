// Part of the plain stand-in of the Unity engine (UNet), not Unity's code: the low-level
// NetworkTransport as LAN discovery uses it, written from UNet's documented behaviour and kept in
// the process. Hosts made with AddHost stand for sockets on machines of one LAN (several may use
// the same port). The one broadcast started with StartBroadcastDiscovery sends its message at once
// and then every `timeout` milliseconds of unscaled time; every other host that listens on the
// broadcast port with the same key, version and subversion (SetBroadcastCredentials) receives each
// packet sent since it began listening as a BroadcastEvent from ReceiveFromHost, with the sending
// host's address and port. Hosts stand for different machines, so each has its own address on
// this machine: the loopback address 127.0.0.(id + 1).
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public enum QosType
    {
        Unreliable = 0
    }

    public enum NetworkEventType
    {
        Nothing = 3,
        BroadcastEvent = 4
    }

    // The byte `error` values that the transport calls give back.
    public enum NetworkError
    {
        Ok = 0,
        WrongHost = 1,
        MessageToLong = 7,
        WrongOperation = 8,
        UsageError = 12
    }

    public class ConnectionConfig
    {
        private readonly List<QosType> _channels = new List<QosType>();

        public byte AddChannel(QosType value)
        {
            if (_channels.Count > 255)
            {
                throw new ArgumentOutOfRangeException("value", "Channels Count should be less than 256");
            }
            _channels.Add(value);
            return (byte)(_channels.Count - 1);
        }
    }

    public class HostTopology
    {
        public HostTopology(ConnectionConfig defaultConfig, int maxDefaultConnections)
        {
            if (defaultConfig == null)
            {
                throw new NullReferenceException("config is not defined");
            }
            if (maxDefaultConnections <= 0 || maxDefaultConnections >= 65535)
            {
                throw new ArgumentOutOfRangeException("maxDefaultConnections", "Number of connections should be > 0 and < 65535");
            }
        }
    }

    public static class NetworkTransport
    {
        internal const int MaxBroadcastMessageSize = 1024;
        private const int FirstEphemeralPort = 49152;

        private class TransportHost
        {
            public int id;
            public int port;
            public bool listening;
            public int key;
            public int version;
            public int subversion;
            public double listenSince;
            public int seenBroadcast;
            public long nextPacket;
            public byte[] message;
            public string senderAddress;
            public int senderPort;
        }

        private class Broadcast
        {
            public int serial;
            public int hostId;
            public string senderAddress;
            public int senderPort;
            public int port;
            public int key;
            public int version;
            public int subversion;
            public byte[] message;
            public double start;
            public double interval;
        }

        private static readonly SortedDictionary<int, TransportHost> _hosts = new SortedDictionary<int, TransportHost>();
        private static Broadcast _broadcast;
        private static int _broadcastSerial;
        private static int _nextEphemeralPort = FirstEphemeralPort;
        private static bool _started;

        public static bool IsStarted { get { return _started; } }

        public static void Init()
        {
            _started = true;
        }

        // Opens a host on the port (0 picks a free one); returns its id, or -1.
        public static int AddHost(HostTopology topology, int port)
        {
            if (topology == null)
            {
                throw new NullReferenceException("topology is not defined");
            }
            if (!_started)
            {
                Debug.LogError("NetworkTransport.AddHost: the transport is not initialised; call NetworkTransport.Init first.");
                return -1;
            }
            if (port < 0 || port > 65535)
            {
                Debug.LogError("NetworkTransport.AddHost: wrong port " + port);
                return -1;
            }
            int id = 0;
            while (_hosts.ContainsKey(id))
            {
                id++;
            }
            TransportHost host = new TransportHost();
            host.id = id;
            host.port = port == 0 ? _nextEphemeralPort++ : port;
            _hosts[id] = host;
            return id;
        }

        public static bool RemoveHost(int hostId)
        {
            if (!_hosts.Remove(hostId))
            {
                return false;
            }
            if (_broadcast != null && _broadcast.hostId == hostId)
            {
                _broadcast = null;
            }
            return true;
        }

        // The host receives broadcasts sent to its port with this key, version and subversion,
        // from now on.
        public static void SetBroadcastCredentials(int hostId, int key, int version, int subversion, out byte error)
        {
            TransportHost host;
            if (!_hosts.TryGetValue(hostId, out host))
            {
                error = (byte)NetworkError.WrongHost;
                return;
            }
            host.listening = true;
            host.key = key;
            host.version = version;
            host.subversion = subversion;
            host.listenSince = Engine.unscaledTime;
            host.seenBroadcast = 0;
            error = (byte)NetworkError.Ok;
        }

        // Only one broadcast runs at a time: it must be stopped before another starts.
        public static bool StartBroadcastDiscovery(int hostId, int broadcastPort, int key, int version, int subversion, byte[] buffer, int size, int timeout, out byte error)
        {
            TransportHost host;
            if (!_hosts.TryGetValue(hostId, out host))
            {
                error = (byte)NetworkError.WrongHost;
                return false;
            }
            if (_broadcast != null)
            {
                error = (byte)NetworkError.WrongOperation;
                return false;
            }
            if (size < 0 || size > MaxBroadcastMessageSize || (size > 0 && (buffer == null || buffer.Length < size)))
            {
                error = (byte)NetworkError.MessageToLong;
                return false;
            }
            if (timeout <= 0 || broadcastPort <= 0 || broadcastPort > 65535)
            {
                error = (byte)NetworkError.UsageError;
                return false;
            }
            Broadcast broadcast = new Broadcast();
            broadcast.serial = ++_broadcastSerial;
            broadcast.hostId = hostId;
            broadcast.senderAddress = "127.0.0." + (hostId + 1);
            broadcast.senderPort = host.port;
            broadcast.port = broadcastPort;
            broadcast.key = key;
            broadcast.version = version;
            broadcast.subversion = subversion;
            broadcast.message = new byte[size];
            if (size > 0)
            {
                Array.Copy(buffer, broadcast.message, size);
            }
            broadcast.start = Engine.unscaledTime;
            broadcast.interval = timeout / 1000.0;
            _broadcast = broadcast;
            error = (byte)NetworkError.Ok;
            return true;
        }

        public static void StopBroadcastDiscovery()
        {
            _broadcast = null;
        }

        // Only broadcasts arrive here: BroadcastEvent with receivedSize the message's size (the
        // message itself is read with GetBroadcastConnectionMessage), else Nothing. The buffer may
        // be null.
        public static NetworkEventType ReceiveFromHost(int hostId, out int connectionId, out int channelId, byte[] buffer, int bufferSize, out int receivedSize, out byte error)
        {
            connectionId = 0;
            channelId = 0;
            receivedSize = 0;
            TransportHost host;
            if (!_hosts.TryGetValue(hostId, out host))
            {
                error = (byte)NetworkError.WrongHost;
                return NetworkEventType.Nothing;
            }
            error = (byte)NetworkError.Ok;
            if (ReceiveBroadcast(host))
            {
                receivedSize = host.message.Length;
                return NetworkEventType.BroadcastEvent;
            }
            return NetworkEventType.Nothing;
        }

        // Packets go out at start + k * interval; a listener gets those sent since it began
        // listening, several pending ones arriving as one event (they carry the same message).
        private static bool ReceiveBroadcast(TransportHost host)
        {
            Broadcast broadcast = _broadcast;
            if (broadcast == null || !host.listening || broadcast.hostId == host.id || broadcast.port != host.port
                || broadcast.key != host.key || broadcast.version != host.version || broadcast.subversion != host.subversion)
            {
                return false;
            }
            const double epsilon = 1e-9;
            long latest = (long)Math.Floor((Engine.unscaledTime - broadcast.start) / broadcast.interval + epsilon);
            if (latest < 0)
            {
                return false;
            }
            if (host.seenBroadcast != broadcast.serial)
            {
                host.seenBroadcast = broadcast.serial;
                host.nextPacket = host.listenSince <= broadcast.start
                    ? 0
                    : (long)Math.Ceiling((host.listenSince - broadcast.start) / broadcast.interval - epsilon);
            }
            if (host.nextPacket > latest)
            {
                return false;
            }
            host.nextPacket = latest + 1;
            host.message = broadcast.message;
            host.senderAddress = broadcast.senderAddress;
            host.senderPort = broadcast.senderPort;
            return true;
        }

        public static void GetBroadcastConnectionInfo(int hostId, out string address, out int port, out byte error)
        {
            TransportHost host;
            if (!_hosts.TryGetValue(hostId, out host))
            {
                address = string.Empty;
                port = 0;
                error = (byte)NetworkError.WrongHost;
                return;
            }
            if (host.message == null)
            {
                address = string.Empty;
                port = 0;
                error = (byte)NetworkError.WrongOperation;
                return;
            }
            address = host.senderAddress;
            port = host.senderPort;
            error = (byte)NetworkError.Ok;
        }

        // Copies the last received broadcast's message into the buffer.
        public static void GetBroadcastConnectionMessage(int hostId, byte[] buffer, int bufferSize, out int receivedSize, out byte error)
        {
            TransportHost host;
            if (!_hosts.TryGetValue(hostId, out host))
            {
                receivedSize = 0;
                error = (byte)NetworkError.WrongHost;
                return;
            }
            byte[] message = host.message ?? new byte[0];
            receivedSize = message.Length;
            if (buffer == null || bufferSize < message.Length || buffer.Length < message.Length)
            {
                error = (byte)NetworkError.MessageToLong;
                return;
            }
            Array.Copy(message, buffer, message.Length);
            error = (byte)NetworkError.Ok;
        }

        internal static void Reset()
        {
            _hosts.Clear();
            _broadcast = null;
            _broadcastSerial = 0;
            _nextEphemeralPort = FirstEphemeralPort;
            _started = false;
        }
    }
}
