/*
 * Keeps the dressing state for one step of the UI category flow: the slots dressed by earlier
 * steps, and the icon item lists offered in each category for this step. Callers add earlier slot
 * info with AddDressedSlotInfo, test candidate categories or icons against it, and register icon
 * lists per category. DressedSlotInfo then gives back the earlier-step info, or, once icons are
 * registered, the dressed slots of those categories taken from the shared controller.
 */
using System;
using System.Collections.Generic;
using RenreRia;
using RenreRia.DressOrganization;
using UnityEngine;
using UnityEngine.UI;

internal class GameDressUICategoryStepData
{
	#region Constructor
	public GameDressUICategoryStepData()
	{
		// Starts from a zero mask with 32 zeroed layer bytes, which AddDressedSlotInfo then adds
		// into.
		LastStepDressedSlotInfo = new TallenorDressSlotItemInfo();
		LastStepDressedSlotInfo.slotMaskCode = 0;
		LastStepDressedSlotInfo.slotLayerMaskCodes = new byte[32];

		AvailableIconItemDatas = new Dictionary<TallenorUIDressCategoryData, List<TallenorDressIconCategoryItemData>>();
	}
	#endregion // Constructor

	#region Controls
	private TallenorDressSlotItemInfo LastStepDressedSlotInfo { get; set; }
	private Dictionary<TallenorUIDressCategoryData, List<TallenorDressIconCategoryItemData>> AvailableIconItemDatas { get; set; }

	public void AddAvailableIconItemDatas(TallenorUIDressCategoryData pUICategoryData, List<TallenorDressIconCategoryItemData> pIconItemDatas)
	{
		if (pUICategoryData == null)
		{
			return;
		}

		// Null or empty lists are skipped, so every stored category has at least one icon and
		// HasAvailableIconItemData means real choices exist.
		if (pIconItemDatas == null || pIconItemDatas.Count <= 0)
		{
			return;
		}

		// Registering the same category again replaces its earlier list.
		if (AvailableIconItemDatas.ContainsKey(pUICategoryData))
		{
			AvailableIconItemDatas[pUICategoryData] = pIconItemDatas;
		}
		else
		{
			AvailableIconItemDatas.Add(pUICategoryData, pIconItemDatas);
		}
	}

	public List<TallenorDressIconCategoryItemData> GetAvailableIconItemDatas(TallenorUIDressCategoryData pUICategoryData)
	{
		if (!AvailableIconItemDatas.ContainsKey(pUICategoryData))
		{
			return null;
		}

		return AvailableIconItemDatas[pUICategoryData];
	}

	public List<TallenorUIDressCategoryData> AvailableUICategoryDatas
	{
		get
		{
			// Returns null, not an empty list, when nothing is registered; otherwise a new list of
			// the keys.
			if (!HasAvailableIconItemData)
			{
				return null;
			}

			return new List<TallenorUIDressCategoryData>(AvailableIconItemDatas.Keys);
		}
	}

	public bool HasAvailableIconItemData
	{
		get
		{
			return (AvailableIconItemDatas.Count > 0);
		}
	}
	public void AddDressedSlotInfo(TallenorDressSlotItemInfo pOtherSlotInfo)
	{
		LastStepDressedSlotInfo.AddSlotItemInfo(pOtherSlotInfo);
	}

	public bool IsCompatibleWithCategoryData(TallenorDressCategoryItemPackData pCategoryData)
	{
		return LastStepDressedSlotInfo.IsCompatible(pCategoryData.LinkedSlotItemInfo);
	}

	public bool IsCompatibleWithIconItemData(TallenorDressIconCategoryItemData pItemData)
	{
		return LastStepDressedSlotInfo.IsCompatible(pItemData.linkedSlotItemInfo);
	}

	public TallenorDressSlotItemInfo DressedSlotInfo
	{
		get
		{
			if (AvailableIconItemDatas.Count <= 0)
			{
				return LastStepDressedSlotInfo;
			}

			TallenorDressSlotItemInfo resultSlotInfo = null;
			TallenorDressController refDressController = TallenorDressController.SharedController;

			// The first category's slot info becomes the accumulator and the rest are added into
			// it. In this branch the earlier-step info is left out of the result.
			foreach (TallenorUIDressCategoryData aCatergoryData in AvailableIconItemDatas.Keys)
			{
				TallenorDressSlotItemInfo aSlotInfo = refDressController.CollectDressedUICategorySlotInfo(aCatergoryData);
				if (resultSlotInfo == null)
				{
					resultSlotInfo = aSlotInfo;
				}
				else
				{
					resultSlotInfo.AddSlotItemInfo(aSlotInfo);
				}
			}

			return resultSlotInfo;
		}
	}
	#endregion // Controls
}
