using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class ChangeTextures : MonoBehaviour
{
	public Texture2D[] mTextures;//texture array
	private float mCurTime;
	public float mPauseTime;//every pause time , change a textures
	public float mDelayTime;
	public string mTextureName;//what texture name to be change
	private int i;
	private bool mTexturePaused;
	
	void Start ()
	{
		mCurTime = Time.time;
	}

	void Update ()
	{
		if(!mTexturePaused)
		{
			mTexturePaused = true;
			StartCoroutine(ChangeTexture());
		}
	}
	
	IEnumerator ChangeTexture()
	{
		yield return new WaitForSeconds(mPauseTime);
		i++;
		if(i >= mTextures.Length)
		{
			i = 0;
		}
		this.GetComponent<Renderer>().material.SetTexture(mTextureName, mTextures[i]);
		if(mTexturePaused)
		{
			yield return new WaitForSeconds(mDelayTime);
			mTexturePaused = false;
		}
	}
}
