/*
 * Test harness for the ad controller. It starts the controller with a local index.json under the
 * project's Assets folder and forwards taps or clicks that hit an object carrying
 * TallenorAdFadeDisplay to TallenorAdController.TouchAd.
 */
using UnityEngine;

public class TestAd : MonoBehaviour
{

    void Start()
    {
        string applicationPath = Application.dataPath.Substring(0, Application.dataPath.LastIndexOf("/")+1);
        RenreRia.EmbeddedAdvertising.TallenorAdController.InitAd("file://" + applicationPath + "Assets/RenreRia/EmbeddedAdvertising/Test/index.json");
    }

    // Update is called once per frame
    void Update()
    {
        Vector2 touchPosition;
        if (IsTouched(out touchPosition))
        {
            Ray ray = Camera.main.ScreenPointToRay(touchPosition);

            RaycastHit hit;

            if (Physics.Raycast(ray, out hit))
            {
                // Hits on objects without TallenorAdFadeDisplay are ignored.
                var displayObject = hit.transform.GetComponent<RenreRia.EmbeddedAdvertising.TallenorAdFadeDisplay>();
                if (displayObject == null)
                {
                    return;
                }

                RenreRia.EmbeddedAdvertising.TallenorAdController.TouchAd();
            }
        }
    }

    //  if the screen touched
    private bool IsTouched(out Vector2 pTouchPosition)
    {
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
            case RuntimePlatform.IPhonePlayer:
                // On phones only a single touch in its first frame counts; every other platform
                // uses the left mouse button going down this frame.
                if (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    pTouchPosition = Input.GetTouch(0).position;
                    return true;
                }
                break;

            default:
                if (Input.GetMouseButtonDown(0))
                {
                    pTouchPosition = Input.mousePosition;
                    return true;
                }
                break;
        }

        pTouchPosition = Vector2.zero;
        return false;
    }
}
