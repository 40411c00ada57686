using UnityEngine;
using RenreRia.SceneManagement;

// The gesture hint icons: a child named after each TallenorGestureType ("Tap", "Drag", "Pinch"…).
[AddComponentMenu("Game/UI/Gesture Panel")]
public class GameGesturePanel : MonoBehaviour
{
	// shows the icons of the given gestures only (null or empty: none)
	public void ResetShowedGestureTypes(TallenorGestureType[] pGestureTypes)
	{
		TallenorGestureType tShowedTypes = TallenorGestureType.None;
		if (pGestureTypes != null)
		{
			foreach (TallenorGestureType tType in pGestureTypes)
				tShowedTypes |= tType;
		}

		foreach (Transform tIcon in transform)
		{
			TallenorGestureType tType = IconGestureType(tIcon);
			// An icon shows only when all of its flag bits are among the requested types. Children
			// whose names match no member map to None and stay hidden.
			tIcon.gameObject.SetActive(tType != TallenorGestureType.None && (tShowedTypes & tType) == tType);
		}
	}

	public void HideGestureIcon(TallenorGestureType pGestureType)
	{
		foreach (Transform tIcon in transform)
		{
			// Matches the exact value, so a combined flag hides only an icon named for that
			// combination.
			if (IconGestureType(tIcon) == pGestureType)
				tIcon.gameObject.SetActive(false);
		}
	}

	private static TallenorGestureType IconGestureType(Transform pIcon)
	{
		// The name must match a member exactly, including case.
		if (!System.Enum.IsDefined(typeof(TallenorGestureType), pIcon.name))
			return TallenorGestureType.None;

		return (TallenorGestureType)System.Enum.Parse(typeof(TallenorGestureType), pIcon.name);
	}
}
