// Stand-in for Unity's small types and services: time, application, prefs, resources, log, input,
// maths, and the components that hold values only (renderer, collider, animation, GUI text).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StandIn;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float timeScale = 1f;
		/// <summary>
		/// This is loop time here: it advances by each Step's dt, not by the wall clock as in
		/// Unity.
		/// </summary>
		public static float realtimeSinceStartup { get; private set; }

		internal static void Advance(float dt)
		{
			deltaTime = dt * timeScale;
			time += deltaTime;
			realtimeSinceStartup += dt;
		}

		internal static void Reset() { time = deltaTime = realtimeSinceStartup = 0f; timeScale = 1f; }
	}

	public static class Application
	{
		public static string persistentDataPath;
		public static int loadedLevel { get; internal set; }
		public static string loadedLevelName { get; internal set; }

		/// <summary>The scene changes at the end of the frame, as in Unity.</summary>
		public static void LoadLevel(string name) { Host.RequestLevel(name); }
		public static void LoadLevel(int index) { Host.RequestLevel(index); }
		/// <summary>
		/// This only records the address for the host to read; Unity opens it.
		/// </summary>
		public static void OpenURL(string url) { Host.OpenedUrls.Add(url); }
		/// <summary>
		/// This only sets a flag for the host; Unity closes the player.
		/// </summary>
		public static void Quit() { Host.QuitRequested = true; }
	}

	/// <summary>Kept in memory.</summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public static string GetString(string key) { return GetString(key, string.Empty); }
		public static string GetString(string key, string defaultValue) { object v; return values.TryGetValue(key, out v) && v is string s ? s : defaultValue; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { object v; return values.TryGetValue(key, out v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { object v; return values.TryGetValue(key, out v) && v is float f ? f : defaultValue; }
		public static void SetString(string key, string value) { values[key] = value; }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetFloat(string key, float value) { values[key] = value; }
		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteKey(string key) { values.Remove(key); }
		public static void DeleteAll() { values.Clear(); }
	}

	/// <summary>Reads the Resources folder copied beside the assembly: .txt as TextAsset, .wav as AudioClip; prefabs the host registered, by name.</summary>
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		public static Object Load(string path)
		{
			Object found;
			if (Host.prefabs.TryGetValue(path, out found)) return found;
			if (cache.TryGetValue(path, out found)) return found;
			string file = new[] { ".txt", ".wav" }.Select(e => Path.Combine(Root, path + e)).FirstOrDefault(File.Exists);
			return file == null ? null : cache[path] = LoadFile(file);
		}

		public static Object[] LoadAll(string path)
		{
			string dir = Path.Combine(Root, path);
			if (!Directory.Exists(dir)) return new Object[0];
			return Directory.GetFiles(dir).Where(f => f.EndsWith(".txt") || f.EndsWith(".wav")).OrderBy(f => f, StringComparer.Ordinal)
				.Select(f => Load(path + "/" + Path.GetFileNameWithoutExtension(f))).ToArray();
		}

		static Object LoadFile(string file)
		{
			string name = Path.GetFileNameWithoutExtension(file);
			if (file.EndsWith(".txt")) return new TextAsset { name = name, text = File.ReadAllText(file) };
			AudioClip clip = AudioClip.FromWav(File.ReadAllBytes(file));
			clip.name = name;
			return clip;
		}
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public static class Debug
	{
		public static void Log(object message) { Write(message); }
		public static void LogError(object message) { Write("ERROR: " + message); }

		static void Write(object message)
		{
			string line = message == null ? "Null" : message.ToString();
			Host.Log.Add(line);
			Console.WriteLine(line);
		}
	}

	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) { return Host.keysDown.Contains(key); }
	}

	public enum KeyCode { None = 0, Escape = 27 }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Method)] public class RPC : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute { public RequireComponent(Type type) { } }

	public class Material : Object
	{
		public Material(string name) { this.name = name; }
	}

	public class Renderer : Component
	{
		public Material sharedMaterial;
		/// <summary>
		/// This gives the shared material itself, where Unity's getter makes the renderer its own
		/// copy on first use.
		/// </summary>
		public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
	}

	public class Collider : Component { }

	/// <summary>There are no clips: Play lasts until the next frame.</summary>
	public class Animation : Behaviour
	{
		int playedAt = -1;
		public string lastPlayed;
		public bool isPlaying { get { return playedAt >= 0 && Host.frame <= playedAt; } }
		public bool Play() { playedAt = Host.frame; return true; }
		public bool Play(string animation) { lastPlayed = animation; return Play(); }
	}

	public class GUIText : Behaviour
	{
		public string text = string.Empty;
	}

	public class ParticleAnimator : Component
	{
		public bool autodestruct;
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero { get { return new Vector2(0, 0); } }
		public override string ToString() { return "(" + x.ToString("F1") + ", " + y.ToString("F1") + ")"; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 1e-10f; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public override bool Equals(object o) { return o is Vector3 v && this == v; }
		public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode(); }
		public override string ToString() { return "(" + x.ToString("F1") + ", " + y.ToString("F1") + ", " + z.ToString("F1") + ")"; }
	}

	/// <summary>Holds its Euler angles, each kept from 0 to 360 as the engine reads them back: there is
	/// no renderer to need more.</summary>
	public struct Quaternion
	{
		readonly Vector3 euler;
		internal Quaternion(Vector3 euler) { this.euler = new Vector3(Grados(euler.x), Grados(euler.y), Grados(euler.z)); }
		static float Grados(float a) { a %= 360f; return a < 0f ? a + 360f : a; }
		public static Quaternion identity { get { return new Quaternion(Vector3.zero); } }
		public static Quaternion Euler(float x, float y, float z) { return new Quaternion(new Vector3(x, y, z)); }
		public Vector3 eulerAngles { get { return euler; } }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color red { get { return new Color(1, 0, 0); } }
		public static Color blue { get { return new Color(0, 0, 1); } }
		public static Color white { get { return new Color(1, 1, 1); } }

		public static Color Lerp(Color a, Color b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
		public static int Clamp(int v, int min, int max) { return v < min ? min : v > max ? max : v; }
		public static float Clamp01(float v) { return Clamp(v, 0f, 1f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float DeltaAngle(float current, float target) { float d = (target - current) % 360f; return d > 180f ? d - 360f : d <= -180f ? d + 360f : d; }
		public static float Max(params float[] values) { return values.Length == 0 ? 0f : values.Max(); }
	}

	public static class Random
	{
		static System.Random rng = new System.Random();
		/// <summary>
		/// The upper bound is never returned here, since NextDouble stays below 1, while Unity's
		/// float Range can return max.
		/// </summary>
		public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
		public static int Range(int min, int max) { return rng.Next(min, max); }
	}
}
