/*
 * Suit rule tied to one model item. It adds the item name to the suit's scene, name, score and
 * limit, so each item resolves to its suit.
 */
using System;

public class GameSuitItemModel : GameSuitModel
{
	private String mItemName;
	
	public GameSuitItemModel(String pSceneName, String pSuitName, int pScore, int pLimit, String pItemName) : base(pSceneName, pSuitName, pScore, pLimit)
	{
		mSceneName = pSceneName;
		mSuitName = pSuitName;
		mScore = pScore;
		mLimit = pLimit;
		mItemName = pItemName;
	}
	
	public String ItemName
	{
		get
		{
			return mItemName;
		}
	}
}
