/*
 * Scoring rule for a suit: the scene it belongs to, its name, the points it adds, and Limit. Limit
 * is the count of worn items of the suit needed before the points count.
 */
using System;

public class GameSuitModel
{
	protected String mSceneName;
	protected String mSuitName;
	protected int mScore;
	protected int mLimit;
	
	public GameSuitModel(String pSceneName, String pSuitName, int pScore, int pLimit)
	{
		mSceneName = pSceneName;
		mSuitName = pSuitName;
		mScore = pScore;
		mLimit = pLimit;
	}
	
	public String SceneName
	{
		get
		{
			return mSceneName;
		}
	}
	
	public String SuitName
	{
		get
		{
			return mSuitName;
		}
	}
	
	public int Score
	{
		get
		{
			return mScore;
		}
	}
	
	public int Limit
	{
		get
		{
			return mLimit;
		}
	}
}
