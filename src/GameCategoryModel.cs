/*
 * Immutable record of one scoring category read from the score config. It holds the scene the
 * category belongs to, the category name and the points it adds when worn.
 */
using System;

public class GameCategoryModel
{
	private String mSceneName;
	private String mCategoryName;
	private int mScore;

	public GameCategoryModel(String pSceneName, String pCategoryName, int pScore)
	{
		mSceneName = pSceneName;
		mCategoryName = pCategoryName;
		mScore = pScore;
	}

	public String SceneName
	{
		get
		{
			return mSceneName;
		}
	}

	public String CategoryName
	{
		get
		{
			return mCategoryName;
		}
	}

	public int Score
	{
		get
		{
			return mScore;
		}
	}
}
