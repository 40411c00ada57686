/*
 * Runs the idle cycle as a small state machine that Update advances by counting down the current
 * clip's length. UpdateAnimationDatas stores the settings and can restart the cycle at once, and
 * SwitchAnimation begins the basic step. When a step ends, the next one is chosen: basic may move
 * to a special through the optional transition, a special returns through its optional transition,
 * and any step that cannot play falls back to basic or stops. Looped audio belongs to its step and
 * is stopped before the next animation starts.
 */
using UnityEngine;
using RenreRia.DressOrganization;

namespace RenreRia.GlobalCommon
{
	// Plays the role's basic idle animation; at the end of each basic loop it may switch (SwitchProbability)
	// to a random special one, through the basic-to-special and special-to-basic animations when given.
	[AddComponentMenu("RenreRia/Global Common/Common/Role Idle Animation Player")]
	public class TallenorRoleIdleAnimationPlayer : MonoBehaviour
	{
		private enum PlayStep
		{
			None,
			Basic,
			BasicToSpecial,
			Special,
			SpecialToBasic,
		}

		private TallenorRoleIdleAnimPlayerData mAnimDatas = null;
		private PlayStep mPlayStep = PlayStep.None;
		private TallenorRoleIdleAnimData mCurrAnimData = null;
		private TallenorRoleIdleAnimData mNextSpecialAnimData = null;
		private float mCurrAnimRemainingTime = 0f;
		/// <summary>
		/// Kept so that every later step in the cycle uses the fade mode of the last
		/// SwitchAnimation call.
		/// </summary>
		private bool mCrossFade = false;


		public void UpdateAnimationDatas(TallenorRoleIdleAnimPlayerData pAnimDatas, bool pSwitchImmediately, bool pCrossFade)
		{
			mAnimDatas = pAnimDatas;

			if (pSwitchImmediately)
				SwitchAnimation(pCrossFade);
		}

		// (re)starts the idle cycle with the basic animation
		public void SwitchAnimation(bool pCrossFade)
		{
			mCrossFade = pCrossFade;

			// If the basic animation cannot play (no data, no Animation component, or no such
			// clip), everything stops, including looped audio.
			if (mAnimDatas == null || !PlayStepAnimation(PlayStep.Basic, mAnimDatas.BasicAnimData))
				StopAnimation();
		}

		public void StopAnimation()
		{
			StopAnimAudio();

			mPlayStep = PlayStep.None;
			mCurrAnimData = null;
			mNextSpecialAnimData = null;
		}


		void Update()
		{
			if (mPlayStep == PlayStep.None)
				return;

			// At most one step advances per frame. Time that overshoots the end is dropped,
			// because the next step sets a fresh length.
			mCurrAnimRemainingTime -= Time.deltaTime;
			if (mCurrAnimRemainingTime > 0f)
				return;

			switch (mPlayStep)
			{
				case PlayStep.Basic:
					mNextSpecialAnimData = PickSpecialAnimData();
					// When no special is chosen, the basic animation replays from the start.
					if (mNextSpecialAnimData == null)
						SwitchAnimation(mCrossFade);
					else if (!PlayStepAnimation(PlayStep.BasicToSpecial, mAnimDatas.BasicToSpecialAnimData))
						PlaySpecialAnimation();
					break;

				case PlayStep.BasicToSpecial:
					PlaySpecialAnimation();
					break;

				case PlayStep.Special:
					// Without a special-to-basic transition, the cycle goes straight back to
					// basic.
					if (!PlayStepAnimation(PlayStep.SpecialToBasic, mAnimDatas.SpecialToBasicAnimData))
						SwitchAnimation(mCrossFade);
					break;

				case PlayStep.SpecialToBasic:
					SwitchAnimation(mCrossFade);
					break;
			}
		}

		private TallenorRoleIdleAnimData PickSpecialAnimData()
		{
			// The list is checked before Random.value is read, so an empty list never draws a
			// random number.
			if (mAnimDatas.SpecialAnimDatas == null || mAnimDatas.SpecialAnimDatas.Count == 0)
				return null;

			// For example, with probability 0.3, a draw of 0.25 switches and a draw of 0.5 replays
			// basic.
			if (Random.value >= mAnimDatas.SwitchProbability)
				return null;

			// The integer Random.Range excludes its upper bound, so every index from 0 to Count -
			// 1 can be picked.
			return mAnimDatas.SpecialAnimDatas[Random.Range(0, mAnimDatas.SpecialAnimDatas.Count)];
		}

		private void PlaySpecialAnimation()
		{
			if (!PlayStepAnimation(PlayStep.Special, mNextSpecialAnimData))
				SwitchAnimation(mCrossFade);
		}

		private bool PlayStepAnimation(PlayStep pStep, TallenorRoleIdleAnimData pAnimData)
		{
			Animation tAnimation = GetComponent<Animation>();
			// A failed check returns false with no state changed, leaving each caller to pick its
			// own fallback.
			if (pAnimData == null || tAnimation == null)
				return false;

			AnimationClip tClip = tAnimation.GetClip(pAnimData.AnimName);
			if (tClip == null)
				return false;

			// This must run before mCurrAnimData is replaced, because StopAnimAudio reads the
			// previous step's audio from it.
			StopAnimAudio();

			if (mCrossFade)
				tAnimation.CrossFade(pAnimData.AnimName);
			else
				tAnimation.Play(pAnimData.AnimName);

			float tSpeed = Mathf.Abs(tAnimation[pAnimData.AnimName].speed);
			// Abs handles reversed playback. A 2 s clip at speed 0.5 counts 4 s, and at speed 0
			// the plain clip length is used.
			mCurrAnimRemainingTime = tSpeed > 0f ? tClip.length / tSpeed : tClip.length;
			mPlayStep = pStep;
			mCurrAnimData = pAnimData;

			PlayAnimAudio(pAnimData.AnimAudioData);
			return true;
		}

		private void PlayAnimAudio(TallenorRoleIdleAnimAudioData pAudioData)
		{
			if (!TallenorGlobalDefs.Settings_MusicIsOn || pAudioData == null || string.IsNullOrEmpty(pAudioData.AudioResourceName))
				return;

			// The clip is loaded through Resources each time a step plays. A wrong path plays
			// nothing.
			AudioClip tClip = Resources.Load(pAudioData.AudioResourceName, typeof(AudioClip)) as AudioClip;
			if (tClip == null)
				return;

			AudioSource tSource = GetComponent<AudioSource>();
			if (tSource == null)
			{
				tSource = gameObject.AddComponent<AudioSource>();
				// An added source has playOnAwake off, so it plays only when told to.
				tSource.playOnAwake = false;
			}

			if (pAudioData.AudioIsLoop)
			{
				tSource.clip = tClip;
				tSource.loop = true;
				tSource.Play();
			}
			else
			{
				// A one-shot clip is not stopped by StopAnimAudio, which acts only on looped
				// audio.
				tSource.PlayOneShot(tClip);
			}
		}

		private void StopAnimAudio()
		{
			if (mCurrAnimData == null || mCurrAnimData.AnimAudioData == null || !mCurrAnimData.AnimAudioData.AudioIsLoop)
				return;

			AudioSource tSource = GetComponent<AudioSource>();
			// The source is stopped only if it still plays the looped clip of the current step.
			// The clip name is compared with the file-name part of the resource path, so a path
			// such as Audio/Idle matches a clip named Idle.
			if (tSource != null && tSource.clip != null && tSource.clip.name == System.IO.Path.GetFileName(mCurrAnimData.AnimAudioData.AudioResourceName))
				tSource.Stop();
		}
	}
}
