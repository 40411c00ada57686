/*
 * Settings for TallenorRoleIdleAnimationPlayer: the basic loop, the special animations to choose
 * from, the optional transition animations, and the chance to switch. Everything is set once in
 * the constructor and exposed only through getters. The special list is kept as passed, so the
 * caller's later edits show through SpecialAnimDatas.
 */
using System.Collections.Generic;
using RenreRia.GlobalCommon;

namespace RenreRia.DressOrganization {
	//how the idle player picks the next special animation
	public enum TallenorRoleIdleAnimSwitchMode {
		Random,
		Sequence
	}

	public class TallenorRoleIdleAnimPlayerData {
		private TallenorRoleIdleAnimSwitchMode mSwitchMode;
		/// <summary>
		/// The player compares this with Random.value, which lies in [0, 1]. A value of 0 or below
		/// never switches; a value of 1 switches except when Random.value is exactly 1.
		/// </summary>
		private float mSwitchProbability;
		private TallenorRoleIdleAnimData mBasicAnimData;
		/// <summary>
		/// Null or empty means the basic animation simply repeats.
		/// </summary>
		private List<TallenorRoleIdleAnimData> mSpecialAnimDatas;
		/// <summary>
		/// May be null: after a basic loop the player then goes straight to the special animation.
		/// </summary>
		private TallenorRoleIdleAnimData mBasicToSpecialAnimData;
		/// <summary>
		/// May be null: after a special animation the player then restarts the basic loop directly.
		/// </summary>
		private TallenorRoleIdleAnimData mSpecialToBasicAnimData;

		public TallenorRoleIdleAnimPlayerData(TallenorRoleIdleAnimSwitchMode pSwitchMode, float pSwitchProbability, TallenorRoleIdleAnimData pBasicAnimData, 
			List<TallenorRoleIdleAnimData> pSpecialAnimDatas, TallenorRoleIdleAnimData pBasicToSpecialAnimData, TallenorRoleIdleAnimData pSpecialToBasicAnimData) {
			mSwitchMode = pSwitchMode;
			mSwitchProbability = pSwitchProbability;
			mBasicAnimData = pBasicAnimData;
			mSpecialAnimDatas = pSpecialAnimDatas;
			mBasicToSpecialAnimData = pBasicToSpecialAnimData;
			mSpecialToBasicAnimData = pSpecialToBasicAnimData;
		}

		public TallenorRoleIdleAnimSwitchMode SwitchMode {
			get { return mSwitchMode; }
		}

		//chance to leave the basic animation for a special one after each basic loop
		public float SwitchProbability {
			get { return mSwitchProbability; }
		}

		public TallenorRoleIdleAnimData BasicAnimData {
			get { return mBasicAnimData; }
		}

		public List<TallenorRoleIdleAnimData> SpecialAnimDatas {
			get { return mSpecialAnimDatas; }
		}

		public TallenorRoleIdleAnimData BasicToSpecialAnimData {
			get { return mBasicToSpecialAnimData; }
		}

		public TallenorRoleIdleAnimData SpecialToBasicAnimData {
			get { return mSpecialToBasicAnimData; }
		}
	}
}
