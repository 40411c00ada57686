/*
 * Runs a panel's show and hide transitions as a four-state machine: Hide, Appear, Show and
 * Disappear. Appear and Disappear each use the first available way to animate: a named clip on the
 * Animation component, else a coroutine delegate, else an instant finish. On the coroutine path,
 * OnAppeared or OnDisappeared is handed over as the end action; these set the final state and fire
 * the matching callback. Reversing mid-transition starts the opposite transition from the mirrored
 * point, so the panel turns around from where it currently is.
 */
using UnityEngine;
using System;
using System.Collections;


namespace RenreRia.GlobalCommon
{
	# region class - TallenorUITransitionPlayer

	[AddComponentMenu("RenreRia/Global Common/UI/Transition Player")]
	[ExecuteInEditMode]
	public class TallenorUITransitionPlayer : MonoBehaviour
	{
		/// <summary>
		/// Coroutine factory that receives the normalized start point and the end action,
		/// OnAppeared or OnDisappeared, which moves the panel to its final state. The start point
		/// is 0 for a fresh start and higher when resuming a reversed transition.
		/// </summary>
		public delegate IEnumerator	TransitionCoroutneFunc(float pNormalizedTime, Action pEndAction);


		public enum GameUIPanelStatus
		{
			/// <summary>
			/// Hide is 0, so a new component starts hidden because mPanelStatus defaults to it.
			/// </summary>
			Hide = 0,
			Appear,
			Show,
			Disappear,
		};


		public string						appearAnimationClip;
		public string						disappearAnimationClip;
		public TransitionCoroutneFunc		appearCoroutneFunc;
		public TransitionCoroutneFunc		disappearCoroutneFunc;
		public Action<TallenorUITransitionPlayer>	onUIAppeared;
		public Action<TallenorUITransitionPlayer>	onUIDisappeared;


		private GameUIPanelStatus		mPanelStatus;


		private void OnAppeared()
		{
			mPanelStatus = GameUIPanelStatus.Show;

			if (onUIAppeared != null)
				onUIAppeared(this);
		}

		private void OnDisappeared()
		{
			mPanelStatus = GameUIPanelStatus.Hide;

			if (onUIDisappeared != null)
				onUIDisappeared(this);
		}


		public bool IsHided
		{
			get { return mPanelStatus == GameUIPanelStatus.Hide; }
		}

		public bool IsShowed
		{
			get { return mPanelStatus == GameUIPanelStatus.Show; }
		}


		public void Appear()
		{
			// Both states are looked up on every call. A missing Animation component or an unknown
			// clip name gives null, which falls through to the coroutine or instant path.
			AnimationState	appearAnimation		= (GetComponent<Animation>() != null) ? GetComponent<Animation>()[appearAnimationClip] : null;
			AnimationState	disappearAnimation	= (GetComponent<Animation>() != null) ? GetComponent<Animation>()[disappearAnimationClip] : null;

			// There is no case for Appear, so calling Appear during an appear transition leaves it
			// running untouched; calling it while Show fires onUIAppeared again.
			switch (mPanelStatus)
			{
			case GameUIPanelStatus.Hide:
				if (appearAnimation != null)
				{
					// A fresh appear restarts the clip from its beginning.
					appearAnimation.normalizedTime = 0.0f;

					mPanelStatus = GameUIPanelStatus.Appear;

					GetComponent<Animation>().Play(appearAnimation.name);
				}
				else if (appearCoroutneFunc != null)
				{
					mPanelStatus = GameUIPanelStatus.Appear;

					StartCoroutine(appearCoroutneFunc(0.0f, OnAppeared));
				}
				else
					OnAppeared();
				break;

			case GameUIPanelStatus.Show:
				OnAppeared();
				break;

			case GameUIPanelStatus.Disappear:
				// Mirrors the disappear progress: a Disappear that reached 0.3 makes Appear start
				// at 0.7. With no disappear clip, it starts from 0.
				float	normalizedTime = (disappearAnimation != null) ? 1.0f - disappearAnimation.normalizedTime : 0.0f;
				if (appearAnimation != null)
				{
					appearAnimation.normalizedTime = normalizedTime;

					mPanelStatus = GameUIPanelStatus.Appear;

					GetComponent<Animation>().Play(appearAnimation.name);
				}
				else if (appearCoroutneFunc != null)
				{
					mPanelStatus = GameUIPanelStatus.Appear;

					StartCoroutine(appearCoroutneFunc(normalizedTime, OnAppeared));
				}
				else
					OnAppeared();
				break;
			}
		}

		public void Disappear()
		{
			AnimationState	appearAnimation		= (GetComponent<Animation>() != null) ? GetComponent<Animation>()[appearAnimationClip] : null;
			AnimationState	disappearAnimation	= (GetComponent<Animation>() != null) ? GetComponent<Animation>()[disappearAnimationClip] : null;

			// Calling Disappear during a disappear transition does nothing; calling it while Hide
			// fires onUIDisappeared again.
			switch (mPanelStatus)
			{
			case GameUIPanelStatus.Hide:
				OnDisappeared();
				break;

			case GameUIPanelStatus.Appear:
				// An Appear interrupted at 0.25 starts Disappear at 0.75, or at 0 when there is no
				// appear clip.
				float	normalizedTime = (appearAnimation != null) ? 1.0f - appearAnimation.normalizedTime : 0.0f;
				if (disappearAnimation != null)
				{
					disappearAnimation.normalizedTime = normalizedTime;

					mPanelStatus = GameUIPanelStatus.Disappear;

					GetComponent<Animation>().Play(disappearAnimation.name);
				}
				else if (disappearCoroutneFunc != null)
				{
					mPanelStatus = GameUIPanelStatus.Disappear;

					StartCoroutine(disappearCoroutneFunc(normalizedTime, OnDisappeared));
				}
				else
					OnDisappeared();
				break;

			case GameUIPanelStatus.Show:
				if (disappearAnimation != null)
				{
					disappearAnimation.normalizedTime = 0.0f;

					mPanelStatus = GameUIPanelStatus.Disappear;

					GetComponent<Animation>().Play(disappearAnimation.name);
				}
				else if (disappearCoroutneFunc != null)
				{
					mPanelStatus = GameUIPanelStatus.Disappear;

					StartCoroutine(disappearCoroutneFunc(0.0f, OnDisappeared));
				}
				else
					OnDisappeared();
				break;
			}
		}
	}

	# endregion
}
