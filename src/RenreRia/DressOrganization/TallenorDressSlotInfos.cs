using System;
using UnityEngine;

namespace RenreRia.DressOrganization {
	//a slot info holds up to 32 slots (bits of slotMaskCode); in each held slot it takes the layers
	// (bits) of its slotLayerMaskCodes entry, a missing entry taking every layer of that slot
	[Serializable]
	public class TallenorDressSlotItemInfo {
		public string name;
		public int slotMaskCode;
		public byte[] slotLayerMaskCodes;

		/// <summary>
		/// a missing table or an index past its end counts as 0xFF, every layer of that slot
		/// </summary>
		private byte SlotLayerMaskCode(int pSlotIndex) {
			if (slotLayerMaskCodes == null || slotLayerMaskCodes.Length <= pSlotIndex) {
				return 0xFF;
			}
			return slotLayerMaskCodes[pSlotIndex];
		}

		public void AddSlotItemInfo(TallenorDressSlotItemInfo pOther) {
			if (pOther == null) {
				return;
			}
			// widened to a full 32 entry table before merging; an unheld slot gets 0 and a held
			// one keeps its layers, e.g. mask 0b101 with no table gives 0xFF, 0, 0xFF and then
			// zeros
			if (slotLayerMaskCodes == null || slotLayerMaskCodes.Length < 32) {
				byte[] tCodes = new byte[32];
				for (int tSlotIndex = 0; tSlotIndex < 32; tSlotIndex ++) {
					tCodes[tSlotIndex] = (slotMaskCode & (1 << tSlotIndex)) != 0 ? SlotLayerMaskCode(tSlotIndex) : (byte)0;
				}
				slotLayerMaskCodes = tCodes;
			}
			for (int tSlotIndex = 0; tSlotIndex < 32; tSlotIndex ++) {
				if ((pOther.slotMaskCode & (1 << tSlotIndex)) != 0) {
					slotLayerMaskCodes[tSlotIndex] |= pOther.SlotLayerMaskCode(tSlotIndex);
				}
			}
			// the masks merge last, after the table was built from the old mask
			slotMaskCode |= pOther.slotMaskCode;
		}

		//compatible when no shared slot has a shared layer
		public bool IsCompatible(TallenorDressSlotItemInfo pOther) {
			if (pOther == null) {
				return true;
			}
			int tSharedSlots = slotMaskCode & pOther.slotMaskCode;
			for (int tSlotIndex = 0; tSlotIndex < 32; tSlotIndex ++) {
				if ((tSharedSlots & (1 << tSlotIndex)) != 0 && (SlotLayerMaskCode(tSlotIndex) & pOther.SlotLayerMaskCode(tSlotIndex)) != 0) {
					return false;
				}
			}
			return true;
		}
	}

	public class TallenorDressSlotPackInfo : ScriptableObject {
		public TallenorDressSlotItemInfo[] items;
	}
}
