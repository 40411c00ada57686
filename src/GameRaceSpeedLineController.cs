/*
 * Drives a scrolling speed-line effect. While mIsUvShouldChange is set, Update scrolls the
 * texture's X offset and eases the material color toward the chosen stored color; otherwise it
 * eases the offset back to 0 and the color toward mSpeedLineHideColor. Public setters switch the
 * mode, the speed and the target color.
 */
using UnityEngine;

public class GameRaceSpeedLineController : MonoBehaviour
{

	public bool mIsUvShouldChange;
	public float mUvChangeSpeed = 1;
	public Color mSpeedLineHideColor;
	public Color[] mStoredColrs;
	private	Color mCurShowColor;
	private	string[] mCollectColorPropertyNames;
	private	string mColorPropertyName;

	// Use this for initialization
	void Start()
	{
		mCollectColorPropertyNames = new string[] { "_MainColor", "_TintColor" };
		mColorPropertyName = GetColorPropertyNameId();
		// mStoredColrs must hold at least one color.
		mCurShowColor = mStoredColrs[0];
	}

	// Update is called once per frame
	void Update()
	{
		if (mIsUvShouldChange) {
			ChangeUv();
		} else {
			ClearUvAlpha();
		}
	}

	#region Change Speed Line UV
	public void StartOrStopUvChange(bool pIsChange)
	{
		mIsUvShouldChange = pIsChange;
	}

	public void SetUvChangeSpeed(float pValue)
	{
		mUvChangeSpeed = pValue;
	}

	public void SetCurUseColor(int pTempIndex)
	{
		mCurShowColor = mStoredColrs[pTempIndex];
		if (mColorPropertyName == string.Empty) {
			return;
		}
		// Snapping to the hide color makes the new color fade in from hidden over the following
		// frames.
		SetMaterialColor(mSpeedLineHideColor);
	}

	private void ChangeUv()
	{
		Vector2 offsetValue = this.GetComponent<Renderer>().material.mainTextureOffset;
		float offsetX = offsetValue.x;

		// Moves left mUvChangeSpeed units per second and wraps to 1 below 0; the Y offset is
		// always set to 0.
		offsetX = offsetX - (Time.deltaTime * mUvChangeSpeed);
		if (offsetX < 0) {
			offsetX = 1;
		}

		offsetValue = new Vector2(offsetX, 0);
		this.GetComponent<Renderer>().material.mainTextureOffset = offsetValue;
		// Moves a fraction deltaTime*10 of the remaining gap each frame, about 0.17 at 60 fps, so
		// the color eases in rather than arriving at a fixed time.
		SetMaterialColor(Color.Lerp(GetMaterialColor(), mCurShowColor, (Time.deltaTime * 10)));
	}

	private void ClearUvAlpha()
	{
		Vector2 offsetValue = this.GetComponent<Renderer>().material.mainTextureOffset;
		float offsetX = offsetValue.x;

		offsetX = Mathf.Lerp(offsetX, 0, Time.deltaTime * mUvChangeSpeed);
		offsetValue = new Vector2(offsetX, 0);
		this.GetComponent<Renderer>().material.mainTextureOffset = offsetValue;
		SetMaterialColor(Color.Lerp(GetMaterialColor(), mSpeedLineHideColor, (Time.deltaTime * mUvChangeSpeed * 10)));
	}
	#endregion

	#region Material Color Change
	private void SetMaterialColor(Color pTempColor)
	{
		if (mColorPropertyName == string.Empty) {
			return;
		}
		this.GetComponent<Renderer>().material.SetColor(mColorPropertyName, pTempColor);
	}

	private Color GetMaterialColor()
	{
		return this.GetComponent<Renderer>().material.GetColor(mColorPropertyName);
	}

	private string GetColorPropertyNameId()
	{
		string tempStr = string.Empty;
		foreach (string temPropertyName in mCollectColorPropertyNames)
		{
			if (this.GetComponent<Renderer>().material.HasProperty(temPropertyName))
			{
				tempStr = temPropertyName;
			}
		}
		return tempStr;
	}

	#endregion
}
