// Stand-in for the Android Google Play plug-in (a sign-in service, not rebuilt): connect() signs in
// a stand-in player at once; scores, achievements, boards shown and rate popups are recorded.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnionAssets.FLE
{
	public class BaseEvent
	{
		public const string COMPLETE = "complete";
	}

	public class CEvent
	{
		public string name;
		public object data;

		public CEvent(string name, object data)
		{
			this.name = name;
			this.data = data;
		}
	}

	public class EventDispatcher
	{
		private readonly Dictionary<string, List<Action<CEvent>>> listeners = new Dictionary<string, List<Action<CEvent>>>();

		public void addEventListener(string eventName, Action<CEvent> listener)
		{
			List<Action<CEvent>> list;
			if (!listeners.TryGetValue(eventName, out list))
			{
				list = new List<Action<CEvent>>();
				listeners[eventName] = list;
			}
			list.Add(listener);
		}

		public void removeEventListener(string eventName, Action<CEvent> listener)
		{
			List<Action<CEvent>> list;
			if (listeners.TryGetValue(eventName, out list)) list.Remove(listener);
		}

		/// <summary>Calls the listeners registered for the name (on a copy of the list).</summary>
		public void dispatch(string eventName, object data = null)
		{
			List<Action<CEvent>> list;
			if (!listeners.TryGetValue(eventName, out list)) return;
			CEvent e = new CEvent(eventName, data);
			foreach (Action<CEvent> listener in list.ToArray())
				listener(e);
		}
	}
}

/// <summary>A MonoBehaviour kept once across scenes: the scene's T, or one made on its own object.</summary>
public abstract class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;

	public static bool IsDestroyed { get; private set; }

	static SA_Singleton()
	{
		StandIn.Host.AtReset += () =>
		{
			_instance = null;
			IsDestroyed = false;
		};
	}

	public static T instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = UnityEngine.Object.FindObjectOfType(typeof(T)) as T;
				if (_instance == null)
				{
					GameObject go = new GameObject(typeof(T).Name);
					_instance = go.AddComponent<T>();
				}
				UnityEngine.Object.DontDestroyOnLoad(_instance.gameObject);
				IsDestroyed = false;
			}
			return _instance;
		}
	}

	protected virtual void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
			IsDestroyed = true;
		}
	}
}

public enum GPConnectionState
{
	STATE_UNCONFIGURED,
	STATE_DISCONNECTED,
	STATE_CONNECTING,
	STATE_CONNECTED,
}

/// <summary>The signed-in stand-in player.</summary>
public class GooglePlayPlayer
{
	public string name = "Player";
}

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
	public const string PLAYER_CONNECTED = "player_connected";
	public const string PLAYER_DISCONNECTED = "player_disconnected";

	public static GPConnectionState state { get; private set; }

	private readonly Dictionary<string, List<Action>> listeners = new Dictionary<string, List<Action>>();

	static GooglePlayConnection()
	{
		StandIn.Host.AtReset += () => state = GPConnectionState.STATE_UNCONFIGURED;
	}

	/// <summary>True when a player is signed in.</summary>
	public static bool CheckState()
	{
		return state == GPConnectionState.STATE_CONNECTED;
	}

	/// <summary>Signs the stand-in player in at once (nothing happens when already signed in).</summary>
	public void connect()
	{
		if (state == GPConnectionState.STATE_CONNECTED) return;
		state = GPConnectionState.STATE_CONNECTED;
		GooglePlayManager.instance.player = new GooglePlayPlayer();
		dispatch(PLAYER_CONNECTED);
	}

	public void disconnect()
	{
		state = GPConnectionState.STATE_DISCONNECTED;
		dispatch(PLAYER_DISCONNECTED);
	}

	public void addEventListener(string eventName, Action listener)
	{
		List<Action> list;
		if (!listeners.TryGetValue(eventName, out list))
		{
			list = new List<Action>();
			listeners[eventName] = list;
		}
		list.Add(listener);
	}

	public void removeEventListener(string eventName, Action listener)
	{
		List<Action> list;
		if (listeners.TryGetValue(eventName, out list)) list.Remove(listener);
	}

	public int ListenerCount(string eventName)
	{
		List<Action> list;
		return listeners.TryGetValue(eventName, out list) ? list.Count : 0;
	}

	private void dispatch(string eventName)
	{
		List<Action> list;
		if (!listeners.TryGetValue(eventName, out list)) return;
		foreach (Action listener in list.ToArray())
			listener();
	}
}

public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
	/// <summary>A score sent to a leaderboard.</summary>
	public class SubmittedScore
	{
		public string boardId;
		public int score;
	}

	// What was sent, for the host to read.
	public static readonly List<SubmittedScore> submittedScores = new List<SubmittedScore>();
	public static readonly List<string> reportedAchievements = new List<string>();
	public static readonly List<string> shownLeaderBoards = new List<string>();

	public GooglePlayPlayer player;

	static GooglePlayManager()
	{
		StandIn.Host.AtReset += () =>
		{
			submittedScores.Clear();
			reportedAchievements.Clear();
			shownLeaderBoards.Clear();
		};
	}

	public void submitScore(string boardId, int score)
	{
		SubmittedScore s = new SubmittedScore();
		s.boardId = boardId;
		s.score = score;
		submittedScores.Add(s);
	}

	public void reportAchievement(string id)
	{
		reportedAchievements.Add(id);
	}

	public void ShowLeaderBoard(string id)
	{
		shownLeaderBoards.Add(id);
	}
}

public enum AndroidDialogResult
{
	RATED,
	REMIND,
	DECLINED,
}

/// <summary>The rate-this-app popup: recorded as shown; the host answers it.</summary>
public class AndroidRateUsPopUp : UnionAssets.FLE.EventDispatcher
{
	public static readonly List<AndroidRateUsPopUp> shown = new List<AndroidRateUsPopUp>();

	static AndroidRateUsPopUp()
	{
		StandIn.Host.AtReset += () => shown.Clear();
	}

	public static AndroidRateUsPopUp Create(string title, string message, string url)
	{
		AndroidRateUsPopUp popup = new AndroidRateUsPopUp();
		shown.Add(popup);
		return popup;
	}

	/// <summary>Host side: the user's answer, dispatched as COMPLETE with data (int)result.</summary>
	public void Answer(AndroidDialogResult result)
	{
		dispatch(UnionAssets.FLE.BaseEvent.COMPLETE, (int)result);
	}
}
