/// <summary>
/// Lets UI buttons built on different base classes expose one readable and settable GameButtonId.
/// </summary>
public interface IGameUIButtonIdentifier
{
	GameButtonId ButtonId { get; set; }
}
