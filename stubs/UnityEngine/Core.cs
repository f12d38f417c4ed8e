// Stand-in for the Unity engine's core types that the scripts call: vectors, Mathf, Random, Time,
// Input, Application, PlayerPrefs (kept in a file), Debug and the coroutine yield instructions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public float magnitude { get { return Mathf.Sqrt(x * x + y * y + z * z); } }

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
		public static bool operator ==(Vector3 a, Vector3 b) { Vector3 d = a - b; return d.x * d.x + d.y * d.y + d.z * d.z < 9.99999944E-11f; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
		public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }

		public override bool Equals(object other) { return other is Vector3 v && this == v; }
		public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() << 2 ^ z.GetHashCode() >> 2; }
		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z); }
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }

		public static Vector2 zero { get { return new Vector2(0, 0); } }
		public float magnitude { get { return Mathf.Sqrt(x * x + y * y); } }

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator -(Vector2 a) { return new Vector2(-a.x, -a.y); }
		public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
		public static bool operator ==(Vector2 a, Vector2 b) { Vector2 d = a - b; return d.x * d.x + d.y * d.y < 9.99999944E-11f; }
		public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }

		public override bool Equals(object other) { return other is Vector2 v && this == v; }
		public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() << 2; }
		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y); }
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Rad2Deg = 180f / PI;

		public static float Abs(float f) { return Math.Abs(f); }
		public static float Max(float a, float b) { return Math.Max(a, b); }
		public static float Min(float a, float b) { return Math.Min(a, b); }
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static float Clamp01(float f) { return f < 0 ? 0 : f > 1 ? 1 : f; }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }

		public static float LerpAngle(float a, float b, float t)
		{
			float delta = ((b - a) % 360 + 360) % 360;
			if (delta > 180) delta -= 360;
			return a + delta * Clamp01(t);
		}
	}

	public static class Random
	{
		static readonly System.Random random = new System.Random();

		/// <summary>
		/// Never returns max, because NextDouble stays below 1; Unity's float Range can return max.
		/// </summary>
		public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
		public static int Range(int min, int max) { return max <= min ? min : random.Next(min, max); }
	}

	public static class Time
	{
		internal static double now;

		public static float timeScale = 1;
		public static float deltaTime { get; internal set; }
		public static float time { get { return (float)now; } }
	}

	public enum KeyCode { None, Escape }

	public enum TouchPhase { Began, Stationary }

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) { return Host.keysDown.Contains(key.ToString().ToLowerInvariant()); }
		public static bool GetKeyDown(string name) { return Host.keysDown.Contains(name); }
		/// <summary>
		/// Reads the same set as GetKeyDown, so both give the same answer here, whereas in Unity
		/// GetKey holds for every frame the key is down and GetKeyDown only for the frame it went
		/// down.
		/// </summary>
		public static bool GetKey(string name) { return Host.keysDown.Contains(name); }
		public static int touchCount { get { return Host.touch.HasValue ? 1 : 0; } }
		/// <summary>
		/// The index is ignored and there is at most one touch; Unity throws for an index at or
		/// past touchCount and also reports Moved and Ended phases. With no touch, Value throws
		/// InvalidOperationException.
		/// </summary>
		public static Touch GetTouch(int index) { return new Touch { position = Host.touch.Value, phase = Host.frame == Host.touchBegan ? TouchPhase.Began : TouchPhase.Stationary }; }
	}

	public static class Application
	{
		public static void LoadLevel(string name) { Host.RequestScene(name); }
		public static void LoadLevelAsync(string name) { Host.RequestScene(name); }
		public static void Quit() { Host.QuitRequested = true; }
	}

	public static class PlayerPrefs
	{
		static string path;
		static Dictionary<string, string> strings = new Dictionary<string, string>();
		static Dictionary<string, float> floats = new Dictionary<string, float>();

		class Saved
		{
			public Dictionary<string, string> strings { get; set; }
			public Dictionary<string, float> floats { get; set; }
		}

		internal static void Load(string file)
		{
			path = file;
			Saved saved = File.Exists(file) ? JsonSerializer.Deserialize<Saved>(File.ReadAllText(file)) : new Saved();
			strings = saved.strings ?? new Dictionary<string, string>();
			floats = saved.floats ?? new Dictionary<string, float>();
		}

		public static string GetString(string key, string defaultValue = "") { return strings.TryGetValue(key, out string v) ? v : defaultValue; }
		public static void SetString(string key, string value) { strings[key] = value; }
		public static float GetFloat(string key, float defaultValue = 0) { return floats.TryGetValue(key, out float v) ? v : defaultValue; }
		public static void SetFloat(string key, float value) { floats[key] = value; }

		public static void Save()
		{
			// Until Load has named a file, Save writes nothing and the values live only in memory,
			// whereas Unity's PlayerPrefs always persist.
			if (path == null) return;
			string folder = Path.GetDirectoryName(Path.GetFullPath(path));
			Directory.CreateDirectory(folder);
			File.WriteAllText(path, JsonSerializer.Serialize(new Saved { strings = strings, floats = floats }));
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Host.LogHandler?.Invoke("log", "" + message); }
		public static void LogError(object message) { Host.LogHandler?.Invoke("error", "" + message); }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal bool done;
	}
}
