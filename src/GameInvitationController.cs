/*
 * Decides what the invitation area shows from GameData's invitation state: a card while
 * invitations remain, a countdown to the next local midnight, or a daily present popup.
 * ShowInvitationCardOrRemainTime needs InvitationParentObject to be set first. It finds the card
 * position child, then either adds a card, shows the countdown or marks a present as pending.
 * CheckDailyPresentAndSwitchToPlayStatus spawns the popup, and OnPresentPopupClosed saves the date
 * and either rebuilds the display or raises onInvitationFinished.
 */
using UnityEngine;
using RenreRia.GlobalCommon;
using System;
using System.Collections;

public class GameInvitationController : MonoBehaviour
{
    public delegate void OnInvitationFinished();

    public GameObject cardPrefab;
    public GameObject remainTimePrefab;
    public GameObject dailyPresentObjectPrefab;
    public OnInvitationFinished onInvitationFinished;

    private GameInvitationPresent mInvitationPresent;
    private GameData mData;
    private Transform mCardPositionTrans;
    private bool mDailyPresentIsShowing = false;
    private bool mNeedShowDailyPresent = false;
    private GameObject mRemainingTimeLabel;

    // Use this for initialization
    void Start()
    {
        this.mData = GameData.SharedData;
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Lets a caller fill mData before Start runs, since the Show and Check methods read it
    /// directly.
    /// </summary>
    public void Init()
    {
        this.mData = GameData.SharedData;
    }
    /// <summary>
    /// Opens the popup only when a present is pending and none is showing. The invitation limit
    /// must still apply with no invitations left, and the main controller must still request a
    /// check.
    /// </summary>
    public void CheckDailyPresentAndSwitchToPlayStatus()
    {
        if (this.mDailyPresentIsShowing)
        {
            return;
        }

        if (this.mNeedShowDailyPresent == false)
        {
            return;
        }

        if (this.mData.InvitationTimesLimitationIsReleased == true)
        {
            return;
        }
        if (this.mData.InvitationHasRemainingTimes == true)
        {
            return;
        }
        if (GameMainController.SharedController.ShouldCheckDailyPresent == false)
        {
            return;
        }
        // The controller flag is used up here, before the prefab and position checks, so a failed
        // attempt below is not retried until something sets the flag again.
        GameMainController.SharedController.ShouldCheckDailyPresent = false;

        int xIntervalDays = (int)this.mData.DailyPresentIntervalDays;
        // An interval of zero only saves the date and the record; no popup is shown.
        if (xIntervalDays == 0)
        {
            this.mData.DailyPresentSaveDate();
            this.mData.SaveRecord();
            return;
        }

        if (this.dailyPresentObjectPrefab == null)
        {
            Debug.LogError("DailyPresentInvitationObjectPrefab is null.");
            return;
        }

        GameObject xDailyPresentObject = GameObject.Instantiate(this.dailyPresentObjectPrefab);
        if (xDailyPresentObject != null && this.mCardPositionTrans != null)
        {

            this.mInvitationPresent = xDailyPresentObject.GetComponent<GameInvitationPresent>();

            this.mDailyPresentIsShowing = true;

            Vector3 xCardLocalPos = this.mCardPositionTrans.localPosition;
            // Maps the card position through the parent's space into world space, then subtracts
            // the root's position to get an offset from the root.
            xCardLocalPos = this.InvitationParentObject.transform.TransformPoint(xCardLocalPos) - mCardPositionTrans.transform.root.position;
            // Negative intervals pass through unchanged and any positive one becomes 1: 3 becomes
            // 1, and -2 stays -2.
            StartCoroutine(this.mInvitationPresent.PresentInvitation(xIntervalDays < 0 ? xIntervalDays : 1, xCardLocalPos, OnPresentPopupClosed));
        }
    }

    public void ProcessBackEvent()
    {
        if (this.mInvitationPresent != null)
        {
            this.mInvitationPresent.ProcessBackEvent();
        }
    }

    public void UpdateInvitationCardOrRemainTime()
    {
        if (this.mRemainingTimeLabel == null)
        {
            return;
        }

        // The countdown is removed once invitations are available again or the limit is lifted.
        if (this.mData.InvitationTimesLimitationIsReleased == true || this.mData.InvitationHasRemainingTimes == true)
        {
            Destroy(this.mRemainingTimeLabel);
            this.mRemainingTimeLabel = null;
        }
    }

    public void ShowInvitationCardOrRemainTime()
    {
        if (this.mData.InvitationTimesLimitationIsReleased == true)
        {
            return;
        }

        if (this.mRemainingTimeLabel != null)
        {
            Debug.LogError("RemainTimeLabel has Exist.");
            return;
        }

        if (this.InvitationParentObject == null)
        {
            Debug.LogError("InvitationCardObjectPrefab is null.");
            return;
        }

        // The search includes the parent itself and takes the first transform whose lowercase name
        // contains the marker text.
        Transform[] xTransArray = this.InvitationParentObject.GetComponentsInChildren<Transform>();
        foreach (Transform xTrans in xTransArray)
        {
            if (xTrans.name.ToLower().Contains("cardposition"))
            {
                this.mCardPositionTrans = xTrans;
                break;
            }
        }

        if (this.mCardPositionTrans == null)
        {
            Debug.LogError("CardPosition Object is null.");
            return;
        }

        if (this.mData.InvitationHasRemainingTimes == true)
        {
            this.mNeedShowDailyPresent = false;

            GameObject xCardObject = TallenorGlobalDefs.AddChild(this.InvitationParentObject, cardPrefab);
            if (xCardObject != null)
            {
                xCardObject.transform.localPosition = this.mCardPositionTrans.localPosition;
            }
        }
        else
        {
            // A zero interval shows the countdown now; any other value leaves the present pending
            // for the Check method.
            int xIntervalDays = (int)this.mData.DailyPresentIntervalDays;
            if (xIntervalDays == 0)
            {
                this.mData.DailyPresentSaveDate();
                this.mData.SaveRecord();
                this.mNeedShowDailyPresent = false;
                this.mRemainingTimeLabel = TallenorGlobalDefs.AddChild(this.InvitationParentObject, remainTimePrefab);
                if (this.mRemainingTimeLabel != null)
                {
                    this.mRemainingTimeLabel.transform.localPosition += new Vector3(0, -156, 0);
                    StartCoroutine(UpdateRemainingTimeLabel(this.mRemainingTimeLabel));
                }
            }
            else
            {
                this.mNeedShowDailyPresent = true;
            }
        }
    }

    /// <summary>
    /// Waits for the end of the current frame, then counts down to the next local midnight once per
    /// second; at 22:30:15 the label reads 01:29:45.
    /// </summary>
    private IEnumerator UpdateRemainingTimeLabel(GameObject pRemainTimeObject)
    {
        yield return new WaitForEndOfFrame();

        if (pRemainTimeObject != null)
        {
            UILabel xTimeLabel = pRemainTimeObject.GetComponentInChildren<UILabel>();
            if (xTimeLabel != null)
            {
                DateTime xTimeLabelEndDateTime = DateTime.Today.AddDays(1);
                TimeSpan xRemainTimeSpan = xTimeLabelEndDateTime - DateTime.Now;

                while (xRemainTimeSpan.TotalSeconds > 0)
                {
                    xTimeLabel.text = string.Format("{0:D2}:{1:D2}:{2:D2}", xRemainTimeSpan.Hours, xRemainTimeSpan.Minutes, xRemainTimeSpan.Seconds);

                    yield return new WaitForSeconds(1.0f);

                    xRemainTimeSpan = xTimeLabelEndDateTime - DateTime.Now;
                }

                // When time runs out, the label is removed and a present check is attempted, which
                // still needs the controller's ShouldCheckDailyPresent flag to be set.
                Destroy(pRemainTimeObject);
                this.mRemainingTimeLabel = null;

                this.mNeedShowDailyPresent = true;
                this.CheckDailyPresentAndSwitchToPlayStatus();
            }
        }
    }

    private void OnPresentPopupClosed(GameInvitationPresent.FinishedState pState)
    {
        // The date is saved for every close state, before the next step is chosen.
        this.mData.DailyPresentSaveDate();
        this.mData.SaveRecord();

        switch (pState)
        {
            case GameInvitationPresent.FinishedState.None:
            case GameInvitationPresent.FinishedState.Closed:
                {
                    this.ShowInvitationCardOrRemainTime();
                }
                break;
            case GameInvitationPresent.FinishedState.EnterScene:
                {
                    if (this.onInvitationFinished != null)
                    {
                        this.onInvitationFinished();
                    }
                }
                break;
            default:
                break;
        }

        // These are cleared last, so the rebuild above runs while the popup still counts as
        // showing.
        this.mInvitationPresent = null;
        this.mDailyPresentIsShowing = false;
    }

    public bool DailyPresentIsProcessing
    {
        get { return this.mDailyPresentIsShowing; }
    }

    public GameObject InvitationParentObject
    {
        // Only this class reads the parent; outside code can only assign it.
        private get;
        set;
    }
}
