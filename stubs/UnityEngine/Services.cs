// Engine stand-in: Time, Input, Screen, Application, PlayerPrefs, Resources, Debug, SystemInfo, and the Host API
// through which a program (the example, the tests) drives the engine: scenes, frames of simulated time, input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Host
	{
		static string dataPath;
		public static string DataPath
		{
			get { return dataPath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".shuriken-game"); }
			set { dataPath = value; PlayerPrefs.Unload(); }
		}
		public static string ContentPath = AppContext.BaseDirectory;
		// Maps a level name to the scene file that stands in for it (Scenes/<name>.json).
		public static Func<string, string> SceneAlias = name => name;
		internal static string SceneFile(string name) { return Path.Combine(ContentPath, "Scenes", SceneAlias(name) + ".json"); }
		public static RuntimePlatform Platform = RuntimePlatform.Android;
		public static SystemLanguage Language = SystemLanguage.English;
		public static bool QuitRequested { get; internal set; }
		public static bool Verbose;
		public static readonly List<string> Errors = new List<string>();

		// randomSeed seeds Random: fixed for repeatable runs, the clock for a player's start.
		public static void Reset(int randomSeed = 1)
		{
			Engine.Clear();
			Physics.Reset();
			Time.Reset();
			Input.Reset();
			Resources.cache.Clear();
			PlayerPrefs.Unload();
			Random.Seed(randomSeed);
			Errors.Clear();
			QuitRequested = false;
			Application.loadedLevelName = "";
		}

		public static void LoadScene(string name)
		{
			Engine.pendingLevel = null;
			Engine.LoadLevelNow(name);
		}

		public static void Step(float dt = 1 / 30f) { Engine.Frame(dt); }
		public static void Run(float seconds, float dt = 1 / 30f)
		{
			for (float t = 0; t < seconds - dt * 0.5f && !QuitRequested; t += dt) Engine.Frame(dt);
		}

		public static void Touch(int fingerId, TouchPhase phase, Vector2 pixelPos) { Input.Queue(fingerId, phase, pixelPos); }
		public static void Key(KeyCode key) { Input.nextKeys.Add(key.ToString()); }
		public static IList<GameObject> Objects { get { return Engine.objects.AsReadOnly(); } }
	}

	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeScale = 1f;
		public static int frameCount { get; private set; }

		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			// realtimeSinceStartup counts the simulated steps, unscaled by timeScale, not
			// wall-clock time as in Unity.
			realtimeSinceStartup += dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
		}
		internal static void Reset()
		{
			time = deltaTime = unscaledDeltaTime = realtimeSinceStartup = 0;
			timeScale = 1f;
			frameCount = 0;
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public float deltaTime;
		public int tapCount;
		public TouchPhase phase;
	}

	public enum KeyCode { None, Backspace, Tab, Return, Escape, Space, Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Menu }

	public static class Input
	{
		static List<Touch> touches = new List<Touch>();
		static List<Touch> nextTouches = new List<Touch>();
		static HashSet<string> keys = new HashSet<string>(), prevKeys = new HashSet<string>();
		internal static HashSet<string> nextKeys = new HashSet<string>();
		static readonly Dictionary<int, KeyValuePair<Vector2, float>> fingers = new Dictionary<int, KeyValuePair<Vector2, float>>();
		public static bool multiTouchEnabled = true;

		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int index) { return touches[index]; }

		public static bool GetKey(KeyCode key) { return keys.Contains(key.ToString()); }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key.ToString()) && !prevKeys.Contains(key.ToString()); }
		/// <summary>
		/// Names are parsed as KeyCode member names, ignoring case, with a lone digit taken as the
		/// matching Alpha key; Unity's multiword names such as "left shift" make Enum.Parse throw
		/// here.
		/// </summary>
		public static bool GetKeyDown(string name) { return GetKeyDown(Code(name)); }
		static KeyCode Code(string name)
		{
			return (KeyCode)Enum.Parse(typeof(KeyCode), name.Length == 1 && char.IsDigit(name[0]) ? "Alpha" + name : name, true);
		}

		internal static void Queue(int fingerId, TouchPhase phase, Vector2 pos)
		{
			// tapCount is always 1, unlike Unity, which counts quick repeated taps.
			Touch t = new Touch { fingerId = fingerId, phase = phase, position = pos, tapCount = 1 };
			if (fingers.TryGetValue(fingerId, out KeyValuePair<Vector2, float> last))
			{
				t.deltaPosition = pos - last.Key;
				t.deltaTime = Time.realtimeSinceStartup - last.Value;
			}
			fingers[fingerId] = new KeyValuePair<Vector2, float>(pos, Time.realtimeSinceStartup);
			if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled) fingers.Remove(fingerId);
			nextTouches.Add(t);
		}

		internal static void BeginFrame()
		{
			touches = nextTouches;
			nextTouches = new List<Touch>();
			prevKeys = keys;
			keys = nextKeys;
			nextKeys = new HashSet<string>();
		}

		internal static void Reset()
		{
			touches.Clear();
			nextTouches.Clear();
			keys.Clear();
			prevKeys.Clear();
			nextKeys.Clear();
			fingers.Clear();
		}
	}

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = LandscapeLeft }

	public static class Screen
	{
		public static int width = 960;
		public static int height = 640;
		/// <summary>
		/// Fixed and read-only here, unlike Unity, where the game can set it and the device can
		/// rotate.
		/// </summary>
		public static ScreenOrientation orientation { get { return ScreenOrientation.LandscapeLeft; } }
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }
	public enum SystemLanguage { English, French, German, Italian, Spanish, Portuguese, Russian, Japanese, Chinese, Unknown }

	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "";
		public static RuntimePlatform platform { get { return Host.Platform; } }
		public static SystemLanguage systemLanguage { get { return Host.Language; } }
		public static string persistentDataPath { get { return Host.DataPath; } }
		public static int targetFrameRate = 60;

		public static void LoadLevel(string name) { Engine.pendingLevel = name; }
		public static bool CanStreamedLevelBeLoaded(string name)
		{
			return File.Exists(Host.SceneFile(name));
		}
		public static void Quit()
		{
			PlayerPrefs.Save();
			Host.QuitRequested = true;
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> values;
		static string File { get { return Path.Combine(Host.DataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, JsonElement> Values
		{
			get
			{
				if (values == null)
					values = System.IO.File.Exists(File)
						? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(System.IO.File.ReadAllText(File))
						: new Dictionary<string, JsonElement>();
				return values;
			}
		}
		internal static void Unload() { values = null; }

		public static void SetInt(string key, int value) { Values[key] = JsonSerializer.SerializeToElement(value); }
		public static void SetFloat(string key, float value) { Values[key] = JsonSerializer.SerializeToElement(value); }
		public static void SetString(string key, string value) { Values[key] = JsonSerializer.SerializeToElement(value); }
		public static int GetInt(string key, int defaultValue = 0)
		{
			// Values are kept as untyped JSON numbers, so GetFloat also reads a key written by
			// SetInt, unlike Unity, which keeps each key's type and returns the default on a
			// mismatch.
			return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int i) ? i : defaultValue;
		}
		public static float GetFloat(string key, float defaultValue = 0f)
		{
			return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue;
		}
		public static string GetString(string key, string defaultValue = "")
		{
			return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
		}
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void Save()
		{
			if (values == null) return;
			Directory.CreateDirectory(Host.DataPath);
			System.IO.File.WriteAllText(File, JsonSerializer.Serialize(values));
		}
	}

	public static class Resources
	{
		internal static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();

		public static Object Load(string path, Type type)
		{
			if (cache.TryGetValue((path, type), out Object found)) return found;
			string bare = Path.Combine(Host.ContentPath, "Resources", path);
			Object o = null;
			if (type == typeof(TextAsset))
			{
				foreach (string ext in new[] { ".xml", ".txt", ".json", "" })
					if (File.Exists(bare + ext))
					{
						o = new TextAsset { text = File.ReadAllText(bare + ext), name = Path.GetFileName(path) };
						break;
					}
			}
			else if (File.Exists(bare + ".json"))
				o = type == typeof(GameObject) || type == typeof(Object)
					? Serializer.LoadPrefab(bare + ".json", true)
					: (Object)Serializer.LoadAsset(bare + ".json", type);
			cache[(path, type)] = o;
			return o;
		}
		/// <summary>
		/// Unloads nothing and leaves the Resources cache full, unlike Unity, which frees assets
		/// nothing references.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	public static class Debug
	{
		/// <summary>
		/// Prints only when Host.Verbose is set, unlike Unity, which always logs.
		/// </summary>
		public static void Log(object message) { if (Host.Verbose) Console.Error.WriteLine(message); }
		public static void LogError(object message)
		{
			Host.Errors.Add(message + "");
			Console.Error.WriteLine("ERROR: " + message);
		}
		public static void LogException(Exception ex) { LogError(ex); }
	}

	public static class SystemInfo
	{
		/// <summary>
		/// Always the same string, unlike Unity, which gives an identifier for each device.
		/// </summary>
		public static string deviceUniqueIdentifier { get { return "stand-in-device"; } }
	}
}
