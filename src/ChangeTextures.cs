/*
 * Cycles a renderer's texture property through mTextures: Update launches one coroutine at a time,
 * guarded by mTexturePaused, and each run waits mPauseTime, advances the index with wraparound,
 * applies the texture, then waits mDelayTime before clearing the flag so the next run can start.
 */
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
	private int mTextureIndex;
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
		mTextureIndex++;
		if(mTextureIndex >= mTextures.Length)
		{
			mTextureIndex = 0;
		}
		this.GetComponent<Renderer>().material.SetTexture(mTextureName, mTextures[mTextureIndex]);
		if(mTexturePaused)
		{
			yield return new WaitForSeconds(mDelayTime);
			mTexturePaused = false;
		}
	}
}
