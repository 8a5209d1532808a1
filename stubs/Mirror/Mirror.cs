// Stand-in for the Mirror networking library (not rebuilt): server and clients share one process,
// a message is a direct call, a Command or ClientRpc is queued (stubs/Weaver) and delivered once a
// frame, and SyncVar hooks run once a frame on change.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Mirror
{
    public interface NetworkMessage { }

    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute { public string hook; }
    public class CommandAttribute : Attribute { }
    public class ClientRpcAttribute : Attribute { }
    public class ClientCallbackAttribute : Attribute { }
    public class ServerCallbackAttribute : Attribute { }

    public class NetworkConnectionToClient
    {
        public readonly int connectionId;
        public NetworkIdentity identity;
        // What a remote client was sent; the host's own client (connection 0) gets its messages at once.
        public readonly List<NetworkMessage> received = new List<NetworkMessage>();

        public NetworkConnectionToClient(int connectionId) => this.connectionId = connectionId;

        public void Send<T>(T message) where T : struct, NetworkMessage
        {
            // Here the host's client handles the message in the same call, with no serialization,
            // unlike Mirror, which passes it through the transport.
            if (connectionId == 0) NetworkClient.Receive(message);
            else received.Add(message);
        }

        public void Disconnect()
        {
            if (!NetworkServer.connections.Remove(connectionId)) return;
            NetworkManager._running?.OnServerDisconnect(this);
        }
    }

    public static class NetworkServer
    {
        public static bool active;
        /// <summary>
        /// Nothing in this stub enforces maxConnections, unlike Mirror, which refuses connections
        /// beyond the limit.
        /// </summary>
        public static int maxConnections = 100;
        public static readonly Dictionary<int, NetworkConnectionToClient> connections = new Dictionary<int, NetworkConnectionToClient>();
        internal static readonly Dictionary<Type, Action<NetworkConnectionToClient, object>> _handlers = new Dictionary<Type, Action<NetworkConnectionToClient, object>>();
        internal static readonly List<NetworkIdentity> _spawned = new List<NetworkIdentity>();
        private static readonly Dictionary<NetworkBehaviour, object[]> _lastValues = new Dictionary<NetworkBehaviour, object[]>();
        private static uint _nextNetId;
        private static readonly Dictionary<Type, FieldInfo[]> _syncVarFields = new Dictionary<Type, FieldInfo[]>();

        static NetworkServer() => Engine._afterLateUpdate += () => { NetworkBehaviour.Run_Queue(); Check_SyncVars(); };

        /// <summary>
        /// In this stub requireAuthentication is ignored, unlike Mirror, where a true value makes
        /// the server check that the connection is authenticated before handling the message.
        /// </summary>
        public static void RegisterHandler<T>(Action<NetworkConnectionToClient, T> handler, bool requireAuthentication = true) where T : struct, NetworkMessage =>
            _handlers[typeof(T)] = (conn, msg) => handler(conn, (T)msg);

        internal static void Receive(NetworkConnectionToClient conn, NetworkMessage message)
        {
            if (active && _handlers.TryGetValue(message.GetType(), out var handler)) handler(conn, message);
        }

        /// <summary>
        /// In this stub channelId and sendToReadyOnly are ignored and every connection gets the
        /// message, unlike Mirror, which can skip connections that are not ready.
        /// </summary>
        public static void SendToAll<T>(T message, int channelId = 0, bool sendToReadyOnly = false) where T : struct, NetworkMessage
        {
            foreach (NetworkConnectionToClient conn in connections.Values.ToArray()) conn.Send(message);
        }

        /// <summary>
        /// Spawns the object as the connection's player; on the host's own connection it becomes the
        /// local player.
        /// </summary>
        public static bool AddPlayerForConnection(NetworkConnectionToClient conn, GameObject player)
        {
            NetworkIdentity identity = player.GetComponent<NetworkIdentity>();
            identity.netId = ++_nextNetId;
            identity.connectionToClient = conn;
            identity.isServer = true;
            identity.isClient = NetworkClient.active;
            identity.isLocalPlayer = conn.connectionId == 0 && NetworkClient.active;
            conn.identity = identity;
            _spawned.Add(identity);
            if (identity.isLocalPlayer)
                foreach (NetworkBehaviour nb in player.GetComponents<NetworkBehaviour>()) { nb.OnStartAuthority(); nb.OnStartLocalPlayer(); }
            return true;
        }

        public static void DestroyPlayerForConnection(NetworkConnectionToClient conn)
        {
            // This stub destroys only the player object, locally; Mirror destroys every object the
            // connection owns and also unspawns them on clients.
            if (conn.identity) UnityEngine.Object.Destroy(conn.identity.gameObject);
            conn.identity = null;
        }

        internal static void Shutdown()
        {
            foreach (NetworkIdentity identity in _spawned.ToArray()) if (identity) UnityEngine.Object.Destroy(identity.gameObject);
            _spawned.Clear();
            _lastValues.Clear();
            connections.Clear();
            active = false;
        }

        // Once a frame each SyncVar is compared with its last value; a change calls its hook with (old, new).
        // The first values are the type's own, so values set in the frame of the spawn count as changes.
        private static void Check_SyncVars()
        {
            _spawned.RemoveAll(identity => !identity);
            foreach (NetworkIdentity identity in _spawned.ToArray())
                foreach (NetworkBehaviour nb in identity.GetComponents<NetworkBehaviour>())
                {
                    if (!_syncVarFields.TryGetValue(nb.GetType(), out FieldInfo[] fields))
                        fields = _syncVarFields[nb.GetType()] = nb.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                            .Where(f => f.IsDefined(typeof(SyncVarAttribute))).ToArray();
                    if (!_lastValues.TryGetValue(nb, out object[] last))
                    {
                        object fresh = Activator.CreateInstance(nb.GetType(), true);
                        last = _lastValues[nb] = fields.Select(f => f.GetValue(fresh)).ToArray();
                    }
                    for (int i = 0; i < fields.Length; i++)
                    {
                        object now = fields[i].GetValue(nb);
                        if (Equals(now, last[i])) continue;
                        object old = last[i];
                        last[i] = now;
                        string hook = fields[i].GetCustomAttribute<SyncVarAttribute>().hook;
                        if (hook != null && nb)
                            Engine.Call(nb, nb.GetType().GetMethod(hook, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic), new[] { old, now });
                    }
                }
        }
    }

    public static class NetworkClient
    {
        public static bool active, isConnected;
        private static readonly Dictionary<Type, Action<object>> _handlers = new Dictionary<Type, Action<object>>();

        public static void RegisterHandler<T>(Action<T> handler, bool requireAuthentication = true) where T : struct, NetworkMessage =>
            _handlers[typeof(T)] = msg => handler((T)msg);

        // The host's client is connection 0 on the server.
        public static void Send<T>(T message, int channelId = 0) where T : struct, NetworkMessage
        {
            // In this stub channelId is ignored and nothing is sent unless the host client is
            // connected.
            if (isConnected) NetworkServer.Receive(NetworkServer.connections[0], message);
        }

        internal static void Receive(NetworkMessage message)
        {
            if (active && _handlers.TryGetValue(message.GetType(), out var handler)) handler(message);
        }
    }

    public class NetworkIdentity : MonoBehaviour
    {
        public uint netId;
        public NetworkConnectionToClient connectionToClient;
        public bool isServer, isClient, isLocalPlayer;
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public NetworkIdentity netIdentity => GetComponent<NetworkIdentity>();
        public bool isServer => netIdentity.isServer;
        public bool isClient => netIdentity.isClient;
        public bool isClientOnly => isClient && !isServer;
        public bool isLocalPlayer => netIdentity.isLocalPlayer;
        public NetworkConnectionToClient connectionToClient => netIdentity.connectionToClient;

        public virtual void OnStartAuthority() { }
        public virtual void OnStartLocalPlayer() { }
        public virtual void OnStopLocalPlayer() { }

        private static readonly Queue<(NetworkBehaviour behaviour, string method, object[] args)> _calls = new Queue<(NetworkBehaviour, string, object[])>();
        private static (NetworkBehaviour behaviour, string method) _delivering;

        /// <summary>
        /// Called at the top of each Command and ClientRpc (stubs/Weaver): queues the call and returns
        /// true, or returns false when the queue itself is delivering that call.
        /// </summary>
        public static bool Queue_Call(NetworkBehaviour behaviour, string method, object[] args)
        {
            if (ReferenceEquals(_delivering.behaviour, behaviour) && _delivering.method == method)
            {
                _delivering = default;
                return false;
            }
            _calls.Enqueue((behaviour, method, args));
            return true;
        }

        // Once a frame after LateUpdate, until empty: calls made while it runs are delivered in the same pass.
        internal static void Run_Queue()
        {
            while (_calls.Count > 0)
            {
                var (behaviour, method, args) = _calls.Dequeue();
                if (!behaviour) continue;
                _delivering = (behaviour, method);
                Engine.Call(behaviour, behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic), args);
                _delivering = default;
            }
        }
    }

    public class NetworkManager : MonoBehaviour
    {
        internal static NetworkManager _running;
        public GameObject playerPrefab;

        public virtual void OnStartServer() { }
        public virtual void OnServerConnect(NetworkConnectionToClient conn) { }
        public virtual void OnServerDisconnect(NetworkConnectionToClient conn) => NetworkServer.DestroyPlayerForConnection(conn);
        public virtual void OnClientConnect() { }

        /// <summary>
        /// Starts the server, then the host's own client on connection 0.
        /// </summary>
        public void StartHost()
        {
            _running = this;
            NetworkServer.active = true;
            OnStartServer();
            NetworkClient.active = NetworkClient.isConnected = true;
            var conn = new NetworkConnectionToClient(0);
            NetworkServer.connections[0] = conn;
            OnServerConnect(conn);
            OnClientConnect();
        }

        public void StopHost()
        {
            foreach (NetworkIdentity identity in NetworkServer._spawned.ToArray())
                if (identity && identity.isLocalPlayer)
                    foreach (NetworkBehaviour nb in identity.GetComponents<NetworkBehaviour>()) nb.OnStopLocalPlayer();
            NetworkClient.active = NetworkClient.isConnected = false;
            StopServer();
        }

        public void StopServer() => NetworkServer.Shutdown();
    }

    public class TelepathyTransport : MonoBehaviour
    {
        /// <summary>
        /// The port is never used and no socket is opened, unlike Telepathy, which listens on it.
        /// </summary>
        public ushort port = 7777;

        /// <summary>
        /// Beyond the library's API, playing the transport's part: a remote client connects and sends
        /// its first message.
        /// </summary>
        public NetworkConnectionToClient Connect_RemoteClient(NetworkMessage firstMessage)
        {
            var conn = new NetworkConnectionToClient(NetworkServer.connections.Keys.DefaultIfEmpty(0).Max() + 1);
            NetworkServer.connections[conn.connectionId] = conn;
            GetComponent<NetworkManager>().OnServerConnect(conn);
            NetworkServer.Receive(conn, firstMessage);
            return conn;
        }
    }
}
