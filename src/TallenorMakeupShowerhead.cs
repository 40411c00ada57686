/*
 * Controls the ParticleSystem on the same object and, on each particle collision, reports to
 * OnShowerCollision the axis-aligned box that encloses that collision's points.
 */
using UnityEngine;
using System;


public class TallenorMakeupShowerhead : MonoBehaviour
{
	public Transform	rootTrans;
	public Action<Bounds>	OnShowerCollision;


	private ParticleCollisionEvent[]	mCollisionEvents	= new ParticleCollisionEvent[16];


	private void Start()
	{
	}
	private void Update()
	{
	}


	public bool ShowerIsRunning
	{
		get { return GetComponent<ParticleSystem>().IsAlive(); }
	}

	public void ShowerStart()
	{
		GetComponent<ParticleSystem>().Play();
	}

	public void ShowerEnd()
	{
		GetComponent<ParticleSystem>().Stop();
	}


	private void OnParticleCollision(GameObject pOther)
	{
		int		count		= ParticlePhysicsExtensions.GetSafeCollisionEventSize(this.GetComponent<ParticleSystem>());
		// The reusable buffer grows when the safe event size exceeds it and never shrinks.
		if (mCollisionEvents.Length < count)
			mCollisionEvents	= new ParticleCollisionEvent[count];

		int		eventCount	= ParticlePhysicsExtensions.GetCollisionEvents(this.GetComponent<ParticleSystem>(), pOther, mCollisionEvents);

		Vector3		intersection;
		// Min and max start at the first event and widen over the rest.
		intersection		= mCollisionEvents[0].intersection;
		Vector3		minPos	= intersection;
		Vector3		maxPos	= intersection;
		int			iEvent;
		for (iEvent = 1; iEvent < eventCount; ++iEvent)
		{
			intersection	= mCollisionEvents[iEvent].intersection;
			if (intersection.x < minPos.x)
				minPos.x	= intersection.x;
			if (intersection.y < minPos.y)
				minPos.y	= intersection.y;
			if (intersection.z < minPos.z)
				minPos.z	= intersection.z;

			if (intersection.x > maxPos.x)
				maxPos.x	= intersection.x;
			if (intersection.y > maxPos.y)
				maxPos.y	= intersection.y;
			if (intersection.z > maxPos.z)
				maxPos.z	= intersection.z;
		}
		Vector3		boundsCenter	= (minPos + maxPos) / 2.0f;
		// Points (0,0,0) and (2,1,0) give center (1,0.5,0) and size (2,1,0).
		Vector3		boundsSize		= minPos - maxPos;
		boundsSize.x		= Mathf.Abs(boundsSize.x);
		boundsSize.y		= Mathf.Abs(boundsSize.y);
		boundsSize.z		= Mathf.Abs(boundsSize.z);
		Bounds		showerCollisionBounds	= new Bounds(boundsCenter, boundsSize);

		if (OnShowerCollision != null)
			OnShowerCollision(showerCollisionBounds);
	}
}
