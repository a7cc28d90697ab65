// Stand-in for Photon Unity Networking (the classic 1.x API): a game's server, not rebuilt.
// Rooms live in this process: connecting succeeds at once, rooms are created, listed, joined and
// left here, and the callbacks (OnJoinedRoom, OnLeftRoom, ...) are sent as messages to the
// scene's objects. RPCs to All run here; RPCs to Others are recorded in PhotonNetwork.SentRPCs.
// The host plays the other players: it makes their rooms, has them join or leave this one, and
// delivers what they send: their instantiations (copies with isMine false) and their RPCs.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace ExitGames.Client.Photon
{
	/// <summary>Photon's key/value table; a missing key reads null.</summary>
	public class Hashtable : Dictionary<object, object>
	{
		public new object this[object key]
		{
			get { return TryGetValue(key, out object v) ? v : null; }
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

public enum ConnectionState { Disconnected, Connected, Disconnecting }

public enum PhotonTargets { All, Others }

public class TypedLobby { }

public class RoomOptions
{
	/// <summary>0 means no limit.</summary>
	public int maxPlayers;
	public Hashtable customRoomProperties;
}

public class PhotonPlayer
{
	public readonly bool isLocal;
	readonly string nameField;
	internal RoomInfo room;

	public PhotonPlayer(bool isLocal, string name)
	{
		this.isLocal = isLocal;
		nameField = name;
	}

	/// <summary>The local player's name is PhotonNetwork.playerName.</summary>
	public string name { get { return isLocal ? PhotonNetwork.playerName : nameField; } }

	/// <summary>The room's first player is its master; a local player outside a room is alone, so master.</summary>
	public bool isMasterClient { get { return room != null ? room.players[0] == this : isLocal; } }
}

/// <summary>What the lobby lists about a room.</summary>
public class RoomInfo
{
	internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();

	public string name { get; internal set; }
	/// <summary>0 means no limit.</summary>
	public int maxPlayers { get; internal set; }
	public Hashtable customProperties { get; } = new Hashtable();
	public int playerCount { get { return players.Count; } }

	internal bool IsFull { get { return maxPlayers > 0 && playerCount >= maxPlayers; } }
}

public class Room : RoomInfo { }

public class PhotonMessageInfo { }

/// <summary>An RPC sent to the other clients, kept for the host.</summary>
public class SentRPC
{
	public string methodName;
	public object parameter;
}

/// <summary>The peer: nothing waits to go out, so sending is a no-op.</summary>
public class NetworkingPeer
{
	public void SendOutgoingCommands() { }
}

public class PhotonView : UnityEngine.MonoBehaviour
{
	/// <summary>False on a copy that another player instantiated.</summary>
	public bool isMine = true;
	public object[] instantiationData;

	/// <summary>The game's RPCs take one argument. To All: runs here; to Others: recorded in PhotonNetwork.SentRPCs.</summary>
	public void RPC(string methodName, PhotonTargets target, object parameter)
	{
		if (target == PhotonTargets.All) ExecuteRPC(methodName, parameter);
		else PhotonNetwork.SentRPCs.Add(new SentRPC { methodName = methodName, parameter = parameter });
	}

	/// <summary>Runs an RPC on this object's scripts, as received: the host delivers another player's RPC with it.</summary>
	public void ExecuteRPC(string methodName, object parameter)
	{
		gameObject.SendMessage(methodName, parameter);
	}
}

public static class PhotonNetwork
{
	static readonly List<Room> rooms = new List<Room>();
	static bool leaving;

	public static string playerName;
	public static bool isMessageQueueRunning;
	public static ConnectionState connectionState { get; private set; }
	public static PhotonPlayer player { get; private set; }
	public static Room room { get; private set; }
	public static readonly NetworkingPeer networkingPeer = new NetworkingPeer();

	/// <summary>RPCs sent to the other clients, oldest first.</summary>
	public static readonly List<SentRPC> SentRPCs = new List<SentRPC>();

	static PhotonNetwork()
	{
		StandIn.Host.AtReset += Reset;
		StandIn.Host.AtFrame += LeftRoom;
		Reset();
	}

	static void Reset()
	{
		rooms.Clear();
		SentRPCs.Clear();
		leaving = false;
		connectionState = ConnectionState.Disconnected;
		playerName = string.Empty;
		isMessageQueueRunning = true;
		player = new PhotonPlayer(true, null);
		room = null;
	}

	public static bool connected { get { return connectionState == ConnectionState.Connected; } }

	public static PhotonPlayer[] otherPlayers
	{
		get { return room != null ? room.players.Where(p => p != player).ToArray() : new PhotonPlayer[0]; }
	}

	/// <summary>Connects at once.</summary>
	public static bool ConnectUsingSettings(string version)
	{
		connectionState = ConnectionState.Connected;
		return true;
	}

	/// <summary>Leaves any room (no OnLeftRoom), disconnects and sends OnDisconnectedFromPhoton.</summary>
	public static void Disconnect()
	{
		if (room != null) LeaveLocal();
		leaving = false;
		connectionState = ConnectionState.Disconnected;
		SendToScene("OnDisconnectedFromPhoton", null);
	}

	public static RoomInfo[] GetRoomList()
	{
		return connected ? rooms.ToArray() : new RoomInfo[0];
	}

	/// <summary>Creates the room and joins it (OnJoinedRoom); fails when the name is taken.</summary>
	public static bool CreateRoom(string roomName, RoomOptions options, TypedLobby lobby)
	{
		if (!CanEnter("CreateRoom", FindRoom(roomName) == null)) return false;
		var r = new Room { name = roomName, maxPlayers = options.maxPlayers };
		if (options.customRoomProperties != null)
			foreach (var kv in options.customRoomProperties) r.customProperties[kv.Key] = kv.Value;
		rooms.Add(r);
		EnterLocal(r);
		return true;
	}

	/// <summary>Joins the named room when it exists and has space (OnJoinedRoom).</summary>
	public static bool JoinRoom(string roomName)
	{
		Room r = FindRoom(roomName);
		if (!CanEnter("JoinRoom", r != null && !r.IsFull)) return false;
		EnterLocal(r);
		return true;
	}

	/// <summary>Joins the first room with space (OnJoinedRoom).</summary>
	public static bool JoinRandomRoom()
	{
		Room r = rooms.FirstOrDefault(x => !x.IsFull);
		if (!CanEnter("JoinRandomRoom", r != null)) return false;
		EnterLocal(r);
		return true;
	}

	/// <summary>Asks to leave: the server answers at the next frame, when the room is left (and goes away if empty) and OnLeftRoom is sent.</summary>
	public static bool LeaveRoom()
	{
		leaving = true;
		return true;
	}

	static void LeftRoom()
	{
		if (!leaving) return;
		leaving = false;
		LeaveLocal();
		SendToScene("OnLeftRoom", null);
	}

	public static void LoadLevel(string levelName) { Application.LoadLevel(levelName); }

	public static void LoadLevel(int levelNumber) { Application.LoadLevel(levelNumber); }

	/// <summary>Copies the prefab registered under prefabName as this player's (isMine), with data as instantiationData.</summary>
	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data)
	{
		return Spawn(player, prefabName, position, rotation, data);
	}

	public static void Destroy(GameObject go) { Object.Destroy(go); }

	/// <summary>Host side: makes a room held by other players (not joined here); the first is master.</summary>
	public static Room HostCreateRoom(string name, int maxPlayers, Hashtable props, params string[] playerNames)
	{
		var r = new Room { name = name, maxPlayers = maxPlayers };
		if (props != null) foreach (var kv in props) r.customProperties[kv.Key] = kv.Value;
		foreach (string n in playerNames) r.players.Add(new PhotonPlayer(false, n) { room = r });
		rooms.Add(r);
		return r;
	}

	/// <summary>Host side: another player joins this room; the scene gets OnPhotonPlayerConnected.</summary>
	public static PhotonPlayer HostJoin(string name)
	{
		var p = new PhotonPlayer(false, name) { room = room };
		room.players.Add(p);
		SendToScene("OnPhotonPlayerConnected", p);
		return p;
	}

	/// <summary>Host side: that player leaves this room; the scene gets OnPhotonPlayerDisconnected.</summary>
	public static void HostLeave(PhotonPlayer p)
	{
		room.players.Remove(p);
		p.room = null;
		SendToScene("OnPhotonPlayerDisconnected", p);
	}

	/// <summary>
	/// Host side: what another player's Instantiate makes here: a copy that is not ours (isMine
	/// false). Its RPCs are delivered with PhotonView.ExecuteRPC.
	/// </summary>
	public static GameObject HostInstantiate(PhotonPlayer owner, string prefabName, object[] data)
	{
		return Spawn(owner, prefabName, Vector3.zero, Quaternion.identity, data);
	}

	static GameObject Spawn(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation, object[] data)
	{
		var prefab = (GameObject)Resources.Load(prefabName);
		// Set on the prefab's own view before copying, so that the copy's scripts see it in Awake.
		PhotonView pv = prefab.GetComponent<PhotonView>();
		pv.isMine = owner == player;
		pv.instantiationData = data;
		var go = (GameObject)Object.Instantiate(prefab, position, rotation);
		go.SendMessage("OnPhotonInstantiate", new PhotonMessageInfo(), SendMessageOptions.DontRequireReceiver);
		return go;
	}

	static Room FindRoom(string roomName) { return rooms.FirstOrDefault(r => r.name == roomName); }

	static bool CanEnter(string what, bool roomOk)
	{
		if (connected && room == null && roomOk) return true;
		Debug.Log(what + "() failed: " + (!connected ? "not connected." : room != null ? "already in a room." : "no such room with space, or name taken."));
		return false;
	}

	static void EnterLocal(Room r)
	{
		r.players.Add(player);
		player.room = r;
		room = r;
		SendToScene("OnJoinedRoom", null);
	}

	static void LeaveLocal()
	{
		room.players.Remove(player);
		if (room.playerCount == 0) rooms.Remove(room);
		player.room = null;
		room = null;
	}

	/// <summary>Sends a callback to every active object of the scene, with the argument when there is one.</summary>
	static void SendToScene(string message, object arg)
	{
		foreach (GameObject go in Object.FindObjectsOfType(typeof(GameObject)))
			if (go) go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
	}
}
