// Stand-in for the Unity engine's services: Time, Debug, Application, PlayerPrefs (kept in a file
// under persistentDataPath), Resources (src/Resources beside the build), Input (set by the host),
// Screen, SystemInfo and the script attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Time.timeScale is absent here, so BeginFrame sets deltaTime equal to unscaledDeltaTime every
	/// frame; in Unity, deltaTime is scaled by timeScale.
	/// </summary>
	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static int frameCount { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;

		internal static void BeginFrame(float frameTime)
		{
			frameCount++;
			unscaledDeltaTime = frameTime;
			unscaledTime += frameTime;
			deltaTime = frameTime;
			time += deltaTime;
		}

		internal static void Reset()
		{
			deltaTime = 0f;
			unscaledDeltaTime = 0f;
			time = 0f;
			unscaledTime = 0f;
			fixedDeltaTime = 0.02f;
		}
	}

	public static class Debug
	{
		/// <summary>
		/// This stub always returns false, while Unity returns true in the editor and in
		/// development builds.
		/// </summary>
		public static bool isDebugBuild
		{
			get { return false; }
		}

		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogWarning(object message)
		{
			Console.WriteLine("Warning: " + message);
		}

		public static void LogError(object message)
		{
			Console.WriteLine("Error: " + message);
		}
	}

	public enum RuntimePlatform
	{
		WindowsPlayer = 2,
		Android = 11
	}

	public static class Application
	{
		/// <summary>
		/// The stub always says it is not the editor and always reports Android, wherever it runs;
		/// Unity reports the real state and platform.
		/// </summary>
		public static bool isEditor
		{
			get { return false; }
		}

		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.Android; }
		}

		public static bool runInBackground { get; set; }
		public static string loadedLevelName { get; internal set; } = "";

		public static string persistentDataPath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir))
				{
					dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".runner-game");
				}
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		public static void LoadLevel(string name)
		{
			EngineLoop.LoadLevel(name);
		}
	}

	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		static Store store;
		static string loadedFrom;

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
		}

		static Store Data
		{
			get
			{
				string path = FilePath;
				if (store == null || loadedFrom != path)
				{
					loadedFrom = path;
					store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();
				}
				return store;
			}
		}

		public static void Save()
		{
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Data));
		}

		static void Remove(string key)
		{
			Data.ints.Remove(key);
			Data.floats.Remove(key);
			Data.strings.Remove(key);
		}

		/// <summary>
		/// Each setter and DeleteKey writes the whole file at once in this stub, whereas Unity
		/// keeps changes in memory until Save or quit.
		/// </summary>
		public static void SetInt(string key, int value)
		{
			Remove(key);
			Data.ints[key] = value;
			Save();
		}

		public static void SetString(string key, string value)
		{
			Remove(key);
			Data.strings[key] = value;
			Save();
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			return Data.ints.TryGetValue(key, out int v) ? v : defaultValue;
		}

		public static string GetString(string key)
		{
			return GetString(key, "");
		}

		public static string GetString(string key, string defaultValue)
		{
			return Data.strings.TryGetValue(key, out string v) ? v : defaultValue;
		}

		public static bool HasKey(string key)
		{
			return Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			Remove(key);
			Save();
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] data;

		public TextAsset(byte[] data)
		{
			this.data = data;
		}

		public string text
		{
			get { return System.Text.Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); }
		}
	}

	public static class Resources
	{
		static readonly string[] textExtensions = { ".txt", ".xml", ".json", ".bytes", ".csv" };

		public static string Folder
		{
			get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
		}

		public static Object Load(string path, Type type)
		{
			if (type == typeof(TextAsset) || type == typeof(Object))
			{
				foreach (string ext in textExtensions)
				{
					string file = Path.Combine(Folder, path + ext);
					if (File.Exists(file))
					{
						return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
					}
				}
				return null;
			}
			// A texture request always gives a blank 2x2 Texture2D whether or not any file exists;
			// Unity returns null for a missing asset.
			if (type == typeof(Texture2D) || type == typeof(Texture))
			{
				return new Texture2D(2, 2) { name = path };
			}
			return null;
		}

		/// <summary>
		/// In this stub the body is empty and nothing is returned, while Unity's version starts an
		/// unload and returns an AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets()
		{
		}
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	/// <summary>Input as the host sets it: what is down this frame is read during the frame, then cleared.</summary>
	public static class Input
	{
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
		static readonly HashSet<string> buttonsHeld = new HashSet<string>();
		static readonly HashSet<string> buttonsDown = new HashSet<string>();
		static readonly HashSet<string> buttonsUp = new HashSet<string>();
		static readonly bool[] mouseDown = new bool[3];
		static readonly bool[] mouseUp = new bool[3];
		static Touch[] touchList = new Touch[0];

		public static Vector3 mousePosition { get; set; }
		public static Vector3 acceleration { get; set; } = new Vector3(0f, 0f, -1f);
		public static string[] JoystickNames = new string[0];

		public static void PressKey(KeyCode key)
		{
			keysDown.Add(key);
		}

		public static void ReleaseKey(KeyCode key)
		{
			keysUp.Add(key);
		}

		public static void PressButton(string name)
		{
			buttonsHeld.Add(name);
			buttonsDown.Add(name);
		}

		public static void ReleaseButton(string name)
		{
			buttonsHeld.Remove(name);
			buttonsUp.Add(name);
		}

		public static void PressMouse(int button, bool down)
		{
			(down ? mouseDown : mouseUp)[button] = true;
		}

		/// <summary>The touches of the coming frame.</summary>
		public static void SetTouches(params Touch[] touches)
		{
			touchList = touches;
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return keysDown.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return keysUp.Contains(key);
		}

		public static bool GetButton(string name)
		{
			return buttonsHeld.Contains(name);
		}

		public static bool GetButtonDown(string name)
		{
			return buttonsDown.Contains(name);
		}

		public static bool GetButtonUp(string name)
		{
			return buttonsUp.Contains(name);
		}

		public static float GetAxis(string name)
		{
			// The host moves no analogue axis.
			return 0f;
		}

		public static bool GetMouseButtonDown(int button)
		{
			return mouseDown[button];
		}

		public static bool GetMouseButtonUp(int button)
		{
			return mouseUp[button];
		}

		public static string[] GetJoystickNames()
		{
			return JoystickNames;
		}

		public static int touchCount
		{
			get { return touchList.Length; }
		}

		public static Touch GetTouch(int index)
		{
			return touchList[index];
		}

		internal static void EndFrame()
		{
			keysDown.Clear();
			keysUp.Clear();
			buttonsDown.Clear();
			buttonsUp.Clear();
			Array.Clear(mouseDown, 0, 3);
			Array.Clear(mouseUp, 0, 3);
			touchList = touchList.Where(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled).ToArray();
		}

		internal static void Clear()
		{
			EndFrame();
			buttonsHeld.Clear();
			touchList = new Touch[0];
			JoystickNames = new string[0];
		}
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow
	}

	/// <summary>
	/// The size is fixed at 1280 by 720, whereas Unity reports the real window or display size.
	/// </summary>
	public static class Screen
	{
		public static int width
		{
			get { return 1280; }
		}

		public static int height
		{
			get { return 720; }
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;

		public RequireComponent(Type requiredComponent)
		{
			m_Type0 = requiredComponent;
		}

	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute
	{
		public readonly float min;
		public readonly float max;

		public RangeAttribute(float min, float max)
		{
			this.min = min;
			this.max = max;
		}
	}
}
