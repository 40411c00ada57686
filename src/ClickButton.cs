using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class ClickButton : MonoBehaviour
{
	public GameObject mScorePerfect;
	public GameObject mScoreGood;
	public GameObject mScoreCool;
	public GameObject mScoreMiss;
	private int mOnceScore;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(Input.GetKeyDown(KeyCode.A))	//if you need play the effect when click the GUIObject 
		{
			StartCoroutine(showClickEffects());
		}
	}
	
	IEnumerator showClickEffects()
	{
		// The int Random.Range excludes its maximum, so this yields 0 to 3: 3 perfect, 2 cool, 1
		// good, 0 miss. Every result plays the same clip name.
		mOnceScore = Random.Range(0,4);//if use dorer effect , use this test score
		if(mOnceScore == 3)
		{
			mScorePerfect.SetActive(true);
			mScorePerfect.GetComponent<Animation>().Play("Dance_UI_Cool_Effect");
		}
		else if(mOnceScore == 2)
		{
			mScoreCool.SetActive(true);
			mScoreCool.GetComponent<Animation>().Play("Dance_UI_Cool_Effect");
		}
		else if(mOnceScore == 1)
		{
			mScoreGood.SetActive(true);
			mScoreGood.GetComponent<Animation>().Play("Dance_UI_Cool_Effect");
		}
		else
		{
			mScoreMiss.SetActive(true);
			mScoreMiss.GetComponent<Animation>().Play("Dance_UI_Cool_Effect");
		}
		ParticleSystem[] particleArray = this.GetComponentsInChildren<ParticleSystem>();
		foreach(ParticleSystem p in particleArray)//play all particlesystems
		{
			p.Play();
		}
		// Each run hides all four objects, so an earlier run ending also hides the object shown by
		// a later key press.
		yield return new WaitForSeconds(1f);//delay some time to hide the ui effect
		mScorePerfect.SetActive(false);
		mScoreCool.SetActive(false);
		mScoreGood.SetActive(false);
		mScoreMiss.SetActive(false);
	}
}
