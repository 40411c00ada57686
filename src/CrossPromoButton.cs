/*
 * Shows or hides the game object for the cross-promotion location named in CROSS_PROMO_LOCATION.
 * Location callbacks turn it on when that location loads and off when it fails, and Update turns
 * it off in any frame where the device reports no internet reachability.
 */
using UnityEngine;
using System.Collections;

public class CrossPromoButton : MonoBehaviour {
	#region Private Variables
	private string CROSS_PROMO_LOCATION = "BUTTON_PAGEABLE";
	public static bool canLogImpression=false;
	#endregion

	#region Unity Methods
	// Use this for initialization
	void Awake () 
	{
	
	}

	void OnEnable () 
	{
	}

	public void SetActive()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Once the object is inactive this Update stops running, so it does not turn itself back
		// on when the connection returns.
		if(Application.internetReachability == NetworkReachability.NotReachable)
			gameObject.SetActive (false);

	}
	
	private void OnPsdkLocationLoaded(string location, long attributes)
	{
		// Callbacks for other locations are ignored.
		if (location == CROSS_PROMO_LOCATION)
		{
			Debug.Log("Location CrossPromo Loaded");
			this.gameObject.SetActive (true);
		}
	}

	public void OnPsdkLocationFailed(string location, string message)
	{
		if (location == CROSS_PROMO_LOCATION)
		{
			Debug.Log("Location CrossPromo Failed");
			gameObject.SetActive (false);
		}
	}
	
	private void OnShown(string location, long attributes)
	{
		if (location == CROSS_PROMO_LOCATION)
		{
		}
	}
	
	private void OnShownFailed(string location, long attributes)
	{
		if (location == CROSS_PROMO_LOCATION)
		{
		}
	}
	
	private void OnClosed(string location, long attributes)
	{
		if (location == CROSS_PROMO_LOCATION)
		{
			Debug.Log("OnClosed");
		}
	}

	#endregion
	
	#region User Methods
	public void CrossPromoButtonClick()
	{
	}
	#endregion

	#region Helper Methods
	public void LogEvent(string eventName, System.Collections.Generic.IDictionary<string, object> eventParameters)
	{

	}
	
	private string GetCpButtonFlurryName()
	{
		return "DressUp";
	}
	#endregion
}
