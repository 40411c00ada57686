// Stand-in for Unity's Camera (projection maths, renders nothing), Renderers, Colliders and Physics.Raycast (boxes/spheres in the collider's local space).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		internal static readonly List<Camera> sCameras = new List<Camera>();
		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public int cullingMask = -1;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public Color backgroundColor = Color.black;
		public RenderTexture targetTexture;

		internal override void OnEngineEnable() { sCameras.Add(this); }
		internal override void OnEngineDisable() { sCameras.Remove(this); }

		public static Camera main { get { return sCameras.Find(c => c.CompareTag("MainCamera")); } }
		public static Camera[] allCameras { get { return sCameras.ToArray(); } }
		public static int allCamerasCount { get { return sCameras.Count; } }

		public Rect pixelRect
		{
			get
			{
				float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height;
				return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
			}
		}
		public int pixelWidth { get { return (int)pixelRect.width; } }
		public int pixelHeight { get { return (int)pixelRect.height; } }
		public float aspect { get { return pixelRect.width / pixelRect.height; } }

		/// <summary>
		/// Draws nothing, whereas Unity renders the camera's view here.
		/// </summary>
		public void Render() { }

		// Half extents of the view at distance 1 (perspective) or of the whole view (orthographic)
		Vector2 HalfView
		{
			get
			{
				float hy = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
				return new Vector2(hy * aspect, hy);
			}
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Transform t = transform;
			Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
			Vector2 half = HalfView;
			float d = orthographic ? 1f : local.z;
			return new Vector3(local.x / (d * half.x) * 0.5f + 0.5f, local.y / (d * half.y) * 0.5f + 0.5f, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Transform t = transform;
			Vector2 half = HalfView;
			float d = orthographic ? 1f : position.z;
			Vector3 local = new Vector3((position.x - 0.5f) * 2f * d * half.x, (position.y - 0.5f) * 2f * d * half.y, position.z);
			return t.position + t.rotation * local;
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			return new Ray(near, orthographic ? transform.forward : near - transform.position);
		}
		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
	}

	public class Renderer : Component
	{
		bool mEnabled = true;
		Material[] mShared = new Material[0];
		bool mInstanced;
		public bool enabled { get { return mEnabled; } set { mEnabled = value; } }
		public bool isVisible { get { return mEnabled && gameObject.activeInHierarchy; } }
		public Material sharedMaterial { get { return mShared.Length > 0 ? mShared[0] : null; } set { mShared = new[] { value }; mInstanced = false; } }
		public Material[] sharedMaterials { get { return (Material[])mShared.Clone(); } set { mShared = (Material[])value.Clone(); mInstanced = false; } }

		// As in Unity, .material(s) gives this renderer its own copies on first use
		public Material[] materials
		{
			get
			{
				if (!mInstanced)
				{
					mShared = Array.ConvertAll(mShared, m => m == null ? null : new Material(m) { name = m.name + " (Instance)" });
					mInstanced = true;
				}
				return (Material[])mShared.Clone();
			}
			set { mShared = (Material[])value.Clone(); mInstanced = true; }
		}
		public Material material
		{
			get
			{
				if (mShared.Length == 0) { mShared = new[] { new Material((Shader)null) { name = "Default-Material" } }; mInstanced = true; }
				return materials[0];
			}
			set { mShared = new[] { value }; mInstanced = true; }
		}
		/// <summary>
		/// Returns a box of zero size at the transform's position, not the world bounds of the
		/// drawn mesh as in Unity.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Transform[] bones = new Transform[0];
		public Mesh sharedMesh;
		public bool updateWhenOffscreen;
		/// <summary>
		/// Copies only the mesh bounds and no vertices, unlike Unity, which bakes the current
		/// skinned pose into the mesh.
		/// </summary>
		public void BakeMesh(Mesh mesh) { if (sharedMesh != null) mesh.bounds = sharedMesh.bounds; }
	}

	public struct RaycastHit
	{
		internal Collider mCollider;
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Vector2 textureCoord { get; internal set; }
		public Collider collider { get { return mCollider; } set { mCollider = value; } }
		public Transform transform { get { return mCollider != null ? mCollider.transform : null; } }
	}

	public class Collider : Component
	{
		bool mEnabled = true;
		public bool enabled { get { return mEnabled; } set { mEnabled = value; } }
		public bool isTrigger;

		// The local-space box that stands for this collider
		internal virtual Bounds LocalBox { get { return new Bounds(Vector3.zero, Vector3.one); } }
		internal virtual bool IsSphere { get { return false; } }

		public Bounds bounds
		{
			get
			{
				Bounds lb = LocalBox;
				var b = new Bounds(transform.TransformPoint(lb.min), Vector3.zero);
				for (int i = 1; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(new Vector3((i & 1) != 0 ? lb.max.x : lb.min.x, (i & 2) != 0 ? lb.max.y : lb.min.y, (i & 4) != 0 ? lb.max.z : lb.min.z)));
				return b;
			}
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			Transform t = transform;
			Vector3 o = t.InverseTransformPoint(ray.origin), dir = t.InverseTransformPoint(ray.origin + ray.direction) - o;
			Bounds lb = LocalBox;
			float enter;
			if (IsSphere)
			{
				Vector3 oc = o - lb.center;
				float r = lb.extents.x, a = Vector3.Dot(dir, dir), b = Vector3.Dot(oc, dir), c = Vector3.Dot(oc, oc) - r * r, disc = b * b - a * c;
				if (a == 0f || disc < 0f) return false;
				enter = (-b - Mathf.Sqrt(disc)) / a;
				if (enter < 0f) enter = (-b + Mathf.Sqrt(disc)) / a;
				if (enter < 0f) return false;
			}
			else
			{
				float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
				for (int i = 0; i < 3; i++)
				{
					if (Math.Abs(dir[i]) < 1E-12f)
					{
						if (o[i] < lb.min[i] || o[i] > lb.max[i]) return false;
						continue;
					}
					float t1 = (lb.min[i] - o[i]) / dir[i], t2 = (lb.max[i] - o[i]) / dir[i];
					tmin = Math.Max(tmin, Math.Min(t1, t2));
					tmax = Math.Min(tmax, Math.Max(t1, t2));
				}
				if (tmax < tmin || tmax < 0f) return false;
				enter = tmin >= 0f ? tmin : tmax;
			}
			if (enter > maxDistance) return false;
			Vector3 lp = o + dir * enter;
			Vector3 size = lb.size;
			hitInfo.mCollider = this;
			hitInfo.distance = enter;
			hitInfo.point = ray.origin + ray.direction * enter;
			// The hit normal is the reversed ray direction, not the surface normal that Unity
			// reports.
			hitInfo.normal = -ray.direction;
			hitInfo.textureCoord = new Vector2(size.x == 0f ? 0f : (lp.x - lb.min.x) / size.x, size.y == 0f ? 0f : (lp.y - lb.min.y) / size.y);
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal override Bounds LocalBox { get { return new Bounds(center, size); } }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		internal override Bounds LocalBox { get { return new Bounds(center, Vector3.one * radius * 2f); } }
		internal override bool IsSphere { get { return true; } }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
		public int direction = 1;
		/// <summary>
		/// A capsule is hit-tested as this bounding box, unlike Unity, which tests the rounded
		/// capsule shape.
		/// </summary>
		internal override Bounds LocalBox
		{
			get
			{
				Vector3 s = Vector3.one * radius * 2f;
				s[direction] = Math.Max(height, radius * 2f);
				return new Bounds(center, s);
			}
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
		/// <summary>
		/// A mesh is hit-tested as its bounds box, not by its triangles as in Unity.
		/// </summary>
		internal override Bounds LocalBox { get { return sharedMesh != null ? sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one); } }
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 4;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = -1;

		public static bool Raycast(Ray ray) { return Raycast(ray, out RaycastHit hit); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			RaycastHit[] all = RaycastAll(ray, maxDistance, layerMask);
			hitInfo = all.Length > 0 ? all[0] : new RaycastHit();
			return all.Length > 0;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
		}

		// Nearest first
		public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, Mathf.Infinity, DefaultRaycastLayers); }
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) { return RaycastAll(ray, maxDistance, DefaultRaycastLayers); }
		/// <summary>
		/// Unity returns RaycastAll hits in no set order, while this stub sorts them by distance.
		/// </summary>
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
		{
			var hits = new List<RaycastHit>();
			foreach (GameObject go in EngineHost.AllObjects(false))
			{
				if ((layerMask & (1 << go.layer)) == 0) continue;
				foreach (Component c in go.mComponents)
					if (c is Collider col && col.enabled && col.Raycast(ray, out RaycastHit hit, maxDistance)) hits.Add(hit);
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}
	}
}
