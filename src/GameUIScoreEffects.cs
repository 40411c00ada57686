/*
 * Shows a score of up to three digits as digit sprites and pops them in with iTween. mFirstObj
 * always holds the leftmost digit; the number of active objects matches the number of digits.
 */
using UnityEngine;

public class GameUIScoreEffects : MonoBehaviour 
{
	
	public GameObject mFirstObj;
	public GameObject mSecondObj;
	public GameObject mThirdObj;	 
	
	void Start () 
	{	
	
	}
	
	void Update () 
	{	
	
	}
	
	public void showEffect()
	{
		gameObject.SetActive(true);
	}
	
	public void hideEffect()
	{
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// A score of zero or less hides the effect. Otherwise the ones digit always pops in. Higher
	/// digits pop too when every digit below them is zero, as after a carry: 40 pops both digits,
	/// while 300 pops all three.
	/// </summary>
	public void addScoreEffect(int pScore)
	{
		 if(pScore <= 0)
		{
			gameObject.SetActive(false);
			return;
		}		
		int newHundred = pScore / 100;
		int newTen = (pScore / 10) % 10;
		int newOne = pScore % 10;
		if(newHundred == 0 && newTen == 0)
		{
			mFirstObj.SetActive(true);
			mSecondObj.SetActive(false);
			mThirdObj.SetActive(false);
			mFirstObj.GetComponent<UISprite>().spriteName = newOne.ToString();
			// Scale is reset to one first because ScaleFrom animates from the given scale back to
			// the current one, so each pop grows from 2x down to normal size over 0.2 seconds.
			mFirstObj.transform.localScale = Vector3.one;
			iTween.ScaleFrom(mFirstObj, iTween.Hash("scale", Vector3.one*2,"time",0.2f , "easetype", iTween.EaseType.easeOutBack));
		}
		else if(newHundred == 0)
		{
			mFirstObj.SetActive(true);
			mSecondObj.SetActive(true);
			mThirdObj.SetActive(false);
			mFirstObj.GetComponent<UISprite>().spriteName = newTen.ToString();	
			mSecondObj.GetComponent<UISprite>().spriteName = newOne.ToString();			
			mFirstObj.transform.localScale = Vector3.one;
			mSecondObj.transform.localScale = Vector3.one;						
			iTween.ScaleFrom(mSecondObj, iTween.Hash("scale", Vector3.one*2,"time",0.2f , "easetype", iTween.EaseType.easeOutBack));
			if(newOne == 0)
			{
				iTween.ScaleFrom(mFirstObj, iTween.Hash("scale", Vector3.one*2,"time",0.2f , "easetype", iTween.EaseType.easeOutBack));
			}
		}
		else
		{
			mFirstObj.SetActive(true);
			mSecondObj.SetActive(true);
			mThirdObj.SetActive(true);
			mFirstObj.GetComponent<UISprite>().spriteName = newHundred.ToString();
			mSecondObj.GetComponent<UISprite>().spriteName = newTen.ToString();	
			mThirdObj.GetComponent<UISprite>().spriteName = newOne.ToString();					
			mFirstObj.transform.localScale = Vector3.one;
			mSecondObj.transform.localScale = Vector3.one;						
			mThirdObj.transform.localScale = Vector3.one;						
			iTween.ScaleFrom(mThirdObj, iTween.Hash("scale", Vector3.one*2,"time",0.2f , "easetype", iTween.EaseType.easeOutBack));
			if(newOne == 0)
			{
				iTween.ScaleFrom(mSecondObj, iTween.Hash("scale", Vector3.one*2,"time",0.2f , "easetype", iTween.EaseType.easeOutBack));
			}
			if(newTen == 0 && newOne == 0)
			{					
				iTween.ScaleFrom(mFirstObj, iTween.Hash("scale", Vector3.one*2,"time",0.2f , "easetype", iTween.EaseType.easeOutBack));
			}
		}
	}
}
