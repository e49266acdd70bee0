/*
 * Schedules and cancels local notifications by string key, keeping each notification's reservation
 * id in PlayerPrefs so it can be cancelled in a later session.
 */
using SA.Common.Pattern;
using UnityEngine;

public static class NotificationsManager
{

	public static void CreateNotification(string key, string title, string message, int seconds)
	{
		// Cancelling first keeps at most one pending notification per key.
		CancelNotification (key);

		int reservationId = Singleton<UM_NotificationController>.Instance.ScheduleLocalNotification(title, message, seconds);
		PlayerPrefs.SetInt("LocalNotification_" + key, reservationId);
	}

	public static void CancelNotification(string key)
	{
		// -1 means no id is stored for this key.
		int reservationId = PlayerPrefs.GetInt ("LocalNotification_" + key, -1);
		if (reservationId >= 0) 
		{
			Singleton<UM_NotificationController>.Instance.CancelLocalNotification(reservationId);
			PlayerPrefs.DeleteKey("LocalNotification_" + key);
		}
		
	}

	public static void CancelAllNotifications()
	{
		Singleton<UM_NotificationController>.Instance.CancelAllLocalNotifications();
	}
}
