// Stand-in for Photon Unity Networking (the classic 1.x API): a game's server, not rebuilt.
// Rooms live in this process: connecting succeeds at once, rooms are created, listed, joined and
// left here, and the callbacks (OnJoinedRoom, OnLeftRoom, ...) are sent as messages to the
// scene's objects. RPCs to All run here; RPCs meant for the other clients are recorded in
// PhotonNetwork.SentRPCs for the host to read.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace ExitGames.Client.Photon
{
	/// <summary>Photon's key/value table; a missing key reads null.</summary>
	public class Hashtable : Dictionary<object, object>
	{
		public Hashtable() { }

		public new object this[object key]
		{
			get { return key != null && TryGetValue(key, out object v) ? v : null; }
			set { base[key] = value; }
		}
	}
}

namespace Photon
{
	/// <summary>A MonoBehaviour with the photonView shortcut.</summary>
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
	}
}

public enum ConnectionState { Disconnected, Connecting, Connected, Disconnecting, InitializingApplication }

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered }

public class TypedLobby
{
	public string Name;
	public TypedLobby() { }
	public TypedLobby(string name) { Name = name; }
	public static readonly TypedLobby Default = new TypedLobby();
}

public class RoomOptions
{
	/// <summary>0 means no limit.</summary>
	public int maxPlayers;
	public bool isVisible = true;
	public bool isOpen = true;
	public Hashtable customRoomProperties;
	public string[] customRoomPropertiesForLobby;
}

public class PhotonPlayer
{
	string nameField;

	/// <summary>Actor number in the room; -1 for the local player outside a room.</summary>
	public int ID;
	public readonly bool isLocal;
	public Hashtable customProperties = new Hashtable();
	/// <summary>The room this player is in (null when in none).</summary>
	internal Room room;

	public PhotonPlayer(bool isLocal, int id, string name)
	{
		this.isLocal = isLocal;
		ID = id;
		nameField = name;
	}

	/// <summary>The local player's name is PhotonNetwork.playerName.</summary>
	public string name
	{
		get { return isLocal ? PhotonNetwork.playerName : nameField; }
		set { if (isLocal) PhotonNetwork.playerName = value; else nameField = value; }
	}

	/// <summary>True for the room's master client; a local player outside a room is alone, so master.</summary>
	public bool isMasterClient
	{
		get { return room != null ? room.masterClientId == ID : isLocal; }
	}

	public override string ToString() { return "#" + ID + " '" + name + "'"; }
}

/// <summary>What the lobby lists about a room.</summary>
public class RoomInfo
{
	protected readonly List<PhotonPlayer> roster = new List<PhotonPlayer>();

	public string name { get; protected set; }
	/// <summary>0 means no limit.</summary>
	public int maxPlayers { get; set; }
	public bool open { get; set; } = true;
	public bool visible { get; set; } = true;
	public Hashtable customProperties { get; protected set; } = new Hashtable();
	public int playerCount { get { return roster.Count; } }

	public override string ToString() { return "Room '" + name + "' " + playerCount + "/" + maxPlayers; }
}

/// <summary>A room living in this process, with the players in it.</summary>
public class Room : RoomInfo
{
	int nextActorNumber = 1;
	internal int masterClientId = -1;

	public Room(string name, int maxPlayers, Hashtable props)
	{
		this.name = name;
		this.maxPlayers = maxPlayers;
		if (props != null) foreach (var kv in props) customProperties[kv.Key] = kv.Value;
	}

	public List<PhotonPlayer> players { get { return roster; } }

	public bool IsFull { get { return maxPlayers > 0 && roster.Count >= maxPlayers; } }

	public PhotonPlayer masterClient { get { return roster.FirstOrDefault(p => p.ID == masterClientId); } }

	public void SetCustomProperties(Hashtable props)
	{
		if (props == null) return;
		foreach (var kv in props)
		{
			if (kv.Value == null) customProperties.Remove(kv.Key);
			else customProperties[kv.Key] = kv.Value;
		}
	}

	/// <summary>Puts a player in the room with a new actor number; the first one is master.</summary>
	internal void Add(PhotonPlayer p)
	{
		p.ID = nextActorNumber++;
		p.room = this;
		roster.Add(p);
		if (masterClient == null) masterClientId = p.ID;
	}

	/// <summary>Takes a player out; a master who leaves hands on to the first one left.</summary>
	internal void Remove(PhotonPlayer p)
	{
		roster.Remove(p);
		p.room = null;
		if (p.ID == masterClientId) masterClientId = roster.Count > 0 ? roster[0].ID : -1;
	}
}

public class PhotonMessageInfo
{
	public readonly PhotonPlayer sender;
	public readonly PhotonView photonView;
	public readonly double timestamp;

	public PhotonMessageInfo(PhotonPlayer sender, PhotonView view)
	{
		this.sender = sender;
		photonView = view;
		timestamp = UnityEngine.Time.realtimeSinceStartup;
	}

	public override string ToString() { return "[PhotonMessageInfo: Sender='" + sender + "']"; }
}

/// <summary>An RPC meant for other clients, kept for the host.</summary>
public class SentRPC
{
	public string methodName;
	public PhotonTargets target;
	public object[] parameters;
	public PhotonView view;
	public int viewID;

	public override string ToString() { return methodName + " -> " + target + " (view " + viewID + ")"; }
}

/// <summary>The peer: nothing waits to go out, so sending is a no-op.</summary>
public class NetworkingPeer
{
	public bool SendOutgoingCommands() { return true; }
}

public class PhotonView : UnityEngine.MonoBehaviour
{
	internal int viewIdField;
	bool isMineField = true;
	PhotonPlayer ownerField;

	/// <summary>Given at first read when nobody set one.</summary>
	public int viewID
	{
		get { if (viewIdField == 0) viewIdField = PhotonNetwork.NewViewID(); return viewIdField; }
		set { viewIdField = value; }
	}

	/// <summary>True unless the host marks the view as a remote player's copy.</summary>
	public bool isMine { get { return isMineField; } set { isMineField = value; } }

	public PhotonPlayer owner { get { return ownerField; } set { ownerField = value; } }

	public int ownerId { get { return ownerField != null ? ownerField.ID : 0; } }

	public object[] instantiationData;

	public bool isSceneView { get { return ownerField == null; } }

	/// <summary>
	/// To All, AllBuffered, or MasterClient when the local player is master: runs here on every
	/// script of this object that has the method. Otherwise: recorded in PhotonNetwork.SentRPCs.
	/// </summary>
	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		if (parameters == null) parameters = new object[0];
		bool runHere = target == PhotonTargets.All || target == PhotonTargets.AllBuffered ||
			(target == PhotonTargets.MasterClient && PhotonNetwork.player.isMasterClient);
		if (runHere)
			ExecuteRPC(methodName, parameters);
		else
			PhotonNetwork.SentRPCs.Add(new SentRPC
			{
				methodName = methodName, target = target, parameters = parameters, view = this, viewID = viewID
			});
	}

	/// <summary>Runs an RPC on this object's scripts, as received; the host can call it for a remote call.</summary>
	public void ExecuteRPC(string methodName, object[] parameters)
	{
		if (parameters == null) parameters = new object[0];
		bool found = false;
		foreach (UnityEngine.MonoBehaviour script in gameObject.GetComponents<UnityEngine.MonoBehaviour>())
		{
			MethodInfo m = FindMethod(script.GetType(), methodName, parameters, out object[] args);
			if (m == null) continue;
			found = true;
			object result = m.Invoke(script, args);
			if (result is IEnumerator routine) script.StartCoroutine(routine);
		}
		if (!found)
			UnityEngine.Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + methodName +
				"\" taking " + parameters.Length + " argument(s).");
	}

	static MethodInfo FindMethod(Type type, string name, object[] parameters, out object[] args)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (Type t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
		{
			foreach (MethodInfo m in t.GetMethods(flags))
			{
				if (m.Name != name) continue;
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length != parameters.Length) continue;
				if (TryConvert(ps, parameters, out args)) return m;
			}
		}
		args = null;
		return null;
	}

	static bool TryConvert(ParameterInfo[] ps, object[] values, out object[] args)
	{
		args = new object[values.Length];
		for (int i = 0; i < ps.Length; i++)
		{
			Type want = ps[i].ParameterType;
			object v = values[i];
			if (v == null)
			{
				if (want.IsValueType && Nullable.GetUnderlyingType(want) == null) { args = null; return false; }
				args[i] = null;
			}
			else if (want.IsInstanceOfType(v)) args[i] = v;
			else if (v is IConvertible && typeof(IConvertible).IsAssignableFrom(want) && !want.IsEnum)
			{
				try { args[i] = Convert.ChangeType(v, want); }
				catch (Exception) { args = null; return false; }
			}
			else { args = null; return false; }
		}
		return true;
	}
}

public static class PhotonNetwork
{
	static readonly List<Room> rooms = new List<Room>();
	static ConnectionState state;
	static int lastViewId;

	public static string playerName = string.Empty;
	public static string gameVersion;
	public static bool autoJoinLobby = true;
	public static bool isMessageQueueRunning = true;
	public static bool insideLobby { get; private set; }
	public static PhotonPlayer player { get; private set; } = new PhotonPlayer(true, -1, null);
	public static Room room { get; private set; }
	public static readonly NetworkingPeer networkingPeer = new NetworkingPeer();

	/// <summary>RPCs sent to other clients (Others, OthersBuffered, MasterClient when not master), oldest first.</summary>
	public static readonly List<SentRPC> SentRPCs = new List<SentRPC>();

	static PhotonNetwork()
	{
		StandIn.Host.AtReset += Reset;
	}

	static void Reset()
	{
		rooms.Clear();
		state = ConnectionState.Disconnected;
		lastViewId = 0;
		playerName = string.Empty;
		gameVersion = null;
		autoJoinLobby = true;
		isMessageQueueRunning = true;
		insideLobby = false;
		player = new PhotonPlayer(true, -1, null);
		room = null;
		SentRPCs.Clear();
	}

	internal static int NewViewID() { return ++lastViewId; }

	public static ConnectionState connectionState { get { return state; } }
	public static bool connected { get { return state == ConnectionState.Connected; } }
	public static bool inRoom { get { return room != null; } }
	public static bool isMasterClient { get { return room != null && player.isMasterClient; } }

	public static PhotonPlayer[] playerList
	{
		get { return room != null ? room.players.ToArray() : new[] { player }; }
	}

	public static PhotonPlayer[] otherPlayers
	{
		get { return room != null ? room.players.Where(p => p != player).ToArray() : new PhotonPlayer[0]; }
	}

	public static PhotonPlayer masterClient { get { return room != null ? room.masterClient : player; } }

	/// <summary>Connects at once: OnConnectedToPhoton, then OnJoinedLobby (OnConnectedToMaster without autoJoinLobby).</summary>
	public static bool ConnectUsingSettings(string version)
	{
		if (state != ConnectionState.Disconnected)
		{
			UnityEngine.Debug.Log("ConnectUsingSettings() failed: already " + state + ".");
			return false;
		}
		gameVersion = version;
		state = ConnectionState.Connected;
		SendToScene("OnConnectedToPhoton", null);
		if (state != ConnectionState.Connected) return true;
		if (autoJoinLobby)
		{
			insideLobby = true;
			SendToScene("OnJoinedLobby", null);
		}
		else SendToScene("OnConnectedToMaster", null);
		return true;
	}

	/// <summary>Leaves any room (no OnLeftRoom), then disconnects and sends OnDisconnectedFromPhoton.</summary>
	public static void Disconnect()
	{
		if (state == ConnectionState.Disconnected) return;
		if (room != null) LeaveLocal();
		insideLobby = false;
		state = ConnectionState.Disconnected;
		SendToScene("OnDisconnectedFromPhoton", null);
	}

	/// <summary>The visible rooms of this process.</summary>
	public static RoomInfo[] GetRoomList()
	{
		if (!connected) return new RoomInfo[0];
		return rooms.Where(r => r.visible).Cast<RoomInfo>().ToArray();
	}

	public static bool CreateRoom(string roomName)
	{
		return CreateRoom(roomName, new RoomOptions(), null);
	}

	public static bool CreateRoom(string roomName, bool isVisible, bool isOpen, int maxPlayers)
	{
		return CreateRoom(roomName, new RoomOptions { isVisible = isVisible, isOpen = isOpen, maxPlayers = maxPlayers }, null);
	}

	/// <summary>Creates the room and joins it: OnCreatedRoom, then OnJoinedRoom; a taken name sends OnPhotonCreateRoomFailed.</summary>
	public static bool CreateRoom(string roomName, RoomOptions options, TypedLobby lobby)
	{
		if (!CanEnterRoom("CreateRoom")) return false;
		if (options == null) options = new RoomOptions();
		if (string.IsNullOrEmpty(roomName)) roomName = Guid.NewGuid().ToString();
		if (FindRoom(roomName) != null)
		{
			UnityEngine.Debug.Log("CreateRoom failed: a room named '" + roomName + "' exists.");
			SendToScene("OnPhotonCreateRoomFailed", null);
			return true;
		}
		var r = new Room(roomName, options.maxPlayers, options.customRoomProperties)
		{
			open = options.isOpen,
			visible = options.isVisible
		};
		rooms.Add(r);
		EnterLocal(r);
		SendToScene("OnCreatedRoom", null);
		if (room == r) SendToScene("OnJoinedRoom", null);
		return true;
	}

	/// <summary>Joins the named room when it exists, is open and has space; else OnPhotonJoinRoomFailed.</summary>
	public static bool JoinRoom(string roomName)
	{
		if (!CanEnterRoom("JoinRoom")) return false;
		Room r = FindRoom(roomName);
		if (r == null || !r.open || r.IsFull)
		{
			UnityEngine.Debug.Log("JoinRoom failed: room '" + roomName + "' " + (r == null ? "does not exist." : r.IsFull ? "is full." : "is closed."));
			SendToScene("OnPhotonJoinRoomFailed", null);
			return true;
		}
		EnterLocal(r);
		SendToScene("OnJoinedRoom", null);
		return true;
	}

	/// <summary>Joins the first visible open room with space; else OnPhotonRandomJoinFailed.</summary>
	public static bool JoinRandomRoom()
	{
		if (!CanEnterRoom("JoinRandomRoom")) return false;
		Room r = rooms.FirstOrDefault(x => x.visible && x.open && !x.IsFull);
		if (r == null)
		{
			UnityEngine.Debug.Log("JoinRandomRoom failed: no room with space.");
			SendToScene("OnPhotonRandomJoinFailed", null);
			return true;
		}
		EnterLocal(r);
		SendToScene("OnJoinedRoom", null);
		return true;
	}

	/// <summary>Leaves the room (a room left empty goes away) and sends OnLeftRoom.</summary>
	public static bool LeaveRoom()
	{
		if (room == null)
		{
			UnityEngine.Debug.LogError("LeaveRoom() failed: not in a room.");
			return false;
		}
		LeaveLocal();
		SendToScene("OnLeftRoom", null);
		return true;
	}

	public static void LoadLevel(string levelName) { UnityEngine.Application.LoadLevel(levelName); }

	public static void LoadLevel(int levelNumber) { UnityEngine.Application.LoadLevel(levelNumber); }

	/// <summary>
	/// Copies the prefab registered under prefabName, gives it a PhotonView of the local player
	/// (isMine, a new viewID, instantiationData = data) and sends it OnPhotonInstantiate.
	/// </summary>
	public static UnityEngine.GameObject Instantiate(string prefabName, UnityEngine.Vector3 position, UnityEngine.Quaternion rotation, int group, object[] data)
	{
		var prefab = UnityEngine.Resources.Load(prefabName) as UnityEngine.GameObject;
		if (prefab == null)
		{
			UnityEngine.Debug.LogError("PhotonNetwork.Instantiate: no prefab named '" + prefabName + "' in Resources.");
			return null;
		}

		// The prefab's own view is set up for the copy before it is made, so that the copy's
		// scripts see the right view in their Awake; the prefab's values are put back after.
		PhotonView pv = prefab.GetComponent<PhotonView>() ?? prefab.AddComponent<PhotonView>();
		int id = NewViewID();
		int oldId = pv.viewIdField;
		bool oldMine = pv.isMine;
		PhotonPlayer oldOwner = pv.owner;
		object[] oldData = pv.instantiationData;
		pv.viewID = id;
		pv.isMine = true;
		pv.owner = player;
		pv.instantiationData = data;
		UnityEngine.GameObject go;
		try
		{
			go = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
		}
		finally
		{
			pv.viewIdField = oldId;
			pv.isMine = oldMine;
			pv.owner = oldOwner;
			pv.instantiationData = oldData;
		}

		PhotonView view = go.GetComponent<PhotonView>() ?? go.AddComponent<PhotonView>();
		view.viewID = id;
		view.isMine = true;
		view.owner = player;
		view.instantiationData = data;
		go.SendMessage("OnPhotonInstantiate", new PhotonMessageInfo(player, view), UnityEngine.SendMessageOptions.DontRequireReceiver);
		return go;
	}

	public static void Destroy(UnityEngine.GameObject go) { if (go != null) UnityEngine.Object.Destroy(go); }

	public static void Destroy(PhotonView view) { if (view != null) Destroy(view.gameObject); }

	public static void SendOutgoingCommands() { networkingPeer.SendOutgoingCommands(); }

	/// <summary>
	/// Host side: makes a room held by other players (not joined locally); the first is master.
	/// </summary>
	public static Room HostCreateRoom(string name, int maxPlayers, Hashtable props, params string[] playerNames)
	{
		if (FindRoom(name) != null) throw new ArgumentException("A room named '" + name + "' exists.", nameof(name));
		var r = new Room(name, maxPlayers, props);
		foreach (string n in playerNames ?? new string[0]) r.Add(new PhotonPlayer(false, 0, n));
		rooms.Add(r);
		return r;
	}

	static Room FindRoom(string roomName) { return rooms.FirstOrDefault(r => r.name == roomName); }

	static bool CanEnterRoom(string what)
	{
		if (!connected)
		{
			UnityEngine.Debug.LogError(what + "() failed: not connected (" + state + ").");
			return false;
		}
		if (room != null)
		{
			UnityEngine.Debug.LogError(what + "() failed: already in room '" + room.name + "'.");
			return false;
		}
		return true;
	}

	static void EnterLocal(Room r)
	{
		r.Add(player);
		room = r;
		insideLobby = false;
	}

	static void LeaveLocal()
	{
		Room r = room;
		room = null;
		r.Remove(player);
		player.ID = -1;
		if (r.playerCount == 0) rooms.Remove(r);
		if (connected && autoJoinLobby) insideLobby = true;
	}

	/// <summary>Sends a callback to every active object of the scene, with the argument when there is one.</summary>
	internal static void SendToScene(string message, object arg)
	{
		UnityEngine.Object[] found = UnityEngine.Object.FindObjectsOfType(typeof(UnityEngine.GameObject));
		foreach (UnityEngine.Object o in found)
		{
			var go = o as UnityEngine.GameObject;
			if (go == null) continue; // destroyed by an earlier receiver
			if (arg == null) go.SendMessage(message, UnityEngine.SendMessageOptions.DontRequireReceiver);
			else go.SendMessage(message, arg, UnityEngine.SendMessageOptions.DontRequireReceiver);
		}
	}
}
