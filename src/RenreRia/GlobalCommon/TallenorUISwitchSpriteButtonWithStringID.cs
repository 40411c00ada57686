/*
 * A switch sprite button that also carries a string identifier, exposed through
 * ITallenorUIStringIdentifier; Init runs the base setup first, then routes the serialized field
 * through that property.
 */
using UnityEngine;


namespace RenreRia.GlobalCommon
{
	# region class - TallenorUISwitchSpriteButtonWithStringID

	[AddComponentMenu("RenreRia/Global Common/UI/Sprite Button")]
	public class TallenorUISwitchSpriteButtonWithStringID : TallenorUISwitchSpriteButton, ITallenorUIStringIdentifier
	{
		public string	stringId;


		public string StringIdentifier
		{
			get { return stringId; }
			set { stringId = value; }
		}


		protected override void Init()
		{
			base.Init();

			StringIdentifier = stringId;
		}
	}

	# endregion
}
