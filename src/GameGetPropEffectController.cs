/*
 * Tweens a target object's material color, local scale and local Euler angles, and can cycle its
 * color continuously. Start resolves the target, caches its transform and material, and starts the
 * endless color cycle when ColorAutoChange is set. PlayEffct later starts a one-shot coroutine for
 * each enabled tween. The color coroutines look up the shader property through
 * GetColorPropertyNameId, and each coroutine writes once per frame, after WaitForEndOfFrame.
 */
using System.Collections;
using UnityEngine;

public class GameGetPropEffectController : MonoBehaviour
{
	public GameObject targetGameObject;
	private Transform mTargetTrans;
	private Material mTargetMaterial;

	#region Change Color
	public bool ColorChangeFunction;
	public float ColorChangeDuration = 1.0f;
	public Color fromColor = Color.white;
	public Color toColor = Color.white;
	#endregion

	#region Auto Change Color
	public bool ColorAutoChange;
	public WrapMode changeWrapMode;
	public float[] mColorDuration;
	public Color[] mColor;
	#endregion

	#region Scale Change
	public bool ScaleChangeFunction;
	public float ScaleChangeDuration = 1.0f;
	public Vector3 fromScale = Vector3.one;
	public Vector3 toScale = Vector3.one;
	#endregion

	#region Rotate Change
	public bool EularChangeFunction;
	public float EularChangeDuration = 1.0f;
	public Vector3 fromEurlarAngle = Vector3.zero;
	public Vector3 toEurlarAngle = Vector3.zero;
	#endregion

	private string[] mCollectColorPropertyNames;

	// Use this for initialization
	void Start()
	{
		mCollectColorPropertyNames = new string[] { "_MainColor", "_TintColor" };
		if (targetGameObject == null) {
			targetGameObject = this.gameObject;
		}
		mTargetTrans = targetGameObject.transform;
		// Reading Renderer.material gives this renderer its own material instance, so color
		// changes don't reach other objects sharing the asset.
		mTargetMaterial = targetGameObject.GetComponent<Renderer>().material;
		if (ColorAutoChange) {
			StartCoroutine(ChangeColorAuto());
		}
	}

	/// <summary>
	/// Each call starts fresh coroutines; calls that overlap run side by side, both writing the
	/// same property each frame.
	/// </summary>
	public void PlayEffct(bool pIsForward = true)
	{
		if (ColorChangeFunction) {
			StartCoroutine(ChangColor());
		}
		if (ScaleChangeFunction) {
			StartCoroutine(ChangeScale());
		}
		if (EularChangeFunction) {
			StartCoroutine(ChangeRotate());
		}
	}

	#region Change Color
	IEnumerator ChangColor()
	{		
		// normalTime climbs by 1/duration per second: with a duration of 0.5, colorValue is 2 and
		// normalTime reaches 0.5 after 0.25 s. A duration of 0 makes endTime equal Time.time, so
		// the loop never runs. Color.Lerp clamps t at 1.
		float endTime = Time.time + ColorChangeDuration;
		bool isChanging = endTime > Time.time;
		float normalTime = 0f;
		float colorValue = 1.0f / ColorChangeDuration;
		string colorPropertyName = GetColorPropertyNameId();
		if (colorPropertyName == string.Empty) {
			Debug.LogError("You must select a Shader which has a color property !");
			yield break;
		}
		while (isChanging)
		{
			normalTime += Time.deltaTime * colorValue;
			mTargetMaterial.SetColor(colorPropertyName, Color.Lerp(fromColor, toColor, normalTime));
			yield return new WaitForEndOfFrame();
			isChanging = endTime > Time.time;
		}
	}

	IEnumerator ChangeColorAuto()
	{
		// mColor needs at least one more entry than mColorDuration, since each segment blends
		// mColor[i] into mColor[i + 1].
		int mCurChangeIndex = 0;
		// init value
		if (mColorDuration.Length > 0) {
			ColorChangeDuration = mColorDuration[mCurChangeIndex];
			fromColor = mColor[mCurChangeIndex];
			toColor = mColor[mCurChangeIndex + 1];
		}

		float normalTime = 0f;
		float colorValue = 1.0f / ColorChangeDuration;
		string colorPropertyName = GetColorPropertyNameId();
		if (colorPropertyName == string.Empty) {
			Debug.LogError("You must select a Shader which has a color property !");
			yield break;
		}
		float dir = 1.0f;
		while (ColorAutoChange)
		{
			// Loop: when normalTime passes 1 it restarts at 0 and moves to the next segment,
			// wrapping the index to 0 after the last duration, then recomputes the rate from that
			// segment's duration.
			if (changeWrapMode == WrapMode.Loop) {
				normalTime += Time.deltaTime * colorValue * dir;
				if (normalTime > 1f) {
					normalTime = 0f;
					if (mColorDuration.Length > 0) {
						mCurChangeIndex++;
						if (mCurChangeIndex >= mColorDuration.Length) {
							mCurChangeIndex = 0;
						}
						fromColor = mColor[mCurChangeIndex];
						toColor = mColor[mCurChangeIndex + 1];
						ColorChangeDuration = mColorDuration[mCurChangeIndex];
					}
					colorValue = 1.0f / ColorChangeDuration;
				}
			} else if (changeWrapMode == WrapMode.PingPong) {
				// PingPong: dir flips at either end, so the first color pair blends back and forth
				// without changing segment. Any other wrap mode leaves normalTime at 0 and holds
				// fromColor.
				normalTime += Time.deltaTime * colorValue * dir;
				if (normalTime >= 1) {
					dir = -1.0f;
				} else if (normalTime <= 0) {
					dir = 1.0f;
				}
			}

			mTargetMaterial.SetColor(colorPropertyName, Color.Lerp(fromColor, toColor, normalTime));

			yield return new WaitForEndOfFrame();
		}

	}
	#endregion

	#region Change Scale
	IEnumerator ChangeScale()
	{
		float endTime = Time.time + ScaleChangeDuration;
		bool isChanging = endTime > Time.time;
		float normalTime = 0f;
		float colorValue = 1.0f / ScaleChangeDuration;

		while (isChanging)
		{
			normalTime += Time.deltaTime * colorValue;
			mTargetTrans.localScale = Vector3.Lerp(fromScale, toScale, normalTime);
			yield return new WaitForEndOfFrame();
			isChanging = endTime > Time.time;
		}
	}
	#endregion

	#region Change Eular Angle
	IEnumerator ChangeRotate()
	{
		float endTime = Time.time + EularChangeDuration;
		bool isChanging = endTime > Time.time;
		float normalTime = 0f;
		float colorValue = 1.0f / EularChangeDuration;

		while (isChanging)
		{
			normalTime += Time.deltaTime * colorValue;
			mTargetTrans.localEulerAngles = Vector3.Lerp(fromEurlarAngle, toEurlarAngle, normalTime);
			yield return new WaitForEndOfFrame();
			isChanging = endTime > Time.time;
		}
	}
	#endregion

	#region Material Color Property Name
	/// <summary>
	/// Checks each candidate in order and keeps the last match, so _TintColor wins when a material
	/// has both; returns an empty string when neither exists.
	/// </summary>
	private string GetColorPropertyNameId()
	{
		string temStr = string.Empty;
		foreach (string temPropertyName in mCollectColorPropertyNames)
		{
			if (mTargetMaterial.HasProperty(temPropertyName))
			{
				temStr = temPropertyName;
			}
		}
		return temStr;
	}
	#endregion
}
