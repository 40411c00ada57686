// Stand-in for iTween: MoveTo/MoveFrom/ScaleTo/ScaleFrom add an iTween component that eases the transform over game time and sends oncomplete
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
		easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint,
		easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
		easeInCirc, easeOutCirc, easeInOutCirc, linear, spring,
		easeInBounce, easeOutBounce, easeInOutBounce, easeInBack, easeOutBack, easeInOutBack,
		easeInElastic, easeOutElastic, easeInOutElastic, punch
	}

	public string type;
	public bool isPaused;

	Hashtable mArgs;
	bool mFrom;
	bool mRunning;
	float mDelayLeft;
	float mTime = 1f;
	float mElapsed;
	EaseType mEase = EaseType.easeOutExpo;
	bool mIsLocal;
	bool mIgnoreTimeScale;
	Vector3 mStart;
	Vector3 mEnd;
	Vector3[] mPath;

	public static Hashtable Hash(params object[] pArgs)
	{
		Hashtable tTable = new Hashtable(pArgs.Length / 2);
		for (int i = 0; i + 1 < pArgs.Length; i += 2)
			tTable[pArgs[i]] = pArgs[i + 1];
		return tTable;
	}

	public static void MoveTo(GameObject pTarget, Hashtable pArgs) { Launch(pTarget, pArgs, "move", false); }
	public static void MoveFrom(GameObject pTarget, Hashtable pArgs) { Launch(pTarget, pArgs, "move", true); }
	public static void ScaleTo(GameObject pTarget, Hashtable pArgs) { Launch(pTarget, pArgs, "scale", false); }
	public static void ScaleFrom(GameObject pTarget, Hashtable pArgs) { Launch(pTarget, pArgs, "scale", true); }

	// a new tween of a kind replaces the running one of that kind on the object
	static void Launch(GameObject pTarget, Hashtable pArgs, string pType, bool pFrom)
	{
		if (pTarget == null)
			return;
		foreach (iTween tOld in pTarget.GetComponents<iTween>())
		{
			if (tOld.type == pType)
				tOld.Kill();
		}
		iTween tTween = pTarget.AddComponent<iTween>();
		tTween.type = pType;
		tTween.mArgs = pArgs;
		tTween.mFrom = pFrom;
		// Only these keys are read: time, delay, islocal, ignoretimescale, easetype, position or
		// scale, path, movetopath, looktarget and the oncomplete keys. iTween's speed, looptype,
		// onstart, onupdate, orienttopath and per-axis x, y, z keys have no effect here.
		tTween.mTime = pArgs.Contains("time") ? Convert.ToSingle(pArgs["time"]) : 1f;
		tTween.mDelayLeft = pArgs.Contains("delay") ? Convert.ToSingle(pArgs["delay"]) : 0f;
		tTween.mIsLocal = pArgs.Contains("islocal") && (bool)pArgs["islocal"];
		tTween.mIgnoreTimeScale = pArgs.Contains("ignoretimescale") && (bool)pArgs["ignoretimescale"];
		if (pArgs["easetype"] is EaseType)
			tTween.mEase = (EaseType)pArgs["easetype"];
		else if (pArgs["easetype"] is string)
			tTween.mEase = (EaseType)Enum.Parse(typeof(EaseType), (string)pArgs["easetype"], true);
	}

	void Kill()
	{
		enabled = false;
		Destroy(this);
	}

	public static void Stop(GameObject pTarget)
	{
		foreach (iTween tTween in pTarget.GetComponents<iTween>())
			tTween.Kill();
	}

	public static void Pause(GameObject pTarget)
	{
		foreach (iTween tTween in pTarget.GetComponents<iTween>())
		{
			tTween.isPaused = true;
			tTween.enabled = false;
		}
	}

	public static void Resume(GameObject pTarget)
	{
		foreach (iTween tTween in pTarget.GetComponents<iTween>())
		{
			tTween.isPaused = false;
			tTween.enabled = true;
		}
	}

	// one SmoothDamp step per call (fresh velocity), in world space, as iTween does
	public static void MoveUpdate(GameObject pTarget, Vector3 pPosition, float pTime)
	{
		// pTime goes to the damping unchanged. iTween's own MoveUpdate first multiplies a given
		// time by its update-time percentage (0.05 by default), so the same call eases about
		// twenty times more slowly here.
		Vector3 tPos = pTarget.transform.position;
		pTarget.transform.position = new Vector3(Damp(tPos.x, pPosition.x, pTime), Damp(tPos.y, pPosition.y, pTime), Damp(tPos.z, pPosition.z, pTime));
	}

	public static void LookUpdate(GameObject pTarget, Vector3 pLookTarget, float pTime)
	{
		Transform tTrans = pTarget.transform;
		Vector3 tFrom = tTrans.eulerAngles;
		tTrans.LookAt(pLookTarget);
		Vector3 tTo = tTrans.eulerAngles;
		tTrans.eulerAngles = new Vector3(DampAngle(tFrom.x, tTo.x, pTime), DampAngle(tFrom.y, tTo.y, pTime), DampAngle(tFrom.z, tTo.z, pTime));
	}

	static float Damp(float pCurrent, float pTarget, float pTime)
	{
		float tOmega = 2f / Math.Max(0.0001f, pTime);
		float x = tOmega * Time.deltaTime;
		float tExp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
		float tChange = pCurrent - pTarget;
		float tTemp = tOmega * tChange * Time.deltaTime;
		return pTarget + (tChange + tTemp) * tExp;
	}

	static float DampAngle(float pCurrent, float pTarget, float pTime)
	{
		float tDelta = ((pTarget - pCurrent) % 360f + 540f) % 360f - 180f;
		return Damp(pCurrent, pCurrent + tDelta, pTime);
	}

	Vector3 Current
	{
		get
		{
			if (type == "scale")
				return transform.localScale;
			return mIsLocal ? transform.localPosition : transform.position;
		}
		set
		{
			if (type == "scale")
				transform.localScale = value;
			else if (mIsLocal)
				transform.localPosition = value;
			else
				transform.position = value;
		}
	}

	Vector3 ArgVector(string pKey)
	{
		object tValue = mArgs[pKey];
		if (tValue is Transform)
		{
			Transform tTrans = (Transform)tValue;
			return type == "scale" ? tTrans.localScale : mIsLocal ? tTrans.localPosition : tTrans.position;
		}
		return (Vector3)tValue;
	}

	void TweenStart()
	{
		mRunning = true;
		mStart = Current;
		if (type == "move" && mArgs.Contains("path"))
		{
			object tRaw = mArgs["path"];
			Vector3[] tPoints = tRaw as Vector3[];
			if (tRaw is Transform[])
			{
				Transform[] tTransforms = (Transform[])tRaw;
				tPoints = new Vector3[tTransforms.Length];
				for (int i = 0; i < tPoints.Length; i++)
					tPoints[i] = mIsLocal ? tTransforms[i].localPosition : tTransforms[i].position;
			}
			if (!mArgs.Contains("movetopath") || (bool)mArgs["movetopath"])
			{
				Vector3[] tWithStart = new Vector3[tPoints.Length + 1];
				tWithStart[0] = mStart;
				Array.Copy(tPoints, 0, tWithStart, 1, tPoints.Length);
				tPoints = tWithStart;
			}
			if (tPoints.Length < 2)
			{
				mEnd = tPoints.Length == 1 ? tPoints[0] : mStart;
				return;
			}
			// Catmull-Rom control points: the ends are mirrored
			mPath = new Vector3[tPoints.Length + 2];
			Array.Copy(tPoints, 0, mPath, 1, tPoints.Length);
			mPath[0] = tPoints[0] + (tPoints[0] - tPoints[1]);
			mPath[mPath.Length - 1] = tPoints[tPoints.Length - 1] + (tPoints[tPoints.Length - 1] - tPoints[tPoints.Length - 2]);
			return;
		}
		mEnd = ArgVector(type == "scale" ? "scale" : "position");
		if (mFrom)
		{
			Vector3 tSwap = mStart;
			mStart = mEnd;
			mEnd = tSwap;
			Current = mStart;
		}
	}

	void Update()
	{
		float tDelta = mIgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!mRunning)
		{
			mDelayLeft -= tDelta;
			if (mDelayLeft > 0f)
				return;
			TweenStart();
			tDelta = 0f;
		}
		mElapsed += tDelta;
		float tPercent = mTime > 0f ? Mathf.Clamp01(mElapsed / mTime) : 1f;
		Apply(tPercent >= 1f ? 1f : Ease(mEase, tPercent));
		if (tPercent >= 1f)
			Complete();
	}

	void Apply(float pValue)
	{
		if (mPath != null)
			Current = PathPoint(pValue);
		else
			Current = mStart + (mEnd - mStart) * pValue;
		object tLook = mArgs["looktarget"];
		if (tLook is Transform)
			transform.LookAt((Transform)tLook);
		else if (tLook is Vector3)
			transform.LookAt((Vector3)tLook);
	}

	Vector3 PathPoint(float t)
	{
		int tSections = mPath.Length - 3;
		int tCurr = Math.Max(0, Math.Min((int)Math.Floor(t * tSections), tSections - 1));
		float u = t * tSections - tCurr;
		Vector3 a = mPath[tCurr], b = mPath[tCurr + 1], c = mPath[tCurr + 2], d = mPath[tCurr + 3];
		return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
	}

	void Complete()
	{
		Kill();
		string tMethod = mArgs["oncomplete"] as string;
		if (string.IsNullOrEmpty(tMethod))
			return;
		GameObject tTarget = mArgs["oncompletetarget"] as GameObject;
		if (tTarget == null)
			tTarget = gameObject;
		object tParams = mArgs["oncompleteparams"];
		if (tParams == null)
			tTarget.SendMessage(tMethod, SendMessageOptions.DontRequireReceiver);
		else
			tTarget.SendMessage(tMethod, tParams, SendMessageOptions.DontRequireReceiver);
	}

	// "easeIn"/"easeOut"/"easeInOut" + family, each made from the family's ease-in curve
	static float Ease(EaseType pType, float t)
	{
		string tName = pType.ToString();
		if (pType == EaseType.linear || pType == EaseType.punch)
			return t;
		if (pType == EaseType.spring)
			return (float)((Math.Sin(t * Math.PI * (0.2f + 2.5f * t * t * t)) * Math.Pow(1f - t, 2.2f) + t) * (1f + 1.2f * (1f - t)));
		if (tName.StartsWith("easeInOut"))
		{
			string tFamily = tName.Substring(9);
			// Each half is the family's ease-in curve, mirrored for the second half. iTween's own
			// easeInOutBack uses an overshoot 1.525 times larger and its easeInOutElastic a longer
			// period, so those two curves differ here.
			return t < 0.5f ? EaseIn(tFamily, 2f * t) * 0.5f : 1f - EaseIn(tFamily, 2f - 2f * t) * 0.5f;
		}
		if (tName.StartsWith("easeOut"))
			return 1f - EaseIn(tName.Substring(7), 1f - t);
		return EaseIn(tName.Substring(6), t);
	}

	static float EaseIn(string pFamily, float t)
	{
		switch (pFamily)
		{
			case "Quad": return t * t;
			case "Cubic": return t * t * t;
			case "Quart": return t * t * t * t;
			case "Quint": return t * t * t * t * t;
			case "Sine": return 1f - (float)Math.Cos(t * Math.PI / 2f);
			case "Expo": return t <= 0f ? 0f : (float)Math.Pow(2f, 10f * (t - 1f));
			case "Circ": return 1f - (float)Math.Sqrt(Math.Max(0f, 1f - t * t));
			case "Back": return t * t * (2.70158f * t - 1.70158f);
			case "Bounce": return 1f - BounceOut(1f - t);
			case "Elastic":
				if (t <= 0f || t >= 1f)
					return t;
				return -(float)(Math.Pow(2f, 10f * (t - 1f)) * Math.Sin((t - 1.075f) * 2f * Math.PI / 0.3f));
			default: return t;
		}
	}

	static float BounceOut(float t)
	{
		if (t < 1f / 2.75f) return 7.5625f * t * t;
		if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
		t -= 2.625f / 2.75f;
		return 7.5625f * t * t + 0.984375f;
	}
}
