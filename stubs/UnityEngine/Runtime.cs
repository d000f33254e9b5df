// Stand-in of the Unity 4 engine API (not the engine): time, screen, input, application and scene
// loading, player prefs, resources, logging and WWW.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// deltaTime here is always EngineHost.FrameTime scaled by timeScale, a fixed step every frame,
	/// unlike Unity, which measures the real time between frames.
	/// </summary>
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float timeScale = 1f;
		public static float timeSinceLevelLoad { get; internal set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }

		internal static void Reset() { time = deltaTime = timeSinceLevelLoad = realtimeSinceStartup = 0; frameCount = 0; timeScale = 1; }
		internal static void Advance()
		{
			frameCount++;
			deltaTime = EngineHost.FrameTime * timeScale;
			time += deltaTime;
			timeSinceLevelLoad += deltaTime;
			realtimeSinceStartup += EngineHost.FrameTime;
		}
	}

	public enum ScreenOrientation { Unknown, Portrait, LandscapeLeft }

	public static class Screen
	{
		public static int width = 800;
		public static int height = 480;
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Touch(int fingerId, Vector2 position, TouchPhase phase, Vector2 deltaPosition) : this()
		{
			this.fingerId = fingerId; this.position = position; this.phase = phase; this.deltaPosition = deltaPosition;
		}
		public int fingerId { get; private set; }
		public Vector2 position { get; private set; }
		public Vector2 deltaPosition { get; private set; }
		public TouchPhase phase { get; private set; }
	}

	public enum KeyCode { None = 0, Escape = 27 }

	/// <summary>Input as the host sets it; the down and up flags last one frame.</summary>
	public static class Input
	{
		static bool held, down, up;
		static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		public static Vector3 mousePosition;
		public static Vector3 acceleration;
		public static Touch[] touches = new Touch[0];
		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int index) { return touches[index]; }

		/// <summary>
		/// Only button 0 ever reads as pressed in this stub, unlike Unity, which also reports
		/// buttons 1 and 2.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
		public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
		/// <summary>
		/// An axis that was never set gives 0 in this stub, unlike Unity, which throws an
		/// ArgumentException for an axis that is not set up.
		/// </summary>
		public static float GetAxis(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0f; }

		// The host's side.
		public static void PressMouse(Vector2 position) { mousePosition = position; held = down = true; }
		public static void ReleaseMouse(Vector2 position) { mousePosition = position; held = false; up = true; }
		public static void ReleaseKey(KeyCode key) { keysUp.Add(key); }
		public static void SetAxis(string axisName, float value) { axes[axisName] = value; }

		internal static void EndFrame() { down = up = false; keysUp.Clear(); }
		internal static void ResetAll()
		{
			EndFrame(); held = false; axes.Clear(); touches = new Touch[0];
			mousePosition = acceleration = Vector3.zero;
		}
	}

	public enum SystemLanguage { English, German, French, Russian, Unknown }

	public static class SystemInfo
	{
		public static int systemMemorySize = 1024;
	}

	public static class QualitySettings
	{
		public static int level;
		public static void SetQualityLevel(int index) { level = index; }
	}

	public static class Application
	{
		static string dataPath = Path.Combine(Path.GetTempPath(), "unity-standin-" + Environment.ProcessId);
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static int loadedLevel { get; internal set; }
		public static string loadedLevelName { get; internal set; }

		public static string persistentDataPath
		{
			get { Directory.CreateDirectory(dataPath); return dataPath; }
			set { dataPath = value; PlayerPrefs.Reload(); }
		}

		public static void LoadLevel(string name) { EngineHost.RequestLoad(name); }
		public static void LoadLevel(int index) { EngineHost.RequestLoad(index); }
		public static AsyncOperation LoadLevelAsync(string name)
		{
			AsyncOperation op = new AsyncOperation(name);
			EngineHost.asyncLoads.Add(op);
			return op;
		}

		/// <summary>
		/// The URL is only recorded and printed, and Quit only raises a flag, unlike Unity, which
		/// opens the URL and closes the player.
		/// </summary>
		public static void OpenURL(string url) { EngineHost.OpenedUrls.Add(url); EngineHost.Print("[open url] " + url); }
		public static void Quit() { EngineHost.QuitRequested = true; EngineHost.Print("[quit]"); }
	}

	/// <summary>A level that loads over a few frames, held at 0.9 until activation is allowed.</summary>
	public class AsyncOperation : YieldInstruction
	{
		readonly string level;
		bool loaded;
		public float progress { get; private set; }
		public bool allowSceneActivation = true;
		public bool isDone { get { return loaded; } }

		internal AsyncOperation(string level) { this.level = level; }
		internal AsyncOperation() { loaded = true; progress = 1; }

		internal void Advance()
		{
			progress = Mathf.Min(0.9f, progress + 0.3f);
			if (progress >= 0.9f && allowSceneActivation) EngineHost.RequestLoad(level);
		}
		internal void Loaded()
		{
			if (progress < 0.9f || !allowSceneActivation) return;
			loaded = true; progress = 1;
			EngineHost.asyncLoads.Remove(this);
		}
	}

	/// <summary>Key-value store saved as a file in Application.persistentDataPath.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, int> values;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

		internal static void Reload() { values = null; }
		static Dictionary<string, int> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, int>();
					if (File.Exists(FilePath))
						foreach (string line in File.ReadAllLines(FilePath))
						{
							int tab = line.LastIndexOf('\t');
							if (tab > 0) values[line.Substring(0, tab)] = int.Parse(line.Substring(tab + 1), CultureInfo.InvariantCulture);
						}
				}
				return values;
			}
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { int v; return Values.TryGetValue(key, out v) ? v : defaultValue; }
		/// <summary>
		/// SetInt, DeleteKey and DeleteAll each rewrite the whole file at once, unlike Unity, which
		/// writes to disk on Save or on quitting.
		/// </summary>
		public static void SetInt(string key, int value) { Values[key] = value; Save(); }
		public static void DeleteKey(string key) { Values.Remove(key); Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }
		public static void Save() { File.WriteAllLines(FilePath, Values.Select(p => p.Key + "\t" + p.Value.ToString(CultureInfo.InvariantCulture))); }
	}

	public static class Resources
	{
		public static Object Load(string path) { return EngineHost.LoadResource(path); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object o = EngineHost.LoadResource(path);
			return o != null && systemTypeInstance.IsInstanceOfType(o) ? o : null;
		}
		/// <summary>
		/// Gives an operation that is already done and unloads nothing, unlike Unity, which unloads
		/// unused assets over the following frames.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	public static class Debug
	{
		public static bool isDebugBuild = true;
		public static void Log(object message) { EngineHost.Print("[log] " + message); }
		public static void LogWarning(object message) { EngineHost.Print("[warning] " + message); }
		public static void LogError(object message) { EngineHost.Print("[error] " + message); }
		public static void LogException(Exception exception) { EngineHost.Print("[exception] " + exception); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }
	}

	/// <summary>file:// from disk, http(s):// with HttpClient, in the background.</summary>
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		readonly Task<byte[]> task;
		public readonly string url;

		public WWW(string url)
		{
			this.url = url;
			if (url.StartsWith("file://", StringComparison.Ordinal)) task = Task.Run(() => File.ReadAllBytes(new Uri(url).LocalPath));
			else task = Task.Run(async () =>
			{
				HttpResponseMessage response = await client.GetAsync(url);
				if (!response.IsSuccessStatusCode) throw new HttpRequestException((int)response.StatusCode + " " + response.ReasonPhrase);
				return await response.Content.ReadAsByteArrayAsync();
			});
		}

		public bool isDone { get { return task.IsCompleted; } }

		/// <summary>A coroutine that yields this resumes once it is done: the frame waits for it.</summary>
		internal bool Finish() { try { task.Wait(TimeSpan.FromSeconds(15)); } catch (AggregateException) { } return true; }
		public string error
		{
			get
			{
				if (!task.IsCompleted || !task.IsFaulted) return null;
				Exception e = task.Exception.GetBaseException();
				return e.Message;
			}
		}
		public byte[] bytes { get { return isDone && error == null ? task.Result : new byte[0]; } }
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(8, 8);
				t.LoadImage(bytes);
				return t;
			}
		}
		public void Dispose() { }
	}
}
