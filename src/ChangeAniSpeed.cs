using UnityEngine;

public class ChangeAniSpeed : MonoBehaviour
{
	public float mSpeed = 1;

	// Use this for initialization
	void Start ()
	{
		// Sets speed only on the default clip's state; other clips keep theirs.
		gameObject.GetComponent<Animation>()[gameObject.GetComponent<Animation>().clip.name].speed = mSpeed;
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
