// Stand-in for the Unity engine: not Unity's code. The engine's networking between peers that run in
// one process: servers on ports, RPCs, networked instantiation, buffering, and the master server's list.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum RPCMode { Server, Others, All, OthersBuffered = 5, AllBuffered = 6 }

    public struct NetworkPlayer
    {
        internal int id;
        public static bool operator ==(NetworkPlayer a, NetworkPlayer b) => a.id == b.id;
        public static bool operator !=(NetworkPlayer a, NetworkPlayer b) => a.id != b.id;
        public override bool Equals(object o) => o is NetworkPlayer p && p.id == id;
        public override int GetHashCode() => id;
        public override string ToString() => id.ToString();
    }

    public struct NetworkViewID
    {
        internal int id, owner;
        internal NetworkViewID(int id, int owner) { this.id = id; this.owner = owner; }
        public override string ToString() => "ViewID " + id;
    }

    internal class NetMessage
    {
        public int view;
        public string rpc;
        public object[] args;
        public string prefab;
        public Vector3 position;
        public Quaternion rotation;
        public NetworkViewID[] ids;
        public bool destroy, state;
    }

    internal class Session
    {
        public Peer server;
        public int port;
        public readonly List<Peer> clients = new List<Peer>();
        public readonly List<NetMessage> buffer = new List<NetMessage>();
        public int nextPlayer = 1;
        public IEnumerable<Peer> Members => new[] { server }.Concat(clients);
    }

    public class NetworkView : Behaviour
    {
        public NetworkViewID viewID;
        /// <summary>What the owner's frames copy to the other peers: here a transform's position and rotation.</summary>
        public Component observed;
        public bool isMine => viewID.owner == Peer.Current.player;

        public void RPC(string name, RPCMode mode, params object[] args)
        {
            var peer = Peer.Current;
            var message = new NetMessage { view = viewID.id, rpc = name, args = args };
            var s = peer.session;
            if (mode == RPCMode.All || mode == RPCMode.AllBuffered || mode == RPCMode.Server && s?.server == peer)
                Network.Receive(peer, message, this);
            if (s == null) return;
            if (mode == RPCMode.Server) { if (s.server != peer) s.server.inbox.Enqueue(message); }
            else Network.ToOthers(peer, message, mode == RPCMode.AllBuffered || mode == RPCMode.OthersBuffered);
        }

        public static NetworkView Find(NetworkViewID id) => Peer.Current.objects
            .SelectMany(o => o.components).OfType<NetworkView>().FirstOrDefault(v => v.viewID.id == id.id && !v.destroyed);
    }

    public static class Network
    {
        static readonly Dictionary<int, Session> servers = new Dictionary<int, Session>();
        static int nextView = 1000;

        internal static void Reset() { servers.Clear(); nextView = 1000; MasterServer.hosts.Clear(); }

        public static bool isMessageQueueRunning { get => Peer.Current.queueRunning; set => Peer.Current.queueRunning = value; }
        public static bool isServer => Peer.Current.session?.server == Peer.Current;
        public static bool isClient => Peer.Current.session != null && !isServer;
        public static NetworkPlayer player => new NetworkPlayer { id = Peer.Current.player };
        public static NetworkPlayer[] connections
        {
            get
            {
                var peer = Peer.Current;
                var s = peer.session;
                if (s == null) return new NetworkPlayer[0];
                return (isServer ? s.clients : new List<Peer> { s.server }).Select(p => new NetworkPlayer { id = p.player }).ToArray();
            }
        }

        /// <summary>
        /// The connection count and useNat are ignored and nothing is returned, unlike Unity, which
        /// returns a NetworkConnectionError; a port counts as in use only when another peer in this
        /// process serves on it.
        /// </summary>
        public static void InitializeServer(int connections, int listenPort, bool useNat)
        {
            var peer = Peer.Current;
            if (servers.ContainsKey(listenPort) || peer.session != null)
            {
                peer.Log($"Failed to initialize network interface. Is the listen port {listenPort} already in use?");
                return;
            }
            peer.session = servers[listenPort] = new Session { server = peer, port = listenPort };
            peer.player = 0;
            peer.Broadcast("OnServerInitialized");
        }

        /// <summary>
        /// Only a loopback address with a server on that port in this process succeeds, and nothing
        /// is returned; Unity returns a NetworkConnectionError and passes one to OnFailedToConnect,
        /// which gets no argument here.
        /// </summary>
        public static void Connect(string ip, int port)
        {
            var peer = Peer.Current;
            bool loopback = ip == "localhost" || ip.StartsWith("127.") || ip == "::1";
            if (loopback && servers.TryGetValue(port, out var s)) peer.connecting = s;
            else
            {
                peer.Log($"Failed to connect to {ip}:{port}");
                peer.Broadcast("OnFailedToConnect");
            }
        }

        /// <summary>
        /// The timeout is ignored, and OnDisconnectedFromServer gets no NetworkDisconnection
        /// argument here, unlike Unity.
        /// </summary>
        public static void Disconnect(int timeout)
        {
            var peer = Peer.Current;
            var s = peer.session;
            if (s == null) return;
            var leaving = s.server == peer ? s.Members.ToList() : new List<Peer> { peer };
            if (s.server == peer) servers.Remove(s.port);
            else s.clients.Remove(peer);
            foreach (var p in leaving)
            {
                p.session = null;
                p.inbox.Clear();
                Peer.Current = p;
                p.Broadcast("OnDisconnectedFromServer");
            }
            Peer.Current = peer;
        }

        /// <summary>
        /// The group argument is ignored in this stub.
        /// </summary>
        public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
        {
            var peer = Peer.Current;
            var source = (GameObject)prefab;
            var ids = source.GetComponentsInChildren<NetworkView>().Select(v => new NetworkViewID(nextView++, peer.player)).ToArray();
            var message = new NetMessage { prefab = source.name, position = position, rotation = rotation, ids = ids, view = ids.FirstOrDefault().id };
            var copy = Make(source, message);
            if (peer.session != null) ToOthers(peer, message, true);
            return copy;
        }

        static GameObject Make(GameObject prefab, NetMessage m) => prefab.Copy(m.position, m.rotation, root =>
        {
            var views = root.GetComponentsInChildren<NetworkView>();
            for (int i = 0; i < views.Length; i++) views[i].viewID = m.ids[i];
        });

        public static void Destroy(GameObject go)
        {
            var peer = Peer.Current;
            Object.Destroy(go);
            if (peer.session != null) ToOthers(peer, new NetMessage { view = go.networkView.viewID.id, destroy = true }, false);
        }

        public static void RemoveRPCs(NetworkViewID id)
        {
            Peer.Current.session?.buffer.RemoveAll(m => m.view == id.id);
        }

        internal static void ToOthers(Peer from, NetMessage message, bool buffered)
        {
            var s = from.session;
            foreach (var p in s.Members.Where(p => p != from)) p.inbox.Enqueue(message);
            if (buffered) s.buffer.Add(message);
        }

        /// <summary>The network part of a peer's frame: a pending connection, then incoming calls
        /// while the message queue runs.</summary>
        internal static void Process(Peer peer)
        {
            if (peer.connecting != null)
            {
                var s = peer.connecting;
                peer.connecting = null;
                if (!servers.ContainsValue(s)) { peer.Log("Failed to connect: the server is gone"); return; }
                peer.session = s;
                peer.player = s.nextPlayer++;
                s.clients.Add(peer);
                foreach (var m in s.buffer) peer.inbox.Enqueue(m);
                peer.Broadcast("OnConnectedToServer");
            }
            while (peer.queueRunning && peer.inbox.Count > 0 && peer.levelToLoad < 0)
                Receive(peer, peer.inbox.Dequeue(), null);
            if (peer.session == null) return;
            // Only an observed Transform is synchronized, and it is sent every frame rather than
            // at Network.sendRate as in Unity.
            foreach (var v in peer.objects.Where(o => o.active).SelectMany(o => o.components).OfType<NetworkView>().ToList())
                if (v.observed is Transform t && v.isMine)
                    ToOthers(peer, new NetMessage { view = v.viewID.id, position = t.position, rotation = t.rotation, state = true }, false);
        }

        internal static void Receive(Peer peer, NetMessage m, NetworkView view)
        {
            if (m.prefab != null)
            {
                var prefab = peer.prefabs.FirstOrDefault(p => p.name == m.prefab);
                if (prefab == null) peer.Error($"Network.Instantiate: no prefab {m.prefab} here");
                else Make(prefab, m);
                return;
            }
            view ??= NetworkView.Find(new NetworkViewID(m.view, 0));
            if (view == null)
            {
                peer.Log($"Received {(m.destroy ? "a destroy" : "RPC " + m.rpc)} for view ID {m.view}, which isn't here; skipped");
                return;
            }
            if (m.destroy) { Object.Destroy(view.gameObject); return; }
            if (m.state)
            {
                view.observed.transform.position = m.position;
                view.observed.transform.rotation = m.rotation;
                return;
            }
            bool found = false;
            foreach (var c in view.gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                // Methods are matched by argument count alone, so an RPC method with Unity's
                // optional trailing NetworkMessageInfo parameter is not found here.
                var method = Peer.Method(c.GetType(), m.rpc, m.args.Length);
                if (method == null || !method.IsDefined(typeof(RPC), true)) continue;
                found = true;
                Peer.Guard(() => method.Invoke(c, m.args));
            }
            if (!found) peer.Error($"RPC call failed because the function '{m.rpc}' does not exist in any script attached to '{view.name}'");
        }
    }

    public static class MasterServer
    {
        /// <summary>The master server's stand-in: the games registered, as "type: name".</summary>
        public static readonly List<string> hosts = new List<string>();
        /// <summary>
        /// Only records the entry in this process; Unity sends the registration to the master
        /// server.
        /// </summary>
        public static void RegisterHost(string gameType, string gameName) { hosts.Add(gameType + ": " + gameName); }
    }
}
