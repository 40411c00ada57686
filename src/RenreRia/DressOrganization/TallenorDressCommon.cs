using RenreRia.GlobalCommon;
using System.Collections.Generic;
using UnityEngine;

namespace RenreRia.DressOrganization
{
    /// <summary>
    /// Step progress data used in Dress Stage.
    /// </summary>
    internal class DressStepProgressData
    {
        /// <summary>
        /// Get the testing step's progress.
        /// </summary>
        /// <returns></returns>
        internal delegate float StepProgressHandler();

        /// <summary>
        /// Get the testing step's progress handling delegate.
        /// </summary>
        private StepProgressHandler mStepProgressHandler;

        /// <summary>
        /// Get the testing step's progress.
        /// </summary>
        public float StepProgress { get { return mStepProgressHandler(); } }
        /// <summary>
        /// The proportion of the whole progress.
        /// </summary>
        public float StepProportion { get; private set; }

        /// <summary>
        /// Init with specified 'StepProgressHandler'.
        /// </summary>
        /// <param name="pStepProgressHandler"></param>
        public DressStepProgressData(float pProportion, StepProgressHandler pStepProgressHandler)
        {
            // StepProgress calls the handler on every read, so the handler must not be null.
            StepProportion = pProportion;
            mStepProgressHandler = pStepProgressHandler;
        }
    }

    /// <summary>
    /// The class to hold the character's data.
    /// </summary>
    internal class DressCharacterData
    {
        public TallenorDressSkinCategoryItemData willSwitchedSkinItemData;

        /// <summary>
        /// Get the renderers map of the style items have been dressed.
        /// </summary>
        public Dictionary<string, SkinnedMeshRenderer> dressedSytleItemLinkedRenderers;

        /// <summary>
        /// Get the character's template bone transform.
        /// </summary>
        public Transform characterRootBoneTrans;

        /// <summary>
        /// Get the character's animation player.
        /// </summary>
        public TallenorRoleIdleAnimationPlayer characterAnimPlayer;

        /// <summary>
        /// Get the character's shadow object.
        /// </summary>
        public TallenorSceneObjectShadow characterShadow;

        /// <summary>
        /// Get the current dresses data map keyed by style category id. Maybe null.
        /// </summary>
        public Dictionary<string, TallenorDressStyleCategoryItemData> currStyleItemDatas;

        /// <summary>
        /// Get the current skin item data. Maybe null.
        /// </summary>
        public TallenorDressSkinCategoryItemData currSkinItemData;

        /// <summary>
        /// Get the current main and additional item map keyed by sub style category id. Maybe null.
        /// </summary>
        public Dictionary<string, TallenorOneToNObjectHolder<string>> currMainAdditionalItemMaps;

        /// <summary>
        /// Get the would added style item data keyed by style category id.
        /// This data collection is NOT the current dresses style need, and it can represent an incremental development to reduce the memory and improve the performance consumption.
        /// </summary>
        public Dictionary<string, TallenorDressStyleCategoryItemData> willAddedStyleItemDatas;

        /// <summary>
        /// Get the would removed style item data keyed by style category id again but not by sub style category because main style item will affect the additinal... 
        /// This data collection is NOT the current dresses style need, and it can represent an incremental development to reduce the memory and improve the performance consumption.
        /// </summary>
        public Dictionary<string, TallenorDressStyleCategoryItemData> willRemovedStyleItemDatas;

        /// <summary>
        /// Get the would switched skin style item data keyed by style category id because skin item data will affect style items data dynamitically.
        /// </summary>
        public Dictionary<string, TallenorDressStyleCategoryItemData> willSwitchedSkinStyleItemDatas;

        /// <summary>
        /// Init with specified parameters.
        /// </summary>
        public DressCharacterData(Transform pCharacterTrans, string pRootBoneName, GameObject pShadowObjectPrefab)
        {
            // All maps are created here even when the character transform is null, so callers
            // never see null maps from a new instance.
            currStyleItemDatas = new Dictionary<string, TallenorDressStyleCategoryItemData>();
            currMainAdditionalItemMaps = new Dictionary<string, TallenorOneToNObjectHolder<string>>();
            // Every new character starts with the manager's random initial skin, not with no skin.
            currSkinItemData = TallenorDressAssetManager.SharedManager.DressRandomInitSkinItemData;
            willAddedStyleItemDatas = new Dictionary<string, TallenorDressStyleCategoryItemData>();
            willRemovedStyleItemDatas = new Dictionary<string, TallenorDressStyleCategoryItemData>();
            willSwitchedSkinItemData = null;
            willSwitchedSkinStyleItemDatas = new Dictionary<string, TallenorDressStyleCategoryItemData>();
            dressedSytleItemLinkedRenderers = new Dictionary<string, SkinnedMeshRenderer>();

            // With no character transform, the root bone, animation player and shadow all stay
            // null.
            if (pCharacterTrans != null)
            {
                // get the target character's specified bone trans by specified name.
                if (!string.IsNullOrEmpty(pRootBoneName))
                {
                    // Enumerating a Transform visits only its direct children, so the root bone
                    // must sit directly under the character.
                    foreach (Transform subTrans in pCharacterTrans)
                    {
                        // get the step out if object has renderer because it maybe some description decals.
                        if (subTrans.GetComponent<Renderer>() != null)
                        {
                            continue;
                        }

                        // The first matching child wins; later children with the same name are
                        // ignored.
                        if (subTrans.name == pRootBoneName)
                        {
                            characterRootBoneTrans = subTrans;
                            break;
                        }
                    }
                }

                // add the idle animation player if NOT existed yet.
                characterAnimPlayer = pCharacterTrans.GetComponent<TallenorRoleIdleAnimationPlayer>();
                // An existing player is reused, so building this data twice for one character does
                // not add a second player.
                if (characterAnimPlayer == null)
                {
                    characterAnimPlayer = pCharacterTrans.gameObject.AddComponent<TallenorRoleIdleAnimationPlayer>();
                }

                // add the shadow plane with specified prefab.
                if (pShadowObjectPrefab != null)
                {
                    GameObject shadowObj = GameObject.Instantiate(pShadowObjectPrefab);
                    if (shadowObj != null)
                    {
                        // The shadow is parented to the character, so it moves and is destroyed
                        // along with it.
                        shadowObj.transform.parent = pCharacterTrans.transform;

                        characterShadow = shadowObj.GetComponent<TallenorSceneObjectShadow>();
                        if (characterShadow == null)
                        {
                            characterShadow = shadowObj.AddComponent<TallenorSceneObjectShadow>();
                        }
                        if (characterShadow != null)
                        {
                            // The shadow object must carry a Renderer on itself, or this line
                            // throws.
                            characterShadow.GetComponent<Renderer>().enabled = false;//for make the CC Model shadow invisible in CC first dress UD page.

                            // If no root bone was found, the shadow keeps its default follow
                            // target.
                            if (characterRootBoneTrans != null)
                            {
                                characterShadow.followingRootTrans = characterRootBoneTrans;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The category data for dress definer.
    /// </summary>
    public abstract class TallenorUIDressCategoryData
    {
        /// <summary>
        /// Get the ui widget date.
        /// </summary>
        public TallenorUIWidgetData UIItemData { get; private set; }

        /// <summary>
        /// Get the target categoris id.
        /// </summary>
        public string[] Categories { get; private set; }

        /// <summary>
        /// Get the widget component which is currently linked by icon.
        /// </summary>
        public ITallenorUIDressCategoryWidget LinkedUICategoryWidget { get; set; }

        /// <summary>
        /// Show this category icon in panel or not.
        /// </summary>
        public bool ShouldShowInPanel { get { return (UIItemData != null && UIItemData.HasContent); } }

        /// <summary>
        /// The name of dress category this element represents.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Only when category data is style type, return proper value and otherwise return NULL.
        /// </summary>
        public abstract List<TallenorDressCategoryItemPackData> CategoryItemPackDatas { get; }

        /// <summary>
        /// Get the isNew staus.
        /// </summary>
        public bool IsNew { get; set; }

        /// <summary>
        /// Init with specified params.
        /// </summary>
        protected TallenorUIDressCategoryData(string pName, TallenorUIWidgetData pUiItemData, string[] pCategories)
        {
            Name = pName;
            UIItemData = pUiItemData;
            Categories = pCategories;
            // Every category counts as new when it is created.
            IsNew = true;
        }

        public override string ToString()
        {
            // Each category is followed by ", ", including the last one; skin categories have no
            // category ids, so they print no categories line.
            string result = GetType() + ": ui item data: {" + UIItemData + "}\n";
            if (Categories != null)
            {
                result += ("categories: {");
                foreach (string category in Categories)
                {
                    result += (category + ", ");
                }
                result += ("}\n");
            }

            return result;
        }
    }

    /// <summary>
    /// The category data for style item.
    /// </summary>
    public class TallenorUIDressStyleCategoryData : TallenorUIDressCategoryData
    {
        public TallenorUIDressStyleCategoryData(string pName, TallenorUIWidgetData pUiItemData, string[] pCategories)
            : base(pName, pUiItemData, pCategories)
        { }

        public override List<TallenorDressCategoryItemPackData> CategoryItemPackDatas
        {
            get
            {
                // A style category with no ids gives null rather than an empty list, so callers
                // must check for null.
                if (Categories == null || Categories.Length <= 0)
                {
                    return null;
                }

                // A new list is built on every read; ids the manager does not know are logged and
                // skipped, so the list can be shorter than Categories or empty.
                List<TallenorDressCategoryItemPackData> result = new List<TallenorDressCategoryItemPackData>(Categories.Length);

                TallenorDressAssetManager mgr = TallenorDressAssetManager.SharedManager;
                foreach (string sCat in Categories)
                {
                    TallenorDressCategoryItemPackData packData = mgr.StyleCategoryData(sCat);
                    if (packData != null)
                    {
                        result.Add(packData);
                    }
                    else
                    {
                        Debug.LogWarning(GetType() + "->CategoryItemPackDatas: can NOT found style category [" + sCat + "]!");
                    }
                }

                return result;
            }
        }
    }

    /// <summary>
    /// The category data for skin item.
    /// </summary>
    public class TallenorUIDressSkinCategoryData : TallenorUIDressCategoryData
    {
        /// <summary>
        /// Skin categories carry no category ids; their single pack comes from the manager's skin
        /// category.
        /// </summary>
        public TallenorUIDressSkinCategoryData(string pName, TallenorUIWidgetData pUiItemData)
            : base(pName, pUiItemData, null)
        { }

        public override List<TallenorDressCategoryItemPackData> CategoryItemPackDatas
        {
            get
            {
                // Unlike the style version, this never returns null; the list holds one pack, or
                // none when the manager has no skin category.
                List<TallenorDressCategoryItemPackData> result = new List<TallenorDressCategoryItemPackData>(1);

                TallenorDressCategoryItemPackData packData = TallenorDressAssetManager.SharedManager.SkinCategoryData;
                if (packData != null)
                {
                    result.Add(packData);
                }
                else
                {
                    Debug.LogWarning(GetType() + "->CategoryItemPackDatas: can NOT found skin category!");
                }

                return result;
            }
        }
    }
}
