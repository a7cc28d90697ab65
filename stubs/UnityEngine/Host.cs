// The host's part of the engine stand-in: what Unity's player loop, the physics, the touch screen,
// the keys and the OS would do. The example and the tests drive it with a fixed step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
	public static class Host
	{
		/// <summary>Raised by Reset, so that the plug-in stand-ins clear their static state.</summary>
		public static event Action AtReset;

		/// <summary>Raised at the start of each frame, so that a plug-in stand-in answers a call a frame later, as a server would.</summary>
		public static event Action AtFrame;

		public static readonly List<string> Log = new List<string>();
		public static readonly List<Exception> Errors = new List<Exception>();
		public static readonly List<string> LevelRequests = new List<string>();
		public static readonly List<string> OpenedUrls = new List<string>();
		public static bool QuitRequested;
		public static int frame;

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<InvokeCall> invokes = new List<InvokeCall>();
		static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		static readonly List<string> sceneNames = new List<string>();
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		internal static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> keysNext = new HashSet<KeyCode>();
		static string pendingLevel;
		static int building;

		class InvokeCall { public MonoBehaviour mb; public string name; public float due; public float rate; }

		/// <summary>Destroys every object and clears the engine's state: a fresh start.</summary>
		public static void Reset()
		{
			building++;
			foreach (GameObject go in objects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
			building--;
			objects.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear();
			sceneNames.Clear(); builders.Clear(); prefabs.Clear(); keysDown.Clear(); keysNext.Clear();
			Log.Clear(); Errors.Clear(); LevelRequests.Clear(); OpenedUrls.Clear();
			QuitRequested = false; pendingLevel = null; building = 0; frame = 0;
			Time.Reset();
			PlayerPrefs.DeleteAll();
			Application.loadedLevel = 0; Application.loadedLevelName = string.Empty;
			// Each Reset makes a new temporary folder, so saved files do not outlive a reset,
			// unlike Unity, whose folder stays the same for the app.
			Application.persistentDataPath = System.IO.Directory.CreateTempSubdirectory("standin").FullName;
			Resources.cache.Clear();
			Microphone.Reset();
			AtReset?.Invoke();
		}

		// ---------------- scenes and assets

		/// <summary>Registers the builder of a scene; its index is the order of registration.</summary>
		public static void RegisterScene(string name, Action builder)
		{
			if (!sceneNames.Contains(name)) sceneNames.Add(name);
			builders[name] = builder;
		}

		/// <summary>Builds objects as a scene file holds them: Awake and OnEnable run once all are made.</summary>
		public static void Build(Action builder)
		{
			building++;
			try { builder(); }
			finally { building--; }
			if (building == 0) foreach (GameObject go in objects.ToArray()) if (go.transform.parent == null) Awaken(go);
		}

		/// <summary>Marks an object as an asset (a prefab): out of the scene, found by Resources.Load(name).</summary>
		public static T Prefab<T>(T obj) where T : Object
		{
			GameObject go = obj as GameObject ?? ((Component)(Object)obj).gameObject;
			go.asset = true;
			prefabs[go.name] = go;
			return obj;
		}

		/// <summary>Loads a scene now: what Application.LoadLevel does at the end of the frame.</summary>
		public static void LoadLevel(string name)
		{
			pendingLevel = null;
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null && !go.persistent && !go.asset) DestroyNow(go);
			if (!sceneNames.Contains(name)) sceneNames.Add(name);
			Application.loadedLevel = sceneNames.IndexOf(name);
			Application.loadedLevelName = name;
			Action builder;
			if (builders.TryGetValue(name, out builder)) Build(builder);
			foreach (MonoBehaviour mb in Live()) Call(mb, "OnLevelWasLoaded", new object[] { Application.loadedLevel }, false);
		}

		internal static void RequestLevel(string name)
		{
			LevelRequests.Add(name);
			pendingLevel = name;
		}

		internal static void RequestLevel(int index)
		{
			// An index outside the registered scenes becomes a scene named by its number, which
			// loads as an empty scene; Unity logs an error and loads nothing.
			RequestLevel(index >= 0 && index < sceneNames.Count ? sceneNames[index] : index.ToString());
		}

		// ---------------- the loop

		/// <summary>One frame of the player loop.</summary>
		public static void Step(float dt = 1f / 60f)
		{
			frame++;
			Time.Advance(dt);
			keysDown.Clear();
			keysDown.UnionWith(keysNext);
			keysNext.Clear();
			AtFrame?.Invoke();

			RunStarts();
			// FixedUpdate runs exactly once per frame whatever dt is, unlike Unity, which runs it
			// zero or more times per frame at its fixed timestep.
			foreach (MonoBehaviour mb in Live()) if (mb.started) Call(mb, "FixedUpdate", new object[0], false);
			foreach (MonoBehaviour mb in Live()) if (mb.started && IsLive(mb)) Call(mb, "Update", new object[0], false);
			RunInvokes();
			RunCoroutines();
			foreach (MonoBehaviour mb in Live()) if (mb.started && IsLive(mb)) Call(mb, "LateUpdate", new object[0], false);
			AudioMixer.Mix(dt);
			RunDestroys();
			if (pendingLevel != null) LoadLevel(pendingLevel);
		}

		public static void Run(float seconds, float dt = 1f / 60f)
		{
			for (float t = 0; t < seconds; t += dt) Step(dt);
		}

		/// <summary>Steps until the condition holds; false when maxSeconds of loop time pass first.</summary>
		public static bool RunUntil(Func<bool> condition, float maxSeconds = 60f, float dt = 1f / 60f)
		{
			for (float t = 0; t < maxSeconds; t += dt)
			{
				if (condition()) return true;
				Step(dt);
			}
			return condition();
		}

		// ---------------- what the outside sends

		/// <summary>Presses a key during the next frame (Escape is Android's back key).</summary>
		public static void PressKey(KeyCode key) { keysNext.Add(key); }

		/// <summary>The physics' trigger message: other entered target's trigger.</summary>
		public static void TriggerEnter(GameObject target, Collider other) { Send(target, "OnTriggerEnter", new object[] { other }, SendMessageOptions.DontRequireReceiver); }

		public static void TriggerExit(GameObject target, Collider other) { Send(target, "OnTriggerExit", new object[] { other }, SendMessageOptions.DontRequireReceiver); }

		/// <summary>NGUI's press: a press then a release, as a tap sends them.</summary>
		public static void Tap(GameObject target)
		{
			Send(target, "OnPress", new object[] { true }, SendMessageOptions.DontRequireReceiver);
			Send(target, "OnPress", new object[] { false }, SendMessageOptions.DontRequireReceiver);
			Send(target, "OnClick", new object[0], SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>Sound reaching the stand-in microphone: recorded as time runs.</summary>
		public static void FeedMicrophone(float[] samples) { Microphone.Feed(samples); }

		public static void ApplicationPause(bool paused)
		{
			foreach (MonoBehaviour mb in Live()) Call(mb, "OnApplicationPause", new object[] { paused }, false);
		}

		public static void ApplicationQuit()
		{
			foreach (MonoBehaviour mb in Live()) Call(mb, "OnApplicationQuit", new object[0], false);
		}

		// ---------------- objects and lifecycle

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static IEnumerable<GameObject> SceneObjects() { return objects.Where(g => !g.destroyed && !g.isAsset).ToArray(); }

		static MonoBehaviour[] Live()
		{
			return SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(m => m.enabled && m.awoken).ToArray();
		}

		static bool IsLive(MonoBehaviour mb) { return mb && mb.enabled && mb.gameObject.activeInHierarchy; }

		static void RunStarts()
		{
			for (int pass = 0; pass < 10; pass++)
			{
				MonoBehaviour[] pending = Live().Where(m => !m.started).ToArray();
				if (pending.Length == 0) return;
				foreach (MonoBehaviour mb in pending)
				{
					if (mb.started || !IsLive(mb)) continue;
					mb.started = true;
					Call(mb, "Start", new object[0], false);
				}
			}
		}

		static void Awaken(GameObject go)
		{
			if (building > 0 || go.isAsset || go.destroyed || !go.activeInHierarchy) return;
			foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray()) Wake(mb);
			foreach (Transform child in go.transform.children.ToArray()) Awaken(child.gameObject);
		}

		static void Wake(MonoBehaviour mb)
		{
			if (!mb || !mb.gameObject.activeInHierarchy) return;
			if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake", new object[0], false); }
			if (mb && mb.enabled && !mb.onEnabled && mb.gameObject.activeInHierarchy) { mb.onEnabled = true; Call(mb, "OnEnable", new object[0], false); }
		}

		static void Disable(GameObject go)
		{
			foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
				if (mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable", new object[0], false); }
			coroutines.RemoveAll(c => c.owner.gameObject == go);
			foreach (Transform child in go.transform.children.ToArray()) if (child.gameObject.activeFlag) Disable(child.gameObject);
		}

		internal static void Added(MonoBehaviour mb) { if (building == 0 && !mb.gameObject.isAsset) Wake(mb); }

		internal static void ActivationChanged(GameObject go, bool active)
		{
			if (go.isAsset) return;
			if (active) Awaken(go);
			else Disable(go);
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (!mb.awoken || !mb.gameObject.activeInHierarchy) return;
			if (mb.enabled && !mb.onEnabled) { mb.onEnabled = true; Call(mb, "OnEnable", new object[0], false); }
			else if (!mb.enabled && mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable", new object[0], false); }
		}

		internal static void ScheduleDestroy(Object obj, float delay) { destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay)); }

		static void RunDestroys()
		{
			foreach (var d in destroys.ToArray())
			{
				if (d.Value > Time.time) continue;
				destroys.Remove(d);
				if (d.Key is GameObject go) DestroyNow(go);
				else if (d.Key is Component c && c) DestroyComponent(c);
			}
		}

		static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				if (mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable", new object[0], false); }
				if (mb.awoken) Call(mb, "OnDestroy", new object[0], false);
				StopCoroutines(mb);
				invokes.RemoveAll(i => i.mb == mb);
			}
			c.gameObject.components.Remove(c);
			c.destroyed = true;
		}

		static void DestroyNow(GameObject go)
		{
			if (go.destroyed) return;
			if (go.activeInHierarchy && !go.isAsset) Disable(go);
			foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
			foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
			{
				if (mb.awoken) Call(mb, "OnDestroy", new object[0], false);
				StopCoroutines(mb);
				invokes.RemoveAll(i => i.mb == mb);
			}
			go.transform.parentT?.children.Remove(go.transform);
			foreach (Component c in go.components) c.destroyed = true;
			go.destroyed = true;
			objects.Remove(go);
		}

		/// <summary>Instantiate: copies a whole hierarchy; references inside it point into the copy.</summary>
		internal static Object Clone(Object original)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			building++;
			GameObject copy;
			try
			{
				copy = CloneTree(source, null, map);
				foreach (Object o in map.Values.ToArray()) if (o is Component c && !(c is Transform)) Remap(c, map);
				copy.name = source.name + "(Clone)";
				copy.transform.localPosition = source.transform.position;
				copy.transform.localRotation = source.transform.rotation;
			}
			finally { building--; }
			Awaken(copy);
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.name);
			go.tag = source.tag;
			go.activeFlag = source.activeFlag;
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			if (parent != null) { go.transform.parentT = parent; parent.children.Add(go.transform); }
			foreach (Component c in source.components.Skip(1))
			{
				Component copy = c.CloneShell();
				copy.go = go;
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform.children) CloneTree(child.gameObject, go.transform, map);
			return go;
		}

		static void Remap(Component c, Dictionary<Object, Object> map)
		{
			for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object value = f.GetValue(c);
					if (value is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(c, mapped);
					else if (value is Object[] array && array.Any(e => e != null && map.ContainsKey(e)))
					{
						var copy = (Object[])array.Clone();
						for (int i = 0; i < copy.Length; i++) if (copy[i] != null && map.TryGetValue(copy[i], out Object m)) copy[i] = m;
						f.SetValue(c, copy);
					}
					else if (value is IList list && !(value is Array) && f.FieldType.IsGenericType && typeof(Object).IsAssignableFrom(f.FieldType.GetGenericArguments()[0]))
					{
						var copy = (IList)Activator.CreateInstance(f.FieldType);
						foreach (object e in list) copy.Add(e is Object eo && map.TryGetValue(eo, out Object m) ? m : e);
						f.SetValue(c, copy);
					}
				}
			}
		}

		// ---------------- messages

		static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();

		static MethodInfo[] Methods(Type type, string name)
		{
			MethodInfo[] found;
			if (!methods.TryGetValue((type, name), out found))
			{
				var list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == name));
				methods[(type, name)] = found = list.ToArray();
			}
			return found;
		}

		/// <summary>Calls a message method by name, with the arguments or without them; an IEnumerator result runs as a coroutine when asked.</summary>
		internal static object Call(MonoBehaviour mb, string name, object[] args, bool coroutine = true)
		{
			MethodInfo[] candidates = Methods(mb.GetType(), name);
			if (candidates.Length == 0) return null;
			MethodInfo m = candidates.FirstOrDefault(x => Fits(x, args)) ?? candidates.FirstOrDefault(x => x.GetParameters().Length == 0);
			if (m == null) return null;
			object result;
			try { result = m.Invoke(mb, m.GetParameters().Length == 0 ? null : args); }
			catch (TargetInvocationException e) { Report(e.InnerException); return null; }
			if (result is IEnumerator routine && (coroutine || IsCallback(name))) return StartCoroutine(mb, routine);
			return result;
		}

		static bool IsCallback(string name) { return name == "Start" || name.StartsWith("On"); }

		static bool Fits(MethodInfo m, object[] args)
		{
			ParameterInfo[] ps = m.GetParameters();
			if (ps.Length != args.Length) return false;
			for (int i = 0; i < ps.Length; i++)
				if (args[i] != null && !ps[i].ParameterType.IsInstanceOfType(args[i])) return false;
			return true;
		}

		internal static void Report(Exception e)
		{
			Errors.Add(e);
			Debug.LogError(e.ToString());
		}

		internal static void Send(GameObject go, string name, object[] args, SendMessageOptions options)
		{
			bool received = false;
			foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
			{
				if (Methods(mb.GetType(), name).Length == 0) continue;
				received = true;
				Call(mb, name, args);
			}
			if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		// ---------------- coroutines and Invoke

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
		{
			var c = new Coroutine(mb, routine);
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour mb) { coroutines.RemoveAll(c => c.owner == mb); }

		static void Advance(Coroutine c)
		{
			c.ready = null;
			while (c.stack.Count > 0)
			{
				IEnumerator top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Report(e); break; }
				if (!more) { c.stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
				// A yield that is not a wait for seconds, another coroutine or a WWW resumes on a
				// later frame here, an end-of-frame wait included; Unity resumes that wait within
				// the same frame.
				int yieldFrame = frame;
				if (y is WaitForSeconds w) { float due = Time.time + w.seconds; c.ready = () => Time.time >= due; }
				else if (y is Coroutine other) c.ready = () => other.done;
				else if (y is WWW www) c.ready = () => www.isDone;
				else c.ready = () => frame > yieldFrame;
				return;
			}
			c.done = true;
			coroutines.Remove(c);
		}

		static void RunCoroutines()
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (!coroutines.Contains(c)) continue;
				if (!c.owner || !c.owner.gameObject.activeInHierarchy) { coroutines.Remove(c); continue; }
				if (c.ready == null || c.ready()) Advance(c);
			}
		}

		internal static void AddInvoke(MonoBehaviour mb, string name, float time, float rate)
		{
			invokes.Add(new InvokeCall { mb = mb, name = name, due = Time.time + time, rate = rate });
		}

		internal static void CancelInvoke(MonoBehaviour mb, string name) { invokes.RemoveAll(i => i.mb == mb && (name == null || i.name == name)); }

		static void RunInvokes()
		{
			foreach (InvokeCall i in invokes.ToArray())
			{
				if (!invokes.Contains(i) || i.due > Time.time) continue;
				if (!i.mb) { invokes.Remove(i); continue; }
				if (i.rate < 0) invokes.Remove(i);
				else i.due += Math.Max(i.rate, 0.0001f);
				Call(i.mb, i.name, new object[0]);
			}
		}

		/// <summary>The scene's live scripts that have the named method: the audio mixer's filters.</summary>
		internal static IEnumerable<MonoBehaviour> WithMethod(string name) { return Live().Where(m => Methods(m.GetType(), name).Length > 0); }

		internal static IEnumerable<AudioSource> Sources()
		{
			return SceneObjects().SelectMany(g => g.components.OfType<AudioSource>()).ToArray();
		}
	}
}
