// Stand-in for Unity's Application, PlayerPrefs (a JSON file), SceneManager, SystemInfo, Handheld, Android Java calls, GUI and uGUI bases on a desktop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Application
	{
		internal static int sLoadedLevel = -1;
		internal static string sLoadedLevelName = "";
		/// <summary>
		/// The platform is always OSXPlayer, isEditor is always false and reachability is always
		/// the local network. Unity reports the device it actually runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.OSXPlayer; } }
		public static bool isEditor { get { return false; } }
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
		public static string persistentDataPath { get { return EngineHost.sPersistentDataPath; } }
		public static string temporaryCachePath { get { return Path.Combine(EngineHost.sPersistentDataPath, "Cache"); } }
		public static string streamingAssetsPath { get { return EngineHost.StreamingAssetsPath; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static int loadedLevel { get { return sLoadedLevel; } }
		public static string loadedLevelName { get { return sLoadedLevelName; } }
		public static int targetFrameRate { get; set; }
		/// <summary>
		/// Quit and OpenURL only write a log line. Unity would close the player or open the
		/// address.
		/// </summary>
		public static void Quit() { Debug.Log("Application.Quit"); }
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
		public static void LoadLevel(int index) { EngineHost.LoadLevel(index); }
		public static void LoadLevel(string name)
		{
			foreach (KeyValuePair<int, KeyValuePair<string, Action>> l in EngineHost.sLevels)
				if (l.Value.Key == name) { EngineHost.LoadLevel(l.Key); return; }
			Debug.LogError("Level '" + name + "' couldn't be loaded: it is not registered");
		}

		// The screen holds nothing drawn: a black image of the screen size
		public static void CaptureScreenshot(string filename)
		{
			// The image is written at once. Unity captures a screenshot only at the end of the
			// current frame.
			string path = Path.IsPathRooted(filename) ? filename : Path.Combine(persistentDataPath, filename);
			var tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
			tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
			File.WriteAllBytes(path, tex.EncodeToPNG());
		}
	}

	public static class PlayerPrefs
	{
		internal static Dictionary<string, object> sPrefs;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, object> Prefs
		{
			get
			{
				if (sPrefs != null) return sPrefs;
				sPrefs = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (JsonProperty p in JsonDocument.Parse(File.ReadAllText(FilePath)).RootElement.EnumerateObject())
					{
						foreach (JsonProperty typed in p.Value.EnumerateObject())
							sPrefs[p.Name] = typed.Name == "int" ? typed.Value.GetInt32() : typed.Name == "float" ? typed.Value.GetSingle() : (object)typed.Value.GetString();
					}
				return sPrefs;
			}
		}

		/// <summary>
		/// Every set or delete writes the whole JSON file at once. Unity keeps changes in memory
		/// until Save is called or the player quits.
		/// </summary>
		static void Set(string key, object value) { Prefs[key] = value; Save(); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Prefs.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { Prefs.Remove(key); Save(); }
		public static void DeleteAll() { Prefs.Clear(); Save(); }

		public static void Save()
		{
			var file = new Dictionary<string, Dictionary<string, object>>();
			foreach (KeyValuePair<string, object> p in Prefs)
				file[p.Key] = new Dictionary<string, object> { { p.Value is int ? "int" : p.Value is float ? "float" : "string", p.Value } };
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(file));
		}
	}

	public static class SystemInfo
	{
		/// <summary>
		/// These are fixed strings, not read from the machine as Unity's SystemInfo does.
		/// </summary>
		public static string operatingSystem { get { return "Mac OS X 10.15.7"; } }
		public static string deviceUniqueIdentifier { get { return "00000000-0000-0000-0000-000000000000"; } }
		public static string deviceModel { get { return "MacBookPro"; } }
	}

	public static class Handheld
	{
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			// The call plays nothing and returns true at once, unlike Unity on a handheld, which
			// shows the movie first.
			Debug.Log("Handheld.PlayFullScreenMovie " + path);
			return true;
		}
	}

	// Never on Android: every call is logged and answers the default (an object field or result: a stand-in object)
	public class AndroidJavaObject : IDisposable
	{
		protected readonly string mClassName;
		public AndroidJavaObject(string className, params object[] args) { mClassName = className; Debug.Log("AndroidJavaObject " + className); }
		void Log(string what, string name) { Debug.Log("AndroidJava " + what + " " + mClassName + "." + name); }
		public void Call(string methodName, params object[] args)
		{
			Log("Call", methodName);
			// the game's activity answers a reward-ad request as a phone without ads: UnitySendMessage(object, "AdFinish", "false"), a frame later
			GameObject tTarget = methodName == "rewardAd" && args.Length > 1 ? GameObject.Find(args[1] as string) : null;
			if (tTarget != null && tTarget.GetComponent<MonoBehaviour>() != null)
				tTarget.GetComponent<MonoBehaviour>().StartCoroutine(SendLater(tTarget, "AdFinish", RewardAdIsWatched ? "true" : "false"));
		}
		// test hook: the reward ad reports that it was watched to the end
		public static bool RewardAdIsWatched;
		static System.Collections.IEnumerator SendLater(GameObject pTarget, string pMethod, string pValue) { yield return null; pTarget.SendMessage(pMethod, pValue); }
		public T Call<T>(string methodName, params object[] args) { Log("Call", methodName); return Answer<T>(methodName); }
		public void CallStatic(string methodName, params object[] args) { Log("CallStatic", methodName); }
		public T CallStatic<T>(string methodName, params object[] args) { Log("CallStatic", methodName); return Answer<T>(methodName); }
		T Answer<T>(string name) { return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(mClassName + "." + name) : default(T); }
		public T Get<T>(string fieldName) { Log("Get", fieldName); return default(T); }
		public T GetStatic<T>(string fieldName) { Log("GetStatic", fieldName); return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(mClassName + "." + fieldName) : default(T); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	public class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawTexture(Rect position, Texture image) { }
	}

	public class NavMeshAgent : Behaviour { }
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get { return Application.loadedLevelName; } }
		public int buildIndex { get { return Application.loadedLevel; } }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() { return new Scene(); }
	}
}

namespace UnityEngine.UI
{
	public class Selectable : MonoBehaviour { }
	public class Button : Selectable { }
}
