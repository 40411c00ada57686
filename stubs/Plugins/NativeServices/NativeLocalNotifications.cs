// Stand-in for the phone's local notification service: scheduling and clearing are only logged.
using System;
using UnityEngine;

public static class NativeLocalNotifications
{
	public static void Schedule(string pMessage, DateTime pFireDate)
	{
		Debug.Log("NativeLocalNotifications.Schedule: " + pMessage + " at " + pFireDate);
	}

	public static void CancelAll()
	{
		Debug.Log("NativeLocalNotifications.CancelAll");
	}

	public static void ClearDelivered()
	{
		Debug.Log("NativeLocalNotifications.ClearDelivered");
	}
}
