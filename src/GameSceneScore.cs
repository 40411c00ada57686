/*
 * Collects, for one scene, the distinct categories and model items being worn and turns them into
 * a score. Each known category adds its points, and items grouped by suit add the suit's points
 * once enough of that suit is present. GameScoreManager feeds names in through the add-only
 * setters and then calls GetSceneScore with its config dictionaries. A scene with neither
 * categories nor items keeps the fixed score given at construction or through SceneScore.
 */
using System;
using System.Collections.Generic;

public class GameSceneScore
{
	private GameSceneNames mSceneName;
	private int mSceneScore;
	
	private List<String> mSceneCategory;
	private List<String> mSceneItem;
	/// <summary>
	/// 为了计算出珠宝，所以添加这个。
	/// </summary>
	private List<GameSuitNum> mSuitNum;
	
	public GameSceneScore(GameSceneNames pSceneName, int pSceneScore = 0)
	{
		mSceneName = pSceneName;
		mSceneScore = pSceneScore;
		
		mSceneCategory = new List<String>();
		mSceneItem = new List<String>();
		mSuitNum = new List<GameSuitNum>();
	}
	
	/// <summary>
	/// This set-only property works as an add. A name already in the list is ignored, so repeated
	/// calls leave a single entry.
	/// </summary>
	public String AddSceneCategory
	{
		set
		{
			if (!mSceneCategory.Contains(value))
			{
				mSceneCategory.Add(value);
			}
		}
	}
	
	public String AddSceneItem
	{
		set
		{
			if (!mSceneItem.Contains(value))
			{
				mSceneItem.Add(value);
			}
		}
	}
	//计算分数
	public int GetSceneScore(Dictionary<String, GameCategoryModel> pCategorys, Dictionary<String, GameSuitModel> pSuits, Dictionary<String, GameSuitItemModel> pSuitItems)
	{
		// Only item-less, category-less scenes take this branch, and they return the stored fixed
		// score unchanged.
		if (mSceneCategory.Count == 0 && mSceneItem.Count == 0)
		{//这个Scene没有分数
			return mSceneScore;
		}
		mSceneScore = 0;//有分数了，把计算好的减去
						//先计算单个的分数
		foreach (String tCategory in mSceneCategory)
		{
			if (pCategorys.ContainsKey(tCategory))
			{
				mSceneScore += pCategorys[tCategory].Score;
			}
		}
		foreach (String tModelItem in mSceneItem)
		{
			//先要把成套装备拼起来，看是否达到限制装备个数，达到的话添加分数
			//先归类
			if (pSuitItems.ContainsKey(tModelItem))
			{
				// tCountName stays zero when no entry exists for this item's suit. A new entry
				// then starts at count 1 and holds this item's model, which carries the suit's
				// Limit and Score.
				int tCountName = 0;
				foreach (GameSuitNum tSuitNum in mSuitNum)
				{
					if (tSuitNum.name == pSuitItems[tModelItem].SuitName)
					{//有，加一
						tSuitNum.count += 1;
						tCountName++;
					}
				}
				if (tCountName == 0)
				{
					mSuitNum.Add(new GameSuitNum(pSuitItems[tModelItem].SuitName, pSuitItems[tModelItem]));
				}
				
			}
		}
		//把珠宝计算进去
		foreach(GameSuitNum tSuitNum in mSuitNum)
		{
			// On a fresh instance with two items of one suit whose Limit is 2, the count goes 1
			// then 2. Since 2 >= 2, the suit's Score is added once.
			if (tSuitNum.count >= tSuitNum.model.Limit)
			{
				mSceneScore += tSuitNum.model.Score;
			}
		}
		return mSceneScore;
	}

	public GameSceneNames SceneName
	{
		get
		{
			return mSceneName;
		}
	}

	public int SceneScore
	{
		set
		{
			mSceneScore = value;
		}
	}
	
	public bool hasItem
	{
		get
		{
			return mSceneItem.Count > 0;
		}
	}
}

/// <summary>
/// 暂时使用这个计算珠宝的
/// </summary>
public class GameSuitNum
{
	public String name;
	public GameSuitModel model;
	public int count;

	public GameSuitNum(String pName, GameSuitModel pModel)
	{
		name = pName;
		model = pModel;
		count = 1;
	}
}
