/*
 * A sprite button carrying a GameButtonId, readable and settable through IGameUIButtonIdentifier
 * for code that handles buttons generically.
 */
using UnityEngine;
using RenreRia.GlobalCommon;

[AddComponentMenu("Game/UI/Sprite Button")]
public class GameUISpriteIDButton : TallenorUISpriteButton, IGameUIButtonIdentifier
{
	public GameButtonId	buttonId;


	public GameButtonId ButtonId
	{
		get { return buttonId; }
		set { buttonId = value; }
	}


	protected override void Init()
	{
		base.Init();

		ButtonId = buttonId;
	}
}
