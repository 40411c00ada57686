/*
 * Lazily created singleton that loads category and suit scoring rules from an XML resource and
 * scores whatever the dress controller currently has on. SceneScore and TotalScore first drop
 * every scene entry that holds items. They then rebuild entries from the currently dressed
 * categories through setModelItem, and finally have each GameSceneScore compute its score from the
 * loaded dictionaries. Scene entries without items, created by setModelWithoutItem, survive the
 * rebuild and keep their fixed score. Init must run before any scoring, because it fills the
 * dictionaries and fetches the dress controller.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;
using RenreRia.DressOrganization;

public class GameScoreManager
{
	static private GameScoreManager mSharedInstance = null;
	/// <summary>
	/// This is a path for Resources.Load, so it names an asset under a Resources folder, without
	/// its extension.
	/// </summary>
	static private String ConfigFilePath = "scoreconfig";
	private TallenorDressController mDressController;

	/// <summary>
	/// Keyed by category_name; each value gives the scene and points of that category.
	/// </summary>
	private Dictionary<String, GameCategoryModel> mCategorys;
	private Dictionary<String, GameSuitModel> mSuits;
	/// <summary>
	/// Keyed by model item name; each value carries its suit's name, score and limit, so an item
	/// resolves straight to its suit.
	/// </summary>
	private Dictionary<String, GameSuitItemModel> mSuitItems;
	/// <summary>
	/// Keyed by scene. Scoring calls rebuild it, except for entries without items.
	/// </summary>
	private Dictionary<GameSceneNames, GameSceneScore> mSceneScores;

	public GameScoreManager() { }

	public static GameScoreManager SharedScore
	{
		get
		{
			if (mSharedInstance == null)
			{
				// Init runs right after construction, so callers of SharedScore receive an
				// instance whose config is already loaded.
				mSharedInstance = new GameScoreManager();
				mSharedInstance.Init();
			}
			return mSharedInstance;
		}
	}

	private void Init()
	{
		Debug.Log("Score manager init");
		// The dictionaries are created before loading because the loader adds into them.
		mCategorys = new Dictionary<String, GameCategoryModel>();
		mSuits = new Dictionary<String, GameSuitModel>();
		mSuitItems = new Dictionary<String, GameSuitItemModel>();
		mSceneScores = new Dictionary<GameSceneNames, GameSceneScore>();

		LoadScoreInfoDataFromXmlFile(ConfigFilePath);

		mDressController = TallenorDressController.SharedController;
	}

	private void LoadScoreInfoDataFromXmlFile(String pPath)
	{
		if (String.IsNullOrEmpty(pPath))
		{
			Debug.LogError("score config file path is empty");
		}
		Debug.Log("pPath: " + pPath);
		// Resources.Load returns null for a missing asset, so a missing config file throws a
		// NullReferenceException here.
		String tConfigString = Resources.Load(pPath).ToString();
		XmlDocument tDoc = new XmlDocument();
		tDoc.LoadXml(tConfigString);
		XmlElement tRootElement = null;
		tRootElement = tDoc.DocumentElement;

		//加载分类
		XmlNodeList tListCategoryNodes = null;
		// Each category element needs scene_name, category_name and score attributes. A missing
		// attribute throws on .Value, and a non-numeric score throws in int.Parse.
		tListCategoryNodes = tRootElement.SelectNodes("/score_config/categorys/category");
		foreach (XmlNode tCategoryNode in tListCategoryNodes)
		{
			String scene_name = tCategoryNode.Attributes["scene_name"].Value;
			String tCategoryName = tCategoryNode.Attributes["category_name"].Value;
			int tCategoryScore = int.Parse(tCategoryNode.Attributes["score"].Value);
			GameCategoryModel tCategoryModel = new GameCategoryModel(scene_name, tCategoryName, tCategoryScore);
			// Dictionary.Add throws on a repeated category_name, so category names must be unique
			// across the file.
			mCategorys.Add(tCategoryName, tCategoryModel);
		}
		//加载套装
		tListCategoryNodes = tRootElement.SelectNodes("/score_config/suits/suit");
		foreach (XmlNode tSuitNode in tListCategoryNodes)
		{
			String tSceneName = tSuitNode.Attributes["scene_name"].Value;
			String tSuitName = tSuitNode.Attributes["suit_name"].Value;
			int tSuitScore = int.Parse(tSuitNode.Attributes["score"].Value);
			int tSuitLimit = int.Parse(tSuitNode.Attributes["limit"].Value);
			GameSuitModel tSuitModel = new GameSuitModel(tSceneName, tSuitName, tSuitScore, tSuitLimit);
			// Suit names must be unique for the same reason, because Add throws on a repeat.
			mSuits.Add(tSuitName, tSuitModel);
			XmlNodeList tListItemNodes = null;
			tListItemNodes = tSuitNode.SelectNodes("item");
			foreach (XmlNode tItemNode in tListItemNodes)
			{
				String tItemName = tItemNode.Attributes["model_item"].Value;
				String tCategoryName = tItemNode.Attributes["category_name"].Value;
				// An item whose category is unknown is only logged; it is still stored below.
				if (!mCategorys.ContainsKey(tCategoryName))
				{
					Debug.LogError(tItemName + " has no appropriate category");
				}
				// Each item model copies the enclosing suit's scene, name, score and limit, and
				// adds its own item name.
				GameSuitItemModel tSuitItemModel = new GameSuitItemModel(tSceneName, tSuitName, tSuitScore, tSuitLimit, tItemName);
				if (mSuitItems.ContainsKey(tItemName))
				{
					Debug.LogError(tItemName);
				}
				// Assigning through the indexer means a repeated item name overwrites the earlier
				// entry after the log, rather than throwing.
				mSuitItems[tItemName] = tSuitItemModel;
			}
		}
	}

	public int SceneScore(GameSceneNames pGameSceneName)
	{
		//先去除本地修改存储的GameSceneScore，然后遍历一次场景重新添加
		List<GameSceneNames> tListSceneNamesNeedRemoveAll = new List<GameSceneNames>();
		// Keys are collected first and removed afterward, because removing from a Dictionary while
		// enumerating it throws.
		foreach (KeyValuePair<GameSceneNames, GameSceneScore> tSceneScore in mSceneScores)
		{
			if (tSceneScore.Value.hasItem)
			{
				tListSceneNamesNeedRemoveAll.Add(tSceneScore.Key);
			}
		}
		foreach (GameSceneNames tSceneNameToRemove in tListSceneNamesNeedRemoveAll)
		{
			mSceneScores.Remove(tSceneNameToRemove);
		}
		
		//以下从现有场景中取MrData，并将数据录入GameSceneScore里
		//先读取所有Models
		foreach (KeyValuePair <String, SkinnedMeshRenderer> tRendererData in mDressController.mDressedSytleItemLinkedRenderers)
		{
			// Each key of the dressed renderer map is a category name. Its current style item
			// data, when present, is routed by setModelItem to the scene that owns that category.
			String tCategory = tRendererData.Key;
			TallenorDressStyleCategoryItemData tStyleItemData = mDressController.CurrStyleItemData(tCategory);
			if (tStyleItemData != null)
			{
				setModelItem(tStyleItemData);
			}
		}

		// A scene with nothing dressed and no fixed score has no entry, so the call logs a warning
		// and returns 0.
		if (mSceneScores.ContainsKey(pGameSceneName))
		{
			return mSceneScores[pGameSceneName].GetSceneScore(mCategorys, mSuits, mSuitItems);
		}
		else
		{
			Debug.LogWarning("can't find " + pGameSceneName + " in ScoreManager");
		}
		
		return 0;
	}

	/// <summary>
	/// Performs the same rebuild as SceneScore, then sums GetSceneScore over every scene entry,
	/// fixed-score entries included.
	/// </summary>
	public int TotalScore()
	{
		//先去除本地修改存储的GameSceneScore，然后遍历一次场景重新添加
		List<GameSceneNames> tListSceneNamesNeedRemoveAll = new List<GameSceneNames>();
		foreach (KeyValuePair<GameSceneNames,GameSceneScore> tSceneScore in mSceneScores)
		{
			if (tSceneScore.Value.hasItem)
			{
				tListSceneNamesNeedRemoveAll.Add(tSceneScore.Key);
			}
		}
		foreach (GameSceneNames tSceneNameToRemove in tListSceneNamesNeedRemoveAll)
		{
			mSceneScores.Remove(tSceneNameToRemove);
		}
		
		//以下从现有场景中取MrData，并将数据录入GameSceneScore里
		//先读取所有Models
		foreach (KeyValuePair<String,SkinnedMeshRenderer> tRendererData in mDressController.mDressedSytleItemLinkedRenderers)
		{
			String tCategory = tRendererData.Key;
			TallenorDressStyleCategoryItemData tStyleItemData = mDressController.CurrStyleItemData(tCategory);
			if (tStyleItemData != null)
			{
				setModelItem(tStyleItemData);
			}
		}
		
		int tTotalScore = 0;
		foreach (GameSceneScore tSceneScore in mSceneScores.Values)
		{
			tTotalScore += tSceneScore.GetSceneScore(mCategorys, mSuits, mSuitItems);
		}
		return tTotalScore;
	}
	
	private bool setModelItem(TallenorDressStyleCategoryItemData pStyleCategoryItemData)
	{
		// The item reaches a scene only if its category is in mCategorys and that category's
		// scene_name maps to a scene. Otherwise false is returned and the item is skipped.
		String tCategoryName = pStyleCategoryItemData.StyleItemInfo.category;
		String tItemModelName = pStyleCategoryItemData.linkedModelItemInfo.name;
		GameSceneNames tSceneName = GameSceneNames.None;
		if (mCategorys.ContainsKey(tCategoryName))
		{
			tSceneName = StringToGameSceneNames(mCategorys[tCategoryName].SceneName);
		}
		
		if (tSceneName == GameSceneNames.None)
		{
			return false;
		}
		if (mSceneScores.ContainsKey(tSceneName))
		{
			// Both the category and the model item name are added; GameSceneScore ignores names it
			// already holds.
			mSceneScores[tSceneName].AddSceneCategory = tCategoryName;
			mSceneScores[tSceneName].AddSceneItem = tItemModelName;
		}
		else
		{
			GameSceneScore tSceneScore = new GameSceneScore(tSceneName);
			tSceneScore.AddSceneCategory = tCategoryName;
			tSceneScore.AddSceneItem = tItemModelName;
			mSceneScores.Add(tSceneName, tSceneScore);
		}

		return true;
	}
	/// <summary>
	/// 加分；pScore, 换成Int就好了。
	/// </summary>
	/// <param name="pSceneName"></param>
	/// <param name="pScore"></param>
	public void setModelWithoutItem(GameSceneNames pSceneName, int pScore)
	{
		// Stores a fixed score for a scene. It lasts only while the entry has no items, since
		// entries with items are dropped and rebuilt on the next SceneScore or TotalScore call.
		if (mSceneScores.ContainsKey(pSceneName))
		{
			mSceneScores[pSceneName].SceneScore = pScore;
		}
		else
		{
			GameSceneScore tSceneScore = new GameSceneScore(pSceneName, pScore);
			mSceneScores.Add(pSceneName, tSceneScore);
		}
	}
	
	private GameSceneNames StringToGameSceneNames(String pStringSceneName)
	{
		// The match against the config's scene_name strings is exact and case-sensitive. Any other
		// value, "DressUp" for example, gives None.
		if (pStringSceneName == "dressup")
		{
			return GameSceneNames.DressUp;
		}
		if (pStringSceneName == "makeup")
		{
			return GameSceneNames.MakeUp;
		}
		
		return GameSceneNames.None;
	}
}
