// Stand-in for the Unity engine: the legacy network layer, plain, this process being the whole session.
// A server really listens on a loopback TCP port and a client really connects to one, but no state
// crosses processes: every RPC runs here at once, on this object's own copy.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;

namespace UnityEngine {
	public enum RPCMode { Server, All, AllBuffered }
	public enum NetworkPeerType { Disconnected, Server, Client }
	public enum NetworkConnectionError { NoError, ConnectionFailed, AlreadyConnectedToServer, CreateSocketOrThreadFailure, EmptyConnectTarget, IncorrectParameters }
	public enum ConnectionTesterStatus { Undetermined }

	[AttributeUsage(AttributeTargets.Method)]
	public class RPC : Attribute { }

	public struct NetworkPlayer {
		int index;
		public string ipAddress;
		public int port;
		/// <summary>Host-side: a player of its own, at that address.</summary>
		public NetworkPlayer(string ipAddress, int port) {
			index = Interlocked.Increment(ref Network.players);
			this.ipAddress = ipAddress;
			this.port = port;
		}
		public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.index == b.index; }
		public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a.index != b.index; }
		public override bool Equals(object o) { return o is NetworkPlayer && this == (NetworkPlayer)o; }
		public override int GetHashCode() { return index; }
		public override string ToString() { return index.ToString(); }
	}

	public struct NetworkViewID {
		internal int id;
		internal NetworkPlayer owner;
		public static NetworkViewID unassigned { get { return new NetworkViewID(); } }
		public static bool operator ==(NetworkViewID a, NetworkViewID b) { return a.id == b.id; }
		public static bool operator !=(NetworkViewID a, NetworkViewID b) { return a.id != b.id; }
		public override bool Equals(object o) { return o is NetworkViewID && this == (NetworkViewID)o; }
		public override int GetHashCode() { return id; }
	}

	public struct NetworkMessageInfo { }

	/// <summary>Writes the values it is given, or reads them back in the same order.</summary>
	public class BitStream {
		List<int> values = new List<int>();
		int read;
		public bool isWriting = true;
		public void Serialize(ref int value) {
			if(isWriting) values.Add(value);
			else value = values[read++];
		}
	}

	public class NetworkView : Behaviour {
		/// <summary>Unassigned, as in the scene, it belongs to this peer.</summary>
		public NetworkViewID viewID;
		public int group;
		Dictionary<NetworkPlayer, bool> scope = new Dictionary<NetworkPlayer, bool>();

		public NetworkPlayer owner { get { return viewID == NetworkViewID.unassigned ? Network.player : viewID.owner; } }
		public bool isMine { get { return owner == Network.player; } }

		/// <summary>True when that changed what the player had.</summary>
		public bool SetScope(NetworkPlayer player, bool relevant) {
			bool was = GetScope(player);
			scope[player] = relevant;
			return was != relevant;
		}
		/// <summary>Host-side: whether that player gets this view's updates; all do until told otherwise.</summary>
		public bool GetScope(NetworkPlayer player) { bool v; return !scope.TryGetValue(player, out v) || v; }

		/// <summary>Runs the [RPC] method of that name on this object's behaviours, in every mode; buffered modes keep the call too.</summary>
		public void RPC(string name, RPCMode mode, params object[] args) {
			if(mode == RPCMode.AllBuffered) Network.buffered.Add(new KeyValuePair<NetworkView, string>(this, name));
			bool found = false;
			foreach(Component c in gameObject.components.ToArray()) {
				MonoBehaviour b = c as MonoBehaviour;
				if(b == null) continue;
				foreach(MethodInfo m in Engine.Methods(b.GetType(), name)) {
					if(m.IsDefined(typeof(RPC), false)) {
						found = true;
						Engine.Call(b, name, args);
						break;
					}
				}
			}
			if(!found) Debug.Log("Error: RPC call failed because the function '" + name + "' does not exist in any script attached to '" + gameObject.name + "'");
		}
	}

	public static class Network {
		internal static int players, views;
		static NetworkPlayer me = new NetworkPlayer("127.0.0.1", 0);
		internal static List<KeyValuePair<NetworkView, string>> buffered = new List<KeyValuePair<NetworkView, string>>();
		static ConcurrentQueue<Action> events = new ConcurrentQueue<Action>();
		static TcpListener listener;
		static List<TcpClient> connections = new List<TcpClient>();

		public static bool useNat;
		public static NetworkPeerType peerType { get; private set; }
		public static NetworkPlayer player { get { return me; } }

		/// <summary>Listens on that port of the loopback address; the scene hears OnServerInitialized next frame.</summary>
		public static NetworkConnectionError InitializeServer(int connections, int listenPort) {
			try {
				listener = new TcpListener(IPAddress.Loopback, listenPort);
				listener.Start(connections);
			}
			catch(SocketException) {
				return NetworkConnectionError.CreateSocketOrThreadFailure;
			}
			peerType = NetworkPeerType.Server;
			events.Enqueue(() => Engine.Broadcast("OnServerInitialized"));
			TcpListener mine = listener;
			ConcurrentQueue<Action> to = events;
			new Thread(() => Accept(mine, to)) { IsBackground = true }.Start();
			return NetworkConnectionError.NoError;
		}

		static void Accept(TcpListener from, ConcurrentQueue<Action> to) {
			try {
				while(true) {
					TcpClient client = from.AcceptTcpClient();
					lock(connections) Network.connections.Add(client);
					IPEndPoint end = (IPEndPoint)client.Client.RemoteEndPoint;
					NetworkPlayer joined = new NetworkPlayer(end.Address.ToString(), end.Port);
					to.Enqueue(() => Engine.Broadcast("OnPlayerConnected", joined));
					new Thread(() => {
						try {
							while(client.GetStream().Read(new byte[256], 0, 256) > 0) { }
						}
						catch(Exception) { }
						to.Enqueue(() => Engine.Broadcast("OnPlayerDisconnected", joined));
					}) { IsBackground = true }.Start();
				}
			}
			catch(Exception) {
				// The listener was closed.
			}
		}

		/// <summary>Really connects; the scene hears OnConnectedToServer or OnFailedToConnect next frame.</summary>
		public static NetworkConnectionError Connect(string IP, int remotePort) {
			IPAddress address;
			if(string.IsNullOrEmpty(IP)) return NetworkConnectionError.EmptyConnectTarget;
			if(!IPAddress.TryParse(IP, out address)) return NetworkConnectionError.IncorrectParameters;
			if(peerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToServer;
			TcpClient client = new TcpClient();
			try {
				client.Connect(address, remotePort);
			}
			catch(SocketException) {
				client.Dispose();
				events.Enqueue(() => Engine.Broadcast("OnFailedToConnect", NetworkConnectionError.ConnectionFailed));
				return NetworkConnectionError.NoError;
			}
			lock(connections) connections.Add(client);
			peerType = NetworkPeerType.Client;
			events.Enqueue(() => Engine.Broadcast("OnConnectedToServer"));
			return NetworkConnectionError.NoError;
		}

		internal static void DispatchEvents() {
			Action e;
			while(events.TryDequeue(out e)) e();
		}

		/// <summary>Clones the prefab, gives it a new view owned by this peer in that group, buffered, then OnNetworkInstantiate.</summary>
		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group) {
			GameObject clone = (GameObject)Object.Instantiate(prefab, position, rotation);
			NetworkView view = clone.networkView;
			view.viewID = AllocateViewID();
			view.group = group;
			buffered.Add(new KeyValuePair<NetworkView, string>(view, "Instantiate"));
			Engine.Deliver(new List<GameObject> { clone }, "OnNetworkInstantiate", new NetworkMessageInfo(), SendMessageOptions.DontRequireReceiver);
			return clone;
		}

		public static NetworkViewID AllocateViewID() { return AllocateViewID(me); }
		/// <summary>Host-side: a view ID that another player owns.</summary>
		public static NetworkViewID AllocateViewID(NetworkPlayer owner) { return new NetworkViewID { id = ++views, owner = owner }; }

		public static void Destroy(GameObject gameObject) { Object.Destroy(gameObject); }

		public static void DestroyPlayerObjects(NetworkPlayer playerID) {
			foreach(GameObject g in Engine.scene) {
				NetworkView view = g.networkView;
				if(view != null && view.viewID != NetworkViewID.unassigned && view.owner == playerID) Object.Destroy(g);
			}
		}

		/// <summary>Drops the buffered calls of that player's views.</summary>
		public static void RemoveRPCs(NetworkPlayer playerID) { buffered.RemoveAll(c => c.Key == null || c.Key.owner == playerID); }
		public static void RemoveRPCs(NetworkPlayer playerID, int group) { buffered.RemoveAll(c => c.Key == null || (c.Key.owner == playerID && c.Key.group == group)); }
		/// <summary>Drops the buffered calls of the views with that ID (scene views all share the unassigned one here).</summary>
		public static void RemoveRPCs(NetworkViewID viewID) { buffered.RemoveAll(c => c.Key == null || c.Key.viewID == viewID); }

		/// <summary>NAT is not tested here.</summary>
		public static ConnectionTesterStatus TestConnection() { return ConnectionTesterStatus.Undetermined; }

		/// <summary>Closes the listener and the connections.</summary>
		internal static void Clear() {
			if(listener != null) listener.Stop();
			listener = null;
			lock(connections) {
				foreach(TcpClient c in connections) c.Dispose();
				connections.Clear();
			}
			events = new ConcurrentQueue<Action>();
			buffered.Clear();
			peerType = NetworkPeerType.Disconnected;
			useNat = false;
		}
	}
}
