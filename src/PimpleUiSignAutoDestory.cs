using UnityEngine;



public class PimpleUiSignAutoDestory : MonoBehaviour
{
	/** You can use the "continueTime" to cotorl the life of the game object*/
	public float continueTime = 1.5f;

	private float startTime;
	
	// Use this for initialization
	void Start()
	{
		startTime = Time.time;
	}

	// Update is called once per frame
	void Update()
	{
		// Uses scaled game time, so setting timeScale to zero halts the countdown.
		if ((Time.time - startTime) >= continueTime) {
			Destroy(gameObject);
		}
	}
	
}
