// Stand-in for the Unity player loop: the host-side API (reset, levels, frames, touches, keys, pause) plus Time, Input and Screen.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static float FrameTime = 1f / 30f;
		public static int ScreenWidth = 1024;
		public static int ScreenHeight = 768;
		public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static string StreamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		public static Dictionary<string, string> UrlMap = new Dictionary<string, string>();
		public static int ErrorCount;

		internal static readonly List<GameObject> sRoots = new List<GameObject>();
		internal static readonly List<MonoBehaviour> sEnabled = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
		internal static readonly List<Invocation> sInvokes = new List<Invocation>();
		internal static readonly List<Object> sPendingDestroys = new List<Object>();
		internal static readonly List<KeyValuePair<float, Object>> sDelayedDestroys = new List<KeyValuePair<float, Object>>();
		internal static readonly Dictionary<int, KeyValuePair<string, Action>> sLevels = new Dictionary<int, KeyValuePair<string, Action>>();
		internal static int? sPendingLevel;
		internal static bool sInFrame, sLoading;
		internal static string sPersistentDataPath = Path.Combine(Path.GetTempPath(), "UnityStandIn");

		internal static Vector2[] sNextTouches = new Vector2[0];
		internal static Touch[] sTouches = new Touch[0];
		internal static bool sMouseDown, sMouseHeld, sMouseUp;
		internal static Vector2 sMousePosition;
		internal static readonly HashSet<KeyCode> sNextKeys = new HashSet<KeyCode>(), sKeys = new HashSet<KeyCode>();

		internal class Invocation
		{
			internal MonoBehaviour mOwner;
			internal string mMethod;
			internal float mTime;
			internal float mRepeat;
		}

		public static void Reset(string pPersistentDataPath)
		{
			foreach (GameObject go in sRoots.ToArray()) go.DestroyNow();
			sRoots.Clear();
			sEnabled.Clear();
			sCoroutines.Clear();
			sInvokes.Clear();
			sPendingDestroys.Clear();
			sDelayedDestroys.Clear();
			sPendingLevel = null;
			sLoading = false;
			Time.sTime = Time.sRealtime = Time.sDeltaTime = Time.sUnscaledDeltaTime = 0f;
			Time.sFrameCount = 0;
			Time.timeScale = 1f;
			sNextTouches = new Vector2[0];
			sTouches = new Touch[0];
			sMouseDown = sMouseHeld = sMouseUp = false;
			sMousePosition = Vector2.zero;
			sNextKeys.Clear();
			sKeys.Clear();
			Application.sLoadedLevel = -1;
			Application.sLoadedLevelName = "";
			PlayerPrefs.sPrefs = null;
			Resources.sCache.Clear();
			sPersistentDataPath = pPersistentDataPath;
			Directory.CreateDirectory(Path.Combine(pPersistentDataPath, "Cache"));
		}

		public static void RegisterLevel(int pIndex, string pName, Action pBuild)
		{
			sLevels[pIndex] = new KeyValuePair<string, Action>(pName, pBuild);
		}

		public static void SetTouches(params Vector2[] pScreenPositions) { sNextTouches = pScreenPositions ?? new Vector2[0]; }
		public static void PressKey(KeyCode pKey) { sNextKeys.Add(pKey); }

		public static void Pause(bool pPaused)
		{
			foreach (GameObject go in AllObjects(false))
				foreach (Component c in go.mComponents.ToArray())
					if (c is MonoBehaviour && !c.mDestroyed) Messages.Call(c, "OnApplicationPause", pPaused, true);
		}

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++) RunFrame();
		}

		static void RunFrame()
		{
			sInFrame = true;
			try
			{
				Time.sFrameCount++;
				Time.sUnscaledDeltaTime = FrameTime;
				Time.sDeltaTime = FrameTime * Time.timeScale;
				Time.sTime += Time.sDeltaTime;
				Time.sRealtime += FrameTime;
				UpdateInput();

				foreach (MonoBehaviour b in sEnabled.ToArray())
					if (!b.mStarted && b.mEnabledState) { b.mStarted = true; Messages.Call(b, "Start"); }
				Each("Update");
				foreach (GameObject go in AllObjects(false))
					foreach (Component c in go.mComponents.ToArray())
						if (c is ITicking t && c.mEnabledState) t.Tick();
				foreach (Coroutine c in sCoroutines.ToArray())
					if (!c.mDone && c.Ready) c.Step();
				foreach (Invocation inv in sInvokes.ToArray())
				{
					if (inv.mTime > Time.time || !sInvokes.Contains(inv)) continue;
					if (inv.mRepeat > 0f) inv.mTime += inv.mRepeat; else sInvokes.Remove(inv);
					if (!inv.mOwner.mDestroyed) Messages.Call(inv.mOwner, inv.mMethod);
				}
				Each("LateUpdate");
				Each("OnGUI");
				foreach (Coroutine c in sCoroutines.ToArray())
					if (!c.mDone && c.WaitsForEndOfFrame) c.Step();
				EndOfFrame();
			}
			finally { sInFrame = false; }
		}

		static void Each(string message)
		{
			foreach (MonoBehaviour b in sEnabled.ToArray())
				if (b.mEnabledState && b.mStarted) Messages.Call(b, message);
		}

		static void EndOfFrame()
		{
			foreach (KeyValuePair<float, Object> d in sDelayedDestroys.ToArray())
				if (d.Key <= Time.time) { sDelayedDestroys.Remove(d); Object.Destroy(d.Value); }
			while (sPendingDestroys.Count > 0)
			{
				Object o = sPendingDestroys[0];
				sPendingDestroys.RemoveAt(0);
				Object.DestroyImmediate(o);
			}
			if (sPendingLevel.HasValue) LoadLevelNow();
		}

		internal static void LoadLevel(int pIndex)
		{
			if (!sLevels.ContainsKey(pIndex)) { Debug.LogError("Level " + pIndex + " couldn't be loaded: it is not registered"); return; }
			sPendingLevel = pIndex;
			if (!sInFrame && !sLoading) LoadLevelNow();
		}

		static void LoadLevelNow()
		{
			int index = sPendingLevel.Value;
			sPendingLevel = null;
			sLoading = true;
			try
			{
				foreach (GameObject go in sRoots.ToArray())
					if (!go.mKeepOnLoad) go.DestroyNow();
				Application.sLoadedLevel = index;
				Application.sLoadedLevelName = sLevels[index].Key;
				sLevels[index].Value();
				foreach (GameObject go in AllObjects(false))
					foreach (Component c in go.mComponents.ToArray())
						if (c is MonoBehaviour && !c.mDestroyed) Messages.Call(c, "OnLevelWasLoaded", index, true);
			}
			finally { sLoading = false; }
		}

		static void UpdateInput()
		{
			sKeys.Clear();
			sKeys.UnionWith(sNextKeys);
			sNextKeys.Clear();
			var touches = new List<Touch>();
			for (int i = 0; i < sNextTouches.Length; i++)
			{
				bool had = i < sTouches.Length && sTouches[i].phase != TouchPhase.Ended;
				Vector2 delta = had ? sNextTouches[i] - sTouches[i].position : Vector2.zero;
				touches.Add(new Touch(i, sNextTouches[i], delta, !had ? TouchPhase.Began : delta == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved));
			}
			// a lifted finger is reported once more, ended
			for (int i = sNextTouches.Length; i < sTouches.Length; i++)
				if (sTouches[i].phase != TouchPhase.Ended) touches.Add(new Touch(i, sTouches[i].position, Vector2.zero, TouchPhase.Ended));
			bool held = sNextTouches.Length > 0;
			sMouseDown = held && !sMouseHeld;
			sMouseUp = !held && sMouseHeld;
			sMouseHeld = held;
			if (held) sMousePosition = sNextTouches[0];
			sTouches = touches.ToArray();
		}

		internal static IEnumerable<GameObject> Subtree(GameObject go, bool includeInactive)
		{
			if (!includeInactive && !go.activeInHierarchy) yield break;
			yield return go;
			foreach (Transform child in go.transform.mChildren.ToArray())
				foreach (GameObject g in Subtree(child.gameObject, includeInactive)) yield return g;
		}

		internal static List<GameObject> AllObjects(bool includeInactive)
		{
			var all = new List<GameObject>();
			foreach (GameObject root in sRoots.ToArray())
				all.AddRange(Subtree(root, includeInactive));
			return all;
		}
	}

	// Engine components advanced once a frame (animation, audio, particles)
	internal interface ITicking
	{
		void Tick();
	}

	public static class Time
	{
		internal static float sTime, sDeltaTime, sUnscaledDeltaTime, sRealtime;
		public static float unscaledTime { get { return sRealtime; } }
		internal static int sFrameCount;
		public static float time { get { return sTime; } }
		public static float deltaTime { get { return sDeltaTime; } }
		public static float unscaledDeltaTime { get { return sUnscaledDeltaTime; } }
		/// <summary>
		/// realtimeSinceStartup advances by FrameTime once per frame here, so it never changes
		/// within a frame, while Unity reads the real clock at each call.
		/// </summary>
		public static float realtimeSinceStartup { get { return sRealtime; } }
		public static int frameCount { get { return sFrameCount; } }
		public static float timeScale { get; set; } = 1f;
	}

	public struct Touch
	{
		int mFingerId;
		Vector2 mPosition, mDelta;
		TouchPhase mPhase;
		internal Touch(int fingerId, Vector2 position, Vector2 delta, TouchPhase phase) { mFingerId = fingerId; mPosition = position; mDelta = delta; mPhase = phase; }
		public int fingerId { get { return mFingerId; } }
		public Vector2 position { get { return mPosition; } }
		public Vector2 deltaPosition { get { return mDelta; } }
		public TouchPhase phase { get { return mPhase; } }
		/// <summary>
		/// Fixed at 1 in this stub, while Unity counts successive taps of the same finger.
		/// </summary>
		public int tapCount { get { return 1; } }
	}

	public static class Input
	{
		public static Vector3 mousePosition { get { return EngineHost.sMousePosition; } }
		public static int touchCount { get { return EngineHost.sTouches.Length; } }
		public static Touch[] touches { get { return (Touch[])EngineHost.sTouches.Clone(); } }
		public static Touch GetTouch(int index) { return EngineHost.sTouches[index]; }
		/// <summary>
		/// Only button 0 is modelled by these three queries, fed from the first touch, so buttons 1
		/// and 2 always read false, unlike Unity, which reports the right and middle mouse buttons.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && EngineHost.sMouseDown; }
		public static bool GetMouseButton(int button) { return button == 0 && EngineHost.sMouseHeld; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && EngineHost.sMouseUp; }
		public static bool GetKey(KeyCode key) { return EngineHost.sKeys.Contains(key); }
		/// <summary>
		/// GetKeyDown reports exactly what GetKey reports, for any key in this frame's key set,
		/// while Unity's GetKeyDown is true only on the frame a key went down.
		/// </summary>
		public static bool GetKeyDown(KeyCode key) { return EngineHost.sKeys.Contains(key); }
		/// <summary>
		/// Always false in this stub, whereas Unity returns true on the frame a key is released.
		/// </summary>
		public static bool GetKeyUp(KeyCode key) { return false; }
		/// <summary>
		/// Always Unknown here, whereas Unity reports the device's physical orientation.
		/// </summary>
		public static DeviceOrientation deviceOrientation { get { return DeviceOrientation.Unknown; } }
		public static bool multiTouchEnabled { get; set; } = true;
	}

	public static class Screen
	{
		public static int width { get { return EngineHost.ScreenWidth; } }
		public static int height { get { return EngineHost.ScreenHeight; } }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
	}
}
