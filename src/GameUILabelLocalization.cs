/*
 * On Start, sets this object's UILabel text to the localized string for the key in mTextTitleStr.
 */
using UnityEngine;

public class GameUILabelLocalization : MonoBehaviour
{
	public string mTextTitleStr;
	private UILabel mLabel;

	void Start ()
	{
		mLabel = GetComponent<UILabel>();
		mLabel.text = Localization.Get(mTextTitleStr);
	}
	
	void Update ()
	{
	
	}
}
