// Stand-in for Unity's Resources, WWW and AssetBundle over the plain asset format (JSON views/data assets, text, PNG), and its serializer (field setting, Instantiate copying).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> sCache = new Dictionary<string, Object>();
		static readonly string[] sTextExtensions = { ".txt", ".xml", ".bytes", ".csv", ".json" };

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		// One loaded object per path (a .json asked for as TextAsset is its text); art missing on disk is a blank placeholder
		public static Object Load(string path, Type systemTypeInstance)
		{
			bool text = systemTypeInstance == typeof(TextAsset);
			string key = text ? path + "|text" : path;
			if (!sCache.TryGetValue(key, out Object raw) || !raw)
			{
				raw = LoadFile(Path.Combine(EngineHost.ResourcesPath, path), text);
				if (raw != null) sCache[key] = raw;
			}
			Object asset = raw != null ? Serializer.AsType(raw, systemTypeInstance) : null;
			// When nothing is found on disk, an art type (any texture, or an audio clip, material,
			// shader, mesh, animation clip or font) gets a named, empty placeholder, cached per
			// path and type. This stub therefore never returns null for art, unlike Unity, whose
			// Resources.Load returns null for a missing asset.
			if (asset != null || !Serializer.IsArt(systemTypeInstance)) return asset;
			key = path + "|" + systemTypeInstance.FullName;
			if (!sCache.TryGetValue(key, out asset) || !asset)
				sCache[key] = asset = Serializer.Placeholder(systemTypeInstance, Path.GetFileName(path));
			return asset;
		}

		static Object LoadFile(string basePath, bool text)
		{
			string name = Path.GetFileName(basePath);
			if (!text && File.Exists(basePath + ".json"))
			{
				Object asset = Serializer.ParseAsset(File.ReadAllText(basePath + ".json"), name, out _);
				if (asset != null) return asset;
			}
			foreach (string ext in sTextExtensions)
				if (File.Exists(basePath + ext)) return new TextAsset { name = name, mBytes = File.ReadAllBytes(basePath + ext) };
			if (File.Exists(basePath + ".png"))
			{
				var tex = new Texture2D(2, 2) { name = name };
				if (tex.LoadImage(File.ReadAllBytes(basePath + ".png"))) return tex;
			}
			return null;
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (KeyValuePair<string, Object> p in new List<KeyValuePair<string, Object>>(sCache))
				if (ReferenceEquals(p.Value, assetToUnload)) sCache.Remove(p.Key);
		}

		/// <summary>
		/// Frees nothing and returns a fresh AsyncOperation, whereas Unity unloads the assets that
		/// are no longer referenced.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	public class AssetBundle : Object
	{
		Object mMainAsset;
		Dictionary<string, Object> mAssets = new Dictionary<string, Object>();

		/// <summary>
		/// Builds the bundle from JSON text with an optional assets object of named entries, not
		/// from Unity's binary bundle format.
		/// </summary>
		internal static AssetBundle FromJson(string json, string name)
		{
			var bundle = new AssetBundle { name = name };
			bundle.mMainAsset = Serializer.ParseAsset(json, name, out JsonElement root);
			if (root.ValueKind == JsonValueKind.Object && root.TryGetProperty("assets", out JsonElement assets))
				foreach (JsonProperty p in assets.EnumerateObject())
					bundle.mAssets[p.Name] = Serializer.ParseAsset(p.Value.GetRawText(), p.Name, out _);
			return bundle;
		}

		public Object mainAsset { get { return mMainAsset; } }
		public bool Contains(string name) { return mAssets.ContainsKey(name); }
		public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
		public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }
		public Object LoadAsset(string name, Type type) { return mAssets.TryGetValue(name, out Object o) && o != null ? Serializer.AsType(o, type) : null; }
		public Object Load(string name) { return LoadAsset(name); }
		public Object Load(string name, Type type) { return LoadAsset(name, type); }
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
				foreach (Object o in mAssets.Values) DestroyImmediate(o);
			mAssets.Clear();
			mDestroyed = true;
		}
	}

	// Completes on the frame after it is made; local files, file:// URLs and http(s) through EngineHost.UrlMap
	public class WWW : IDisposable
	{
		readonly int mStartFrame;
		byte[] mBytes;
		string mError;
		bool mLoaded;
		AssetBundle mBundle;
		Texture2D mTexture;

		public WWW(string url) { this.url = url; mStartFrame = Time.frameCount; }
		/// <summary>
		/// The version is ignored and nothing is cached, unlike Unity, which keeps downloaded
		/// bundles in its cache by version.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

		public string url { get; private set; }
		/// <summary>
		/// Done depends only on the frame count, so it turns true on any later frame, whereas
		/// Unity's WWW finishes when the download does; progress is therefore only ever 0 or 1.
		/// </summary>
		public bool isDone { get { return Time.frameCount > mStartFrame; } }
		public float progress { get { return isDone ? 1f : 0f; } }
		public string error { get { return Result() ? null : mError; } }
		public byte[] bytes { get { return Result() ? mBytes : new byte[0]; } }
		public string text { get { return Result() ? System.Text.Encoding.UTF8.GetString(mBytes) : ""; } }

		public Texture2D texture
		{
			get
			{
				if (mTexture != null || !Result()) return mTexture;
				mTexture = new Texture2D(8, 8) { name = Path.GetFileNameWithoutExtension(url) };
				mTexture.LoadImage(mBytes);
				return mTexture;
			}
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (mBundle == null && Result()) mBundle = AssetBundle.FromJson(text, Path.GetFileNameWithoutExtension(url));
				return mBundle;
			}
		}

		bool Result()
		{
			if (!isDone) return false;
			if (!mLoaded)
			{
				mLoaded = true;
				string path = LocalPath(url);
				if (path == null) mError = "Cannot connect to destination host";
				else if (!File.Exists(path)) mError = "404 Not Found: " + url;
				else mBytes = File.ReadAllBytes(path);
			}
			return mError == null;
		}

		/// <summary>
		/// http and https URLs are never fetched over the network. The longest matching prefix in
		/// EngineHost.UrlMap turns them into a local file path and drops any query, and a host with
		/// no mapping gives a connection error instead.
		/// </summary>
		static string LocalPath(string url)
		{
			if (url.StartsWith("file://")) return Uri.UnescapeDataString(new Uri(url).LocalPath);
			if (!url.StartsWith("http://") && !url.StartsWith("https://")) return url;
			string best = null;
			foreach (string prefix in EngineHost.UrlMap.Keys)
				if (url.StartsWith(prefix) && (best == null || prefix.Length > best.Length)) best = prefix;
			if (best == null) return null;
			string rest = url.Substring(best.Length);
			int query = rest.IndexOf('?');
			if (query >= 0) rest = rest.Substring(0, query);
			return Path.Combine(EngineHost.UrlMap[best], Uri.UnescapeDataString(rest).TrimStart('/'));
		}

		/// <summary>
		/// Empty, unlike Unity, where Dispose aborts a running download and releases it.
		/// </summary>
		public void Dispose() { }
	}

	// Builds objects from the asset format, and copies serialized fields for Instantiate.
	internal static class Serializer
	{
		static readonly HashSet<string> sReported = new HashSet<string>();
		const BindingFlags cAll = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static bool IsArt(Type t)
		{
			return typeof(Texture).IsAssignableFrom(t) || t == typeof(AudioClip) || t == typeof(Material) || t == typeof(Shader)
				|| t == typeof(Mesh) || t == typeof(AnimationClip) || t == typeof(Font);
		}

		internal static Object Placeholder(Type t, string name)
		{
			if (t == typeof(Shader)) return Shader.Find(name);
			Type make = typeof(Texture).IsAssignableFrom(t) && !t.IsAssignableFrom(typeof(Texture2D)) ? t : typeof(Texture).IsAssignableFrom(t) ? typeof(Texture2D) : t;
			var o = (Object)Activator.CreateInstance(make, true);
			o.name = name;
			return o;
		}

		// A loaded view is a GameObject; asking for a component type gives that component of its root.
		internal static Object AsType(Object asset, Type type)
		{
			if (type.IsInstanceOfType(asset)) return asset;
			if (asset is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			return null;
		}

		static readonly Dictionary<string, Type> sTypes = new Dictionary<string, Type>();
		static bool sAppLoaded;

		// Full name, or simple name when unique outside the framework's own assemblies
		internal static Type FindType(string name)
		{
			if (sTypes.TryGetValue(name, out Type found)) return found;
			if (!sAppLoaded)
			{
				// the game's assemblies may not be loaded yet when an asset names their types
				sAppLoaded = true;
				foreach (string f in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
					try { Assembly.Load(new AssemblyName(Path.GetFileNameWithoutExtension(f))); } catch (Exception) { }
			}
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name);
				if (t != null) return sTypes[name] = t;
			}
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				string an = a.GetName().Name;
				if (an.StartsWith("System") || an.StartsWith("Microsoft") || an == "netstandard" || an == "mscorlib" || an.StartsWith("xunit")) continue;
				Type[] types;
				try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = Array.FindAll(e.Types, x => x != null); }
				foreach (Type x in types)
					if ((x.Name == name || x.FullName.Replace('+', '.') == name) && !x.IsGenericTypeDefinition)
					{
						if (found != null && found != x) { Debug.LogError("Type name " + name + " is ambiguous"); return null; }
						found = x;
					}
			}
			if (found == null) Debug.LogError("Unknown type " + name);
			else sTypes[name] = found;
			return found;
		}

		internal static Object ParseAsset(string json, string name, out JsonElement root)
		{
			root = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }).RootElement;
			if (root.ValueKind != JsonValueKind.Object) return null;
			if (root.TryGetProperty("type", out JsonElement typeName))
			{
				Type t = FindType(typeName.GetString());
				if (t == null) return null;
				string assetName = root.TryGetProperty("name", out JsonElement n) ? n.GetString() : name;
				root.TryGetProperty("fields", out JsonElement fields);
				if (typeof(Component).IsAssignableFrom(t))
				{
					var holder = new GameObject(assetName, true);
					Component c = holder.AddComponentRaw(t);
					if (fields.ValueKind == JsonValueKind.Object) SetFields(c, fields, holder);
					FillNulls(c, 0);
					return c;
				}
				if (!typeof(Object).IsAssignableFrom(t)) { Debug.LogError("Asset " + name + ": " + t + " is not a UnityEngine.Object"); return null; }
				var o = (Object)NewObject(t, fields, null);
				// a texture asset may carry its pixels as a base64 PNG beside its fields
				if (o is Texture2D tex && root.TryGetProperty("png", out JsonElement png)) tex.LoadImage(System.Convert.FromBase64String(png.GetString()));
				FillNulls(o, 0);
				if (string.IsNullOrEmpty(o.name)) o.name = assetName;
				if (o is ScriptableObject so) so.Created();
				return o;
			}
			if (!root.TryGetProperty("name", out _) && !root.TryGetProperty("components", out _) && !root.TryGetProperty("children", out _)) return null;
			var pending = new List<KeyValuePair<object, JsonElement>>();
			GameObject view = BuildNode(root, null, name, pending);
			foreach (KeyValuePair<object, JsonElement> p in pending) SetFields(p.Key, p.Value, view);
			foreach (GameObject go in EngineHost.Subtree(view, true))
				foreach (Component c in go.mComponents) FillNulls(c, 0);
			return view;
		}

		static GameObject BuildNode(JsonElement e, Transform parent, string name, List<KeyValuePair<object, JsonElement>> pending)
		{
			var go = new GameObject(e.TryGetProperty("name", out JsonElement n) ? n.GetString() : name, true);
			if (parent != null) go.transform.SetParent(parent, false);
			if (e.TryGetProperty("tag", out JsonElement tag)) go.tag = tag.GetString();
			if (e.TryGetProperty("layer", out JsonElement layer)) go.layer = layer.GetInt32();
			if (e.TryGetProperty("active", out JsonElement active)) go.mActiveSelf = active.GetBoolean();
			Transform t = go.transform;
			if (e.TryGetProperty("position", out JsonElement p)) t.mLocalPosition = (Vector3)Convert(p, typeof(Vector3), null);
			if (e.TryGetProperty("euler", out JsonElement r)) t.mLocalRotation = (Quaternion)Convert(r, typeof(Quaternion), null);
			if (e.TryGetProperty("scale", out JsonElement s)) t.mLocalScale = (Vector3)Convert(s, typeof(Vector3), null);
			if (e.TryGetProperty("components", out JsonElement comps))
				foreach (JsonElement ce in comps.EnumerateArray())
				{
					Type ct = FindType(ce.GetProperty("type").GetString());
					if (ct == null) continue;
					Component c = ct == typeof(Transform) ? t : go.AddComponentRaw(ct);
					if (ce.TryGetProperty("enabled", out JsonElement en) && en.ValueKind == JsonValueKind.False)
					{
						if (c is Behaviour b) b.enabled = false;
						else if (c is Renderer rd) rd.enabled = false;
						else if (c is Collider cl) cl.enabled = false;
					}
					if (ce.TryGetProperty("fields", out JsonElement f)) pending.Add(new KeyValuePair<object, JsonElement>(c, f));
				}
			if (e.TryGetProperty("children", out JsonElement children))
				foreach (JsonElement child in children.EnumerateArray()) BuildNode(child, t, "GameObject", pending);
			return go;
		}

		static object NewObject(Type t, JsonElement fields, GameObject root)
		{
			object o = t == typeof(Texture2D) || t == typeof(Texture) ? new Texture2D(8, 8) : Make(t);
			if (fields.ValueKind == JsonValueKind.Object) SetFields(o, fields, root);
			return o;
		}

		// as Unity's serializer, a class without a parameterless constructor is made without one
		static object Make(Type t)
		{
			return t.IsValueType || t.GetConstructor(cAll, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
		}

		static void SetFields(object target, JsonElement fields, GameObject root)
		{
			Type type = target.GetType();
			foreach (JsonProperty p in fields.EnumerateObject())
			{
				try
				{
					FieldInfo f = FindField(type, p.Name);
					if (f != null) { f.SetValue(target, Convert(p.Value, f.FieldType, root)); continue; }
					PropertyInfo pi = type.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public);
					if (pi != null && pi.CanWrite && pi.GetIndexParameters().Length == 0) { pi.SetValue(target, Convert(p.Value, pi.PropertyType, root)); continue; }
					if (sReported.Add(type + "." + p.Name)) Debug.LogError("Asset field " + p.Name + " not found on " + type);
				}
				catch (Exception ex)
				{
					if (sReported.Add(type + "." + p.Name)) Debug.LogError("Asset field " + type + "." + p.Name + ": " + (ex.InnerException ?? ex).Message);
				}
			}
		}

		static FieldInfo FindField(Type type, string name)
		{
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, cAll);
				if (f != null && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))) return f;
			}
			return null;
		}

		static float F(JsonElement a, int i) { return i < a.GetArrayLength() ? a[i].GetSingle() : 0f; }

		internal static object Convert(JsonElement v, Type t, GameObject root)
		{
			if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
			if (t == typeof(bool)) return v.GetBoolean();
			if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString()) : Enum.ToObject(t, v.GetInt64());
			if (t.IsPrimitive || t == typeof(decimal)) return System.Convert.ChangeType(v.GetDouble(), t, System.Globalization.CultureInfo.InvariantCulture);
			if (v.ValueKind == JsonValueKind.Array)
			{
				if (t == typeof(Vector2)) return new Vector2(F(v, 0), F(v, 1));
				if (t == typeof(Vector3)) return new Vector3(F(v, 0), F(v, 1), F(v, 2));
				if (t == typeof(Vector4)) return new Vector4(F(v, 0), F(v, 1), F(v, 2), F(v, 3));
				if (t == typeof(Quaternion)) return v.GetArrayLength() == 4 ? new Quaternion(F(v, 0), F(v, 1), F(v, 2), F(v, 3)) : Quaternion.Euler(F(v, 0), F(v, 1), F(v, 2));
				if (t == typeof(Color)) return new Color(F(v, 0), F(v, 1), F(v, 2), v.GetArrayLength() > 3 ? F(v, 3) : 1f);
				if (t == typeof(Color32)) return (Color32)new Color(F(v, 0) / 255f, F(v, 1) / 255f, F(v, 2) / 255f, v.GetArrayLength() > 3 ? F(v, 3) / 255f : 1f);
				if (t == typeof(Rect)) return new Rect(F(v, 0), F(v, 1), F(v, 2), F(v, 3));
				if (t == typeof(Bounds)) return new Bounds(new Vector3(F(v, 0), F(v, 1), F(v, 2)), new Vector3(F(v, 3), F(v, 4), F(v, 5)));
				Type element = ElementType(t);
				var list = new List<object>();
				foreach (JsonElement e in v.EnumerateArray()) list.Add(Convert(e, element, root));
				return MakeCollection(t, element, list);
			}
			if (typeof(Object).IsAssignableFrom(t))
			{
				if (v.ValueKind == JsonValueKind.Object) { var o = (Object)NewObject(t, v, root); if (o is ScriptableObject so) so.Created(); return o; }
				string s = v.GetString();
				if (s.StartsWith("/") && root != null)
				{
					Transform found = s == "/" ? root.transform : root.transform.Find(s.Substring(1));
					if (found == null) throw new Exception("no object at " + s);
					return t.IsAssignableFrom(typeof(GameObject)) ? found.gameObject : (object)found.GetComponent(t);
				}
				Object asset = Resources.Load(s, t);
				return asset != null || !IsArt(t) ? asset : Placeholder(t, Path.GetFileName(s));
			}
			object plain = NewObject(t, v, root);
			FillNulls(plain, 0);
			return plain;
		}

		static Type ElementType(Type t)
		{
			return t.IsArray ? t.GetElementType() : t.IsGenericType ? t.GetGenericArguments()[0] : typeof(object);
		}

		static object MakeCollection(Type t, Type element, List<object> items)
		{
			if (t.IsArray)
			{
				Array a = Array.CreateInstance(element, items.Count);
				for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
				return a;
			}
			var list = (IList)Activator.CreateInstance(t);
			foreach (object o in items) list.Add(o);
			return list;
		}

		// Instantiate: the fields Unity serializes, with references into the copied hierarchy remapped
		internal static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
		{
			bool engine = src.GetType().Assembly == typeof(Object).Assembly;
			for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(cAll))
					if (engine ? f.IsPublic : Serialized(f))
						f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, engine ? 99 : 0));
			if (src is Behaviour sb) ((Behaviour)dst).enabled = sb.enabled;
			else if (src is Renderer sr) { ((Renderer)dst).enabled = sr.enabled; ((Renderer)dst).sharedMaterials = sr.sharedMaterials; }
			else if (src is Collider sc) ((Collider)dst).enabled = sc.enabled;
		}

		static bool Serialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized || f.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false)) return false;
			return (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && SerializableType(f.FieldType);
		}

		static bool SerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && SerializableType(t.GetElementType());
			if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && SerializableType(t.GetGenericArguments()[0]);
			if (t.Assembly == typeof(Object).Assembly && t.IsValueType) return true;
			return !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false);
		}

		// As Unity's serializer: a null string, array, list or [Serializable] object comes back empty, not null
		static object Defaulted(Type t, int depth)
		{
			if (depth > 7 || typeof(Object).IsAssignableFrom(t) || t.IsValueType) return null;
			if (t == typeof(string)) return "";
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
			object o = Make(t);
			FillNulls(o, depth + 1);
			return o;
		}

		internal static void FillNulls(object o, int depth)
		{
			if (o.GetType().Assembly == typeof(Object).Assembly) return;
			for (Type t = o.GetType(); t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(cAll))
					if (Serialized(f) && f.GetValue(o) == null) f.SetValue(o, Defaulted(f.FieldType, depth));
		}

		static object CopyValue(object v, Type declared, Dictionary<object, object> map, int depth)
		{
			if (v == null) return Defaulted(declared, depth);
			if (v is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
			Type t = v.GetType();
			if (t.IsValueType || v is string) return v;
			if (v is Array a)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), t.GetElementType(), map, depth), i);
				return copy;
			}
			if (v is IList list)
			{
				var copy = (IList)Activator.CreateInstance(t);
				foreach (object item in list) copy.Add(CopyValue(item, t.GetGenericArguments()[0], map, depth));
				return copy;
			}
			if (depth > 7) return null;
			object c = Make(t);
			for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
				foreach (FieldInfo f in bt.GetFields(cAll))
					if (Serialized(f)) f.SetValue(c, CopyValue(f.GetValue(v), f.FieldType, map, depth + 1));
			return c;
		}
	}
}
