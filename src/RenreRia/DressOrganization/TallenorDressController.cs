/*
 * Dresses a character model with style items and skins, and keeps one shared instance alive across
 * scenes. Preparation is a state machine that Update polls. PrepareDressDatas waits on the asset
 * manager's load steps. SetDressCharacter then binds one character's dictionaries into the working
 * fields, and PrepareBasicDress waits until basic and queued items are loaded. Callers queue
 * changes with the Prepare methods and apply them with UpdateStyleItems or UpdateDressSkin, which
 * settle slot conflicts, build or destroy skinned meshes, layer additional items' material
 * properties onto a main item's renderer and release bundle uses. SetDressCharacter needs
 * DataReady first, because the character map is created on that transition.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using RenreRia.GlobalCommon;

namespace RenreRia.DressOrganization
{
	/// <summary>
	/// Holds the dressing state of whichever character is bound. Most per-character fields are
	/// references into that character's DressCharacterData entry, so edits made through them land
	/// in the entry itself.
	/// </summary>
	[AddComponentMenu("RenreRia/Dress Organization/Dress Controller")]
	public class TallenorDressController : MonoBehaviour 
	{
		#region Inner Class
		/// <summary>
		/// PrepareDressDatas enters DataPrepare and PrepareBasicDress enters ModelPrepare. Only
		/// Update moves DataPrepare to DataReady and ModelPrepare to AllReady, once every step of
		/// the stage reports full progress.
		/// </summary>
		private enum DressPrepareStatus
		{
			Non,
			DataPrepare,
			DataReady,
			ModelPrepare,
			AllReady
		}
		#endregion
		
		#region Static Members
		/// <summary>
		/// Awake keeps the first controller created and destroys the component of any later one.
		/// </summary>
		private static TallenorDressController mSharedController = null;
		#endregion
		
		#region Members
		private DressPrepareStatus mCurrPrepareStatus = DressPrepareStatus.Non;
		/// <summary>
		/// Index into the current stage's step list. AllStepsPrepareIsReadyForStatus advances it by
		/// at most one per call and resets it to 0 when the stage ends.
		/// </summary>
		private int mCurrPrepareStep = 0;
		/// <summary>
		/// Completed step weight plus the running step's progress times its weight. For example,
		/// 0.2 done plus a step at 0.5 with weight 0.1 gives 0.25.
		/// </summary>
		private float mPrepareTotalProgress = 0f;
		/// <summary>
		/// PrepareDressDatas zeroes this but PrepareBasicDress does not. After the five 0.1 data
		/// steps it holds 0.5, and the 0.5 model step carries it to 1.
		/// </summary>
		private float mReadyStepProgress = 0f;
		/// <summary>
		/// Ordered steps per stage, each with a weight and a progress getter, built once in Awake.
		/// A stage absent from this map counts as ready at once.
		/// </summary>
		private Dictionary<DressPrepareStatus, List<DressStepProgressData>> mStatusStepProgressDatas = null;
		
		/// <summary>
		/// Read by the step delegates and fetched again in PrepareDressDatas.
		/// </summary>
		private TallenorDressAssetManager mAssetManager = null;

		/// <summary>
		/// Null until SetDressCharacter runs, and null again after the bound character is cleaned.
		/// </summary>
		private Transform mCharacterTrans = null;
		private TallenorRoleIdleAnimationPlayer mCharacterAnimPlayer = null;
		
		/// <summary>
		/// Instantiated under an item's mesh by DressShowDressedEffect; while it is null no dressed
		/// effect is shown.
		/// </summary>
		public GameObject DressLightEffectObjectPrefab;
		/// <summary>
		/// Handed to each new DressCharacterData entry to create that character's shadow.
		/// </summary>
		public GameObject CharacterShadowObjectPrefab;
		/// <summary>
		/// Taken from the bound character's entry; UpdateStyleItems switches its renderer on.
		/// </summary>
		private TallenorSceneObjectShadow mCharacterShadow = null;
		
		/// <summary>
		/// Set through MainCharacterSuitEffect and played when a complete suit is worn.
		/// </summary>
		private ParticleSystem mCharacterSuitEffect = null;
		/// <summary>
		/// Generation counter for DressShowSuitEffect. Each play increments it, and a delayed stop
		/// runs only if the value is unchanged since that play. The value -1 marks the effect as
		/// stopped.
		/// </summary>
		private int mCharacterSuitEffectId = 0;
		
		
		/// <summary>
		/// Basic items, set when data preparation ends. They count toward model-load progress, and
		/// CheckCompatibilityForWillAddedStyleItems puts them back on to fill free slots.
		/// </summary>
		private Dictionary<string, TallenorDressStyleCategoryItemData> mInitStyleItemDatas = null;
		/// <summary>
		/// Items now worn, keyed by item name. RemoveStyleItems, AddStyleItems and
		/// RemoveUnusedAdditionalStyleItems are what change it.
		/// </summary>
		private Dictionary<string, TallenorDressStyleCategoryItemData> mCurrStyleItemDatas = null;
		/// <summary>
		/// UpdateStyleItems consumes and clears this queue. Keys are unique, so the first data
		/// queued under a name stays.
		/// </summary>
		private Dictionary<string, TallenorDressStyleCategoryItemData> mWillAddedStyleItemDatas = null;
		/// <summary>
		/// Every key here must also be in mCurrStyleItemDatas, because RemoveStyleItems indexes
		/// that map directly.
		/// </summary>
		private Dictionary<string, TallenorDressStyleCategoryItemData> mWillRemovedStyleItemDatas = null;

		/// <summary>
		/// Its name selects the skin-specific material properties, and it tracks which style items
		/// use it.
		/// </summary>
		private TallenorDressSkinCategoryItemData mCurrSkinItemData = null;
		/// <summary>
		/// PrepareSwitchSkin sets this; UpdateDressSkin makes it current and then clears it.
		/// </summary>
		private TallenorDressSkinCategoryItemData mWillSwitchedSkinItemData = null;
		/// <summary>
		/// Worn items that contain the queued skin. UpdateDressSkin rebuilds materials only for
		/// these.
		/// </summary>
		private Dictionary<string, TallenorDressStyleCategoryItemData> mWillSwitchedSkinStyleItemDatas = null;
		/// <summary>
		/// A main item maps to its own instantiated mesh. An additional item maps to the renderer
		/// of the main item it is layered on, so several keys can share one renderer.
		/// </summary>
		public Dictionary<string, SkinnedMeshRenderer> mDressedSytleItemLinkedRenderers = null;
		
		/// <summary>
		/// Keyed by shader name + "_" + main asset name. OneContent is the main item's key, and
		/// NContents are the keys of additional items whose properties sit on that main item's
		/// material.
		/// </summary>
		private Dictionary<string, TallenorOneToNObjectHolder<string>> mCurrMainAdditionalItemMaps = null;

		/// <summary>
		/// Last lossy scale seen on the character; Update recomputes item offsets whenever it
		/// changes.
		/// </summary>
		private Vector3 mCurrentScale;
		#endregion
		
		#region MonoBehaviour
		/// <summary>
		/// The first instance registers itself, survives scene loads, fetches the asset manager and
		/// builds the step table that Update relies on.
		/// </summary>
		void Awake()
		{
			if (mSharedController != null)
			{
				// Destroys only this component, not its GameObject.
				Destroy(this);
				return;
			}
			
			DontDestroyOnLoad(this);
			mSharedController = this;
			
			mAssetManager = TallenorDressAssetManager.SharedManager;
			
			InitStatusStepPrograssDatas();
		}

		/// <summary>
		/// Polls the current stage every frame. Non and DataReady do nothing here.
		/// </summary>
		void Update()
		{
			switch (mCurrPrepareStatus)
			{
				case DressPrepareStatus.DataPrepare:
				{
					// The stage waits until asset data is initialized before any step getter is
					// read.
					if (!mAssetManager.AllAssetDataInited) break;
					
					if (!AllStepsPrepareIsReadyForStatus(mCurrPrepareStatus)) break;
					
					// Reached once, on the call where the last of the five load steps is found
					// complete.
					mAssetManager.CreatePackDataRelationships();
					
					mInitStyleItemDatas = mAssetManager.DressRandomInitStyleItemDatas;
					
					// The character map is created here, so SetDressCharacter and
					// CleanDressCharacter must not run before DataReady. A later data stage
					// replaces the map and drops every stored character.
					mDressCharacterDatas = new Dictionary<Transform, DressCharacterData>();
					
					Debug.Log(Time.frameCount + "- TallenorDressMainController: Basic Data is Ready.");
					mCurrPrepareStatus = DressPrepareStatus.DataReady;
				}
				break;
				
				case DressPrepareStatus.ModelPrepare:
				{
					if (!AllStepsPrepareIsReadyForStatus(mCurrPrepareStatus)) break;
					
					Debug.Log(Time.frameCount + "- TallenorDressMainController: Basic Model is Ready.");

					// Pinned to exactly 1, since a float sum of the step weights may land slightly
					// off.
					mReadyStepProgress = 1;
					mPrepareTotalProgress = 1;
					mCurrPrepareStatus = DressPrepareStatus.AllReady;
					mCurrPrepareStep = 0;
				}
				break;
				
				case DressPrepareStatus.AllReady:
				{
					// Only the x component is passed on. A change in y or z alone still triggers
					// this pass, but offsets are scaled by x.
					if (mCharacterTrans != null && mCurrentScale != mCharacterTrans.lossyScale)
					{
						mCurrentScale = mCharacterTrans.lossyScale;
						foreach(KeyValuePair<string, TallenorDressStyleCategoryItemData> pair in mCurrStyleItemDatas)
						{
							TallenorDressStyleCategoryItemData itemData = pair.Value;
							DressUpdateItemPositionOffset(itemData, mCurrentScale.x);
						}
					}
				}
				break;
			}
		}
		#endregion
		
		
		#region Public
		public static TallenorDressController SharedController
		{
			get { return mSharedController; }
		}
		#endregion
		
		#region Private


		private Dictionary<Transform, DressCharacterData> mDressCharacterDatas = null;
		/// <summary>
		/// Binds a character. The outgoing character's two skin references are written back,
		/// because the fields are replaced wholesale. Its dictionaries need no write-back, since
		/// the fields and the entry share the same instances. The target's entry is then loaded, or
		/// created when new. A null transform changes nothing.
		/// </summary>
		public void SetDressCharacter(Transform pCharacterTrans, string pRootBoneName)
		{
			if (pCharacterTrans == null) return;
			
			if (mCharacterTrans != null)
			{
				// A missing entry makes this indexer throw, which is why CleanDressCharacter nulls
				// mCharacterTrans before rebinding.
				DressCharacterData oldData = mDressCharacterDatas[mCharacterTrans];
				oldData.willSwitchedSkinItemData = mWillSwitchedSkinItemData;
				oldData.currSkinItemData = mCurrSkinItemData;
				
				mCharacterAnimPlayer = null;
				mCharacterShadow = null;
				mCurrStyleItemDatas = null;
				mCurrMainAdditionalItemMaps = null;
				mCurrSkinItemData = null;
				mWillAddedStyleItemDatas = null;
				mWillRemovedStyleItemDatas = null;
				mWillSwitchedSkinItemData = null;
				mWillSwitchedSkinStyleItemDatas = null;
				mDressedSytleItemLinkedRenderers = null;
			}
			
			mCharacterTrans = pCharacterTrans;

			DressCharacterData data;
			if (mDressCharacterDatas.ContainsKey(mCharacterTrans))
			{
				data = mDressCharacterDatas[mCharacterTrans];
			}
			else
			{
				// pRootBoneName is used only when the entry is new; an existing entry keeps what
				// it was created with.
				data = new DressCharacterData(mCharacterTrans, pRootBoneName, CharacterShadowObjectPrefab);
				mDressCharacterDatas.Add(mCharacterTrans, data);
			}
			
			mCharacterAnimPlayer = data.characterAnimPlayer;
			mCharacterShadow = data.characterShadow;
			mCurrStyleItemDatas = data.currStyleItemDatas;
			mCurrMainAdditionalItemMaps = data.currMainAdditionalItemMaps;
			mCurrSkinItemData = data.currSkinItemData;
			mWillAddedStyleItemDatas = data.willAddedStyleItemDatas;
			mWillRemovedStyleItemDatas = data.willRemovedStyleItemDatas;
			mWillSwitchedSkinItemData = data.willSwitchedSkinItemData;
			mWillSwitchedSkinStyleItemDatas = data.willSwitchedSkinStyleItemDatas;
			mDressedSytleItemLinkedRenderers = data.dressedSytleItemLinkedRenderers;

			// Starting from the current scale keeps Update from recomputing offsets right after a
			// switch.
			mCurrentScale = mCharacterTrans.lossyScale;
		}

		/// <summary>
		/// Takes every item off a stored character and forgets it. It then rebinds the character
		/// that was current before, or leaves none bound if that was the one cleaned. Null or
		/// unknown transforms are ignored.
		/// </summary>
		public void CleanDressCharacter(Transform pCharacterTrans)
		{
			if (pCharacterTrans == null) return;
			if (!mDressCharacterDatas.ContainsKey(pCharacterTrans)) return;

			Transform currTrans = mCharacterTrans;

			// Binding the target routes the removal below through its own dictionaries and
			// renderers.
			SetDressCharacter(pCharacterTrans, null);

			foreach (KeyValuePair<string, TallenorDressStyleCategoryItemData> pair in mCurrStyleItemDatas)
			{
				mWillRemovedStyleItemDatas.Add(pair.Key, pair.Value);
			}
			// No effects, no animation update and no basic refill, so the character ends up bare.
			UpdateStyleItems(false, false, false);

			mDressCharacterDatas.Remove(pCharacterTrans);
			mCurrStyleItemDatas = null;
			mCurrMainAdditionalItemMaps = null;
			mCurrSkinItemData = null;

			if (mCharacterShadow != null)
			{
				Destroy(mCharacterShadow.gameObject);
				mCharacterShadow = null;
			}
			
			if (mCharacterAnimPlayer != null)
			{
				Destroy(mCharacterAnimPlayer);
				mCharacterAnimPlayer = null;
			}

			// Cleared so the next SetDressCharacter skips writing back into the entry removed
			// above.
			mCharacterTrans = null;

			// When the cleaned character was current, null is passed, so SetDressCharacter returns
			// at once and the working fields stay null.
			SetDressCharacter(currTrans != pCharacterTrans ? currTrans : null, null);
		}
		
		/// <summary>
		/// Replaces the suit particle system and restarts the generation counter used by
		/// DressShowSuitEffect.
		/// </summary>
		public ParticleSystem MainCharacterSuitEffect
		{
			set
			{
				mCharacterSuitEffect = value;
				mCharacterSuitEffectId = -1;
			}
		}
		
		/// <summary>
		/// When true, dressed and suit effects play without their AudioSource.
		/// </summary>
		public bool DressSoundEffectDisabled { get; set; }
		
		/// <summary>
		/// Starts the data stage from zero progress. If the asset manager has not initialized its
		/// data, it only logs an error and leaves the stage unchanged.
		/// </summary>
		public void PrepareDressDatas()
		{
			mAssetManager = TallenorDressAssetManager.SharedManager;
			
			if (!mAssetManager.AllAssetDataInited)
			{
				Debug.LogError("TallenorDressMainController->PrepareBasicDress: asset data not inited !!!");
				return;
			}
			
			mPrepareTotalProgress = 0;
			mReadyStepProgress = 0;
			mCurrPrepareStatus = DressPrepareStatus.DataPrepare;
			mCurrPrepareStep = 0;
		}
		
		/// <summary>
		/// Starts the model stage, which waits until basic and queued items are loaded for the
		/// current skin. It needs a bound character and keeps the progress built up by the data
		/// stage.
		/// </summary>
		public void PrepareBasicDress()
		{
			if (mCharacterTrans == null)
			{
				Debug.LogError("TallenorDressMainController->PrepareBasicDress: main character not be set !");
				return;
			}
			mCurrPrepareStatus = DressPrepareStatus.ModelPrepare;
			mCurrPrepareStep = 0;
		}
		
		/// <summary>
		/// Five data steps of weight 0.1 read asset manager progress, and one model step of weight
		/// 0.5 reads AllWillAddedStyleItemsProgress. The delegates read live values on every call,
		/// so progress is polled rather than stored.
		/// </summary>
		private void InitStatusStepPrograssDatas()
		{
			mStatusStepProgressDatas = new Dictionary<DressPrepareStatus, List<DressStepProgressData>>();
			List<DressStepProgressData> stepDatas = new List<DressStepProgressData>();
			stepDatas.Add(new DressStepProgressData(0.1f, delegate {
									return mAssetManager.GlobalDataProgress;
								}));
			stepDatas.Add(new DressStepProgressData(0.1f, delegate {
									return mAssetManager.StylePackDatasProgress;
								}));
			stepDatas.Add(new DressStepProgressData(0.1f, delegate {
									return mAssetManager.SkinPackDatasProgress;
								}));
			stepDatas.Add(new DressStepProgressData(0.1f, delegate {
									return mAssetManager.SlotPackDatasProgress;
								}));
			stepDatas.Add(new DressStepProgressData(0.1f, delegate {
									return mAssetManager.ModelPackDatasProgress;
								}));
			
			mStatusStepProgressDatas.Add(DressPrepareStatus.DataPrepare, stepDatas);
			
			stepDatas = new List<DressStepProgressData>();
			// This getter reads mCurrSkinItemData, so a character with a skin must be bound before
			// the model stage starts.
			stepDatas.Add(new DressStepProgressData(0.5f, delegate {
									return AllWillAddedStyleItemsProgress;
								}));
			mStatusStepProgressDatas.Add(DressPrepareStatus.ModelPrepare, stepDatas);
		}
		
		/// <summary>
		/// Reads the current step's progress and refreshes the total. A finished step adds its
		/// weight, advances the index and still returns false, so each step costs one call. True
		/// comes on the call that finds the last step complete, and that call also resets the
		/// index. For example, five data steps already at 1 give false four times and true on the
		/// fifth call.
		/// </summary>
		private bool AllStepsPrepareIsReadyForStatus(DressPrepareStatus pStatus)
		{
			if (!mStatusStepProgressDatas.ContainsKey(pStatus)) return true;
			
			List<DressStepProgressData> stepDatas = mStatusStepProgressDatas[pStatus];
			if (stepDatas.Count <= 0) return true;
			
			
			DressStepProgressData stepData = stepDatas[mCurrPrepareStep];
			float currStepProgress = stepData.StepProgress;
			mPrepareTotalProgress = mReadyStepProgress + currStepProgress * stepData.StepProportion;
			// A partial step leaves mReadyStepProgress as it is, so the total is recomputed from
			// it on every call.
			if (currStepProgress < 1) return false;
			
			mReadyStepProgress += stepData.StepProportion;
			
			if (mCurrPrepareStep < stepDatas.Count - 1)
			{
				mCurrPrepareStep++;
				return false;
			}

			mCurrPrepareStep = 0;
			
			return true;
		}
		#endregion
		
		#region - Public
		public float BasicDressPrepareTotalProgress
		{
			get { return mPrepareTotalProgress; }
		}
		
		/// <summary>
		/// True only while in DataReady; it turns false once PrepareBasicDress moves to
		/// ModelPrepare.
		/// </summary>
		public bool AllsDressDataPrepareIsReady
		{
			get { return mCurrPrepareStatus == DressPrepareStatus.DataReady; }
		}
		
		public bool AllBasicDressPrepareIsReady
		{
			get { return mCurrPrepareStatus == DressPrepareStatus.AllReady; }
		}
		#endregion
		
		#region - Public
		public bool StyleItemIsDressed(string pName)
		{
			return mCurrStyleItemDatas.ContainsKey(pName);
		}
		
		/// <summary>
		/// Takes effect on the next UpdateStyleItems; a name already queued keeps its first data.
		/// </summary>
		public void PrepareAddStyleItem(string pName, TallenorDressStyleCategoryItemData pData)
		{
			if (!mWillAddedStyleItemDatas.ContainsKey(pName))
			{
				mWillAddedStyleItemDatas.Add(pName, pData);
			}
		}
		
		/// <summary>
		/// Names that are not queued are ignored.
		/// </summary>
		public void removePrepareAddStyleItem(string pName)
		{
			if (mWillAddedStyleItemDatas.ContainsKey(pName))
            {
                mWillAddedStyleItemDatas.Remove(pName);
            }
        }
		
		public void PrepareRemoveStyleItem(string pName, TallenorDressStyleCategoryItemData pData)
		{
			if (!mWillRemovedStyleItemDatas.ContainsKey(pName))
			{
				mWillRemovedStyleItemDatas.Add(pName, pData);
			}
		}
		
		/// <summary>
		/// Queues every worn item whose category is listed by the UI category. A null UI category
		/// or an empty list queues nothing.
		/// </summary>
		public void PrepareRemoveStyleItemsByUICategory(TallenorUIDressCategoryData pUICategoryData)
		{
			if (pUICategoryData == null) return;
			if (pUICategoryData.Categories == null || pUICategoryData.Categories.Length <= 0) return;
			HashSet<string> uiCategories = new HashSet<string>(pUICategoryData.Categories);
			
			foreach (KeyValuePair<string, TallenorDressStyleCategoryItemData> pair in mCurrStyleItemDatas)
			{
				if (uiCategories.Contains(pair.Value.StyleItemInfo.category))
				{
					PrepareRemoveStyleItem(pair.Key, pair.Value);
				}
			}
		}
		
		/// <summary>
		/// Compares by name only and needs a current skin.
		/// </summary>
		public bool StyleItemIsSkinned(string pSkinName)
		{
			return mCurrSkinItemData.SkinItemInfo.name == pSkinName;
		}
		
		/// <summary>
		/// Queues a skin switch and collects the worn items that contain that skin. Passing null
		/// empties the collection.
		/// </summary>
		public void PrepareSwitchSkin(TallenorDressSkinCategoryItemData pData)
		{
			mWillSwitchedSkinItemData = pData;
			mWillSwitchedSkinStyleItemDatas.Clear();
			
			if (mWillSwitchedSkinItemData != null)
			{
				string skinName = mWillSwitchedSkinItemData.SkinItemInfo.name;
				foreach (KeyValuePair<string, TallenorDressStyleCategoryItemData> pair in mCurrStyleItemDatas)
				{
					if (pair.Value.ContainSkin(skinName))
					{
						mWillSwitchedSkinStyleItemDatas.Add(pair.Key, pair.Value);
					}
				}
			}
		}
		#endregion
		
		#region - Public
		
		/// <summary>
		/// Builds a random outfit, picking at most one item per category of each shown style UI
		/// category. Every worn item is then queued for removal, unless it was picked again, in
		/// which case its add is dropped. With pRandAll false, items whose model pack is locked are
		/// left out of the draw.
		/// </summary>
		public void PrepareRandomStyleItems(bool pRandAll)
		{
			//prepare new add and remove
			Dictionary<string, TallenorUIDressCategoryData> uiCategoryDatas = mAssetManager.DressUICategoryDatas;
			foreach (TallenorUIDressCategoryData uiData in uiCategoryDatas.Values)
			{
				if (!(uiData is TallenorUIDressStyleCategoryData)) continue;
				if (!uiData.ShouldShowInPanel) continue;
				
				string[] categoris = uiData.Categories;
                if (categoris == null || categoris.Length <= 0) continue;

				foreach (string category in categoris)
				{
					TallenorDressStyleCategoryItemPackData categoryData = mAssetManager.StyleCategoryData(category);
					if (categoryData == null) continue;
					
					// A category is skipped when its optionalProbability is positive and at least
					// Random.value. A value of 0.3 skips it about 30% of the time, and 0 never
					// skips.
					if (categoryData.Info.optionalProbability > 0 && categoryData.Info.optionalProbability >= UnityEngine.Random.value) continue;
					
					Dictionary<string, TallenorDressIconCategoryItemData> items = categoryData.ItemDatas;
					if (items == null || items.Count <= 0) continue;
					
					List<string> itemNames = new List<string>(items.Count);
					
					foreach (KeyValuePair<string, TallenorDressIconCategoryItemData> itemPair in items)
					{
						TallenorDressStyleCategoryItemData itemData = (TallenorDressStyleCategoryItemData)itemPair.Value;
						if (!pRandAll)
						{
							if (mAssetManager.DressModelPackIsLocked(itemData.StyleItemInfo.modelPack)) continue;
						}
						
						itemNames.Add(itemPair.Key);
					}
					
					if (itemNames.Count <= 0) continue;
					
					// Uniform pick: with four eligible names, Random.Range(0, 4) returns 0 to 3.
					string nextName = itemNames[UnityEngine.Random.Range(0, itemNames.Count)];
					TallenorDressStyleCategoryItemData nextData = (TallenorDressStyleCategoryItemData)items[nextName];
					
					// A picked item loses its new-unlock mark in the pack data and on its UI icon.
					mAssetManager.DressStylePackCancelNewUnlockFlag(nextData.linkedIconPackBundleData.IconPackInfo as TallenorDressStylePackInfo, nextData.StyleItemInfo.id);
					if (nextData.linkedUiIconItem != null) nextData.linkedUiIconItem.IsNew = false;
					
					PrepareAddStyleItem(nextName, nextData);
				}
			}
			//prepare new remove
			foreach (KeyValuePair<string, TallenorDressStyleCategoryItemData> pair in mCurrStyleItemDatas)
			{
				// An item picked again stays on instead of being removed and added back.
				if (mWillAddedStyleItemDatas.ContainsKey(pair.Key))
				{
					mWillAddedStyleItemDatas.Remove(pair.Key);
					continue;
				}
				if (!mWillRemovedStyleItemDatas.ContainsKey(pair.Key))
				{
					mWillRemovedStyleItemDatas.Add(pair.Key, pair.Value);
				}
			}
		}
		
		/// <summary>
		/// Queues a saved design given as category to icon name. Each category is looked up across
		/// all style UI categories, shown or not, and the first item with that icon is queued under
		/// its item name. Once its category has items, the category is consumed whether or not an
		/// icon matched. No removals are queued here; UpdateStyleItems settles conflicts with worn
		/// items.
		/// </summary>
		public void PrepareDesignStyleItems(Dictionary<string, string> pStyleNames)
		{
			if (pStyleNames.Count <= 0) return;
			
			Dictionary<string, string> unusedStyleNames = new Dictionary<string, string>(pStyleNames);
			
			Dictionary<string, TallenorUIDressCategoryData> uiCategoryDatas = mAssetManager.DressUICategoryDatas;
			foreach (TallenorUIDressCategoryData uiData in uiCategoryDatas.Values)
			{
				if (!(uiData is TallenorUIDressStyleCategoryData)) continue;
				
				string[] categoris = uiData.Categories;
                if (categoris == null || categoris.Length <= 0) continue;

				foreach (string category in categoris)
				{
					if (!unusedStyleNames.ContainsKey(category)) continue;
					
					string styleIcon = unusedStyleNames[category];
					
					TallenorDressStyleCategoryItemPackData categoryData = mAssetManager.StyleCategoryData(category);
					if (categoryData == null) continue;
					
					Dictionary<string, TallenorDressIconCategoryItemData> items = categoryData.ItemDatas;
					if (items == null || items.Count <= 0) continue;
					
					foreach (KeyValuePair<string, TallenorDressIconCategoryItemData> itemPair in items)
					{
						TallenorDressIconCategoryItemData data = itemPair.Value;
						if (data.itemInfo.icon == styleIcon)
						{
							PrepareAddStyleItem(data.itemInfo.name, (TallenorDressStyleCategoryItemData)data);
							break;
						}
					}
					
					// Consuming the category keeps a category listed under two UI categories from
					// being handled twice.
					unusedStyleNames.Remove(category);
				}
				
				// Stops scanning UI categories once every design entry has been consumed.
				if (unusedStyleNames.Count == 0) break;
			}
		}
		
		/// <summary>
		/// True when the average load progress of basic and queued items reaches 1.
		/// </summary>
		public bool AllWillAddedStyleItemsIsReady
		{
			get { return AllWillAddedStyleItemsProgress >= 1; }
		}
		
		/// <summary>
		/// Averages the asset manager's per-item progress for the current skin over basic plus
		/// queued items. For example, two basics at 1 and one queued item at 0.4 give 2.4 / 3 =
		/// 0.8. Basics count even when already worn.
		/// </summary>
		private float AllWillAddedStyleItemsProgress
		{
			get
			{
				float progress = 0;
				string skinName = mCurrSkinItemData.SkinItemInfo.name;
				foreach (TallenorDressStyleCategoryItemData itemData in mInitStyleItemDatas.Values)
				{
					progress += mAssetManager.StyleItemProgress(itemData, skinName);
				}
				
				foreach (TallenorDressStyleCategoryItemData itemData in mWillAddedStyleItemDatas.Values)
				{
					progress += mAssetManager.StyleItemProgress(itemData, skinName);
				}

				return progress / (mInitStyleItemDatas.Count + mWillAddedStyleItemDatas.Count);
			}
		}
		
		/// <summary>
		/// True when every item collected by PrepareSwitchSkin is ready for the queued skin; an
		/// empty collection counts as ready. It reads the queued skin's name, so a skin must be
		/// queued.
		/// </summary>
		public bool AllWillSwitchSkinItemsIsReady
		{
			get
			{
				bool isReady = true;
				string skinName = mWillSwitchedSkinItemData.SkinItemInfo.name;
				foreach (TallenorDressStyleCategoryItemData itemData in mWillSwitchedSkinStyleItemDatas.Values)
				{
					isReady &= mAssetManager.StyleItemIsReady(itemData, skinName);
				}
				
				if (!isReady) return false;
				return true;
			}
		}
		
		/// <summary>
		/// True when the UI atlases for all item icons of the category are loaded. Items lacking an
		/// icon or an atlas name are skipped, and a null or empty pack list counts as ready.
		/// </summary>
		public bool UiCategoryIconUiAtlasesIsReady(TallenorUIDressCategoryData pUICategoryData)
		{
			List<TallenorDressCategoryItemPackData> itemPackDatas = pUICategoryData.CategoryItemPackDatas;
			if (itemPackDatas == null || itemPackDatas.Count <= 0) return true;
			
			bool atlasIsReady = true;
			
			foreach (TallenorDressCategoryItemPackData itemPackData in itemPackDatas)
			{
				Dictionary<string, TallenorDressIconCategoryItemData> items = itemPackData.ItemDatas;
				foreach (TallenorDressIconCategoryItemData itemData in items.Values)
				{
					if (string.IsNullOrEmpty(itemData.itemInfo.icon)) continue;
					if (string.IsNullOrEmpty(itemData.itemInfo.iconInUiAtlas)) continue;
					atlasIsReady &= itemData.linkedIconPackBundleData.IsUiAtlasLoaded(itemData.itemInfo.iconInUiAtlas);
				}
			}
			
			return atlasIsReady;
		}
		
		/// <summary>
		/// Applies the queued changes in a required order. Removal records which main-item keys
		/// lost their mesh. Adding lets a new main item with the same shader and asset take over
		/// those keys and their additional items. Keys still unclaimed have their additional items
		/// dropped. It then shows effects, clears both queues, frees unused bundle data and, if
		/// asked, refreshes idle animations.
		/// </summary>
		public void UpdateStyleItems(bool pShowDressEffect, bool pUpdateAnimation, bool pAddBasicIfNeeded = true)
		{
			// Conflicts are settled first. This may drop queued adds, queue worn items for removal
			// and queue basics for free slots.
			CheckCompatibilityForWillAddedStyleItems(pAddBasicIfNeeded);
			
			List<TallenorDressModelPackBundleRefData> willCleanedBundleDatas = new List<TallenorDressModelPackBundleRefData>();
			
			//1. remove
			HashSet<string> needReAddedAdditionalItemMapKeys = new HashSet<string>();
			RemoveStyleItems(needReAddedAdditionalItemMapKeys, willCleanedBundleDatas);
			
			//2. add 
			AddStyleItems(needReAddedAdditionalItemMapKeys);

			//3. remove unusedAdditional
			RemoveUnusedAdditionalStyleItems(needReAddedAdditionalItemMapKeys, willCleanedBundleDatas);
			
			//8. enable shadow
			if (mCharacterShadow != null && mCharacterShadow.GetComponent<Renderer>() != null)
			{
				mCharacterShadow.GetComponent<Renderer>().enabled = true;
			}
			//9. suit effect
			TallenorDressSuitData suitData = null;
			// Only whether some worn item belongs to a fully worn suit matters here; the found
			// suit is used below just as a yes or no.
			foreach (TallenorDressStyleCategoryItemData itemData in mCurrStyleItemDatas.Values)
			{
				if (itemData.linkedSuitDatas == null) continue;
				
				foreach (TallenorDressSuitData data in itemData.linkedSuitDatas)
				{
					if (data.AllItemIsDressed)
					{
						suitData = data;
						break;
					}
				}
			}
			
			if (pShowDressEffect)
			{
				// Plays the suit effect for 10 seconds when a complete suit is worn, and stops it
				// otherwise.
				StartCoroutine(DressShowSuitEffect(suitData != null, 10));
			
				// Sound goes only to the first dressed effect, and to none while a suit effect is
				// starting.
				bool isFirstEffect = suitData == null;
				//10. dressed effect
				foreach (TallenorDressStyleCategoryItemData itemData in mWillAddedStyleItemDatas.Values)
				{
					bool isCommonDress = false;
					if (mAssetManager.ShouldShowDressedEffect(itemData.StyleItemInfo.category, out isCommonDress))
					{
						// Common-dress categories get a looping effect with emit ratios scaled by
						// 4; other categories get the prefab's ratios, not looped.
						DressShowDressedEffect(itemData, (!isCommonDress) ? 1 : 4, isCommonDress, isFirstEffect);
						isFirstEffect = false;
					}
				}
			}
			
			//11. clear
			mWillAddedStyleItemDatas.Clear();
			mWillRemovedStyleItemDatas.Clear();
	
			//12. clean bundles
			foreach(TallenorDressModelPackBundleRefData bundleData in willCleanedBundleDatas)
			{
				// Runs after every Unuse call made during this update.
				bundleData.CleanAllUnusedDatas();
			}
			mAssetManager.CleanAllUnusedModelDatas();
			
			//13. update animation
			if (pUpdateAnimation)
			{
				UpdateCharacterIdleAnimations();
			}
		}
		
		/// <summary>
		/// Replays effects for one tapped item: the suit effect if one of its own suits is
		/// complete, and its dressed effect, with sound only when no suit effect starts.
		/// </summary>
		public void ShowTappedDressEffect(TallenorDressStyleCategoryItemData pItemData)
		{
			if (pItemData == null)
			{
				Debug.LogWarning("No Item to Show Dress Effect.");
				return;
			}
			
			TallenorDressSuitData suitData = null;
			if (pItemData.linkedSuitDatas != null)
			{
				foreach (TallenorDressSuitData data in pItemData.linkedSuitDatas)
				{
					if (data.AllItemIsDressed)
					{
						suitData = data;
						break;
					}
				}
			}
			StartCoroutine(DressShowSuitEffect(suitData != null, 10));

			bool isCommonDress = false;
			bool isFirstEffect = suitData == null;
			if (mAssetManager.ShouldShowDressedEffect(pItemData.StyleItemInfo.category, out isCommonDress))
			{
				DressShowDressedEffect(pItemData, (!isCommonDress) ? 1 : 4, isCommonDress, isFirstEffect);
				isFirstEffect = false;
			}
		}
		
		/// <summary>
		/// Settles slot conflicts in three stages: among queued items, then between queued and worn
		/// items, then refilling free slots with basic items when pAddBasicIfNeeded is set.
		/// </summary>
		private void CheckCompatibilityForWillAddedStyleItems(bool pAddBasicIfNeeded)
		{
			HashSet<string> keysOrder = null;
			// With one queued item or none, there is nothing to compare among queued items.
			if (mWillAddedStyleItemDatas.Count > 1)
			{
				Dictionary<string, HashSet<string>> relationships = new Dictionary<string, HashSet<string>>(mWillAddedStyleItemDatas.Count);
				
				//1. create
				foreach (KeyValuePair<string, TallenorDressStyleCategoryItemData> pair in mWillAddedStyleItemDatas)
				{
					// Builds an undirected conflict graph in which each edge is stored on both
					// ends. Only keys that clash with another queued key enter the map.
					string key = pair.Key;
					TallenorDressStyleCategoryItemData data = pair.Value;
					
					HashSet<string> containKeys = null;
					if (relationships.ContainsKey(key))
					{
						containKeys = relationships[key];
					}
					
					foreach (KeyValuePair<string, TallenorDressStyleCategoryItemData> otherPair in mWillAddedStyleItemDatas)
					{
						string otherKey = otherPair.Key;
						if (key == otherKey) continue;
						
						// A pair already linked from the other side is skipped.
						if (containKeys != null && containKeys.Contains(otherKey)) continue;
						
						if (StyleItemIsCompatible(data, otherPair.Value)) continue;
							
						if (containKeys == null)
						{
							containKeys = new HashSet<string>();
							relationships.Add(key, containKeys);
						}
						
						containKeys.Add(otherKey);
						
						HashSet<string> containRelKeys = null;
						if (relationships.ContainsKey(otherKey))
						{
							containRelKeys = relationships[otherKey];
						}
						else 
						{
							containRelKeys = new HashSet<string>();
							relationships.Add(otherKey, containRelKeys);
						}
						
						containRelKeys.Add(key);
					}
				}
				
				
				//2. destroy
				while (relationships.Count > 0)
				{
					// Each pass of the while loop handles only the first entry and its neighbours.
					// The entry and each neighbour are weighted by their number of conflicts, and
					// one of them is drawn. The drawn key stays queued, and all of its neighbours
					// leave both the queue and the graph.
					foreach (KeyValuePair<string, HashSet<string>> pair in relationships)
					{
						HashSet<string> contents = pair.Value;
						int totalCount = contents.Count;
						foreach (string key in contents)
						{
							totalCount += relationships[key].Count;
						}
						
						// Example: A clashes with B and C, and B and C clash only with A.
						// totalCount is 2 + 1 + 1 = 4, and A's 2 is subtracted. Draws 0 and 1 keep
						// A, 2 keeps B and 3 keeps C, so A survives half the time.
						int nextIndex = UnityEngine.Random.Range(0, totalCount);
						string removeKey = string.Empty;
						
						nextIndex -= contents.Count;
						if (nextIndex < 0) 
						{
							removeKey = pair.Key;
						}
						else
						{
							foreach (string key in contents)
							{
								nextIndex -= relationships[key].Count;
								if (nextIndex < 0) 
								{
									removeKey = key;
									break;
								}
							}
						}
						
						// Each neighbour of the drawn key is unlinked from its own other
						// neighbours, and any of those left with no conflicts leaves the graph.
						contents = relationships[removeKey];
						foreach (string key in contents)
						{
							HashSet<string> keyContents = relationships[key];
							foreach (string otherKey in keyContents)
							{
								if (otherKey == removeKey) continue;
								
								HashSet<string> otherKeyContents = relationships[otherKey];
								otherKeyContents.Remove(key);
								if (otherKeyContents.Count <= 0)
								{
									relationships.Remove(otherKey);
								}
							}
							
							relationships.Remove(key);
							
							mWillAddedStyleItemDatas.Remove(key);
						}
						
						// The drawn key leaves the graph but stays in the add queue.
						relationships.Remove(removeKey);
						
						break;
					}
				}
			}
			
			// A worn item that clashes with any queued item is queued for removal.
			foreach (KeyValuePair<string, TallenorDressStyleCategoryItemData> addedPair in mWillAddedStyleItemDatas)
			{
				foreach (KeyValuePair<string, TallenorDressStyleCategoryItemData> currPair in mCurrStyleItemDatas)
				{
					if (StyleItemIsCompatible(addedPair.Value, currPair.Value)) continue;
					
					if (mWillRemovedStyleItemDatas.ContainsKey(currPair.Key)) continue;
					
					mWillRemovedStyleItemDatas.Add(currPair.Key, currPair.Value);
				}
			}
			
			if (pAddBasicIfNeeded)
			{
				// A basic item is restored only if it is not queued already, is not staying on,
				// and fits every queued item and every worn item that stays.
				foreach (KeyValuePair<string, TallenorDressStyleCategoryItemData> initPair in mInitStyleItemDatas)
				{
					if (mWillAddedStyleItemDatas.ContainsKey(initPair.Key)) continue;
					
					if (mCurrStyleItemDatas.ContainsKey(initPair.Key) && !mWillRemovedStyleItemDatas.ContainsKey(initPair.Key)) continue;
					
					bool isOk = true;
					foreach (KeyValuePair<string, TallenorDressStyleCategoryItemData> willAddedPair in mWillAddedStyleItemDatas)
					{
						if (!StyleItemIsCompatible(initPair.Value, willAddedPair.Value))
						{
							isOk = false;
							break;
						}
					}
					if (!isOk) continue;
					
					foreach (KeyValuePair<string, TallenorDressStyleCategoryItemData> currPair in mCurrStyleItemDatas)
					{
						if (mWillRemovedStyleItemDatas.ContainsKey(currPair.Key)) continue;
						
						if (!StyleItemIsCompatible(initPair.Value, currPair.Value))
						{
							isOk = false;
							break;
						}
					}
					if (!isOk) continue;
					
					// A basic that was about to be removed stays on instead of being re-added, and
					// its UI icon is reselected.
					if (mWillRemovedStyleItemDatas.ContainsKey(initPair.Key))
					{
						mWillRemovedStyleItemDatas.Remove(initPair.Key);
						if (initPair.Value.linkedUiIconItem != null) initPair.Value.linkedUiIconItem.Selected = true;
					}
					else
					{
						mWillAddedStyleItemDatas.Add(initPair.Key, initPair.Value);
					}
				}
			}
		}
		
		/// <summary>
		/// Takes off queued items in three passes. Additional items go first, so they leave their
		/// holder before the main pass walks that holder's remaining additional items. Bookkeeping
		/// comes last, because the first two passes still look items up in mCurrStyleItemDatas.
		/// </summary>
		private void RemoveStyleItems(HashSet<string> pNeedReAddedAdditionalItemMapKeys, List<TallenorDressModelPackBundleRefData> pWillCleanedBundleDatas)
		{
			string skinName = mCurrSkinItemData.SkinItemInfo.name;
			foreach (string key in mWillRemovedStyleItemDatas.Keys)
			{
				TallenorDressStyleCategoryItemData itemData = mCurrStyleItemDatas[key];
				
				// An additional item owns no mesh: undoing its properties on the main item's
				// renderer and unlinking it is enough.
				if (!itemData.linkedAssetItemInfo.isAdditional) continue;
				
				TallenorDressModelPackBundleRefData bundleData = itemData.linkedModelPackBundleData;
				
				foreach (TallenorDressMaterialInfo materialInfo in itemData.linkedModelItemInfo.materialInfos)
				{
					// The additional item keys on linkedAsset, and a main item on its own asset
					// name. They meet in one holder when linkedAsset equals the main's asset name
					// and the shaders match.
					string itemKey = materialInfo.shaderName + "_" + itemData.linkedAssetItemInfo.linkedAsset;
					
					if (mCurrMainAdditionalItemMaps.ContainsKey(itemKey))
					{
						mCurrMainAdditionalItemMaps[itemKey].RemoveNContent(key);
					}
					
					if (mDressedSytleItemLinkedRenderers.ContainsKey(key))
					{
						StyleItemResumeMaterialInfo(mDressedSytleItemLinkedRenderers[key].material, materialInfo, skinName, bundleData);
						mDressedSytleItemLinkedRenderers.Remove(key);
					}
				}
				
				pWillCleanedBundleDatas.Add(bundleData);

				Debug.Log("[Style Update] remove dress item (additional):[" + key + "] " + itemData.linkedModelItemInfo.name);
			}

			foreach (string key in mWillRemovedStyleItemDatas.Keys)
			{
				TallenorDressStyleCategoryItemData itemData = mCurrStyleItemDatas[key];
				if (itemData.linkedAssetItemInfo.isAdditional) continue;
				
				TallenorDressModelPackBundleRefData bundleData = itemData.linkedModelPackBundleData;
				
				foreach (TallenorDressMaterialInfo materialInfo in itemData.linkedModelItemInfo.materialInfos)
				{
					string itemKey = materialInfo.shaderName + "_" + itemData.linkedModelItemInfo.assetName;
					if (mCurrMainAdditionalItemMaps.ContainsKey(itemKey))
					{
						// Recorded so AddStyleItems can hand this holder to a new main item with
						// the same key, or RemoveUnusedAdditionalStyleItems can drop it.
						pNeedReAddedAdditionalItemMapKeys.Add(itemKey);
						
						HashSet<string> containKeys = mCurrMainAdditionalItemMaps[itemKey].NContents;
						foreach (string containKey in containKeys)
						{
							TallenorDressStyleCategoryItemData nextItemData = mCurrStyleItemDatas[containKey];
							
							// The attached additional items lose their renderer entry along with
							// the main mesh, after their properties are taken off its material.
							if (mDressedSytleItemLinkedRenderers.ContainsKey(containKey))
							{
								StyleItemResumeMaterialInfo(mDressedSytleItemLinkedRenderers[containKey].material, materialInfo, skinName, nextItemData.linkedModelPackBundleData);
								mDressedSytleItemLinkedRenderers.Remove(containKey);
							}
						}
					}
					
					if (mDressedSytleItemLinkedRenderers.ContainsKey(key))
					{
						SkinnedMeshRenderer smr = mDressedSytleItemLinkedRenderers[key];
						StyleItemResumeMaterialInfo(smr.material, materialInfo, skinName, bundleData);
						
						// Destroy is deferred to the end of the frame. Detaching first takes the
						// mesh out of the character's hierarchy at once, before AddStyleItems
						// searches that hierarchy for bones in the same update.
						smr.transform.parent = null;
						Destroy(smr.gameObject);
						mDressedSytleItemLinkedRenderers.Remove(key);
					}
					
					// Releases this item's claims on the bundle's material and model.
					bundleData.UnuseMaterial(materialInfo.shaderName);
					bundleData.UnuseModel(itemData.linkedAssetItemInfo.name);
				}
				
				pWillCleanedBundleDatas.Add(bundleData);
				
				Debug.Log("[Style Update] remove dress item (main): [" + key + "] " + itemData.linkedModelItemInfo.name);
			}
			
			foreach (string key in mWillRemovedStyleItemDatas.Keys)
			{
				TallenorDressStyleCategoryItemData itemData = mCurrStyleItemDatas[key];
				if (itemData.linkedUiIconItem != null) itemData.linkedUiIconItem.Selected = false;
				
				mCurrSkinItemData.UnuseByStyleItem(key);
				
				itemData.LinkedSuitsDressed(false);

				mCurrStyleItemDatas.Remove(key);
			}
		}
		
		/// <summary>
		/// Main items go on first, since additional items attach through holders those items create
		/// or take over. Additional items follow, then bookkeeping for every queued item.
		/// </summary>
		private void AddStyleItems(HashSet<string> pNeedReAddedAdditionalItemMapKeys)
		{
			string skinName = mCurrSkinItemData.SkinItemInfo.name;
			
			foreach (KeyValuePair<string, TallenorDressStyleCategoryItemData> pair in mWillAddedStyleItemDatas)
			{
				TallenorDressStyleCategoryItemData itemData = pair.Value;
				
				if (itemData.linkedAssetItemInfo.isAdditional) continue;
				
				TallenorDressModelPackBundleRefData bundleData = itemData.linkedModelPackBundleData;
				
				Dictionary<Material, TallenorDressMaterialInfo> materialInfoMap = new Dictionary<Material, TallenorDressMaterialInfo>();
				List<Material> materialList = new List<Material>();
				foreach (TallenorDressMaterialInfo materialInfo in itemData.linkedModelItemInfo.materialInfos)
				{
					// One new material per material entry, with common and current-skin properties
					// applied. materialInfoMap lets the loop below find each material's entry.
					Material material = StyleItemGenerateMaterial(materialInfo, skinName, bundleData);
					materialList.Add(material);
					materialInfoMap.Add(material, materialInfo);
				}
				
				TallenorDressModelHolder modelHolder = bundleData.UseModel(itemData.linkedAssetItemInfo.name);
				
				GameObject modelObject = GameObject.Instantiate(modelHolder.model);
				
				modelObject.name = itemData.linkedAssetItemInfo.name;
				
				SkinnedMeshRenderer smr = modelObject.GetComponent<SkinnedMeshRenderer>();
				
				List<Transform> bones = new List<Transform>();
				
				// Bones are matched by name against every transform under the character, taking
				// the first match in hierarchy order. Names with no match are skipped.
				Transform[] roleBones = mCharacterTrans.GetComponentsInChildren<Transform>();
				
				foreach (string boneName in modelHolder.boneNames)
				{
					foreach (Transform roleBone in roleBones)
					{
						if (roleBone.name == boneName)
						{
							bones.Add(roleBone);
							break;
						}
					}
				}
				
				smr.bones = bones.ToArray();
				smr.materials = materialList.ToArray();
				smr.updateWhenOffscreen = true;
				
				modelObject.transform.parent = mCharacterTrans.transform;
				// Local position, rotation and scale are copied from the prefab model.
				modelObject.transform.localPosition = modelHolder.model.transform.localPosition;
				modelObject.transform.localRotation = modelHolder.model.transform.localRotation;
				modelObject.transform.localScale = modelHolder.model.transform.localScale;
				
				mDressedSytleItemLinkedRenderers.Add(pair.Key, smr);
				
				foreach (Material material in materialList)
				{
					TallenorDressMaterialInfo materialInfo = materialInfoMap[material];
					
					string itemKey = materialInfo.shaderName + "_" + itemData.linkedModelItemInfo.assetName;
					// This item takes over a holder left by a removed main item. It becomes
					// OneContent, the additional items' properties go onto its new material, and
					// their renderer entries point at its mesh.
					if (pNeedReAddedAdditionalItemMapKeys.Contains(itemKey))
					{
						pNeedReAddedAdditionalItemMapKeys.Remove(itemKey);
						
						TallenorOneToNObjectHolder<string> itemMaps = mCurrMainAdditionalItemMaps[itemKey];
						itemMaps.OneContent = pair.Key;
						foreach (string containKey in itemMaps.NContents)
						{
							TallenorDressStyleCategoryItemData nextItemData = mCurrStyleItemDatas[containKey];
							StyleItemUpdateMaterialInfo(material, materialInfo, skinName, nextItemData.linkedModelPackBundleData);
							mDressedSytleItemLinkedRenderers[containKey] = smr;
						}
					}
					else if (!mCurrMainAdditionalItemMaps.ContainsKey(itemKey))
					{
						// A new key gets a holder with this item as main. An existing holder that
						// no removal left behind stays as it is.
						mCurrMainAdditionalItemMaps.Add(itemKey, new TallenorOneToNObjectHolder<string>(pair.Key));
					}
				}
				
				mCurrStyleItemDatas.Add(pair.Key, pair.Value);
				
				Debug.Log("[Style Update] add dress item (main): [" + pair.Key + "] " + itemData.linkedModelItemInfo.name);
			}

			foreach (KeyValuePair<string, TallenorDressStyleCategoryItemData> pair in mWillAddedStyleItemDatas)
			{
				TallenorDressStyleCategoryItemData itemData = pair.Value;
				if (!itemData.linkedAssetItemInfo.isAdditional) continue;

				foreach (TallenorDressMaterialInfo materialInfo in itemData.linkedModelItemInfo.materialInfos)
				{
					string itemKey = materialInfo.shaderName + "_" + itemData.linkedAssetItemInfo.linkedAsset;
					// An additional item whose main is not worn is not attached for this material.
					if (!mCurrMainAdditionalItemMaps.ContainsKey(itemKey)) continue;
					
					TallenorOneToNObjectHolder<string> itemMaps = mCurrMainAdditionalItemMaps[itemKey];
					
					// Properties go onto the main mesh's material, and the additional item shares
					// that renderer.
					SkinnedMeshRenderer smr = mDressedSytleItemLinkedRenderers[itemMaps.OneContent];
					
					StyleItemUpdateMaterialInfo(smr.material, materialInfo, skinName, itemData.linkedModelPackBundleData);
					mDressedSytleItemLinkedRenderers[pair.Key] = smr;
					itemMaps.AddNContent(pair.Key);
					
					// Assigned through the indexer because an earlier material entry of the same
					// item may already have registered it.
					mCurrStyleItemDatas[pair.Key] = itemData;
					
					Debug.Log("[Style Update] add dress item (additional): [" + pair.Key + "] " + itemData.linkedModelItemInfo.name);
				}
			}
			
			//6. update style items stuffs
			foreach (KeyValuePair<string, TallenorDressStyleCategoryItemData> pair in mWillAddedStyleItemDatas)
			{
				TallenorDressStyleCategoryItemData itemData = pair.Value;
				
				// Uses the character's current lossy x scale, the same factor Update applies when
				// the scale changes.
				DressUpdateItemPositionOffset(itemData, mCharacterTrans.lossyScale.x);
				
				itemData.LinkedSuitsDressed(true);
				
				if (itemData.linkedUiIconItem != null) itemData.linkedUiIconItem.Selected = true;

				mCurrSkinItemData.UseByStyleItem(pair.Key, itemData);
			}
		}
		
		/// <summary>
		/// Drops holders whose main item was removed and not replaced, and takes their additional
		/// items off the worn set. When called from UpdateStyleItems, their renderer entries are
		/// already gone with the main mesh.
		/// </summary>
		private void RemoveUnusedAdditionalStyleItems(HashSet<string> pUnusedAdditionalItemMapKeys, List<TallenorDressModelPackBundleRefData> pWillCleanedBundleDatas)
		{
			foreach (string key in pUnusedAdditionalItemMapKeys)
			{
				TallenorOneToNObjectHolder<string> itemMaps = mCurrMainAdditionalItemMaps[key];
				mCurrMainAdditionalItemMaps.Remove(key);
				foreach (string containKey in itemMaps.NContents)
				{
					TallenorDressStyleCategoryItemData itemData = mCurrStyleItemDatas[containKey];
					pWillCleanedBundleDatas.Add(itemData.linkedModelPackBundleData);
					
					if (itemData.linkedUiIconItem != null) itemData.linkedUiIconItem.Selected = false;
					
					mCurrSkinItemData.UnuseByStyleItem(containKey);
					itemData.LinkedSuitsDressed(false);
					
					mCurrStyleItemDatas.Remove(containKey);
					
					Debug.Log("[Style Update] remove unused additional dress item: [" + containKey + "] " + itemData.linkedModelItemInfo.name);
				}
			}
		}
		
		/// <summary>
		/// Sets the shader vector _PosOffset between linked items. If this item lists a worn asset
		/// in OffsetLinkAsset, its own renderer gets the matching Offsets entry. Otherwise, the
		/// first worn item that lists this item's asset gets its own entry. The offset is
		/// multiplied by pCharacterScale, so a component of 0.1 at scale 2 becomes 0.2. Items with
		/// no OffsetLinkAsset are left alone.
		/// </summary>
		private void DressUpdateItemPositionOffset(TallenorDressStyleCategoryItemData pItemData, float pCharacterScale = 1)
		{
			if (pItemData == null) return;
			
			if (pItemData.linkedAssetItemInfo.OffsetLinkAsset != null)
			{
				bool foundButterfly = false;
				// OffsetLinkAsset and Offsets are parallel arrays; the first listed asset that is
				// worn decides the offset.
				for (int i = 0; i < pItemData.linkedAssetItemInfo.OffsetLinkAsset.Length; i++)
				{
					string offsetAsset = pItemData.linkedAssetItemInfo.OffsetLinkAsset[i];
					foreach (KeyValuePair<string, TallenorDressStyleCategoryItemData> curPair in mCurrStyleItemDatas)
					{
						if (offsetAsset == curPair.Value.linkedAssetItemInfo.name)
						{
							// The renderer is looked up by itemInfo.name, so the renderer key must
							// equal that name.
							mDressedSytleItemLinkedRenderers[pItemData.itemInfo.name].material.SetVector("_PosOffset", pItemData.linkedAssetItemInfo.Offsets[i] * pCharacterScale);
							foundButterfly = true;
							break;
						}
					}
					if (foundButterfly) break;
				}
				
				if (!foundButterfly)
				{
					foreach (KeyValuePair<string, TallenorDressStyleCategoryItemData> curPair in mCurrStyleItemDatas)
					{
						TallenorDressStyleCategoryItemData dressedItemData = curPair.Value;
						if (dressedItemData.linkedAssetItemInfo.OffsetLinkAsset != null)
						{
							for (int i = 0; i < dressedItemData.linkedAssetItemInfo.OffsetLinkAsset.Length; i++)
							{
								string needWingOffsetAsset = dressedItemData.linkedAssetItemInfo.OffsetLinkAsset[i];
								if (needWingOffsetAsset == pItemData.linkedAssetItemInfo.name)
								{
									mDressedSytleItemLinkedRenderers[dressedItemData.itemInfo.name].material.SetVector("_PosOffset", dressedItemData.linkedAssetItemInfo.Offsets[i] * pCharacterScale);
									foundButterfly = true;
									break;
								}
							}
						}
						if (foundButterfly) break;
					}
				}
			}
		}
		
		/// <summary>
		/// Moves the items collected by PrepareSwitchSkin to the queued skin in four passes that
		/// mirror UpdateStyleItems. It undoes old properties of additional items, then undoes old
		/// main materials while recording their holder keys. It builds new main materials and
		/// reapplies the holders' additional items to them, then applies new properties of
		/// additional items. Items without a renderer entry are skipped. Both a current and a
		/// queued skin are needed.
		/// </summary>
		public void UpdateDressSkin()
		{
			List<TallenorDressModelPackBundleRefData> willCleanedBundleDatas = new List<TallenorDressModelPackBundleRefData>();
			
			HashSet<string> unuseAdditionalMapKeys = new HashSet<string>();

			string currSkinName = mCurrSkinItemData.SkinItemInfo.name;
			string willSwitchedSkinName = mWillSwitchedSkinItemData.SkinItemInfo.name;
			foreach (KeyValuePair<string, TallenorDressStyleCategoryItemData> pair in mWillSwitchedSkinStyleItemDatas)
			{
				TallenorDressStyleCategoryItemData itemData = pair.Value;

				if (!mDressedSytleItemLinkedRenderers.ContainsKey(pair.Key)) continue;

				if (!itemData.linkedAssetItemInfo.isAdditional) continue;
				
				TallenorDressModelPackBundleRefData bundleData = itemData.linkedModelPackBundleData;
				
				SkinnedMeshRenderer smr = mDressedSytleItemLinkedRenderers[pair.Key];
				foreach (TallenorDressMaterialInfo materialInfo in itemData.linkedModelItemInfo.materialInfos)
				{
					StyleItemResumeMaterialInfo(smr.material, materialInfo, currSkinName, bundleData);
				}
				
				willCleanedBundleDatas.Add(bundleData);
				
				Debug.Log("[Skin Switch] remove old skin material (additional): [" + pair.Key + "] " + itemData.linkedModelItemInfo.name + " -> " + currSkinName);
			}

			foreach (KeyValuePair<string, TallenorDressStyleCategoryItemData> pair in mWillSwitchedSkinStyleItemDatas)
			{
				TallenorDressStyleCategoryItemData itemData = pair.Value;
				
				if (!mDressedSytleItemLinkedRenderers.ContainsKey(pair.Key)) continue;

				if (itemData.linkedAssetItemInfo.isAdditional) continue;
				
				TallenorDressModelPackBundleRefData bundleData = itemData.linkedModelPackBundleData;
				
				foreach (TallenorDressMaterialInfo materialInfo in itemData.linkedModelItemInfo.materialInfos)
				{
					string itemKey = materialInfo.shaderName + "_" + itemData.linkedModelItemInfo.assetName;
					
					if (mCurrMainAdditionalItemMaps.ContainsKey(itemKey))
					{
						unuseAdditionalMapKeys.Add(itemKey);
						
						HashSet<string> containKeys = mCurrMainAdditionalItemMaps[itemKey].NContents;
						foreach (string containKey in containKeys)
						{
							TallenorDressStyleCategoryItemData nextItemData = mCurrStyleItemDatas[containKey];
							
							if (mDressedSytleItemLinkedRenderers.ContainsKey(containKey))
							{
								StyleItemResumeMaterialInfo(mDressedSytleItemLinkedRenderers[containKey].material, materialInfo, currSkinName, nextItemData.linkedModelPackBundleData);
							}
						}
					}
					
					SkinnedMeshRenderer smr = mDressedSytleItemLinkedRenderers[pair.Key];
					StyleItemResumeMaterialInfo(smr.material, materialInfo, currSkinName, bundleData);
					bundleData.UnuseMaterial(materialInfo.shaderName);
					
					willCleanedBundleDatas.Add(bundleData);
					Debug.Log("[Skin Switch] remove old skin material (main): [" + pair.Key + "] " + itemData.linkedModelItemInfo.name + " -> " + currSkinName);
				}
				// The material is cleared only after all its entries are undone; the next pass
				// assigns a fresh array.
				mDressedSytleItemLinkedRenderers[pair.Key].material = null;
			}
			
			foreach (KeyValuePair<string, TallenorDressStyleCategoryItemData> pair in mWillSwitchedSkinStyleItemDatas)
			{
				TallenorDressStyleCategoryItemData itemData = pair.Value;

				if (!mDressedSytleItemLinkedRenderers.ContainsKey(pair.Key)) continue;
				
				if (itemData.linkedAssetItemInfo.isAdditional) continue;
				
				TallenorDressModelPackBundleRefData bundleData = itemData.linkedModelPackBundleData;
				
				List<Material> materialList = new List<Material>();
				foreach (TallenorDressMaterialInfo materialInfo in itemData.linkedModelItemInfo.materialInfos)
				{
					// Generating a material registers a use of the bundle's shared material, which
					// balances the UnuseMaterial call in the pass above.
					Material material = StyleItemGenerateMaterial(materialInfo, willSwitchedSkinName, bundleData);
					materialList.Add(material);
					
					string itemKey = materialInfo.shaderName + "_" + itemData.linkedModelItemInfo.assetName;
					if (unuseAdditionalMapKeys.Contains(itemKey))
					{
						unuseAdditionalMapKeys.Remove(itemKey);
						
						TallenorOneToNObjectHolder<string> itemMaps = mCurrMainAdditionalItemMaps[itemKey];
						foreach (string containKey in itemMaps.NContents)
						{
							TallenorDressStyleCategoryItemData nextItemData = mCurrStyleItemDatas[containKey];
							StyleItemUpdateMaterialInfo(material, materialInfo, willSwitchedSkinName, nextItemData.linkedModelPackBundleData);
						}
					}
					
					Debug.Log("[Skin Switch] add new skin material (main): [" + pair.Key + "] " + itemData.linkedModelItemInfo.name + " -> " + willSwitchedSkinName);
				}
				mDressedSytleItemLinkedRenderers[pair.Key].materials = materialList.ToArray();
			}
			
			//add additional
			foreach (KeyValuePair<string, TallenorDressStyleCategoryItemData> pair in mWillSwitchedSkinStyleItemDatas)
			{
				TallenorDressStyleCategoryItemData itemData = pair.Value;

				if (!mDressedSytleItemLinkedRenderers.ContainsKey(pair.Key)) continue;
				
				if (!itemData.linkedAssetItemInfo.isAdditional) continue;
				
				foreach (TallenorDressMaterialInfo materialInfo in itemData.linkedModelItemInfo.materialInfos)
				{
					string itemKey = materialInfo.shaderName + "_" + itemData.linkedAssetItemInfo.linkedAsset;
					if (!mCurrMainAdditionalItemMaps.ContainsKey(itemKey)) continue;

					SkinnedMeshRenderer smr = mDressedSytleItemLinkedRenderers[pair.Key];
					StyleItemUpdateMaterialInfo(smr.material, materialInfo, willSwitchedSkinName, itemData.linkedModelPackBundleData);
					
					Debug.Log("[Skin Switch] add new skin material (additional): [" + pair.Key + "] " + itemData.linkedModelItemInfo.name + " -> " + willSwitchedSkinName);
				}
			}
			
			// Holder keys that no new main material reclaimed have their additional items dropped.
			RemoveUnusedAdditionalStyleItems(unuseAdditionalMapKeys, willCleanedBundleDatas);
			
			if (mCurrSkinItemData.linkedUiIconItem != null) mCurrSkinItemData.linkedUiIconItem.Selected = false;
			// The collected item list is kept; only the next PrepareSwitchSkin clears it.
			mCurrSkinItemData = mWillSwitchedSkinItemData;
			mWillSwitchedSkinItemData = null;
			if (mCurrSkinItemData.linkedUiIconItem != null) mCurrSkinItemData.linkedUiIconItem.Selected = true;
			
			foreach(TallenorDressModelPackBundleRefData bundleData in willCleanedBundleDatas)
			{
				bundleData.CleanAllUnusedDatas();
			}
			mAssetManager.CleanAllUnusedModelDatas();
		}
		
		/// <summary>
		/// Compatible when either item has no slot info, or when exactly one of the two is
		/// additional; otherwise the slot infos decide.
		/// </summary>
		private bool StyleItemIsCompatible(TallenorDressStyleCategoryItemData pItemData, TallenorDressStyleCategoryItemData pOtherItemData)
		{
			if (pItemData.linkedSlotItemInfo == null || pOtherItemData.linkedSlotItemInfo == null) return true;
			
			if (pItemData.linkedAssetItemInfo.isAdditional && !pOtherItemData.linkedAssetItemInfo.isAdditional) return true;
			if (!pItemData.linkedAssetItemInfo.isAdditional && pOtherItemData.linkedAssetItemInfo.isAdditional) return true;
			
			return pItemData.linkedSlotItemInfo.IsCompatible(pOtherItemData.linkedSlotItemInfo);
		}
		
		/// <summary>
		/// Merges the slot info of worn, non-basic items in the UI category's categories. With no
		/// category or no matching item, the result has a zero mask and 32 zeroed layer codes.
		/// </summary>
		public TallenorDressSlotItemInfo CollectDressedUICategorySlotInfo(TallenorUIDressCategoryData pUICategoryData)
		{
			TallenorDressSlotItemInfo result = new TallenorDressSlotItemInfo();
			result.slotMaskCode = 0;
			result.slotLayerMaskCodes = new byte[32];
			
			if (pUICategoryData == null) return result;
			
			string[] categories = pUICategoryData.Categories;
            if (categories == null || categories.Length <= 0) return result;
			
			foreach(TallenorDressStyleCategoryItemData itemData in mCurrStyleItemDatas.Values)
			{
				TallenorDressStyleItemInfo itemInfo = itemData.StyleItemInfo;
				
				// Basic items are recognised by item name in the basic map and left out.
				if (mInitStyleItemDatas.ContainsKey(itemInfo.name)) continue;
				
				foreach (string category in categories)
				{
					if (itemInfo.category == category)
					{
						result.AddSlotItemInfo(itemData.linkedSlotItemInfo);
						break;
					}
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Copies the bundle's shared material for this shader, so property changes stay on this
		/// item, then applies common and skin properties.
		/// </summary>
		private Material StyleItemGenerateMaterial(TallenorDressMaterialInfo pMaterialInfo, string pSkinName, TallenorDressModelPackBundleRefData pBundleData)
		{
			Material result = new Material(pBundleData.UseMaterial(pMaterialInfo.shaderName));
			
			StyleItemUpdateMaterialInfo(result, pMaterialInfo, pSkinName, pBundleData);
			
			return result;
		}
		
		/// <summary>
		/// Applies common properties, then those of the first skin entry whose name matches
		/// pSkinName. skinNames and skinPropertyInfos are parallel, and a skin value set after a
		/// common one wins for the same property.
		/// </summary>
		private void StyleItemUpdateMaterialInfo(Material pMaterial, TallenorDressMaterialInfo pMaterialInfo, string pSkinName, TallenorDressModelPackBundleRefData pBundleData)
		{
			if (pMaterialInfo.commonPropertyInfo != null)
			{
				StyleItemSetMaterialPropertyInfo(pMaterial, pMaterialInfo.commonPropertyInfo, pBundleData);
			}
			
			if (pMaterialInfo.skinNames != null)
			{
				for (int i = 0; i < pMaterialInfo.skinNames.Length; i++)
				{
					if (pMaterialInfo.skinNames[i] == pSkinName)
					{
						StyleItemSetMaterialPropertyInfo(pMaterial, pMaterialInfo.skinPropertyInfos[i], pBundleData);
						break;
					}
				}
			}
		}
		
		/// <summary>
		/// Undoes StyleItemUpdateMaterialInfo for the same skin. Only textures are undone, by
		/// releasing their bundle use and clearing the slot; colours and floats keep their values.
		/// </summary>
		private void StyleItemResumeMaterialInfo(Material pMaterial, TallenorDressMaterialInfo pMaterialInfo, string pSkinName, TallenorDressModelPackBundleRefData pBundleData)
		{
			if (pMaterialInfo.commonPropertyInfo != null)
			{
				StyleItemUnsetMaterialPropertyInfo(pMaterial, pMaterialInfo.commonPropertyInfo, pBundleData);
			}
			
			if (pMaterialInfo.skinNames != null)
			{
				for (int i = 0; i < pMaterialInfo.skinNames.Length; i++)
				{
					if (pMaterialInfo.skinNames[i] == pSkinName)
					{
						StyleItemUnsetMaterialPropertyInfo(pMaterial, pMaterialInfo.skinPropertyInfos[i], pBundleData);
						break;
					}
				}
			}
		}
		
		/// <summary>
		/// Property names and values come as parallel arrays. Each texture is taken from the
		/// bundle, which records its use, and given the listed aniso level before it is set.
		/// </summary>
		private void StyleItemSetMaterialPropertyInfo(Material pMaterial, TallenorDressMaterialPropertyInfo pPropertyInfo, TallenorDressModelPackBundleRefData pBundleData)
		{
			if (pPropertyInfo.texturePropertys != null)
			{
				for (int i = 0; i < pPropertyInfo.texturePropertys.Length; i++)
				{
					Texture texture = pBundleData.UseTexture(pPropertyInfo.textures[i]);
					// anisoLevel belongs to the texture asset itself, so every material using that
					// texture sees the change.
					texture.anisoLevel = pPropertyInfo.textureAnisoLevels[i];
					pMaterial.SetTexture(pPropertyInfo.texturePropertys[i], texture);
				}
			}
			
			if (pPropertyInfo.colorePropertys != null)
			{
				for (int j = 0; j < pPropertyInfo.colorePropertys.Length; j++)
				{
					pMaterial.SetColor(pPropertyInfo.colorePropertys[j], pPropertyInfo.coloreValues[j]);
				}
			}
			
			if (pPropertyInfo.floatPropertys != null)
			{
				for (int k = 0; k < pPropertyInfo.floatPropertys.Length; k++)
				{
					pMaterial.SetFloat(pPropertyInfo.floatPropertys[k], pPropertyInfo.floatValues[k]);
				}
			}
		}
		
		private void StyleItemUnsetMaterialPropertyInfo(Material pMaterial, TallenorDressMaterialPropertyInfo pPropertyInfo, TallenorDressModelPackBundleRefData pBundleData)
		{
			if (pPropertyInfo.texturePropertys != null)
			{
				for (int i = 0; i < pPropertyInfo.texturePropertys.Length; i++)
				{
					pBundleData.UnuseTexture(pPropertyInfo.textures[i]);
					pMaterial.SetTexture(pPropertyInfo.texturePropertys[i], null);
				}
			}
		}
		#endregion
		
		#region - Public
		/// <summary>
		/// Picks the background list of the style pack that dominates the outfit. Each worn item
		/// adds its category weight to its pack, and the highest total wins. For example, items
		/// from pack P with weights 3 and 2 beat one item from Q with 4, by 5 to 4. Ties keep the
		/// pack met first, starting at -1 lets a zero total win, and the result is null when no
		/// worn item has category info.
		/// </summary>
		public string[] DressPriorityBackgroundNames
		{
			get
			{
				Dictionary<TallenorDressStylePackInfo, int> weightMap = new Dictionary<TallenorDressStylePackInfo, int>();
				foreach (TallenorDressStyleCategoryItemData itemData in mCurrStyleItemDatas.Values)
				{
					TallenorDressStylePackInfo packInfo = itemData.linkedIconPackBundleData.IconPackInfo as TallenorDressStylePackInfo;
					TallenorDressStyleItemInfo itemInfo = itemData.StyleItemInfo;
					TallenorDressGlobalCatetoryInfo categoryInfo = mAssetManager.GetDressCategoryInfo(itemInfo.category);
					if (categoryInfo != null)
					{
						if (!weightMap.ContainsKey(packInfo))
						{
							weightMap.Add(packInfo, categoryInfo.weight);
						}
						else
						{
							weightMap[packInfo] = weightMap[packInfo] + categoryInfo.weight;
						}
					}
					else
					{
						Debug.LogWarning("MainController->DressPriorityBackgroundNames: can NOT found weight for style pack [" + itemInfo.category + "].");
					}
				}
				
				TallenorDressStylePackInfo resultPack = null;
				int maxWeight = -1;
				foreach (KeyValuePair<TallenorDressStylePackInfo, int> pair in weightMap)
				{
					if (pair.Value > maxWeight)
					{
						resultPack = pair.Key;
						maxWeight = pair.Value;
					}
				}
				
				if (resultPack == null) return null;
				
				return resultPack.prioBgs;
			}
		}
		
		/// <summary>
		/// Attaches a fresh light effect to an item's mesh, first destroying effects already under
		/// it so they do not stack. pFactor scales the new instance's emit ratios and pIsLooped
		/// sets looping. Sound plays only if pSoundEnabled is set, sound is not disabled and an
		/// AudioSource exists. Additional items resolve to their main item's mesh.
		/// </summary>
		private void DressShowDressedEffect(TallenorDressStyleCategoryItemData pItemData, float pFactor, bool pIsLooped, bool pSoundEnabled)
		{
			if (DressLightEffectObjectPrefab == null)
			{
				Debug.LogWarning("TallenorDressMainController->DressShowDressedEffect: dress light effect prefab is null, will not show any effect.");
				return;
			}
			
			// An item without a renderer entry shows nothing.
			if (!mDressedSytleItemLinkedRenderers.ContainsKey(pItemData.itemInfo.name)) return;
			
			SkinnedMeshRenderer smr = mDressedSytleItemLinkedRenderers[pItemData.itemInfo.name];
			
			TallenorSkinnedMeshParticleEffect[] effects = smr.GetComponentsInChildren<TallenorSkinnedMeshParticleEffect>();
			if (effects != null)
			{
				foreach (TallenorSkinnedMeshParticleEffect effect in effects)
				{
					Destroy(effect.gameObject);
				}
			}
			
			GameObject effectObject = GameObject.Instantiate(DressLightEffectObjectPrefab);
			
			if (effectObject != null)
			{
				effectObject.transform.parent = smr.transform;
				effectObject.transform.localPosition = Vector3.zero;
				effectObject.transform.localRotation = Quaternion.identity;
				effectObject.transform.localScale = Vector3.one;
				
				TallenorSkinnedMeshParticleEffect effectScript = effectObject.GetComponent<TallenorSkinnedMeshParticleEffect>();
				effectScript.isLooped = pIsLooped;
				effectScript.emitCountRatioMin *= pFactor;
				effectScript.emitCountRatioMax *= pFactor;
				
				if (pSoundEnabled)
				{
					if (!DressSoundEffectDisabled && effectScript.GetComponent<AudioSource>() != null)
					{
						effectScript.GetComponent<AudioSource>().Play();
					}
				}
			}
		}
		
		/// <summary>
		/// When pIsShowed is false, stops the suit effect. Otherwise it plays the effect and stops
		/// it after pDuration seconds, unless another start has changed the generation in the
		/// meantime. For example, from -1, starts at 0 s and 4 s get ids 0 and 1. At 10 s the first
		/// run sees 1 and leaves the effect running; the second run stops it at 14 s.
		/// </summary>
		private IEnumerator DressShowSuitEffect(bool pIsShowed, float pDuration)
		{
			if (mCharacterSuitEffect == null)
			{
				Debug.LogWarning("TallenorDressMainController->DressShowSuitEffect: main character suit effect object not be set, will not show any effect.");
				yield break;
			}
			
			if (!pIsShowed)
			{
				mCharacterSuitEffect.Stop();
				mCharacterSuitEffectId = -1;

				if (mCharacterSuitEffect.GetComponent<AudioSource>() != null)
				{
					mCharacterSuitEffect.GetComponent<AudioSource>().Stop();
				}
			}
			else
			{
				if (!DressSoundEffectDisabled && 
					mCharacterSuitEffect.GetComponent<AudioSource>() != null)
				{
					mCharacterSuitEffect.GetComponent<AudioSource>().Play();
				}
				
				// Compared again after the wait to tell whether this run is still the latest.
				int currId = ++mCharacterSuitEffectId;
				mCharacterSuitEffect.Play();
				yield return new WaitForSeconds(pDuration);
				if (mCharacterSuitEffectId == currId)
				{
					mCharacterSuitEffect.Stop();
					mCharacterSuitEffectId = -1;
				}
			}
		}
		
		/// <summary>
		/// Five-second suit effect for photos, played whether or not a suit is worn.
		/// </summary>
		public void DressShowPhotoSuitEffect()
		{
			StartCoroutine(DressShowSuitEffect(true, 5));
		}
		
		/// <summary>
		/// Shows a non-looping effect, with emit ratios scaled by 4 and sound allowed, on every
		/// worn item whose category asks for it in photos.
		/// </summary>
		public void DressShowPhotoDressedEffect()
		{
			foreach (TallenorDressStyleCategoryItemData itemData in mCurrStyleItemDatas.Values)
			{
				if (mAssetManager.ShouldShowPhotoDressedEffect(itemData.StyleItemInfo.category))
				{
					DressShowDressedEffect(itemData, 4, false, true);
				}
			}
		}
		
		/// <summary>
		/// Limits idle special animations to those allowed by every worn item that declares any.
		/// The lists are intersected, and items without a list add no limit: [wave, spin] and
		/// [spin, jump] leave [spin]. If no item declares a list, all special animations stay; an
		/// empty intersection passes null as the special list. All other settings are copied from
		/// the asset manager's available data.
		/// </summary>
		private void UpdateCharacterIdleAnimations()
		{
			List<string> specAnimNames = null;
			
			foreach(TallenorDressStyleCategoryItemData itemData in mCurrStyleItemDatas.Values)
			{
				string[] animNames = GetStyleItemSpecialAnimationNames(itemData);
				if (animNames == null) continue;
				
				if (specAnimNames == null)
				{
					specAnimNames = new List<string>(animNames);
					continue;
				}
				
				List<string> willRemoveNames = new List<string>();
				foreach (string currAnimName in specAnimNames)
				{
					bool findIt = false;
					foreach (string nextAnimName in animNames)
					{
						if (nextAnimName == currAnimName)
						{
							findIt = true;
							break;
						}
					}
					
					if (!findIt)
					{
						willRemoveNames.Add(currAnimName);
					}
				}
				
				foreach (string name in willRemoveNames)
				{
					specAnimNames.Remove(name);
				}
				
				// Once the intersection is empty, later items cannot change it.
				if (specAnimNames.Count <= 0) break;
			}
			
			TallenorRoleIdleAnimPlayerData availableAnimData = mAssetManager.RoleAvailableIdleAnimPlayerData;
			
			List<TallenorRoleIdleAnimData> availableSpecAnimDatas = null;
			
			if (specAnimNames == null)
			{
				availableSpecAnimDatas = availableAnimData.SpecialAnimDatas;
			}
			else if (specAnimNames.Count > 0)
			{
				availableSpecAnimDatas = new List<TallenorRoleIdleAnimData>();
				List<TallenorRoleIdleAnimData> oriSpecAnimDatas = availableAnimData.SpecialAnimDatas;
				// The order follows the intersected names, and every available entry with a
				// matching name is included.
				foreach (string animName in specAnimNames)
				{
					foreach (TallenorRoleIdleAnimData oriAnimData in oriSpecAnimDatas)
					{
						if (oriAnimData.AnimName == animName)
						{
							availableSpecAnimDatas.Add(oriAnimData);
						}
					}
				}
			}
			
			TallenorRoleIdleAnimPlayerData currAnimData = new TallenorRoleIdleAnimPlayerData
				(
					availableAnimData.SwitchMode, 
					availableAnimData.SwitchProbability, 
					availableAnimData.BasicAnimData, 
					availableSpecAnimDatas, 
					availableAnimData.BasicToSpecialAnimData, 
					availableAnimData.SpecialToBasicAnimData
				);
			
			// Needs an animation player on the bound character.
			mCharacterAnimPlayer.UpdateAnimationDatas(currAnimData, true, true);
		}
		
		/// <summary>
		/// An item's own special animation list takes precedence over its category's list; empty
		/// arrays count as none.
		/// </summary>
		private string[] GetStyleItemSpecialAnimationNames(TallenorDressStyleCategoryItemData pItemData)
		{
			TallenorDressStyleItemInfo itemInfo = pItemData.StyleItemInfo;
			if (itemInfo.specAnims != null && itemInfo.specAnims.Length > 0) return itemInfo.specAnims;
			
			TallenorDressGlobalCatetoryInfo categoryInfo = mAssetManager.GetDressCategoryInfo(itemInfo.category);
			if (categoryInfo != null && categoryInfo.specAnims != null && categoryInfo.specAnims.Length > 0) return categoryInfo.specAnims;
			
			return null;
		}
		
		public void SwitchCharacterIdleAnimation()
		{
			mCharacterAnimPlayer.SwitchAnimation(true);
		}
		
		/// <summary>
		/// Stopping disables the player and stops the character's Animation. Resuming enables the
		/// player, plays the Animation and switches to a new idle. Without a player it returns
		/// early; otherwise the character needs an Animation component.
		/// </summary>
		public void StopCharacterIdleAnimation(bool pIsStoped)
		{
			if(mCharacterAnimPlayer == null)
			{
				return;
			}
			
			mCharacterAnimPlayer.enabled = !pIsStoped;
			if (pIsStoped)
			{
				mCharacterAnimPlayer.StopAnimation();
				mCharacterTrans.GetComponent<Animation>().Stop();
				mCharacterAnimPlayer.enabled = false;
			}
			else
			{
				mCharacterAnimPlayer.enabled = true;
				mCharacterTrans.GetComponent<Animation>().Play();
				mCharacterAnimPlayer.SwitchAnimation(true);
			}
		}
		
		/// <summary>
		/// Finds the worn main item whose mesh is on pObj. Additional items share their main item's
		/// renderer, so several keys can match; those keys are passed over. Returns null when pObj
		/// has no SkinnedMeshRenderer or no main item uses it.
		/// </summary>
		public TallenorDressStyleCategoryItemData GetDressStyleCategoryItemData(GameObject pObj)
		{
			SkinnedMeshRenderer smr = pObj.GetComponent<SkinnedMeshRenderer>();
			if (smr)
			{
				foreach (KeyValuePair<string, SkinnedMeshRenderer> pair in mDressedSytleItemLinkedRenderers)
				{
					if (pair.Value == smr)
					{
						string itemName = pair.Key;
						if (mCurrStyleItemDatas.ContainsKey(itemName))
						{
							TallenorDressStyleCategoryItemData itemData = mCurrStyleItemDatas[itemName];
							if (!itemData.linkedAssetItemInfo.isAdditional)//我认为附加在伙伴身上的配饰不应该可以点击
							{
								return itemData;
							}
						}
					}
				}
			}
			
			return null;
		}
		
		public TallenorDressStyleCategoryItemData CurrStyleItemData(string itemName)
		{
			if (mCurrStyleItemDatas.ContainsKey(itemName))
			{
				return mCurrStyleItemDatas[itemName];
			}
			
			return null;
		}
		
		/// <summary>
		/// Item names unlocked as rewards during this run; PlayerPrefs holds the copy that lasts
		/// between runs.
		/// </summary>
		private List<string> mRewardUnlockedDressItems = null;
		/// <summary>
		/// Records a reward unlock in memory and stores the name as a PlayerPrefs key with value 1,
		/// saving at once. An empty name is ignored.
		/// </summary>
		public void AddRewardUnlockDressItem(string pItemName)
		{
			if (string.IsNullOrEmpty(pItemName)) return;
			
			if (mRewardUnlockedDressItems == null) mRewardUnlockedDressItems = new List<string>();
			if (!mRewardUnlockedDressItems.Contains(pItemName)) mRewardUnlockedDressItems.Add(pItemName);
            Debug.Log("注 保存解锁项目");
            PlayerPrefs.SetInt(pItemName, 1);
            PlayerPrefs.Save();
        }
		
		/// <summary>
		/// PlayerPrefs is checked first. A stored 1 counts as unlocked and is copied into the
		/// in-memory list; any other stored value counts as locked. Names never stored fall back to
		/// the in-memory list.
		/// </summary>
		public bool DressItemIsRewardUnlocked(string pItemName)
		{
			if (string.IsNullOrEmpty(pItemName)) return false;
			Debug.Log("注 DressItemIsRewardUnlocked: " + pItemName);
        if (PlayerPrefs.HasKey(pItemName))
            {
                Debug.Log("注 重定向解锁项目的获取");
                bool result = PlayerPrefs.GetInt(pItemName) == 1;
                if (result)
                    AddRewardUnlockDressItem(pItemName);
                return result;
            }
			
			return mRewardUnlockedDressItems != null && mRewardUnlockedDressItems.Contains(pItemName);
		}
		#endregion
	}
}
