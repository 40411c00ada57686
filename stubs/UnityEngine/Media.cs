// Stand-in for Unity's audio, legacy Animation and ParticleSystem: they play nothing but keep state (clip, time, playing) that advances with frames.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	public class AudioSource : Behaviour, ITicking
	{
		public AudioClip clip;
		public bool loop;
		public bool playOnAwake = true;
		public float volume = 1f;
		public float pitch = 1f;
		public bool mute;
		bool mPlaying, mPaused;
		float mTime, mOneShotLeft;

		internal override void OnEngineEnable() { if (playOnAwake && clip != null) Play(); }
		internal override void OnEngineDisable() { Stop(); }

		public bool isPlaying { get { return (mPlaying && !mPaused) || mOneShotLeft > 0f; } }
		public float time { get { return mTime; } set { mTime = value; } }
		public void Play() { mPlaying = clip != null; mPaused = false; mTime = 0f; }
		public void Stop() { mPlaying = mPaused = false; mTime = 0f; mOneShotLeft = 0f; }
		public void Pause() { mPaused = true; }
		public void UnPause() { mPaused = false; }
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		/// <summary>
		/// The stub ignores volumeScale, unlike Unity, which scales the one-shot's volume by it.
		/// Here a one-shot only keeps isPlaying true until the longest clip still sounding has run
		/// out.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null) mOneShotLeft = Math.Max(mOneShotLeft, clip.length); }
		/// <summary>
		/// Fills the array with zeros in this stub, unlike Unity, which copies the source's current
		/// output samples into it.
		/// </summary>
		public void GetOutputData(float[] samples, int channel) { Array.Clear(samples, 0, samples.Length); }

		void ITicking.Tick()
		{
			float dt = Time.unscaledDeltaTime * pitch;
			mOneShotLeft = Math.Max(0f, mOneShotLeft - dt);
			if (!mPlaying || mPaused) return;
			mTime += dt;
			if (mTime < clip.length) return;
			if (loop) mTime = clip.length > 0f ? mTime % clip.length : 0f;
			else { mPlaying = false; mTime = 0f; }
		}
	}

	public class AnimationClip : Object
	{
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
		public AnimationEvent[] events = new AnimationEvent[0];
	}

	// a clip's event: the animated object gets SendMessage(functionName) when the clip passes time
	[Serializable]
	public class AnimationEvent
	{
		public string functionName;
		public string stringParameter;
		public float time;
	}

	public class AnimationState
	{
		internal AnimationClip mClip;
		internal bool mPlaying;
		internal AnimationState(AnimationClip clip, string name) { mClip = clip; this.name = name; wrapMode = clip.wrapMode; }
		public string name { get; set; }
		public AnimationClip clip { get { return mClip; } }
		public float time { get; set; }
		public float speed { get; set; } = 1f;
		public float weight { get; set; }
		public bool enabled { get { return mPlaying; } set { mPlaying = value; } }
		public WrapMode wrapMode { get; set; }
		public float length { get { return mClip.length; } }
		public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
	}

	public class Animation : Behaviour, IEnumerable, ITicking
	{
		public AnimationClip clip;
		public AnimationClip[] clips = new AnimationClip[0];
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		public AnimationCullingType cullingType;
		Dictionary<string, AnimationState> mStates;

		Dictionary<string, AnimationState> States
		{
			get
			{
				if (mStates == null) mStates = new Dictionary<string, AnimationState>();
				foreach (AnimationClip c in clips)
					if (c != null && !mStates.ContainsKey(c.name)) mStates[c.name] = new AnimationState(c, c.name);
				if (clip != null && !mStates.ContainsKey(clip.name)) mStates[clip.name] = new AnimationState(clip, clip.name);
				return mStates;
			}
		}

		internal override void OnEngineEnable() { if (playAutomatically && clip != null) Play(); }

		public AnimationState this[string name] { get { return States.TryGetValue(name, out AnimationState s) ? s : null; } }
		public AnimationClip GetClip(string name) { return this[name]?.clip; }
		public int GetClipCount() { return States.Count; }
		public void AddClip(AnimationClip clip, string newName) { States[newName] = new AnimationState(clip, newName); }
		public IEnumerator GetEnumerator() { return new List<AnimationState>(States.Values).GetEnumerator(); }

		public bool isPlaying { get { foreach (AnimationState s in States.Values) if (s.mPlaying) return true; return false; } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.mPlaying; }

		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string animation)
		{
			AnimationState s = this[animation];
			if (s == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
			// the others stop and rewind; this one goes on from its time (0 once stopped or ended), as in Unity
			foreach (AnimationState o in States.Values) if (o != s && o.mPlaying) { o.mPlaying = false; o.time = 0f; }
			s.mPlaying = true;
			s.weight = 1f;
			return true;
		}
		public void CrossFade(string animation) { Play(animation); }
		/// <summary>
		/// The stub ignores fadeLength and switches at once, unlike Unity, which blends the states'
		/// weights over fadeLength.
		/// </summary>
		public void CrossFade(string animation, float fadeLength) { Play(animation); }
		public void Stop() { foreach (AnimationState s in States.Values) { s.mPlaying = false; s.time = 0f; } }
		public void Stop(string name) { AnimationState s = this[name]; if (s != null) { s.mPlaying = false; s.time = 0f; } }
		public void Rewind() { foreach (AnimationState s in States.Values) s.time = 0f; }
		/// <summary>
		/// Does nothing in this stub, unlike Unity, which applies the current state of the
		/// animations to the object at once.
		/// </summary>
		public void Sample() { }

		void ITicking.Tick()
		{
			foreach (AnimationState s in new List<AnimationState>(States.Values))
			{
				if (!s.mPlaying) continue;
				float before = s.time;
				s.time += Time.deltaTime * s.speed;
				foreach (AnimationEvent e in s.clip.events)
					if (e.time > Math.Min(before, s.time) && e.time <= Math.Max(before, s.time)) gameObject.SendMessage(e.functionName, e.stringParameter, SendMessageOptions.DontRequireReceiver);
				WrapMode mode = s.wrapMode == WrapMode.Default ? wrapMode : s.wrapMode;
				bool ended = s.speed >= 0f ? s.time >= s.length : s.time <= 0f;
				if (ended && (mode == WrapMode.Once || mode == WrapMode.Default)) { s.mPlaying = false; s.time = 0f; }
				else if (ended && mode == WrapMode.ClampForever) s.time = Mathf.Clamp(s.time, 0f, s.length);
			}
		}
	}

	public class ParticleSystem : Component, ITicking
	{
		public float duration = 5f;
		public bool loop = true;
		public bool playOnAwake = true;
		// the collision module: while playing, rays from the system along its forward direction within the cone's angle
		// stand for the particles; each object hit gets OnParticleCollision on this object, its hits are the collision events
		public bool collision;
		public float angle = 25f;
		internal readonly Dictionary<GameObject, List<ParticleCollisionEvent>> mCollisions = new Dictionary<GameObject, List<ParticleCollisionEvent>>();
		bool mPlaying, mPaused;
		float mTime;

		internal override void OnEngineEnable() { if (playOnAwake) Play(); }

		public bool isPlaying { get { return mPlaying && !mPaused; } }
		public bool isPaused { get { return mPaused; } }
		public bool isStopped { get { return !mPlaying && !mPaused; } }
		public float time { get { return mTime; } }
		public bool IsAlive() { return IsAlive(true); }
		/// <summary>
		/// The stub ignores withChildren and counts a system as alive only while it is playing or
		/// paused. In Unity, a stopped system stays alive while its particles remain.
		/// </summary>
		public bool IsAlive(bool withChildren) { return mPlaying || mPaused; }
		public void Play() { Play(true); }
		public void Play(bool withChildren) { ForChildren(withChildren, p => { if (p.mPaused) p.mPaused = false; else if (!p.mPlaying) { p.mPlaying = true; p.mTime = 0f; } }); }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { ForChildren(withChildren, p => { p.mPlaying = p.mPaused = false; }); }
		public void Pause() { Pause(true); }
		public void Pause(bool withChildren) { ForChildren(withChildren, p => { if (p.mPlaying) p.mPaused = true; }); }
		/// <summary>
		/// Clear and Emit do nothing in this stub, unlike Unity, which removes existing particles
		/// or emits new ones.
		/// </summary>
		public void Clear() { }
		public void Clear(bool withChildren) { }
		public void Emit(int count) { }

		void ForChildren(bool withChildren, Action<ParticleSystem> action)
		{
			if (!withChildren) { action(this); return; }
			foreach (ParticleSystem p in gameObject.GetComponentsInChildren<ParticleSystem>(true)) action(p);
		}

		void ITicking.Tick()
		{
			mCollisions.Clear();
			if (!mPlaying || mPaused) return;
			if (collision) Collide();
			mTime += Time.deltaTime;
			if (mTime < duration) return;
			if (loop) mTime %= duration; else { mPlaying = false; mTime = 0f; }
		}

		// the middle ray and four at the cone's edge; a particle leaves its own emitter's colliders
		void Collide()
		{
			for (int i = 0; i < 5; i++)
			{
				Vector3 dir = transform.rotation * (Quaternion.Euler(i == 1 ? angle : i == 2 ? -angle : 0f, i == 3 ? angle : i == 4 ? -angle : 0f, 0f) * Vector3.forward);
				foreach (RaycastHit hit in Physics.RaycastAll(new Ray(transform.position, dir)))
				{
					if (transform.IsChildOf(hit.transform)) continue;
					GameObject go = hit.collider.gameObject;
					if (!mCollisions.ContainsKey(go)) mCollisions[go] = new List<ParticleCollisionEvent>();
					mCollisions[go].Add(new ParticleCollisionEvent { intersection = hit.point, normal = hit.normal, velocity = dir });
					break;
				}
			}
			foreach (GameObject go in new List<GameObject>(mCollisions.Keys))
				gameObject.SendMessage("OnParticleCollision", go, SendMessageOptions.DontRequireReceiver);
		}
	}

	public struct ParticleCollisionEvent
	{
		public Vector3 intersection { get; internal set; }
		public Vector3 normal { get; internal set; }
		public Vector3 velocity { get; internal set; }
	}

	// the collision events of the system's current frame (see ParticleSystem.collision)
	public static class ParticlePhysicsExtensions
	{
		public static int GetSafeCollisionEventSize(this ParticleSystem ps)
		{
			int n = 0;
			foreach (List<ParticleCollisionEvent> events in ps.mCollisions.Values) n += events.Count;
			return n;
		}
		public static int GetCollisionEvents(this ParticleSystem ps, GameObject go, ParticleCollisionEvent[] collisionEvents)
		{
			if (!ps.mCollisions.TryGetValue(go, out List<ParticleCollisionEvent> events)) return 0;
			int n = Math.Min(events.Count, collisionEvents.Length);
			events.CopyTo(0, collisionEvents, 0, n);
			return n;
		}
	}
}
