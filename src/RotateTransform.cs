using UnityEngine;

public class RotateTransform : MonoBehaviour
{
	public	Vector3 rotateAxis = new Vector3();
	public float rotateSpeed = 60;
	public Space targetSpace = Space.Self;
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Euler angles per second: axis (0,1,0) at speed 60 turns 60° about Y.
		this.transform.Rotate(rotateAxis * Time.deltaTime * rotateSpeed, targetSpace);
	}
}
