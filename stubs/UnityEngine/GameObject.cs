// Stand-in for Unity's UnityEngine.GameObject, Component and Behaviour: hierarchy membership, active state, lifecycle calls, components, messages.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> mComponents = new List<Component>();
		internal bool mActiveSelf = true;
		internal bool mTemplate;
		internal bool mKeepOnLoad;
		Transform mTransform;
		string mTag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { EngineHost.sRoots.Add(this); }
		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components) AddComponent(t);
		}

		// An object outside the world (a loaded prefab or a copy being built): no lifecycle until it joins the world.
		internal GameObject(string name, bool template)
		{
			this.name = name;
			mTemplate = true;
			mTransform = (Transform)AddComponentRaw(typeof(Transform));
			mTemplate = template;
		}

		public Transform transform { get { return mTransform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any int is stored here, while Unity accepts only layers 0 to 31 and logs an error
		/// otherwise.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted as a tag, and null becomes "Untagged", while Unity throws for a
		/// tag that is not defined in the project's tag list.
		/// </summary>
		public string tag { get { return mTag; } set { mTag = value ?? "Untagged"; } }
		public bool CompareTag(string tag) { return mTag == tag; }
		public bool activeSelf { get { return mActiveSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = mTransform; t != null; t = t.mParent)
					if (!t.gameObject.mActiveSelf || (t.mParent == null && t.gameObject.mTemplate)) return false;
				return !mDestroyed;
			}
		}

		// active up to the root; loaded prefabs count as active here, as Unity's assets do for component lookups
		internal bool ActiveChain
		{
			get
			{
				for (Transform t = mTransform; t != null; t = t.mParent)
					if (!t.gameObject.mActiveSelf) return false;
				return !mDestroyed;
			}
		}

		public void SetActive(bool value)
		{
			if (value == mActiveSelf) return;
			bool was = activeInHierarchy;
			mActiveSelf = value;
			if (!was && activeInHierarchy) Activate();
			else if (was && !activeInHierarchy) Deactivate();
		}

		// Awake then OnEnable for every component of this now-active subtree
		internal void Activate()
		{
			foreach (Component c in mComponents.ToArray())
			{
				if (!activeInHierarchy) return;
				c.Wake();
			}
			foreach (Transform child in mTransform.mChildren.ToArray())
				if (child.gameObject.mActiveSelf && activeInHierarchy) child.gameObject.Activate();
		}

		internal void Deactivate()
		{
			foreach (Component c in mComponents.ToArray())
			{
				if (c.mEnabledState) { c.mEnabledState = false; c.OnEngineDisable(); }
				if (c is MonoBehaviour mb) mb.StopAllCoroutines();
			}
			foreach (Transform child in mTransform.mChildren.ToArray())
				if (child.gameObject.mActiveSelf) child.gameObject.Deactivate();
		}

		internal void DestroyNow()
		{
			if (mDestroyed) return;
			if (activeInHierarchy) Deactivate();
			foreach (Component c in mComponents.ToArray())
				if (c.mAwoken && c is MonoBehaviour) Messages.Call(c, "OnDestroy");
			foreach (Transform child in mTransform.mChildren.ToArray())
				child.gameObject.DestroyNow();
			if (mTransform.mParent != null) mTransform.mParent.mChildren.Remove(mTransform);
			EngineHost.sRoots.Remove(this);
			foreach (Component c in mComponents) c.Gone();
			mDestroyed = true;
		}

		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
					if (t != null && GetComponent(t) == null) AddComponent(t);
			Component c = AddComponentRaw(componentType);
			if (activeInHierarchy) c.Wake();
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		internal Component AddComponentRaw(Type type)
		{
			Component.sNextOwner = this;
			var c = (Component)Activator.CreateInstance(type, true);
			c.mGameObject = this;
			mComponents.Add(c);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in mComponents)
				if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type) { return mComponents.Find(c => c.GetType().Name == type); }
		public Component[] GetComponents(Type type) { return mComponents.FindAll(type.IsInstanceOfType).ToArray(); }
		public T[] GetComponents<T>() { return Array.ConvertAll(GetComponents(typeof(T)), c => (T)(object)c); }

		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			Component[] all = GetComponentsInChildren(type, includeInactive);
			return all.Length > 0 ? all[0] : null;
		}
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			var found = new List<Component>();
			CollectInChildren(type, includeInactive, found);
			return found.ToArray();
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)(object)c); }

		void CollectInChildren(Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !ActiveChain) return;
			foreach (Component c in mComponents)
				if (type.IsInstanceOfType(c)) found.Add(c);
			foreach (Transform child in mTransform.mChildren)
				child.gameObject.CollectInChildren(type, includeInactive, found);
		}

		public Component GetComponentInParent(Type type)
		{
			Component[] all = GetComponentsInParent(type, false);
			return all.Length > 0 ? all[0] : null;
		}
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		public Component[] GetComponentsInParent(Type type, bool includeInactive)
		{
			var found = new List<Component>();
			for (Transform t = mTransform; t != null; t = t.mParent)
				if (includeInactive || t.gameObject.ActiveChain)
					found.AddRange(t.gameObject.GetComponents(type));
			return found.ToArray();
		}
		public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
		public T[] GetComponentsInParent<T>(bool includeInactive) { return Array.ConvertAll(GetComponentsInParent(typeof(T), includeInactive), c => (T)(object)c); }

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool any = false;
			foreach (GameObject go in EngineHost.Subtree(this, false)) any |= go.Deliver(methodName, parameter);
			if (!any && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		bool Deliver(string methodName, object value)
		{
			if (!activeInHierarchy) return false;
			bool any = false;
			foreach (Component c in mComponents.ToArray())
				if (c is MonoBehaviour && !c.mDestroyed) any |= Messages.Call(c, methodName, value, value != null);
			return any;
		}

		public static GameObject Find(string name)
		{
			// a path: from a root when it starts with '/', else from any active object
			if (name.Contains("/"))
			{
				string path = name.TrimStart('/');
				int cut = path.IndexOf('/');
				string first = cut < 0 ? path : path.Substring(0, cut);
				foreach (GameObject start in name.StartsWith("/") ? EngineHost.sRoots.ToArray() : EngineHost.AllObjects(false).ToArray())
				{
					if (start.name != first || !start.activeInHierarchy) continue;
					Transform t = cut < 0 ? start.transform : start.transform.Find(path.Substring(cut + 1));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			foreach (GameObject go in EngineHost.AllObjects(false))
				if (go.name == name) return go;
			return null;
		}

		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}
		/// <summary>
		/// Tags are compared as plain strings, so an unknown tag yields an empty array here, while
		/// Unity throws for a tag that is not defined.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			var found = new List<GameObject>();
			foreach (GameObject go in EngineHost.AllObjects(false))
				if (go.mTag == tag) found.Add(go);
			return found.ToArray();
		}
	}

	public class Component : Object
	{
		[ThreadStatic] internal static GameObject sNextOwner;
		internal GameObject mGameObject;
		internal bool mAwoken;
		internal bool mEnabledState;

		public Component() { mGameObject = sNextOwner; sNextOwner = null; }

		public GameObject gameObject { get { return mGameObject; } }
		public Transform transform { get { return mGameObject.transform; } }
		public override string name { get { return mGameObject.name; } set { mGameObject.name = value; } }
		public string tag { get { return mGameObject.tag; } set { mGameObject.tag = value; } }
		public bool CompareTag(string tag) { return mGameObject.CompareTag(tag); }

		internal virtual bool IsEnabledSelf { get { return true; } }
		internal virtual void OnEngineAwake() { }
		internal virtual void OnEngineEnable() { }
		internal virtual void OnEngineDisable() { }
		internal virtual void Gone() { mDestroyed = true; }

		internal void Wake()
		{
			if (mDestroyed) return;
			if (!mAwoken) { mAwoken = true; OnEngineAwake(); }
			if (IsEnabledSelf && !mEnabledState && !mDestroyed && mGameObject.activeInHierarchy) { mEnabledState = true; OnEngineEnable(); }
		}

		internal void SetEnabledState(bool value)
		{
			if (!mGameObject.activeInHierarchy || value == mEnabledState) return;
			mEnabledState = value;
			if (value) OnEngineEnable(); else OnEngineDisable();
		}

		internal void DestroyComponentNow()
		{
			if (mDestroyed) return;
			if (this is Transform) { Debug.LogError("Can't destroy Transform component of '" + name + "'."); return; }
			if (mEnabledState) { mEnabledState = false; OnEngineDisable(); }
			if (mAwoken && this is MonoBehaviour) Messages.Call(this, "OnDestroy");
			mGameObject.mComponents.Remove(this);
			Gone();
		}

		public Component GetComponent(Type type) { return mGameObject.GetComponent(type); }
		public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
		public Component[] GetComponents(Type type) { return mGameObject.GetComponents(type); }
		public T[] GetComponents<T>() { return mGameObject.GetComponents<T>(); }
		public Component GetComponentInChildren(Type type) { return mGameObject.GetComponentInChildren(type); }
		public T GetComponentInChildren<T>() { return mGameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return mGameObject.GetComponentInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return mGameObject.GetComponentsInChildren(type, includeInactive); }
		public T[] GetComponentsInChildren<T>() { return mGameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return mGameObject.GetComponentsInChildren<T>(includeInactive); }
		public Component GetComponentInParent(Type type) { return mGameObject.GetComponentInParent(type); }
		public T GetComponentInParent<T>() { return mGameObject.GetComponentInParent<T>(); }
		public T[] GetComponentsInParent<T>() { return mGameObject.GetComponentsInParent<T>(); }
		public T[] GetComponentsInParent<T>(bool includeInactive) { return mGameObject.GetComponentsInParent<T>(includeInactive); }
		public void SendMessage(string methodName) { mGameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { mGameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { mGameObject.SendMessage(methodName, value, options); }
		public void SendMessage(string methodName, SendMessageOptions options) { mGameObject.SendMessage(methodName, options); }
		public void BroadcastMessage(string methodName) { mGameObject.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object parameter) { mGameObject.BroadcastMessage(methodName, parameter); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { mGameObject.BroadcastMessage(methodName, parameter, options); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { mGameObject.BroadcastMessage(methodName, options); }
	}

	public class Behaviour : Component
	{
		bool mEnabled = true;
		public bool enabled { get { return mEnabled; } set { mEnabled = value; SetEnabledState(value); } }
		public bool isActiveAndEnabled { get { return mEnabledState; } }
		internal override bool IsEnabledSelf { get { return mEnabled; } }
	}
}
