// Stand-in for Unity's UnityEngine.MonoBehaviour, coroutines and yield instructions: script messages, StartCoroutine/StopCoroutine, Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool mStarted;

		internal override void OnEngineAwake() { Messages.Call(this, "Awake"); }
		internal override void OnEngineEnable() { EngineHost.sEnabled.Add(this); Messages.Call(this, "OnEnable"); }
		internal override void OnEngineDisable() { EngineHost.sEnabled.Remove(this); Messages.Call(this, "OnDisable"); }
		internal override void Gone()
		{
			base.Gone();
			EngineHost.sEnabled.Remove(this);
			StopAllCoroutines();
			CancelInvoke();
		}

		public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutine(routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo[] ms = Messages.Find(GetType(), methodName);
			MethodInfo m = Array.Find(ms, o => typeof(IEnumerator).IsAssignableFrom(o.ReturnType));
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
			return StartCoroutine((IEnumerator)m.Invoke(this, args), methodName);
		}

		Coroutine StartCoroutine(IEnumerator routine, string methodName)
		{
			if (mDestroyed || !gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var co = new Coroutine(this, routine, methodName);
			EngineHost.sCoroutines.Add(co);
			co.Step();
			return co;
		}

		public void StopCoroutine(string methodName) { Stop(c => c.mMethodName == methodName); }
		public void StopCoroutine(IEnumerator routine) { Stop(c => c.mRoot == routine); }
		public void StopCoroutine(Coroutine routine) { Stop(c => c == routine); }
		public void StopAllCoroutines() { Stop(c => true); }

		void Stop(Predicate<Coroutine> which)
		{
			foreach (Coroutine c in EngineHost.sCoroutines.ToArray())
				if (c.mOwner == this && which(c)) c.Finish();
		}

		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, 0f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			EngineHost.sInvokes.Add(new EngineHost.Invocation { mOwner = this, mMethod = methodName, mTime = Time.time + time, mRepeat = repeatRate });
		}
		public void CancelInvoke() { EngineHost.sInvokes.RemoveAll(i => i.mOwner == this); }
		public void CancelInvoke(string methodName) { EngineHost.sInvokes.RemoveAll(i => i.mOwner == this && i.mMethod == methodName); }
		public bool IsInvoking(string methodName) { return EngineHost.sInvokes.Exists(i => i.mOwner == this && i.mMethod == methodName); }
		public bool IsInvoking() { return EngineHost.sInvokes.Exists(i => i.mOwner == this); }

		public static void print(object message) { Debug.Log(message); }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float mSeconds;
		public WaitForSeconds(float seconds) { mSeconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// isDone is always true and progress always 1 in this stub, so a coroutine that yields one
		/// resumes on the next frame; in Unity they follow the real load and the coroutine waits
		/// for it.
		/// </summary>
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour mOwner;
		internal readonly IEnumerator mRoot;
		internal readonly string mMethodName;
		readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
		object mWait;
		float mWaitUntil;
		int mWaitFrame;
		internal bool mDone;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			mOwner = owner;
			mRoot = routine;
			mMethodName = methodName;
			mStack.Push(routine);
		}

		internal bool WaitsForEndOfFrame { get { return mWait is WaitForEndOfFrame; } }

		internal bool Ready
		{
			get
			{
				if (Time.frameCount <= mWaitFrame) return false;
				switch (mWait)
				{
					case WaitForSeconds _: return Time.time >= mWaitUntil;
					case Coroutine c: return c.mDone;
					case WWW w: return w.isDone;
					case WaitForEndOfFrame _: return false;
					default: return true;
				}
			}
		}

		internal void Finish()
		{
			mDone = true;
			mStack.Clear();
			EngineHost.sCoroutines.Remove(this);
		}

		// Runs until the next yield that waits; a yielded IEnumerator runs nested
		internal void Step()
		{
			while (!mDone && mStack.Count > 0)
			{
				IEnumerator top = mStack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); Finish(); return; }
				if (mDone) return;
				if (!more) { mStack.Pop(); continue; }
				object current = top.Current;
				if (current is IEnumerator nested) { mStack.Push(nested); continue; }
				mWait = current;
				mWaitFrame = Time.frameCount;
				if (current is WaitForSeconds ws) mWaitUntil = Time.time + ws.mSeconds;
				return;
			}
			Finish();
		}
	}
}
