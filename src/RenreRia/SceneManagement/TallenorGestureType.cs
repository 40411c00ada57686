/*
 * Gesture kinds as bit flags, so several combine into one value with |.
 */
namespace RenreRia.SceneManagement
{
[System.FlagsAttribute]
public enum TallenorGestureType : int
{
	None			= 0,
	Tap				= (1 << 0),
	Drag			= (1 << 1),
	Pinch			= (1 << 2),
	Swipe			= (1 << 3),
	TwoFingerDrag	= (1 << 4),
	Down			= (1 << 5),
	Up				= (1 << 6),
}
}
