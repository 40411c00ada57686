/*
 * Declares what a scene controller gives a scene manager. It has four enter and exit callbacks
 * that each receive the manager, the gesture recognizers and finger detectors, the content,
 * background and UI roots with the main camera, readiness flags for init, play and exit, and a
 * settable music switch.
 */
using UnityEngine;

namespace RenreRia.SceneManagement
{
public interface ITallenorSceneManagerController
{
	void OnSceneWillEnter(TallenorSceneManagerBase pSceneManager);
	void OnSceneDidEnter(TallenorSceneManagerBase pSceneManager);
	void OnSceneWillExit(TallenorSceneManagerBase pSceneManager);
	void OnSceneDidExit(TallenorSceneManagerBase pSceneManager);

	TapRecognizer GestureTapRecognizer { get; }
	DragRecognizer GestureDragRecognizer { get; }
	PinchRecognizer GesturePinchRecognizer { get; }
	SwipeRecognizer GestureSwipeRecognizer { get; }
	DragRecognizer GestureTwoFingerDragRecognizer { get; }
	FingerDownDetector GestureFingerDownRecognizer { get; }
	FingerUpDetector GestureFingerUpRecognizer { get; }

	Transform SceneContentRootTrans { get; }
	Transform SceneBackgroundRootTrans { get; }
	Transform SceneUIRootTrans { get; }
	Camera SceneMainCamera { get; }

	bool IsReadyForSceneInit { get; }
	bool IsReadyForScenePlay { get; }
	bool IsReadyForSceneExit { get; }

	bool MusicIsOn { get; set; }
}
}
