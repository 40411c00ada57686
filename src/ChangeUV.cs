/*
 * Scrolls the main texture offset along one axis, wrapping between 0 and 1, and pauses after a set
 * number of wraps. Update starts ChangeUv each frame while not paused; each call applies one step
 * before its first yield, and only a finished wrap count sets mUVPaused, which holds off new calls
 * for mUVPauseTime.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class ChangeUV : MonoBehaviour
{
	public enum Direction
	{
		Up,
		Down,
		Left,
		Right
	}
	private bool mUVPaused;
	public bool mIsShouldChangeUv = true;
	public int mUVNumber = 1;
	public float mUVTime = 1;
	public float mUVPauseTime;
	private float mSpeed;
	private int mCurNumber;
	public Direction mDirection;

	// Use this for initialization
	void Start ()
	{
		// Offset units per second, one unit being a full wrap: mUVNumber 2 over mUVTime 1 gives 2,
		// so both wraps finish in one second.
		mSpeed = 1.0f * mUVNumber / mUVTime;
		mCurNumber = mUVNumber;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(mIsShouldChangeUv && !mUVPaused)
		{
			StartCoroutine(ChangeUv());
		}
	}
	
	IEnumerator ChangeUv()
	{
		Vector2 offsetValue = this.GetComponent<Renderer>().material.mainTextureOffset;
		float offsetX = 0;
		float offsetY = 0;
		switch(mDirection)
		{
		case Direction.Up:
			offsetY = offsetValue.y - Time.deltaTime * mSpeed;
			if(offsetY < 0)
			{
				offsetY = 1;
				mCurNumber -= 1;
			}
			break;
		case Direction.Down:
			offsetY = offsetValue.y + Time.deltaTime * mSpeed;
			if(offsetY > 1)
			{
				offsetY = 0;
				mCurNumber -= 1;
			}
			break;
		case Direction.Left:
			offsetX = offsetValue.x - Time.deltaTime * mSpeed;
			if(offsetX < 0)
			{
				offsetX = 1;
				mCurNumber -= 1;
			}
			break;
		case Direction.Right:
			offsetX = offsetValue.x + Time.deltaTime * mSpeed;
			if(offsetX > 1)
			{
				offsetX = 0;
				mCurNumber -= 1;
			}
			break;
		}
		// The axis not in the chosen direction is written as 0.
		offsetValue = new Vector2(offsetX, offsetY);
		this.GetComponent<Renderer>().material.mainTextureOffset = offsetValue;
		if(mCurNumber <= 0)
		{
			mUVPaused = true;
			mCurNumber = mUVNumber;
		}
		
		if(mUVPaused)
		{
			yield return new WaitForSeconds(mUVPauseTime);
			mUVPaused = false;
		}
	}
}
