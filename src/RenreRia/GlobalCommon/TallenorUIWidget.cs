/*
 * Base types for UI widgets bound to a data object: the data reports whether it has content, and
 * the widget forwards OnClick and OnPress to optional callbacks, running the subclass Init on
 * Start and Clean on OnDestroy.
 */
using UnityEngine;
using System;


namespace RenreRia.GlobalCommon
{
	# region class - TallenorUIWidgetData

	[Serializable]
	public abstract class TallenorUIWidgetData
	{
		public abstract bool HasContent
		{
			get;
		}
	}

	# endregion


	# region class - TallenorUIWidget

	[ExecuteInEditMode]
	public abstract class TallenorUIWidget<T> : MonoBehaviour where T : TallenorUIWidgetData
	{
		public bool			pixelSnap = true;
		public Action<TallenorUIWidget<T>>			onWidgetClicked;
		public Action<TallenorUIWidget<T>, bool>	onWidgetPressed;

		public T	contentData;


		public abstract bool Pressed
		{
			get; set;
		}

		public abstract int Depth
		{
			get; set;
		}


		private void Start()
		{
			Init();
		}

		private void OnDestroy()
		{
			Clean();
		}


		protected virtual void OnClick()
		{
			if (onWidgetClicked != null)
				onWidgetClicked(this);
		}

		/// <summary>
		/// A press goes to onWidgetPressed when that is set; only when neither callback is set does
		/// the widget show the pressed state itself.
		/// </summary>
		protected virtual void OnPress(bool isDown)
		{
			if (onWidgetPressed != null)
				onWidgetPressed(this, isDown);
			else if (onWidgetClicked == null)
				Pressed = isDown;
		}


		protected virtual void Init()
		{
		}

		protected virtual void Clean()
		{
		}
	}

	# endregion
}
