/*
 * Keeps a slider thumb and a scroll view in step with drags. Mostly vertical drags scroll the
 * view, while mostly horizontal ones move the thumb between local x 12 and 292 and set the slider
 * value. Slider changes move the thumb back into place.
 */
using UnityEngine;


public class GameSliderDrag : MonoBehaviour
{
    public UISlider mSlider;
    public UIScrollView mScrollView;
    public bool isNeedReset;
    public float mDragDisValue;
    float mScrollValue;


    void Start()
    {
        mSlider.onChange.Add(new EventDelegate(OnSliderValueChange));

        UIEventListener.Get(gameObject).onDrag = OnDragThumb;
    }

    void OnDragThumb(GameObject pObj, Vector2 pPos)
    {
        float tAbsYValue = Mathf.Abs(pPos.y);
        float tAbsXValue = Mathf.Abs(pPos.x);
        if (tAbsYValue >= tAbsXValue)
        {
            mScrollValue = pPos.y / 300;
            mScrollView.Scroll(mScrollValue);
        }
        else
        {
            mDragDisValue += pPos.x;
            mDragDisValue = Mathf.Clamp(mDragDisValue, 12, 292);
            // Maps 12..292 onto 0..1, so x = 152 gives (152-12)/280 = 0.5.
            mSlider.value = (mDragDisValue - 12) / 280;
            transform.localPosition = new Vector3(mDragDisValue, transform.localPosition.y, transform.localPosition.z);
        }
    }

    void OnSliderValueChange()
    {
        mDragDisValue = mSlider.value * 280 + 12;
        transform.localPosition = new Vector3(mDragDisValue, transform.localPosition.y, transform.localPosition.z);
    }

}
