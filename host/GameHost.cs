// The host plays Unity's part and no more: it builds the objects the two scenes held (only those the scripts
// look up by tag or name), loads the splash level, and turns typed commands into frames, touches and keys.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using RenreRia.GlobalCommon;
using RenreRia.DressOrganization;
using RenreRia.SceneManagement;

public static class GameHost
{
	/// <summary>
	/// Resets the engine host to the given data path, maps one URL prefix to a local folder,
	/// registers the four levels by number and name, and only then loads level 0, the splash level
	/// registered with BuildSplash.
	/// </summary>
	public static void Start(string pPersistentDataPath)
	{
		EngineHost.Reset(pPersistentDataPath);
		// the ad index server (Localization "url_ad_index") is a local folder
		EngineHost.UrlMap["https://ads.tallenor.example/"] = System.IO.Path.Combine(Application.streamingAssetsPath, "AdIndex");
		EngineHost.RegisterLevel(0, "Splash", BuildSplash);
		EngineHost.RegisterLevel(1, "Game", BuildGame);
		// the dance stage (GameDanceSceneManager loads it by name) and the empty level it leaves to
		EngineHost.RegisterLevel(2, "Dance", () => UnityEngine.Object.Instantiate(Resources.Load("level_dance")));
		EngineHost.RegisterLevel(3, "Empty", () => { });
		Application.LoadLevel(0);
	}

	/// <summary>
	/// Creates one object with the given components. A null tag leaves it untagged and a null
	/// parent leaves it at the root, so callers pass null for whichever they don't need.
	/// </summary>
	static GameObject Add(string pName, string pTag, Transform pParent, params Type[] pComponents)
	{
		GameObject tGo = new GameObject(pName, pComponents);
		if (pTag != null)
			tGo.tag = pTag;
		if (pParent != null)
			tGo.transform.parent = pParent;
		return tGo;
	}

	// the character's animation clips (the names GameData's animation datas play)
	const string PlayerClips = "idle_dress idle_dress_01 idle_dress_02 idle_stick idle_stick_01 idle_makeup idle_makeup_01 idle_spa_eye idle_photo pose_photo_01 pose_photo_02 pose_photo_03 idle_dance idle_dance_01 spa_bow spa_rebow spa_lookup spa_relookup spa_close_eyes spa_open_eyes spa_close_eyes_steam spa_open_eyes_steam spa_pain spa_smell makeup_left_right stick_appear stick_disappear dance_entrance_01 dance_entrance_02 dance_entrance_03 dance_01 dance_02 dance_03 angery qingzhu";

	static void BuildSplash()
	{
		GameObject tSplash = Add("Splash", null, null, typeof(TallenorGlobalSplash));
		Add("Texture", null, tSplash.transform, typeof(UITexture));
	}

	/// <summary>
	/// Builds the game level's object tree: a screen root holding the mask, gesture icons and app
	/// shelf; a UI root with its own camera; a scene root holding the main camera, the content
	/// roots, the character and its particle effect; and last the controllers. Most objects get a
	/// tag equal to their name, so scripts can reach them by either.
	/// </summary>
	static void BuildGame()
	{
		Transform tScreen = Add("Screen_Root", "Screen_Root", null).transform;
		GameObject tMask = Add("ScreenMask", null, tScreen, typeof(UITexture), typeof(BoxCollider), typeof(TallenorUIScreenMask));
		// A straight ramp from 0 at time 0 to 1 at time 1, so for example time 0.25 gives 0.25.
		tMask.GetComponent<TallenorUIScreenMask>().fadeCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		Add("UI_Root", "UI_Root", null, typeof(Camera));

		Transform tScene = Add("Scene_Root", "Scene_Root", null).transform;
		Camera tCamera = Add("Main Camera", "MainCamera", tScene, typeof(Camera)).GetComponent<Camera>();
		// Ten units behind the scene root along z. The camera faces +z by default, so it sees
		// content placed near z = 0.
		tCamera.transform.localPosition = new Vector3(0f, 0f, -10f);
		// the interface layer (5) is drawn by the UI cameras: the scene's picks through this camera pass it by
		tCamera.cullingMask = ~(1 << 5);
		Add("Scene_Prop_Root", "Scene_Prop_Root", tScene);
		// Offset from the scene root by -0.3 on x and -1 on z, which puts nozzle content nearer
		// the camera than the other roots.
		Add("Scene_Nozzle_Root", "Scene_Nozzle_Root", tScene).transform.localPosition = new Vector3(-0.3f, 0f, -1f);
		Add("Scene_Content_Root", "Scene_Content_Root", tScene);
		Add("Scene_Background_Root", "Scene_Background_Root", tScene, typeof(BoxCollider));
		Transform tCharacterRoot = Add("Scene_Character_Root", "Scene_Character_Root", tScene, typeof(WindowAutoYaw), typeof(CapsuleCollider)).transform;
		// The auto-yaw component on the character root is given the scene camera built above, not
		// one of the UI cameras.
		tCharacterRoot.GetComponent<WindowAutoYaw>().uiCamera = tCamera;
		Transform tPlayer = Add("Player", "Player", tCharacterRoot, typeof(Animation)).transform;
		Animation tPlayerAnimation = tPlayer.GetComponent<Animation>();
		// Adds one empty clip per space-separated name, so every name the game plays exists on the
		// Animation. Only dance_01 to dance_03 last 22 seconds and all others last 1 second; for
		// example, dance_entrance_01 does not start with dance_0 and gets 1 second.
		foreach (string tClip in PlayerClips.Split(' '))
			tPlayerAnimation.AddClip(new AnimationClip { name = tClip, length = tClip.StartsWith("dance_0") ? 22f : 1f }, tClip);
		// Nests doll under Player and doll Pelvis under doll; doll is the name
		// GameData.CharacterRootBoneName returns.
		Add("doll Pelvis", null, Add("doll", null, tPlayer).transform);
		// Stopped at once, so show lists it as particles only after something plays it.
		Add("Scene_Character_ParticleEffect", "Scene_Character_ParticleEffect", tScene, typeof(ParticleSystem)).GetComponent<ParticleSystem>().Stop();

		Transform tGestures = Add("UIPanel_GestureIcon", "UIPanel_GestureIcon", tScreen, typeof(GameGesturePanel)).transform;
		// Adds one sprite child per gesture type name except None, its sprite named icon_gesture_
		// plus the lowercased name.
		foreach (string tType in Enum.GetNames(typeof(TallenorGestureType)))
			if (tType != "None")
				Add(tType, null, tGestures, typeof(UISprite)).GetComponent<UISprite>().spriteName = "icon_gesture_" + tType.ToLower();
		TallenorGlobalDefs.AddChild(Add("MoreApps_AppShelf", "MoreApps_AppShelf", tScreen), "Texture_MoreApp", Resources.Load("common_app_shelf") as GameObject);

		Add("GameFaceController", null, null, typeof(GameFaceController));
		// The main controller carries the audio, store, dress and main components on one object
		// tagged GameController. Its audio source is kept from playing on awake, and the dress
		// controller is given the shadow and light effect prefabs.
		GameObject tMain = Add("GameMainController", "GameController", null, typeof(AudioSource), typeof(GameStoreController), typeof(TallenorDressController), typeof(GameMainController));
		tMain.GetComponent<AudioSource>().playOnAwake = false;
		tMain.GetComponent<TallenorDressController>().CharacterShadowObjectPrefab = Resources.Load("character_shadow") as GameObject;
		tMain.GetComponent<TallenorDressController>().DressLightEffectObjectPrefab = Resources.Load("dress_light_effect") as GameObject;
		Add("FingerGestures", null, tMain.transform, typeof(FingerGestures));
	}

	/// <summary>
	/// Runs one command line and returns the text to print. A blank line or one starting with #
	/// returns an empty string, which Program does not print. Splitting with a null separator array
	/// splits on any whitespace, and empty tokens are dropped.
	/// </summary>
	public static string Execute(string pCommandLine)
	{
		string[] tArgs = pCommandLine.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (tArgs.Length == 0 || tArgs[0].StartsWith("#"))
			return "";
		switch (tArgs[0])
		{
			case "frames":
				EngineHost.RunFrames(int.Parse(tArgs[1]));
				return "frame " + Time.frameCount;
			case "click":
				// Takes everything after the five letters of click, so a name with spaces such as
				// Main Camera stays whole. The search tries an object name first, then a sprite
				// name.
				string tName = pCommandLine.Trim().Substring(5).Trim();
				GameObject tTarget = GameObject.Find(tName) ?? FindBySprite(tName);
				if (tTarget == null)
					return "no active object " + tName;
				bool tClicked = UICamera.Click(tTarget);
				EngineHost.RunFrames(1);
				return tClicked ? "clicked " + tTarget.name : "click refused " + tTarget.name;
			case "tap":
				// Touches at the given x and y for one frame, then releases with no touches for
				// one more frame.
				EngineHost.SetTouches(Point(tArgs, 1));
				EngineHost.RunFrames(1);
				EngineHost.SetTouches();
				EngineHost.RunFrames(1);
				return "tapped";
			// Object form, drag name x y [steps] [frames]. It is chosen when there are at least
			// four tokens and the second is not a number; this guarded case is tested before the
			// plain drag case below. Steps default to 10 and the last value to 1.
			case "drag" when tArgs.Length > 3 && !float.TryParse(tArgs[1], NumberStyles.Float, CultureInfo.InvariantCulture, out _):
				GameObject tDragged = GameObject.Find(tArgs[1]) ?? FindBySprite(tArgs[1]);
				if (tDragged == null)
					return "no active object " + tArgs[1];
				int tSteps = tArgs.Length > 4 ? int.Parse(tArgs[4]) : 10;
				bool tDrag = UICamera.Drag(tDragged, Point(tArgs, 2), tSteps, tArgs.Length > 5 ? int.Parse(tArgs[5]) : 1);
				EngineHost.RunFrames(1);
				return tDrag ? "dragged " + tDragged.name : "drag refused " + tDragged.name;
			case "drag":
				// Coordinate form, drag x1 y1 x2 y2 [frames]. Frames default to 10 and are at
				// least 1, which also keeps the division below from dividing by zero. The loop
				// runs frames + 1 times, so with 4 frames the touch sits at 0, 0.25, 0.5, 0.75 and
				// 1 of the way, and a release frame follows.
				int tFrames = tArgs.Length > 5 ? Math.Max(1, int.Parse(tArgs[5])) : 10;
				for (int i = 0; i <= tFrames; i++)
				{
					EngineHost.SetTouches(Vector2.Lerp(Point(tArgs, 1), Point(tArgs, 3), (float)i / tFrames));
					EngineHost.RunFrames(1);
				}
				EngineHost.SetTouches();
				EngineHost.RunFrames(1);
				return "dragged";
			case "back":
				EngineHost.PressKey(KeyCode.Escape);
				EngineHost.RunFrames(1);
				return "back";
			case "pause":
			case "resume":
				EngineHost.Pause(tArgs[0] == "pause");
				// Returns paused or resumed by adding d to the command.
				return tArgs[0] + "d";
			case "show":
				StringBuilder tOut = new StringBuilder();
				// Walks each root transform, one with no parent, so every object is reached
				// through its own root.
				foreach (Transform tRoot in UnityEngine.Object.FindObjectsOfType<Transform>())
					if (tRoot.parent == null)
						Show(tOut, tRoot, 0);
				return tOut.ToString().TrimEnd();
			case "quit":
				// Program stops reading input when it sees this result.
				return "quit";
		}
		return "unknown command: " + tArgs[0];
	}

	// a button shown by its sprite: the nearest object with a collider above an active sprite of that name
	static GameObject FindBySprite(string pSpriteName)
	{
		// Takes sprites in the order FindObjectsOfType returns them. For the first active sprite
		// with that name whose own object or an ancestor has a collider, it returns the nearest
		// such object. A matching sprite with no collider above it is passed over.
		foreach (UISprite tSprite in UnityEngine.Object.FindObjectsOfType<UISprite>())
			if (tSprite.spriteName == pSpriteName && tSprite.gameObject.activeInHierarchy)
				for (Transform tTrans = tSprite.transform; tTrans != null; tTrans = tTrans.parent)
					if (tTrans.GetComponent<Collider>() != null)
						return tTrans.gameObject;
		return null;
	}

	static Vector2 Point(string[] pArgs, int pIndex)
	{
		// Parses two consecutive tokens as x and y with the invariant culture, so 1.5 is read with
		// a dot on any system locale; the caller must supply both tokens.
		return new Vector2(float.Parse(pArgs[pIndex], CultureInfo.InvariantCulture), float.Parse(pArgs[pIndex + 1], CultureInfo.InvariantCulture));
	}

	// active objects that hold a widget or a button, indented by depth
	static void Show(StringBuilder pOut, Transform pTrans, int pDepth)
	{
		// An inactive object ends the walk for its whole subtree.
		if (!pTrans.gameObject.activeInHierarchy)
			return;
		string tInfo = "";
		bool tIsWidget = false;
		// Each component adds at most one tag through the else-if chain, and a particle system
		// adds one only while it plays. Separately, any widget marks the object for printing even
		// when it added no tag.
		foreach (Component tComponent in pTrans.GetComponents<Component>())
		{
			if (tComponent is UILabel)
				tInfo += " label=\"" + ((UILabel)tComponent).text + "\"";
			else if (tComponent is UISprite)
				tInfo += " sprite=" + ((UISprite)tComponent).spriteName;
			else if (tComponent is UITexture)
				tInfo += " texture=" + (((UITexture)tComponent).mainTexture != null ? ((UITexture)tComponent).mainTexture.name : "none");
			else if (tComponent is IGameUIButtonIdentifier)
				tInfo += " button=" + ((IGameUIButtonIdentifier)tComponent).ButtonId;
			else if (tComponent is ParticleSystem && ((ParticleSystem)tComponent).isPlaying)
				tInfo += " particles";
			tIsWidget |= tComponent is UIWidget;
		}
		if (tInfo != "" || tIsWidget)
			pOut.Append(new string(' ', pDepth * 2)).Append(pTrans.name).Append(tInfo).Append('\n');
		// Children are visited even when this object printed nothing, and their depth still grows
		// by one. Indentation therefore follows hierarchy depth: an object two levels down gets
		// four spaces.
		foreach (Transform tChild in pTrans)
			Show(pOut, tChild, pDepth + 1);
	}
}
