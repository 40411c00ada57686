/*
 * Stretches four shadow sprites and four line sprites across the screen once at start, in the
 * parent UIRoot's units, and places the lines so they split the area into thirds each way.
 */
using UnityEngine;

public class GamePhotoGrid : MonoBehaviour
{
	public UISprite mShadowLeft;
	public UISprite mShadowRight;
	public UISprite mShadowTop;
	public UISprite mShadowBottom;

	public UISprite mLineLeft;
	public UISprite mLineRight;
	public UISprite mLineTop;
	public UISprite mLineBottom;

	// Use this for initialization
	void Start ()
	{
		// Pixels become UI units by scaling with manualHeight / Screen.height, using integer math;
		// 1920x1080 with manualHeight 720 gives 1920*720/1080 = 1280.
		var _uiRoot = NGUITools.FindInParents<UIRoot>(gameObject);

		mShadowTop.width = Screen.width * _uiRoot.manualHeight / Screen.height;
		mShadowBottom.width = Screen.width * _uiRoot.manualHeight / Screen.height;

		// Screen.height cancels out, so the vertical span is exactly manualHeight.
		mShadowLeft.height = Screen.height * _uiRoot.manualHeight / Screen.height;
		mShadowRight.height = Screen.height * _uiRoot.manualHeight / Screen.height;

		mLineTop.width = Screen.width * _uiRoot.manualHeight / Screen.height;
		mLineBottom.width = Screen.width * _uiRoot.manualHeight / Screen.height;

		mLineLeft.height = Screen.height * _uiRoot.manualHeight / Screen.height;
		mLineRight.height = Screen.height * _uiRoot.manualHeight / Screen.height;

		var _linePos = mLineLeft.transform.localPosition;
		// Lines at ±1/6 of the span from the centre cut it into three equal parts; for 1280 that
		// is -213 after integer division.
		_linePos.x = - (Screen.width * _uiRoot.manualHeight / Screen.height) / 6;
		mLineLeft.transform.localPosition = _linePos;

		_linePos = mLineRight.transform.localPosition;
		_linePos.x = Screen.width * _uiRoot.manualHeight / Screen.height / 6;
		mLineRight.transform.localPosition = _linePos;

		_linePos = mLineTop.transform.localPosition;
		// The top line takes the negative offset and the bottom line the positive one, e.g. -120
		// and 120 for a height of 720.
		_linePos.y = - (Screen.height * _uiRoot.manualHeight / Screen.height) / 6;
		mLineTop.transform.localPosition = _linePos;

		_linePos = mLineBottom.transform.localPosition;
		_linePos.y = Screen.height * _uiRoot.manualHeight / Screen.height / 6;
		mLineBottom.transform.localPosition = _linePos;
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
